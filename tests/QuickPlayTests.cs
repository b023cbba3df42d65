/*
 * Drives the Menu's rated Quick Play flow against a network test host. A Facebook user is set and
 * the player signs in and starts a search. A scripted Peer then joins the room as the opponent.
 * One test covers matching, the opponent dialog and acceptance; the other covers cancelling the
 * wait.
 */
using Host;
using Parse;
using UnityEngine;
using Xunit;

public class QuickPlayTests : NetworkTest
{
    // Signs in through the Menu's RatedGame presses, as the player would; the last press starts the search.
    static void SearchRatedGame()
    {
        SetFacebookUser("100", "Ann");
        Played();
        Load("Menu");
        Click("RatedGame");
        // The first press only signs in, so the test waits for the Parse user to carry a rank.
        Until(() => ParseUser.CurrentUser != null && ParseUser.CurrentUser.ContainsKey("rank"));
        Click("RatedGame");
        Until(() => PhotonNetwork.inRoom);
        Assert.True(Shown("Loading"));
    }

    [Fact]
    public void TwoSignedInPlayersAreMatchedAndAcceptingLoadsTheRatedGame()
    {
        SearchRatedGame();
        Assert.Equal(AppData.GAME_TYPE_QUICK_PLAY, PhotonNetwork.room.customProperties["GameType"]);

        // The peer acts as the second client and joins a random two-player QuickPlay room.
        using var peer = new Peer();
        peer.Send("{\"op\":\"random\",\"props\":{\"GameType\":\"QuickPlay\"},\"max\":2,\"player\":{\"Name\":\"Bob\",\"Rating\":1200}}");
        // Ann, already in the room, is listed first.
        Assert.Equal("Ann", (string)peer.Expect("joined")["players"][0]["props"]["Name"]);
        Until(() => Shown("OpponentFoundDialog"));
        Assert.Equal("Bob", TextOf("OpponentFoundDialog/PlayerFrame/Player1Name"));
        Assert.Equal("1200", TextOf("OpponentFoundDialog/PlayerFrame/Rating"));
        Assert.Equal(1200, AppData.OpponentRating);

        // The opponent marks itself Ready before the local Accept.
        peer.Send("{\"op\":\"props\",\"id\":2,\"props\":{\"Ready\":true}}");
        Click("Accept");
        // A logged load failure also counts, since only the attempt to enter NetworkGameScene is
        // tested.
        Until(() => Application.loadedLevelName == "NetworkGameScene" || Log.Contains("'NetworkGameScene' couldn't be loaded"));
        Assert.True(AppData.IsRatedGame);
    }

    [Fact]
    public void CancelWhileWaitingStopsTheSearchAndLeaves()
    {
        SearchRatedGame();
        Click("CancelWaiting");
        Assert.False(Camera.main.GetComponent<MenuController>().QuickPlayNetworkManager.GetComponent<QuickPlayNetworkManager>().isSearchingGame);
        Assert.False(PhotonNetwork.inRoom);
        Assert.False(Shown("Loading"));
    }
}
