// Stand-in for NGUI's UIRect: base of widgets and panels, holding the four edge anchors and an alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One edge: a fraction (relative) of the target's extent plus a pixel offset (absolute).</summary>
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            Set(relative, absolute);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    /// <summary>Anchors all four edges to go (null clears the targets) with pixel offsets from its edges.</summary>
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        bottomAnchor.Set(t, 0f, bottom);
        rightAnchor.Set(t, 1f, right);
        topAnchor.Set(t, 1f, top);
        UpdateAnchors();
    }

    public void ResetAndUpdateAnchors()
    {
        UpdateAnchors();
    }

    /// <summary>Applies the anchors; a plain rect has nothing to resize.</summary>
    public virtual void UpdateAnchors()
    {
    }
}
