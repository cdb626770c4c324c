using System;
using System.Collections.Generic;
using Common.QRDebug;
using Tools.IO;

namespace Model.Quiz
{
    /// <summary>
    /// A tree of topics holding packages (full id, with the pool's prefix, to name), with each
    /// package's leaderboard name. Filled from the content list of the package server (ReadFile)
    /// or entry by entry (AddTopic).
    /// </summary>
    public class TopicList
    {
        /// <summary>
        /// One topic: its sub-topics by name and its packages (full id to name). Both stay null
        /// until something is added.
        /// </summary>
        public class TopicEntry
        {
            public Dictionary<string, TopicEntry> _topics;
            public Dictionary<string, string> _packages;

            public TopicEntry()
            {
            }

            /// <summary>
            /// Number of entries (sub-topics and packages) the topic shows.
            /// </summary>
            public int GetCount()
            {
                return (_topics == null ? 0 : _topics.Count) + (_packages == null ? 0 : _packages.Count);
            }

            internal void MergeFrom(TopicEntry other)
            {
                if (other._topics != null)
                {
                    foreach (KeyValuePair<string, TopicEntry> kvp in other._topics)
                        GetOrAddTopic(kvp.Key).MergeFrom(kvp.Value);
                }
                if (other._packages != null)
                {
                    foreach (KeyValuePair<string, string> kvp in other._packages)
                        AddPackage(kvp.Key, kvp.Value);
                }
            }

            internal TopicEntry GetOrAddTopic(string name)
            {
                if (_topics == null)
                    _topics = new Dictionary<string, TopicEntry>();

                TopicEntry entry;
                if (!_topics.TryGetValue(name, out entry))
                {
                    entry = new TopicEntry();
                    _topics.Add(name, entry);
                }
                return entry;
            }

            internal void AddPackage(string packageId, string packageName)
            {
                if (_packages == null)
                    _packages = new Dictionary<string, string>();
                if (!_packages.ContainsKey(packageId))
                    _packages.Add(packageId, packageName);
            }
        }

        /// <summary>
        /// Content list: separator of a line's fields and of the levels of a topic path.
        /// </summary>
        public const char FieldSeparator = '|';
        public const char TopicSeparator = '/';

        private TopicEntry _root = new TopicEntry();
        private Dictionary<string, string> _packageNames = new Dictionary<string, string>();
        private Dictionary<string, string> _leaderboards = new Dictionary<string, string>();

        public TopicList()
        {
        }

        /// <summary>
        /// The root topic.
        /// </summary>
        public TopicEntry GetTopicList
        {
            get
            {
                return _root;
            }
        }

        /// <summary>
        /// Every package of the list, full id to name.
        /// </summary>
        public Dictionary<string, string> GetPackages
        {
            get
            {
                return _packageNames;
            }
        }

        public void Clear()
        {
            _root = new TopicEntry();
            _packageNames.Clear();
            _leaderboards.Clear();
        }

        /// <summary>
        /// Puts the package prefix+packageId under the topic path (the names from the root down;
        /// empty puts it at the root).
        /// </summary>
        public void AddTopic(string prefix, string packageId, string packageName, List<string> topicPath)
        {
            string fullId = prefix + packageId;

            TopicEntry entry = _root;
            if (topicPath != null)
            {
                foreach (string topic in topicPath)
                    entry = entry.GetOrAddTopic(topic);
            }
            entry.AddPackage(fullId, packageName);

            if (!_packageNames.ContainsKey(fullId))
                _packageNames.Add(fullId, packageName);
        }

        public bool ContainsPackage(string packageId)
        {
            return _packageNames.ContainsKey(packageId);
        }

        /// <summary>
        /// The leaderboard name of the package; empty when it has none or is not in the list.
        /// </summary>
        public string GetPackageLeaderboard(string packageId)
        {
            string leaderboard;
            if (packageId != null && _leaderboards.TryGetValue(packageId, out leaderboard))
                return leaderboard;
            return string.Empty;
        }

        /// <summary>
        /// A new topic tree holding the topics and packages of both lists; topics of the same name
        /// are joined. The lists themselves are not changed.
        /// </summary>
        public static TopicEntry Merge(TopicList a, TopicList b)
        {
            TopicEntry merged = new TopicEntry();
            if (a != null)
                merged.MergeFrom(a._root);
            if (b != null)
                merged.MergeFrom(b._root);
            return merged;
        }

        /// <summary>
        /// Reads a content list stored with DecoderEncoder (key f) and adds its packages, with the
        /// prefix put before each id. Returns each package's version by full id. The text has one
        /// package a line: "topic/sub-topic|id|name|version|leaderboard" (leaderboard may be left
        /// out; an empty topic path puts the package at the root). Empty lines and lines starting
        /// with '#' are skipped; a malformed line is logged and skipped.
        /// </summary>
        public Dictionary<string, int> ReadFile(string prefix, string path, int f)
        {
            Dictionary<string, int> versions = new Dictionary<string, int>();

            string text;
            try
            {
                DecoderEncoder.DecodeText(path, out text, null, f);
            }
            catch (Exception e)
            {
                ScreenMessageQueue.LogMessage("content list <" + path + "> unreadable: " + e.Message);
                return versions;
            }

            string[] lines = text.TrimStart('\uFEFF').Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;

                string[] fields = line.Split(FieldSeparator);
                int version;
                if (fields.Length < 4 || fields[1].Trim().Length == 0 || !int.TryParse(fields[3].Trim(), out version))
                {
                    ScreenMessageQueue.LogMessage("content list line (" + (i + 1) + ") skipped: " + line);
                    continue;
                }

                List<string> topicPath = new List<string>();
                foreach (string topic in fields[0].Split(TopicSeparator))
                {
                    if (topic.Trim().Length > 0)
                        topicPath.Add(topic.Trim());
                }

                string packageId = fields[1].Trim();
                string fullId = prefix + packageId;
                AddTopic(prefix, packageId, fields[2].Trim(), topicPath);
                versions[fullId] = version;

                string leaderboard = fields.Length > 4 ? fields[4].Trim() : string.Empty;
                if (leaderboard.Length > 0)
                    _leaderboards[fullId] = leaderboard;
            }
            return versions;
        }
    }
}
