// Stand-in for NGUI's SpringPanel: springs its object's local position to target, then disables itself.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    void Update()
    {
        Transform t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * RealTime.deltaTime));
        bool arrived = (after - target).sqrMagnitude < 0.0025f;
        if (arrived) after = target;
        t.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            // The clipping region stays where it is on screen while the content moves.
            panel.clipOffset = panel.clipOffset - new Vector2(after.x - before.x, after.y - before.y);
        }
        if (arrived)
        {
            enabled = false;
        }
    }
}
