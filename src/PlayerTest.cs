using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// This client's player (Player1 on the master, Player2 on the other), made with PhotonNetwork.Instantiate, so each
/// client also holds a copy of the opponent's. Every sync is an RPC from this player's object to its copy on the other
/// client; the [PunRPC] handler there acts on that client's scene, whose NetworkBoard sits on Camera.main.
/// </summary>
public class PlayerTest : MonoBehaviour
{
    public static bool MyTurn;
    public static int MyColor;
    public static int OpponentColor;
    public static bool LevelIsLoaded;

    // Kept static, because the score arrives on the opponent's copy, not on the player this was set on.
    private static Text opponentScoreView;

    private List<GameObject> children = new List<GameObject>();

    public List<GameObject> GetChildren() { return children; }
    public void SetChildren(List<GameObject> newChildren) { children = newChildren; }
    public void setOpponentColor(int color) { OpponentColor = color; }
    public void SetOpponentScoreView(Text opponentScore) { opponentScoreView = opponentScore; }

    public void LevelLoadedSync(bool isLoaded)
    {
        GetComponent<PhotonView>().RPC("LevelLoadedRPC", PhotonTargets.Others, isLoaded);
    }

    public void BoardSync(string jsonData)
    {
        GetComponent<PhotonView>().RPC("BoardSyncRPC", PhotonTargets.Others, jsonData);
    }

    public void ResetChildren(bool reset)
    {
        GetComponent<PhotonView>().RPC("ResetChildrenRPC", PhotonTargets.Others, reset);
    }

    public void SyncMyMoveToOpponent(string jsonData)
    {
        GetComponent<PhotonView>().RPC("SyncMyMoveRPC", PhotonTargets.Others, jsonData);
    }

    public void GetOpponnentColor(int color)
    {
        GetComponent<PhotonView>().RPC("OpponentColorRPC", PhotonTargets.Others, color);
    }

    /// <summary>
    /// The mover's turn ends here; the controller has already swapped the timers on this side.
    /// </summary>
    public void NextTurn(bool next)
    {
        MyTurn = false;
        GetComponent<PhotonView>().RPC("NextTurnRPC", PhotonTargets.Others, next);
    }

    public void UpdateScore(int score)
    {
        GetComponent<PhotonView>().RPC("UpdateScoreRPC", PhotonTargets.Others, score);
    }

    public void SyncGameOver(bool gameOver)
    {
        GetComponent<PhotonView>().RPC("GameOverRPC", PhotonTargets.Others, gameOver);
    }

    public void SyncFinishTheGame(bool finish)
    {
        GetComponent<PhotonView>().RPC("FinishTheGameRPC", PhotonTargets.Others, finish);
    }

    public void ChangeBoardColor(int color, int row, int column)
    {
        GetComponent<PhotonView>().RPC("ChangeBoardColorRPC", PhotonTargets.Others, color, row, column);
    }

    [PunRPC]
    void LevelLoadedRPC(bool isLoaded) { LevelIsLoaded = isLoaded; }

    [PunRPC]
    void BoardSyncRPC(string jsonData) { Camera.main.GetComponent<NetworkBoard>().BoardSync(jsonData); }

    /// <summary>
    /// An empty region makes RefreshChildren seed it again from Board[0, 0], now in the synced color.
    /// </summary>
    [PunRPC]
    void ResetChildrenRPC(bool reset) { Camera.main.GetComponent<NetworkBoard>().RefreshChildren(0, null); }

    [PunRPC]
    void SyncMyMoveRPC(string jsonData) { Camera.main.GetComponent<NetworkBoard>().RefreshSyncedOpponentMove(jsonData); }

    [PunRPC]
    void OpponentColorRPC(int color) { OpponentColor = color; }

    /// <summary>
    /// The turn comes here: this side's timer shows and runs, the opponent's hides.
    /// </summary>
    [PunRPC]
    void NextTurnRPC(bool next)
    {
        MyTurn = next;
        AppData.MyTimerImage.enabled = true;
        AppData.OpponentTimerImage.enabled = false;
    }

    /// <summary>
    /// Once the game is being finished, the filled result stands, as in NetworkGameController.refreshScores.
    /// </summary>
    [PunRPC]
    void UpdateScoreRPC(int score)
    {
        if (!AppData.ShouldFinishTheGame)
        {
            AppData.OpponentScore = score;
            opponentScoreView.text = score.ToString();
        }
    }

    [PunRPC]
    void GameOverRPC(bool gameOver) { AppData.OpponentHasGameOver = gameOver; }

    [PunRPC]
    void FinishTheGameRPC(bool finish) { Camera.main.GetComponent<NetworkBoard>().FinishTheGame(false); }

    [PunRPC]
    void ChangeBoardColorRPC(int color, int row, int column) { Camera.main.GetComponent<NetworkBoard>().SetColor(color, row, column); }
}
