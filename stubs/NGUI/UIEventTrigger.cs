// Stand-in for NGUI's UIEventTrigger: only the trigger whose delegates are running, which the game
// reads; no object here has a trigger, so it stays null.
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;
}
