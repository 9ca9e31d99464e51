// Stand-in for Unity's runtime services: Debug (prints, and tells Application.logMessageReceived),
// Application, SystemInfo, Profiler (heap figures from the .NET GC), and PlayerPrefs kept in a JSON
// file whose path is the setting UNITY_PLAYERPREFS (default: playerprefs.json in the user's
// profile folder), so player data outlives a launch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception)
        {
            string at = (exception.StackTrace ?? "").Split('\n')[0].Trim();
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + " " + at);
        }
        /// <summary>Pauses the editor; the player has none, so nothing happens.</summary>
        public static void Break() { }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Tell(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static int targetFrameRate = -1;

        /// <summary>
        /// Listeners always get an empty stack trace here, where Unity passes the call stack of the
        /// message.
        /// </summary>
        internal static void Tell(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        /// <summary>The machine's language, from its current UI culture.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string english = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "iv"
                    ? "English" : CultureInfo.CurrentUICulture.Parent.EnglishName;
                // Only the first word of the parent culture's English name is matched: en-US gives
                // English, but a neutral culture such as en has the invariant culture as its
                // parent and gives Unknown, where Unity reports English.
                return Enum.TryParse(english.Split(' ')[0], out SystemLanguage lang) ? lang : SystemLanguage.Unknown;
            }
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    /// <summary>The managed heap stands for Mono's; the process's working set for the memory reserved.</summary>
    public static class Profiler
    {
        public static long GetMonoHeapSize() { return Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GetMonoUsedSize()); }
        public static long GetMonoUsedSize() { return GC.GetTotalMemory(false); }
        public static long GetTotalReservedMemory() { return Environment.WorkingSet; }
        public static long GetTotalAllocatedMemory() { return Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GetMonoUsedSize()); }
        public static long GetTotalUnusedReservedMemory() { return Math.Max(0, GetTotalReservedMemory() - GetTotalAllocatedMemory()); }
    }

    public static class PlayerPrefs
    {
        static string loadedPath;
        static Dictionary<string, JsonElement> values;

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rolling-cubes", "playerprefs.json")
                    : path;
            }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                // If the UNITY_PLAYERPREFS path changes, Values reloads from the new file and
                // drops any sets not yet saved; Unity's PlayerPrefs has no such path switch.
                if (values == null || loadedPath != FilePath)
                {
                    loadedPath = FilePath;
                    values = File.Exists(loadedPath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedPath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetFloat(string key, float value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game has one scene, loaded by the host; no script loads another.</summary>
    public static class SceneManager { }
}
