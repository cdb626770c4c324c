// Stand-in for the Unity engine's AudioSource, AudioClip and AudioType (UnityEngine): they hold the sound settings and remember what was played; no sound is made.
namespace UnityEngine
{
    public enum AudioType
    {
        MPEG = 13,
        OGGVORBIS = 14,
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool loop;
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;

        /// <summary>The clip last started by PlayOneShot, and how many were started.</summary>
        public AudioClip lastPlayedClip { get; private set; }
        public int playCount { get; private set; }

        public void PlayOneShot(AudioClip oneShot)
        {
            lastPlayedClip = oneShot;
            playCount++;
        }
    }
}
