// Stand-in for the Unity engine's Application, PlayerPrefs, Debug and Random (UnityEngine): data folders from GAME_DATA, language from GAME_LANGUAGE, plain logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown,
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        private static string _dataFolder;
        private static SystemLanguage? _language;

        // Set by Quit (or EngineLoop.SendApplicationQuit); the host ends when it sees it.
        public static bool quitRequested { get; private set; }

        // The address last given to OpenURL.
        public static string lastOpenedURL { get; private set; }

        // The folder the game keeps its data in: GAME_DATA, else ~/.quizdungeon; the host may set it.
        public static string DataFolder
        {
            get
            {
                string folder = _dataFolder ?? Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".quizdungeon");
                }
                return Folder(folder);
            }
            set { _dataFolder = value; }
        }

        public static string persistentDataPath
        {
            get { return Folder(Path.Combine(DataFolder, "persistent")); }
        }

        public static string temporaryCachePath
        {
            get { return Folder(Path.Combine(DataFolder, "cache")); }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        // GAME_LANGUAGE names one (e.g. "German"), else English; the host may set it.
        public static SystemLanguage systemLanguage
        {
            get
            {
                if (_language.HasValue)
                {
                    return _language.Value;
                }
                string name = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
                return Enum.TryParse(name, true, out SystemLanguage lang) ? lang : SystemLanguage.English;
            }
            set { _language = value; }
        }

        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void Quit()
        {
            if (quitRequested)
            {
                return;
            }
            quitRequested = true;
            EngineLoop.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.Out.WriteLine("OpenURL " + url);
        }

        private static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        internal static void Reset()
        {
            quitRequested = false;
            lastOpenedURL = null;
            _dataFolder = null;
            _language = null;
        }
    }

    // Kept in playerprefs.json in the data folder; written on Save and on quit.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.DataFolder, "playerprefs.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static void Save()
        {
            if (_values != null)
            {
                File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
            }
        }

        // Forgets what is in memory; the next use reads the file of the (possibly new) data folder.
        internal static void Reset()
        {
            _values = null;
        }
    }

    // Messages go to standard error, so that standard output stays the host's.
    public static class Debug
    {
        public static bool logEnabled = true;

        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void Log(object message, Object context)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write("Exception: ", exception);
        }

        private static void Write(string kind, object message)
        {
            if (logEnabled)
            {
                Console.Error.WriteLine(kind + (message ?? "Null"));
            }
        }
    }

    // One System.Random; the same seed gives the same numbers.
    public static class Random
    {
        // GAME_SEED, where set, fixes the numbers from the start, so a scripted run repeats itself.
        private static int _seed = int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed) ? seed : Environment.TickCount;
        private static System.Random _random = new System.Random(_seed);

        public static int seed
        {
            get { return _seed; }
            set
            {
                _seed = value;
                _random = new System.Random(value);
            }
        }

        // Between min (inclusive) and max (exclusive); min when max <= min.
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }

        // Between min and max, both inclusive.
        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }

        public static float value
        {
            get { return (float)_random.NextDouble(); }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _random.NextDouble() * 2 * Math.PI;
                double r = Math.Sqrt(_random.NextDouble());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }
}
