using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The game's preferences (language, player type, tutorial and leaderboard flags, the monsters
/// already met). It keeps its own key list so keys can be deleted by prefix; the preference file
/// (Model.Game.InitAndPreferenceFile) loads them in Init and writes them in Finish. A key holds
/// either an int or a string; Get of a missing key, or of one of the other kind, gives the default.
/// </summary>
public static class GamePrefs
{
    private static Dictionary<string, int> _ints = new Dictionary<string, int>();
    private static Dictionary<string, string> _strings = new Dictionary<string, string>();

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        return _ints.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string value;
        return _strings.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        _strings.Remove(key);
        _ints[key] = value;
    }

    public static void SetString(string key, string value)
    {
        _ints.Remove(key);
        _strings[key] = value;
    }

    public static void DeleteKeyStartsWith(string prefix)
    {
        foreach (string key in _ints.Keys.Where(k => k.StartsWith(prefix, System.StringComparison.Ordinal)).ToList())
        {
            _ints.Remove(key);
        }
        foreach (string key in _strings.Keys.Where(k => k.StartsWith(prefix, System.StringComparison.Ordinal)).ToList())
        {
            _strings.Remove(key);
        }
    }

    internal static Dictionary<string, int> Ints
    {
        get { return _ints; }
    }

    internal static Dictionary<string, string> Strings
    {
        get { return _strings; }
    }

    /// <summary>Replaces all preferences with the given ones (a loaded file).</summary>
    internal static void Replace(Dictionary<string, int> ints, Dictionary<string, string> strings)
    {
        _ints = ints;
        _strings = strings;
    }
}
