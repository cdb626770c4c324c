// Stand-in for NGUI's UISprite: a widget showing one named sprite of an atlas, possibly partly filled.
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    [SerializeField] float _fillAmount = 1f;

    public float fillAmount
    {
        get { return _fillAmount; }
        set { _fillAmount = Mathf.Clamp01(value); }
    }
}
