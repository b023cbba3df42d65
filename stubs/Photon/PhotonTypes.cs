// Stand-in for Photon PUN classic's types: Hashtable, RoomInfo, Room, RoomOptions, PhotonPlayer, PhotonTargets, PunRPC, DisconnectCause.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key] { get { return TryGetValue(key, out object v) ? v : null; } set { base[key] = value; } }
    }
}

public class RoomInfo
{
    public string name;
    public int playerCount;
    public byte maxPlayers;
    public bool open, visible;
    public Hashtable customProperties = new Hashtable();
}

public class Room : RoomInfo { }

public class TypedLobby { }

public class RoomOptions
{
    public byte maxPlayers;
    public bool isVisible = true, isOpen = true;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer
{
    public int ID = -1;
    public bool isLocal;
    public Hashtable customProperties = new Hashtable();

    public bool isMasterClient { get { return PhotonNetwork.inRoom && PhotonNetwork.masterId == ID; } }

    // Set here at once; in a room the cloud passes them to everyone, who then get OnPhotonPlayerPropertiesChanged.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        // A null value is stored as such here; in Photon a null value removes the property.
        foreach (var kv in propertiesToSet) customProperties[kv.Key] = kv.Value;
        if (PhotonNetwork.inRoom) PhotonNetwork.Send(new JsonObject { ["op"] = "props", ["id"] = ID, ["props"] = PhotonNetwork.ToJson(propertiesToSet) });
    }
}

/// <summary>
/// Only two targets here; PUN also has MasterClient and buffered and via-server targets.
/// </summary>
public enum PhotonTargets { All, Others }

public enum DisconnectCause { DisconnectByServer, DisconnectByServerLogic, Exception, TimeoutDisconnect }

public class PunRPC : Attribute { }
