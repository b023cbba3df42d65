/*
 * Plays NetworkGameScene against a Peer that acts as the opponent on the relay. Start connects the
 * game, puts both players in room r with the game as host or joiner, loads the scene and creates
 * the Peer's player object there. After that the test speaks the game's RPCs itself, sending with
 * Rpc or Move and reading the game's messages with Sent. Both boards are 12 × 12, and the Peer's
 * coordinates are this board's mirrored through its centre, which Tiles applies. The last two
 * theories first sign in to Parse so the rating can be stored and read back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using Parse;
using UnityEngine;
using Xunit;

public class NetworkGameTests : NetworkTest
{
    /// <summary>
    /// Button names by colour index: Colors[2] is Green for a cell of colour 2, and red is 5.
    /// </summary>
    static readonly string[] Colors = { "Light_Blue", "Blue", "Green", "Yellow", "Orange", "Red" };
    /// <summary>
    /// Made by Start and closed in Dispose.
    /// </summary>
    Peer peer;
    int view; // the view id of the Peer's player object

    static NetworkBoard Board { get { return Camera.main.GetComponent<NetworkBoard>(); } }
    static int ColorAt(int i, int j) { return Board.Board[i, j].transform.Find("FloodObjectNew").GetComponent<FloodObject>().Color; }

    public override void Dispose()
    {
        // The Peer's socket is closed before NetworkTest disconnects the game and stops the relay.
        peer?.Dispose();
        base.Dispose();
    }

    // The game in NetworkGameScene with the Peer in the room: the game hosts it (master: Player1, moves first) or joins the Peer's.
    void Start(bool host, bool rated = false)
    {
        Played();
        Load("PracticeModeSelection"); // the Menu leaves any room it did not match for
        AppData.MyName = "Ann";
        AppData.OpponentName = "Bob";
        AppData.IsRatedGame = rated;
        // AppData is static, so flags left by an earlier test are cleared here.
        AppData.OpponentHasGameOver = AppData.ScoreUpdatedSuccessfully = false;
        // Connects to the relay that NetworkTest named in PHOTON_CLOUD.
        PhotonNetwork.ConnectUsingSettings("1.0");
        Until(() => PhotonNetwork.connected);
        peer = new Peer();
        if (host)
        {
            // As host the game creates room r and becomes Player1, and the Peer then joins it.
            PhotonNetwork.CreateRoom("r", new RoomOptions { maxPlayers = 2 }, null);
            Until(() => PhotonNetwork.inRoom);
            peer.Send("{\"op\":\"join\",\"name\":\"r\",\"player\":{}}");
            peer.Expect("joined");
        }
        else
        {
            peer.Send("{\"op\":\"create\",\"name\":\"r\",\"max\":2,\"open\":true,\"visible\":true,\"props\":{},\"lobbyProps\":[],\"player\":{}}");
            peer.Expect("joined");
            PhotonNetwork.JoinRoom("r");
            Until(() => PhotonNetwork.inRoom);
        }
        Application.LoadLevel("NetworkGameScene");
        // The game announces its own player object: Player1 when it hosts and Player2 when it
        // joins.
        Assert.Equal(host ? "Player1" : "Player2", (string)peer.Expect("inst")["prefab"]);
        // The Peer's object takes the other slot. Hosting gives it view 2001, and 2001 / 1000 = 2
        // names the prefab Player2; joining gives view 1001 and Player1.
        view = host ? 2001 : 1001;
        peer.Send("{\"op\":\"inst\",\"prefab\":\"Player" + view / 1000 + "\",\"view\":" + view + ",\"pos\":[0,0,0]}");
    }

    // An RPC from the Peer's player object to its copy here.
    void Rpc(string method, params JsonNode[] args)
    {
        peer.Send(new JsonObject { ["op"] = "rpc", ["view"] = view, ["method"] = method, ["args"] = new JsonArray(args) }.ToJsonString());
    }

    // The arguments of the next RPC of that name that the game sent the Peer.
    JsonArray Sent(string method)
    {
        // Messages before the match are dropped, so each RPC is read once and in order. Expect
        // throws if none comes within its frames.
        while (true)
        {
            JsonObject m = peer.Expect("rpc");
            if ((string)m["method"] == method) return m["args"].AsArray();
        }
    }

    // Cells as the Peer's board holds them: mirrored through the centre of this one.
    static string Tiles(IEnumerable<(int i, int j, int color)> cells)
    {
        // A cell at row i, column j goes out as row 11 − i, column 11 − j, so (0, 0) becomes (11,
        // 11) and (11, 11) becomes (0, 0).
        return new JsonArray(cells.Select(c => (JsonNode)new JsonObject { ["Color"] = c.color, ["Row"] = 11 - c.i, ["Column"] = 11 - c.j }).ToArray()).ToJsonString();
    }

    // A red board (5) but for the cells given.
    static (int i, int j, int color)[] Layout(params (int i, int j, int color)[] cells)
    {
        // Index k runs over 144 cells, with row k / 12 and column k % 12 (k = 13 is 1, 1). Each
        // cell is the given cell at that place or a red one.
        return Enumerable.Range(0, 144).Select(k => cells.FirstOrDefault<(int i, int j, int color)>(c => c.i == k / 12 && c.j == k % 12, (k / 12, k % 12, 5))).ToArray();
    }

    // The Peer's move as its PlayerTest sends it: its region (cells as this board shows them) in the colour picked.
    void Move(int color, params (int i, int j)[] cells)
    {
        // Sent in the order the game itself uses, as the host test reads it: colour, region,
        // score, then turn. The score is the region's size, 2 for two cells.
        Rpc("OpponentColorRPC", color);
        Rpc("SyncMyMoveRPC", Tiles(cells.Select(c => (c.i, c.j, color))));
        Rpc("UpdateScoreRPC", cells.Length);
        Rpc("NextTurnRPC", true);
        // Returns once the game has the turn back.
        Until(() => PlayerTest.MyTurn);
    }

    void AssertResult(string result, int mine, int opponent)
    {
        // The names are the ones Start put in AppData.
        Until(() => Shown("GameOverDialog"));
        Assert.Equal(result, TextOf("GameOverDialog/GameResult"));
        Assert.Equal(mine.ToString(), TextOf("GameOverDialog/DialogPlayer1Frame/Player1Score"));
        Assert.Equal(opponent.ToString(), TextOf("GameOverDialog/DialogPlayer2Frame/Player2Score"));
        Assert.Equal("Ann", TextOf("GameOverDialog/DialogPlayer1Frame/Player1Name"));
        Assert.Equal("Bob", TextOf("GameOverDialog/DialogPlayer2Frame/Player2Name"));
    }

    [Fact]
    public void HostSendsItsBoardMovesPassesTheTurnAndLosesWhenItsTimerRunsOut()
    {
        Start(host: true);
        Assert.Equal("Ann", TextOf("Player1Frame/Player1Name"));
        Assert.Equal("Bob", TextOf("Player2Frame/Player2Name"));
        // Bob sent no rating, and 1000 is shown.
        Assert.Equal("1000", TextOf("Player2Frame/Rating"));
        // The host sends all 144 cells in its own coordinates, each matching its board here, then
        // sends ResetChildrenRPC.
        JsonArray board = JsonNode.Parse((string)Sent("BoardSyncRPC")[0]).AsArray();
        Assert.Equal(144, board.Count);
        Assert.All(board, t => Assert.Equal((int)t["Color"], ColorAt((int)t["Row"], (int)t["Column"])));
        Sent("ResetChildrenRPC");

        // The first colour that neither corner holds is a legal move.
        int color = Enumerable.Range(0, 6).First(c => c != ColorAt(0, 0) && c != ColorAt(11, 11)), first = ColorAt(0, 0);
        Click("Color_" + Colors[color]);
        // The corner's old colour can be picked again: its button is back and its inert copy gone.
        Assert.True(Shown("ColorButtonPanel/Color_" + Colors[first]) && !Shown("ColorButtonPanel/Color_" + Colors[first] + "_Fake"));
        // The move goes out in the order Move copies. The region is all in the new colour, and its
        // size is both shown as the score and sent.
        Assert.Equal(color, (int)Sent("OpponentColorRPC")[0]);
        JsonArray region = JsonNode.Parse((string)Sent("SyncMyMoveRPC")[0]).AsArray();
        Assert.All(region, t => Assert.Equal(color, (int)t["Color"]));
        Assert.Equal(region.Count.ToString(), TextOf("Player1Score"));
        Assert.Equal(region.Count, (int)Sent("UpdateScoreRPC")[0]);
        Assert.True((bool)Sent("NextTurnRPC")[0]);
        Assert.False(PlayerTest.MyTurn);
        // The turn passes, so only the opponent's timer runs.
        Assert.True(AppData.OpponentTimerImage.enabled && !AppData.MyTimerImage.enabled);

        // Not this player's turn: a click changes nothing.
        Click("Color_" + Colors[Enumerable.Range(0, 6).First(c => c != color && c != ColorAt(11, 11))]);
        Assert.Equal(color, ColorAt(0, 0));

        int theirs = Enumerable.Range(0, 6).First(c => c != color);
        // The Peer takes its corner and (10, 11), so that cell changes here and the Peer's score
        // is 2.
        Move(theirs, (11, 11), (10, 11));
        Assert.Equal(theirs, ColorAt(10, 11));
        Assert.Equal(theirs, PlayerTest.OpponentColor);
        Assert.Equal("2", TextOf("Player2Score"));
        Assert.True(AppData.MyTimerImage.enabled && !AppData.OpponentTimerImage.enabled);

        // Four frames with the 10f argument let this player's turn timer run out.
        Player.Frames(4, 10f);
        // Losing on time sends GameOverRPC and gives every cell to the opponent, 0 to 144.
        Assert.True((bool)Sent("GameOverRPC")[0]);
        AssertResult("YOU LOST!", 0, 144);
    }

    [Fact]
    public void SecondPlayerGetsTheBoardMirroredAndWinsTheFreeCellsWhenTheOpponentIsClosedIn()
    {
        Start(host: false);
        (int, int, int)[] layout = Layout((0, 0, 0), (11, 11, 1), (10, 11, 2), (5, 5, 3));
        // The joiner takes the board from the host, and Tiles mirrors it so it lands here as laid
        // out.
        Rpc("BoardSyncRPC", Tiles(layout));
        Rpc("ResetChildrenRPC", true);
        // The Peer's row 0, column 0 (its corner) is this board's bottom-right.
        Assert.Contains("{\"Color\":1,\"Row\":0,\"Column\":0}", Tiles(layout));
        // Waits until the sync has reached this corner.
        Until(() => ColorAt(11, 11) == 1);
        Assert.All(layout, c => Assert.Equal(c.Item3, ColorAt(c.Item1, c.Item2)));
        // The opponent's colour comes from the corner it holds, 11, 11.
        Assert.Equal(1, PlayerTest.OpponentColor);

        // The host moves first, so this click is ignored and the score stays 0.
        Click("Color_Red");
        Assert.Equal("0", TextOf("Player1Score"));
        Move(2, (11, 11), (10, 11));
        Assert.Equal(2, ColorAt(11, 11));
        Assert.Equal("2", TextOf("Player2Score"));

        // Now red floods the 140 red cells plus the corner, 141. The colour-3 cell at (5, 5) is
        // shut in and not taken.
        Click("Color_Red");
        Assert.Equal("141", TextOf("Player1Score"));
        Assert.Equal(141, (int)Sent("UpdateScoreRPC")[0]);
        // At the end the free cell (5, 5) goes to this player, 141 + 1 = 142, and takes its red.
        Rpc("FinishTheGameRPC", true);
        AssertResult("YOU WON!", 142, 2);
        Assert.Equal(5, ColorAt(5, 5));
    }

    [Fact]
    public void PlayerClosedInEndsTheGameWithTheBoardFilledForTheOpponent()
    {
        Start(host: true);
        (int i, int j, int color)[] layout = Layout((0, 0, 0), (1, 0, 2), (0, 1, 2), (11, 11, 1), (5, 5, 3));
        // The board is set directly as host, with colour first and then row and column.
        foreach (var c in layout) Board.SetColor(c.color, c.i, c.j);
        Board.RefreshChildren(0, null);
        Player.Frames(1);
        // Green joins the two touching cells, 1 + 2 = 3.
        Click("Color_Green");
        Assert.Equal("3", TextOf("Player1Score"));

        // The Peer takes its corner and all 139 red cells, closing this player in, and the game
        // then sends FinishTheGameRPC.
        Move(5, layout.Where(c => c.color == 5 || c.i == 11 && c.j == 11).Select(c => (c.i, c.j)).ToArray());
        Assert.True((bool)Sent("FinishTheGameRPC")[0]);
        // The lone (5, 5) goes to the opponent, 140 + 1 = 141, painted in its red.
        AssertResult("YOU LOST!", 3, 141);
        Assert.Equal(5, ColorAt(5, 5));
    }

    // The opponent's timer runs out here before its game over arrives, within the three-second grace.
    [Fact]
    public void OpponentsTimerRunningOutAfterItReportedGameOverWins()
    {
        Start(host: true);
        Click("Color_" + Colors[Enumerable.Range(0, 6).First(c => c != ColorAt(0, 0) && c != ColorAt(11, 11))]);
        // These frames run the opponent's timer out before its game over is sent.
        Player.Frames(31, 1f);
        Rpc("GameOverRPC", true);
        Until(() => AppData.OpponentHasGameOver);
        AssertResult("YOU WON!", 144, 0);
        // Later frames bring no disconnected dialog once the game over is in.
        Player.Frames(5, 1f);
        Assert.False(Shown("OpponnentDisconectedDialog"));
    }

    [Fact]
    public void OpponentsTimerRunningOutWithNoGameOverShowsItLeftOnceAfterTheGrace()
    {
        Start(host: true);
        Click("Color_" + Colors[Enumerable.Range(0, 6).First(c => c != ColorAt(0, 0) && c != ColorAt(11, 11))]);
        // Just after the timer runs out nothing shows yet. Three more frames pass the grace and
        // the dialog appears, which the Click proves.
        Player.Frames(31, 1f);
        Assert.False(Shown("OpponnentDisconectedDialog"));
        Player.Frames(3, 1f);
        Click("DisconnectedContinue");
        AssertResult("YOU WON!", 144, 0);
        // The dialog does not come back, even 40 frames later.
        Player.Frames(40, 1f);
        Assert.False(Shown("OpponnentDisconectedDialog"));
    }

    [Theory]
    [InlineData(false, 1000)]
    [InlineData(true, 984)]
    public void OnlyARatedGameLeftUnfinishedIsStoredAndSettledAsALossOnTheNextSignIn(bool rated, int rating)
    {
        // Signs in to Parse as user 10 and stores a profile rated 1000 before the game starts.
        SetFacebookUser("10", "Ann");
        ParseFacebookUtils.LogInAsync("10", null, default).Wait();
        ParseUser.CurrentUser["name"] = "Ann";
        ParseUser.CurrentUser["rank"] = 1000;
        ParseUser.CurrentUser["userid"] = "10";
        ParseUser.CurrentUser.SaveAsync().Wait();
        Start(host: true, rated: rated);
        // Only a rated game stores a gameState on the user.
        Until(() => Stored.ContainsKey("gameState") == rated);

        // Two LeaderBoard clicks: the first is the sign-in, which settles any stored game, and the
        // second opens the board.
        Load("Menu");
        Click("LeaderBoard");
        Click("LeaderBoard");
        Until(() => Application.loadedLevelName == "LeaderBoards");
        // A rated game left open counts as a loss at equal 1000 ratings, 1000 − 16 = 984, while an
        // unrated one stays at 1000.
        Assert.Equal((rating, rating), (AppData.MyRating, Stored.Get<int>("rank")));
    }

    [Theory]
    [InlineData(true, "YOU WON!", "+16", 1016)]
    [InlineData(false, "YOU LOST!", "-16", 984)]
    public void RatedGameWonByTheOpponentLeavingOrLostByQuittingSavesTheNewRating(bool opponentLeaves, string result, string change, int rating)
    {
        ParseFacebookUtils.LogInAsync("10", null, default).Wait();
        ParseUser.CurrentUser["name"] = "Ann";
        ParseUser.CurrentUser["rank"] = 1000;
        Start(host: true, rated: true);
        // The opponent leaving wins 144 to 0 and +16, and quitting loses 0 to 144 and −16, from
        // 1000 either way.
        if (opponentLeaves)
        {
            peer.Send("{\"op\":\"leave\"}");
            Until(() => Shown("OpponnentDisconectedDialog"));
            Assert.Equal("Bob", TextOf("OpponnentDisconectedDialog/PlayerFrame/DisconectedPlayerName"));
            Click("DisconnectedContinue");
        }
        else
        {
            Click("Exit");
            Assert.True(Shown("ExitDialog"));
            Click("Quit");
        }
        AssertResult(result, opponentLeaves ? 144 : 0, opponentLeaves ? 0 : 144);
        Assert.Equal(change, TextOf("GameOverDialog/RatingChange"));
        Assert.Equal(rating.ToString(), TextOf("GameOverDialog/DialogPlayer1Frame/Rating"));
        // The save is asynchronous, so the test waits before reading the stored rank.
        Until(() => AppData.ScoreUpdatedSuccessfully);
        Assert.Equal(rating, Stored.Get<int>("rank"));
    }
}
