// Stand-in for NGUI's UITweener: base of the tweens. While enabled it moves tweenFactor between 0 and 1
// each frame, applies the eased value, and, played once to the end, disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    /// <summary>The tween whose onFinished is running.</summary>
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [SerializeField] float mFactor;
    [SerializeField] float mDirection = 1f;
    bool mStarted;
    float mDelayLeft;

    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    protected void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= dt;
            if (mDelayLeft > 0f) return;
            dt = -mDelayLeft;
            mDelayLeft = 0f;
        }
        mFactor += mDirection * (duration > 0f ? dt / duration : 1f);
        bool finished = false;
        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
            mFactor = Mathf.Clamp01(mFactor);
        }
        else if ((mDirection > 0f && mFactor >= 1f) || (mDirection < 0f && mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            finished = true;
        }
        Sample(mFactor, finished);
        if (finished)
        {
            mStarted = false;
            enabled = false;
            UITweener previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onFinished);
            }
            finally
            {
                current = previous;
            }
        }
    }

    /// <summary>Applies the value at factor (0 start, 1 end) through the easing method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float f = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f)); break;
            case Method.EaseOut: f = Mathf.Sin(0.5f * Mathf.PI * f); break;
            case Method.EaseInOut: f = f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI); break;
        }
        OnUpdate(f, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>Plays from the current factor towards the end (forward) or the start.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        mStarted = false;
        enabled = true;
    }

    /// <summary>Back to the start of the current direction, applied at once; the delay runs again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void SetOnFinished(EventDelegate.Callback callback)
    {
        EventDelegate.Set(onFinished, callback);
    }

    public void AddOnFinished(EventDelegate.Callback callback)
    {
        EventDelegate.Add(onFinished, callback);
    }
}
