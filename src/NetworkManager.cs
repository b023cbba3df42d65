using UnityEngine;

public class NetworkManager : MonoBehaviour
{
    public void CreateGame(string serverName, string password) { }
    public RoomInfo[] GetRoomList() { return new RoomInfo[0]; }
    public void JoinServer(RoomInfo room) { }
    public void CheckReady() { }
    public void InitMasterServer() { }
}
