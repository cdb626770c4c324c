/*
 * Plays a set of UI tweens as a hit overlay whenever a points value falls. A drop starts the
 * tweens after a 0.15 s delay. Enabling the component resets and stops them at once.
 */
using UnityEngine;

[RequireComponent(typeof(TweenScale))]
[RequireComponent(typeof(TweenAlpha))]
public class GuiMonsterHit : MonoBehaviour {
    public UITweener[] _tweens;

    void OnEnable()
    {
        ShowHitOverlay(false); // always inactive at start and after full changes
    }
    
    void ShowHitOverlay(bool on)
    {
        if (on)
        {
            // delay the hit show effect slightly
            float delay = 0.15f;
            // The tween on the transform sets no properties, so it only works as a timer whose
            // onComplete starts the overlay once the delay has passed.
            Go.to(this.transform, delay, new GoTweenConfig()
                .onComplete(x => ShowHitOverlayNow(on)));
        }
        else
        {
            this.ShowHitOverlayNow(on);
        }
    }

    void ShowHitOverlayNow(bool on)
    {
        foreach(UITweener twn in _tweens)
        {
            twn.ResetToBeginning();
            twn.enabled = on;
        }
    }

    public void OnPointsChanged(MathExtension.ValueClampMax value, int delta, int changed)
    {
        // Only a negative changed value triggers the overlay. Zero or a positive value leaves the
        // tweens as they are.
        if (changed < 0)
            ShowHitOverlay(true);
    }
}
