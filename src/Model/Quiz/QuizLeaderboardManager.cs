/*
 * Loads a per-platform leaderboard table from a local encoded JSON file and looks entries up by
 * name. On first use InitLeaderboards works out the file path, downloads the file from the package
 * server if it is missing, decodes it and fills two dictionaries keyed by leaderboard name: one
 * for platform IDs and one for the version number (vid). IsUpdateNeeded compares a remote JSON
 * text against those loaded versions, and Update writes new bytes to the file and reloads. The
 * path fields are set by CreatePathDownloadsIfNonExists, which the load paths call before touching
 * the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Common.QRDebug;

namespace Model.Quiz
{
    public class QuizLeaderboardManager
    {
        /// <summary>
        /// Platform IDs for one named leaderboard, filled from one JSON entry of the "leaderboard"
        /// array.
        /// </summary>
        public class LeaderboardPlatformCodes
        {
            public string android;
            public string iOS;
            public string winPhone;

            public LeaderboardPlatformCodes()
            {
            }

            public void ReadFromJsonDictionary(Dictionary<string, object> set)
            {
                // A missing key throws KeyNotFoundException, which reaches the catch in
                // InitLeaderboards; a null value becomes an empty string through Convert.ToString.
                android = Convert.ToString(set["android"]);
                iOS = Convert.ToString(set["iOS"]);
                winPhone = Convert.ToString(set["wp8"]);
            }
        }

        /// <summary>
        /// Key handed to the decoder on read and to the encoder in DownloadAndSaveRemoteLeaderboard
        /// and Update, so the file is always written and read with the same value.
        /// </summary>
        const int RuneStone = -375738263;
        string _downloadLeaderFile;
        string _downloadPath;

        /// <summary>
        /// Both dictionaries are keyed by leaderboard name and filled together in ParseJsonText, so
        /// a name in one is always in the other.
        /// </summary>
        Dictionary<string, LeaderboardPlatformCodes> _leaderboards =
            new Dictionary<string, LeaderboardPlatformCodes>();

        Dictionary<string, int> _leaderboardsVID = new Dictionary<string, int>();

        public QuizLeaderboardManager()
        {

        }

        public Dictionary<string, LeaderboardPlatformCodes> Leaderboards
        {
            get
            {
                // Lazy load: while nothing is loaded, every access retries InitLeaderboards,
                // including a new download attempt when no local file exists.
                if (_leaderboards.Count == 0)
                {
                    InitLeaderboards();
                }

                return _leaderboards;
            }
        }

        private void InitLeaderboards()
        {
            // Cleared first so that names gone from the file disappear; if parsing then fails, the
            // dictionaries stay empty or partly filled.
            _leaderboards.Clear();
            _leaderboardsVID.Clear();
            CreatePathDownloadsIfNonExists();

            // time to download the most recent native leaderboards
            if (File.Exists(_downloadLeaderFile) == false)
            {
                // Download happens only when no local file exists; an existing file is never
                // refreshed here, only through Update.
                DownloadAndSaveRemoteLeaderboard();
            }

            // load local leaderboard
            if (File.Exists(_downloadLeaderFile))
            {
                try
                {
                    string text;
                    // Any decode or parse error is caught below and logged, leaving whatever
                    // entries were added before the failure.
                    Tools.IO.DecoderEncoder.DecodeText(	_downloadLeaderFile, out text, null, RuneStone	);
                    ParseJsonText(text);
                }
                catch (Exception e)
                {
                    ScreenMessageQueue.LogMessage("Babel file exception:\n" + e.Message + "\n" + e.StackTrace);
                }
            }
        }

        public bool LocalLeaderboardExists()
        {
            CreatePathDownloadsIfNonExists();
            return File.Exists(_downloadLeaderFile);
        }

        public bool CheckLeaderboardAvailability()
        {
            // Unlike LocalLeaderboardExists, this forces a full reload and may download the file
            // when it is missing.
            InitLeaderboards();
            return File.Exists(_downloadLeaderFile);
        }

        public UM_Leaderboard GetLeaderboard(string packageLeaderboard)
        {
            UM_Leaderboard leaderboard = null;

            // Returns null for an unknown name; the ID and platform IDs are copied from the loaded
            // entry.
            if (HasLeaderboard(packageLeaderboard))
            {
                LeaderboardPlatformCodes platformCode = _leaderboards[packageLeaderboard];

                leaderboard = new UM_Leaderboard();
                leaderboard.AndroidId = platformCode.android;
                leaderboard.IOSId = platformCode.iOS;
                leaderboard.id = packageLeaderboard;

            }

            return leaderboard;
        }

        public bool HasLeaderboard(string packageLeaderboard)
        {
            if (_leaderboards.Count == 0) InitLeaderboards();
            return	_leaderboards.ContainsKey(packageLeaderboard);
        }

        private void DownloadAndSaveRemoteLeaderboard()
        {
            try
            {
                string url = Adapter.MasterAdapter.PackageServer.GetDownloadLeaderboardsAddress();
                // Errors are logged and swallowed, so InitLeaderboards goes on to its own file
                // check and simply loads nothing when the download failed.
                Adapter.MasterAdapter.PackageServer.DownloadAndSaveServerContent(_downloadLeaderFile, url, RuneStone);
            }
            catch (Exception e)
            {
                ScreenMessageQueue.LogMessage(e.Message + "\n" + e.StackTrace);
            }
        }

        private void CreatePathDownloadsIfNonExists()
        {
            // Recomputed on every call; this is what sets _downloadLeaderFile before any file
            // access.
            _downloadPath = Path.Combine(Application.persistentDataPath, "ContentData/DGSP");
            _downloadLeaderFile = Path.Combine(_downloadPath, "leaderboard.dgp");

            // check if folder exists
            if (Directory.Exists(_downloadPath) == false)
            {
                Directory.CreateDirectory(_downloadPath);
            }
        }

        private bool IsJsonHeaderOK(Dictionary<string, object> dict)
        {
            try
            {
                // A null dict or a missing "header" key throws inside the try and ends as a logged
                // false.
                string headerText = Convert.ToString(dict["header"]);

                if (headerText != null &&
                        headerText == "Dungenious leaderboard version 1.0")
                {
                    return true;
                }

            }
            catch(Exception e)
            {
                ScreenMessageQueue.LogException(e);
            }

            return false;
        }

        private void ParseJsonText(string text)
        {
            // deserialize the dictionary
            var dict = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;

            if (IsJsonHeaderOK(dict))
            {
                var leaderSet = (List<object>)dict["leaderboard"];

                // When a name repeats, the first entry wins and later ones are skipped, including
                // their vid.
                foreach (Dictionary<string, object> set in leaderSet)
                {
                    int vid = Convert.ToInt32(set["vid"]);

                    string name = Convert.ToString(set["name"]);

                    if (!_leaderboards.ContainsKey(name))
                    {
                        LeaderboardPlatformCodes item = new LeaderboardPlatformCodes();
                        item.ReadFromJsonDictionary(set);

                        _leaderboards.Add(name, item);
                        _leaderboardsVID.Add(name, vid);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the local leaderboards with the remote and find out if there is an update available
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool IsUpdateNeeded(string text)
        {
            // deserialize the dictionary
            var dict = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;

            if (IsJsonHeaderOK(dict))
            {
                var leaderSet = (List<object>)dict["leaderboard"];

                foreach (Dictionary<string, object> set in leaderSet)
                {
                    int vid = Convert.ToInt32(set["vid"]);

                    string name = Convert.ToString(set["name"]);

                    // A remote name not loaded counts as an update; when nothing is loaded yet,
                    // any remote entry returns true.
                    if (!_leaderboards.ContainsKey(name))
                    {
                        return true;
                    }

                    // Only a strictly higher remote vid counts, e.g. local 3 and remote 4 returns
                    // true, while remote 3 does not.
                    if (_leaderboardsVID[name] < vid)
                    {
                        // myVID < remoteVID -> externVID more fresh
                        return true;
                    }
                }
            }

            return false;
        }

        public void Update(byte[] bytes)
        {
            // The bytes are written with the same key used for reading, then the file is parsed
            // again from scratch.
            Tools.IO.DecoderEncoder.Encode(_downloadLeaderFile, bytes, RuneStone);
            InitLeaderboards();
        }

    }


}
