/*
 * Runs one round of a two-sided flood-fill colour game against a computer opponent, along with its
 * dialogs, tutorial hints, analytics events, ads and result sharing. The human owns the region
 * connected to the top-left cell and the computer owns the region connected to the bottom-right
 * cell. A move recolours one's region to any of six colours not held by either corner. CollorClick
 * applies the human move through BoardController and clears isPlayerTurn. On the next frame Update
 * picks the computer move with alfabeta, a search over integer copies of the board, and applies it
 * through makeMove, which hands the turn back. Scores and the GameOver flag live in AppData and
 * are shared with the rest of the game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public class GameController : MonoBehaviour {

	/// <summary>
	/// Indexed 0 to 3 by difficulty in InitGameObjects, so at least four textures must be assigned.
	/// </summary>
	public Texture[] CpuImages;
	/// <summary>
	/// Chosen once in InitGameObjects and reused for the opponent picture in the game-over dialog.
	/// </summary>
	private Texture CpuAvatar;
	public GameObject ExitButton;
	public GameObject ColorButtons;
	public Text Player1Score;
	public Text Player2Score;
	public GameObject Player1Frame;
	public GameObject Player2Frame;
	public Text ScoreDivisor;
	public GameObject Player;
	private BoardController boardController;
	private PlayerController playerController;
	/// <summary>
	/// Set by makeMove once gameIsOver reports a finished board; after that makeMove ignores every
	/// call.
	/// </summary>
	private bool isOver;
	public GameObject GameOverDialog;
	public GameObject DialogPlayer1Frame;
	public GameObject DialogPlayer2Frame;
	/// <summary>
	/// While true, Update applies no computer move and shows no tutorial hint, because those
	/// branches need the exit dialog closed.
	/// </summary>
	private bool ExitDialogIsOn;
	public GameObject ExitDialog;
	public GameObject RulesOfGameDialog;
	public GameObject AFterTheMoveDialog;
	public GameObject OverOrContinueDialog;
	private bool MoveIsMade;
	/// <summary>
	/// Accumulators filled by dfsCountOne and dfsCountTwo during a leaf evaluation in alfabeta,
	/// which zeroes both just before using them.
	/// </summary>
	private int countSecondPartOne;
	private int countSecondPartTwo;
	/// <summary>
	/// Both arrays are indexed by colour number 0 to 5, in the same order CollorClick maps button
	/// names to colours, so buttons[c] and fakeButtons[c] both belong to colour c.
	/// </summary>
	private GameObject[] buttons;
	private GameObject[] fakeButtons;
	public GameObject ColorButtonPanel;
	/// <summary>
	/// Tutorial step counter. It rises with each tutorial move and each dismissed tutorial dialog.
	/// Update opens AFterTheMoveDialog at 1 and OverOrContinueDialog at 6: first move gives 1,
	/// skipping gives 2, and four more moves give 6.
	/// </summary>
	private int counterTut;
	/// <summary>
	/// While true, Update returns right after the Escape handling, so the game-over check and the
	/// computer move are suspended.
	/// </summary>
	private bool isDialogPoped;
	private bool isPlayerTurn=true;
	public GameObject AudioManager;
	public GameObject InvalidColorDialog;
	public GameObject PlayerTip;

	/// <summary>
	/// Output flag of checkIHaveAMoveDFS, which returns at once if the flag is already true; Update
	/// resets it to false after each positive check.
	/// </summary>
	private bool doIHaveATurn;
	/// <summary>
	/// Holds cells of one flooded region as "x y" strings; saveChildrenIntoMap fills it and
	/// membership is tested by comparing strings.
	/// </summary>
	private List<string> map;
	private int boardLineColors;

	/// <summary>
	/// Paired offsets for the four orthogonal neighbours; every flood fill in this class walks them
	/// in this order.
	/// </summary>
	private int[] dirX={0,0,1,-1};
        private int[] dirY={-1,1,0,0};

	/// <summary>
	/// Search depth of the computer player in plies; InitGame overwrites it with AppData.CpuMode,
	/// so the difficulty value itself is the ply count.
	/// </summary>
	private int depth=6;
	/// <summary>
	/// Depth used only by the second bot in battleBots.
	/// </summary>
	private int depth2=5;
	private int sec=30;

	//dialog
	public GameObject ShareDialog;

	/// <summary>
	/// Shown over the game-over screen while AppData.ChartBoostAddFinished is false.
	/// </summary>
	public GameObject ChartboostOverlay;

	//googleAnaylitics
	public GoogleAnalyticsV3 googleAnalytics;

	/// <summary>
	/// PNG bytes of the final board, captured by TakeScreenshot and uploaded by DialogShare.
	/// </summary>
	private byte[] screenshot;
	/// <summary>
	/// Update starts TakeScreenshot on every frame once the game is over; this flag lets only the
	/// first run capture the screen and open the dialog.
	/// </summary>
	private bool ScreenShotIsTaken;
	private bool shit;


	void Awake(){

		//googleAnaylitics
		AppData.CallGoogleAnalyticsScreenLog(googleAnalytics);
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, 
			Application.platform.ToString (), "Screen", Application.loadedLevelName);
	}

	// Use this for initialization
	void Start () {
		// Requests an interstitial ad at the default location at scene start, ahead of the
		// game-over dialog.
		ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
		// InitGameObjects picks the opponent avatar from AppData.CpuMode, and InitGame then resets
		// the scores and copies the same mode into depth.
		InitGameObjects ();
		InitGame ();
		CheckForPlayerTip ();

		// The lookups by child name must match the names CollorClick decodes, because the array
		// index is taken as the colour number.
		buttons = new GameObject[6];
		fakeButtons = new GameObject[6];

		buttons [0] = ColorButtonPanel.transform.Find ("Color_Light_Blue").gameObject;
		buttons [1] = ColorButtonPanel.transform.Find ("Color_Blue").gameObject;
		buttons [2] = ColorButtonPanel.transform.Find ("Color_Green").gameObject;
		buttons [3] = ColorButtonPanel.transform.Find ("Color_Yellow").gameObject;
		buttons [4] = ColorButtonPanel.transform.Find ("Color_Orange").gameObject;
		buttons [5] = ColorButtonPanel.transform.Find ("Color_Red").gameObject;

		fakeButtons [0] = ColorButtonPanel.transform.Find ("Color_Light_Blue_Fake").gameObject;
		fakeButtons [1] = ColorButtonPanel.transform.Find ("Color_Blue_Fake").gameObject;
		fakeButtons [2] = ColorButtonPanel.transform.Find ("Color_Green_Fake").gameObject;
		fakeButtons [3] = ColorButtonPanel.transform.Find ("Color_Yellow_Fake").gameObject;
		fakeButtons [4] = ColorButtonPanel.transform.Find ("Color_Orange_Fake").gameObject;
		fakeButtons [5] = ColorButtonPanel.transform.Find ("Color_Red_Fake").gameObject;

		// Starts with every real button shown; outside the tutorial, Update swaps the two corner
		// colours to their fake buttons on every frame.
		for (int i = 0; i < 6; i++) {
			fakeButtons[i].SetActive(false);
			buttons[i].SetActive(true);
		}

		// In tutorial mode the rules dialog comes first, and isDialogPoped holds Update until
		// skipRulesOfTheGame clears it.
		if (AppData.isTutorial()) {
			RulesOfGameDialog.SetActive(true);
			isDialogPoped=true;
		}
	}

	/// <summary>
	/// Shows the tip on at most AppData.PLAYER_TIP_SHOW_NUMBER scene starts, counted in the
	/// "PlayerTip" pref. Each showing raises the count and schedules HidePlayerTips. With a limit
	/// of 3, the first start stores 1, stored counts 1 and 2 show the tip again and become 2 and 3,
	/// and 3 stops it.
	/// </summary>
	private void CheckForPlayerTip(){

		int count=0;
		if (PlayerPrefs.HasKey ("PlayerTip")) {
			count=PlayerPrefs.GetInt("PlayerTip");

			Debug.Log("HasKey - PlayerTip - Just Count - "+count);
			if (count < AppData.PLAYER_TIP_SHOW_NUMBER) {
				PlayerTip.SetActive(true);
				
				count++;
				
				PlayerPrefs.SetInt("PlayerTip", count);
				
				Invoke ("HidePlayerTips", AppData.PLAYER_TIP_HIDE_IN_SECONDS);
				Debug.Log ("HasKey - PlayerTip - "+count);
			}
		}
		else{
			PlayerTip.SetActive(true);
			
			count++;
			
			PlayerPrefs.SetInt("PlayerTip", count);
			
			Invoke ("HidePlayerTips", AppData.PLAYER_TIP_HIDE_IN_SECONDS);
			
			Debug.Log("!HasKey - PlayerTip");
		}
	}

	private void HidePlayerTips(){
		PlayerTip.SetActive(false);
	}

	/// <summary>
	/// Clearing isDialogPoped resumes the game loop in Update.
	/// </summary>
	public void skipRulesOfTheGame(){

		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", Application.loadedLevelName+" - RulesOfTheGame: Skip");

		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		RulesOfGameDialog.SetActive(false);
		isDialogPoped=false;
	}

	public void skipAfterTheMoveDialog(){

		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", Application.loadedLevelName+" - AfterTheMoveDialog: Skip");

		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		// Moves counterTut past 1; without this, Update would see 1 on the next frame and reopen
		// the dialog.
		counterTut++;
		AFterTheMoveDialog.SetActive(false);
		isDialogPoped=false;
	}

	/// <summary>
	/// Writes 0 to the "tutorial" pref and moves counterTut past 6, so Update does not reopen the
	/// dialog. It then restores all six real buttons at 1.25 scale and hides every fake button.
	/// </summary>
	public void continuePlaying(){

		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", "" + Application.loadedLevelName + ": Continue After Tutorial");

		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		counterTut++;
		OverOrContinueDialog.SetActive(false);
		isDialogPoped=false;
		PlayerPrefs.SetInt ("tutorial", 0);
		for(int i=0; i<6; i++)
		{
			buttons[i].GetComponent<RectTransform>().localScale=new Vector3(1.25f,1.25f,0);
			fakeButtons[i].SetActive(false);
			buttons[i].SetActive(true);
		}
	}

	/// <summary>
	/// Clears the tutorial pref and reloads through Replay, which also logs its own Replay event.
	/// </summary>
	public void startOver(){

		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", "" + Application.loadedLevelName + ": Start Over after Tutorial");

		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		PlayerPrefs.SetInt ("tutorial", 0);
		Replay ();
	}

	/// <summary>
	/// Resets the score labels and the shared AppData scores, and takes the search depth from the
	/// difficulty mode.
	/// </summary>
	private void InitGame(){

		Player1Score.text = "0";
		Player2Score.text = "0";
		AppData.GameOver = false;
		AppData.MyScore = 0;
		AppData.OpponentScore = 0;
		AppData.GameOver = false;
		depth = AppData.CpuMode;
	}

	/// <summary>
	/// Caches the board and player controllers, fills the name and avatar of the player frame, and
	/// picks the opponent avatar by difficulty. A CpuMode that matches none of the four cases
	/// leaves CpuAvatar null, so the opponent image shows no texture.
	/// </summary>
	private void InitGameObjects(){
		boardController = GetComponent<BoardController> ();
		playerController = Player.GetComponent<PlayerController> ();

		Text MyName = Player1Frame.transform.FindChild ("Player1Name").GetComponent<Text> ();
		MyName.text = AppData.MyName;
		
		RawImage MyImage = Player1Frame.transform.FindChild ("Player1Avatar").GetComponent<RawImage> ();
		
		Debug.Log(AppData.MyImage);
		// The player picture is loaded asynchronously by a coroutine, and only when
		// AppData.MyImage is set.
		if (AppData.MyImage != null) {
			StartCoroutine(AppData.LoadImage(MyImage, AppData.MyImage));
		}
		Debug.Log("Avatar "+CpuAvatar);
		Debug.Log("Mode "+AppData.CpuMode);
		switch (AppData.CpuMode) {
			case AppData.EasyMode:
				CpuAvatar=CpuImages[0];
				break;
			case AppData.MediumMode:
				CpuAvatar=CpuImages[1];
				break;
			case AppData.HardMode:
				CpuAvatar=CpuImages[2];
				break;
			case AppData.ExpertMode:
				CpuAvatar=CpuImages[3];
				break;
		}
			
		Debug.Log("Avatar "+CpuAvatar);
		RawImage OpponentImage = Player2Frame.transform.FindChild ("Player2Avatar").GetComponent<RawImage> ();
		OpponentImage.texture = CpuAvatar;
	}

	/// <summary>
	/// Setting ExitDialogIsOn stops computer moves in Update until ExitDialogBack clears it.
	/// </summary>
	public void Exit(){
		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", "" + Application.loadedLevelName + ": Exit");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		Debug.Log ("Exit");
		ExitDialogIsOn = true;
		ExitDialog.SetActive (true);
	}

	/// <summary>
	/// Reloads GameScene from scratch. In tutorial mode the tutorial pref is cleared first.
	/// </summary>
	public void Replay(){
		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", "" + Application.loadedLevelName + ": Replay");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		if (AppData.isTutorial()) {
			PlayerPrefs.SetInt("tutorial", 0);
		}
		Application.LoadLevel ("GameScene");
	}

	/// <summary>
	/// Leaves for the Menu scene and clears the tutorial pref when in tutorial mode.
	/// </summary>
	public void ExitDialogQuit(){
		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", "" + Application.loadedLevelName + ": ExitDialog Quit");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		if (AppData.isTutorial()) {
			PlayerPrefs.SetInt("tutorial", 0);
		}
		Application.LoadLevel ("Menu");
	}

	/// <summary>
	/// Closes the exit dialog and clears the flag that paused the computer turn.
	/// </summary>
	public void ExitDialogBack(){
		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", "" + Application.loadedLevelName + ": ExitDialog Back");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		ExitDialogIsOn = false;
		ExitDialog.SetActive (false);
	}

	/// <summary>
	/// Game-over dialog button and Escape target: clears the tutorial pref when needed and loads
	/// Menu.
	/// </summary>
	public void DialogMenu(){
		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", "" + Application.loadedLevelName + ": Menu");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		if (AppData.isTutorial()) {
			PlayerPrefs.SetInt("tutorial", 0);
		}

		Debug.Log ("Menu");
		Application.LoadLevel ("Menu");
	}

	/// <summary>
	/// Posts the captured PNG as multipart form data to the Facebook Graph "me/photos" endpoint;
	/// PhotoUploadCallback receives the result. It relies on screenshot having been filled by
	/// TakeScreenshot at game over.
	/// </summary>
	public void DialogShare(){
		AppData.CallGoogleAnalyticsEventLog (googleAnalytics, 
			Application.platform.ToString (), "Button", "" + Application.loadedLevelName + ": Share");
		Debug.Log ("Share");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		WWWForm wwwForm = new WWWForm ();
		wwwForm.AddBinaryData ("image", screenshot, "InteractiveConsole.png");
		wwwForm.AddField ("message", "Link");
		FB.API ("me/photos", Facebook.HttpMethod.POST, PhotoUploadCallback, wwwForm);
	}

	/// <summary>
	/// Waits for the end of the frame so rendering is finished before ReadPixels copies the full
	/// screen into an RGB texture. The capture happens before ShowDialog, so the image shows the
	/// final board without the result dialog.
	/// </summary>
	private IEnumerator TakeScreenshot(){
		yield return new WaitForEndOfFrame ();
		if (!ScreenShotIsTaken) {
			Texture2D snap = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
			snap.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
			snap.Apply ();
			screenshot = snap.EncodeToPNG ();
			ShowDialog ();
			ScreenShotIsTaken = true;
		}
	}

	/// <summary>
	/// A result counts as success only when it is non-null and has an empty Error. Both outcomes
	/// write a message into ShareDialog and hide it again after 3 seconds.
	/// </summary>
	void PhotoUploadCallback(FBResult result){
		
		
		if (result != null && string.IsNullOrEmpty (result.Error)) {
			
			Debug.Log ("Cesit Unda Atvirtuliyo");
			Debug.Log (result.Text);
			ShareDialog.transform.Find("CallbackText").gameObject.GetComponent<Text>().text="Game result is shared successfully";

			ShareDialog.SetActive(true);

			Invoke("DeactivateShareDialog", 3);

		}else{
			Debug.Log ("Shit");
			ShareDialog.transform.Find("CallbackText").gameObject.GetComponent<Text>().text="Game result isn't shared successfully, Please try again.";
			ShareDialog.SetActive(true);
			Invoke("DeactivateShareDialog", 3);
		}
		
	}

	void DeactivateShareDialog(){
		ShareDialog.SetActive(false);
	}

	/// <summary>
	/// Shows the ad and hides the in-game score frames. It then fills the game-over dialog with
	/// names, avatars and the final AppData scores.
	/// </summary>
	private void ShowDialog(){

		AppData.ShowChartboostInterestial ();

		Player1Frame.SetActive (false);
		Player2Frame.SetActive (false);
		ScoreDivisor.enabled = false;
		GameOverDialog.SetActive (true);

		Text MyName = DialogPlayer1Frame.transform.FindChild ("Player1Name").GetComponent<Text> ();
		MyName.text = AppData.MyName;
		
		RawImage MyImage = DialogPlayer1Frame.transform.FindChild ("Player1Image").GetComponent<RawImage> ();
	
		if (AppData.MyImage != null) {
			StartCoroutine(AppData.LoadImage(MyImage, AppData.MyImage));
		}

		RawImage OpponentImage = DialogPlayer2Frame.transform.FindChild ("Player2Image").GetComponent<RawImage> ();
		OpponentImage.texture = CpuAvatar;
		Text MyResult = DialogPlayer1Frame.transform.FindChild ("Player1Score").GetComponent<Text> ();
		Text OpponentResult = DialogPlayer2Frame.transform.FindChild ("Player2Score").GetComponent<Text> ();
		MyResult.text = AppData.MyScore.ToString ();
		OpponentResult.text = AppData.OpponentScore.ToString ();
		Text GameResult = GameOverDialog.transform.FindChild ("GameResult").GetComponent<Text> ();

		// The verdict compares the shared scores: 70 against 65 gives a green "YOU WON!", 65
		// against 70 a red "YOU LOST!", and equal scores a yellow "DRAW!".
		if (AppData.MyScore > AppData.OpponentScore) {
			GameResult.text = "YOU WON!";
			GameResult.color = Color.green;
		} else if (AppData.MyScore < AppData.OpponentScore) {
			GameResult.text = "YOU LOST!";
			GameResult.color = Color.red;
		} else {
			GameResult.text = "DRAW!";
			GameResult.color = Color.yellow;
		}
	}
	
	// Update is called once per frame
	void Update () {

	
		// Escape opens the exit dialog when nothing else is open. Otherwise it leaves for the menu
		// from the game-over dialog, or closes the exit dialog. It does neither while the ad has
		// not finished.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (!isDialogPoped && !ExitDialogIsOn && !GameOverDialog.activeSelf) {
				Exit ();
			} else {
				if(!AppData.ChartBoostAddFinished){
					return;
				}
				if (GameOverDialog.activeSelf) {
					DialogMenu();
				}else{
					ExitDialogBack();
				}
			}
		}


		// Tutorial dialogs freeze everything below, including the game-over check and the computer
		// turn.
		if (isDialogPoped) {
			return;
		}

		// Marks the game over when the two shared scores add up to AppData.MaxScore.
		CheckGameOver ();

		// Each cell's colour is read from its "FloodObjectNew" child. The two corner colours are
		// the current colours of the two players.
		GameObject[,] board = GetComponent<BoardController> ().Board;
		int RowLength = GetComponent<BoardController> ().RowLength;
		int ColumnLength = GetComponent<BoardController> ().ColumnLength;
		int firstColor = board [0, 0].transform.Find ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color;
		int secondColor = board [RowLength - 1, ColumnLength - 1].transform.Find ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color;
		
		// Outside the tutorial, the two corner colours show fake buttons and the other four show
		// real ones. For corners 2 and 5, real buttons 0, 1, 3 and 4 are active and fakes 2 and 5
		// are visible. A fake left on for a previous corner colour is switched off here.
		if (!AppData.isTutorial ()) {
			for (int i=0; i<6; i++) {
				buttons [i].GetComponent<Animator>().SetBool("play", false);
				if (i != firstColor && i != secondColor) {
					buttons [i].SetActive (true);
					fakeButtons [i].SetActive (false);
				} 
			}
			fakeButtons [firstColor].SetActive (true);
			fakeButtons [secondColor].SetActive (true);
			buttons [firstColor].SetActive (false);
			buttons [secondColor].SetActive (false);
			
		}
		
		// Once the game is over, the overlay tracks the ad state and TakeScreenshot is started
		// each frame; its flag lets only one capture through.
		if (AppData.GameOver) {

			if(AppData.ChartBoostAddFinished){
				ChartboostOverlay.SetActive(false);
			}else{
				ChartboostOverlay.SetActive(true);
			}

			StartCoroutine("TakeScreenshot");
		} else if (!ExitDialogIsOn) {
			// Runs on the frame after CollorClick hands over the turn. If makeMove rejects the
			// colour, isPlayerTurn stays false and the search is repeated on the next frame.
			if (!isPlayerTurn) {

				int[,] brd = new int[RowLength, ColumnLength];
				
				CopyGameObjectToInt(board, brd, RowLength, ColumnLength);
				bool[,] been = new bool[RowLength, ColumnLength];
				
				int dep = depth;
				
				int[] d = new int[6];
				int[] ans = new int[1];
				// Searches for the computer side (side 1, bottom-right), starting at a maximising
				// level; ans[0] receives the best colour found at the root. The -1000..1000 window
				// bounds all evaluations as long as score differences stay within it.
				int currentScoreDiff = alfabeta (brd, RowLength, ColumnLength, -1000, 1000, 1, dep, ans, 1, depth);
				// Output pair for checkTheAnswer: sum[0] becomes 1 if the chosen colour borders
				// the computer region, and sum[1] keeps a bordering colour other than the player's
				// corner colour; -1 means nothing was found.
				int[] sum = new int[2];
				sum[0] = -1;
				sum[1] = -1;
				been = new bool[RowLength, ColumnLength];
				checkTheAnswer (brd, RowLength-1, ColumnLength-1, secondColor, been, RowLength, ColumnLength, ans[0], sum);
				
				// Move preference: the searched colour if it touches the computer region, else
				// some bordering colour, else a random colour. The random loop ends because at
				// most two of the six colours are excluded.
				if (sum [0] == 1) {
					makeMove (1, ans [0]);
				} else {
					if(sum[1]!=-1){
						makeMove(1, sum[1]);
					}else{
						int rnd=UnityEngine.Random.Range(0,6);
						while(rnd==firstColor || rnd==secondColor){
							rnd=UnityEngine.Random.Range(0,6);
						}
						makeMove(1, rnd);
					}
				}
				
				// Re-reads the board because makeMove has just written the new colours into the
				// cells.
				board = GetComponent<BoardController> ().Board;
				firstColor = board [0, 0].transform.Find ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color;
				secondColor = board [RowLength - 1, ColumnLength - 1].transform.Find ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color;
				
				brd = new int[RowLength, ColumnLength];
				CopyGameObjectToInt (board, brd, RowLength, ColumnLength);
				been = new bool[RowLength, ColumnLength];
				// Collects the computer region into map, then walks the player region from (0,0)
				// to see whether it borders any cell outside that region.
				map=new List<string>();
				saveChildrenIntoMap(brd, RowLength-1, ColumnLength-1, secondColor, RowLength, ColumnLength, been);
				been = new bool[RowLength, ColumnLength];
				checkIHaveAMoveDFS (brd, 0, 0, firstColor, secondColor, been, RowLength, ColumnLength);
				boardLineColors = 0;
				// With no available move the player region is sealed off. Every other cell goes to
				// the computer, the opponent score becomes the remainder of MaxScore, and the game
				// ends.
				if (!doIHaveATurn) {
					colorOpponentsField (board, RowLength, ColumnLength, brd, firstColor, secondColor);
					AppData.OpponentScore = AppData.MaxScore - AppData.MyScore;
					AppData.GameOver=true;
				} else {
					// Reset for the next check, since checkIHaveAMoveDFS returns immediately while
					// the flag is true.
					doIHaveATurn=false;
				}
			} else {
				// On the player's tutorial turn, counterTut 1 and 6 open the two tutorial dialogs.
				// Otherwise a side 0 search suggests a colour by leaving only that real button
				// active and animated.
				if(AppData.isTutorial()){
					if(counterTut==1){
						AFterTheMoveDialog.SetActive(true);
						isDialogPoped=true;
						return;
					}else if(counterTut==6){
						OverOrContinueDialog.SetActive(true);
						isDialogPoped=true;
						return;
					}
					int[,] brd = new int[RowLength, ColumnLength];
					
					CopyGameObjectToInt (board, brd, RowLength, ColumnLength);
					bool[,] been = new bool[RowLength, ColumnLength];
					
					int dep = depth;
					
					int[] d = new int[6];
					int[] ans = new int[1];
					int currentScoreDiff = alfabeta (brd, RowLength, ColumnLength, -1000, 1000, 1, dep, ans, 0, depth);

					for(int i=0; i<buttons.Length; i++){
						fakeButtons [i].SetActive (true);
						buttons [i].GetComponent<Animator>().SetBool("play", false);
						if(i!=ans[0]){
							buttons [i].SetActive (false);
						}
					}
					buttons [ans [0]].SetActive (true);
					buttons [ans [0]].GetComponent<Animator>().SetBool("play", true);
				}
			}
		}

	}

	/// <summary>
	/// Recursive flood from (x,y) across orthogonal neighbours of colour myCol, adding each visited
	/// cell to map as "x y". The start cell is added without a colour check. The caller must supply
	/// a fresh been array and reset map first. Recursion depth can reach the region size.
	/// </summary>
	private void saveChildrenIntoMap(int[,] board, int x, int y, int myCol, int RowLength, int ColumnLength, bool[,] been){
		map.Add ((""+x+" "+y));
		been [x, y] = true;
		for (int i=0; i<dirX.Length; i++) {
			if(isInBound(x+dirX[i], y+dirY[i], RowLength, ColumnLength) 
			   && !been[x+dirX[i], y+dirY[i]]){
				if(board[x+dirX[i], y+dirY[i]]==myCol){
					saveChildrenIntoMap(board, x+dirX[i], y+dirY[i], myCol, RowLength, ColumnLength, been);
				}
			}
		}
	}

	/// <summary>
	/// Final fill when the player is sealed in: cells connected to (0,0) in the player's colour
	/// keep first, and every other cell, including isolated pockets, is painted second. Each cell
	/// scans the whole map, so the cost is board size times region size.
	/// </summary>
	private void colorOpponentsField(GameObject[,] board, int RowLength, int ColumnLength, int[,] brd, int first, int second){
		bool[,] been=new bool[RowLength, ColumnLength];
		map = new List<string>();
		saveChildrenIntoMap (brd, 0, 0, first, RowLength, ColumnLength, been);
		for (int i=0; i<RowLength; i++) {
			for (int j=0; j<ColumnLength; j++) {
				bool check=false;
				foreach(var item in map){
					if(""+i+" "+j==item){
						check=true;
					}
				}
				if(check){
					board[i,j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color=first;
					board[i,j].transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite=GetComponent<BoardController>().Colors[board[i,j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color];
				}else{
					board[i,j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color=second;
					board[i,j].transform.Find("FloodObjectNew").gameObject.GetComponent<Image>().sprite=GetComponent<BoardController>().Colors[board[i,j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color];
				}
			}
		}
	}

	/// <summary>
	/// Depth-first walk of the player region from (0,0). At the first border cell that is not in
	/// the computer region (map), or that has any colour other than the computer's, it sets
	/// doIHaveATurn. Border cells are marked as visited so each is judged once, and the walk stops
	/// early once the flag is set.
	/// </summary>
	private void checkIHaveAMoveDFS(int[,] board, int x, int y, int myCol, int hisCol, bool[,] been, int RowLength, int ColumnLength){
		if (doIHaveATurn) {
			return;
		}

		if (board [x, y] != myCol) {

			if(board[x,y]==hisCol){
				bool check=false;
				foreach(var item in map){
					if(item==""+x+" "+y){
						boardLineColors++;
						check=true;
					}
				}
				if(!check){
					doIHaveATurn=true;
				}
			}else{
				doIHaveATurn = true;
			}
			been [x, y] = true;
			return;
		}


		been [x, y] = true;
		for (int i=0; i<dirX.Length; i++) {
			if(isInBound(x+dirX[i], y+dirY[i], RowLength, ColumnLength) 
			   && !been[x+dirX[i], y+dirY[i]]){
				checkIHaveAMoveDFS(board, x+dirX[i], y+dirY[i], myCol, hisCol, been, RowLength, ColumnLength);
			}
		}

		return;
	}
	
	/// <summary>
	/// Walks the region of colour chemiPeri from the given corner and inspects its border cells. A
	/// border cell equal to ans sets retAns[0] to 1. A border cell of any other colour than
	/// board[0,0] is written to retAns[1], so the last one visited wins.
	/// </summary>
	private void checkTheAnswer(int[,] board, int x, int y, int chemiPeri, bool[,] been, int RowLength, int ColumnLength, int ans, int[] retAns){
		if (board [x, y] != chemiPeri) {
			if (board [x, y] == ans) {
				retAns [0] = 1;
			}
			else if(board [x, y] != board[0, 0]){
				retAns[1] = board [x, y];
			}
			been [x, y] = true;
			return;
		}
		been [x, y] = true;
		for (int i=0; i<dirX.Length; i++)
		{
			if(isInBound(x+dirX[i], y+dirY[i], RowLength, ColumnLength) 
			   && !been[x+dirX[i], y+dirY[i]]){
				checkTheAnswer(board, x+dirX[i], y+dirY[i], chemiPeri, been, RowLength, ColumnLength, ans, retAns);
			}
		}
		
	}

	/// <summary>
	/// Total ownership ends the game: for a 15x9 board with MaxScore 135, scores of 70 and 65
	/// trigger it.
	/// </summary>
	private void CheckGameOver(){
		if (AppData.MyScore + AppData.OpponentScore == AppData.MaxScore) {
			AppData.GameOver=true;
		}
	}

	private void DeactivateInvalidColorDialog(){
		InvalidColorDialog.SetActive(false);
	}

	/// <summary>
	/// Chooses the message by which corner colour was clicked and shows the warning for one second.
	/// </summary>
	private void ActivateInvalidColorDialog(bool isMyColor){

		string erText=string.Empty;
		
		if(isMyColor){
			erText="You can't choose your own color twice.";
		}else{
			erText="You can't choose your opponent's color.";
		}
		
		InvalidColorDialog.transform.FindChild("ErrorText").GetComponent<Text>().text=erText;
		InvalidColorDialog.SetActive(true);
		// Only the earlier warning's hide timer is cancelled, so it cannot close the new warning too early;
		// HidePlayerTips stays pending.
		CancelInvoke ("DeactivateInvalidColorDialog");
		Invoke ("DeactivateInvalidColorDialog", 1);
	}

	/// <summary>
	/// Maps the clicked button, real or fake, to colour 0 to 5; an unknown name leaves -1 and only
	/// the sound plays. A colour equal to either corner is refused with a warning, so fake buttons
	/// only ever produce warnings. Any other colour recolours the player region through
	/// BoardController and passes the turn to the computer.
	/// </summary>
	public void CollorClick(GameObject gameObject){
		AudioManager.GetComponent<AudioManager>().PlayeBubbleAudio();
		int side=0;
		if (!isPlayerTurn) {
			side=1;
		}
		
		MoveIsMade = false;
		int color=-1;
		
		if (gameObject.name == "Color_Light_Blue" || gameObject.name=="Color_Light_Blue_Fake") {
			color = 0;
		} else if (gameObject.name == "Color_Blue" || gameObject.name=="Color_Blue_Fake") {
			color = 1;
		} else if (gameObject.name == "Color_Green" || gameObject.name=="Color_Green_Fake") {
			color = 2;
		} else if (gameObject.name == "Color_Yellow" || gameObject.name=="Color_Yellow_Fake") {
			color = 3;
		} else if (gameObject.name == "Color_Orange" || gameObject.name=="Color_Orange_Fake") {
			color = 4;
		} else if (gameObject.name == "Color_Red" || gameObject.name=="Color_Red_Fake") {
			color = 5;
		}
		
		
		int firstColor = boardController.Board[0, 0].transform.FindChild ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color;
		int secondColor = boardController.Board[boardController.RowLength-1, boardController.ColumnLength-1].transform.FindChild ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color;
		

		
		if (color != -1) {
			if (color == firstColor) {
				Debug.Log("Sheni Feria yleo");
				ActivateInvalidColorDialog(true);
			}else if (color == secondColor) {
				Debug.Log("Sheni Feria Yleo");
				ActivateInvalidColorDialog(false);
			}else{
				boardController.RefreshChildren (color, playerController.GetChildren ());
				// The player score is the size of the player region, as counted by
				// PlayerController.GetChildren after the recolour.
				AppData.MyScore = playerController.GetChildren ().Count;
				isPlayerTurn = false;
				
				// Stops the hint animation and advances the tutorial step counted in counterTut.
				if(AppData.isTutorial()){
					for(int i=0; i<buttons.Length; i++){
						buttons[i].GetComponent<Animator>().SetBool("play", false);
					}
					counterTut++;
				}
			}
		}
		
	}
	

	/// <summary>
	/// Self-play on a random 15x9 integer board with no scene objects. Side 0 searches at depth and
	/// side 1 at depth2, alternating each turn. Results are tallied in local counters, and the loop
	/// ends after one finished game. gameIsOver still writes the shared scores and score labels as
	/// it goes.
	/// </summary>
	private void battleBots(){
		int count = 0;
		bool flip = true;
		int RowLength=15;
		int ColumnLength=9;
		int dep = depth;
		int dep2 = depth2;
		int[,] build = generateBoard (RowLength, ColumnLength);
		int first = 0;
		int equal = 0;
		int second = 0;
		while (count != 1) {
			if (flip) {
				int[] d = new int[1];
				int currentScoreDiff = alfabeta (build, RowLength, ColumnLength, -1000, 1000, 1, dep, d, 0, depth);
				bool[,] been=new bool[RowLength, ColumnLength];
				colorboard (build, RowLength, ColumnLength, 0, 0, been, d [0], build [0, 0]);
			} else {
				int[] d = new int[1];
				int currentScoreDiff = alfabeta (build, RowLength, ColumnLength, -1000, 1000, 1, dep2, d, 1, depth2);
				bool[,] been=new bool[RowLength, ColumnLength];
				colorboard (build, RowLength, ColumnLength, RowLength-1, ColumnLength-1, been, d [0], build [RowLength-1, ColumnLength-1]);
			}
			int[] sum = new int[2];
			int gameOver = gameIsOver (build, RowLength, ColumnLength, sum);

			if (gameOver != -1) {
				if (gameOver == 0)
					equal++;
				if (gameOver == 1)
					first++;
				if (gameOver == 2)
					second++;
				build = generateBoard (RowLength, ColumnLength);
				count++;
				flip = true;
				continue;
			}
			if (flip)
				flip = false;
			else
				flip = true;

		}
	}

	/// <summary>
	/// Clears the tutorial pref whenever the application quits.
	/// </summary>
	void OnApplicationQuit(){
		PlayerPrefs.SetInt ("tutorial", 0);
	}

	/// <summary>
	/// Fills every cell with a random colour 0 to 5, since the integer Random.Range excludes its
	/// upper bound.
	/// </summary>
	private int[,] generateBoard(int RowLength, int ColumnLength){
		int[,] build = new int[RowLength, ColumnLength];
		for (int i=0; i<RowLength; i++) {
			for (int j=0; j<ColumnLength; j++) {
				build [i, j] = UnityEngine.Random.Range (0, 6);
			}
		}
		return build;
	}

	/// <summary>
	/// Alpha-beta search over colour choices. Maximising levels recolour the region of side and
	/// minimising levels recolour the other corner's region. Leaves are reached when the two corner
	/// regions cover the board or realDepth hits 0. depth is the root depth, so only the root
	/// writes answer. Candidates start at the last border colour seen by countYourPart and wrap
	/// modulo 6: a value of 4 tries 4, 5, 0, 1, 2 and 3, skipping the two corner colours.
	/// </summary>
	private int alfabeta(int[,] currboard, int RowLength, int ColumnLength, int alfa, int beta, int maximazingPlayer, int realDepth, int[] answer, int side, int depth){
		int firstColor = currboard [0, 0];
		int secondColor = currboard [RowLength - 1, ColumnLength - 1];
		bool[,] privatePart = new bool[RowLength, ColumnLength];
		// count[0] receives the region size and count[1] the last bordering colour that is not the
		// opponent's, or 0 if there is none.
		int[] count = new int[2];//[my, unaccessable]
		countYourPart (currboard, RowLength, ColumnLength, 0, 0, privatePart, firstColor, count, secondColor);
		int sumFirst = count [0];
		int unavailableFirst = count [1];
		privatePart = new bool[RowLength, ColumnLength];
		count [0] = 0;
		count [1] = 0;
		countYourPart (currboard, RowLength, ColumnLength, RowLength - 1, ColumnLength - 1, privatePart, secondColor, count, firstColor);
		int sumSecond = count [0];
		int unavailableSecond = count [1];
		// For a 15x9 board the game is decided when the two regions hold 135 cells between them.
		if (sumFirst + sumSecond == RowLength * ColumnLength || realDepth == 0) {

			// Leaf score adds to each region size the cells found by the edge searches. It is
			// returned as side's total minus the other total, so a positive value favours side.
			countSecondPartOne = 0;
			countSecondPartTwo = 0;
			firstColor = currboard [0, 0];
			privatePart = new bool[RowLength, ColumnLength];
			dfsSearchOne (currboard, 0, 0, firstColor, privatePart, RowLength, ColumnLength);
 			secondColor = currboard [RowLength - 1, ColumnLength - 1];
			privatePart = new bool[RowLength, ColumnLength];
			dfsSearchTwo (currboard, RowLength - 1, ColumnLength - 1, secondColor, privatePart, RowLength, ColumnLength);
			if (side == 0)
				return sumFirst + countSecondPartOne - sumSecond - countSecondPartTwo;
			return sumSecond + countSecondPartTwo - sumFirst - countSecondPartOne;
		}
		if (maximazingPlayer == 1) {
			for (int i=0; i<6; i++) {
				int k;
				if(side==1){
					k = (unavailableSecond + i) % 6;
				}else{
					k = (unavailableFirst + i) % 6;
				}

				if (k == firstColor || k == secondColor)
					continue;
				int[,] test = new int[RowLength, ColumnLength];
				copy (currboard, test, RowLength, ColumnLength);
				bool[,] been = new bool[RowLength, ColumnLength];
				if (side==1) {
					colorboard (test, RowLength, ColumnLength, RowLength - 1, ColumnLength - 1, been, k, secondColor);
				} else {
					colorboard (test, RowLength, ColumnLength, 0, 0, been, k, firstColor);
				}

				// Recurse into a minimising level on a private copy, so sibling moves never see
				// each other's recolouring.
				int eval = alfabeta (test, RowLength, ColumnLength, alfa, beta, 0, realDepth - 1, answer, side, depth);
				if (eval > alfa) {
					alfa = eval;
					// The answer array is shared by every level, so only the root, where realDepth
					// equals depth, may overwrite it.
					if (realDepth == depth)
						answer [0] = k;
				}
				// Prune the remaining colours once the window closes.
				if (beta <= alfa) {
					break;
				}
			}
			return alfa;
		}
		// Minimising level: the opponent of side recolours its own corner region, and the lowest
		// evaluation narrows beta.
		for (int i=0; i<6; i++) {
			int k;
			if(side==1){
				k = (unavailableSecond + i) % 6;
			}else{
				k = (unavailableFirst + i) % 6;
			}
			if (k == firstColor || k == secondColor)
				continue;
			int[,] test = new int[RowLength, ColumnLength];
			copy (currboard, test, RowLength, ColumnLength);
			bool[,] been = new bool[RowLength, ColumnLength];
			
			if(side==1){
				colorboard (test, RowLength, ColumnLength, 0, 0, been, k, firstColor);
			}else{
				colorboard (test, RowLength, ColumnLength, RowLength - 1, ColumnLength - 1, been, k, secondColor);
			}

			int eval = alfabeta (test, RowLength, ColumnLength, alfa, beta, 1, realDepth - 1, answer, side, depth);
			if (eval < beta) {
				beta = eval;
				if (realDepth == depth)
					answer [0] = i;
			}
			if (beta <= alfa) {
				break;
			}
		}
		return beta;
	}
	
	/// <summary>
	/// Walks the top-left region of colour chemiPeri. At region cells on a board edge it checks one
	/// fixed neighbour: the left one on the top row, and the upper one on the left or right edge or
	/// the bottom row. When that neighbour is not chemiPeri, dfsCountOne adds its connected
	/// non-chemiPeri area to countSecondPartOne. Each call gets a fresh visited array, so counts
	/// from separate calls add up.
	/// </summary>
	private void dfsSearchOne(int[,] board, int x, int y, int chemiPeri, bool[,] been, int RowLength, int ColumnLength){
		if (!isInBound (x - 1, y, RowLength, ColumnLength)) {
			if(isInBound(x, y-1, RowLength, ColumnLength) && board[x, y-1]!=chemiPeri){
				bool[,] countbeen=new bool[RowLength, ColumnLength];
				dfsCountOne(board, x, y-1, chemiPeri, countbeen, RowLength, ColumnLength);
			}
		} else if (!isInBound (x, y - 1, RowLength, ColumnLength)) {
			if(isInBound(x-1, y, RowLength, ColumnLength) && board[x-1, y]!=chemiPeri){
				bool[,] countbeen=new bool[RowLength, ColumnLength];
				dfsCountOne(board, x-1, y, chemiPeri, countbeen, RowLength, ColumnLength);
			}
		}else if( !isInBound(x, y+1, RowLength, ColumnLength)){
			if(isInBound(x-1, y, RowLength, ColumnLength) && board[x-1, y]!=chemiPeri){
				bool[,] countbeen=new bool[RowLength, ColumnLength];
				dfsCountOne(board, x-1, y, chemiPeri, countbeen, RowLength, ColumnLength);
			}
		}else if( !isInBound(x+1, y, RowLength, ColumnLength) ){
			if(isInBound(x, y-1, RowLength, ColumnLength) && board[x, y-1]!=chemiPeri){
				bool[,] countbeen=new bool[RowLength, ColumnLength];
				dfsCountOne(board, x, y-1, chemiPeri, countbeen, RowLength, ColumnLength);
			}
		}
		been [x, y] = true;
		for (int i=0; i<dirX.Length; i++) {
			int xx = dirX[i];
			int yy = dirY[i];
			if (isInBound (x + xx, y + yy, RowLength, ColumnLength) && !been[x + xx, y + yy]
			    && board [x + xx, y + yy] == chemiPeri) {
				dfsSearchOne (board, x + xx, y + yy, chemiPeri, been, RowLength, ColumnLength);
			}
		}
	}
	
	/// <summary>
	/// Counts every cell reachable from (x,y) through cells not of colour chemiPeri into the shared
	/// countSecondPartOne, marking cells so none is counted twice within one call.
	/// </summary>
	private void dfsCountOne(int[,] board, int x, int y, int chemiPeri, bool[,] been, int RowLength, int ColumnLength){
		countSecondPartOne++;
		been[x, y]=true;
		for (int i=0; i<dirX.Length; i++) {
			int xx = dirX[i];
			int yy = dirY[i];
			if (isInBound(x+xx, y+yy, RowLength, ColumnLength) && !been[x+xx, y+yy]
			    && board[x+xx, y+yy]!=chemiPeri) {
				dfsCountOne(board, x+xx, y+yy, chemiPeri, been, RowLength, ColumnLength);
			}
		}
	}
	
	/// <summary>
	/// Mirror of dfsSearchOne from the bottom-right corner. It looks right on the bottom row, and
	/// down on the right or left edge or the top row, and adds to countSecondPartTwo.
	/// </summary>
	private void dfsSearchTwo(int[,] board, int x, int y, int chemiPeri, bool[,] been, int RowLength, int ColumnLength){
		if (!isInBound (x + 1, y, RowLength, ColumnLength)) {
			if(isInBound(x, y+1, RowLength, ColumnLength) && board[x, y+1]!=chemiPeri){
				bool[,] countbeen=new bool[RowLength, ColumnLength];
				dfsCountTwo(board, x, y+1, chemiPeri, countbeen, RowLength, ColumnLength);
			}
		} else if (!isInBound (x, y + 1, RowLength, ColumnLength)) {
			if(isInBound(x+1, y, RowLength, ColumnLength) && board[x+1, y]!=chemiPeri){
				bool[,] countbeen=new bool[RowLength, ColumnLength];
				dfsCountTwo(board, x+1, y, chemiPeri, countbeen, RowLength, ColumnLength);
			}
		}else if( !isInBound(x, y-1, RowLength, ColumnLength)){
			if(isInBound(x+1, y, RowLength, ColumnLength) && board[x+1, y]!=chemiPeri){
				bool[,] countbeen=new bool[RowLength, ColumnLength];
				dfsCountTwo(board, x+1, y, chemiPeri, countbeen, RowLength, ColumnLength);
			}
		}else if( !isInBound(x-1, y, RowLength, ColumnLength) ){
			if(isInBound(x, y+1, RowLength, ColumnLength) && board[x, y+1]!=chemiPeri){
				bool[,] countbeen=new bool[RowLength, ColumnLength];
				dfsCountTwo(board, x, y+1, chemiPeri, countbeen, RowLength, ColumnLength);
			}
		}
		been [x, y] = true;
		for (int i=0; i<dirX.Length; i++) {
			int xx = dirX[i];
			int yy = dirY[i];
			if (isInBound (x + xx, y + yy, RowLength, ColumnLength) && !been[x + xx, y + yy]
			    && board [x + xx, y + yy] == chemiPeri) {
				dfsSearchTwo(board, x+xx, y+yy, chemiPeri, been, RowLength, ColumnLength);
			}
		}
	}
	
	/// <summary>
	/// Same counting as dfsCountOne, accumulated into countSecondPartTwo for the bottom-right side.
	/// </summary>
	private void dfsCountTwo(int[,] board, int x, int y, int chemiPeri, bool[,] been, int RowLength, int ColumnLength){
		countSecondPartTwo++;
		been[x, y]=true;
		for (int i=0; i<dirX.Length; i++) {
			int xx = dirX[i];
			int yy = dirY[i];
			if (isInBound(x+xx, y+yy, RowLength, ColumnLength) && !been[x+xx, y+yy]
			    && board[x+xx, y+yy]!=chemiPeri) {
				dfsCountTwo(board, x+xx, y+yy, chemiPeri, been, RowLength, ColumnLength);
			}
		}
	}
	
	/// <summary>
	/// Debug output of the top-left 3x3 cells; the board must be at least 3x3.
	/// </summary>
	private void printboard(int[,] currboard, int RowLength, int ColumnLength){
		print ("--------------");
		print (currboard[0, 0]+" "+currboard[0, 1]+" "+currboard[0, 2]);
		print (currboard[1, 0]+" "+currboard[1, 1]+" "+currboard[1, 2]);
		print (currboard[2, 0]+" "+currboard[2, 1]+" "+currboard[2, 2]);
		print ("--------------");
	}
	
	/// <summary>
	/// Debug output of the top-left and bottom-right 3x3 corners; the board must be at least 3x3.
	/// </summary>
	private void printboardReal(int[,] currboard, int RowLength, int ColumnLength){
		print ("--------------");
		print (currboard[0, 0]+" "+currboard[0, 1]+" "+currboard[0, 2]);
		print (currboard[1, 0]+" "+currboard[1, 1]+" "+currboard[1, 2]);
		print (currboard[2, 0]+" "+currboard[2, 1]+" "+currboard[2, 2]);
		print ("--------------");
		print ("--------------");
		print (currboard[RowLength-3, ColumnLength-3]+" "+currboard[RowLength-3, ColumnLength-2]+" "+currboard[RowLength-3, ColumnLength-1]);
		print (currboard[RowLength-2, ColumnLength-3]+" "+currboard[RowLength-2, ColumnLength-2]+" "+currboard[RowLength-2, ColumnLength-1]);
		print (currboard[RowLength-1, ColumnLength-3]+" "+currboard[RowLength-1, ColumnLength-2]+" "+currboard[RowLength-1, ColumnLength-1]);
	}
	
	/// <summary>
	/// Element-wise copy; dest must be at least RowLength by ColumnLength.
	/// </summary>
	private void copy(int[,] srs, int[,] dest, int RowLength, int ColumnLength){
		for (int i=0; i<RowLength; i++) {
			for (int j=0; j<ColumnLength; j++) {
				dest [i, j] = srs [i, j];
			}
		}
	}
	
	/// <summary>
	/// Measures both corner regions, writes them to the shared scores and the score labels, and
	/// copies them into score. Returns -1 while the regions leave cells uncovered. Once the board
	/// is covered it returns 1 when the first side leads, 2 when the second leads, and 0 on a tie:
	/// 70 against 65 on 135 cells returns 1.
	/// </summary>
	private int gameIsOver(int[,] currboard, int RowLength, int ColumnLength, int[] score) {
		
		int firstColor = currboard[0, 0];
		int secondColor = currboard[RowLength - 1, ColumnLength - 1];
		bool[,] privatePart = new bool[RowLength,ColumnLength];
		
		int[] count = new int[2];//[my, unaccessable]
		countYourPart (currboard, RowLength, ColumnLength, 0, 0, privatePart, firstColor, count, secondColor);
		int sumFirst = count [0];
		
		AppData.MyScore=sumFirst;
		Player1Score.text = sumFirst.ToString ();

		privatePart = new bool[RowLength, ColumnLength];
		count [0] = 0;
		count [1] = 0;
		countYourPart (currboard, RowLength, ColumnLength, RowLength - 1, ColumnLength - 1, privatePart, secondColor, count, firstColor);
		int sumSecond = count [0];
		
		AppData.OpponentScore=sumSecond;
		Player2Score.text = sumSecond.ToString ();
		score [0] = sumFirst;
		score [1] = sumSecond;
		if (sumFirst + sumSecond == RowLength * ColumnLength) {
			if (sumFirst > sumSecond)
				return 1;
			else if (sumSecond > sumFirst)
				return 2;
			else
				return 0;
		}
		return -1;
	}


	/// <summary>
	/// Applies a colour for one side. It does nothing once isOver is set or when the colour equals
	/// either corner, and in those cases the turn is not passed. It recolours an integer copy,
	/// writes every cell's colour and sprite back, flips isPlayerTurn and marks the game over when
	/// the board is covered.
	/// </summary>
	private void makeMove(int side, int color) {
		if (isOver)
			return;
		GameObject[,] board = GetComponent<BoardController> ().Board;
		int RowLength = GetComponent<BoardController> ().RowLength;
		int ColumnLength = GetComponent<BoardController> ().ColumnLength;
		int firstColor = board [0, 0].transform.Find ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color;
		int secondColor = board [RowLength - 1, ColumnLength - 1].transform.Find ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color;
		if (firstColor == color)
			return;
		if (secondColor == color)
			return;
		MoveIsMade = true;
		
		int[,] brd = new int[RowLength, ColumnLength];
		CopyGameObjectToInt (board, brd, RowLength, ColumnLength);
		bool[,] been = new bool[RowLength, ColumnLength];
		if (side == 0) {
			colorboard (brd, RowLength, ColumnLength, 0, 0, been, color, firstColor);
		} else {
			colorboard (brd, RowLength, ColumnLength, RowLength - 1, ColumnLength - 1, been, color, secondColor);
		}
		float yShift = 0;
		
		// Writes the whole board back, not just changed cells, so each cell's FloodObject colour
		// and sprite stay in step with brd.
		for (int i=0; i<RowLength; i++) {
			for (int j=0; j<ColumnLength; j++) {
				board [i, j].transform.Find ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color = brd [i, j];
				board [i, j].transform.Find ("FloodObjectNew").gameObject.GetComponent<Image> ().sprite = GetComponent<BoardController> ().Colors [board [i, j].transform.Find ("FloodObjectNew").gameObject.GetComponent<FloodObject> ().Color];
			}
		}
		
		if (isPlayerTurn) {
			isPlayerTurn = false;
		} else {
			isPlayerTurn = true;
		}
		
		int[] sum = new int[2];
		if (gameIsOver (brd, RowLength, ColumnLength, sum) != -1) {
			AppData.GameOver=true;
			isOver = true;
		}
		sec = 30;
	}
	
	/// <summary>
	/// Flood fill that turns every cell of oldColor connected to (x,y) into color, and does nothing
	/// if the start cell is not oldColor. Only recoloured cells are marked in been, which also
	/// stops recursion when color equals oldColor. Example: a start region of 3s becomes 5s, and
	/// the border cells are left untouched.
	/// </summary>
	private void colorboard(int[,] board, int RowLength, int ColumnLength, int x, int y, bool[,] been, int color, int oldColor) {
		if (board [x, y] == oldColor) {
			board[x, y]=color;
		} else {
			return;
		}
		been [x, y] = true;
		for (int i=0; i<dirX.Length; i++)
		{
			int xx = dirX[i];
			int yy = dirY[i];
			if(isInBound(x+xx, y+yy, RowLength, ColumnLength) 
			   && !been[x+xx, y+yy]){
				colorboard(board, RowLength, ColumnLength, x+xx, y+yy, been, color, oldColor);
			}
		}
	}
	
	/// <summary>
	/// count[0] counts the cells of color connected to (x,y). Each border cell whose colour is not
	/// oppositeColor overwrites count[1], so the last one reached stays. Border cells are not
	/// marked, so they may be revisited, which changes only that last-seen value.
	/// </summary>
	private void countYourPart(int[,] board, int RowLength, int ColumnLength, int x, int y, bool[,] been, int color, int[] count, int oppositeColor) {
		if (board [x, y] == color) {
			count[0]++;
		} else {
			
			if(board[x, y]!=oppositeColor){ 
				count[1]=board[x, y];
			}
			return;
		}

		been [x, y] = true;
		for (int i=0; i<dirX.Length; i++)
		{
			int xx = dirX[i];
			int yy = dirY[i];
			if(isInBound(x+xx, y+yy, RowLength, ColumnLength) 
			   && !been[x+xx, y+yy]){
				countYourPart(board, RowLength, ColumnLength, x+xx, y+yy, been, color, count, oppositeColor);
			}
		}
	}

	/// <summary>
	/// x is the row index in 0..RowLength-1 and y is the column index in 0..ColumnLength-1.
	/// </summary>
	private bool isInBound(int x, int y, int RowLength, int ColumnLength){
		if (x < 0 || x > RowLength - 1)
			return false;
		if (y < 0 || y > ColumnLength - 1)
			return false;
		return true;
	}

	/// <summary>
	/// Snapshots each cell's FloodObject colour into the integer grid that the search and fill
	/// routines work on.
	/// </summary>
	private void CopyGameObjectToInt(GameObject[,] srs, int[,] dest, int RowLength, int ColumnLength){
		for (int i=0; i<RowLength; i++) {
			for (int j=0; j<ColumnLength; j++) {
					dest[i, j]=srs[i, j].transform.Find("FloodObjectNew").gameObject.GetComponent<FloodObject>().Color;
			}
		}
	}

}
