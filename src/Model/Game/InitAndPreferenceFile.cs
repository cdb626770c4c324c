using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

namespace Model.Game
{
    /// <summary>
    /// The file in the init folder that keeps the version the game last ran as and the
    /// preferences (GamePrefs). Init reads both and notes at once a change of version, so
    /// IsNotCurrentVersion is true for the whole first session of a new version; Finish writes
    /// the preferences.
    /// </summary>
    public class InitAndPreferenceFile
    {
        private const string FileName = "init.json";

        private string _version;
        private bool _isNotCurrentVersion = true;

        public static string CurrentVersion
        {
            get { return VersionNumber.BuildVersion(false); }
        }

        /// <summary>The version of the previous run, or null on the first run.</summary>
        public string Version
        {
            get { return _version; }
        }

        public bool IsNotCurrentVersion
        {
            get { return _isNotCurrentVersion; }
        }

        /// <summary>The folder for the game's own files (the quiz progress lies in its "progress").</summary>
        public string GetInitFolder
        {
            get { return Application.persistentDataPath; }
        }

        private string FilePath
        {
            get { return Path.Combine(GetInitFolder, FileName); }
        }

        public void Init()
        {
            Dictionary<string, object> data = null;
            if (File.Exists(FilePath))
            {
                data = Json.Deserialize(File.ReadAllText(FilePath)) as Dictionary<string, object>;
            }
            if (data == null)
            {
                data = new Dictionary<string, object>();
            }
            _version = data.ContainsKey("Version") ? data["Version"] as string : null;
            _isNotCurrentVersion = _version != CurrentVersion;
            GamePrefs.Replace(Entries<int>(data, "Ints"), Entries<string>(data, "Strings"));
            if (_isNotCurrentVersion)
            {
                Write();
            }
        }

        public void Finish()
        {
            Write();
        }

        private void Write()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["Version"] = CurrentVersion;
            data["Ints"] = GamePrefs.Ints;
            data["Strings"] = GamePrefs.Strings;
            Directory.CreateDirectory(GetInitFolder);
            File.WriteAllText(FilePath, Json.Serialize(data));
        }

        /// <summary>The entries of the object under key (none if there is none); Json gives whole numbers as long.</summary>
        private static Dictionary<string, T> Entries<T>(Dictionary<string, object> data, string key)
        {
            Dictionary<string, T> entries = new Dictionary<string, T>();
            Dictionary<string, object> json = data.ContainsKey(key) ? data[key] as Dictionary<string, object> : null;
            if (json != null)
            {
                foreach (KeyValuePair<string, object> pair in json)
                {
                    entries[pair.Key] = (T)System.Convert.ChangeType(pair.Value, typeof(T));
                }
            }
            return entries;
        }
    }
}
