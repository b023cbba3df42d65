/*
 * Seeds the Parse store file with users, signs in through the Menu as a Facebook user and checks
 * the rows of the LeaderBoards scene. Each row is a child of ScrollContent with Order, Name and
 * Rating texts and an AvatarMask image.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderBoardTests : GameTest
{
    // Three rated players, and a user the sign-in has made but not yet named and rated.
    const string Store = @"{""_User"":{
        ""a"":{""name"":""Ann"",""rank"":1700,""userid"":""111"",""facebookId"":""111""},
        ""b"":{""name"":""Bob"",""rank"":900,""userid"":""222"",""facebookId"":""222""},
        ""c"":{""name"":""Cid"",""rank"":1600,""userid"":""333"",""facebookId"":""333""},
        ""d"":{""facebookId"":""444""}}}";

    static Transform[] Rows() { return Find("Canvas/ScrollContent").transform.Cast<Transform>().ToArray(); }
    static string Cell(Transform row, string name) { return row.Find(name).GetComponent<Text>().text; }
    /// <summary>
    /// Gives one string per row, such as 1. Ann 1700.
    /// </summary>
    static string[] Listed() { return Rows().Select(r => Cell(r, "Order") + " " + Cell(r, "Name") + " " + Cell(r, "Rating")).ToArray(); }

    // Signs in as player 999 (friends Ann and Bob) through the Menu's LeaderBoard button, as a user would.
    void OpenFromMenu()
    {
        // Written before the Menu loads, so the sign-in finds these users.
        File.WriteAllText(Path.Combine(Dir, "parse.json"), Store);
        Played();
        SetFacebookUser("999", "Me", "111,222");
        Load("Menu");
        // The first click signs in and updates the player's name and rank, which shows in the log;
        // only the second click opens the board. The board then lists four rows, the three rated
        // players and this one, without user d.
        Click("LeaderBoard");
        Until(() => Log.Contains("Name and Rank Updated"));
        Click("LeaderBoard");
        Until(() => Application.loadedLevelName == "LeaderBoards" && Rows().Length == 4);
    }

    [Fact]
    public void SignedInPlayerSeesEveryoneByRankWithOwnRowMarkedAndBackReturnsToMenu()
    {
        OpenFromMenu();
        // Rows are sorted by rating from 1700 down, and only the player's own row has
        // CurrentUserMask.
        Assert.Equal(new[] { "1. Ann 1700", "2. Cid 1600", "3. Me 1000", "4. Bob 900" }, Listed());
        Assert.Equal(new[] { "DefaultMask", "DefaultMask", "CurrentUserMask", "DefaultMask" },
            Rows().Select(r => r.Find("AvatarMask").GetComponent<Image>().sprite.name));

        Click("Back");
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void TopFriendsKeepsFriendsAndPlayerAndEachListReplacesTheLast()
    {
        OpenFromMenu();
        // Friends 111 and 222 plus the player, so Cid drops out.
        Click("TopFriends");
        Until(() => Rows().Length == 3);
        Assert.Equal(new[] { "1. Ann 1700", "2. Me 1000", "3. Bob 900" }, Listed());
        Assert.Equal("CurrentUserMask", Rows()[1].Find("AvatarMask").GetComponent<Image>().sprite.name);

        Click("TopGlobal");
        Until(() => Rows().Length == 4);
        // Still four rows after more frames, not 4 + 3, so the global list replaced the friends
        // list.
        Host.Player.Frames(5);
        Assert.Equal(4, Rows().Length);

        // The back key leaves for the Menu.
        Host.Player.Run("back");
        Host.Player.Frames(2);
        Assert.Equal("Menu", Application.loadedLevelName);
    }
}
