// Stand-in for the game engine's runtime services (Time, Random, Debug, PlayerPrefs, Input, Screen) and
// for its player loop (EngineLoop, called by the host): only what the game's scripts and example/ call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double clock;

        public static float deltaTime { get; internal set; }
    }

    public static class EngineLoop
    {
        // One frame: Update of each active behaviour, then coroutines, then physics; a scene load
        // asked for during the frame happens at its end.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.clock += deltaTime;
            MonoBehaviour.UpdateAll();
            MonoBehaviour.RunRoutines();
            Physics.Step(deltaTime);
            SceneManager.LoadPending();
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(generator.Next() / (double)(int.MaxValue - 1));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    // Kept in a plain text file of key=value lines, named by the PLAYERPREFS environment variable,
    // read at each Get and written at each Set.
    public static class PlayerPrefs
    {
        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? "PlayerPrefs.txt" : path;
            }
        }

        static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath).Where(l => l.Contains('=')))
                {
                    values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
            }
            return values;
        }

        static void Set(string key, string value)
        {
            Dictionary<string, string> values = Load();
            values[key] = value;
            File.WriteAllLines(FilePath, values.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Load().TryGetValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Load().TryGetValue(key, out string value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        }
    }

    // The pointer, set by the host.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;

        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseHeld;
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }
}
