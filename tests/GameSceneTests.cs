/*
 * Drives the single-player GameScene through the GameTest helpers. Each test sets AppData's board
 * size and CPU mode, loads the scene and may repaint the board with Paint, then clicks colour
 * buttons and checks scores, dialogs and the log. Cells are read from the BoardController on the
 * main camera. Each cell's colour is an index held by the FloodObject on its FloodObjectNew child,
 * and the tests pair these indexes with the buttons from Light_Blue at 0 to Red at 5. Most tests
 * call Played first so no tutorial runs; the tutorial test leaves it on, and the rating test loads
 * no scene.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameSceneTests : GameTest
{
    static BoardController Board { get { return Camera.main.GetComponent<BoardController>(); } }
    static int ColorAt(int i, int j) { return Board.Board[i, j].transform.Find("FloodObjectNew").GetComponent<FloodObject>().Color; }

    /// <summary>
    /// Board size 0 gives the 12 × 12 board the other tests use (4 + 140 = 144 cells in the flood
    /// test), and 1 gives the 18 × 18 board the practice test asserts.
    /// </summary>
    static void StartGame(int boardSize = 0)
    {
        AppData.BoardSize = boardSize;
        AppData.CpuMode = 3;
        Load("GameScene");
    }

    // Paints the board: every cell red but the ones given, then seeds the player's region again.
    static void Paint(params (int i, int j, int color)[] cells)
    {
        for (int i = 0; i < Board.RowLength; i++)
            for (int j = 0; j < Board.ColumnLength; j++)
                Board.Board[i, j].transform.Find("FloodObjectNew").GetComponent<FloodObject>().Color = 5;
        foreach (var c in cells) Board.Board[c.i, c.j].transform.Find("FloodObjectNew").GetComponent<FloodObject>().Color = c.color;
        Board.RefreshChildren(0, null);
        // One frame after the refresh so the repainted board is in place before the test clicks.
        Player.Frames(1);
    }

    [Fact]
    public void PracticeGamePlayedByClicksEndsInTheResultDialog()
    {
        Played();
        StartGame(1);
        Assert.Equal(18, Board.RowLength);
        // Row 0, column 0 is the player's corner and 17, 17 the CPU's. The two corners start in
        // different colours, and the 324 cells hold more colours than those two.
        Assert.NotEqual(ColorAt(0, 0), ColorAt(17, 17));
        Assert.True(Enumerable.Range(0, 18 * 18).Select(k => ColorAt(k / 18, k % 18)).Distinct().Count() > 2);

        // Plays until the result dialog shows, for at most 200 moves. Each move clicks the first
        // colour in the fixed order whose real button is active, since the player's and the CPU's
        // colours show only inert _Fake copies; First throws if no real button is active.
        for (int move = 0; move < 200 && !Shown("GameOverDialog"); move++)
        {
            string color = new[] { "Light_Blue", "Blue", "Green", "Yellow", "Orange", "Red" }.First(c => Shown("ColorButtonPanel/Color_" + c));
            Click("Color_" + color);
            // Two frames give the CPU's reply and any game-over check time to run, as the flood
            // test relies on before it reads the dialog.
            Player.Frames(2);
        }
        Assert.Contains(TextOf("GameOverDialog/GameResult"), new[] { "YOU WON!", "YOU LOST!", "DRAW!" });
        int mine = int.Parse(TextOf("GameOverDialog/DialogPlayer1Frame/Player1Score")), cpu = int.Parse(TextOf("GameOverDialog/DialogPlayer2Frame/Player2Score"));
        // Every cell ends with one side, so 18 × 18 = 324 is split between the two scores.
        Assert.Equal(18 * 18, mine + cpu);
        // Both lines are read back from this test's own log file.
        Assert.Contains("Chartboost: showInterstitial Default", Log);
        Assert.Contains("GA screen: GameScene", Log);

        // Replay closes the result dialog, Back closes the exit dialog, and Exit followed by Quit
        // returns to the Menu scene.
        Click("Replay");
        Assert.Contains("GA event: Android/Button/GameScene: Replay/0", Log);
        Assert.False(Shown("GameOverDialog"));
        Click("Exit");
        Assert.True(Shown("ExitDialog"));
        Click("Back");
        Assert.False(Shown("ExitDialog"));
        Click("Exit");
        Click("Quit");
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void ColourFloodsEveryTouchingCellThenCpuAnswersAndClosingInEndsTheGame()
    {
        Played();
        StartGame();
        // The player's corner is light blue (0) and the CPU's corner blue (1). Three green (2)
        // cells join the player's corner, (2, 0) through (1, 0), and a green cell at (5, 5) stands
        // apart; everything else is red.
        Paint((0, 0, 0), (1, 0, 2), (0, 1, 2), (2, 0, 2), (5, 5, 2), (11, 11, 1));
        Click("Color_Green");

        // The region took the three touching green cells, not the lone one; the CPU answered from its corner.
        Assert.Equal("4", TextOf("Player1Score"));
        // The old colour, light blue, can be picked again once the region turns green.
        Assert.True(Shown("ColorButtonPanel/Color_Light_Blue") && !Shown("ColorButtonPanel/Color_Light_Blue_Fake"));
        Assert.NotEqual(1, ColorAt(11, 11));
        Assert.Equal(2, ColorAt(2, 0));
        // After two frames the CPU has closed the player in. It scores 140, the 144 cells less the
        // player's 4, with the lone green cell included.
        Player.Frames(2);
        Assert.Equal("YOU LOST!", TextOf("GameOverDialog/GameResult"));
        Assert.Equal("140", TextOf("GameOverDialog/DialogPlayer2Frame/Player2Score"));
        Click("Menu");
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void OwnOrCpuColourShowsInvalidColourDialog()
    {
        Played();
        StartGame();
        Paint((0, 0, 0), (11, 11, 1));
        // The _Fake buttons stand for colours that can't be picked. Clicking one opens
        // InvalidColorDialog with the reason and makes no move.
        Click("Color_Light_Blue_Fake");
        Assert.Equal("You can't choose your own color twice.", TextOf("InvalidColorDialog/ErrorText"));
        Click("Color_Blue_Fake");
        Assert.Equal("You can't choose your opponent's color.", TextOf("InvalidColorDialog/ErrorText"));
        // There is still one light blue cell, the corner, so neither click flooded anything.
        Assert.Equal(1, Board.Board.Cast<GameObject>().Count(c => c.transform.Find("FloodObjectNew").GetComponent<FloodObject>().Color == 0));
        // The dialog closes by itself within 40 frames.
        Player.Frames(40);
        Assert.False(Shown("InvalidColorDialog"));
    }

    [Fact]
    public void TutorialShowsRulesSuggestsColoursAndOffersContinue()
    {
        // Played is not called, so the first-run tutorial starts with its rules dialog.
        StartGame();
        Assert.True(Shown("RulesOfGameDialog"));
        Click("Skip");
        // For five moves the game suggests one colour. Any AfterTheMoveDialog is skipped first,
        // then exactly one real button must be active with its Animator's play flag set, and that
        // button is clicked.
        for (int move = 0; move < 5; move++)
        {
            Player.Frames(1);
            if (Shown("AfterTheMoveDialog")) Click("Skip");
            GameObject[] suggested = Find("Canvas/ColorButtonPanel").transform.Cast<Transform>().Select(t => t.gameObject)
                .Where(g => g.activeSelf && !g.name.EndsWith("_Fake")).ToArray();
            Assert.Single(suggested);
            Assert.True(suggested[0].GetComponent<Animator>().GetBool("play"));
            Click(suggested[0].name);
        }
        // After the fifth move the tutorial offers to continue, and Continue ends it.
        Player.Frames(2);
        Assert.True(Shown("OverOrContinueDialog"));
        Click("Continue");
        Assert.False(AppData.isTutorial());
    }

    [Fact]
    public void PlayerTipShowsOnTheFirstFourGamesOnly()
    {
        Played();
        // The game count lives in prefs that persist across loads within the test, so games 1 to 4
        // show the tip and game 5 does not; each tip is gone within 100 frames.
        for (int game = 1; game <= 5; game++)
        {
            StartGame();
            Assert.Equal(game <= 4, Shown("PlayerTip"));
            Player.Frames(100);
            Assert.False(Shown("PlayerTip"));
        }
    }

    [Fact]
    public void RatingIsEloWithK32()
    {
        // Equal ratings give an expected score of 0.5, so a win adds 32 × 0.5 = 16 and a loss
        // takes 16 away.
        Assert.Equal(1016, AppData.CalculateRating(1000, 1000, 1));
        Assert.Equal(984, AppData.CalculateRating(1000, 1000, 0));
    }
}
