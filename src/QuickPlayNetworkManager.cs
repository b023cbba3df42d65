using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Rated quick play: joins a waiting rated room or makes one, and otherwise works as the lobby's NetworkManager.
/// </summary>
public class QuickPlayNetworkManager : NetworkManager
{
    public bool isSearchingGame;

    // Quick play connects when a search starts, not with the menu.
    protected override void Start()
    {
    }

    public void QuickPlay()
    {
        Camera.main.GetComponent<MenuController>().WaitingState();
        isSearchingGame = true;
        SetPlayerInfo();
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.JoinRandomRoom(new Hashtable { { GAME_TYPE, AppData.GAME_TYPE_QUICK_PLAY } }, 2);
        }
        else
        {
            InitMasterServer();
        }
    }

    void OnConnectedToMaster()
    {
        if (isSearchingGame)
        {
            QuickPlay();
        }
    }

    void OnPhotonRandomJoinFailed()
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.maxPlayers = 2;
        roomOptions.customRoomProperties = new Hashtable { { GAME_TYPE, AppData.GAME_TYPE_QUICK_PLAY } };
        roomOptions.customRoomPropertiesForLobby = new string[] { GAME_TYPE };
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    protected override void OnJoinedRoom()
    {
        // A search cancelled while the join was on its way leaves the room.
        if (!isSearchingGame)
        {
            PhotonNetwork.LeaveRoom();
            return;
        }
        base.OnJoinedRoom();
    }

    protected override void OpponentFound(PhotonPlayer opponent)
    {
        isSearchingGame = false;
        base.OpponentFound(opponent);
    }
}
