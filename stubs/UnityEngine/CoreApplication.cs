// Stand-in for the Unity engine's Application, Debug and Random (UnityEngine): data folders from GAME_DATA, language from GAME_LANGUAGE, plain logging.
using System;
using System.IO;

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

    public static class Application
    {
        private static string _dataFolder;

        // Set by Quit; the host ends when it sees it.
        public static bool quitRequested { get; private set; }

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

        // GAME_LANGUAGE names one (e.g. "German"), else English.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
                return Enum.TryParse(name, true, out SystemLanguage lang) ? lang : SystemLanguage.English;
            }
        }

        public static void Quit()
        {
            if (quitRequested)
            {
                return;
            }
            quitRequested = true;
            EngineLoop.Broadcast("OnApplicationQuit", null);
        }

        public static void OpenURL(string url)
        {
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
            _dataFolder = null;
        }
    }

    // Messages go to standard error, so that standard output stays the host's.
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        private static void Write(string kind, object message)
        {
            Console.Error.WriteLine(kind + (message ?? "Null"));
        }
    }

    // One System.Random; the same seed gives the same numbers.
    public static class Random
    {
        // GAME_SEED, where set, fixes the numbers from the start, so a scripted run repeats itself.
        private static System.Random _random = new System.Random(int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed) ? seed : Environment.TickCount);

        // Between min (inclusive) and max (exclusive); min when max <= min.
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }

        // Between min (inclusive) and max (exclusive).
        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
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
