// Stand-in for NGUI's UIWidget: a rectangle with colour, size, depth and pivot; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    /// <summary>Width divided by height, used by SetDimensions when a side is given as 0.</summary>
    public float aspectRatio = 1f;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = Mathf.Clamp01(value); mColor = c; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(0, value); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(0, value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    /// <summary>Where the pivot sits inside the rect: x 0 left to 1 right, y 0 bottom to 1 top.</summary>
    internal static Vector2 GetPivotOffset(Pivot pivot)
    {
        int p = (int)pivot;
        return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
    }

    /// <summary>Sets the size; a side of 0 or less follows the other side through aspectRatio.</summary>
    public void SetDimensions(int w, int h)
    {
        if (w <= 0 && aspectRatio > 0f) w = Mathf.RoundToInt(h * aspectRatio);
        else if (h <= 0 && aspectRatio > 0f) h = Mathf.RoundToInt(w / aspectRatio);
        width = w;
        height = h;
    }

    /// <summary>Sets the size and moves the widget so its lower left corner is at (x, y) in its parent.</summary>
    public void SetRect(float x, float y, float w, float h)
    {
        width = Mathf.RoundToInt(w);
        height = Mathf.RoundToInt(h);
        Vector2 po = GetPivotOffset(mPivot);
        Vector3 pos = transform.localPosition;
        pos.x = x + po.x * mWidth;
        pos.y = y + po.y * mHeight;
        transform.localPosition = pos;
    }

    /// <summary>Asks for a redraw; nothing is drawn here.</summary>
    public virtual void MarkAsChanged()
    {
    }

    /// <summary>Takes the width (height) from a widget that both horizontal (vertical) anchors target.</summary>
    public override void UpdateAnchors()
    {
        UIWidget h = SharedTarget(leftAnchor, rightAnchor);
        if (h != null)
        {
            width = Mathf.RoundToInt((rightAnchor.relative - leftAnchor.relative) * h.width) + rightAnchor.absolute - leftAnchor.absolute;
        }
        UIWidget v = SharedTarget(bottomAnchor, topAnchor);
        if (v != null)
        {
            height = Mathf.RoundToInt((topAnchor.relative - bottomAnchor.relative) * v.height) + topAnchor.absolute - bottomAnchor.absolute;
        }
    }

    static UIWidget SharedTarget(AnchorPoint a, AnchorPoint b)
    {
        if (a.target == null || a.target != b.target) return null;
        return a.target.GetComponent<UIWidget>();
    }
}
