/*
 * Sets up and keeps in step a two-player flood-fill board over Photon. Start sizes the board,
 * fills it with random colors and, on the master client, sends every tile to the other player.
 * Each player owns a region of tiles held in PlayerTest's children list. RefreshChildren recolors
 * that region and grows it into same-colored neighbours. Moves go out as JSON tile lists and are
 * mirrored on arrival, so each client sees its own start at Board[0,0] and the opponent's at the
 * far corner. When one side's region is walled in, the game ends, free tiles are filled and the
 * scores are derived from AppData.MaxScore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NetworkBoard : MonoBehaviour
{
    public GameObject FloodObjectPrefab;
    public GameObject FloodObjectPrefabNew;
    public int BoardSize;
    /// <summary>
    /// Sprite table picked by InitBoardStats; every tile's integer Color is an index into it.
    /// </summary>
    private Sprite[] Colors;
    public Sprite[] LargeBoardColors;
    public Sprite[] MeidumBoadColors;

    public int RowLength;
    public int ColumnLength;
    /// <summary>
    /// Indexed [i, j]: i moves the tile right on screen and j moves it down, as placed in
    /// InitBoard.
    /// </summary>
    public GameObject[,] Board;
    /// <summary>
    /// Set in InitBoard to Player1's PlayerTest on the master client and to Player2's on the other
    /// client.
    /// </summary>
    private PlayerTest playerController;
    private GameObject flood;
    private float gameColorMargin;
    private float startingMargin;
    private float floodObjectScale;
    public GameObject BoardPanel;
    
    private bool synced;
    private float delayTime;

    void Start()
    {
        // InitBoardStats must run first because it sets RowLength, ColumnLength, the margins and
        // Colors that InitBoard reads.
        InitBoardStats();
        InitBoard(RowLength, ColumnLength);
        playerController.LevelLoadedSync(true);
        // Only the master client sends its randomly generated board, so both players end up with
        // the same layout.
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("Siroba");
            SyncInitBoard(GetComponent<NetworkGameController>().playerController, Board);
            playerController.ResetChildren(true);
        }
    }

    /// <summary>
    /// Maps BoardSize 0, 1 or 2 to a square grid of 12, 18 or 24 tiles per side, and sets MaxScore
    /// to the tile count (for example 12 × 12 = 144). Any other value leaves the lengths, margins,
    /// scale and Colors unchanged.
    /// </summary>
    void InitBoardStats()
    {
        //if the board size is small
        if (BoardSize == 0)
        {
            Debug.Log("Small");
            RowLength = 12;
            ColumnLength = 12;
            AppData.MaxScore = RowLength * ColumnLength;
            startingMargin = AppData.BOARD_SMALL_STARTING_MARGIN;
            gameColorMargin = AppData.BOARD_SMALL_MARGIN;
            floodObjectScale = AppData.BOARD_SMALL_SCALE;
            Colors = LargeBoardColors;
        }
        //if the board size is medium
        else if (BoardSize == 1)
        {
            Debug.Log("Medium");
            RowLength = 18;
            ColumnLength = 18;
            AppData.MaxScore = RowLength * ColumnLength;
            startingMargin = AppData.BOARD_MEDIUM_STARTING_MARGIN;
            gameColorMargin = AppData.BOARD_MEDIUM_MARGIN;
            floodObjectScale = AppData.BOARD_MEDIUM_SCALE;
            Colors = MeidumBoadColors;
        }
        //if the board size is large
        else if (BoardSize == 2)
        {
            Debug.Log("Large");
            RowLength = 24;
            ColumnLength = 24;
            AppData.MaxScore = RowLength * ColumnLength;
            startingMargin = AppData.BOARD_LARGE_STARTING_MARGIN;
            gameColorMargin = AppData.BOARD_LARGE_MARGIN;
            floodObjectScale = AppData.BOARD_LARGE_SCALE;
            Colors = LargeBoardColors;
        }
    }

    /// <summary>
    /// Serializes every tile as {Color, Row, Column} in row-major order and passes the text to
    /// PlayerTest.BoardSync. The receiver's BoardSync mirrors the coordinates.
    /// </summary>
    public void SyncInitBoard(PlayerTest playerController, GameObject[,] board)
    {
        JSONObject tiles = new JSONObject(JSONObject.Type.OBJECT);
        for (int i = 0; i < this.RowLength; i++)
        {
            for (int j = 0; j < this.ColumnLength; j++)
            {
                JSONObject tile = new JSONObject(JSONObject.Type.OBJECT);
                tile.AddField("Color", board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color);
                tile.AddField("Row", i);
                tile.AddField("Column", j);
                tiles.Add(tile);
            }
        }
        Debug.Log(tiles.ToString() + " PlayerController: " + playerController);
        playerController.BoardSync(tiles.ToString());
    }

    /// <summary>
    /// Sends only the tiles in the player's region, each with its current color, so the receiver
    /// can repaint just those cells.
    /// </summary>
    public void SyncMyMoveToOpponent(PlayerTest playerController, GameObject[,] board)
    {
        JSONObject tiles = new JSONObject(JSONObject.Type.OBJECT);
        for (int i = 0; i < playerController.GetChildren().Count; i++)
        {
            GameObject child = playerController.GetChildren()[i];
            FloodObject floodObject = child.transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
            JSONObject tile = new JSONObject(JSONObject.Type.OBJECT);
            tile.AddField("Color", board[floodObject.GridPosX, floodObject.GridPosY].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color);
            tile.AddField("Row", floodObject.GridPosX);
            tile.AddField("Column", floodObject.GridPosY);
            tiles.Add(tile);
        }
        playerController.SyncMyMoveToOpponent(tiles.ToString());
    }

    /// <summary>
    /// Reports each tile's color and position to the player controller one call at a time, row by
    /// row.
    /// </summary>
    public void ChangeBoardColor(PlayerTest playerController, GameObject[,] board)
    {
        for (int i = 0; i < RowLength; i++)
        {
            for (int j = 0; j < ColumnLength; j++)
            {
                playerController.ChangeBoardColor(board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color, i, j);
            }
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Builds a rowNumber × columnNumber grid of prefab tiles under BoardPanel. It gives each tile
    /// a random color and its grid position, then seeds the player's region from the corner.
    /// Returns the same array that is stored in Board.
    /// </summary>
    public GameObject[,] InitBoard(int rowNumber, int columnNumber)
    {
        if (PhotonNetwork.isMasterClient)
        {
            playerController = GetComponent<NetworkGameController>().Player1.GetComponent<PlayerTest>();
        }
        else
        {
            playerController = GetComponent<NetworkGameController>().Player2.GetComponent<PlayerTest>();
        }
        int startingColor = -1;
        Board = new GameObject[rowNumber, columnNumber];
        RowLength = rowNumber;
        ColumnLength = columnNumber;
        for (int i = 0; i < rowNumber; i++)
        {
            for (int j = 0; j < columnNumber; j++)
            {
                GameObject flood = Instantiate<GameObject>(FloodObjectPrefabNew, new Vector3(this.BoardPanel.transform.localPosition.x, this.BoardPanel.transform.localPosition.y, BoardPanel.transform.localPosition.z), Quaternion.identity);
                flood.transform.SetParent(this.BoardPanel.transform);
                // With starting margin s and spacing m, tile (2, 3) lands at x = -s + 2m and y = s
                // - 3m, so the grid grows from the top-left of the panel.
                flood.transform.localPosition = new Vector3((-1 * startingMargin) + (i * gameColorMargin), startingMargin - (j * gameColorMargin), 0);
                flood.transform.localScale = new Vector3(floodObjectScale, floodObjectScale, floodObjectScale);
                FloodObject floodColor = flood.transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
                floodColor.Color = UnityEngine.Random.Range(0, Colors.Length);
                if (i == 0 && j == 0)
                {
                    startingColor = floodColor.Color;
                }
                else if (i == RowLength - 1 && j == ColumnLength - 1)
                {
                    while (floodColor.Color == startingColor)
                    {
                        floodColor.Color = UnityEngine.Random.Range(0, Colors.Length);
                    }
                }
                // GridPos is what GetChildNeighbours and the flagBoard arrays use to find a tile's
                // place on the grid.
                floodColor.GridPosX = i;
                floodColor.GridPosY = j;
                flood.transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite = Colors[floodColor.Color];
                Board[i, j] = flood;
            }
        }
        // The newColor argument 0 is ignored here when the player has no children yet; the region
        // is then seeded from Board[0,0] and its own color.
        RefreshChildren(0, playerController.GetChildren());
        return Board;
    }

    /// <summary>
    /// With no existing region, it starts from Board[0,0], records the far corner's color as the
    /// opponent color and the corner's own color as MyColor. Otherwise it repaints the current
    /// region in newColor. In both cases, each start tile is flooded outward and the result
    /// replaces the player's children list.
    /// </summary>
    public void RefreshChildren(int newColor, List<GameObject> playerChildren)
    {
        List<GameObject> startingObj;
        int color;
        if (playerChildren == null || playerChildren.Count == 0)
        {
            startingObj = new List<GameObject>();
            startingObj.Add(Board[0, 0]);
            playerController.setOpponentColor(Board[RowLength - 1, ColumnLength - 1].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color);
            color = startingObj[0].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color;
            PlayerTest.MyColor = color;
        }
        else
        {
            startingObj = playerChildren;
            color = newColor;
        }
        List<GameObject> newChildren = new List<GameObject>();
        // One flag per cell, shared by every NewChildren call in this refresh, so a tile reached
        // from two start tiles is added only once.
        bool[,] flagBoard = new bool[RowLength, ColumnLength];
        foreach (GameObject child in startingObj)
        {
            NewChildren(color, child, newChildren, this, flagBoard);
        }
        delayTime = 0;
        playerController.SetChildren(newChildren);
    }

    /// <summary>
    /// Depth-first flood. It paints the tile in color, adds it to newChildren, marks it and
    /// animates it. Then it recurses into each of the up to four neighbours whose color already
    /// equals color. Example: region {(0,0)} switched to color 3, with (1,0) and (2,0) both 3,
    /// absorbs both. Recursion depth can reach the full tile count, 576 on a 24 × 24 board.
    /// </summary>
    private void NewChildren(int color, GameObject child, List<GameObject> newChildren, NetworkBoard boardController, bool[,] flagBoard)
    {
        FloodObject floodContact = child.transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
        // A marked tile was already handled in this flood, so it returns before repainting or
        // adding it twice.
        if (flagBoard[floodContact.GridPosX, floodContact.GridPosY]) return;
        child.transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite = boardController.Colors[color];
        floodContact.Color = color;
        newChildren.Add(child);
        flagBoard[floodContact.GridPosX, floodContact.GridPosY] = true;
        floodContact.StartFloodAnimation();
        List<GameObject> neighbours = boardController.GetChildNeighbours(child, boardController);
        foreach (GameObject obj in neighbours)
        {
            FloodObject floodObject = obj.transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
            if (floodObject.Color == color && !flagBoard[floodObject.GridPosX, floodObject.GridPosY])
            {
                NewChildren(color, obj, newChildren, boardController, flagBoard);
            }
        }

    }

    /// <summary>
    /// Returns the orthogonal neighbours inside the grid: two for a corner, three for an edge tile,
    /// four otherwise. The order is left, right, up, down in index terms.
    /// </summary>
    public List<GameObject> GetChildNeighbours(GameObject obj, NetworkBoard boardController)
    {
        List<GameObject> neighbours = new List<GameObject>();
        FloodObject floodObject = obj.transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
        int x = floodObject.GridPosX;
        int y = floodObject.GridPosY;
        if ((x - 1) >= 0)
        {
            neighbours.Add(boardController.Board[x - 1, y]);
        }
        if ((x + 1) < boardController.RowLength)
        {
            neighbours.Add(boardController.Board[x + 1, y]);
        }
        if ((y - 1) >= 0)
        {
            neighbours.Add(boardController.Board[x, y - 1]);
        }
        if ((y + 1) < boardController.ColumnLength)
        {
            neighbours.Add(boardController.Board[x, y + 1]);
        }
        return neighbours;
    }

    /// <summary>
    /// Sets one tile's stored color and sprite together so the two never disagree.
    /// </summary>
    public void SetColor(int color, int row, int column)
    {
        GetComponent<NetworkBoard>().Board[row, column].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color = color;
        GetComponent<NetworkBoard>().Board[row, column].transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite = Colors[color];
    }



    /// <summary>
    /// Applies a full board sent by the other client. Each Row/Column pair is mirrored to
    /// (RowLength-1-row, ColumnLength-1-column); on a 12 × 12 board, incoming (0, 0) becomes (11,
    /// 11). int.Parse throws if a field is not a plain integer.
    /// </summary>
    public void BoardSync(string jsonData)
    {
        Debug.Log(jsonData);
        JSONObject tiles = new JSONObject(jsonData, false);
        for (int i = 0; i < tiles.list.Count; i++)
        {
            JSONObject tile = tiles.list[i];
            int color = int.Parse(tile.GetField("Color").ToString());
            int row = this.RowLength - 1 - int.Parse(tile.GetField("Row").ToString());
            int column = this.ColumnLength - 1 - int.Parse(tile.GetField("Column").ToString());
            // Tiles whose color index or mirrored position falls outside Colors or the grid are
            // skipped rather than written.
            if (!IsTileInRange(color, row, column))
            {
                continue;
            }
            GetComponent<NetworkBoard>().Board[row, column].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color = color;
            GetComponent<NetworkBoard>().Board[row, column].transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite = this.Colors[color];
        }
        // After the copy, the far corner holds the opponent's starting tile, so its color becomes
        // the opponent color.
        playerController.setOpponentColor(Board[RowLength - 1, ColumnLength - 1].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color);
    }

    /// <summary>
    /// Checks the color against the sprite table, and the row and column against both the logical
    /// lengths and the real array bounds.
    /// </summary>
    private bool IsTileInRange(int color, int row, int column)
    {
        return color >= 0 && color < Colors.Length
            && row >= 0 && row < RowLength && row < Board.GetLength(0)
            && column >= 0 && column < ColumnLength && column < Board.GetLength(1);
    }

    /// <summary>
    /// Applies the opponent's move: plays a sound, repaints and animates each mirrored tile and
    /// collects them. It then tests whether the player's region is now enclosed by the player's own
    /// tiles and the tiles just received.
    /// </summary>
    public void RefreshSyncedOpponentMove(string jsonData)
    {
        GetComponent<NetworkGameController>().AudioManager.GetComponent<AudioManager>().PlayeBubbleAudio();
        List<GameObject> syncedList = new List<GameObject>();
        JSONObject tiles = new JSONObject(jsonData, false);
        for (int i = 0; i < tiles.list.Count; i++)
        {
            JSONObject tile = tiles.list[i];
            int color = int.Parse(tile.GetField("Color").ToString());
            int row = this.RowLength - 1 - int.Parse(tile.GetField("Row").ToString());
            int column = this.ColumnLength - 1 - int.Parse(tile.GetField("Column").ToString());
            if (!IsTileInRange(color, row, column))
            {
                continue;
            }
            GetComponent<NetworkBoard>().Board[row, column].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color = color;
            GetComponent<NetworkBoard>().Board[row, column].transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite = this.Colors[color];
            GetComponent<NetworkBoard>().Board[row, column].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().StartFloodAnimation();
            syncedList.Add(GetComponent<NetworkBoard>().Board[row, column]);
        }
        // When the region is enclosed, this client ends the game, tells the other side through
        // SyncFinishTheGame and runs FinishTheGame with itself as the caller.
        if (CheckChildrenBorders(playerController.GetChildren(), syncedList))
        {
            Debug.Log("---- Unda Damtavrdes ---");
            playerController.SyncFinishTheGame(true);
            FinishTheGame(true);
        }
        else
        {
            Debug.Log("==  Yleze Daikide Gela  ==");
        }
        playerController.setOpponentColor(Board[RowLength - 1, ColumnLength - 1].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color);
    }

    /// <summary>
    /// Restarts the flood animation on every tile without changing any colors.
    /// </summary>
    public void BoardAnimation()
    {
        for (int i = 0; i < RowLength; i++)
        {
            for (int j = 0; j < ColumnLength; j++)
            {
                Board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().StartFloodAnimation();
            }
        }
    }

    /// <summary>
    /// Returns false as soon as any neighbour of the player's tiles belongs to neither list,
    /// meaning the player can still grow. With an empty myChildren it returns true. List.Contains
    /// is a linear scan, so the cost grows with the square of the region size.
    /// </summary>
    private bool CheckChildrenBorders(List<GameObject> myChildren, List<GameObject> opponentChildren)
    {
        bool[,] checkedBoard = new bool[RowLength, ColumnLength];
        foreach (GameObject child in myChildren)
        {
            List<GameObject> neighbours = GetChildNeighbours(child, this);
            foreach (GameObject obj in neighbours)
            {
                if (!myChildren.Contains(obj) && !opponentChildren.Contains(obj))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Paints the tiles left over after the game ends. When this client ended the game, every tile
    /// outside its own region takes the far corner's color. Otherwise, tiles outside both regions
    /// take the color of Board[0,0].
    /// </summary>
    private void FillTheBoardAfterGameOver(bool finishIsCalledByMe)
    {
        int myColor = 0;
        if (finishIsCalledByMe)
        {
            myColor = Board[RowLength - 1, ColumnLength - 1].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color;
        }
        else myColor = Board[0, 0].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color;

        if(finishIsCalledByMe)
        {
            for (int i = 0; i < RowLength; i++)
            {
                for (int j = 0; j < ColumnLength; j++)
                {
                    if (!playerController.GetChildren().Contains(Board[i, j]))
                    {
                        Board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color = myColor;
                        Board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite = Colors[myColor];
                        Board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().StartFloodAnimation();
                    }
                }
            }
        }
        else
        {
            // The opponent's region is rebuilt by flooding from the far corner, because this class
            // keeps no list of the opponent's tiles.
            List<GameObject> opponentChildren = getOpponentChildren();  
            for (int i = 0; i < RowLength; i++)
            {
                for (int j = 0; j < ColumnLength; j++)
                {
                    if (!playerController.GetChildren().Contains(Board[i, j]) && !opponentChildren.Contains(Board[i,j]))
                    {
                        GetComponent<NetworkBoard>().Board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color = myColor;
                        GetComponent<NetworkBoard>().Board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite = Colors[myColor];
                        GetComponent<NetworkBoard>().Board[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().StartFloodAnimation();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Floods from the far corner using PlayerTest.OpponentColor. NewChildren also repaints each
    /// reached tile in that color and starts its animation.
    /// </summary>
    private List<GameObject> getOpponentChildren()
    {
        List<GameObject> opponentChildren = new List<GameObject>();
        opponentChildren.Add(Board[RowLength - 1, ColumnLength - 1]);
        bool[,] flagBoard = new bool[RowLength, ColumnLength];
        NewChildren(PlayerTest.OpponentColor, opponentChildren[0], opponentChildren, this, flagBoard);
        return opponentChildren;
    }

    /// <summary>
    /// Sets the finish flag, fills the board, then derives the score that was not counted. With
    /// MaxScore 144 and MyScore 60, the caller sets OpponentScore to 84. The other side instead
    /// sets MyScore = MaxScore - OpponentScore.
    /// </summary>
    public void FinishTheGame(bool finishIsCalledByMe)
    {
        AppData.ShouldFinishTheGame = true;
        FillTheBoardAfterGameOver(finishIsCalledByMe);
        if(finishIsCalledByMe)
        {
            AppData.OpponentScore = AppData.MaxScore - AppData.MyScore;
        }
        else AppData.MyScore = AppData.MaxScore - AppData.OpponentScore;
        AppData.GameOver = true;

    }
}
