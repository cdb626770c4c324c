// Stand-in for NGUI's UITweener: base of the tweens. While enabled it moves its factor between 0 and 1
// by the unscaled frame time, applies the value, and, played to the end, disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [SerializeField] float _factor;
    [SerializeField] float _direction = 1f;

    protected void Update()
    {
        _factor += _direction * (duration > 0f ? Time.unscaledDeltaTime / duration : 1f);
        bool finished = (_direction > 0f && _factor >= 1f) || (_direction < 0f && _factor <= 0f);
        _factor = Mathf.Clamp01(_factor);
        OnUpdate(_factor);
        if (finished)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    /// <summary>Applies the value at factor (0 start, 1 end).</summary>
    protected abstract void OnUpdate(float factor);

    public void PlayForward()
    {
        Play(1f);
    }

    public void PlayReverse()
    {
        Play(-1f);
    }

    /// <summary>Plays from the current factor towards the end (direction 1) or the start (-1).</summary>
    void Play(float direction)
    {
        _direction = direction;
        enabled = true;
    }

    /// <summary>Back to the start of the current direction, applied at once.</summary>
    public void ResetToBeginning()
    {
        _factor = _direction < 0f ? 1f : 0f;
        OnUpdate(_factor);
    }
}
