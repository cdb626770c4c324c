// Stand-in for the Unity engine's Animator, AnimatorStateInfo and Animation (UnityEngine): they remember the triggers, integers and clips last set and animate nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What an Animator reports about the state it is in.</summary>
    public struct AnimatorStateInfo
    {
        public int shortNameHash;
        public float length;
        public float normalizedTime;

        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    /// <summary>
    /// A trigger is taken to lead to the state of the same name, entered at once; a state lasts
    /// the seconds given in stateLengths for its name, otherwise 1.
    /// </summary>
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private readonly Dictionary<int, int> _integers = new Dictionary<int, int>();
        private int _stateHash;
        private float _stateStart;

        public float speed = 1f;
        public Dictionary<string, float> stateLengths = new Dictionary<string, float>();

        /// <summary>The trigger last set, by name and by hash; null and 0 before any.</summary>
        public string lastTrigger { get; private set; }
        public int lastTriggerHash { get; private set; }

        /// <summary>A hash of the name (FNV-1a over its characters); the same name gives the same hash.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "")
                h = (h ^ c) * 16777619;
            int hash = (int)h;
            lock (Names)
                Names[hash] = name;
            return hash;
        }

        private static string NameOf(int hash)
        {
            lock (Names)
                return Names.TryGetValue(hash, out string name) ? name : null;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            lastTriggerHash = id;
            lastTrigger = NameOf(id);
            _stateHash = id;
            _stateStart = Time.time;
        }

        public void SetInteger(string name, int value) => _integers[StringToHash(name)] = value;

        public int GetInteger(string name) => _integers.TryGetValue(StringToHash(name), out int v) ? v : 0;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string name = NameOf(_stateHash);
            float length = name != null && stateLengths.TryGetValue(name, out float l) ? l : 1f;
            return new AnimatorStateInfo
            {
                shortNameHash = _stateHash,
                length = length,
                normalizedTime = length > 0f ? (Time.time - _stateStart) * speed / length : 0f,
            };
        }
    }

    public class Animation : Behaviour
    {
        /// <summary>The clip last started by Play; null before any.</summary>
        public string lastPlayed { get; private set; }
        public bool isPlaying { get; private set; }

        public bool Play(string animation)
        {
            lastPlayed = animation;
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
