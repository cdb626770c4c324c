// Stand-in for NGUI's UIWidget: a rectangle with colour, size, depth and pivot; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int depth;

    /// <summary>Width divided by height, used by SetDimensions when a side is given as 0.</summary>
    public float aspectRatio = 1f;

    [SerializeField] int _width = 100;
    [SerializeField] int _height = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = Mathf.Clamp01(value); }
    }

    public int width
    {
        get { return _width; }
        set { _width = Mathf.Max(0, value); }
    }

    public int height
    {
        get { return _height; }
        set { _height = Mathf.Max(0, value); }
    }

    public Vector2 localSize
    {
        get { return new Vector2(_width, _height); }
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
        Vector2 po = GetPivotOffset(pivot);
        Vector3 pos = transform.localPosition;
        pos.x = x + po.x * _width;
        pos.y = y + po.y * _height;
        transform.localPosition = pos;
    }

    /// <summary>Asks for a redraw; nothing is drawn here.</summary>
    public void MarkAsChanged()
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
