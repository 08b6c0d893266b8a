// Stands in for the game's two servers (REST API and SmartFox): scenario, start/stop and the push API used by tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class ReceivedRequest
    {
        public int UserId { get; set; }
        public string Cmd { get; set; }
        public string Params { get; set; }
        public string Room { get; set; }

        public override string ToString()
        {
            return "#" + UserId + " " + Cmd + " " + Params + (Room != null ? " room " + Room : "");
        }
    }

    public partial class Server
    {
        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly string scenarioPath;
        private readonly object gate = new object();
        private readonly List<ReceivedRequest> received = new List<ReceivedRequest>();
        private readonly List<string> restLog = new List<string>();
        private JsonObject scenario;
        private Dictionary<string, JsonNode> rest;
        private Dictionary<string, JsonNode> replies;
        private readonly Dictionary<string, int> replyCount = new Dictionary<string, int>();

        public Server(string scenarioPath)
        {
            this.scenarioPath = scenarioPath;
            Reload();
        }

        // stubs/GameServer/scenario.json under the current directory if there, else the copy beside the program.
        public static string DefaultScenarioPath
        {
            get
            {
                string source = Path.Combine("stubs", "GameServer", "scenario.json");
                return File.Exists(source) ? Path.GetFullPath(source) : Path.Combine(AppContext.BaseDirectory, "scenario.json");
            }
        }

        public int RestPort { get; private set; }

        public int SfsPort { get; private set; }

        public IReadOnlyList<ReceivedRequest> Received
        {
            get { lock (gate) return received.ToArray(); }
        }

        public IReadOnlyList<string> RestLog
        {
            get { lock (gate) return restLog.ToArray(); }
        }

        // Rereads the scenario: REST answers, reply rules (their counters restart), the account template and the
        // preset users (their data and password as the scenario has them, no arena registration). Other accounts and
        // connections are kept.
        public void Reload()
        {
            JsonObject s = JsonNode.Parse(File.ReadAllText(scenarioPath)).AsObject();
            lock (gate)
            {
                scenario = s;
                rest = new Dictionary<string, JsonNode>();
                foreach (KeyValuePair<string, JsonNode> kv in (s["rest"] as JsonObject) ?? new JsonObject())
                    rest[NormalizePath(kv.Key)] = kv.Value;
                replies = new Dictionary<string, JsonNode>();
                foreach (KeyValuePair<string, JsonNode> kv in (s["sfs"] as JsonObject) ?? new JsonObject())
                    replies[kv.Key] = kv.Value;
                replyCount.Clear();
                received.Clear();
                restLog.Clear();
                arenaRegistered.Clear();
                foreach (JsonNode user in (s["users"] as JsonArray) ?? new JsonArray())
                    NewAccount((string)user["username"], (string)user["pwd"], user.AsObject());
            }
            Console.WriteLine("scenario " + scenarioPath);
        }

        public void Start()
        {
            Start((int?)scenario["rest_port"] ?? 8081, (int?)scenario["sfs_port"] ?? 9933);
        }

        // A port of 0 picks a free one; RestPort and SfsPort tell the ports in use.
        public void Start(int restPort, int sfsPort)
        {
            StartSfs(sfsPort);
            StartRest(restPort);
            Console.WriteLine("REST http://127.0.0.1:" + RestPort + "/  SmartFox 127.0.0.1:" + SfsPort);
        }

        public void Stop()
        {
            StopRest();
            StopSfs();
        }

        public void SetRest(string path, string json)
        {
            JsonNode node = JsonNode.Parse(json);
            lock (gate)
                rest[NormalizePath(path)] = node;
        }

        // json: an array of entries (an entry is a packet or an array of packets), as under "sfs" in the scenario.
        public void SetReplies(string cmd, string json)
        {
            JsonNode node = JsonNode.Parse(json);
            lock (gate)
            {
                // A rule for a plain cmd answers it everywhere: the rules of that cmd for one room or one parameter go.
                foreach (string key in new List<string>(replies.Keys))
                    if (key.StartsWith(cmd + "@") || key.StartsWith(cmd + ":"))
                        replies.Remove(key);
                replies[cmd] = node;
                replyCount.Remove(cmd);
            }
        }

        private static string NormalizePath(string path)
        {
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }

        internal static string ToJson(JsonNode node)
        {
            return node == null ? "null" : node.ToJsonString(JsonOptions);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
