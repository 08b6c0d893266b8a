// Stand-in for UnityEngine.SceneManagement: scenes are builders the host registers (AddBuilder is stand-in-only);
// LoadScene is carried out at the start of the next frame. Also the (otherwise empty) UnityEngine.Networking.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;

        public string name
        {
            get { return m_Name; }
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static string s_Active = string.Empty;
        private static string s_Pending;

        public static void AddBuilder(string sceneName, Action build)
        {
            s_Builders[sceneName] = build;
        }

        public static void LoadScene(string sceneName)
        {
            s_Pending = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { m_Name = s_Active };
        }

        internal static void ResetState()
        {
            s_Pending = null;
            s_Active = string.Empty;
        }

        internal static void LoadPending()
        {
            if (s_Pending == null)
                return;
            string sceneName = s_Pending;
            s_Pending = null;
            Action build;
            if (!s_Builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                // The active scene name changes even though nothing was built, whereas Unity
                // leaves the current scene active when the scene is not in the build settings.
                s_Active = sceneName;
                return;
            }
            foreach (GameObject root in EngineLoop.RootObjects)
                if (!root.m_DontDestroy)
                    EngineLoop.DestroyNow(root);
            s_Active = sceneName;
            EngineLoop.BeginDefer();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            finally
            {
                EngineLoop.EndDefer();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    // Only imported by src (PopupAchivementManager.cs); a type makes the namespace exist for other assemblies.
    internal static class NamespaceMarker
    {
    }
}
