/*
 * Runs the Lobby scene against the relay that NetworkTest starts, with Peer clients acting as
 * other players. Some tests host a room through the Lobby's fields and buttons and inspect it from
 * a Peer in the lobby. Others let Peers host rooms with HostRoom and join them through the list,
 * the password dialog and the opponent dialogs. The last test stops the relay and restarts it on
 * the same port.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using PhotonCloud;
using UnityEngine;
using Xunit;

public class LobbyTests : NetworkTest
{
    /// <summary>
    /// Room properties with {0} to {3} filled in by Replace, since string.Format would read the
    /// JSON braces as placeholders. Comment is itself a JSON string holding the host's name and a
    /// rating of 1100.
    /// </summary>
    const string Lobby = "{\"ServerName\":\"{0}\",\"Password\":\"{1}\",\"Comment\":\"{\\\"Name\\\":\\\"{2}\\\",\\\"Rating\\\":1100}\",\"GameType\":\"{3}\"}";

    static void OpenLobby()
    {
        Played();
        Load("Lobby");
        Until(() => PhotonNetwork.insideLobby);
    }

    // The other player hosts a room as the Lobby would, its password listed as the hash.
    static Peer HostRoom(string server, string password, string name, string type = AppData.GAME_TYPE_HOST_GAME)
    {
        var peer = new Peer();
        // The password goes through AppData.HashPassword, and an empty password is hashed too.
        string props = Lobby.Replace("{0}", server).Replace("{1}", AppData.HashPassword(password)).Replace("{2}", name).Replace("{3}", type);
        // lobbyProps names the properties that are sent in room lists.
        peer.Send("{\"op\":\"create\",\"name\":null,\"max\":2,\"open\":true,\"visible\":true,\"props\":" + props +
            ",\"lobbyProps\":[\"ServerName\",\"Password\",\"Comment\",\"GameType\"],\"player\":{\"Name\":\"" + name + "\",\"Rating\":1100}}");
        // Returns only after the relay confirms the room, so the room exists before the game looks
        // for it.
        peer.Expect("joined");
        return peer;
    }

    static string[] ListedServers()
    {
        // Server names of the join list's rows, in display order.
        return Find("Canvas/JoinGameFrame/ScrollContent").transform.Cast<Transform>().Select(t => t.Find("ServerName").GetComponent<UnityEngine.UI.Text>().text).ToArray();
    }

    [Fact]
    public void HostedGameIsListedWithItsPropertiesAndBothAcceptingLoadsTheNetworkGame()
    {
        OpenLobby();
        Player.Type("ServerName", "Alpha");
        Player.Type("Password", "pw");
        Click("Create");
        Assert.True(Shown("Loading"));
        Until(() => PhotonNetwork.inRoom);

        using var peer = new Peer();
        // A Peer in the lobby receives the room list, and the game's room is its first entry.
        peer.Send("{\"op\":\"lobby\"}");
        JsonNode room = peer.Expect("list")["rooms"][0];
        Assert.Equal("Alpha", (string)room["props"]["ServerName"]);
        // The lobby's clients never see the password itself.
        Assert.DoesNotContain("pw", ((string)room["props"]["Password"]).ToLowerInvariant());
        Assert.NotEmpty((string)room["props"]["Password"]);
        Assert.Equal(AppData.GAME_TYPE_HOST_GAME, (string)room["props"]["GameType"]);
        // No one is signed in, so the host's name in Comment is Guest.
        Assert.Equal("Guest", new JSONObject((string)room["props"]["Comment"]).GetField("Name").str);

        // Joining as Bob with a rating of 1200 brings up the opponent dialog with his details.
        peer.Send("{\"op\":\"join\",\"name\":\"" + room["name"] + "\",\"player\":{\"Name\":\"Bob\",\"Rating\":1200}}");
        Until(() => Shown("OpponentFoundDialog"));
        Assert.Equal("Bob", TextOf("OpponentFoundDialog/PlayerFrame/Player1Name"));
        Assert.Equal("1200", TextOf("OpponentFoundDialog/PlayerFrame/Rating"));
        Player.Frames(2);
        Assert.True(PhotonNetwork.inRoom);

        // The Peer, actor 2, marks itself ready before Accept. The test passes if the network
        // scene loads or if the log says it couldn't be loaded.
        peer.Send("{\"op\":\"props\",\"id\":2,\"props\":{\"Ready\":true}}");
        Click("Accept");
        Until(() => Application.loadedLevelName == "NetworkGameScene" || Log.Contains("'NetworkGameScene' couldn't be loaded"));
    }

    [Fact]
    public void CancelLeavesTheRoomAndOpponentLeavingShowsTheDisconnectedDialog()
    {
        OpenLobby();
        Click("Create");
        Until(() => PhotonNetwork.inRoom);
        Click("Cancel");
        // Cancel has left the room by the time Click's frame is done.
        Assert.False(PhotonNetwork.inRoom);

        using Peer peer = HostRoom("Alpha", "", "Ann");
        Until(() => PhotonNetwork.GetRoomList().Length == 1);
        Click("JoinGame");
        // A room with an empty password is listed as unlocked and joins with no dialog.
        Click("ServerItemUnlocked");
        Until(() => Shown("OpponentFoundDialog"));
        // Closing the Peer's connection makes the game report its opponent as gone.
        peer.Dispose();
        Until(() => Shown("OpponnentDisconectedDialog"));
        Assert.Equal("Ann", TextOf("OpponnentDisconectedDialog/PlayerFrame/DisconectedPlayerName"));
        Click("DisconnectedContinue");
        Assert.False(Shown("OpponnentDisconectedDialog"));
    }

    [Fact]
    public void JoinListsHostedRoomsFiltersByPrefixAndAsksLockedRoomsForThePassword()
    {
        using Peer alpha = HostRoom("Alpha", "", "Ann"), beta = HostRoom("beta", "secret", "Bea"), quick = HostRoom("Quick", "", "Q", AppData.GAME_TYPE_QUICK_PLAY);
        OpenLobby();
        // Three rooms exist, but the join list shows only the two hosted games and not the
        // quick-play room.
        Until(() => PhotonNetwork.GetRoomList().Length == 3);
        Click("JoinGame");
        Assert.Equal(new[] { "Alpha", "beta" }, ListedServers());

        // BE keeps beta and drops Alpha, so the filter ignores case.
        Player.Type("Search", "BE");
        Click("Filter");
        Player.Frames(1);
        Assert.Equal(new[] { "beta" }, ListedServers());

        Click("ServerItemLocked");
        Assert.Equal("beta", TextOf("PasswordDialog/ServerName"));
        Player.Type("PasswordField", "wrong");
        Click("OK");
        // A wrong password shows the label and keeps the dialog open.
        Assert.True(Shown("PasswordDialog/PasswordLabel"));
        Player.Type("PasswordField", "secret");
        Click("OK");
        Until(() => Shown("OpponentFoundDialog"));
        Assert.Equal("Bea", TextOf("OpponentFoundDialog/PlayerFrame/Player1Name"));

        Click("Decline");
        // Declining leaves the room, and the host Peer sees actor 2 exit.
        Assert.Equal(2, (int)beta.Expect("exit")["id"]);
    }

    [Fact]
    public void LostCloudShowsConnectionLostAndContinueConnectsAgain()
    {
        OpenLobby();
        // The port is kept so a new relay can start where PHOTON_CLOUD already points.
        int port = Cloud.Port;
        Cloud.Stop();
        Until(() => Shown("ConnectionLostDialog"));
        Relay again = Relay.Start(port);
        Click("ConnectionLostContinue");
        Until(() => PhotonNetwork.insideLobby);
        // The new relay is not the Cloud field, so Dispose won't stop it; it is stopped here.
        again.Stop();

        Player.Run("back");
        Player.Frames(2);
        Assert.Equal("Menu", Application.loadedLevelName);
        // Leaving the Lobby by the back key also disconnects from the cloud.
        Assert.False(PhotonNetwork.connected);
    }
}
