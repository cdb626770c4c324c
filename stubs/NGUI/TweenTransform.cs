// Stand-in for NGUI's TweenTransform: a tween from one transform to another; nothing here gives it
// the two transforms, so it moves nothing.
public class TweenTransform : UITweener
{
    protected override void OnUpdate(float factor)
    {
    }
}
