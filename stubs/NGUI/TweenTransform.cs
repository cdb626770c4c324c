// Stand-in for NGUI's TweenTransform: moves its object from one transform's place, rotation and scale to another's.
using UnityEngine;

public class TweenTransform : UITweener
{
    /// <summary>Start; when null, the object's own state when the tween first samples.</summary>
    public Transform from;
    public Transform to;

    bool mHasStart;
    Vector3 mPosition;
    Quaternion mRotation;
    Vector3 mScale;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null) return;
        Transform t = transform;
        if (from == null && !mHasStart)
        {
            mHasStart = true;
            mPosition = t.position;
            mRotation = t.rotation;
            mScale = t.localScale;
        }
        t.position = Vector3.Lerp(from != null ? from.position : mPosition, to.position, factor);
        t.rotation = Quaternion.Slerp(from != null ? from.rotation : mRotation, to.rotation, factor);
        t.localScale = Vector3.Lerp(from != null ? from.localScale : mScale, to.localScale, factor);
    }
}
