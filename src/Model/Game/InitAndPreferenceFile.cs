using System.Collections.Generic;
using System.IO;
using System.Text.Json;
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

        private class FileData
        {
            public string Version { get; set; }
            public Dictionary<string, int> Ints { get; set; }
            public Dictionary<string, string> Strings { get; set; }
        }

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
            FileData data = null;
            if (File.Exists(FilePath))
            {
                try
                {
                    data = JsonSerializer.Deserialize<FileData>(File.ReadAllText(FilePath));
                }
                catch (JsonException)
                {
                    data = null;
                }
            }
            if (data == null)
            {
                data = new FileData();
            }
            _version = data.Version;
            _isNotCurrentVersion = _version != CurrentVersion;
            GamePrefs.Replace(data.Ints, data.Strings);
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
            FileData data = new FileData();
            data.Version = CurrentVersion;
            data.Ints = GamePrefs.Ints;
            data.Strings = GamePrefs.Strings;
            Directory.CreateDirectory(GetInitFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
        }
    }
}
