// Stand-in for the multiplayer game server of 1v1 online play: pairs public players, keeps private rooms by id and passes messages between the players of a room.
// Text lines over TCP on 127.0.0.1. Server -> client: "ID n" (on connect), "ROOM roomId id..." (the room's players, host first, sent to all of them on every change),
// "START seed" (a match begins), "MSG fromId text", "NOTFOUND roomId", "FULL roomId".
// Client -> server: "FIND" (public match), "CREATE" (private room), "JOIN roomId", "LEAVE", "START" (a match in this room), "SEND toId text" (toId -1: all others).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    class Program
    {
        static void Main(string[] args)
        {
            int port = GameServerHost.Start(args.Length > 0 ? int.Parse(args[0]) : 7777);
            Console.WriteLine("listening 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// The server, runnable in-process: Start(port) listens (port 0 picks a free one) and returns the port; Stop() closes everything.
    /// </summary>
    public static class GameServerHost
    {
        class Client { public int id; public TcpClient tcp; public StreamWriter writer; public Room room; }
        class Room { public string id; public bool isPublic; public List<Client> players = new List<Client>(); }

        static readonly object gate = new object();
        static TcpListener listener;
        static List<Client> clients = new List<Client>();
        static Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        static Client waiting;
        static int lastId, lastPublicId;
        static Random random = new Random();

        public static int Start(int port)
        {
            Stop();
            var tListener = new TcpListener(IPAddress.Loopback, port);
            tListener.Start();
            listener = tListener;
            new Thread(() => Accept(tListener)) { IsBackground = true }.Start();
            return ((IPEndPoint)tListener.LocalEndpoint).Port;
        }

        public static void Stop()
        {
            lock (gate)
            {
                if (listener != null) listener.Stop();
                listener = null;
                foreach (var c in clients) c.tcp.Close();
                clients.Clear();
                rooms.Clear();
                waiting = null;
            }
        }

        static void Accept(TcpListener tListener)
        {
            try
            {
                while (true)
                {
                    var tcp = tListener.AcceptTcpClient();
                    var c = new Client { tcp = tcp, writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" } };
                    lock (gate)
                    {
                        if (listener != tListener) { tcp.Close(); return; }
                        c.id = ++lastId;
                        clients.Add(c);
                        Send(c, "ID " + c.id);
                    }
                    new Thread(() => Read(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        static void Read(Client c)
        {
            try
            {
                var reader = new StreamReader(c.tcp.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (gate) Handle(c, line.Trim());
                }
            }
            catch (Exception) { }
            lock (gate)
            {
                Leave(c);
                clients.Remove(c);
                c.tcp.Close();
            }
        }

        static void Send(Client c, string line)
        {
            try { c.writer.WriteLine(line); } catch (Exception) { }
        }

        static void SendRoom(Room r)
        {
            string line = "ROOM " + r.id + " " + string.Join(" ", r.players.Select(p => p.id));
            foreach (var p in r.players) Send(p, line);
        }

        static void Leave(Client c)
        {
            if (waiting == c) waiting = null;
            var r = c.room;
            if (r == null) return;
            c.room = null;
            r.players.Remove(c);
            if (r.players.Count == 0) rooms.Remove(r.id);
            else SendRoom(r);
        }

        static void Join(Client c, Room r)
        {
            if (c.room != r)
            {
                Leave(c);
                r.players.Add(c);
                c.room = r;
                rooms[r.id] = r;
            }
            SendRoom(r);
        }

        static void Handle(Client c, string line)
        {
            string[] w = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            switch (w[0])
            {
                case "FIND":
                    if (waiting == c) return;
                    Leave(c);
                    if (waiting == null) { waiting = c; return; }
                    var pr = new Room { id = "P" + (++lastPublicId), isPublic = true };
                    pr.players.Add(waiting);
                    pr.players.Add(c);
                    waiting.room = c.room = pr;
                    waiting = null;
                    rooms[pr.id] = pr;
                    SendRoom(pr);
                    StartMatch(pr);
                    break;
                case "CREATE":
                    string id;
                    do id = random.Next(100000, 1000000).ToString(); while (rooms.ContainsKey(id));
                    Join(c, new Room { id = id });
                    break;
                case "JOIN":
                    Room r;
                    string rid = w.Length > 1 ? w[1] : string.Empty;
                    if (!rooms.TryGetValue(rid, out r) || r.isPublic) Send(c, "NOTFOUND " + rid);
                    else if (r.players.Count >= 2 && c.room != r) Send(c, "FULL " + rid);
                    else Join(c, r);
                    break;
                case "LEAVE":
                    Leave(c);
                    break;
                case "START":
                    if (c.room != null) StartMatch(c.room);
                    break;
                case "SEND":
                    int to;
                    if (c.room == null || w.Length < 3 || !int.TryParse(w[1], out to)) return;
                    foreach (var p in c.room.players)
                    {
                        if (p != c && (to == -1 || p.id == to)) Send(p, "MSG " + c.id + " " + w[2]);
                    }
                    break;
            }
        }

        static void StartMatch(Room r)
        {
            string seed = "match-" + r.id + "-" + random.Next();
            foreach (var p in r.players) Send(p, "START " + seed);
        }
    }
}
