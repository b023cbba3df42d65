/*
 * Runs one online two-player match of a six-color board game in which each player picks a color on
 * their turn. Start creates the local player over the network, picks who moves first and fills in
 * the name, rating and picture slots. Update then runs every frame: it switches which color
 * buttons can be pressed, counts down a 30-second turn timer and watches the scores until they add
 * up to AppData.MaxScore. When that happens, TakeScreenshot captures the screen and ShowDialog
 * shows the result and applies the rating change. Quitting, pausing, a timeout, a lost connection
 * or a departed opponent all end the match by forcing the scores to a win or a loss.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Timers;
using System;
using Parse;

public class NetworkGameController : MonoBehaviour {
    public GameObject Player1Prefab;
    public GameObject Player2Prefab;
    public GameObject Player1;
    public GameObject Player2;
    /// <summary>
    /// Cached in Start and used by CollorClick to repaint and sync the board after a move.
    /// </summary>
    NetworkBoard boardController;
    public PlayerTest playerController;
    private PlayerTest playerController2;
    public GameObject ColorButtons;
    public Text Player1Score;
    public Text Player2Score;
    public GameObject Player1Frame;
    public GameObject Player2Frame;
    public Text ScoreDivisor;
    /// <summary>
    /// Both score labels point at the Player1 and Player2 texts; the local player is always shown
    /// in the Player1 slot.
    /// </summary>
    Text MyScore;
    Text OpponentScore;
    public GameObject GameOverDialog;
    public GameObject DialogPlayer1Frame;
    public GameObject DialogPlayer2Frame;
    /// <summary>
    /// True while any modal dialog is open; color clicks and the Exit button are ignored then, and
    /// Update starts the end-of-game capture only while it is false.
    /// </summary>
    private bool DialogIsOn;
    /// <summary>
    /// Set by ExitDialogQuit so that a later clean disconnect is not reported as the opponent
    /// leaving.
    /// </summary>
    public bool LeftWithExit;
    public GameObject ExitButton;
    public GameObject ExitDialog;
    public GameObject OpponnentDisconectedDialog;
    public GameObject OpponentDiscnonectedDialogPlayerFrame;
    public GameObject ConnectionLostDialog;
    public GameObject RatingChangeObject;
    /// <summary>
    /// Cleared only by ConnectionLostContinue, which keeps ShowDialog from calling
    /// AppData.UpdateRating for that match.
    /// </summary>
    private bool GameFinishedSuccessfully = true;
    private bool MoveIsMade = false;
    public Image Player1Image;
    public Image Player2Image;
    public Image MyImage;
    public Image OpponentImage;
    public RawImage RawPlayer1Image;
    public RawImage RawPlayer2Image;
    public RawImage RawMyImage;
    public RawImage RawOpponentImage;
    public Image Player1Timer;
    public Image Player2Timer;
    /// <summary>
    /// Makes sure the local turn timeout ends the game only once.
    /// </summary>
    private bool TimeFireUp;
    /// <summary>
    /// Makes sure the opponent-left grace delay is queued only once per match.
    /// </summary>
    private bool OpponentLeftFireUp;
    /// <summary>
    /// Indexed by color number 0 to 5, in the same order CollorClick uses; each fake button stands
    /// in for the real button of a color that cannot be chosen.
    /// </summary>
    GameObject[] buttons;
    GameObject[] fakeButtons;
    public GameObject AudioManager;
    public GameObject ShareDialog;
    public GameObject ChartboostOverlay;
    public GoogleAnalyticsV3 googleAnalytics;

    /// <summary>
    /// PNG bytes of the final screen, filled by TakeScreenshot and posted by DialogShare.
    /// </summary>
    byte[] screenshot;
    /// <summary>
    /// Makes sure the capture and ShowDialog run only once, even though Update and the disconnect
    /// handlers can each start TakeScreenshot.
    /// </summary>
    private bool ScreenShotIsTaken = false;



	// Use this for initialization
    void Awake()
    {
        // Logs a screen view, then an event tagged with the platform name and the loaded level
        // name.
        AppData.CallGoogleAnalyticsScreenLog(googleAnalytics);
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Screen", Application.loadedLevelName); 
    }
	void Start () {
        // InitGame runs first so that scores, flags and name labels are reset before anything
        // reads them; ColorButtonControllers must run before the first Update, which indexes both
        // button arrays.
        InitGame();
        ColorButtonControllers();
        boardController = GetComponent<NetworkBoard>();
        // The master client plays first: its own timer runs and the opponent's is hidden. The
        // other client starts with its own timer hidden and waits.
        if (PhotonNetwork.isMasterClient)
        {
            Player1 = PhotonNetwork.Instantiate(Player1Prefab.name, Vector3.zero, Quaternion.identity, 0);

            MyImage = Player1Image;
            RawMyImage = RawPlayer1Image;
            AppData.MyTimerImage = Player1Timer;
            AppData.MyTimerImage.color = Color.green;

            OpponentImage = Player2Image;
            RawOpponentImage = RawPlayer2Image;
            AppData.OpponentTimerImage = Player2Timer;
            AppData.OpponentTimerImage.color = Color.green;
            AppData.OpponentTimerImage.enabled = false;

            
            // Loads each player's picture from AppData into its slot asynchronously, so the
            // pictures can appear after the first frames.
            StartCoroutine(AppData.LoadImage(RawMyImage, AppData.MyImage)); 
            StartCoroutine(AppData.LoadImage(RawOpponentImage, AppData.OpponentImage));
            

            playerController = Player1.GetComponent<PlayerTest>();
            MyScore = Player1Score;
            OpponentScore = Player2Score;
            playerController.SetOpponentScoreView(OpponentScore);
            PlayerTest.MyTurn = true;
 
        }
        else
        {
            Player2 = PhotonNetwork.Instantiate(Player2Prefab.name, Vector3.zero, Quaternion.identity, 0);

            MyImage = Player1Image;
            RawMyImage = RawPlayer1Image;
            AppData.MyTimerImage = Player1Timer;
            AppData.MyTimerImage.color = Color.green;
            AppData.MyTimerImage.enabled = false;

            OpponentImage = Player2Image;
            RawOpponentImage = RawPlayer2Image;
            AppData.OpponentTimerImage = Player2Timer;
            AppData.OpponentTimerImage.color = Color.green;

            StartCoroutine(AppData.LoadImage(RawMyImage, AppData.MyImage)); 
            StartCoroutine(AppData.LoadImage(RawOpponentImage, AppData.OpponentImage));

            playerController = Player2.GetComponent<PlayerTest>();
            MyScore = Player1Score;
            OpponentScore = Player2Score;
            playerController.SetOpponentScoreView(OpponentScore);
            PlayerTest.MyTurn = false;
        }
        // Restores normal time in case an earlier scene paused it.
        Time.timeScale = 1;
	}

    /// <summary>
    /// Looks up the six real and six fake color buttons by name.
    /// </summary>
    private void ColorButtonControllers()
    {
        buttons = new GameObject[6];
        fakeButtons = new GameObject[6];

        buttons[0] = GameObject.Find("Color_Light_Blue");
        buttons[1] = GameObject.Find("Color_Blue");
        buttons[2] = GameObject.Find("Color_Green");
        buttons[3] = GameObject.Find("Color_Yellow");
        buttons[4] = GameObject.Find("Color_Orange");
        buttons[5] = GameObject.Find("Color_Red");

        fakeButtons[0] = GameObject.Find("Color_Light_Blue_Fake");
        fakeButtons[1] = GameObject.Find("Color_Blue_Fake");
        fakeButtons[2] = GameObject.Find("Color_Green_Fake");
        fakeButtons[3] = GameObject.Find("Color_Yellow_Fake");
        fakeButtons[4] = GameObject.Find("Color_Orange_Fake");
        fakeButtons[5] = GameObject.Find("Color_Red_Fake");

        

        // GameObject.Find only returns active objects, so the fake buttons must be active when the
        // scene loads; they are hidden here and shown again by Update for blocked colors.
        for(int i=0;i<6;i++){
            fakeButtons[i].SetActive(false);
        }
    }

    /// <summary>
    /// Resets the shared AppData match state and the score labels, and writes both names and
    /// ratings into the player frames.
    /// </summary>
    private void InitGame()
    {
        Time.timeScale = 1;
        Player1Score.text = "0";
        Player2Score.text = "0";
        TimeFireUp = false;
        OpponentLeftFireUp = false;
        AppData.GameOver = false;
        AppData.MyScore = 0;
        AppData.OpponentScore = 0;
        AppData.GameOver = false;
        AppData.ShouldFinishTheGame = false;
        Debug.Log(AppData.MaxScore);
        Player1Frame.transform.Find("Player1Name").gameObject.GetComponent<Text>().text = AppData.MyName;
        Player2Frame.transform.Find("Player2Name").gameObject.GetComponent<Text>().text = AppData.OpponentName;

        Player1Frame.transform.Find("Rating").gameObject.GetComponent<Text>().text = AppData.MyRating.ToString();
        Player2Frame.transform.Find("Rating").gameObject.GetComponent<Text>().text = AppData.OpponentRating.ToString();

        JSONObject gameStateJSON = new JSONObject(JSONObject.Type.OBJECT);
        gameStateJSON.AddField("MyRating", AppData.MyRating);
        gameStateJSON.AddField("OpponentRating", AppData.OpponentRating);
        // For a rated match the ratings from before it are saved on the current Parse user, if one
        // is logged in, so a match left unfinished is settled as a loss on the next sign-in.
        if (ParseUser.CurrentUser != null && AppData.IsRatedGame)
        {
            ParseUser.CurrentUser["gameState"] = gameStateJSON.print(false);
            ParseUser.CurrentUser.SaveAsync();
        }
    }

    /// <summary>
    /// Opens the exit confirmation, unless another dialog is already open.
    /// </summary>
    public void Exit()
    {
        if (!DialogIsOn)
        {
            AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Exit");
            this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
            DialogIsOn = true;
            ExitDialog.SetActive(true);
        }
    }

    /// <summary>
    /// Quitting counts as a full loss. With the opponent at MaxScore and the local player at 0, the
    /// scores add up to MaxScore, so CheckGameOver sets GameOver. The next Update then starts the
    /// capture, because DialogIsOn has been cleared here.
    /// </summary>
    public void ExitDialogQuit()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": ExitDialog Quit");
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        LeftWithExit = true;
        AppData.OpponentScore = AppData.MaxScore;
        AppData.MyScore = 0;
        CheckGameOver();

        DialogIsOn = false;
        ExitDialog.SetActive(false);
    }

    public void ExitDialogBack()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": ExitDialog Back");
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        DialogIsOn = false;
        ExitDialog.SetActive(false);
    }

    /// <summary>
    /// Leaves the match by disconnecting from Photon and loading the Menu scene.
    /// </summary>
    public void DialogMenu()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Menu");
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        Debug.Log("Menu");
        PhotonNetwork.Disconnect();
        Application.LoadLevel("Menu");
    }

    /// <summary>
    /// Posts the captured PNG to the player's photos through the Facebook Graph API;
    /// PhotoUploadCallback reports the outcome.
    /// </summary>
    public void DialogShare()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Share");
        Debug.Log("Share");
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        WWWForm screenShotImage = new WWWForm();
        screenShotImage.AddBinaryData("image", screenshot, "InteractiveConsole.png");

        screenShotImage.AddField("message", "Link");
        FB.API("me/photos", Facebook.HttpMethod.POST, PhotoUploadCallback, screenShotImage);
    }

    /// <summary>
    /// Waiting for the end of the frame lets rendering finish before ReadPixels copies the whole
    /// screen into an RGB texture, which is then PNG-encoded and kept for sharing.
    /// </summary>
    IEnumerator TakeScreenshot()
    {
        Debug.Log("TakeScreenshot 1");
        yield return new WaitForEndOfFrame();
        Debug.Log("TakeScreenshot 2");

        if (!ScreenShotIsTaken)
        {
            Debug.Log("TakeScreenshot 3");
            Texture2D snap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            snap.Apply();

            screenshot = snap.EncodeToPNG();

            // The result dialog is opened only after the capture, so it does not appear in the
            // screenshot.
            ShowDialog();
            ScreenShotIsTaken = true;
        }
    }

    /// <summary>
    /// A null result also counts as a failure. Either way the share dialog shows a message and is
    /// hidden again after 3 seconds by DeactivateShareDialog.
    /// </summary>
    void PhotoUploadCallback(FBResult result)
    {
        // A result that carries a Graph API error takes the failure branch.
        if (result != null && string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Cesit Unda Atvirtuliyo");
            Debug.Log(result.Text);
            ShareDialog.transform.Find("CallbackText").gameObject.GetComponent<Text>().text = "Game result is shared successfully";
            ShareDialog.SetActive(true);
            Invoke("DeactivateShareDialog", 3f);
        }

        else
        {
            Debug.Log("Shit");
            ShareDialog.transform.Find("CallbackText").gameObject.GetComponent<Text>().text = "Game result isn't shared successfully, Please try again.";
            ShareDialog.SetActive(true);
            Invoke("DeactivateShareDialog", 3f);
        }
    }

    void DeactivateShareDialog()
    {
        ShareDialog.SetActive(false);
    }

    /// <summary>
    /// Builds the end-of-match dialog. It hides the disconnect and connection-lost dialogs, the
    /// player frames and the score divider, disables the Exit button, and then fills in the scores,
    /// the result, any rating change and each player's name, rating and picture.
    /// </summary>
    void ShowDialog()
    {
        Debug.Log("Update-shi ragaca siroba xdeba");
        AppData.ShowChartboostInterestial();
        DialogIsOn = true;
        OpponnentDisconectedDialog.SetActive(false);
        ConnectionLostDialog.SetActive(false);
        Player1Frame.SetActive(false);
        Player2Frame.SetActive(false);
        ScoreDivisor.enabled = false;
        GameOverDialog.SetActive(true);
        ExitButton.GetComponent<Button>().enabled = false;
        Text Player1ScoreDialog = DialogPlayer1Frame.transform.FindChild("Player1Score").GetComponent<Text>();
        Text Player2ScoreDialog = DialogPlayer2Frame.transform.FindChild("Player2Score").GetComponent<Text>();
        Player1ScoreDialog.text = AppData.MyScore.ToString();
        Player2ScoreDialog.text = AppData.OpponentScore.ToString();

        Debug.Log("Dialogshi MyScore = " + AppData.MyScore + "  OpponentScore = " + AppData.OpponentScore);

        Text Player1PlayerNameDialog = DialogPlayer1Frame.transform.FindChild("Player1Name").GetComponent<Text>();
        Text Player1PlayerRatingDialog = DialogPlayer1Frame.transform.FindChild("Rating").GetComponent<Text>();
        RawImage Player1ImageDialog = DialogPlayer1Frame.transform.FindChild("Player1Image").GetComponent<RawImage>();

        Text Player2PlayerNameDialog = DialogPlayer2Frame.transform.FindChild("Player2Name").GetComponent<Text>();
        Text Player2PlayerRatingDialog = DialogPlayer2Frame.transform.FindChild("Rating").GetComponent<Text>();
        RawImage Player2ImageDialog = DialogPlayer2Frame.transform.FindChild("Player2Image").GetComponent<RawImage>();


        Text gameResult = GameOverDialog.transform.FindChild("GameResult").GetComponent<Text>();

        // The higher score wins; equal scores are a draw.
        if (AppData.MyScore > AppData.OpponentScore)
        {
            gameResult.text = "YOU WON!";
            gameResult.color = Color.green;
        }

        else if (AppData.MyScore < AppData.OpponentScore)
        {
            gameResult.text = "YOU LOST!";
            gameResult.color = Color.red;
        }

        else
        {
            gameResult.text = "DRAW!";
            gameResult.color = Color.yellow;
        }

        if (AppData.IsRatedGame)
        {
            int difference = 0;
            if (AppData.MyScore > AppData.OpponentScore)
            {
                // Both old ratings are saved first, so the opponent's new rating is computed from
                // the local player's rating before the match and not the one just updated. The
                // third argument is 1 for the winner and 0 for the loser.
                int myOldRating = AppData.MyRating;
                int opponentOldRating = AppData.OpponentRating;

                AppData.MyRating = AppData.CalculateRating(myOldRating, opponentOldRating, 1);
                AppData.OpponentRating = AppData.CalculateRating(opponentOldRating, myOldRating, 0);
                
                difference = AppData.MyRating - myOldRating;
            }
            else
                if (AppData.MyScore < AppData.OpponentScore)
                {
                    int myOldRating = AppData.MyRating;
                    int opponentOldRating = AppData.OpponentRating;
                    
                    AppData.MyRating = AppData.CalculateRating(myOldRating, opponentOldRating, 0);
                    AppData.OpponentRating = AppData.CalculateRating(opponentOldRating, myOldRating, 1);

                    difference = AppData.MyRating - myOldRating;
                }

            // In a draw neither branch runs, so difference stays 0 and is shown as a yellow "+0".
            // A negative value already carries its own minus sign.
            RatingChangeObject.SetActive(true);
            if (difference > 0)
            {
                RatingChangeObject.GetComponent<Text>().text = "+" + difference;
                RatingChangeObject.GetComponent<Text>().color = Color.green;
            }
            else
                if (difference < 0)
                {
                    RatingChangeObject.GetComponent<Text>().text = string.Empty + difference;
                    RatingChangeObject.GetComponent<Text>().color = Color.red;
                }
                else
                {
                    RatingChangeObject.GetComponent<Text>().text = "+" + difference;
                    RatingChangeObject.GetComponent<Text>().color = Color.yellow;
                }

            Debug.Log("GameFinishedSuccessfully " + GameFinishedSuccessfully);
            // The new ratings are always shown in the dialog, but they are only saved through
            // UpdateRating when the match did not end with a lost connection.
            if (GameFinishedSuccessfully)
                AppData.UpdateRating();

        }

        // The names and ratings are written after the rating update, so the dialog shows the new
        // ratings.
        Player1PlayerNameDialog.text = AppData.MyName;
        Player1PlayerRatingDialog.text = AppData.MyRating.ToString();

        StartCoroutine(AppData.LoadImage(Player1ImageDialog, AppData.MyImage));

        Player2PlayerNameDialog.text = AppData.OpponentName;
        Player2PlayerRatingDialog.text = AppData.OpponentRating.ToString();

        StartCoroutine(AppData.LoadImage(Player2ImageDialog, AppData.OpponentImage));
    }


    /// <summary>
    /// Shows the opponent-disconnected dialog with the opponent's name, rating and picture. It is
    /// called directly or after the 3-second delay queued in Update.
    /// </summary>
    private void OpponentLeftGame()
    {
        DialogIsOn = true;
        OpponnentDisconectedDialog.SetActive(true);
        
        OpponentDiscnonectedDialogPlayerFrame.transform.FindChild("DisconectedPlayerName").GetComponent<Text>().text = AppData.OpponentName;
        OpponentDiscnonectedDialogPlayerFrame.transform.FindChild("DisconectedRating").GetComponent<Text>().text = AppData.OpponentRating.ToString();
        RawImage ImageDialog = OpponentDiscnonectedDialogPlayerFrame.transform.Find("DisconectedPlayerImage").gameObject.GetComponent<RawImage>();
        StartCoroutine(AppData.LoadImage(ImageDialog, AppData.OpponentImage));
    }

    /// <summary>
    /// Settles the match as a full win for the local player, which makes CheckGameOver end the
    /// game.
    /// </summary>
    public void OpponentLeftContinueClick()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Opponent Disconected Continue");
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        DialogIsOn = false;
        AppData.OpponentScore = 0;
        AppData.MyScore = AppData.MaxScore;
        CheckGameOver();
    }

    /// <summary>
    /// Settles the match as a full loss and marks it as not finished successfully, so ShowDialog
    /// skips the saved rating update.
    /// </summary>
    public void ConnectionLostContinue()
    {
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Connection Lost Continue");
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        DialogIsOn = false;
        AppData.OpponentScore = AppData.MaxScore;
        AppData.MyScore = 0;
        GameFinishedSuccessfully = false;
        CheckGameOver();
    }

    /// <summary>
    /// Sending the app to the background counts the same as confirming quit.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            ExitDialogQuit();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackPressed();
        }


       


        
        // The colors at the two opposite corners of the board, [0,0] and [rowLength-1,
        // columnLength-1], are blocked. Their real buttons are hidden and the fake ones shown.
        // Every other color gets its real button back. If both corners share a color, five buttons
        // stay usable.
        GameObject[,] board = GetComponent<NetworkBoard>().Board;
        int rowLength = GetComponent<NetworkBoard>().RowLength;
        int columnLength = GetComponent<NetworkBoard>().ColumnLength;

        int firstColorButton = board[0, 0].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color;
        int secondColorButton = board[rowLength - 1, columnLength - 1].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color;

        fakeButtons[firstColorButton].SetActive(true);
        fakeButtons[secondColorButton].SetActive(true);
        buttons[firstColorButton].SetActive(false);
        buttons[secondColorButton].SetActive(false);
        for (int i = 0; i < 6; i++)
        {
            if (i != firstColorButton && i != secondColorButton)
            {
                buttons[i].SetActive(true);
                fakeButtons[i].SetActive(false);
            }
        }

        // Checked every frame, so a score total reaching MaxScore from any path ends the game.
        // While the game is over, the ad overlay is shown until the ad has finished.
        CheckGameOver();
        if (AppData.GameOver)
        {
            if (AppData.ChartBoostAddFinished)
            {
                ChartboostOverlay.SetActive(false);
            }
            else
            {
                ChartboostOverlay.SetActive(true);
            }

            if (!DialogIsOn)
            {
                Debug.Log("StartCoroutine");
                StartCoroutine("TakeScreenshot");
            }
        }

        Debug.Log("Whose Turn Shit: " + PlayerTest.MyTurn);

        // Only the timer of the player whose turn it is counts down.
        if (PlayerTest.MyTurn)
        {
            Debug.Log("MyTurn Turn Timer Shit");
            TimerTick(AppData.MyTimerImage);
            // When the local timer runs out, the local player loses: the opponent gets MaxScore
            // and playerController.SyncGameOver(true) is called.
            if (AppData.MyTimerImage.fillAmount == 0 && !TimeFireUp)
            {
                // MyTurn fires up only one time 
                playerController.SyncGameOver(true);
                AppData.OpponentScore = AppData.MaxScore;
                AppData.MyScore = 0;
                AppData.GameOver = true;
                TimeFireUp = true;
            }
        }
        else
        {
            Debug.Log("Opponent Turn Timer Shit");
            TimerTick(AppData.OpponentTimerImage);
            // OpponentLeftFireUp queues the grace once per match, and not once the game is over; a
            // game over the opponent reports within the grace cancels it.
            if (AppData.OpponentTimerImage.fillAmount == 0)
            {
                if (AppData.OpponentHasGameOver)
                {
                    AppData.OpponentScore = 0;
                    AppData.MyScore = AppData.MaxScore;
                    AppData.GameOver = true;
                    CancelInvoke("OpponentLeftGame");
                }
                else if (!OpponentLeftFireUp && !AppData.GameOver)
                {
                    Invoke("OpponentLeftGame", 3f);
                    OpponentLeftFireUp = true;
                }
            }
        }
    }

    /// <summary>
    /// The Escape or back key either opens the exit dialog or, while a dialog is open, acts on it.
    /// The check order is: the result dialog goes to the menu, the disconnect dialog continues, the
    /// connection-lost dialog continues, and anything else closes the exit dialog. While the ad has
    /// not finished, the key does nothing if a dialog is open.
    /// </summary>
    private void OnBackPressed()
    {
        if (DialogIsOn)
        {
            
            AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Back");
            if (AppData.ChartBoostAddFinished)
            {
                if (GameOverDialog.activeSelf )
                        DialogMenu();
                else
                    if (OpponnentDisconectedDialog.activeSelf)
                        OpponentLeftContinueClick();

                else
                        if (ConnectionLostDialog.activeSelf)
                            ConnectionLostContinue();
                    else
                            ExitDialogBack();
            }
        }
        else
        {
            Exit();
        }
    }

    /// <summary>
    /// Drains the timer in 30 seconds: each frame removes deltaTime/30. At 60 fps that is about
    /// 0.00056 per frame. The timer turns yellow at half (15 s) and red at a quarter (22.5 s).
    /// Image.fillAmount is clamped to the range 0 to 1, so the last step lands on exactly 0, which
    /// the checks in Update compare against.
    /// </summary>
    void TimerTick(Image timer)
    {
        if (timer.fillAmount != 0)
        {
            timer.fillAmount -= Time.deltaTime / 1 / 30;
            if (timer.fillAmount <= 0.5 && timer.fillAmount >= 0.25)
            {
                timer.color = Color.yellow;
            }
            else if (timer.fillAmount <= 0.25)
            {
                timer.color = Color.red;
            }
        }
    }

    /// <summary>
    /// Turns the clicked button's name into a color number from 0 to 5. Unknown names give -1 and
    /// are ignored, as is any click made off-turn or while a dialog is open.
    /// </summary>
    public void CollorClick(GameObject gameObject)
    {
        if (!DialogIsOn)
        {
            int color = -1;
            if (gameObject.name == "Color_Light_Blue")
            {
                color = 0;
            }
            else if (gameObject.gameObject.name == "Color_Blue")
            {
                color = 1;
            }
            else if (gameObject.gameObject.name == "Color_Green")
            {
                color = 2;
            }
            else if (gameObject.gameObject.name == "Color_Yellow")
            {
                color = 3;
            }
            else if (gameObject.gameObject.name == "Color_Orange")
            {
                color = 4;
            }
            else if (gameObject.gameObject.name == "Color_Red")
            {
                color = 5;
            }

            if (color != -1 && PlayerTest.MyTurn)
            {
                this.AudioManager.GetComponent<AudioManager>().PlayeBubbleAudio();
                Debug.Log("GetOpponentColor Called");
                // The order matters. The board is recolored from the player's cells, then the move
                // is synced to the opponent, and only then is the score recounted, so the count
                // includes the newly captured cells. After that the turn passes: the local timer
                // is reset and hidden, and the opponent's is reset and shown.
                playerController.GetOpponnentColor(color);
                Debug.Log("RefreshChildren Called");
                boardController.RefreshChildren(color, playerController.GetChildren());
                Debug.Log("SyncMyMoveToOpponnent Called");
                boardController.SyncMyMoveToOpponent(playerController, boardController.Board);
                Debug.Log("RefreshScore Called");
                refreshScores();
                Debug.Log("NextTurn Called - " + color);
                playerController.NextTurn(true);
                AppData.MyTimerImage.fillAmount = 1;
                AppData.MyTimerImage.enabled = false;
                AppData.MyTimerImage.color = Color.green;
                AppData.OpponentTimerImage.fillAmount = 1;
                AppData.OpponentTimerImage.enabled = true;
                AppData.OpponentTimerImage.color = Color.green;
                Debug.Log("Cesit unda Aerchia Feri");
            }
        }
    }

    /// <summary>
    /// The game is over once both scores add up to exactly MaxScore. Every forced ending sets one
    /// score to MaxScore and the other to 0 to reach that total.
    /// </summary>
    private void CheckGameOver()
    {
        if (AppData.MyScore + AppData.OpponentScore == AppData.MaxScore)
        {
            AppData.GameOver = true;
        }
    }

    /// <summary>
    /// The local score is the number of cells in the player's children list; it is pushed to
    /// playerController.UpdateScore. Nothing is recounted while AppData.ShouldFinishTheGame is set.
    /// </summary>
    private void refreshScores()
    {
        Debug.Log("RefreshScore");
        if (!AppData.ShouldFinishTheGame){
            Debug.Log("RefreshScore in If");
            AppData.MyScore = playerController.GetChildren().Count;
            MyScore.text = AppData.MyScore.ToString();
            Debug.Log("RefreshScore Before Update " + AppData.MyScore);
            playerController.UpdateScore(AppData.MyScore);  
        }
        Debug.Log("Refresh Score:  MyScore = " + AppData.MyScore + "  OppScore = " + AppData.OpponentScore);
    }

    /// <summary>
    /// Only the non-master client reacts. A lost connection goes straight to the result screen,
    /// while a clean disconnect not caused by quitting is shown as the opponent leaving.
    /// </summary>
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("Local server connection disconnected");
        }
        else
        {
            Debug.Log("Shit");
            if (info == NetworkDisconnection.LostConnection)
            {
                Debug.Log("Lost connection to the server");
                StartCoroutine("TakeScreenshot");
            }
            else
            {
                Debug.Log("Successfully diconnected from the server");
                if (!LeftWithExit)
                    OpponentLeftGame();
            }
        }
    }

    void OnDisconnectedFromPhoton()
    {
        Debug.Log("Disconected from photon");
    }

    void OnConnectionFail(DisconnectCause cause)
    {
        // A drop caused by the server or by an exception goes to the result dialog (captured first, for Share), while
        // a timeout first offers the connection-lost dialog.
        if (cause == DisconnectCause.DisconnectByServer || cause == DisconnectCause.DisconnectByServerLogic || cause == DisconnectCause.Exception)
        {
            Debug.Log("Gavarda an Gaagdes");
            StartCoroutine("TakeScreenshot");
        }
        if (cause == DisconnectCause.TimeoutDisconnect)
        {
            Debug.Log("Interneti ar gaq Yleo");
            DialogIsOn = true;
            ConnectionLostDialog.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves the room right away, and shows the opponent-left dialog only if the match has not
    /// already ended.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("Player Fucked Your Game Up Bitch !");
        PhotonNetwork.LeaveRoom();

        if (!AppData.GameOver)
            OpponentLeftGame();
    }
}
