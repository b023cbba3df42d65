using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerTest : MonoBehaviour
{
    public static bool MyTurn;
    public static int MyColor;
    public static int OpponentColor;
    public static bool LevelIsLoaded;

    private List<GameObject> children = new List<GameObject>();

    public List<GameObject> GetChildren() { return children; }
    public void SetChildren(List<GameObject> newChildren) { children = newChildren; }
    public void setOpponentColor(int color) { }
    public void SetOpponentScoreView(Text opponentScore) { }
    public void LevelLoadedSync(bool isLoaded) { }
    public void BoardSync(string jsonData) { }
    public void ResetChildren(bool reset) { }
    public void SyncMyMoveToOpponent(string jsonData) { }
    public void GetOpponnentColor(int color) { }
    public void NextTurn(bool next) { }
    public void UpdateScore(int score) { }
    public void SyncGameOver(bool gameOver) { }
    public void SyncFinishTheGame(bool finish) { }
    public void ChangeBoardColor(int color, int row, int column) { }
}
