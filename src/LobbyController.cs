/*
 * Drives the multiplayer lobby screen: it switches between the host and join panels, lists and
 * filters rooms, and runs the dialogs for password entry, found or lost opponents and lost
 * connections. Button handlers and Photon or Unity network callbacks all change a shared set of
 * flags, chiefly DialogIsOn, which Update and OnBackPressed read. Update drops any room the player
 * is in while DialogIsOn is false, so every path that enters a room must raise that flag first.
 * Room joining and creation go through the NetworkManager on NetworkGameObject, and opponent
 * details are passed on through AppData's static fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine.UI;
using System.Globalization;

public class LobbyController : MonoBehaviour
{
	/// <summary>
	/// Scale matrix for immediate-mode GUI, rebuilt by MatrixInit whenever the screen size changes.
	/// </summary>
	private Matrix4x4 matrix;

	private float realx, realy; // real dimensions of window

	// joinGame state
	private static bool IsHostGame = true;
	/// <summary>
	/// Static, so it survives scene loads; initFlags resets it on each Start.
	/// </summary>
	private static bool IsLoadingScreen = false;

	// Server list properties
	HostData[] hostList;

	// Components
	public GameObject NetworkGameObject;
	private NetworkManager netwrokManager;

	//Dialogs
	public GameObject CreateGame;
	public GameObject CreateGameFrame;

	public GameObject JoinGame;
	public GameObject JoinGameFrame;

	public GameObject Loading;
	public GameObject OpponentFoundDialog;
	public GameObject OpponentFoundDialogPlayerFrame;

	public GameObject OpponnentDisconectedDialog;
	public GameObject OpponentDiscnonectedDialogPlayerFrame;

	public Texture DefaultAvatar;

	public GameObject ConnectionLostDialog;

	/// <summary>
	/// While false, Update leaves any joined room every frame, and Back leaves the scene instead of
	/// closing a dialog.
	/// </summary>
	private bool DialogIsOn = false;

	/// <summary>
	/// Set only by a decline, so the later disconnect callback does not also show the opponent-left
	/// dialog.
	/// </summary>
	private bool RejectedGame = false;

	private bool IsPasswordDialogOn = false;
	public GameObject PasswordDialog;
	public Text PassworedServerName;
	public InputField PasswordDialogInputField;
	public GameObject PasswordLabel;
	/// <summary>
	/// Room picked from a locked list item, held until PasswordDialogOK checks the typed password
	/// against it.
	/// </summary>
	private RoomInfo protectedServer;


	public GameObject ServerItemUnlocked;
	public GameObject ServerItemLocked;
	public GameObject ScrollContent;

	/// <summary>
	/// Static search text, updated on every edit but applied only when FilterServerList runs.
	/// </summary>
	public static string inputFieldText = string.Empty;

	private string serverName = string.Empty;
	private string password = string.Empty;
	private string searchWord = string.Empty;

	public GameObject ServerNameInput;
	public GameObject PasswordInput;

	public GameObject AudioManager;

	// Dependency
	public GoogleAnalyticsV3 googleAnalytics;

	private void Awake()
	{
		AppData.CallGoogleAnalyticsScreenLog(googleAnalytics);
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Screen", Application.loadedLevelName);
	}

	void Start()
	{		
		MatrixInit ();
		// Calls HostGameFrame(true), so the scene always opens on the host panel, with the button
		// sound playing once.
		initFlags();
		// Cached here, so handlers that use netwrokManager fail if they run before Start.
		netwrokManager = NetworkGameObject.GetComponent<NetworkManager>();
	}

	private void initFlags()
	{
		IsLoadingScreen = false;
		DialogIsOn = false;
		IsPasswordDialogOn = false;

		HostGameFrame (true);
	}

	public void BackButtonClick()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Back");

		Debug.Log ("BAAAAACK");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();
		PhotonNetwork.Disconnect ();
		Application.LoadLevel ("Menu");
	}

	// Opponent Found Dialog
	public void OpponentFoundAcceptClick()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Opponent Found Accept");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();

		OpponentFoundDialog.transform.Find ("AcceptText").gameObject.SetActive (true);
		Debug.Log ("Accept");

		netwrokManager.CheckReady ();
	}

	public void OpponentFoundDeclineClick()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Opponent Found Decline");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();

		Debug.Log ("Decline");

		// A master client is taken back to the host panel and any other client to the join panel.
		if (PhotonNetwork.isMasterClient) 
		{
			HostGameFrame(true);
			IsLoadingScreen = false;
		} 
		else
		{
			HostGameFrame(false);
			IsLoadingScreen = false;
		}

		// Must be set before LeaveRoom, because OnDisconnectedFromServer reads it to skip the
		// opponent-left dialog.
		RejectedGame = true;

		PhotonNetwork.LeaveRoom ();
		OpponentFoundDialog.SetActive (false);
		DialogIsOn = false;
	}

	public void LobbyLoadingCancel()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Cancel Waiting");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();

		IsLoadingScreen = false;
		Loading.SetActive (false);
		// Restores the create panel that CreateGameClick hid while the loading screen was up.
		CreateGameFrame.SetActive (true);

		PhotonNetwork.LeaveRoom ();
		DialogIsOn = false;
	}

	public void PasswordDialogOK()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": OK");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();
		
		Debug.Log ("Click Password OK");
		
		password = PasswordDialogInputField.text;
		
		// Compares the hash of the typed text with the hash the room stores under "Password". A
		// match joins through the private JoinServer(RoomInfo), which also records the opponent's
		// name and rating. A miss just shows PasswordLabel and leaves the dialog open.
		if( AppData.HashPassword(password) == protectedServer.customProperties["Password"].ToString() )
		{
			IsPasswordDialogOn = false;
			JoinServer (protectedServer);
			PasswordLabel.SetActive(false);
			PasswordDialog.SetActive(false);
		}
		else
		{
			PasswordLabel.SetActive(true);
		}
	}

	public void OpponentDisconectedContinue()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Opponent Disconected Continue");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();

		IsLoadingScreen = false;
		OpponnentDisconectedDialog.SetActive (false);
		HostGameFrame (true);
		DialogIsOn = false;
	}

	public void ConnectionLostContinue()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Connection Lost Continue");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();

		DialogIsOn = false;
		ConnectionLostDialog.SetActive (false);
		// Re-runs the NetworkManager's master-server setup after the timeout handled in
		// OnConnectionFail.
		NetworkGameObject.GetComponent<NetworkManager> ().InitMasterServer ();
	}

	public void OnSearchValueChange(string searchPrefix)
	{
		inputFieldText = searchPrefix;
	}

	public void FilterServerList()
	{
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();

		List<RoomInfo> filteredRooms = new List<RoomInfo>();
		
		string compareString = inputFieldText;
		
		// Invariant culture with IgnoreCase, so the result does not depend on the device locale.
		CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
		
		// Reads the room list again on each pass rather than keeping a local copy.
		for (int i = 0; i < netwrokManager.GetRoomList().Length; i++) 
		{
			RoomInfo room = netwrokManager.GetRoomList()[i];

			string RoomTitle = room.customProperties["ServerName"].ToString();
			
			// Prefix match, for example search "ch" keeps "Chess Club" and drops "My Chess". An
			// empty search keeps every room.
			if(compareInfo.IsPrefix(RoomTitle, compareString, CompareOptions.IgnoreCase) == true)
			{
				filteredRooms.Add(room);
			}
		}
		
		// Copies into an array because RefreshServerContent takes RoomInfo[].
		RoomInfo[] roomsFiltered = new RoomInfo[filteredRooms.Count];
		
		for (int i = 0; i < filteredRooms.Count; i++) 
		{
			roomsFiltered[i] = filteredRooms[i];
		}
		
		RefreshServerContent (roomsFiltered);
	}

	// Exit game via android back button
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackPressed ();
		}

		// Runs every frame. Being in a room without a dialog flagged, such as after a dialog
		// closes, leaves the room at once.
		if(PhotonNetwork.inRoom && !DialogIsOn)
		{
			PhotonNetwork.LeaveRoom ();
		}
	}

	void OnBackPressed()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Back");
		Debug.Log (DialogIsOn);
		// Order matters: the password dialog is closed first, then whichever flagged dialog is
		// visible, and only with nothing open does Back leave for the menu.
		if (IsPasswordDialogOn) 
		{
			AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();
			PasswordDialog.SetActive (false);
			IsPasswordDialogOn = false;
		} 
		else if (DialogIsOn)
		{
			// Each branch hands off to the matching button handler, so Back behaves exactly like
			// that dialog's button.
			if (Loading.activeSelf) {
				LobbyLoadingCancel ();
			} else if (OpponentFoundDialog.activeSelf)
			{
				OpponentFoundDeclineClick ();
			} else if (OpponnentDisconectedDialog.activeSelf)
			{
				OpponentDisconectedContinue ();
			} else if (ConnectionLostDialog.activeSelf)
			{
				ConnectionLostContinue ();
			}
		}
		else
		{
			AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();
			PhotonNetwork.Disconnect ();
			Application.LoadLevel ("Menu");
		}
	}
	
	public void RefreshServerContent(RoomInfo[] roomList)
	{
		// Both branches remove only children tagged as server items, so other children of
		// ScrollContent stay. A null or empty list just clears the view.
		if (roomList != null && roomList.Length > 0) 
		{
			// Remove previous items
			foreach (Transform t in ScrollContent.transform)
			{
				// Destroy takes effect at the end of the frame, so old and new items exist
				// together until then.
				if(t.gameObject.tag == "ServerItemLocked" || t.gameObject.tag == "ServerItemUnlocked")
					GameObject.Destroy (t.gameObject);
			}
			
			// Construct list again
			ScrollContent.GetComponent<ScrollableList> ().FillTheLobbyScrollView (roomList);
		} 
		else 
		{
			// Remove previous items
			foreach (Transform t in ScrollContent.transform) 
			{
				if(t.gameObject.tag == "ServerItemLocked" || t.gameObject.tag == "ServerItemUnlocked")
					GameObject.Destroy (t.gameObject);
			}
		}
	}
	
	public void JoinServer(GameObject server)
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Join Game");

		Debug.Log (server.name + "    -   " + server.tag);
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();

		// Resets leftover opponent details in the dialogs before a new join attempt.
		AppData.CleanUpOldData (OpponentFoundDialog, OpponentFoundDialogPlayerFrame, OpponentDiscnonectedDialogPlayerFrame, DefaultAvatar);
		
		// The item's tag decides the path. Locked items open the password dialog and store the
		// room for PasswordDialogOK. Unlocked items join straight away through the NetworkManager,
		// without the Comment parsing done by the private overload.
		if(server.tag == "ServerItemLocked")
		{
			Debug.Log ("Locked Click");
			IsPasswordDialogOn = true;
			
			PasswordDialog.SetActive(true);
			
			PassworedServerName.text = server.GetComponent<ServerItemInfo>().room.customProperties["ServerName"].ToString();
			
			protectedServer = server.GetComponent<ServerItemInfo>().room;
		}
		else
		{
			Debug.Log ("Unlocked Click");
			
			ServerItemInfo itemDatas = server.GetComponent<ServerItemInfo>();
			
			netwrokManager.JoinServer(itemDatas.room);
		}
	}
	
	//  --------------------------HostGame functions---------------------
	
	public void HostGameFrame (bool isOn)
	{		
		// Plays the button sound on every call, including the one from initFlags at start.
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();
		Debug.Log ("oe");

		if (isOn) 
		{
			AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Host Game");

			IsHostGame = true;
			
			JoinGameFrame.SetActive (false);
			CreateGameFrame.SetActive (true);
			
			// The active tab text turns green for host. For join it turns red and the other tab
			// turns grey.
			CreateGame.transform.FindChild("Text").gameObject.GetComponent<Text>().color = Color.green;
			JoinGame.transform.FindChild("Text").gameObject.GetComponent<Text>().color = Color.grey;
		} 
		else
		{
			AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Join Server");

			IsHostGame = false;
						
			CreateGameFrame.SetActive (false);
			JoinGameFrame.SetActive (true);
			
			CreateGame.transform.FindChild("Text").gameObject.GetComponent<Text>().color = Color.grey;
			JoinGame.transform.FindChild("Text").gameObject.GetComponent<Text>().color = Color.red;
			
			// Opening the join panel always shows the NetworkManager's current full room list, not
			// the last filtered one.
			RefreshServerContent(netwrokManager.GetRoomList());
		}
	}
	
	//  --------------------------Server List Functions------------------------------
	
	void OnGUI() 
	{
		// GUI.matrix must be set again on each OnGUI pass for the scaling to apply.
		GUI.matrix = matrix;
	}
	
	private void JoinServer(RoomInfo host)
	{
		// The room's "Comment" property holds JSON with "Name" and "Rating". These are stored in
		// AppData before joining so the lobby dialogs can show the opponent.
		JSONObject json = new JSONObject(host.customProperties["Comment"].ToString(), false);
		
		Debug.Log (host.customProperties["Comment"].ToString() + "    --    " + json.GetField("Name").str);
		
		string name = json.GetField("Name").str;
		// The rating field is read as text and parsed as an integer.
		int rating = int.Parse( json.GetField("Rating").ToString() );
		
		AppData.OpponentName = name;
		AppData.OpponentRating = rating;

		netwrokManager.JoinServer(host);
	}
	
	public void CreateGameClick()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": Create Game");
		AudioManager.GetComponent<AudioManager>().PlayButtonAudio ();

		AppData.CleanUpOldData (OpponentFoundDialog, OpponentFoundDialogPlayerFrame, OpponentDiscnonectedDialogPlayerFrame, DefaultAvatar);

		// Raised before the room is created so Update does not leave the new room on the next
		// frame.
		DialogIsOn = true;
		IsLoadingScreen = true;

		CreateGameFrame.SetActive (false);
		Loading.SetActive (true);

		serverName = ServerNameInput.GetComponent<InputField>().text;
		password = PasswordInput.GetComponent<InputField>().text;
		
		NetworkGameObject.GetComponent<NetworkManager>().CreateGame (serverName, password);
	}
	
	//  --------------------------Get Screen Size------------------------------
	
	void FixedUpdate()
	{
		// Polls for a resize and rebuilds the matrix only when the width or height has changed.
		if (Screen.height != realy || Screen.width != realx) 
		{
			MatrixInit ();
		}
	}
	
	private void MatrixInit()
	{
		realx = Screen.width;
		realy = Screen.height;
		
		// set the gui matrix
		matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(realx/AppData.VirtualWidth, realy/AppData.VirtualHeight, 1));
	}

	//  ------------------------Netowrk Callbacks------------------------------
	void OnConnectedToServer()
	{
		Debug.Log ("Server joined");
				
		Debug.Log (PlayerPrefs.GetString ("GameInfo"));
		Debug.Log (PlayerPrefs.GetInt ("GameStarted"));

		// A successful connection closes any open password dialog and shows the join panel again.
		IsPasswordDialogOn = false;
		PasswordDialog.SetActive (false);
		JoinGameFrame.SetActive (true);
	}
	
	void OnDisconnectedFromServer (NetworkDisconnection info)
	{
		// Legacy Unity Network callback with three outcomes. Only a normal disconnect as a client
		// can show the opponent-left dialog, and only if this player did not decline.
		if (Network.isServer)
		{
			Debug.Log ("Local server connection disconnected");
		}
		else if (info == NetworkDisconnection.LostConnection)
		{
			Debug.Log ("Lost connection to the server");
		}
		else
		{
			Debug.Log ("Successfully diconnected from the server");

			Debug.Log (RejectedGame);

			if (!RejectedGame)
			{
				OpponentFoundDialog.SetActive (false);
				OpponentLeftGame ();
			}
		}
	}

	void OnConnectionFail(DisconnectCause cause)
	{
		if (cause == DisconnectCause.DisconnectByServer || cause == DisconnectCause.DisconnectByServerLogic || cause == DisconnectCause.Exception) 
		{
			Debug.Log ("Gavarda an Gaagdes");
		} 
		else if (cause == DisconnectCause.TimeoutDisconnect) {
			Debug.Log ("Interneti ar gaq Yleo");
			// Only a timeout shows the connection-lost dialog. Flagging it keeps Update from
			// leaving rooms and routes Back to ConnectionLostContinue.
			DialogIsOn = true;
			ConnectionLostDialog.SetActive (true);
		}
	}
	
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		Debug.Log ("Player Fucked Your Game Up Bitch !");
		// Hides the found dialog, leaves the room, then shows who left.
		OpponentFoundDialog.SetActive (false);

		PhotonNetwork.LeaveRoom ();
	
		OpponentLeftGame ();
	}

	void OnFailedToConnect(NetworkConnectionError error)
	{
		if (error == NetworkConnectionError.InvalidPassword)
		{
			// Reuses the password dialog's error label for a connection refused because of a wrong
			// password.
			PasswordLabel.SetActive (true);
		}
	}

	private void OpponentLeftGame()
	{
		// Flags the dialog so Update and Back treat it as open. OpponentDisconectedContinue clears
		// the flag.
		DialogIsOn = true;
		OpponnentDisconectedDialog.SetActive (true);
		OpponentDiscnonectedDialogPlayerFrame.transform.FindChild ("DisconectedPlayerName" ).GetComponent<Text> ().text = AppData.OpponentName;
		OpponentDiscnonectedDialogPlayerFrame.transform.FindChild ("DisconectedRating" ).GetComponent<Text> ().text = AppData.OpponentRating.ToString ();
		
		// The avatar loads in a coroutine, so the name and rating can appear before the image.
		StartCoroutine (AppData.LoadImage (OpponentDiscnonectedDialogPlayerFrame.transform.Find ("DisconectedPlayerImage").gameObject.GetComponent<RawImage> (), AppData.OpponentImage));
	}

	//  --------------------------Setters------------------------------
	public void SetDialogIsOn(bool dialogIsOn)
	{
		// Lets other components raise or clear the flag that keeps Update from leaving the current
		// room.
		this.DialogIsOn = dialogIsOn;
	}
}
