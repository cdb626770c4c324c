// Stand-in for the Unity engine's AudioSource, AudioClip and AudioType (UnityEngine): they hold the sound settings and remember what was played; no sound is made.
namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        AIFF = 2,
        MPEG = 13,
        OGGVORBIS = 14,
        WAV = 20,
    }

    public class AudioClip : Object
    {
        public AudioClip(string name = "", int samples = 0, int channels = 1, int frequency = 44100)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
        }

        public int samples;
        public int channels;
        public int frequency;

        /// <summary>Length in seconds.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;

        /// <summary>The clip last started by Play or PlayOneShot, and the volume it was given.</summary>
        public AudioClip lastPlayedClip { get; private set; }
        public float lastPlayedVolume { get; private set; }
        public int playCount { get; private set; }

        private bool _playing;
        private float _startTime;

        /// <summary>True from Play until Stop or Pause, or until the clip's length has run out unless it loops.</summary>
        public bool isPlaying =>
            _playing && (loop || clip == null || (Time.time - _startTime) * pitch < clip.length);

        /// <summary>Seconds into the clip.</summary>
        public float time => _playing ? (Time.time - _startTime) * pitch : 0f;

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
            Played(clip, volume);
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Pause()
        {
            _playing = false;
        }

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            Played(oneShot, volume * volumeScale);
        }

        private void Played(AudioClip played, float playedVolume)
        {
            lastPlayedClip = played;
            lastPlayedVolume = playedVolume;
            playCount++;
        }
    }
}
