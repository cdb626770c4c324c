// Stand-in for NGUI's UIEventTrigger: runs its delegate lists on the press, release and click messages.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    /// <summary>The trigger whose delegates are running.</summary>
    public static UIEventTrigger current;

    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        Fire(pressed ? onPress : onRelease);
    }

    void OnClick()
    {
        Fire(onClick);
    }

    void Fire(List<EventDelegate> list)
    {
        UIEventTrigger previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = previous;
        }
    }
}
