/*
 * Holds the game's shared settings and session state as static members, plus helpers around them:
 * font scaling, Elo-style rating updates, password hashing, local saves in PlayerPrefs, profile
 * image loading, analytics logging and syncing the player with a Parse user record. Scenes read
 * and write the statics directly, and these values persist across scene loads. The player's name
 * and rating move between three places: the statics, PlayerPrefs (SaveUserParameters and
 * GetMostRecentUserParameters) and the cloud record (ParseRegister, SyncUser and UpdateRating).
 * Parse saves finish in continuations that only set static flags such as ScoreUpdatedSuccessfully
 * and UserParametersSaved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class AppData : MonoBehaviour
{
    public GameObject invalid;
    public enum BoardSizes
    {
        Small,
        Medium,
        Large
    }

    public enum CpuModes
    {
        Easy,
        Medium,
        Hard,
        Expert
    }

    /// <summary>
    /// Base width for GetFontSize: screens wider than this scale fonts up, and narrower ones scale
    /// them down.
    /// </summary>
    public const float MinWidth = 320;

    public const float VirtualWidth = 1920;
    public const float VirtualHeight = 1080;
    public const string INVALID_MY_COLOR_TXT = "You can't choose your own color twice.";
    public const string INVALID_OPPONENT_COLOR_TXT = "You can't choose your opponent's color.";
    public const string SHARED_SUCCESSFULLY_TXT = "Game result is shared successfully";
    public const string SHARED_UNSUCCESSFULLY_TXT = "Game result isn't shared successfully, Please try again.";

    public const string GAMERESULT_YOU_WON = "YOU WON!";
    public const string GAMERESULT_DRAW = "DRAW!";
    public const string GAMERESULT_YOU_LOST = "YOU LOST!";

    public const int SOUND_IS_ON = 1;
    public const int SOUND_IS_OFF = 0;

    /// <summary>
    /// Holds SOUND_IS_ON or SOUND_IS_OFF; AudioManager plays clips only when it equals SOUND_IS_ON,
    /// so any other value mutes them.
    /// </summary>
    public static int SoundState = SOUND_IS_ON;

    public static bool ChartBoostAddFinished = true;

    public const string QUICK_PLAY = "QuickPlay";
    public const string LOBBY = "Lobby";
    public const string PRACTICE = "Practice";
    public const string LEADERBOARD = "LeaderBoard";
    public const string SINGLE_MODE = "SingleMode";
    public const string VERSUS_MODE = "VersusMode";


    public const string BOARD_SMALL = "Small";
    public const float BOARD_SMALL_MARGIN = 82f;
    public const float BOARD_SMALL_STARTING_MARGIN = 450f;
    public const float BOARD_SMALL_SCALE = 2.08f;

    public const string BOARD_MEDIUM = "Medium";
    public const float BOARD_MEDIUM_MARGIN = 54f;
    public const float BOARD_MEDIUM_STARTING_MARGIN = 460f;
    public const float BOARD_MEDIUM_SCALE = 1.4f;

    public const string BOARD_LARGE = "Large";
    public const float BOARD_LARGE_MARGIN = 40f;
    public const float BOARD_LARGE_STARTING_MARGIN = 460f;
    public const float BOARD_LARGE_SCALE = 1.08f;
    public const string GAME_TYPE_QUICK_PLAY = "QuickPlay";
    public const string GAME_TYPE_HOST_GAME = "HostGame";
    public const string GAME_TYPE_JOIN_GAME = "JoinGame";


    public const int PLAYER_TIP_SHOW_NUMBER = 4;
    public const int PLAYER_TIP_HIDE_IN_SECONDS = 3;


    public const int ExpertMode = 6;
    public const int HardMode = 5;
    public const int MediumMode = 4;
    public const int EasyMode = 3;


    public const string DEFAULT_NAME = "Guest";
    public const int DEFAULT_RATING = 1000;

    /// <summary>
    /// GAME_STARTED and GAME_INFO are PlayerPrefs keys. SaveGameInfo sets the flag to
    /// GAME_IS_STARTED together with the JSON, and ClearSavedGame sets GAME_IS_FINISHED and empties
    /// the JSON.
    /// </summary>
    public const string GAME_STARTED = "GameStarted";
    public const int GAME_IS_STARTED = 1;
    public const int GAME_IS_FINISHED = 0;
    public const string GAME_INFO = "GameInfo";
    /// <summary>
    /// Field names inside the game-info JSON. SyncUser reads MY_RATING and OPPONENT_RATING back
    /// from the cloud gameState, so renaming them breaks that read.
    /// </summary>
    public const string MY_NAME = "MyName";
    public const string MY_RATING = "MyRating";
    public const string MY_IMAGE = "MyImage";
    public const string OPPONNENT_NAME = "OpponentName";
    public const string OPPONENT_RATING = "OpponentRating";
    public const string OPPONENT_IMAGE = "OpponentImage";

    /// <summary>
    /// MY_NAME_PREF_KEY has the same text as MY_NAME, but one is a PlayerPrefs key and the other a
    /// field inside the GAME_INFO JSON, so they never collide.
    /// </summary>
    public const string MY_NAME_PREF_KEY = "MyName";
    public const string MY_RANK_PREF_KEY = "MyRank";
    public const string MY_USER_ID_PREF_KEY = "UserId";

    public const int FACEBOOK_FRIENDS_LIMIT = 25;

    /// <summary>
    /// Category, action and label strings passed to CallGoogleAnalyticsEventLog.
    /// </summary>
    public const string GAIEventCategoryScreen = "Screen";
    public const string GAIEventCategoryButton = "Button";
    public const string GAISoundClick = "Sound Click";
    public const string GAIBackClick = "Back";
    public const string GAICancelWaiting = "Cancel Waiting";
    public const string GAIOpponentFoundAccept = "Opponent Found Accept";
    public const string GAIOpponentFoundDecline = "Opponent Found Decline";
    public const string GAIOpponentDisconectedContinue = "Opponent Disconected Continue";
    public const string GAIConnectionLost = "Connection Lost Continue";
    public const string GAIRatedGame = "RatedGame";
    public const string GAILobby = "Lobby";
    public const string GAIPractice = "Practice";
    public const string GAILeaderboard = "Leaderboard";
    public const string GAITopGlobal = "TopGlobal";
    public const string GAITopFriends = "TopFriends";
    public const string GAIPlay = "Play";
    public const string GAISkip = "Skip";
    public const string GAITutotiralContinue = "Continue After Tutorial";
    public const string GAITutorialStartOver = "Start Over after Tutorial";
    public const string GAIExit = "Exit";
    public const string GAIReplay = "Replay";
    public const string GAIExitDialogQuit = "ExitDialog Quit";
    public const string GAIExitDialogBack = "ExitDialog Back";
    public const string GAIGameOverDialogMenu = "Menu";
    public const string GAIGameOverDialogShare = "Share";
    public const string GAILobbyPasswordDialogOK = "OK";
    public const string GAILobbyCreateGame = "Create Game";
    public const string GAILobbyJoinGame = "Join Game";
    public const string GAILobbyHostGame = "Host Game";
    public const string GAILobbyJoinServer = "Join Server";





    public static bool GameOver = false;

    public static bool OpponentHasGameOver = false;

    public static bool ShouldFinishTheGame = false;

    public static int MaxScore = 24 * 24;

    public static int SinglePlayerMode = 0;

    /// <summary>
    /// BoardSize and CpuMode hold enum ordinals cast to int (Small = 0, Easy = 0, Expert = 3), not
    /// the board name strings or the EasyMode to ExpertMode values.
    /// </summary>
    public static int BoardSize = (int)BoardSizes.Small;

    public static int CpuMode = (int)CpuModes.Easy;

    public static bool isFBLogined = false;

    public static string MyFBId, OpponentFBId, MyImage, OpponentImage;

    public static int MyScore = 0, OpponentScore = 0;

    public static string MyName = DEFAULT_NAME, OpponentName = DEFAULT_NAME;
    /// <summary>
    /// Both ratings start at DEFAULT_RATING. GetMostRecentUserParameters and SyncUser can overwrite
    /// MyRating from local or cloud storage.
    /// </summary>
    public static int MyRating = DEFAULT_RATING, OpponentRating = DEFAULT_RATING;

    public static bool IsRatedGame = false;

    public static Image MyTimerImage;
    public static Image OpponentTimerImage;

    /// <summary>
    /// Set to true inside Parse save continuations after a successful save; nothing here resets
    /// them.
    /// </summary>
    public static bool ScoreUpdatedSuccessfully = false;

    public static bool UserParametersSaved = false;

    public static bool RatedGameClick = false;

    public static int FacebookFriendsOffset = 0;

    public static List<string> FriendList;

    public static int GetFontSize(int currentFontSize)
    {
        // Screen.width / MinWidth is rounded to one decimal before scaling, and the product is
        // truncated. On a 640-pixel screen the factor is 2.0, so a size of 14 becomes 28.
        return (int)(currentFontSize * Math.Round(Screen.width / MinWidth, 1));
    }

    public static void ShowChartboostInterestial()
    {
        // Shows the cached interstitial for the default location, then caches the next one so a
        // later call has an ad ready.
        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
    }

    public static void cannotPickOpponentsColorNotify()
    {
        // Each call spawns a new copy of the prefab loaded from Resources under "invalid"; nothing
        // here destroys it.
        Instantiate(Resources.Load("invalid"));
    }

    public static int CalculateRating(int ratingA, int ratingB, int win)
    {
        // Elo expected score for A. With both ratings at 1000 it is 0.5; with A at 1000 and B at
        // 1200 it is 1 / (1 + 10^0.5), about 0.24.
        float expectedScore = 1f / (1 + Mathf.Pow(10f, ((ratingB - ratingA) / 400f)));

        // Uses a K factor of 32, truncated to int. At 1000 vs 1000, a win (1) gives 1016 and a
        // loss (0) gives 984. A win at 1000 vs 1200 gives 1000 + 32 × 0.76 = 1024.31, stored as
        // 1024.
        return (int)(ratingA + 32 * (win - expectedScore));
    }

    /// <summary>
    /// A hosted game lists its password's SHA-256 hash in the lobby, so no client can read the password; an empty
    /// password stays empty and keeps the game unlocked.
    /// </summary>
    public static string HashPassword(string password)
    {
        // Only the exact empty string skips hashing; a password made of spaces is hashed like any
        // other.
        if (password == string.Empty)
        {
            return password;
        }
        using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
        {
            // BitConverter.ToString writes uppercase hex pairs joined by hyphens, so the 32-byte
            // digest becomes a 95-character string. Every client must produce the same form for
            // hashes to match.
            return BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password)));
        }
    }


    public static string SaveGameInfo(string myName, int myRating, string myImage, string opponentName, int opponentRating, string opponentImage)
    {

        // Builds a JSON object from both players' details. The same text is stored and returned,
        // so the caller gets exactly what was saved.
        JSONObject gameInfo = new JSONObject(JSONObject.Type.OBJECT);
        gameInfo.AddField(MY_NAME, myName);
        gameInfo.AddField(MY_RATING, myRating);
        gameInfo.AddField(MY_IMAGE, myImage);
        gameInfo.AddField(OPPONNENT_NAME, opponentName);
        gameInfo.AddField(OPPONENT_RATING, opponentRating);
        gameInfo.AddField(OPPONENT_IMAGE, opponentImage);
        // The started flag is written together with the JSON, and ClearSavedGame undoes both
        // writes.
        PlayerPrefs.SetInt(GAME_STARTED, GAME_IS_STARTED);
        PlayerPrefs.SetString(GAME_INFO, gameInfo.print(false));
        return gameInfo.print(false);
    }

    public static void ClearSavedGame()
    {
        PlayerPrefs.SetInt(GAME_STARTED, GAME_IS_FINISHED);
        PlayerPrefs.SetString(GAME_INFO, string.Empty);
    }

    // ==============           Facebook            ================

    public static IEnumerator LoadImage(RawImage facebookImage, string url)
    {
        // Skips the download for null, empty or the literal text "Null", which leaves the target's
        // current texture in place.
        if (url == null || url == string.Empty || url == "Null")
        {
            yield break;
        }

        WWW www = new WWW(url);

        // Yielding the WWW suspends the coroutine until the request finishes, so this method has
        // to be run through StartCoroutine.
        yield return www;
        if (www.isDone)
        {
            // The texture is applied only when there is no error and both the downloaded texture
            // and the target exist, since the target can be destroyed during the download. Every
            // path disposes the request.
            if (www.error == null)
            {
                if (www.texture != null && facebookImage != null)
                {
                    facebookImage.texture = www.texture;
                }

                if (www != null)
                {
                    www.Dispose();
                    www = null;
                }
            }
            else
            {
                www.Dispose();
                www = null;
            }
        }
        else
        {
            www.Dispose();
            www = null;
        }
    }


    public static string GenerateFBImageUrl(string fbId)
    {
        // Builds the Graph API address of the user's large profile picture from the given id.
        return "https://graph.facebook.com/" + fbId + "/picture?type=large&return_ssl_resources=1";
    }

    public static bool isTutorial()
    {

        // On first launch the key is missing, so it is created as 1 and the tutorial runs.
        if (!PlayerPrefs.HasKey("tutorial"))
        {
            PlayerPrefs.SetInt("tutorial", 1);
            return true;
        }

        // After that the method returns true while the stored value is 1 and false for any other
        // value; this method never changes the value itself.
        int t = PlayerPrefs.GetInt("tutorial");
        if (t == 1)
        {
            return true;
        }
        return false;
    }


    // ====================  Parse.com  ==================== //
    public static void UpdateRating()
    {
        Debug.Log("Current User " + ParseUser.CurrentUser);
        // Does nothing without a logged-in Parse user. Otherwise it pushes the local name and
        // rating and empties gameState, so SyncUser finds no pending game to score as a loss.
        if (ParseUser.CurrentUser != null)
        {
            Debug.Log("Sending Score: " + MyRating);
            Debug.Log(MyName + " " + MyRating);
            ParseUser.CurrentUser["name"] = MyName;
            ParseUser.CurrentUser["rank"] = MyRating;
            ParseUser.CurrentUser["gameState"] = string.Empty;
            ParseUser.CurrentUser.SaveAsync().ContinueWith(t =>
            {
                if (t.IsCanceled || t.IsFaulted)
                {
                    Debug.Log("Score update Shitted in his Pants !");
                }
                else
                {
                    Debug.Log("Score updated");
                    // Set only on success; on failure the flag keeps its previous value.
                    ScoreUpdatedSuccessfully = true;
                }
            });
        }
    }

    public static void ParseRegister()
    {
        Debug.Log("ParseStartsLog");
        // Signs in to Parse with the Facebook user id, token and expiry read from FB at call time,
        // so the Facebook login must already be complete.
        ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt).ContinueWith((Task<ParseUser> t) =>
        {
            if (t.IsFaulted || t.IsCanceled)
            {

                // Logging out leaves no current user after a failed sign-in.
                ParseUser.LogOut();
                Debug.Log("Unknown error. Try again later.");
                if (t.IsFaulted)
                    Debug.Log("" + t.Exception.InnerExceptions[0].Message);
            }
            else
            {
                Debug.Log("Login Success");
                // The record is seeded only when it has no name yet: the Facebook id, local name
                // and rating are written and saved. If a name already exists nothing is saved, so
                // UserParametersSaved is not set on that path.
                if (!ParseUser.CurrentUser.ContainsKey("name") || ParseUser.CurrentUser["name"] == null || ParseUser.CurrentUser["name"] == string.Empty)
                {
                    Debug.Log("Name Shit");
                    ParseUser.CurrentUser["userid"] = FB.UserId;
                    ParseUser.CurrentUser["name"] = MyName;
                    ParseUser.CurrentUser["rank"] = MyRating;
                    ParseUser.CurrentUser.SaveAsync().ContinueWith(t2 =>
                            {
                                if (t2.IsCanceled || t2.IsFaulted)
                                { Debug.Log("Shit !"); }
                                else
                                {
                                    Debug.Log("Name and Rank Updated");
                                    // The local prefs are written only after the save succeeds; this
                                    // runs off the main thread, where PlayerPrefs can't be called, so
                                    // the menu's Update writes them.
                                    UserParametersSaved = true;
                                }
                            });
                }
                Debug.Log("User is LoggedIn");
            }
        });
    }


    public static void SyncUser()
    {

        if (ParseUser.CurrentUser != null)
        {
            // Collects every change and saves the user once at the end.
            bool shouldSaveUser = false;

            string name = null;
            if (ParseUser.CurrentUser.ContainsKey("name"))
            {
                name = ParseUser.CurrentUser.Get<string>("name");
            }
            // The local MyName wins: a missing or different cloud name is replaced.
            if (name != MyName)
            {
                ParseUser.CurrentUser["name"] = MyName;
                shouldSaveUser = true;
            }

            // MyRating is taken from the cloud "rank", overwriting any local value; a record with no
            // "rank" keeps the local one.
            if (ParseUser.CurrentUser.ContainsKey("rank"))
                MyRating = ParseUser.CurrentUser.Get<int>("rank");

            string gameState = null;
            if (ParseUser.CurrentUser.ContainsKey("gameState"))
            {
                gameState = ParseUser.CurrentUser.Get<string>("gameState");
            }
            // A non-empty gameState, stored with the SaveGameInfo field names, is scored as a
            // loss. If it holds MyRating 1000 and OpponentRating 1000, MyRating becomes 984. This
            // runs after the cloud rank is read, so it replaces that value, and gameState is
            // emptied so a later sync won't score it again.
            if (gameState != null && gameState != string.Empty)
            {

                JSONObject gameStateJson = new JSONObject(gameState, false);
                int myScore = (int)gameStateJson.GetField(AppData.MY_RATING).n;
                int opponentScore = (int)gameStateJson.GetField(AppData.OPPONENT_RATING).n;
                MyRating = AppData.CalculateRating(myScore, opponentScore, 0);
                ParseUser.CurrentUser["rank"] = MyRating;
                ParseUser.CurrentUser["gameState"] = string.Empty;
                shouldSaveUser = true;
            }

            if (shouldSaveUser)
            {
                ParseUser.CurrentUser.SaveAsync().ContinueWith(t =>
                {
                    if (t.IsCanceled || t.IsFaulted)
                    {
                        Debug.Log("Shit !");
                        // Puts the gameState read above back on the in-memory user, so a later
                        // SyncUser can score it again. The name and rank changes stay in memory.
                        ParseUser.CurrentUser["gameState"] = gameState;
                    }
                    else
                    {
                        Debug.Log("Score updated");
                    }
                });
            }
        }
    }
    // ==================================================================

    public static void SaveUserParameters(string name, int rank, string userId)
    {
        // Stores the three values under the keys that GetMostRecentUserParameters reads back.
        PlayerPrefs.SetString(MY_NAME_PREF_KEY, name);
        PlayerPrefs.SetInt(MY_RANK_PREF_KEY, rank);
        PlayerPrefs.SetString(MY_USER_ID_PREF_KEY, userId);
        Debug.Log(name + " " + rank + " " + userId);
    }

    public static void GetMostRecentUserParameters()
    {
        Debug.Log("Amovigot saxelebi");
        // Each static is overwritten only when its key exists, so a fresh install keeps the
        // defaults. A stored user id also rebuilds MyImage.
        if (PlayerPrefs.HasKey(MY_NAME_PREF_KEY))
        {
            MyName = PlayerPrefs.GetString(MY_NAME_PREF_KEY);
        }
        if (PlayerPrefs.HasKey(MY_RANK_PREF_KEY))
        {
            MyRating = PlayerPrefs.GetInt(MY_RANK_PREF_KEY);
        }
        if (PlayerPrefs.HasKey(MY_USER_ID_PREF_KEY))
        {
            MyFBId = PlayerPrefs.GetString(MY_USER_ID_PREF_KEY);
            MyImage = AppData.GenerateFBImageUrl(MyFBId);
        }
        Debug.Log(MyName + " " + MyRating + " " + MyFBId + " " + MyImage);
    }

    public static void CleanUpOldData(GameObject OpponentFoundDialog, GameObject opponentFoundDialogPlayerFrame, GameObject OpponentDisconectedDialogPlayerFame, Texture defaultAvatar)
    {
        // Hides AcceptText and resets the opponent fields in both dialogs to DEFAULT_NAME,
        // DEFAULT_RATING and the given avatar. Children are looked up by exact name: a renamed
        // child makes Find return null, and the next call throws.
        OpponentFoundDialog.transform.Find("AcceptText").gameObject.SetActive(false);

        opponentFoundDialogPlayerFrame.transform.Find("Player1Name").gameObject.GetComponent<Text>().text = DEFAULT_NAME;
        opponentFoundDialogPlayerFrame.transform.Find("Rating").gameObject.GetComponent<Text>().text = DEFAULT_RATING.ToString();
        opponentFoundDialogPlayerFrame.transform.Find("Player1Image").GetComponent<RawImage>().texture = defaultAvatar;

        OpponentDisconectedDialogPlayerFame.transform.Find("DisconectedPlayerName").gameObject.GetComponent<Text>().text = DEFAULT_NAME;
        OpponentDisconectedDialogPlayerFame.transform.Find("DisconectedRating").gameObject.GetComponent<Text>().text = DEFAULT_RATING.ToString();
        OpponentDisconectedDialogPlayerFame.transform.Find("DisconectedPlayerImage").gameObject.GetComponent<RawImage>().texture = defaultAvatar;
    }

    public static void CallGoogleAnalyticsScreenLog(GoogleAnalyticsV3 googleAnalytics)
    {
        // A missing tracker is skipped, and any exception from the logger is only written to the
        // console, so analytics never interrupts the caller.
        if (googleAnalytics == null)
        {
            return;
        }
        try
        {
            // Logs the name of the currently loaded scene.
            googleAnalytics.LogScreen(Application.loadedLevelName);
        }
        catch (Exception e) { Debug.Log(e.Message); }
    }

    public static void CallGoogleAnalyticsEventLog(GoogleAnalyticsV3 googleAnalytics, string eventCategory, string eventAction, string eventLabel)
    {
        // Uses the same guard and exception handling as the screen log; the event value passed is
        // 0.
        if (googleAnalytics == null)
        {
            return;
        }
        try
        {
            googleAnalytics.LogEvent(eventCategory, eventAction, eventLabel, 0);
        }
        catch (Exception e) { Debug.Log(e.Message); }
    }

}
