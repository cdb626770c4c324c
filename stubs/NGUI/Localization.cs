// Stand-in for NGUI's Localization: texts by key for the current language, from the "Localization"
// resource (CSV: header "KEY,English,German,...", then one line a key with one column per language)
// and from dictionaries given with Set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static bool _loaded;
    static string[] _languages = new string[0];
    static Dictionary<string, string[]> _table = new Dictionary<string, string[]>();
    static Dictionary<string, Dictionary<string, string>> _sets = new Dictionary<string, Dictionary<string, string>>();
    static string _language;

    /// <summary>Raised when the language or its dictionary changes (UILocalize listens).</summary>
    public static Action onLocalize;

    /// <summary>The languages of the resource's header, in column order.</summary>
    public static string[] knownLanguages
    {
        get { Load(); return _languages; }
    }

    /// <summary>The current language (at first the resource's first language); setting it raises onLocalize.</summary>
    public static string language
    {
        get
        {
            Load();
            if (!string.IsNullOrEmpty(_language)) return _language;
            return _languages.Length > 0 ? _languages[0] : "English";
        }
        set
        {
            Load();
            _language = value;
            Raise();
        }
    }

    /// <summary>Gives language its own dictionary, which comes before the resource's column.</summary>
    public static void Set(string language, Dictionary<string, string> dictionary)
    {
        if (string.IsNullOrEmpty(language)) return;
        _sets[language] = dictionary ?? new Dictionary<string, string>();
        if (language == _language) Raise();
    }

    /// <summary>The text of key in the current language, else in the first language, else key itself.</summary>
    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key)) return key;
        string lang = language;
        Dictionary<string, string> set;
        string value;
        if (_sets.TryGetValue(lang, out set) && set.TryGetValue(key, out value)) return value;
        string[] row;
        if (!_table.TryGetValue(key, out row)) return key;
        int column = Array.IndexOf(_languages, lang);
        if (column >= 0 && !string.IsNullOrEmpty(row[column])) return row[column];
        if (row.Length > 0 && !string.IsNullOrEmpty(row[0])) return row[0];
        return key;
    }

    static void Raise()
    {
        if (onLocalize != null) onLocalize();
    }

    static void Load()
    {
        if (_loaded) return;
        _loaded = true;
        TextAsset asset = Resources.Load("Localization") as TextAsset;
        if (asset == null) return;
        ByteReader reader = new ByteReader(asset);
        List<string> header = reader.ReadCSV();
        if (header == null || header.Count < 2) return;
        _languages = new string[header.Count - 1];
        for (int i = 1; i < header.Count; i++)
        {
            _languages[i - 1] = header[i].Trim();
        }
        List<string> fields;
        while ((fields = reader.ReadCSV()) != null)
        {
            string key = fields[0].Trim();
            if (key.Length == 0) continue;
            string[] row = new string[_languages.Length];
            for (int i = 0; i < row.Length && i + 1 < fields.Count; i++)
            {
                row[i] = fields[i + 1].Replace("\\n", "\n");
            }
            _table[key] = row;
        }
    }
}
