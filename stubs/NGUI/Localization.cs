// Stand-in for NGUI's Localization: texts by key for the current language, from the "Localization"
// resource (CSV: header "KEY,English,German,...", then one line a key with one column per language)
// and from dictionaries given with Set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static bool mLoaded;
    static string[] mLanguages = new string[0];
    static Dictionary<string, string[]> mTable = new Dictionary<string, string[]>();
    static Dictionary<string, Dictionary<string, string>> mSets = new Dictionary<string, Dictionary<string, string>>();
    static string mLanguage;

    /// <summary>Raised when the language or its dictionary changes (UILocalize listens).</summary>
    public static Action onLocalize;

    /// <summary>The languages of the resource's header, in column order.</summary>
    public static string[] knownLanguages
    {
        get { Load(); return mLanguages; }
    }

    /// <summary>The current language (at first the resource's first language); setting it raises onLocalize.</summary>
    public static string language
    {
        get
        {
            Load();
            if (!string.IsNullOrEmpty(mLanguage)) return mLanguage;
            return mLanguages.Length > 0 ? mLanguages[0] : "English";
        }
        set
        {
            Load();
            mLanguage = value;
            Raise();
        }
    }

    /// <summary>Gives language its own dictionary, which comes before the resource's column.</summary>
    public static void Set(string language, Dictionary<string, string> dictionary)
    {
        if (string.IsNullOrEmpty(language)) return;
        mSets[language] = dictionary ?? new Dictionary<string, string>();
        if (language == mLanguage) Raise();
    }

    /// <summary>The text of key in the current language, else in the first language, else key itself.</summary>
    public static string Get(string key)
    {
        string value;
        return TryGet(key, out value) ? value : key;
    }

    public static bool Exists(string key)
    {
        string value;
        return TryGet(key, out value);
    }

    static bool TryGet(string key, out string value)
    {
        value = null;
        if (string.IsNullOrEmpty(key)) return false;
        string lang = language;
        Dictionary<string, string> set;
        if (mSets.TryGetValue(lang, out set) && set.TryGetValue(key, out value)) return true;
        string[] row;
        if (!mTable.TryGetValue(key, out row)) return false;
        int column = Array.IndexOf(mLanguages, lang);
        if (column >= 0 && !string.IsNullOrEmpty(row[column])) value = row[column];
        else if (row.Length > 0 && !string.IsNullOrEmpty(row[0])) value = row[0];
        return value != null;
    }

    static void Raise()
    {
        if (onLocalize != null) onLocalize();
    }

    static void Load()
    {
        if (mLoaded) return;
        mLoaded = true;
        TextAsset asset = Resources.Load("Localization") as TextAsset;
        if (asset == null) return;
        ByteReader reader = new ByteReader(asset);
        List<string> header = reader.ReadCSV();
        if (header == null || header.Count < 2) return;
        mLanguages = new string[header.Count - 1];
        for (int i = 1; i < header.Count; i++)
        {
            mLanguages[i - 1] = header[i].Trim();
        }
        List<string> fields;
        while ((fields = reader.ReadCSV()) != null)
        {
            string key = fields[0].Trim();
            if (key.Length == 0) continue;
            string[] row = new string[mLanguages.Length];
            for (int i = 0; i < row.Length && i + 1 < fields.Count; i++)
            {
                row[i] = fields[i + 1].Replace("\\n", "\n");
            }
            mTable[key] = row;
        }
    }
}
