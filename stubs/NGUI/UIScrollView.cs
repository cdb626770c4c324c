// Stand-in for NGUI's UIScrollView: scrolls its clipping panel by moving its transform.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

    bool _hasStart;
    Vector3 _start;

    /// <summary>The panel on the same object.</summary>
    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    /// <summary>Moves the content by relative; the clipping region keeps its place on screen.</summary>
    public void MoveRelative(Vector3 relative)
    {
        RememberStart();
        transform.localPosition = transform.localPosition + relative;
        UIPanel p = panel;
        if (p != null)
        {
            p.clipOffset = p.clipOffset - new Vector2(relative.x, relative.y);
        }
    }

    /// <summary>Scrolls back to where the content was before the first move.</summary>
    public void ResetPosition()
    {
        RememberStart();
        MoveRelative(_start - transform.localPosition);
    }

    void RememberStart()
    {
        if (!_hasStart)
        {
            _hasStart = true;
            _start = transform.localPosition;
        }
    }
}
