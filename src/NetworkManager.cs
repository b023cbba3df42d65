using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ExitGames.Client.Photon;

/// <summary>
/// Connects to Photon and joins the lobby on Start, hosts and joins the lobby's games, and shows the opponent found
/// dialog once two players share a room. Both players accepting loads NetworkGameScene on each side.
/// </summary>
public class NetworkManager : MonoBehaviour
{
    public GameObject Loading;
    public GameObject OpponentFoundDialog;
    public GameObject OpponentFoundDialogPlayerFrame;

    protected const string GAME_TYPE = "GameType";
    private const string READY = "Ready";

    protected virtual void Start()
    {
        InitMasterServer();
    }

    public void InitMasterServer()
    {
        PhotonNetwork.ConnectUsingSettings("1.0");
    }

    void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby();
    }

    /// <summary>
    /// The hosted room lists its name, its password's hash and the host's name and rating in the lobby; its type keeps
    /// quick play rooms out of the lobby's list.
    /// </summary>
    public void CreateGame(string serverName, string password)
    {
        JSONObject comment = new JSONObject(JSONObject.Type.OBJECT);
        comment.AddField("Name", AppData.MyName);
        comment.AddField("Rating", AppData.MyRating);

        RoomOptions roomOptions = new RoomOptions();
        roomOptions.maxPlayers = 2;
        roomOptions.customRoomProperties = new Hashtable { { "ServerName", serverName }, { "Password", AppData.HashPassword(password) }, { "Comment", comment.print(false) }, { GAME_TYPE, AppData.GAME_TYPE_HOST_GAME } };
        roomOptions.customRoomPropertiesForLobby = new string[] { "ServerName", "Password", "Comment", GAME_TYPE };
        SetPlayerInfo();
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    public RoomInfo[] GetRoomList()
    {
        return PhotonNetwork.GetRoomList().Where(room => (room.customProperties[GAME_TYPE] as string) == AppData.GAME_TYPE_HOST_GAME).ToArray();
    }

    public void JoinServer(RoomInfo room)
    {
        SetPlayerInfo();
        PhotonNetwork.JoinRoom(room.name);
    }

    public void CheckReady()
    {
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { READY, true } });
    }

    /// <summary>
    /// The player's name and rating travel as player properties, so the opponent can show them.
    /// </summary>
    protected void SetPlayerInfo()
    {
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "Name", AppData.MyName }, { "Rating", AppData.MyRating }, { READY, false } });
    }

    protected virtual void OnJoinedRoom()
    {
        if (PhotonNetwork.otherPlayers.Length > 0)
        {
            OpponentFound(PhotonNetwork.otherPlayers[0]);
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        OpponentFound(newPlayer);
    }

    protected virtual void OpponentFound(PhotonPlayer opponent)
    {
        Debug.Log("Opponent found " + opponent.customProperties["Name"]);
        AppData.OpponentName = opponent.customProperties["Name"].ToString();
        AppData.OpponentRating = (int)opponent.customProperties["Rating"];

        Loading.SetActive(false);
        OpponentFoundDialog.SetActive(true);
        OpponentFoundDialogPlayerFrame.transform.Find("Player1Name").GetComponent<Text>().text = AppData.OpponentName;
        OpponentFoundDialogPlayerFrame.transform.Find("Rating").GetComponent<Text>().text = AppData.OpponentRating.ToString();

        // The lobby leaves any room it is in while no dialog is on.
        LobbyController lobby = Camera.main.GetComponent<LobbyController>();
        if (lobby != null)
        {
            lobby.SetDialogIsOn(true);
        }
    }

    /// <summary>
    /// Once both players in the room have accepted, each side loads the network game.
    /// </summary>
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        if (PhotonNetwork.otherPlayers.Length > 0 && IsReady(PhotonNetwork.player) && IsReady(PhotonNetwork.otherPlayers[0]))
        {
            Application.LoadLevel("NetworkGameScene");
        }
    }

    private bool IsReady(PhotonPlayer player)
    {
        return player.customProperties[READY] is bool && (bool)player.customProperties[READY];
    }
}
