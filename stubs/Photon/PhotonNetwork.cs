// Stand-in for Photon PUN classic's PhotonNetwork: a client of the relay in stubs/PhotonCloud (setting PHOTON_CLOUD), one JSON message a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public static bool connected;
    public static PhotonPlayer player = new PhotonPlayer { isLocal = true };
    public static Room room;
    public static bool inRoom { get { return room != null; } }
    public static bool insideLobby { get { return lobby && room == null; } }
    public static bool isMasterClient { get { return player.isMasterClient; } }
    public static PhotonPlayer[] otherPlayers { get { return players.Where(p => !p.isLocal).ToArray(); } }

    internal static int masterId;
    static bool lobby;
    static RoomInfo[] roomList = new RoomInfo[0];
    static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static int lastView;
    static TcpClient socket;
    static StreamWriter writer;
    // What the reader thread received, with the socket it came on; the handler's Update works through it.
    static readonly ConcurrentQueue<(TcpClient, JsonObject)> queue = new ConcurrentQueue<(TcpClient, JsonObject)>();
    static Handler handler;

    /// <summary>
    /// gameVersion is ignored and the address comes from PHOTON_CLOUD; PUN reads its server
    /// settings and keeps clients of different game versions apart.
    /// </summary>
    public static void ConnectUsingSettings(string gameVersion)
    {
        if (socket != null) return;
        if (handler == null)
        {
            var go = new GameObject("PhotonMono");
            handler = go.AddComponent<Handler>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
        var s = socket = new TcpClient { NoDelay = true };
        string cloud = Environment.GetEnvironmentVariable("PHOTON_CLOUD") ?? "localhost:5055";
        int colon = cloud.LastIndexOf(':');
        new Thread(() =>
        {
            try
            {
                s.Connect(cloud.Substring(0, colon), int.Parse(cloud.Substring(colon + 1)));
                queue.Enqueue((s, Op("connected")));
                var reader = new StreamReader(s.GetStream());
                for (string line; (line = reader.ReadLine()) != null;) queue.Enqueue((s, JsonNode.Parse(line).AsObject()));
            }
            catch (Exception) { }
            queue.Enqueue((s, Op("lost")));
        }) { IsBackground = true }.Start();
    }

    public static void JoinLobby() { Send(Op("lobby")); }

    public static RoomInfo[] GetRoomList() { return roomList; }

    /// <summary>
    /// typedLobby is ignored here; PUN lists the room in that lobby.
    /// </summary>
    public static void CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        RoomOptions o = roomOptions ?? new RoomOptions();
        Send(new JsonObject
        {
            ["op"] = "create", ["name"] = roomName, ["max"] = o.maxPlayers, ["open"] = o.isOpen, ["visible"] = o.isVisible,
            ["props"] = ToJson(o.customRoomProperties), ["lobbyProps"] = JsonSerializer.SerializeToNode(o.customRoomPropertiesForLobby ?? new string[0]),
            ["player"] = ToJson(player.customProperties)
        });
    }

    public static void JoinRoom(string roomName) { Send(new JsonObject { ["op"] = "join", ["name"] = roomName, ["player"] = ToJson(player.customProperties) }); }

    public static void JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        Send(new JsonObject { ["op"] = "random", ["props"] = ToJson(expectedCustomRoomProperties), ["max"] = expectedMaxPlayers, ["player"] = ToJson(player.customProperties) });
    }

    // Out of the room at once; OnLeftRoom follows, and the lobby's room list again if the lobby was joined.
    public static void LeaveRoom()
    {
        if (room == null) return;
        room = null;
        players.Clear();
        Send(Op("leave"));
    }

    public static void Disconnect()
    {
        if (socket == null) return;
        socket.Close();
        Reset();
        queue.Enqueue((null, Op("bye")));
    }

    // Makes the object here and has the other client in the room make its copy, with the same view id.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        // rotation and group are not used here, and the copy goes only to players in the room now;
        // PUN also sends the rotation and caches the instantiation for players who join later.
        int id = player.ID * 1000 + ++lastView;
        Send(new JsonObject { ["op"] = "inst", ["prefab"] = prefabName, ["view"] = id, ["pos"] = new JsonArray(position.x, position.y, position.z) });
        return Make(prefabName, position, id, player);
    }

    /// <summary>
    /// PUN also calls OnPhotonInstantiate on the new object's scripts; nothing like that is called
    /// here.
    /// </summary>
    static GameObject Make(string prefabName, Vector3 position, int id, PhotonPlayer owner)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, Quaternion.identity);
        PhotonView view = go.GetComponent<PhotonView>();
        view.viewID = id;
        view.owner = owner;
        view.isMine = owner.isLocal;
        views[id] = view;
        return go;
    }

    internal static void Send(JsonObject message)
    {
        try { writer?.WriteLine(message.ToJsonString()); }
        catch (Exception) { }
    }

    static JsonObject Op(string op) { return new JsonObject { ["op"] = op }; }

    static void Reset()
    {
        socket = null;
        writer = null;
        connected = lobby = false;
        room = null;
        players.Clear();
        roomList = new RoomInfo[0];
    }

    // Keys as strings; a float keeps a decimal point so that it comes back a float.
    internal static JsonObject ToJson(Hashtable h)
    {
        var o = new JsonObject();
        if (h != null) foreach (var kv in h) o[kv.Key.ToString()] = kv.Value is float f ? JsonValue.Create((decimal)f + 0.0m) : JsonSerializer.SerializeToNode(kv.Value);
        return o;
    }

    static Hashtable FromJson(JsonNode n)
    {
        var h = new Hashtable();
        foreach (var kv in n.AsObject())
        {
            // Numbers come back as int or float, and arrays or nested tables as null, where
            // Photon's serialization keeps byte, long, double and such types.
            h[kv.Key] = kv.Value?.GetValueKind() switch
            {
                JsonValueKind.String => (string)kv.Value,
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Number => kv.Value.ToJsonString().Contains('.') ? (object)(float)kv.Value : (int)kv.Value,
                _ => null
            };
        }
        return h;
    }

    static T Info<T>(JsonNode n) where T : RoomInfo, new()
    {
        return new T { name = (string)n["name"], playerCount = (int)n["count"], maxPlayers = (byte)n["max"], open = (bool)n["open"], visible = (bool)n["visible"], customProperties = FromJson(n["props"]) };
    }

    static PhotonPlayer Find(JsonNode id) { return players.FirstOrDefault(p => p.ID == (int)id); }

    static PhotonPlayer Add(JsonNode p)
    {
        var other = new PhotonPlayer { ID = (int)p["id"], customProperties = FromJson(p["props"]) };
        players.Add(other);
        return other;
    }

    // Handles a received message on the main thread; one from a closed socket, or for a room that was left, is dropped.
    static void Handle(TcpClient s, JsonObject m)
    {
        string op = (string)m["op"];
        if ((s != null && s != socket) || (room == null && op is "enter" or "exit" or "props" or "inst" or "rpc")) return;
        switch (op)
        {
            case "connected":
                writer = new StreamWriter(s.GetStream()) { AutoFlush = true };
                connected = true;
                Engine.Broadcast("OnConnectedToMaster");
                break;
            case "lobby":
                lobby = true;
                Engine.Broadcast("OnJoinedLobby");
                break;
            case "list":
                roomList = m["rooms"].AsArray().Select(r => Info<RoomInfo>(r)).ToArray();
                Engine.Broadcast("OnReceivedRoomListUpdate");
                break;
            case "joined":
                room = Info<Room>(m["room"]);
                player.ID = (int)m["me"];
                masterId = (int)m["master"];
                players.Clear();
                players.Add(player);
                foreach (JsonNode p in m["players"].AsArray()) if ((int)p["id"] != player.ID) Add(p);
                if ((bool)m["created"]) Engine.Broadcast("OnCreatedRoom");
                Engine.Broadcast("OnJoinedRoom");
                break;
            case "fail":
                // No error code or message goes with these here; PUN passes them to the callback
                // as codeAndMsg.
                Engine.Broadcast((string)m["what"] == "create" ? "OnPhotonCreateRoomFailed" : (string)m["what"] == "join" ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed");
                break;
            case "enter":
                room.playerCount++;
                Engine.Broadcast("OnPhotonPlayerConnected", Add(m));
                break;
            case "exit":
                PhotonPlayer gone = Find(m["id"]);
                players.Remove(gone);
                room.playerCount--;
                int master = masterId;
                masterId = (int)m["master"];
                if (master != masterId) Engine.Broadcast("OnMasterClientSwitched", Find(m["master"]));
                Engine.Broadcast("OnPhotonPlayerDisconnected", gone);
                break;
            case "left":
                Engine.Broadcast("OnLeftRoom");
                break;
            case "props":
                PhotonPlayer changed = Find(m["id"]);
                Hashtable props = FromJson(m["props"]);
                foreach (var kv in props) changed.customProperties[kv.Key] = kv.Value;
                Engine.Broadcast("OnPhotonPlayerPropertiesChanged", (object)new object[] { changed, props });
                break;
            case "inst":
                JsonNode pos = m["pos"];
                Make((string)m["prefab"], new Vector3((float)pos[0], (float)pos[1], (float)pos[2]), (int)m["view"], Find(m["id"]));
                break;
            case "rpc":
                if (views.TryGetValue((int)m["view"], out PhotonView view) && view != null)
                    view.Call((string)m["method"], ps => ps.Select((p, i) => m["args"][i].Deserialize(p.ParameterType)).ToArray());
                break;
            case "lost":
                Reset();
                // The cause here is always TimeoutDisconnect, whatever closed the socket; PUN
                // reports the cause it detected.
                Engine.Broadcast("OnConnectionFail", DisconnectCause.TimeoutDisconnect);
                Engine.Broadcast("OnDisconnectedFromPhoton");
                break;
            case "bye":
                Engine.Broadcast("OnDisconnectedFromPhoton");
                break;
        }
    }

    // Lives across scenes; holds the messages back while a level loads, as PUN's queue does.
    class Handler : MonoBehaviour
    {
        void Update()
        {
            while (!Application.isLoadingLevel && queue.TryDequeue(out var item)) Handle(item.Item1, item.Item2);
        }
    }
}
