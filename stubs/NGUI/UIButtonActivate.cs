// Stand-in for NGUI's UIButtonActivate: a click on its object switches the target object on or off, as state says.
using UnityEngine;

public class UIButtonActivate : MonoBehaviour
{
    public GameObject target;
    public bool state = true;

    void OnClick()
    {
        NGUITools.SetActive(target, state);
    }
}
