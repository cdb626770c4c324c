// Stand-in for the mobile services plug-in's value types: UM_ConnectionState, UM_Leaderboard and
// the signed-in player (in SA.GameServices, the namespace the login view imports).
public enum UM_ConnectionState
{
    DISCONNECTED,
    CONNECTED
}

/// <summary>A leaderboard by the game's own id, with the per-platform ids.</summary>
public class UM_Leaderboard
{
    public string id;
    public string AndroidId;
    public string IOSId;
}

namespace SA.GameServices
{
    public class GameServicePlayer
    {
        public string PlayerId { get; private set; }
        public string Name { get; private set; }

        public GameServicePlayer(string playerId, string name)
        {
            PlayerId = playerId;
            Name = name;
        }
    }
}
