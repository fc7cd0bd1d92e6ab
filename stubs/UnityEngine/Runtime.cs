// Stand-in for the Unity engine: time, input, player settings, application, screen and the debug log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The real time since the last frame.</summary>
        public static float deltaTime { get; internal set; }

        /// <summary>Scene time: the sum of the frames' deltaTime.</summary>
        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Escape, Space }

    /// <summary>Keys and mouse buttons that the host sets for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>The key is down and up during the next frame.</summary>
        public static void PressKey(KeyCode key) { keys.Add(key); }

        /// <summary>The mouse button is down during the next frame, at that screen point.</summary>
        public static void PressMouse(int button, Vector3 position)
        {
            buttons.Add(button);
            mousePosition = position;
        }

        internal static void EndFrame()
        {
            keys.Clear();
            buttons.Clear();
        }

        public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return buttons.Contains(button); }

        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
    }

    /// <summary>Kept in a small file in the working folder.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                }
                return values;
            }
        }

        /// <summary>Forgets what was read, so the file is read again (a new start of the player).</summary>
        public static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + Uri.EscapeDataString(p.Value)).ToArray());
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static bool isQuitting { get; private set; }

        public static event Action quitting;

        public static void OpenURL(string url) { PlayerLoop.Log("[OpenURL] " + url); }

        public static void Quit()
        {
            isQuitting = true;
            if (quitting != null) quitting();
        }

        public static void ResetQuit() { isQuitting = false; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static bool fullScreen { get; set; }

        public static int sleepTimeout { get; set; }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) { PlayerLoop.Log(Convert.ToString(message)); }

        public static void LogException(Exception exception) { PlayerLoop.Log("Exception: " + exception.Message); }
    }
}
