/*
 * Plays a swipe hint: a dot appears under a hand sprite, a circle marks the touch, and then the
 * dot stretches into a line as the hand slides along _direction. Start hides all parts and the
 * object itself, so the hint shows only through StartAnimation. Each phase starts in the
 * onComplete of the previous Go tween, and the last one hides the object and calls
 * _onFinishCallback if it is set.
 */
using UnityEngine;
using Gui;
using Core;
using Model;
using View;
using Events;

namespace View 
{
public class SwipeView : MonoBehaviour
{
	public Vector3 _position;
	public Vector3 _direction;
	public Vector3 _swipeHandOffset;
	
    public float _durationTouchDown;
	public float _durationTouch;
	public float _durationSwipe;
    
	public float _scaleDot;
    public float _scaleLine;
	public float _scaleLinePos;
	
	public UISprite _swipeCircle;
	public UISprite _swipeDot;
	public UISprite _swipeHand;
	
	public Vector3 _deltaTouch;
	public VoidVoidDelegate _onFinishCallback;

	private UnityEngine.Camera _camera;
	
    private void Awake()
	{
	}

	private void Start()
	{
		SetCamera();
		NGUITools.SetActive(_swipeCircle.gameObject, false);
		NGUITools.SetActive(_swipeDot.gameObject, false);
		NGUITools.SetActive(_swipeHand.gameObject, false);
		NGUITools.SetActive(this.gameObject, false);
	}
	
	private void SetCamera()
	{
		if (_camera == null)
		{
			 foreach (UnityEngine.Camera c in UnityEngine.Camera.allCameras)
        	{
            	if (c.GetComponent<UICamera>() != null)
            	{
                	_camera = c;
                	break;
            	}
        	}		
		}
	}

	public void StartAnimation()
	{
	    NGUITools.SetActive(_swipeCircle.gameObject, false);
		NGUITools.SetActive(_swipeDot.gameObject, true);
		NGUITools.SetActive(_swipeHand.gameObject, true);
		NGUITools.SetActive(this.gameObject, true);

		_swipeCircle.transform.localPosition = _position;
		_swipeDot.transform.localPosition = _position;
		// The hand starts _deltaTouch away from its resting offset and moves onto it while the dot
		// grows from zero to _scaleDot.
		_swipeHand.transform.localPosition = _swipeHandOffset + _position + _deltaTouch;
		
		var dir = _direction.normalized;
		
		_swipeDot.transform.localScale = Vector3.zero;
		Vector3 scale = _scaleDot * Vector3.one;
		Go.to(_swipeDot.transform, _durationTouchDown, new GoTweenConfig().scale(scale));
		
		Go.to(_swipeHand.transform, _durationTouchDown, new GoTweenConfig()
				.localPosition(_swipeHandOffset + _position)
				.onComplete(x=>
			{
				_swipeCircle.gameObject.SetActive(true);
				// A tween without properties, used as a pause of _durationTouch while the circle
				// is shown.
				Go.to(_swipeDot.transform, _durationTouch, new GoTweenConfig()
					.onComplete(y=>
					{
						_swipeDot.transform.localScale = Vector3.one;
						// The line is scaled along the normalized direction and centered halfway
						// along the slide: with a direction of (1,0,0), a _scaleLine of 4 and a
						// _scaleDot of 1, the dot ends at scale (5,1,1).
						scale = _scaleLine * dir + _scaleDot * Vector3.one;
						Vector3 pos = _position + 0.5f * _scaleLinePos * dir;
						Go.to(_swipeDot.transform, _durationSwipe, new GoTweenConfig()
							.localPosition(pos).scale(scale));
						pos = _swipeHandOffset + _position + _scaleLinePos * dir;
						Go.to(_swipeHand.transform, _durationSwipe, new GoTweenConfig()
							.localPosition(pos)
							.onComplete(z=>
							{
								this.gameObject.SetActive(false);
								if (_onFinishCallback != null) 
								{
									_onFinishCallback();
								}
							}));
					}));
			}));
	}

	public Vector3 UIScreenPos(MathExtension.int2 position)
	{
		// Grid x and y become world x and z at height 0, and the screen depth is dropped.
		Vector3 posInView = View.ModelToView.GetVector3(position);
		Vector3 posInScreen = UnityEngine.Camera.main.WorldToScreenPoint(posInView);						
		posInScreen.z = 0;
		return posInScreen;		
	}
}
}
