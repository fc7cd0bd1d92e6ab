// Stand-in for the Unity engine: scenes. A scene's content is not written: loading scene "scX" makes its root
// object, named after the scene, carrying the scene's script "scrX" (the scene-name rule); the rest is laid out on demand.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene only queues the request; ApplyPending then makes one root object for each queued
    /// scene and adds the script found by the scene-name rule across the loaded assemblies, and it
    /// throws when no such script exists.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }

        public bool isLoaded { get { return name != null && SceneManager.loaded.Contains(name); } }
    }

    public static class SceneManager
    {
        internal static readonly List<string> loaded = new List<string>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();

        internal static string activeSceneName { get { return active ?? string.Empty; } }

        static string active;

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
            active = null;
        }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        public static Scene GetSceneByName(string name) { return new Scene { name = name }; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        /// <summary>
        /// This stub removes the scene at once, while Unity's UnloadSceneAsync finishes the unload
        /// over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            PlayerLoop.UnloadScene(sceneName);
            loaded.Remove(sceneName);
            if (active == sceneName) active = loaded.LastOrDefault();
            return new AsyncOperation();
        }

        internal static void ApplyPending()
        {
            while (pending.Count > 0)
            {
                KeyValuePair<string, LoadSceneMode> load = pending[0];
                pending.RemoveAt(0);
                if (load.Value == LoadSceneMode.Single)
                {
                    foreach (string scene in loaded.ToList()) PlayerLoop.UnloadScene(scene);
                    loaded.Clear();
                    active = load.Key;
                }
                loaded.Add(load.Key);
                if (active == null) active = load.Key;
                Type script = ScriptOf(load.Key);
                if (script == null) throw new ArgumentException("Scene '" + load.Key + "' couldn't be loaded: no script " + ScriptName(load.Key));
                string previous = active;
                active = load.Key;
                GameObject root = new GameObject(load.Key);
                active = previous;
                root.AddComponent(script);
            }
        }

        static string ScriptName(string sceneName) { return "scr" + (sceneName.StartsWith("sc") ? sceneName.Substring(2) : sceneName); }

        static Type ScriptOf(string sceneName)
        {
            string wanted = ScriptName(sceneName);
            try { System.Reflection.Assembly.Load("Assembly-CSharp"); }
            catch (System.IO.IOException) { }
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(wanted, false))
                .FirstOrDefault(t => t != null && typeof(MonoBehaviour).IsAssignableFrom(t));
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }
}
