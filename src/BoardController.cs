/*
 * Builds the square flood-game grid and keeps the player's flooded region up to date. Start
 * chooses the grid size, spacing and colour set from AppData.BoardSize. InitBoard then spawns one
 * prefab per cell under BoardPanel, gives each cell a random colour and stores it in Board.
 * RefreshChildren flood-fills from the player's current cells, recolouring them and absorbing
 * same-coloured orthogonal neighbours through NewChildren and GetChildNeighbours, then hands the
 * result back to the PlayerController. The player's region is seeded from cell (0,0), and the
 * opposite corner cell is kept a different colour from it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoardController : MonoBehaviour
{
    // board config
    public GameObject FloodObjectPrefab;
    public GameObject FloodObjectPrefabNew;
    /// <summary>
    /// Active colour set for every cell; InitRowColumn replaces it with one of the three
    /// size-specific arrays, and a cell's FloodObject.Color is an index into it.
    /// </summary>
    public Sprite[] Colors;
    public Sprite[] LargeBoardColors;
    public Sprite[] MediumBoardColors;
    public Sprite[] SmallBoardColors;
    public int RowLength;
    public int ColumnLength;
	/// <summary>
	/// Indexed [GridPosX, GridPosY]; each entry is the spawned prefab root, while the FloodObject
	/// and Image live on its child named "FloodObjectNew".
	/// </summary>
	public GameObject[,] Board;

	/// <summary>
	/// Static, so it is shared by every BoardController and reassigned by each Start.
	/// </summary>
	private static PlayerController playerController;
	private Vector3 FloodObjectStartingPosition;
    /// <summary>
    /// Scratch reference that InitBoard reuses for each cell it spawns.
    /// </summary>
    private GameObject flood;

    private float gameColorMargin;
    private float startingMargin;
    private float floodObjectScale;

    public GameObject BoardPanel;

    // Use this for initialization
    void Start ()
    {
		FloodObjectStartingPosition = BoardPanel.transform.position;
		
        // Must run before InitBoard, which sizes Board and places cells from the values set here;
        // the player controller is resolved before InitBoard because InitBoard ends with
        // RefreshChildren.
        InitRowColumn();
        playerController = GetComponent<GameController>().Player.GetComponent<PlayerController>();
		InitBoard(this.RowLength, this.ColumnLength);

        // HARDCODED TUTORIAL
        if (AppData.isTutorial())
        {
            // In tutorial mode the far corner cell, opposite the player's (0,0) start, begins its
            // flood animation.
            Board[RowLength - 1, ColumnLength - 1].transform.Find("FloodObjectNew").GetComponent<FloodObject>().StartFloodAnimation();
        }
    }

    /// <summary>
    /// Initialize row and column dimensions based on game mode
    /// </summary>
    private void InitRowColumn()
    {
        // Sizes 0, 1 and 2 give 12x12, 18x18 and 24x24 grids, so MaxScore is 144, 324 or 576; any
        // other value leaves all of these fields as they were.
        if (AppData.BoardSize == 0)
        {
            RowLength = 12;
            ColumnLength = 12;
            AppData.MaxScore = RowLength * ColumnLength;
            startingMargin = AppData.BOARD_SMALL_STARTING_MARGIN;
            gameColorMargin = AppData.BOARD_SMALL_MARGIN;
            floodObjectScale = AppData.BOARD_SMALL_SCALE;
            Colors = SmallBoardColors;
        }
        else if (AppData.BoardSize == 1)
        {
            RowLength = 18;
            ColumnLength = 18;
            AppData.MaxScore = RowLength * ColumnLength;
            startingMargin = AppData.BOARD_MEDIUM_STARTING_MARGIN;
            gameColorMargin = AppData.BOARD_MEDIUM_MARGIN;
            floodObjectScale = AppData.BOARD_MEDIUM_SCALE;
            Colors = MediumBoardColors;
        }
        else if (AppData.BoardSize == 2)
        {
            RowLength = 24;
            ColumnLength = 24;
            AppData.MaxScore = RowLength * ColumnLength;
            startingMargin = AppData.BOARD_LARGE_STARTING_MARGIN;
            gameColorMargin = AppData.BOARD_LARGE_MARGIN;
            floodObjectScale = AppData.BOARD_LARGE_SCALE;
            Colors = LargeBoardColors;
        }
    }

    // Update is called once per frame
    void Update ()
    {
	    
	}

	private void InitBoard(int rowNumber, int columnNumber)
	{
        int prevColor = -1;
		Board = new GameObject[rowNumber, columnNumber];

		RowLength = rowNumber;
		ColumnLength = columnNumber;

		for (int i = 0; i < rowNumber; i++)
		{
			for (int j = 0; j < columnNumber; j++)
			{
				flood = Instantiate(FloodObjectPrefabNew, new Vector3(BoardPanel.transform.localPosition.x, BoardPanel.transform.localPosition.y, BoardPanel.transform.localPosition.z), Quaternion.identity) as GameObject;
				
				flood.transform.SetParent(BoardPanel.transform);
				// i moves right and j moves down from the top-left offset, so with startingMargin
				// 5 and spacing 1 cell (2,3) sits at (-3, 2).
				flood.transform.localPosition = new Vector3 (-startingMargin + i * gameColorMargin , startingMargin - j * gameColorMargin , 0);
				flood.transform.localScale = new Vector3 (floodObjectScale , floodObjectScale, floodObjectScale);

                GameObject fl = flood.transform.Find("FloodObjectNew").gameObject;
				FloodObject objectComponent = fl.GetComponent<FloodObject>();
               
				// Random.Range with int arguments excludes the maximum, so colours run from 0 to
				// Colors.Length-1.
				objectComponent.Color = Random.Range(0, Colors.Length);

                // Cell (0,0) is visited first and the far corner last, so prevColor is always set
                // before the reroll loop compares against it.
                if (i == 0 && j == 0)
                {
                    prevColor = objectComponent.Color;
                }
                else if (i == RowLength - 1 && j == ColumnLength - 1)
                {
                    while (objectComponent.Color == prevColor)
                    {
                        objectComponent.Color = Random.Range(0, Colors.Length);
                    }
                }

                
                objectComponent.GridPosX = i;
                objectComponent.GridPosY = j;
                fl.GetComponent<Image>().sprite = Colors[objectComponent.Color];

                Board[i, j] = flood;
			}
		}

        // Re-checks that the two starting corners differ once the whole grid exists.
        CheckStartingPoints();
		// The 0 is used only if the player already has children; with none, RefreshChildren seeds
		// from (0,0) in that cell's own colour.
		RefreshChildren(0, playerController.GetChildren());
	}

    private void CheckStartingPoints()
    {
        FloodObject p = Board[0, 0].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
        FloodObject cpu = Board[RowLength-1, ColumnLength - 1].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
        while (p.Color == cpu.Color)
        {
            cpu.Color = Random.Range(0, Colors.Length);
            Board[RowLength - 1, ColumnLength - 1].GetComponent<Image>().sprite = Colors[cpu.Color];
            Debug.Log(p.Color + " " + cpu.Color);
        }
    }

	public void RefreshChildren(int newColor, List<GameObject> playerChildren)
	{
	    List<GameObject> children;
	    int Color;
		// A null or empty list means the region has not been built yet, so the fill starts from
		// cell (0,0) and keeps its current colour instead of newColor.
		if (playerChildren == null || playerChildren.Count == 0)
	    {
	        children = new List<GameObject>();
	        children.Add(Board[0, 0]);
	        Color = children[0].transform.Find("FloodObjectNew").GetComponent<FloodObject>().Color;
	    } else
		{
			children = playerChildren;
			Color = newColor;
		}
		List<GameObject> newChildren = new List<GameObject>();

		// Visited flags, fresh on each call, stop a cell being processed twice when it is both an
		// existing child and a same-coloured neighbour.
		bool[,] flagBoard = new bool[RowLength, ColumnLength];
		
		foreach (GameObject child in children)
		{
			NewChildren(Color, child, newChildren, this, flagBoard);
		}
		
		// The PlayerController's list is replaced wholesale by the cells reached in this pass.
		playerController.SetChildren(newChildren);
	}
	
	/// <summary>
	/// Depth-first recursion that recolours child, records it, then recurses into each unvisited
	/// orthogonal neighbour already showing color. For example, if the player owns (0,0) and (1,0)
	/// and picks colour 2, a colour-2 cell at (2,0) is absorbed along with any colour-2 cells
	/// touching it, while a colour-1 cell at (0,1) stays out.
	/// </summary>
	private void NewChildren(int color, GameObject child, List<GameObject> newChildren, BoardController boardController, bool[,] flagBoard)
	{
        FloodObject floodComponent = child.transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
            if (flagBoard[floodComponent.GridPosX, floodComponent.GridPosY])
			return;
		
        GameObject go = child.transform.Find("FloodObjectNew").gameObject;
        
		go.GetComponent<Image>().sprite = boardController.Colors[color];
        floodComponent.Color = color;
		
		newChildren.Add(child);
		flagBoard[floodComponent.GridPosX, floodComponent.GridPosY] = true;

        // Every cell in the region re-animates on each refresh, not only the newly absorbed ones.
        floodComponent.StartFloodAnimation();

        List<GameObject> neighbours = boardController.GetChildNeighbours(child, boardController);

		foreach (GameObject c in neighbours)
        {
            FloodObject floodComponentNeighbour = c.transform.Find("FloodObjectNew").GetComponent<FloodObject>();
            
            if (floodComponentNeighbour.Color == color && !flagBoard[floodComponentNeighbour.GridPosX, floodComponentNeighbour.GridPosY])
                NewChildren(color, c, newChildren, boardController, flagBoard);
            
        }
	}

	/// <summary>
	/// Returns up to four orthogonal neighbours in the order i-1, i+1, j-1, j+1; a corner cell gets
	/// two and an edge cell three.
	/// </summary>
	public List<GameObject> GetChildNeighbours(GameObject obj, BoardController boardController)
	{
		List<GameObject> tmpList = new List<GameObject>();
		
		FloodObject floodComponentChild = obj.transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>();
		int i = floodComponentChild.GridPosX;
		int j = floodComponentChild.GridPosY;
		
		if (i - 1 >= 0)
			tmpList.Add(boardController.Board[i-1,j]);
		
		if (i + 1 < boardController.RowLength)
			tmpList.Add(boardController.Board[i+1,j]);
		
		if (j - 1 >= 0)
			tmpList.Add(boardController.Board[i,j-1]);
		
		if (j + 1 < boardController.ColumnLength)
			tmpList.Add(boardController.Board[i,j+1]);
		
		return tmpList;
	}
}
