/*
 * Xunit tests that play the game's scenes through the NetworkTest helpers. Each test sets up a
 * Facebook user or none, loads a scene and clicks named buttons. It then checks the login state,
 * the friend list, the values in PlayerPrefs and on the stored Parse user, the log and the loaded
 * level. Until is given a condition wherever a step's result comes later than the click. Together
 * the tests cover the menu's LeaderBoard and RatedGame buttons, the Facebook panel, sharing after
 * a game and the paging of friends.
 */
using System;
using System.Linq;
using Host;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Rated play searches through Photon once signed in, so these run with the cloud stand-in.
public class FacebookTests : NetworkTest
{
    /// <summary>
    /// Reads the panel's status field, where the Facebook scene writes the "Log: ..." messages
    /// checked below.
    /// </summary>
    static string Status { get { return Find("Canvas/Status").GetComponent<InputField>().text; } }

    [Fact]
    public void LeaderBoardSignsInAStepAPressThenSyncsAndOpensTheLeaderBoards()
    {
        // The third argument lists friend ids separated by commas. With "1,2", the friend list
        // below is 1, 2 and then the player's own 100.
        SetFacebookUser("100", "Ann", "1,2");
        Played();
        Load("Menu");
        Assert.Contains("FB.Init done", Log);

        // Login: me, then the friends and the player's own id; then the Parse user is made and named.
        Click("LeaderBoard");
        Assert.True(FB.IsLoggedIn);
        Assert.Equal(new[] { "1", "2", "100" }, AppData.FriendList);
        Until(() => PlayerPrefs.GetString("UserId") == "100");
        Assert.Equal(("Ann", 1000), (PlayerPrefs.GetString("MyName"), PlayerPrefs.GetInt("MyRank")));
        Assert.Equal(("Ann", 1000, "100"), (Stored.Get<string>("name"), Stored.Get<int>("rank"), Stored.Get<string>("userid")));
        Assert.Equal("Menu", Application.loadedLevelName);

        // Sync, then the leaderboard.
        AppData.MyName = AppData.DEFAULT_NAME;
        Click("LeaderBoard");
        Assert.Equal(("Ann", 1000, "100"), (AppData.MyName, AppData.MyRating, AppData.MyFBId));
        Assert.Contains("LeaderBoard Load", Log);
        Assert.Equal("LeaderBoards", Application.loadedLevelName);
    }

    [Fact]
    public void RatedGameScoresAnUnfinishedGameAsALossOnceThenSearches()
    {
        // A user of an earlier run whose rated game never finished.
        ParseUser user = ParseFacebookUtils.LogInAsync("100", "token", DateTime.UtcNow).Result;
        user["name"] = "Ann";
        user["rank"] = 1000;
        user["userid"] = "100";
        // An unfinished rated game against an equal opponent, both rated 1000.
        user["gameState"] = "{\"MyRating\":1000,\"OpponentRating\":1000}";
        user.SaveAsync().Wait();
        ParseUser.LogOut();
        SetFacebookUser("100", "Ann");
        Played();
        Load("Menu");

        Click("RatedGame");
        Until(() => Log.Contains("User is LoggedIn"));
        // The first click only signed in; this second click starts the rated game.
        Click("RatedGame");
        Until(() => Log.Contains("Rated Game Load"));
        Assert.True(Shown("Loading"));
        // The unfinished game is scored as a loss, so 1000 drops to 984, and the stored gameState
        // is emptied so that it is not scored again.
        Assert.Equal(984, AppData.MyRating);
        Assert.Equal((984, ""), (Stored.Get<int>("rank"), Stored.Get<string>("gameState")));

        // Back at the menu, the next sync finds nothing left to score.
        Load("Menu");
        Click("LeaderBoard");
        Assert.Equal(984, AppData.MyRating);
        Assert.Equal(984, Stored.Get<int>("rank"));
    }

    [Fact]
    public void PanelSignsInAndShowsItsStatusOrLoginFirst()
    {
        Load("Facebook");
        Click("UpdateScore");
        Assert.Equal("Log: Login first", Status);

        SetFacebookUser("100", "Ann");
        Click("FacebookLogin");
        Until(() => Status == "Log: Ann");
        Player.Type("Score", "1200");
        Click("UpdateScore");
        Assert.Equal("Log: Score updated", Status);
        Player.Type("Name", "Bob");
        Click("UpdateName");
        Assert.Equal("Log: Name updated", Status);
        Until(() => Stored.ContainsKey("name"));
        Assert.Equal(("Bob", 1200), (Stored.Get<string>("name"), Stored.Get<int>("rank")));

        Click("Logout");
        Click("UpdateName");
        Assert.Equal("Log: Login first", Status);
    }

    [Fact]
    public void ShareInGameScenePostsTheScreenshotAndSaysSoForThreeSeconds()
    {
        Played();
        AppData.CpuMode = 3;
        Load("GameScene");
        AppData.GameOver = true;
        Player.Frames(2);
        Assert.True(Shown("GameOverDialog"));

        // Signed out, the post fails and says so.
        Click("Share");
        Assert.DoesNotContain("FB photo posted", Log);
        Assert.Equal(AppData.SHARED_UNSUCCESSFULLY_TXT, TextOf("ShareDialog/CallbackText"));

        SetFacebookUser("100", "Ann");
        // Signs in directly with the publish permission; the empty callback ignores the result.
        FB.Login("publish_actions", r => { });
        Click("Share");
        Assert.Matches("FB photo posted: \\d+ bytes, message \"Link\"", Log);
        Assert.Equal(AppData.SHARED_SUCCESSFULLY_TXT, TextOf("ShareDialog/CallbackText"));
        // The dialog is still shown after the first Frames(2, 1f) and hidden after the second.
        Player.Frames(2, 1f);
        Assert.True(Shown("ShareDialog"));
        Player.Frames(2, 1f);
        Assert.False(Shown("ShareDialog"));
    }

    [Fact]
    public void WithNoFacebookUserTheLoginIsCancelledAndNothingElseHappens()
    {
        Played();
        Load("Menu");
        Click("RatedGame");
        Click("LeaderBoard");
        Assert.Contains("User cancelled login", Log);
        Assert.DoesNotContain("FB.API", Log);
        Assert.False(FB.IsLoggedIn);
        Assert.Null(AppData.FriendList);
        Assert.Null(ParseUser.CurrentUser);
        Assert.False(PlayerPrefs.HasKey("UserId"));
        Assert.False(Shown("Loading"));
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void FriendsArePagedTwentyFiveAtATimeThenTheOwnIdIsAdded()
    {
        // Thirty ids, f1 to f30. The first page holds 25 and the second, at offset 25, holds the
        // last five; then 100 is appended, making 31.
        string[] friends = Enumerable.Range(1, 30).Select(i => "f" + i).ToArray();
        SetFacebookUser("100", "Ann", string.Join(",", friends));
        Played();
        Load("Menu");
        Click("RatedGame");
        Assert.Equal(friends.Append("100"), AppData.FriendList);
        Assert.Contains("FB.API GET me/friends?limit=25&offset=25 ok", Log);
        Until(() => PlayerPrefs.HasKey("UserId"));
    }
}
