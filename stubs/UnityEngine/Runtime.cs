// Stand-in for Unity's runtime services: Application, Time, Input, Screen, Debug, PlayerPrefs, Resources, Random, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { Android }

    public enum KeyCode { Escape }

    public static class Application
    {
        public static string loadedLevelName;
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool runInBackground;

        public static bool isLoadingLevel { get { return Engine.pendingLevel != null; } }

        // Takes effect at the end of the frame.
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
        public static float time;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, while Unity reports the actual screen or window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        // The host's key press shows as down in the one frame after it.
        public static void Press(KeyCode key) { lock (pressed) pressed.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        internal static void NextFrame()
        {
            down.Clear();
            lock (pressed)
            {
                down.UnionWith(pressed);
                pressed.Clear();
            }
        }
    }

    public static class Debug
    {
        static readonly object fileLock = new object();

        // Appends to the log file that GAME_LOG_FILE names (game.log by default), not to the screen.
        public static void Log(object message)
        {
            string path = Environment.GetEnvironmentVariable("GAME_LOG_FILE") ?? "game.log";
            lock (fileLock) File.AppendAllText(path, message + Environment.NewLine);
        }

        public static void LogException(Exception e) { Log("Exception: " + e); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;

        // Kept in the file that GAME_PREFS_FILE names (playerprefs.json by default), so each player keeps its own.
        static string Path { get { return Environment.GetEnvironmentVariable("GAME_PREFS_FILE") ?? "playerprefs.json"; } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(Path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        /// <summary>
        /// Each Set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting writes them.
        /// </summary>
        static void Set(string key, object value)
        {
            lock (typeof(PlayerPrefs))
            {
                Values[key] = JsonSerializer.SerializeToElement(value);
                File.WriteAllText(Path, JsonSerializer.Serialize(values));
            }
        }

        public static bool HasKey(string key) { lock (typeof(PlayerPrefs)) return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key)
        {
            lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
        }

        public static string GetString(string key)
        {
            lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty;
        }

        // Forgets the values in memory, so the file is read again (a new run of the player).
        public static void Reload() { lock (typeof(PlayerPrefs)) values = null; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> content = new Dictionary<string, Object>();

        // The host registers the Resources folder's prefabs; they stay out of the scene.
        public static void Register(string path, GameObject prefab)
        {
            Engine.MakeAsset(prefab);
            content[path] = prefab;
        }

        public static Object Load(string path) { return content.TryGetValue(path, out Object o) ? o : null; }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    }

    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // There is no internet here: every request ends at once with an error.
    public class WWW : IDisposable
    {
        public readonly string url;
        public WWW(string url) { this.url = url; }
        public bool isDone { get { return true; } }
        public string error { get { return "No internet connection: " + url; } }
        public Texture2D texture { get { return null; } }
        public void Dispose() { }
    }

    public class WWWForm
    {
        public readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public string binaryFieldName, fileName;
        public byte[] binaryData;

        public void AddField(string fieldName, string value) { fields[fieldName] = value; }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            binaryFieldName = fieldName;
            binaryData = contents;
            this.fileName = fileName;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    // The legacy networking types the scripts still name.
    public class HostData { }

    public static class Network
    {
        public static bool isServer;
    }

    public enum NetworkDisconnection { LostConnection, Disconnected }

    public enum NetworkConnectionError { NoError, InvalidPassword }
}
