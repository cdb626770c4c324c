// Stand-in for the audio library's static MasterAudio: plays nothing, records every sound asked for
// and holds the two volume levels the settings menu reads and writes.
using System.Collections.Generic;

public static class MasterAudio
{
    /// <summary>Every sound played, oldest first.</summary>
    public static readonly List<string> PlayedSounds = new List<string>();

    /// <summary>The sound played last, or null before the first.</summary>
    public static string LastSound
    {
        get { return PlayedSounds.Count > 0 ? PlayedSounds[PlayedSounds.Count - 1] : null; }
    }

    /// <summary>Sound effect volume, 0..1.</summary>
    public static float MasterVolumeLevel { get; set; } = 1f;

    /// <summary>Music volume, 0..1.</summary>
    public static float PlaylistMasterVolume { get; set; } = 1f;

    public static void PlaySound(string soundName)
    {
        PlayedSounds.Add(soundName);
    }
}
