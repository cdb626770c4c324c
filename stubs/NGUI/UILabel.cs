// Stand-in for NGUI's UILabel: a widget holding its text and text settings.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline8 }

    public int fontSize = 16;
    public FontStyle fontStyle;
    public Effect effectStyle = Effect.None;
    public Vector2 effectDistance = new Vector2(1f, 1f);

    [SerializeField] string _text = "";

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }
}
