/*
 * Loads the Menu to check the first-run tutorial panel, the sound toggle kept in prefs across
 * loads, the back key's quit and the Practice button.
 */
using Host;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void FirstRunShowsTutorialAndSoundIsRememberedAndClicksSoundOnlyWhileOn()
    {
        Load("Menu");
        Assert.True(Shown("TutorialPanel"));

        Click("Sound");
        Assert.Equal("SoundIsOff", SpriteOf("Sound"));
        // With sound off a button click plays nothing, so no play line reaches the log.
        Click("RatedGame");
        Assert.DoesNotContain("play ButtonClick", Log);

        Load("Menu");
        Assert.Equal("SoundIsOff", SpriteOf("Sound"));
        Click("Sound");
        Assert.Equal("SoundIsOn", SpriteOf("Sound"));
        Assert.Contains("AudioSource: play ButtonClick", Log);
    }

    [Fact]
    public void PracticeOpensSelectionAndBackWithNoDialogQuits()
    {
        Played();
        Load("Menu");
        Assert.False(Shown("TutorialPanel"));
        // With no dialog open, back asks the engine to quit.
        Player.Run("back");
        Player.Frames(1);
        Assert.True(Engine.QuitRequested);

        Load("Menu");
        Click("Practice");
        Assert.Equal("PracticeModeSelection", Application.loadedLevelName);
    }
}
