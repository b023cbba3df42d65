using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using PhotonCloud;
using Xunit;

// Starts the Photon cloud stand-in in-process on a free port; the other player is a Peer that the test drives.
public abstract class NetworkTest : GameTest
{
    protected readonly Relay Cloud = Relay.Start(0);

    protected NetworkTest()
    {
        PhotonNetwork.Disconnect();
        Environment.SetEnvironmentVariable("PHOTON_CLOUD", "localhost:" + Cloud.Port);
    }

    public override void Dispose()
    {
        PhotonNetwork.Disconnect();
        PhotonNetwork.player.customProperties.Clear();
        Cloud.Stop();
        base.Dispose();
    }

    // The other player: a raw client of the cloud, speaking its protocol of one JSON message a line.
    protected class Peer : IDisposable
    {
        readonly TcpClient tcp = new TcpClient("localhost", int.Parse(Environment.GetEnvironmentVariable("PHOTON_CLOUD").Split(':')[1]));
        readonly StreamWriter writer;
        readonly BlockingCollection<JsonObject> received = new BlockingCollection<JsonObject>();

        public Peer()
        {
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
            var reader = new StreamReader(tcp.GetStream());
            new Thread(() =>
            {
                try { for (string line; (line = reader.ReadLine()) != null;) received.Add(JsonNode.Parse(line).AsObject()); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Send(string json) { writer.WriteLine(json); }

        // The next message of that op, running the game's frames while waiting; others are passed over.
        public JsonObject Expect(string op)
        {
            for (int i = 0; i < 500; i++)
            {
                Host.Player.Frames(1);
                while (received.TryTake(out JsonObject m, 10)) if ((string)m["op"] == op) return m;
            }
            throw new Exception("no " + op + " message");
        }

        public void Dispose() { tcp.Close(); }
    }
}
