// Stands in for the SmartFox 2X client (Sfs2X.SmartFox): talks to stubs/GameServer over TCP, one JSON object per line.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X
{
    // Events are queued by the socket thread and dispatched only by ProcessEvents, on the caller's thread.
    public class SmartFox
    {
        private const int LagMonitorIntervalMs = 4000;

        private readonly ConcurrentQueue<BaseEvent> events = new ConcurrentQueue<BaseEvent>();
        private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly ConcurrentQueue<long> pingTimes = new ConcurrentQueue<long>();
        private readonly object sendLock = new object();
        private TcpClient client;
        private NetworkStream stream;
        private volatile bool connected;
        private Timer lagTimer;

        /// <summary>
        /// The debug argument is ignored in this stub, while in SmartFox 2X it turns on the
        /// client's debug logging.
        /// </summary>
        public SmartFox(bool debug)
        {
        }

        public bool IsConnected
        {
            get { return connected; }
        }

        public Room LastJoinedRoom { get; private set; }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            List<EventListenerDelegate> list;
            if (!listeners.TryGetValue(eventType, out list))
                listeners[eventType] = list = new List<EventListenerDelegate>();
            list.Add(listener);
        }

        public void RemoveAllEventListeners()
        {
            listeners.Clear();
        }

        public void ProcessEvents()
        {
            for (int n = events.Count; n > 0; n--)
            {
                BaseEvent evt;
                if (!events.TryDequeue(out evt))
                    return;
                List<EventListenerDelegate> list;
                if (listeners.TryGetValue(evt.Type, out list))
                {
                    foreach (EventListenerDelegate listener in list.ToArray())
                        listener(evt);
                }
            }
        }

        public void Connect(string host, int port)
        {
            Thread thread = new Thread(() => Run(host, port));
            thread.IsBackground = true;
            thread.Name = "SmartFox";
            thread.Start();
        }

        public void Disconnect()
        {
            Close("manual");
        }

        public void Send(BaseRequest request)
        {
            if (!connected)
                return;
            MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, SFSObject.WriterOptions))
            {
                w.WriteStartObject();
                request.Write(w);
                w.WriteEndObject();
            }
            ms.WriteByte((byte)'\n');
            try
            {
                lock (sendLock)
                {
                    if (request is PingPongRequest)
                        pingTimes.Enqueue(Stopwatch.GetTimestamp());
                    stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Close("unknown");
            }
        }

        public void EnableLagMonitor(bool enabled)
        {
            lock (sendLock)
            {
                if (lagTimer != null)
                    lagTimer.Dispose();
                lagTimer = enabled ? new Timer(_ => Send(new PingPongRequest()), null, 0, LagMonitorIntervalMs) : null;
            }
        }

        private void Run(string host, int port)
        {
            try
            {
                client = new TcpClient();
                client.NoDelay = true;
                client.Connect(host, port);
                stream = client.GetStream();
                connected = true;
            }
            catch (Exception e)
            {
                Enqueue(SFSEvent.CONNECTION, "success", false, "errorMessage", e.Message);
                return;
            }
            Enqueue(SFSEvent.CONNECTION, "success", true);
            try
            {
                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                        Receive(line);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            Close("unknown");
        }

        private void Receive(string line)
        {
            JsonElement m;
            try
            {
                m = JsonDocument.Parse(line).RootElement;
            }
            catch (JsonException)
            {
                Console.WriteLine("[SmartFox] bad message: " + line);
                return;
            }
            switch (m.GetProperty("t").GetString())
            {
                case "login":
                    Enqueue(SFSEvent.LOGIN, "user", new User(m.GetProperty("uid").GetInt32(), m.GetProperty("name").GetString()), "zone", m.GetProperty("zone").GetString());
                    break;
                case "login_error":
                    Enqueue(SFSEvent.LOGIN_ERROR, "errorMessage", m.GetProperty("msg").GetString());
                    break;
                case "logout":
                    LastJoinedRoom = null;
                    Enqueue(SFSEvent.LOGOUT);
                    break;
                case "pong":
                    long sent;
                    // Each pong reports the round trip of the single oldest ping that is still
                    // waiting, so one slow reply shows up at once. The SmartFox 2X lag monitor
                    // instead reports an average over its recent measurements.
                    if (pingTimes.TryDequeue(out sent))
                        Enqueue(SFSEvent.PING_PONG, "lagValue", (int)Stopwatch.GetElapsedTime(sent).TotalMilliseconds);
                    break;
                case "join":
                    // A join only sets LastJoinedRoom and queues no event in this stub, while
                    // SmartFox 2X dispatches a ROOM_JOIN event when a room is joined.
                    LastJoinedRoom = new Room(m.GetProperty("room").GetInt32(), m.GetProperty("name").GetString());
                    break;
                case "ext":
                    Enqueue(SFSEvent.EXTENSION_RESPONSE, "cmd", m.GetProperty("cmd").GetString(), "params", SFSObject.FromJson(m.GetProperty("p")));
                    break;
                case "pub":
                    Enqueue(SFSEvent.PUBLIC_MESSAGE, "message", m.GetProperty("msg").GetString(), "sender", new User(m.GetProperty("uid").GetInt32(), m.GetProperty("name").GetString()), "room", LastJoinedRoom);
                    break;
                case "admin":
                    Enqueue(SFSEvent.ADMIN_MESSAGE, "message", m.GetProperty("msg").GetString());
                    break;
            }
        }

        private void Close(string reason)
        {
            lock (sendLock)
            {
                if (!connected)
                    return;
                connected = false;
                EnableLagMonitor(false);
                client.Close();
            }
            Enqueue(SFSEvent.CONNECTION_LOST, "reason", reason);
        }

        private void Enqueue(string type, params object[] keysAndValues)
        {
            Hashtable args = new Hashtable();
            for (int i = 0; i < keysAndValues.Length; i += 2)
                args[keysAndValues[i]] = keysAndValues[i + 1];
            events.Enqueue(new BaseEvent(type, args));
        }
    }
}
