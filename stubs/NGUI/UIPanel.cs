// Stand-in for NGUI's UIPanel: a group of widgets with one alpha and an optional clipping region.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] Vector4 mClipRegion;
    [SerializeField] Vector2 mClipOffset;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    /// <summary>Clipping rectangle: x, y centre; z width; w height (zero size: no clipping).</summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRegion; }
        set { mClipRegion = value; }
    }

    /// <summary>How far the clipped view has been scrolled.</summary>
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    /// <summary>Size of the clipping region, or of the screen when the panel does not clip.</summary>
    public Vector2 GetViewSize()
    {
        if (mClipRegion.z > 0f && mClipRegion.w > 0f)
        {
            return new Vector2(mClipRegion.z, mClipRegion.w);
        }
        return new Vector2(Screen.width, Screen.height);
    }
}
