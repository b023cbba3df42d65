/*
 * Drives the practice setup screen, where the player picks a board size and a CPU difficulty
 * before starting a game. Choices are written straight into AppData.BoardSize and AppData.CpuMode,
 * and the button sprites are swapped so the selected option shows as chosen and the others as not
 * chosen. Outside the tutorial, the last choices are restored from PlayerPrefs on Start and saved
 * again when Play is pressed. In the tutorial a scripted path runs instead: the medium board, then
 * the medium CPU, then a tutorial Play button, each revealed and animated by the click before it.
 * Button clicks and back navigation are logged to Google Analytics.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class PracticeModeSelectionController : MonoBehaviour {
	/// <summary>
	/// Practice Mode Modes
	/// </summary>

	// Board Mode
	private const string PracticeModeBoardSizeKey = "PracticeModeBoardSize";
	public GameObject SmallBoard;
	public GameObject MediumBoard;
	public GameObject LargeBoard;
	public Sprite SmallBoardChosen;
	public Sprite SmallBoardNotChosen;
	public Sprite MediumBoardChosen;
	public Sprite MediumBoardNotChosen;
	public Sprite LargeBoardChosen;
	public Sprite LargeBoardNotChosen;

	// CPU Modes EASY=3, MEDIUM=4, HARD=5, EXPERT=6
	private const string PracticeModeCpuModeKey = "PracticeModeCpuMode";
	public GameObject EasyMode;
	public GameObject MediumMode;
	public GameObject HardMode;
	public GameObject ExpertMode;
	public Sprite EasyChosen;
	public Sprite EasyNotChosen;
	public Sprite MediumChosen;
	public Sprite MediumNotChosen;
	public Sprite HardChosen;
	public Sprite HardNotChosen;
	public Sprite ExpertChosen;
	public Sprite ExpertNotChosen;

	// Tutorial stuffs
	public GameObject MediumBoardTut;
	public GameObject MediumTut;
	public GameObject MediumModeTut;
	public GameObject PracticePlayTut;
	public GameObject RealMediumBoard;
	public GameObject RealPracticePlay;
	private bool isMediumChosenTut = false;

	public GameObject ParentPanelTutorial;

	public GameObject AudioManager;

	public GoogleAnalyticsV3 googleAnalytics;
	
	/// <summary>
	/// Runs before Start, so the screen view and screen event are logged before any default values
	/// are applied.
	/// </summary>
	void Awake()
	{
		// Send screen view to analytics
		AppData.CallGoogleAnalyticsScreenLog(googleAnalytics);
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Screen", Application.loadedLevelName);
	}

	// Use this for initialization
	void Start () {
		InitDefaultValues();

		// In the tutorial the easy button is shown unchosen and the real medium board button is
		// hidden, leaving the tutorial overlay objects for the scripted path; otherwise the whole
		// tutorial panel is hidden.
		if(AppData.isTutorial())
		{
			EasyMode.GetComponent<Image>().sprite = EasyNotChosen;
			RealMediumBoard.SetActive(false);
		}
		else
		{
			print ("araa tuto");
			ParentPanelTutorial.SetActive(false);
		}
	}

	private void InitDefaultValues()
	{
		// Default board size
		AppData.BoardSize = 0;

		// Default CPU Modes
		AppData.CpuMode = AppData.EasyMode;

		// If there are no saved modes in PlayerPrefs, skip
		if(AppData.isTutorial() == false
           && PlayerPrefs.HasKey(PracticeModeBoardSizeKey)
           && PlayerPrefs.HasKey(PracticeModeCpuModeKey))
		{
			AppData.BoardSize = PlayerPrefs.GetInt(PracticeModeBoardSizeKey);
			AppData.CpuMode = PlayerPrefs.GetInt(PracticeModeCpuModeKey);

			// The button sprites are updated only on this restore path.
			SetSavedModes(AppData.BoardSize, AppData.CpuMode);
		}
	}

	private void SetSavedModes(int boardSize, int cpuMode)
	{
		// A board size outside 0 to 2, or a CPU value matching none of the constants, leaves those
		// sprites as they were.
		switch(boardSize)
		{
			case 0:
				SmallBoard.GetComponent<Image>().sprite = SmallBoardChosen;
				MediumBoard.GetComponent<Image>().sprite = MediumBoardNotChosen;
				LargeBoard.GetComponent<Image>().sprite = LargeBoardNotChosen;
				break;
			case 1:
				SmallBoard.GetComponent<Image>().sprite = SmallBoardNotChosen;
				MediumBoard.GetComponent<Image>().sprite = MediumBoardChosen;
				LargeBoard.GetComponent<Image>().sprite = LargeBoardNotChosen;
				break;
			case 2:
				SmallBoard.GetComponent<Image>().sprite = SmallBoardNotChosen;
				MediumBoard.GetComponent<Image>().sprite = MediumBoardNotChosen;
				LargeBoard.GetComponent<Image>().sprite = LargeBoardChosen;
				break;
			default:
				break;
		}

		// These case labels require the AppData mode values to be compile-time constants.
		switch(cpuMode)
		{
			case AppData.EasyMode:
				EasyMode.GetComponent<Image>().sprite = EasyChosen;
				MediumMode.GetComponent<Image>().sprite = MediumNotChosen;
				HardMode.GetComponent<Image>().sprite = HardNotChosen;
				ExpertMode.GetComponent<Image>().sprite = ExpertNotChosen;
				break;
			case AppData.MediumMode:
				EasyMode.GetComponent<Image>().sprite = EasyNotChosen;
				MediumMode.GetComponent<Image>().sprite = MediumChosen;
				HardMode.GetComponent<Image>().sprite = HardNotChosen;
				ExpertMode.GetComponent<Image>().sprite = ExpertNotChosen;
				break;
			case AppData.HardMode:
				EasyMode.GetComponent<Image>().sprite = EasyNotChosen;
				MediumMode.GetComponent<Image>().sprite = MediumNotChosen;
				HardMode.GetComponent<Image>().sprite = HardChosen;
				ExpertMode.GetComponent<Image>().sprite = ExpertNotChosen;
				break;
			case AppData.ExpertMode:
				EasyMode.GetComponent<Image>().sprite = EasyNotChosen;
				MediumMode.GetComponent<Image>().sprite = MediumNotChosen;
				HardMode.GetComponent<Image>().sprite = HardNotChosen;
				ExpertMode.GetComponent<Image>().sprite = ExpertChosen;
				break;
			default:
				break;
		}
	}

    public void BackButtonClick()
    {
		// For GoogleAnalytics logging
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Back");

        Debug.Log("BAAAAACK");
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        Application.LoadLevel("Menu");
    }

    // Update is called once per frame
    void Update () {

        // Escape does the same as BackButtonClick but plays no button sound.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // For GoogleAnalytics logging
            AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Back");
            
            Application.LoadLevel("Menu");
        }
	}

	/// <summary>
	/// Routes every click on this screen by the clicked object's name: board buttons are matched
	/// against the literal names "Small", "Medium" and "Large", and CPU buttons against the names
	/// of the four assigned mode objects.
	/// </summary>
	public void PracticeClicks(GameObject gameObject)
	{
        // For GoogleAnalytics logging
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": " + gameObject.name);

        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        if (gameObject.name == "Small")
		{
			AppData.BoardSize = 0;
			SmallBoard.GetComponent<Image>().sprite = SmallBoardChosen;
			MediumBoard.GetComponent<Image>().sprite = MediumBoardNotChosen;
			LargeBoard.GetComponent<Image>().sprite = LargeBoardNotChosen;
		}
		else if (gameObject.name == "Medium")
		{
			// Tutorial branch: starts the medium board's highlight animation and swaps the real
			// medium CPU button for its animated tutorial copy, so the next step is picking that
			// difficulty; the large board sprite is left untouched.
			if (AppData.isTutorial())
			{
				AppData.BoardSize = 1;
				MediumBoardTut.GetComponent<Animator>().SetBool("play", true);
				MediumTut.GetComponent<Image>().sprite = MediumBoardChosen;
				MediumMode.SetActive(false);
				MediumModeTut.SetActive(true);
				MediumModeTut.GetComponent<Animator>().SetBool("play", true);
				SmallBoard.GetComponent<Image>().sprite = SmallBoardNotChosen;
			}
			else
			{
				AppData.BoardSize = 1;
				SmallBoard.GetComponent<Image>().sprite = SmallBoardNotChosen;
				MediumBoard.GetComponent<Image>().sprite = MediumBoardChosen;
				LargeBoard.GetComponent<Image>().sprite = LargeBoardNotChosen;
			}

		}
		else if (gameObject.name == "Large")
		{
			AppData.BoardSize = 2;
			SmallBoard.GetComponent<Image>().sprite = SmallBoardNotChosen;
			MediumBoard.GetComponent<Image>().sprite = MediumBoardNotChosen;
			LargeBoard.GetComponent<Image>().sprite = LargeBoardChosen;
		}
		else if (gameObject.name == EasyMode.name 
         || gameObject.name == MediumMode.name 
         || gameObject.name == HardMode.name 
         || gameObject.name == ExpertMode.name)
		{
			CPUModeClick(gameObject.name);
		}
	}

	private void CPUModeClick(string ObjectName)
	{
		print ("ObjectName: " + ObjectName);
		if (ObjectName == EasyMode.name)
		{
			AppData.CpuMode = AppData.EasyMode;
			EasyMode.GetComponent<Image>().sprite = EasyChosen;
			MediumMode.GetComponent<Image>().sprite = MediumNotChosen;
			HardMode.GetComponent<Image>().sprite = HardNotChosen;
			ExpertMode.GetComponent<Image>().sprite = ExpertNotChosen;
		}
		else if (ObjectName == MediumMode.name)
		{
			// Tutorial step two: stops the medium CPU animation, marks it chosen and replaces the
			// real Play button with the animated tutorial one. This branch is reached only when
			// the clicked object's name equals MediumMode's name.
			if (AppData.isTutorial())
			{
				AppData.CpuMode = AppData.MediumMode;
				MediumModeTut.GetComponent<Animator>().SetBool("play", false);
				MediumModeTut.GetComponent<Image>().sprite = MediumChosen;
				RealPracticePlay.SetActive(false);
				PracticePlayTut.SetActive(true);
				PracticePlayTut.GetComponent<Animator>().SetBool("play", true);
			}
			else
			{
				AppData.CpuMode = AppData.MediumMode;
				EasyMode.GetComponent<Image>().sprite = EasyNotChosen;
				MediumMode.GetComponent<Image>().sprite = MediumChosen;
				HardMode.GetComponent<Image>().sprite = HardNotChosen;
				ExpertMode.GetComponent<Image>().sprite = ExpertNotChosen;
			}

		}
		else if (ObjectName == HardMode.name)
		{
			AppData.CpuMode = AppData.HardMode;
			EasyMode.GetComponent<Image>().sprite = EasyNotChosen;
			MediumMode.GetComponent<Image>().sprite = MediumNotChosen;
			HardMode.GetComponent<Image>().sprite = HardChosen;
			ExpertMode.GetComponent<Image>().sprite = ExpertNotChosen;
		}
		else if (ObjectName == ExpertMode.name)
		{
			AppData.CpuMode = AppData.ExpertMode;
			EasyMode.GetComponent<Image>().sprite = EasyNotChosen;
			MediumMode.GetComponent<Image>().sprite = MediumNotChosen;
			HardMode.GetComponent<Image>().sprite = HardNotChosen;
			ExpertMode.GetComponent<Image>().sprite = ExpertChosen;
		}
	}

    private void OnApplicationQuit()
    {
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        // Writes 0 to the "tutorial" preference whenever the app quits from this screen.
        PlayerPrefs.SetInt("tutorial", 0);
    }

	public void Play()
	{
        // For GoogleAnalytics logging
        AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Play");
        
        this.AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
        
        // Tutorial choices are never saved, so the next visit outside the tutorial restores the
        // last real choices.
        if (AppData.isTutorial() == false)
		{
			SavePracticeModeConfig();
		}
		
        // The chosen size and CPU mode reach the game scene through AppData, where
        // BoardController.InitRowColumn reads AppData.BoardSize.
        Application.LoadLevel("GameScene");
	}

	private void SavePracticeModeConfig()
	{
		// Stores the current AppData values as plain ints under the two keys that
		// InitDefaultValues reads back.
		PlayerPrefs.SetInt(PracticeModeBoardSizeKey, AppData.BoardSize);
		PlayerPrefs.SetInt(PracticeModeCpuModeKey, AppData.CpuMode);
	}

}
