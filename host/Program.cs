/*
 * Starts the host. RegisterScenes maps each scene name to its builder, then Main loads LoginScene
 * and loops until the Quitting event fires. A background thread reads standard input into a
 * concurrent queue so the frame loop never waits on the console. Each pass runs all queued
 * commands, prints their non-empty replies, and then runs one frame.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Plays Unity's part: registers the scenes, loads LoginScene, runs frames in real time and takes typed
    /// commands from standard input.
    /// </summary>
    public static class Program
    {
        public static void RegisterScenes()
        {
            SceneManager.AddBuilder("LoginScene", LoginScene.Build);
            SceneManager.AddBuilder("XiToScene", XiToScene.Build);
            SceneManager.AddBuilder("TaiXiuScene", TaiXiuScene.Build);
            SceneManager.AddBuilder("PhomScene", PhomScene.Build);
            SceneManager.AddBuilder("TLMNScene", TLMNScene.Build);
            SceneManager.AddBuilder("HomeScene", HomeScene.Build);
            SceneManager.AddBuilder("WaitingRoom", WaitingRoom.Build);
        }

        public static int Main(string[] _args)
        {
            RegisterScenes();
            bool quit = false;
            // Execute's quit command calls Application.Quit. The main loop ends only once this
            // handler has set the flag.
            Application.Quitting += () => quit = true;
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Enqueue(line);
                // End of input queues a quit, so closing standard input ends the program the same
                // way typing quit does.
                lines.Enqueue("quit");
            });
            // A background thread does not keep the process alive once Main returns.
            reader.IsBackground = true;
            reader.Start();

            SceneManager.LoadScene("LoginScene");
            while (!quit)
            {
                string line;
                // Checking quit here stops the loop from running any commands queued after a quit.
                while (!quit && lines.TryDequeue(out line))
                {
                    string output = Commands.Execute(line);
                    if (output.Length > 0)
                        Console.WriteLine(output);
                }
                // A frame runs even when no command has arrived, so the game keeps advancing in
                // real time.
                Commands.Frame();
            }
            return 0;
        }
    }
}
