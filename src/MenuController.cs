/*
 * Drives the main menu scene: it starts the Facebook SDK, logs the player in, loads their profile
 * and friend list into AppData, and sends each menu button to a scene load or a matchmaking
 * request. Rated games and the leaderboard both first call SyncUser, which copies the Parse user
 * record into AppData and settles any pending game state. SyncUser's save callback only sets a
 * flag; Update polls that flag and then either starts QuickPlay or loads the leaderboard scene,
 * depending on AppData.IsRatedGame. DialogIsOn is shared by every dialog handler and gates the
 * buttons, the back key and whether a Photon room is kept.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Parse;
using Facebook;
using Facebook.MiniJSON;
using ChartboostSDK;

public class MenuController : MonoBehaviour {

    public GameObject QuickPlayNetworkManager;
    public GameObject QuickPlayBtn;
    public GameObject LobbyBtn;
    public GameObject PracticeBtn;
    public GameObject LeaderboardBtn;
    public GameObject Logo;
    public GameObject Sound;
    public Sprite SoundIsOn;
    public Sprite SoundIsOff;

    public GameObject OpponentFoundDialog;
    public GameObject OpponentFoundDialogPlayerFrame;
    public GameObject Loading;
    public GameObject OpponnentDisconectedDialog;
    public GameObject OpponentDiscnonectedDialogPlayerFrame;
    public Texture DefaultAvatar;
    public GameObject ConnectionLostDialog;
    public GameObject TutorialPanel;

    /// <summary>
    /// True while the waiting panel or a match dialog is shown. While it is set, Update keeps the
    /// player in their Photon room, the back key closes a dialog instead of quitting, and RatedGame
    /// and Lobby do nothing.
    /// </summary>
    private bool DialogIsOn = false;
    private bool RejectedGame = false;

    public GameObject AudioManager;

    /// <summary>
    /// Set by SyncUser once the user record is in AppData, possibly from inside the save callback,
    /// and cleared by Update when it acts on it, so each sync causes exactly one navigation.
    /// </summary>
    private bool SyncIsDone = false;

    public GoogleAnalyticsV3 googleAnalytics;

    void Awake()
    {
        // Keeps the Parse object alive across scene loads, so it is not destroyed when this menu
        // loads another scene.
        DontDestroyOnLoad(GameObject.Find("Parse"));
        if (!FB.IsInitialized)
        {
            // OnJustInit only logs, so Awake starts the SDK without logging in; login happens
            // later, from a button.
            FB.Init(OnJustInit, null);
        }

        // Caches an interstitial at the default location so it is ready to show without a download
        // delay.
        Chartboost.cacheInterstitial(CBLocation.Default);

        AppData.CallGoogleAnalyticsScreenLog(googleAnalytics);
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Screen", Application.loadedLevelName);

        CheckSoundState();
    }

    void CheckSoundState()
    {
        // With no saved "Sound" key, AppData.SoundState is left untouched and the sprite set in
        // the scene is kept; only the off state swaps the sprite.
        if (PlayerPrefs.HasKey("Sound"))
        {
            AppData.SoundState = PlayerPrefs.GetInt("Sound");
            if (AppData.SoundState == AppData.SOUND_IS_OFF)
            {
                Sound.GetComponent<Image>().sprite = SoundIsOff;
            }
        }
    }

    void OnJustInit()
    {
        Debug.Log("FB is Initialized");
    }

    public void OnFBInit()
    {
        if (FB.IsInitialized)
        {
            if (!FB.IsLoggedIn)
            {
                // With no session, login comes first and OnFacebookLogin then makes the same two
                // API calls as the else branch below.
                FB.Login("publish_actions, user_friends", OnFacebookLogin);
            }
            else
            {
                AppData.isFBLogined = true;
                // The friend list is reset before the friends request, because OnFriendsGetDone
                // only appends to it.
                AppData.FriendList = new List<string>();
                FB.API("me?fields=id,name,picture", HttpMethod.GET, OnApiDone);
                FB.API("me/friends", HttpMethod.GET, OnFriendsGetDone);
            }
        }
    }

    public void OnFacebookLogin(FBResult result)
    {
        if (FB.IsLoggedIn)
        {
            AppData.isFBLogined = true;
            AppData.FriendList = new List<string>();
            FB.API("me?fields=id,name,picture", HttpMethod.GET, OnApiDone);
            FB.API("me/friends", HttpMethod.GET, OnFriendsGetDone);
        }
        else
        {
            Debug.Log("User cancelled login");
            Debug.Log(result.Text);
            Debug.Log(result);
            Debug.Log(result.ToString());
        }
    }

    public void OnApiDone(FBResult result)
    {
        if (result != null)
        {
            // A null result is skipped, but a result whose JSON lacks "id" or "name" is not
            // checked before .str is read.
            JSONObject dict = new JSONObject(result.Text);
            if (!dict.IsNull)
            {
                Debug.Log(AppData.MyFBId + " - " + FB.UserId);
                AppData.MyFBId = dict.GetField("id").str;
                AppData.MyName = dict.GetField("name").str;
                AppData.MyImage = "https://graph.facebook.com/" + FB.UserId + "/picture?type=large&return_ssl_resources=1";

                Debug.Log(AppData.MyName);
                // ParseRegister runs only after the id, name and image fields have been filled
                // from this response.
                AppData.ParseRegister();
            }
        }
    }

    public void OnFriendsGetDone(FBResult result)
    {
        if (result != null)
        {
            JSONObject dict = new JSONObject(result.Text);
            if (!dict.IsNull)
            {
                Debug.Log(dict.GetField("data"));
                JSONObject list = dict.GetField("data");
                if (AppData.FriendList == null)
                {
                    AppData.FriendList = new List<string>();
                }
                // Each page's ids are appended; nothing removes duplicates, so repeating the first
                // request without resetting the list adds the same ids again.
                foreach (JSONObject friends in list.list)
                {
                    string id = friends.GetField("id").str;

                    AppData.FriendList.Add(id);
                }
                if (dict.HasField("paging"))
                {
                    JSONObject paging = dict.GetField("paging");
                    if (paging.HasField("next"))
                    {
                        // The first request carries no limit or offset, so the first page uses the
                        // server's default size. Each later page advances the offset by
                        // FACEBOOK_FRIENDS_LIMIT: with a limit of L and a starting offset of 0,
                        // the requests ask for offsets L, 2L, 3L and so on, until a page comes
                        // back without a "next" link.
                        AppData.FacebookFriendsOffset += AppData.FACEBOOK_FRIENDS_LIMIT;
                        string query = "me/friends?limit=" + AppData.FACEBOOK_FRIENDS_LIMIT + "&offset=" + AppData.FacebookFriendsOffset;
                        FB.API(query, HttpMethod.GET, OnFriendsGetDone);
                    }
                    else
                        AppData.FriendList.Add(AppData.MyFBId);
                }
                Debug.Log(AppData.FriendList.Count);
            }
        }
    }

    // Use this for initialization
    void Start () {

        // IsRatedGame and SyncIsDone are reset so that only a sync started by a button in this
        // scene triggers a navigation in Update, and a leaderboard sync goes to the leaderboard
        // scene.
        AppData.GetMostRecentUserParameters();
        AppData.IsRatedGame = false;
        SyncIsDone = false;

        if (AppData.isTutorial())
        {
            TutorialPanel.SetActive(true);
        }

        if (AppData.FriendList != null)
        {
            for (int i = 0; i < AppData.FriendList.Count; i++)
            {
                Debug.Log(AppData.FriendList[i]);
            }
        }
    }
	
	// Update is called once per frame
	void Update () {

        // The Escape key is also the Android back button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackPressed();
        }

        // The player stays in a Photon room only while a dialog is up. Leaving the waiting or
        // opponent-found dialog therefore drops the room on the next frame.
        if (PhotonNetwork.inRoom && !DialogIsOn)
        {
            PhotonNetwork.LeaveRoom();
        }

        // A first login's saved name and rank go to the prefs here, on the main thread, using the values read
        // back from the user record.
        if (AppData.UserParametersSaved)
        {
            AppData.UserParametersSaved = false;
            AppData.SaveUserParameters(ParseUser.CurrentUser.Get<string>("name"),
                                       ParseUser.CurrentUser.Get<int>("rank"),
                                       ParseUser.CurrentUser.Get<string>("userid"));
        }

        if (SyncIsDone)
        {
            // IsRatedGame is true only when RatedGame started the sync and false when LeaderBoard
            // did, so the same flag sends the player to matchmaking or to the leaderboard scene.
            if (AppData.IsRatedGame)
            {
                Debug.Log("Rated Game Load");
                SyncIsDone = false;
                // Clears the score flag before matchmaking, so an earlier successful update is not
                // mistaken for one from this match.
                AppData.ScoreUpdatedSuccessfully = false;
                QuickPlayNetworkManager.GetComponent<QuickPlayNetworkManager>().QuickPlay();
            }
            else
            {
                SyncIsDone = false;
                Debug.Log("LeaderBoard Load");
                Application.LoadLevel("LeaderBoards");
            }
        }
    }

    void OnBackPressed()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Back");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();

        // With no dialog open, back quits the app. Otherwise it closes one dialog, checked in a
        // fixed order: loading, then opponent found, then opponent disconnected, then connection
        // lost.
        if (!DialogIsOn)
        {
            Application.runInBackground = true;
            Application.Quit();
        }
        else
        {
            if (Loading.activeSelf)
            {
                CancelWaiting();
            }
            else if (OpponentFoundDialog.activeSelf)
            {
                OpponentFoundDecline();
            }
            else if (OpponnentDisconectedDialog.activeSelf)
            {
                OpponentDisconectedContinue();
            }
            else if (ConnectionLostDialog.activeSelf)
            {
                ConnectionLostContinue();
            }
        }
    }

    public void CancelWaiting()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Cancel Waiting");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();

        Loading.SetActive(false);
        // Stops the network manager's search before the room is left, so it does not join another
        // room.
        QuickPlayNetworkManager.GetComponent<QuickPlayNetworkManager>().isSearchingGame = false;
        PhotonNetwork.LeaveRoom();
        DialogIsOn = false;
    }

    public void WaitingState()
    {
        DialogIsOn = true;
        Loading.SetActive(true);
    }

    public void OpponentFoundAccept()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Opponent Found Accept");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();

        // The dialog stays open and DialogIsOn stays true, so the room is kept while CheckReady
        // waits for both sides.
        OpponentFoundDialog.transform.Find("AcceptText").gameObject.SetActive(true);
        QuickPlayNetworkManager.GetComponent<QuickPlayNetworkManager>().CheckReady();
    }

    public void OpponentFoundDecline()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Opponent Found Decline");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();

        RejectedGame = true;
        // The room is left and the dialog hidden together; DialogIsOn is cleared last.
        PhotonNetwork.LeaveRoom();
        OpponentFoundDialog.SetActive(false);
        DialogIsOn = false;
    }

    public void OpponentDisconectedContinue()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Opponent Disconected Continue");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        DialogIsOn = false;
        OpponnentDisconectedDialog.SetActive(false);
    }

    public void ConnectionLostContinue()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Connection Lost Continue");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        DialogIsOn = false;
        ConnectionLostDialog.SetActive(false);
        // The connection-lost dialog appears only on a timeout, so this reconnects to the master
        // server from scratch.
        QuickPlayNetworkManager.GetComponent<QuickPlayNetworkManager>().InitMasterServer();
    }

    public void SoundClick()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Sound Click");

        if (AppData.SoundState == AppData.SOUND_IS_ON)
        {
            // No Sound
            AppData.SoundState = AppData.SOUND_IS_OFF;
            Sound.GetComponent<Image>().sprite = SoundIsOff;
        }
        else
        {
            AppData.SoundState = AppData.SOUND_IS_ON;
            // With Sound
            Sound.GetComponent<Image>().sprite = SoundIsOn;
            // Button audio is played only after the state has been switched to on.
            AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        }

        // Persisted under the same "Sound" key that CheckSoundState reads in Awake.
        PlayerPrefs.SetInt("Sound", AppData.SoundState);
    }

    public void RatedGame()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": RatedGame");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();

        Debug.Log("Rated Game");
        if (!DialogIsOn)
        {
            if(FB.IsInitialized)
            {
                Debug.Log("Is Initialized");

                if (FB.IsLoggedIn)
                {
                    Debug.Log("Is Logged In "+FB.UserId);
                    if(AppData.FriendList == null)
                    {
                        // The friend list is fetched only if no login callback has built it yet;
                        // the request is not awaited before the sync below.
                        FB.API("me/friends", HttpMethod.GET, OnFriendsGetDone);
                    }
                    if (ParseUser.CurrentUser != null)
                    {
                        Debug.Log(AppData.MyName);
                        RejectedGame = false;
                        // Resets match state before the sync, so QuickPlay, which Update calls
                        // once SyncIsDone is set, starts from empty dialogs and a level that is
                        // marked not loaded.
                        PlayerTest.LevelIsLoaded = false;
                        AppData.IsRatedGame = true;

                        AppData.CleanUpOldData(OpponentFoundDialog, OpponentFoundDialogPlayerFrame, OpponentDiscnonectedDialogPlayerFrame, DefaultAvatar);
                        SyncUser();
                    }
                    else
                    {
                        // With no Parse user yet, this press only registers the player; SyncUser
                        // is not called on this press.
                        AppData.ParseRegister();
                    }
                }
                else
                {
                    Debug.Log("Isn't Logged in");
                    // This login requests no extra permissions, unlike the one in OnFBInit.
                    FB.Login(string.Empty, OnFacebookLogin);
                }
            }
            else
            {
                // OnFBInit continues with the login or the profile fetch, but not with the sync;
                // that needs another press.
                FB.Init(OnFBInit, null);
            }
        }
    }

    public void Lobby()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Lobby");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();

        if (!DialogIsOn)
        {
            // Disconnects from Photon before loading the lobby scene.
            PhotonNetwork.Disconnect();
            AppData.IsRatedGame = false;
            Application.LoadLevel("Lobby");
        }
    }

    public void Practice()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Practice");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();

        // Unlike the other buttons, Photon is disconnected here even when a dialog is open; only
        // the scene load is gated.
        PhotonNetwork.Disconnect();
        print("shigxomargaq Practice");
        if (!DialogIsOn)
        {
            Application.LoadLevel("PracticeModeSelection");
        }
    }
    
    public void LeaderBoard()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Leaderboard");

        AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        
        // The disconnect and the IsRatedGame reset also run before the dialog check, so a later
        // sync from any path goes to the leaderboard.
        PhotonNetwork.Disconnect();
        AppData.IsRatedGame = false;

        if (!DialogIsOn)
        {

            if (FB.IsInitialized)
            {
                Debug.Log("Is Initialized");
                if (FB.IsLoggedIn)
                {
                    Debug.Log("Is Logged In " + FB.UserId);
                    if (AppData.FriendList == null)
                    {
                        FB.API("me/friends", HttpMethod.GET, OnFriendsGetDone);
                    }
                    if (ParseUser.CurrentUser != null)
                    {
                        SyncUser();
                    }
                    else
                    {
                        AppData.ParseRegister();
                    }
                }
                else
                {
                    Debug.Log("Isn't Logged in");
                    FB.Login(string.Empty, OnFacebookLogin);
                }
            }
            else
            {
                FB.Init(OnFBInit, null);
            }

        }
    }
    
    void SyncUser()
    {
        if (ParseUser.CurrentUser != null)
        {
            bool isChanged = false;

            // Fills AppData from the Parse user first, so the pending-game rating below overwrites
            // MyRating.
            AppData.MyName = ParseUser.CurrentUser.Get<string>("name");
            AppData.MyRating = ParseUser.CurrentUser.Get<int>("rank");
            AppData.MyImage = AppData.GenerateFBImageUrl(ParseUser.CurrentUser.Get<string>("userid"));
            AppData.MyFBId = ParseUser.CurrentUser.Get<string>("userid");

            // Also writes the same values to the local prefs.
            AppData.SaveUserParameters(ParseUser.CurrentUser.Get<string>("name"), ParseUser.CurrentUser.Get<int>("rank"), ParseUser.CurrentUser.Get<string>("userid"));


            string gameState = null;
            Debug.Log("Check gameState Key");
            if (ParseUser.CurrentUser.ContainsKey("gameState"))
            {
                gameState = ParseUser.CurrentUser.Get<string>("gameState");
            }
            Debug.Log("gameState = " + gameState);


            // A non-empty gameState holds the ratings of a game that was not settled. Its rating
            // is recalculated here with a result argument of 0, and the field is then cleared. For
            // example, a stored MyRating of 1500 and OpponentRating of 1600 give rank
            // CalculateRating(1500, 1600, 0).
            if (gameState != null && gameState != string.Empty)
            {
                JSONObject myJsonObj = new JSONObject(gameState);
                int MyLastRating = (int)myJsonObj.GetField("MyRating").n;
                int OpponentLastRating = (int)myJsonObj.GetField("OpponentRating").n;

                AppData.MyRating = AppData.CalculateRating(MyLastRating, OpponentLastRating, 0);
                ParseUser.CurrentUser["rank"] = AppData.MyRating;
                ParseUser.CurrentUser["gameState"] = string.Empty;
                isChanged = true;
            }

            if (isChanged)
            {
                // SyncIsDone is set only when the save succeeds; a failed save leaves it false, so
                // Update does not navigate.
                ParseUser.CurrentUser.SaveAsync().ContinueWith(t =>
                {
                    if (t.IsCanceled || t.IsFaulted)
                    {
                        // Save failed: the gameState goes back on the user, so the next sync applies it again
                        Debug.Log("Shit !");
                        // MyRating keeps the recalculated value in AppData even though the save
                        // failed.
                        ParseUser.CurrentUser["gameState"] = gameState;
                    }
                    else
                    {
                        // Save succeeded
                        Debug.Log("Score updated");
                        Debug.Log(AppData.IsRatedGame);
                        SyncIsDone = true;
                        Debug.Log(AppData.MyName);
                    }
                });
            }
            else
            {
                SyncIsDone = true;
            }
            Debug.Log(AppData.MyName);
        }
    }

    void OnDisconnectedFromPhoton()
    {
        Debug.Log("Gavarda an Gavida");
    }

    void OnConnectionFail(DisconnectCause cause)
    {
        // Server-side and exception disconnects are only logged; only a timeout shows the
        // connection-lost dialog.
        if (cause == DisconnectCause.DisconnectByServer || cause == DisconnectCause.DisconnectByServerLogic || cause == DisconnectCause.Exception)
        {
            Debug.Log("Gavarda an Gaagdes");
        }
        else if (cause == DisconnectCause.TimeoutDisconnect)
        {
            Debug.Log("Interneti ar gaq Yleo");
            // DialogIsOn is set so that the buttons are blocked until ConnectionLostContinue
            // reconnects.
            DialogIsOn = true;
            ConnectionLostDialog.SetActive(true);
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("Player Fucked Your Game Up Bitch !");
        // Hides the opponent-found dialog if it is open, leaves the now half-empty room, then
        // shows the disconnected dialog.
        OpponentFoundDialog.SetActive(false);
        PhotonNetwork.LeaveRoom();
        OpponentLeftGame();
    }


    void OpponentLeftGame()
    {
        DialogIsOn = true;
        OpponnentDisconectedDialog.SetActive(true);
        // Fills the dialog from the opponent fields that AppData holds for the current match. The
        // picture loads in a coroutine on this object, so it can appear after the dialog does.
        OpponentDiscnonectedDialogPlayerFrame.transform.Find("DisconectedPlayerName").GetComponent<Text>().text = AppData.OpponentName;
        OpponentDiscnonectedDialogPlayerFrame.transform.Find("DisconectedRating").GetComponent<Text>().text = AppData.OpponentRating.ToString();
        StartCoroutine(AppData.LoadImage(OpponentDiscnonectedDialogPlayerFrame.transform.Find("DisconectedPlayerImage").gameObject.GetComponent<RawImage>(), AppData.OpponentImage));
    }
}
