// Stand-in for NGUI's UIEventTrigger: when its object is pressed or released (the OnPress message
// NGUI sends), it runs its onPress or onRelease delegates, with current set to it while they run.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();

    void OnPress(bool isPressed)
    {
        UIEventTrigger previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(isPressed ? onPress : onRelease);
        }
        finally
        {
            current = previous;
        }
    }
}
