// Stand-in for UnityEngine's static services: Time, Debug, Application, Screen, SleepTimeout, Random, PlayerPrefs
// (kept in a JSON file; FilePath is stand-in-only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static event Action<string> Logged;

        public static void Log(object message)
        {
            Write(Text(message));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Write("Error: " + Text(message));
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(string line)
        {
            Console.Out.WriteLine(line);
            Action<string> logged = Logged;
            if (logged != null)
                logged(line);
        }
    }

    public static class Application
    {
        public static event Action Quitting;

        public static bool HasQuit { get; internal set; }

        public static bool runInBackground { get; set; }

        public static string bundleIdentifier
        {
            // A fixed value here, whereas Unity returns the identifier set in the player settings.
            get { return "com.example.game"; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, whereas Unity hands it to the system, which opens it in the
            // browser or matching app.
            Debug.Log("OpenURL " + url);
        }

        // Sends OnApplicationQuit to the scripts, as Unity does, then tells the host.
        public static void Quit()
        {
            EngineLoop.SendToAll("OnApplicationQuit");
            HasQuit = true;
            Action quitting = Quitting;
            if (quitting != null)
                quitting();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1280 by 720 here, whereas Unity reports the actual screen or window size.
        /// </summary>
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Random
    {
        private static int s_Seed = Environment.TickCount;
        /// <summary>
        /// Backed by System.Random, so a given seed yields different numbers than Unity's own
        /// generator would.
        /// </summary>
        private static System.Random s_Random = new System.Random(s_Seed);

        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_Random = new System.Random(value);
            }
        }

        // The upper bound is excluded.
        public static int Range(int min, int max)
        {
            return min < max ? s_Random.Next(min, max) : min;
        }

        // Both bounds are included.
        public static float Range(float min, float max)
        {
            return min + (float)(s_Random.Next() / (double)(int.MaxValue - 1)) * (max - min);
        }
    }

    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static string s_FilePath;
        private static Store s_Store;

        public static string FilePath
        {
            get
            {
                if (s_FilePath == null)
                {
                    string env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                    s_FilePath = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.json") : env;
                }
                return s_FilePath;
            }
            set
            {
                s_FilePath = value;
                s_Store = null;
            }
        }

        private static Store Data
        {
            get
            {
                if (s_Store == null)
                {
                    string path = FilePath;
                    try
                    {
                        s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : null;
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning("PlayerPrefs file " + path + " is unreadable: " + e.Message);
                    }
                    s_Store = s_Store ?? new Store();
                }
                return s_Store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return Data.ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Data.strings.Remove(key);
            Data.ints[key] = value;
            // Every set writes the file at once, whereas Unity keeps changes in memory until Save
            // is called or the application quits.
            Save();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Data.strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Data.ints.Remove(key);
            Data.strings[key] = value;
            Save();
        }

        public static void Save()
        {
            string path = FilePath;
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
