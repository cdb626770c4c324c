// Stand-in for NGUI's UIButton: a clickable object whose click runs onClick and sends "OnClick" to its object.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    /// <summary>The button being clicked, while its handlers run.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = Color.white;
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    [SerializeField] bool _isEnabled = true;

    /// <summary>Whether the button takes clicks (the component must be enabled too).</summary>
    public bool isEnabled
    {
        get { return enabled && _isEnabled; }
        set { _isEnabled = value; }
    }

    /// <summary>The sprite shown when idle; setting it sets the UISprite on the object.</summary>
    public string normalSprite
    {
        set
        {
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null && isEnabled)
            {
                sprite.spriteName = value;
            }
        }
    }

    /// <summary>A click: sends "OnClick" to the object's components, this button's among them. Does
    /// nothing while the button is disabled or its object inactive.</summary>
    public void Click()
    {
        if (!isEnabled || !gameObject.activeInHierarchy) return;
        // Clicks come in a frame's Update, after the Start of the scripts switched on in the frame before.
        EngineLoop.RunStarts();
        gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    // The "OnClick" message, from a click or sent by others: with current set to this button, runs onClick.
    void OnClick()
    {
        if (!isEnabled) return;
        UIButton previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = previous;
        }
    }
}
