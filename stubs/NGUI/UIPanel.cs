// Stand-in for NGUI's UIPanel: a group of widgets with one alpha and an optional clipping region.
using UnityEngine;

public class UIPanel : UIRect
{
    /// <summary>Clipping rectangle: x, y centre; z width; w height (zero size: no clipping).</summary>
    public Vector4 baseClipRegion;

    /// <summary>How far the clipped view has been scrolled.</summary>
    public Vector2 clipOffset;

    [SerializeField] float _alpha = 1f;

    public override float alpha
    {
        get { return _alpha; }
        set { _alpha = Mathf.Clamp01(value); }
    }

    /// <summary>Size of the clipping region, or of the screen when the panel does not clip.</summary>
    public Vector2 GetViewSize()
    {
        if (baseClipRegion.z > 0f && baseClipRegion.w > 0f)
        {
            return new Vector2(baseClipRegion.z, baseClipRegion.w);
        }
        return new Vector2(Screen.width, Screen.height);
    }
}
