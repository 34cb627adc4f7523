/*
 * Stand-in for the Unity engine: the device. Saved preferences go to a plain text file in
 * Application.persistentDataPath (from the PERSISTENT_DATA_PATH environment variable when set),
 * one "type<TAB>key<TAB>value" line each. The screen is a phone's in portrait; a host puts a finger
 * on it through Input.SetTouch. Log lines go to standard output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, LinuxPlayer = 13 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "plane-shooter");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Fixed to LinuxPlayer whatever the host, where Unity reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size, where Unity reports the real screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, (string type, string value)> entries;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

        static Dictionary<string, (string type, string value)> Entries
        {
            get
            {
                string file = FilePath;
                if (entries == null || loadedFrom != file)
                {
                    entries = new Dictionary<string, (string, string)>();
                    loadedFrom = file;
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length == 3)
                                entries[Unescape(parts[1])] = (parts[0], Unescape(parts[2]));
                        }
                    }
                }
                return entries;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

        public static bool HasKey(string key) { return Entries.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Entries.TryGetValue(key, out var e) && e.type == "int" ? int.Parse(e.value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) { Entries[key] = ("int", value.ToString(CultureInfo.InvariantCulture)); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Entries.TryGetValue(key, out var e) && e.type == "string" ? e.value : defaultValue;
        }

        public static void SetString(string key, string value) { Entries[key] = ("string", value); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (var pair in Entries)
                lines.Add(pair.Value.type + "\t" + Escape(pair.Key) + "\t" + Escape(pair.Value.value));
            File.WriteAllLines(FilePath, lines);
        }
    }

    /// <summary>
    /// Only Began and Stationary are ever produced: a touch never reports Moved, and lifting the
    /// finger just drops touchCount to 0 with no Ended phase as Unity gives.
    /// </summary>
    public enum TouchPhase { Began = 0, Stationary = 2 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        static Vector2? finger;
        static int downFrame;

        /// <summary>The host's finger: down at a screen point, or lifted with null.</summary>
        public static void SetTouch(Vector2? position)
        {
            if (position != null && finger == null)
                downFrame = Time.frameCount + 1;
            finger = position;
        }

        public static int touchCount => finger != null ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (finger == null || index != 0)
                throw new ArgumentException("Index out of bounds.");
            return new Touch { position = finger.Value, phase = Time.frameCount <= downFrame ? TouchPhase.Began : TouchPhase.Stationary };
        }

        public static Vector3 mousePosition => finger.HasValue ? (Vector3)finger.Value : Vector3.zero;
        /// <summary>
        /// Always false whatever the button, finger or name, where Unity reports the real input
        /// state.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
