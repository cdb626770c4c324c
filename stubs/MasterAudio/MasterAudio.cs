// Stand-in for the audio library's static MasterAudio: plays nothing (there is no sound device)
// and holds the two volume levels the settings menu reads and writes.
public static class MasterAudio
{
    /// <summary>Sound effect volume, 0..1.</summary>
    public static float MasterVolumeLevel { get; set; } = 1f;

    /// <summary>Music volume, 0..1.</summary>
    public static float PlaylistMasterVolume { get; set; } = 1f;

    public static void PlaySound(string soundName)
    {
    }
}
