// Stand-in for NGUITools: helpers to show, hide and layer interface objects.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Activates or deactivates go; its children follow through the hierarchy.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    /// <summary>Activates or deactivates each direct child of go, not go itself.</summary>
    public static void SetActiveChildren(GameObject go, bool state)
    {
        if (go == null) return;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            SetActive(t.GetChild(i).gameObject, state);
        }
    }

    /// <summary>Puts go and everything below it on layer.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        if (go == null) return;
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }
}
