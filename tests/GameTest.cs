/*
 * The constructor points the log, prefs and Parse store at a new temp directory through
 * environment variables. It also clears Facebook and Parse sign-in and AppData's static fields,
 * reloads prefs and seeds Unity's random numbers. Dispose resets the engine and deletes the
 * directory. The helpers wrap Host.Player so that Load and Click each run one frame after acting,
 * and Until keeps running frames for work that finishes on other threads. Because all of this sets
 * process-wide variables and statics, the assembly attribute runs tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh player with its own prefs, log and Parse files, as a new install would.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Created per fixture instance, and xunit makes one instance per test, so no two tests share
    /// files.
    /// </summary>
    protected readonly string Dir = Directory.CreateTempSubdirectory("game-test").FullName;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_LOG_FILE", Path.Combine(Dir, "game.log"));
        Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(Dir, "prefs.json"));
        Environment.SetEnvironmentVariable("PARSE_STORE_FILE", Path.Combine(Dir, "parse.json"));
        SetFacebookUser(null, null);
        // Resets FB's static properties through reflection.
        foreach (string p in new[] { "IsInitialized", "IsLoggedIn" }) typeof(FB).GetProperty(p).SetValue(null, false);
        ParseUser.LogOut();
        AppData.SoundState = AppData.SOUND_IS_ON;
        AppData.FriendList = null;
        AppData.FacebookFriendsOffset = 0;
        AppData.MyName = AppData.OpponentName = AppData.DEFAULT_NAME;
        AppData.MyRating = AppData.OpponentRating = AppData.DEFAULT_RATING;
        AppData.MyFBId = AppData.MyImage = null;
        // Reloaded after the prefs path above is set, so prefs come from this test's directory.
        PlayerPrefs.Reload();
        // A fixed seed, so anything drawn from Unity's Random repeats between runs.
        UnityEngine.Random.InitState(7);
    }

    public virtual void Dispose()
    {
        // The engine is reset first. A directory that can't be deleted is left in place rather
        // than failing the test.
        Engine.Reset();
        try { Directory.Delete(Dir, true); }
        catch (IOException) { }
    }

    /// <summary>
    /// Passing null removes a variable, which is how the constructor signs no one in.
    /// </summary>
    protected static void SetFacebookUser(string id, string name, string friends = null)
    {
        Environment.SetEnvironmentVariable("FB_USER_ID", id);
        Environment.SetEnvironmentVariable("FB_USER_NAME", name);
        Environment.SetEnvironmentVariable("FB_FRIEND_IDS", friends);
    }

    // Past the first run: no tutorial.
    protected static void Played() { PlayerPrefs.SetInt("tutorial", 0); }

    protected static void Load(string scene)
    {
        Player.Load(scene);
        Player.Frames(1);
    }

    protected static void Click(string name)
    {
        // Player.Click returns false when no active button has that name, and the message names
        // it.
        Assert.True(Player.Click(name), "no active button " + name);
        Player.Frames(1);
    }

    // An object by path from an active object: "GameOverDialog/GameResult".
    protected static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        // The first name goes through GameObject.Find, which sees only active objects, while
        // Transform.Find below also finds inactive children. A missing step gives null.
        Transform t = GameObject.Find(names[0])?.transform;
        for (int i = 1; i < names.Length && t != null; i++) t = t.Find(names[i]);
        return t?.gameObject;
    }

    /// <summary>
    /// A missing object counts as not shown.
    /// </summary>
    protected static bool Shown(string path) { return Find(path)?.activeInHierarchy == true; }
    protected static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }
    protected static string SpriteOf(string path) { return Find(path).GetComponent<Image>().sprite.name; }
    /// <summary>
    /// Requires exactly one user in the store; Single throws otherwise.
    /// </summary>
    protected static ParseUser Stored { get { return ParseUser.Query.FindAsync().Result.Single(); } }
    /// <summary>
    /// Empty until the game has written its first log line.
    /// </summary>
    protected string Log { get { return File.Exists(Path.Combine(Dir, "game.log")) ? File.ReadAllText(Path.Combine(Dir, "game.log")) : string.Empty; } }

    // Runs frames until the condition holds, for work that ends off the main thread.
    protected static void Until(Func<bool> condition, int frames = 500)
    {
        // The condition is checked before every frame. With 10 ms sleeps, the default 500 frames
        // wait at least five seconds before the final assert fails.
        for (int i = 0; i < frames && !condition(); i++)
        {
            Player.Frames(1);
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(condition());
    }
}
