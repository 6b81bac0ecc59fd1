// Stand-in for the engine's static services: Time, Screen, Input, Application, Resources, Debug and
// PlayerPrefs (kept in one JSON file whose path the PLAYERPREFS_FILE environment variable can change).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Time.time, deltaTime, timeSinceLevelLoad and frameCount are read-only; here they are
    /// writable fields that keep their values until something sets them.
    /// </summary>
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1;
        public static float timeSinceLevelLoad;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;

        internal static void Reset()
        {
            time = deltaTime = timeSinceLevelLoad = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 unless set internally, unlike Unity, which reports the real display
        /// size.
        /// </summary>
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
    }

    public static class Input
    {
        public static int touchCount { get; internal set; }
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static string identifier { get; internal set; } = "";
    }

    public static class Resources
    {
        /// <summary>Every component of that type, active or not; the array's element type is that type.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // Only components on objects in Engine.objects are searched, so GameObject or asset
            // types give an empty array, unlike Unity, which also returns assets.
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.objects)
            {
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store prefs;

        private static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "threelane-racer", "playerprefs.json")
                    : path;
            }
        }

        private static Store Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return prefs;
            }
        }

        internal static void Clear()
        {
            prefs = new Store();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Prefs.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            float value;
            return Prefs.floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Prefs.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Prefs.ints[key] = value; }
        public static void SetFloat(string key, float value) { Prefs.floats[key] = value; }
        public static void SetString(string key, string value) { Prefs.strings[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }
}
