// Stand-in for NGUI's UILabel: a widget holding its text and text settings.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] FontStyle mFontStyle;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Vector2 mEffectDistance = new Vector2(1f, 1f);

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public FontStyle fontStyle
    {
        get { return mFontStyle; }
        set { mFontStyle = value; }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; }
    }

    public Vector2 effectDistance
    {
        get { return mEffectDistance; }
        set { mEffectDistance = value; }
    }
}
