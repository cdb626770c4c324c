// Stand-in for NGUITools: helpers to show, hide, layer and create interface objects.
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

    /// <summary>A new empty object under parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>A copy of prefab under parent, with the prefab's local position, rotation and scale.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = prefab.transform.localPosition;
            t.localRotation = prefab.transform.localRotation;
            t.localScale = prefab.transform.localScale;
            go.layer = parent.layer;
        }
        return go;
    }
}
