using UnityEngine;


namespace View.Tools {
/// <summary>
/// Timed disable.
/// no destroying. instead it deactivates the gameObject once the timer (its own or the master's) has run out.
/// </summary>
public class TimedDisable : MonoBehaviour
{
	public float _timer = 10;
	public TimedDisable _syncWithMaster = null;

	/// <summary>
	/// With a master set, this object's own timer never counts down, and it hides when the master's
	/// timer reaches 0.
	/// </summary>
	void Update() 
	{
		float toCompare = _timer;		
		if (_syncWithMaster)
		{
			toCompare = _syncWithMaster._timer;
		}
		else
		{
			_timer -= Time.deltaTime;
		}
		if (toCompare <= 0)
		{
			gameObject.SetActive(false);
		}
	}
}

}
