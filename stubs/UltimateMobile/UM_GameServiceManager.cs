// Stand-in for the mobile services plug-in's UM_GameServiceManager: a local sign-in and
// leaderboard service. Connect signs the local player in at once; submitted scores are kept in
// memory per leaderboard id; "showing" a board prints its entries to stdout.
using System;
using System.Collections.Generic;
using System.Linq;
using SA.GameServices;

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    private readonly SortedDictionary<string, List<KeyValuePair<string, long>>> _scores =
        new SortedDictionary<string, List<KeyValuePair<string, long>>>(StringComparer.Ordinal);

    public UM_ConnectionState ConnectionSate { get; private set; } = UM_ConnectionState.DISCONNECTED;

    /// <summary>The signed-in player; null until Connect.</summary>
    public GameServicePlayer player { get; private set; }

    public void Connect()
    {
        if (player == null)
        {
            player = new GameServicePlayer("local", "Player");
        }
        ConnectionSate = UM_ConnectionState.CONNECTED;
    }

    /// <summary>Adds the signed-in player's score to the board; ignored while not connected.</summary>
    public void SubmitScore(UM_Leaderboard leaderboard, long score)
    {
        if (ConnectionSate != UM_ConnectionState.CONNECTED || leaderboard == null)
        {
            return;
        }
        List<KeyValuePair<string, long>> entries;
        if (!_scores.TryGetValue(leaderboard.id, out entries))
        {
            entries = new List<KeyValuePair<string, long>>();
            _scores[leaderboard.id] = entries;
        }
        entries.Add(new KeyValuePair<string, long>(player.Name, score));
    }

    public void ShowLeaderBoardUI(UM_Leaderboard leaderboard)
    {
        Show(new[] { leaderboard.id });
    }

    public void ShowLeaderBoardsUI()
    {
        Show(_scores.Keys.ToArray());
    }

    /// <summary>One line per entry, highest score first; an empty board gets one "(no scores)" line.</summary>
    private void Show(string[] ids)
    {
        List<string> lines = new List<string>();
        foreach (string id in ids)
        {
            List<KeyValuePair<string, long>> entries;
            if (!_scores.TryGetValue(id, out entries))
            {
                lines.Add("Leaderboard " + id + ": (no scores)");
                continue;
            }
            foreach (KeyValuePair<string, long> entry in entries.OrderByDescending(e => e.Value))
            {
                lines.Add("Leaderboard " + id + ": " + entry.Key + " " + entry.Value);
            }
        }
        if (lines.Count == 0)
        {
            lines.Add("Leaderboards: (no scores)");
        }
        Console.WriteLine(string.Join(Environment.NewLine, lines));
    }
}
