/*
 * Base class for the scene tests. A static constructor starts one game server for the whole run
 * and points the client's API domain at its REST port; each test instance then resets the engine,
 * reloads the server, clears the SmartFox id and gets its own preferences file. The helpers drive
 * the UI through Commands and poll with Until, which runs engine frames until a condition holds or
 * the time runs out. Because the server and engine are shared statics, test parallelization is
 * turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the stand-in server once, points the client at it, and gives each test a fresh engine, fresh
    /// saved settings and the log of what was printed.
    /// </summary>
    public abstract class TestHost : IDisposable
    {
        public static readonly GameServer.Server Server;
        protected readonly List<string> Log = new List<string>();

        static TestHost()
        {
            Server = new GameServer.Server(GameServer.Server.DefaultScenarioPath);
            Server.Start(0, 0);
            // Set before any scene loads so the client's HTTP calls reach this server.
            Environment.SetEnvironmentVariable("GAME_API_DOMAIN", "http://127.0.0.1:" + Server.RestPort);
            Program.RegisterScenes();
            // Every test runs frames at this fixed step unless it changes the step and puts it
            // back.
            Commands.Step = 0.05f;
            Commands.SleepMs = 2;
        }

        protected TestHost()
        {
            EngineLoop.Reset();
            Server.Reload();
            // SignIn waits for a nonzero id, so each test must start from 0.
            MyInfo.SFS_ID = 0;
            // A unique file per test keeps saved settings from one test out of the next; Dispose
            // deletes it.
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
            Debug.Logged += OnLogged;
        }

        private void OnLogged(string _line)
        {
            // The lock guards the list against lines added at the same time.
            lock (Log)
                Log.Add(_line);
        }

        public void Dispose()
        {
            // Unsubscribed so that later tests' lines never reach this instance's list.
            Debug.Logged -= OnLogged;
            EngineLoop.Reset();
            File.Delete(PlayerPrefs.FilePath);
        }

        protected static string Do(string _command)
        {
            return Commands.Execute(_command);
        }

        protected static string TextAt(string _path)
        {
            UnityEngine.UI.Text txt = Commands.Find<UnityEngine.UI.Text>(_path);
            return txt == null ? null : txt.text;
        }

        protected static bool Active(string _path)
        {
            // A path counts as active when Commands.Find returns an object for it; a missing path
            // gives false.
            return Commands.Find(_path) != null;
        }

        protected static bool Scene(string _name)
        {
            return Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == _name);
        }

        protected static bool Shows(string _path, string _text)
        {
            return Until(() => TextAt(_path) == _text);
        }

        /// <summary>
        /// JSON written with ' for " and ME for the local player's SmartFox id.
        /// </summary>
        protected static string Json(string _json)
        {
            // Every occurrence of ME is replaced, so payloads must not contain those letters
            // otherwise; with id 1001, 'uid':ME becomes "uid":1001.
            return _json.Replace('\'', '"').Replace("ME", MyInfo.SFS_ID.ToString());
        }

        protected static void Push(string _cmd, string _json)
        {
            Server.Push(_cmd, Json(_json));
        }

        protected static void Reply(string _cmd, string _json)
        {
            Server.SetReplies(_cmd, Json(_json));
        }

        protected static bool Until(Func<bool> _condition, float _seconds = 10f)
        {
            // Callers assert the result; ignoring it, as with a condition that is always false,
            // just runs frames for that long.
            return Commands.RunUntil(_condition, _seconds);
        }

        /// <summary>
        /// Signs in from the login screen and waits until the SmartFox login is done.
        /// </summary>
        protected static void SignIn(string _username = "player01", string _password = "123456")
        {
            Load("LoginScene");
            Do("type Canvas/LoginView/panelSignIn/inputUsernameSignIn " + _username);
            Do("type Canvas/LoginView/panelSignIn/inputPasswordSignIn " + _password);
            Do("click Canvas/LoginView/panelSignIn/btnSignIn");
            Assert.True(Until(() => MyInfo.SFS_ID != 0), "no SmartFox login");
        }

        protected static void Load(string _scene)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(_scene);
            // One frame so the new scene's objects exist before the caller looks them up.
            Commands.Frame();
        }
    }
}
