// Stands in for the game's servers as a program: starts GameServer.Server and reads typed commands from stdin.
using System;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        private const string Usage = "commands: push [@UID] CMD JSON | rest PATH JSON | admin TEXT | public TEXT | drop | reload | quit";

        public static void Main(string[] args)
        {
            Server server = new Server(args.Length > 0 ? args[0] : Server.DefaultScenarioPath);
            server.Start();
            Console.WriteLine(Usage);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    break;
                try
                {
                    Execute(server, line);
                }
                catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is System.IO.IOException)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            if (line == null)
                Thread.Sleep(Timeout.Infinite);
            server.Stop();
        }

        public static void Execute(Server server, string line)
        {
            string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts.Length > 0 ? parts[0] : string.Empty)
            {
                case "push":
                    int userId = 0;
                    if (rest.StartsWith("@"))
                    {
                        string[] target = rest.Split(' ', 2);
                        userId = int.Parse(target[0].Substring(1));
                        rest = target.Length > 1 ? target[1].Trim() : string.Empty;
                    }
                    string[] cmdJson = rest.Split(' ', 2);
                    server.Push(userId, cmdJson[0], cmdJson.Length > 1 ? cmdJson[1] : "{}");
                    break;
                case "rest":
                    string[] pathJson = rest.Split(' ', 2);
                    server.SetRest(pathJson[0], pathJson.Length > 1 ? pathJson[1] : "{}");
                    break;
                case "admin":
                    server.Admin(rest);
                    break;
                case "public":
                    server.Public(rest);
                    break;
                case "drop":
                    server.DropAll();
                    break;
                case "reload":
                    server.Reload();
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }
    }
}
