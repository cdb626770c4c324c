// Stand-in for NGUI's UITexture: a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;

    /// <summary>Keep the texture's width to height ratio.</summary>
    public bool fixedAspect;
}
