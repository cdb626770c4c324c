// Stand-in for NGUI's UIProgressBar: holds a fill value from 0 to 1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] float _value = 1f;

    public float value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}
