// Stands in for the game's SmartFox server: the stand-in wire protocol (TCP, one JSON object per line) and the reply rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public partial class Server
    {
        private class Session
        {
            public TcpClient Client;
            public readonly object WriteLock = new object();
            public int UserId;
            public string Name;
            public Room Room;
        }

        private class Room
        {
            public int Id;
            public string Name;
        }

        private readonly List<Session> sessions = new List<Session>();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        private TcpListener sfs;
        private readonly Dictionary<string, int> userIds = new Dictionary<string, int>();

        private void StartSfs(int port)
        {
            // Unlike a SmartFox server, this one listens on the loopback address only, so only
            // clients on the same machine can connect.
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            sfs = listener;
            SfsPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    client.NoDelay = true;
                    Session session = new Session { Client = client };
                    lock (gate)
                        sessions.Add(session);
                    Thread reader = new Thread(() => Read(session));
                    reader.IsBackground = true;
                    reader.Start();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void StopSfs()
        {
            if (sfs != null)
                sfs.Stop();
            sfs = null;
            DropAll();
        }

        private void Read(Session session)
        {
            Console.WriteLine("SFS connect " + session.Client.Client.RemoteEndPoint);
            try
            {
                StreamReader reader = new StreamReader(session.Client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                        Handle(session, line);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
            lock (gate)
            {
                // A dropped connection only removes the session here. No one else is told, whereas
                // a SmartFox server tells the other users in the room that this user left.
                sessions.Remove(session);
                session.Room = null;
            }
            session.Client.Close();
            Console.WriteLine("SFS disconnect #" + session.UserId + " " + session.Name);
        }

        private void Handle(Session s, string line)
        {
            JsonObject m;
            try
            {
                m = JsonNode.Parse(line).AsObject();
            }
            catch (Exception)
            {
                Console.WriteLine("SFS bad message " + line);
                return;
            }
            string type = (string)m["t"];
            lock (gate)
            {
                if (type == "ping")
                {
                    Send(s, new JsonObject { ["t"] = "pong" });
                }
                else if (type == "login")
                {
                    Login(s, (string)m["user"], (string)m["pass"], (string)m["zone"]);
                }
                else if (s.UserId == 0)
                {
                    Console.WriteLine("SFS ignored before login: " + line);
                }
                else if (type == "logout")
                {
                    Console.WriteLine("SFS logout #" + s.UserId + " " + s.Name);
                    s.UserId = 0;
                    s.Room = null;
                    Send(s, new JsonObject { ["t"] = "logout" });
                }
                else if (type == "ext")
                {
                    // No server-side extension code runs here. The answer to an extension request
                    // comes only from the scripted reply rules matched in Extension.
                    Extension(s, (string)m["cmd"], m["p"] as JsonObject ?? new JsonObject(), RoomById((int?)m["room"]));
                }
                else if (type == "pub")
                {
                    Room room = RoomById((int?)m["room"]) ?? s.Room;
                    string msg = (string)m["msg"];
                    Console.WriteLine("SFS public #" + s.UserId + " in " + (room != null ? room.Name : "no room") + ": " + msg);
                    foreach (Session to in sessions.Where(x => x.UserId != 0 && x.Room != null && x.Room == room).ToArray())
                        Send(to, new JsonObject { ["t"] = "pub", ["msg"] = msg, ["uid"] = s.UserId, ["name"] = s.Name });
                }
            }
        }

        private void Login(Session s, string user, string pass, string zone)
        {
            string error = null;
            if (s.UserId != 0)
                error = "Already logged in";
            else if (!accounts.Values.Any(a => a.Id.ToString() == user && a.Token == pass))
                error = "Login failed: unknown user or wrong token";
            if (error != null)
            {
                Console.WriteLine("SFS login error " + user + ": " + error);
                Send(s, new JsonObject { ["t"] = "login_error", ["msg"] = error });
                return;
            }
            // Each account keeps the user id of its first login: ids count from 1 in the order accounts first log in.
            if (!userIds.TryGetValue(user, out int id))
                userIds[user] = id = userIds.Count + 1;
            s.UserId = id;
            s.Name = user;
            Console.WriteLine("SFS login #" + s.UserId + " " + user + " zone " + zone);
            Send(s, new JsonObject { ["t"] = "login", ["uid"] = s.UserId, ["name"] = user, ["zone"] = zone });
        }

        private void Extension(Session s, string cmd, JsonObject parameters, Room room)
        {
            ReceivedRequest request = new ReceivedRequest { UserId = s.UserId, Cmd = cmd, Params = ToJson(parameters), Room = room != null ? room.Name : null };
            received.Add(request);
            Console.WriteLine("SFS ext " + request);
            string key = RuleKey(cmd, parameters, room);
            if (key == null)
            {
                if (cmd == "122")
                    SendExtension(new[] { s }, cmd, Balances(s));
                return;
            }
            JsonNode rule = replies[key];
            JsonNode entry = rule;
            if (rule is JsonArray list)
            {
                if (list.Count == 0)
                    return;
                replyCount.TryGetValue(key, out int n);
                replyCount[key] = n + 1;
                entry = list[Math.Min(n, list.Count - 1)];
            }
            IEnumerable<JsonNode> packets = entry is JsonArray many ? many : new[] { entry };
            // "$chip", "$gold" and "$vp" in a packet's data stand for the sender's balances.
            JsonObject balances = Balances(s);
            foreach (JsonObject packet in packets.OfType<JsonObject>())
            {
                string join = (string)packet["join"];
                // Rooms are joined only when a scripted reply packet names one. A room is created
                // on its first join, with ids counting from 1. Only the joining user gets the join
                // message; the room's other users are not told.
                if (join != null)
                    Join(s, join);
                string to = (string)packet["to"] ?? "sender";
                IEnumerable<Session> targets = to == "all" ? sessions.Where(x => x.UserId != 0)
                    : to == "room" ? sessions.Where(x => x.UserId != 0 && x.Room != null && x.Room == s.Room)
                    : new[] { s };
                JsonObject data = packet["data"] is JsonObject d ? d.DeepClone().AsObject() : null;
                if (data != null)
                {
                    foreach (KeyValuePair<string, JsonNode> kv in data.ToArray())
                        if (kv.Value is JsonValue v && v.TryGetValue(out string text) && text.StartsWith("$") && balances.ContainsKey(text.Substring(1)))
                            data[kv.Key] = balances[text.Substring(1)]?.DeepClone();
                }
                SendExtension(targets.ToArray(), (string)packet["cmd"], data);
            }
        }

        // A rule "CMD:KEY=VALUE" answers the requests whose parameter KEY has VALUE (such rules in scenario order);
        // then a rule "CMD@ROOM" answers the requests sent in that room; then the rule "CMD".
        private string RuleKey(string cmd, JsonObject parameters, Room room)
        {
            foreach (string key in replies.Keys)
            {
                int eq = key.IndexOf('=');
                if (eq < 0 || !key.StartsWith(cmd + ":"))
                    continue;
                JsonNode value = parameters[key.Substring(cmd.Length + 1, eq - cmd.Length - 1)];
                if (value != null && value.ToString() == key.Substring(eq + 1))
                    return key;
            }
            if (room != null && replies.ContainsKey(cmd + "@" + room.Name))
                return cmd + "@" + room.Name;
            return replies.ContainsKey(cmd) ? cmd : null;
        }

        // The balances of the sender's account, as "122" (refresh) carries them.
        private JsonObject Balances(Session s)
        {
            Account account = accounts.Values.FirstOrDefault(a => a.Id.ToString() == s.Name);
            JsonNode items = account != null ? account.Data["items"] : null;
            return items == null ? new JsonObject() : new JsonObject { ["chip"] = items["chip"]?.DeepClone(), ["gold"] = items["gold"]?.DeepClone(), ["vp"] = items["vippoint"]?.DeepClone() };
        }

        private void Join(Session s, string name)
        {
            if (!rooms.TryGetValue(name, out Room room))
                rooms[name] = room = new Room { Id = rooms.Count + 1, Name = name };
            s.Room = room;
            Console.WriteLine("SFS join #" + s.UserId + " " + name);
            Send(s, new JsonObject { ["t"] = "join", ["room"] = room.Id, ["name"] = room.Name });
        }

        private Room RoomById(int? id)
        {
            return id == null ? null : rooms.Values.FirstOrDefault(r => r.Id == id);
        }

        private void SendExtension(Session[] targets, string cmd, JsonObject data)
        {
            JsonObject message = new JsonObject { ["t"] = "ext", ["cmd"] = cmd, ["p"] = data == null ? new JsonObject() : data.DeepClone() };
            Console.WriteLine("SFS -> " + (targets.Length == 0 ? "nobody" : string.Join(",", targets.Select(x => "#" + x.UserId))) + " " + cmd + " " + ToJson(message["p"]));
            foreach (Session target in targets)
                Send(target, message);
        }

        private static void Send(Session s, JsonObject message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(ToJson(message) + "\n");
            try
            {
                lock (s.WriteLock)
                    s.Client.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        private Session[] LoggedIn(int userId)
        {
            lock (gate)
                return sessions.Where(x => x.UserId != 0 && (userId == 0 || x.UserId == userId)).ToArray();
        }

        public void Push(string cmd, string json)
        {
            Push(0, cmd, json);
        }

        // userId 0 = every logged-in user.
        public void Push(int userId, string cmd, string json)
        {
            SendExtension(LoggedIn(userId), cmd, JsonNode.Parse(json).AsObject());
        }

        // Admin messages are read by the game as "type#text".
        public void Admin(string text)
        {
            Console.WriteLine("SFS admin " + text);
            foreach (Session s in LoggedIn(0))
                Send(s, new JsonObject { ["t"] = "admin", ["msg"] = text });
        }

        public void Public(string text)
        {
            Console.WriteLine("SFS public from server: " + text);
            foreach (Session s in LoggedIn(0))
                Send(s, new JsonObject { ["t"] = "pub", ["msg"] = text, ["uid"] = 0, ["name"] = "server" });
        }

        public void DropAll()
        {
            Session[] all;
            lock (gate)
                all = sessions.ToArray();
            foreach (Session s in all)
                s.Client.Close();
            Console.WriteLine("SFS dropped " + all.Length + " connection(s)");
        }
    }
}
