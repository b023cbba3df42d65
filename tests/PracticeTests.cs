/*
 * Tests the practice-mode selection screen through sprite names and scene loads. The first test
 * checks that only one button per group is highlighted and that choices survive Play and a reload.
 * The second test skips Played(), so the screen shows a tutorial panel instead of the normal
 * buttons.
 */
using UnityEngine;
using Xunit;

public class PracticeTests : GameTest
{
    static readonly string[] Boards = { "BoardSizes/Small", "BoardSizes/Medium", "BoardSizes/Large" };
    static readonly string[] Modes = { "CpuModes/EasyMode", "CpuModes/MediumMode", "CpuModes/HardMode", "CpuModes/ExpertMode" };

    /// <summary>
    /// Plain "Chosen" counts as highlighted, but a name ending in "NotChosen" does not; every
    /// button must be highlighted exactly when it is the chosen one.
    /// </summary>
    static void AssertChosen(string[] buttons, string chosen)
    {
        foreach (string b in buttons)
            Assert.Equal(b == chosen, SpriteOf("Canvas/" + b).EndsWith("Chosen") && !SpriteOf("Canvas/" + b).EndsWith("NotChosen"));
    }

    [Fact]
    public void ChoicesHighlightOneButtonAreSavedByPlayAndShownAgain()
    {
        Played();
        Load("PracticeModeSelection");
        // Small is the highlighted board before any click.
        AssertChosen(Boards, "BoardSizes/Small");
        Click("Large");
        // Clicking HardMode then ExpertMode checks that the later click replaces the earlier one.
        Click("HardMode");
        Click("ExpertMode");
        AssertChosen(Boards, "BoardSizes/Large");
        AssertChosen(Modes, "CpuModes/ExpertMode");

        Click("Play");
        Assert.Equal("GameScene", Application.loadedLevelName);
        Load("PracticeModeSelection");
        AssertChosen(Boards, "BoardSizes/Large");
        AssertChosen(Modes, "CpuModes/ExpertMode");
        // The test expects these stored values for Large and ExpertMode.
        Assert.Equal(2, AppData.BoardSize);
        Assert.Equal(6, AppData.CpuMode);

        Host.Player.Run("back");
        // The back command takes two frames to return to Menu.
        Host.Player.Frames(2);
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void TutorialGuidesMediumBoardMediumCpuAndPlayWithoutSaving()
    {
        Load("PracticeModeSelection");
        // The normal board button is hidden, so clicks go to the tutorial panel's copies.
        Assert.False(Shown("Canvas/BoardSizes/Medium"));
        Click("Medium");
        Assert.Equal("MediumChosen", SpriteOf("Canvas/TutorialPanel/Medium"));
        Assert.False(Shown("Canvas/CpuModes/MediumMode"));
        Click("MediumMode");
        Assert.Equal("MediumModeChosen", SpriteOf("Canvas/TutorialPanel/MediumMode"));
        Assert.False(Shown("Canvas/Play"));
        Click("Play");
        Assert.Equal("GameScene", Application.loadedLevelName);
        Assert.Equal(1, AppData.BoardSize);
        Assert.Equal(4, AppData.CpuMode);
        // Play from the tutorial must leave no saved board-size preference.
        Assert.False(PlayerPrefs.HasKey("PracticeModeBoardSize"));
    }
}
