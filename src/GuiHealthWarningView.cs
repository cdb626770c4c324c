/*
 * Restarts an alpha tween and turns it on while hitpoints are at half the maximum or lower, and
 * off otherwise.
 */
using UnityEngine;

using Core;
using View.Dungeon;

public class GuiHealthWarningView : MonoBehaviour {
    public TweenAlpha _tween;

	void Start () 
    {
	}

    void EnableWarning(bool on)
    {
        _tween.ResetToBeginning();
        _tween.enabled = on;
    }

    public void OnHitpointsChanged(MathExtension.ValueClampMax hitpoints)
    {
        EnableWarning(hitpoints.Current <= hitpoints.Max / 2);
    }
}
