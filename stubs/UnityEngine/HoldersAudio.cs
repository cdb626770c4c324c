// Stand-in for the Unity engine's AudioSource, AudioClip and AudioType (UnityEngine): they hold the sound settings; no sound is made, a clip played is named in the engine log (standard error).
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

        public void PlayOneShot(AudioClip oneShot)
        {
            Debug.Log("audio " + oneShot.name);
        }
    }
}
