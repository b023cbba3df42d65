// Stand-in for Photon's cloud (master and game servers): a loopback TCP relay of one JSON message a line, with the lobby, rooms and players.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace PhotonCloud
{
    public class Relay
    {
        class Client { public TcpClient Tcp; public StreamWriter Writer; public bool Lobby; public Room Room; public int Id; public JsonObject Props; }
        class Room { public string Name; public int Max, LastId; public bool Open, Visible; public JsonObject Props; public string[] LobbyKeys; public List<Client> Players = new List<Client>(); }

        readonly TcpListener listener;
        readonly List<Client> clients = new List<Client>();
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        Relay(int port) { listener = new TcpListener(IPAddress.Loopback, port); }

        // Port 0 takes a free port; Port tells which.
        public static Relay Start(int port)
        {
            var relay = new Relay(port);
            relay.listener.Start();
            new Thread(relay.Accept) { IsBackground = true }.Start();
            return relay;
        }

        // Closes the listener and every client's socket, as the cloud going away.
        public void Stop()
        {
            listener.Stop();
            lock (this) foreach (Client c in clients) c.Tcp.Close();
        }

        public static void Main(string[] args)
        {
            string cloud = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PHOTON_CLOUD") ?? "localhost:5055";
            Relay relay = Start(int.Parse(cloud.Substring(cloud.LastIndexOf(':') + 1)));
            Console.WriteLine("Photon cloud stand-in listening on port " + relay.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void Serve(TcpClient tcp)
        {
            tcp.NoDelay = true;
            var c = new Client { Tcp = tcp, Writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
            lock (this) clients.Add(c);
            try
            {
                var reader = new StreamReader(tcp.GetStream());
                for (string line; (line = reader.ReadLine()) != null;) lock (this) Handle(c, JsonNode.Parse(line).AsObject());
            }
            catch (Exception) { }
            lock (this)
            {
                clients.Remove(c);
                if (c.Room != null) Leave(c);
            }
            tcp.Close();
        }

        void Handle(Client c, JsonObject m)
        {
            Room r = c.Room;
            switch ((string)m["op"])
            {
                case "lobby":
                    c.Lobby = true;
                    Send(c, new JsonObject { ["op"] = "lobby" });
                    Send(c, List());
                    break;
                case "create":
                    string name = (string)m["name"] ?? Guid.NewGuid().ToString();
                    if (r != null || rooms.ContainsKey(name)) { Fail(c, "create"); break; }
                    rooms[name] = new Room
                    {
                        Name = name, Max = (int)m["max"], Open = (bool)m["open"], Visible = (bool)m["visible"], Props = m["props"].DeepClone().AsObject(),
                        LobbyKeys = m["lobbyProps"].AsArray().Select(k => (string)k).ToArray()
                    };
                    Enter(c, rooms[name], m, true);
                    break;
                case "join":
                    if (r == null && rooms.TryGetValue((string)m["name"], out Room named) && CanJoin(named)) Enter(c, named, m, false);
                    else Fail(c, "join");
                    break;
                case "random":
                    int max = (int)m["max"];
                    // Any room property can match here; Photon's random matchmaking filters only
                    // on the properties listed for the lobby.
                    Room found = rooms.Values.FirstOrDefault(x => x.Visible && CanJoin(x) && (max == 0 || x.Max == max)
                        && m["props"].AsObject().All(kv => JsonNode.DeepEquals(kv.Value, x.Props[kv.Key])));
                    if (r == null && found != null) Enter(c, found, m, false);
                    else Fail(c, "random");
                    break;
                case "leave":
                    if (r == null) break;
                    Send(c, new JsonObject { ["op"] = "left" });
                    Leave(c);
                    break;
                case "props":
                    Client target = r?.Players.FirstOrDefault(p => p.Id == (int)m["id"]);
                    if (target == null) break;
                    foreach (var kv in m["props"].AsObject()) target.Props[kv.Key] = kv.Value?.DeepClone();
                    foreach (Client p in r.Players) Send(p, m);
                    break;
                default: // inst and rpc go to the room's other players, with the sender's id
                    if (r == null) break;
                    m["id"] = c.Id;
                    foreach (Client p in r.Players) if (p != c) Send(p, m);
                    break;
            }
        }

        static bool CanJoin(Room r) { return r.Open && (r.Max == 0 || r.Players.Count < r.Max); }

        void Enter(Client c, Room r, JsonObject m, bool created)
        {
            c.Id = ++r.LastId;
            c.Props = m["player"].DeepClone().AsObject();
            foreach (Client p in r.Players) Send(p, new JsonObject { ["op"] = "enter", ["id"] = c.Id, ["props"] = c.Props.DeepClone() });
            r.Players.Add(c);
            c.Room = r;
            Send(c, new JsonObject
            {
                ["op"] = "joined", ["created"] = created, ["room"] = Info(r, r.Props.Select(kv => kv.Key)), ["me"] = c.Id, ["master"] = r.Players[0].Id,
                ["players"] = new JsonArray(r.Players.Select(p => (JsonNode)new JsonObject { ["id"] = p.Id, ["props"] = p.Props.DeepClone() }).ToArray())
            });
            PushList();
        }

        // The first player left in the room is its master client.
        void Leave(Client c)
        {
            Room r = c.Room;
            r.Players.Remove(c);
            c.Room = null;
            if (r.Players.Count == 0) rooms.Remove(r.Name);
            foreach (Client p in r.Players) Send(p, new JsonObject { ["op"] = "exit", ["id"] = c.Id, ["master"] = r.Players[0].Id });
            PushList();
        }

        void Fail(Client c, string what) { Send(c, new JsonObject { ["op"] = "fail", ["what"] = what }); }

        static JsonObject Info(Room r, IEnumerable<string> keys)
        {
            var props = new JsonObject();
            foreach (string k in keys) if (r.Props.ContainsKey(k)) props[k] = r.Props[k]?.DeepClone();
            return new JsonObject { ["name"] = r.Name, ["count"] = r.Players.Count, ["max"] = r.Max, ["open"] = r.Open, ["visible"] = r.Visible, ["props"] = props };
        }

        // The visible rooms, with the properties listed for the lobby.
        JsonObject List()
        {
            return new JsonObject { ["op"] = "list", ["rooms"] = new JsonArray(rooms.Values.Where(r => r.Visible).Select(r => (JsonNode)Info(r, r.LobbyKeys)).ToArray()) };
        }

        void PushList()
        {
            foreach (Client c in clients) if (c.Lobby && c.Room == null) Send(c, List());
        }

        static void Send(Client c, JsonObject m)
        {
            try { c.Writer.WriteLine(m.ToJsonString()); }
            catch (Exception) { }
        }
    }
}
