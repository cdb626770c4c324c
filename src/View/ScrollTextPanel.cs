/*
 * Fades a label in, then scrolls it in a fixed direction until a marker placed under the text
 * rises past world height 1. Without an _onFinish callback the panel resets and loops; with one,
 * it fades the text out and then calls it. Scrolling waits while the SpringPanel that OnEnable
 * starts is still enabled.
 */
using UnityEngine;

namespace View
{
[RequireComponent(typeof(SpringPanel))]
public class ScrollTextPanel : MonoBehaviour
{
	public Vector2 _direction;
	public UIScrollView _scrollView;
	public GameObject _container;
	public UILabel _label;
	public UISprite _lowerLimit;
	public float _blendInTime = 2f;
	
	public int _lowerLimitExtend;
	
	public Events.VoidVoidDelegate  _onFinish;
	
	private bool _scrollingEnabled = true;
	
	public bool EnableScrolling
	{
		set{_scrollingEnabled = value;}
	}
	
	private SpringPanel _springPanel;
	
	private float _time;
	private float _timeStamp;	
	private static Color _transparent = new Color(0f,0f,0f,0f);
	
	protected void Awake()
	{
		_springPanel = GetComponent<SpringPanel>();
		_springPanel.enabled = false;		
	}
	
	protected void OnEnable()
	{
		_time = 0f;
		_timeStamp = 0f;
		_springPanel.target = Vector3.zero;
		_springPanel.enabled = true;
		if (_blendInTime <= 0f)
		{
			_label.color = Color.white;
		}
		_lowerLimit.transform.localPosition = new Vector3(0, -_label.localSize.y - _lowerLimitExtend, 0);			
		BoxCollider collider = _container.GetComponent<BoxCollider>();
		if (collider != null)
		{
			collider.center = new Vector3(0, -0.5f *_label.localSize.y, 0);
			collider.size = new Vector3(collider.size.x, _label.localSize.y, collider.size.z);			
		}
	}
	
	private void Update()
	{
		_time +=Time.deltaTime;
    	// The extra deltaTime lets one more frame through, so the fade lands on full white.
    	if (_time <= _blendInTime + Time.deltaTime)
    	{
			if (_blendInTime > 0)
			{
				// Lerp clamps its factor, so with a _blendInTime of 2 the text stays clear for one
				// second and reaches white at two.
				_label.color = Color.Lerp(_transparent, Color.white, 2 * ((_time/_blendInTime) - 0.5f));
			}
	    	else
	    	{
		    	_label.color = Color.white;
	    	}
    	}
		if (_time >= _blendInTime && _scrollingEnabled && !_springPanel.enabled)
		{
			_scrollView.MoveRelative(_direction * Time.deltaTime);
			if (_lowerLimit.transform.position.y > 1f)
			{
				if (_onFinish == null)
				{
					OnEnable();
				}
				// A zero stamp means the limit has not been reached yet. The fade-out starts on
				// the frame after the stamp is set.
				if (_timeStamp == 0f)
				{
					_timeStamp = _time;
				}
				if (_timeStamp < _time)
				{
					if (_blendInTime > 0f)	
					{
		    			float p = 2 * (0.5f - (_time - _timeStamp)/_blendInTime);
						_label.color = Color.Lerp(_transparent, Color.white, p);
	    				if (p <= 0)
	    				{
							_onFinish();
						}
					}
					else
					{
						_label.color = Color.white;
						_onFinish();
					}
				}
			}
		}
	}
}

}
