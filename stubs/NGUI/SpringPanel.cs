// Stand-in for NGUI's SpringPanel: springs its object's local position to target, then disables itself.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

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
            if (onFinished != null) onFinished();
        }
    }

    /// <summary>Starts (adding it when missing) the spring of go towards pos.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
