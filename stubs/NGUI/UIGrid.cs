// Stand-in for NGUI's UIGrid: lays its children out in cells, maxPerLine to a row (0: one row).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;

    /// <summary>Parents t under the grid and lays the cells out again.</summary>
    public void AddChild(Transform t)
    {
        if (t == null) return;
        t.parent = transform;
        Reposition();
    }

    /// <summary>The child in cell index, or null.</summary>
    public Transform GetChild(int index)
    {
        if (index < 0 || index >= transform.childCount) return null;
        return transform.GetChild(index);
    }

    /// <summary>Takes t out of the grid at once (it is unparented) and closes the gap.</summary>
    public bool RemoveChild(Transform t)
    {
        if (t == null || t.parent != transform) return false;
        t.parent = null;
        Reposition();
        return true;
    }

    /// <summary>Places child i in column i % maxPerLine, row i / maxPerLine, the block aligned by pivot.</summary>
    public void Reposition()
    {
        int count = transform.childCount;
        if (count == 0) return;
        int columns = maxPerLine > 0 ? Mathf.Min(maxPerLine, count) : count;
        int rows = (count + columns - 1) / columns;
        Vector2 po = UIWidget.GetPivotOffset(pivot);
        float shiftX = -po.x * (columns - 1) * cellWidth;
        float shiftY = (1f - po.y) * (rows - 1) * cellHeight;
        for (int i = 0; i < count; i++)
        {
            Transform child = transform.GetChild(i);
            Vector3 pos = child.localPosition;
            pos.x = (i % columns) * cellWidth + shiftX;
            pos.y = -(i / columns) * cellHeight + shiftY;
            child.localPosition = pos;
        }
    }
}
