// Stand-in for the audio library's PlaylistController: a music player component that only keeps
// which playlist is current and whether it plays.
using UnityEngine;

public class PlaylistController : MonoBehaviour
{
    public enum PlaylistStates
    {
        Stopped,
        Playing
    }

    /// <summary>The playlist started last, or null if none was.</summary>
    public string PlaylistName { get; private set; }

    public bool HasPlaylist
    {
        get { return PlaylistName != null; }
    }

    public PlaylistStates PlaylistState { get; private set; }

    public void StartPlaylist(string playlistName)
    {
        PlaylistName = playlistName;
        PlaylistState = PlaylistStates.Playing;
    }

    /// <summary>Stops at once; with nothing audible there is nothing to fade.</summary>
    public void StopPlaylist(bool fadeOut)
    {
        PlaylistState = PlaylistStates.Stopped;
    }
}
