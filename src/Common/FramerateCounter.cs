/*
 * Measures frame rate over fixed time windows, keeps run-wide statistics and can draw the latest
 * average on screen. Update adds each frame's rate to the current window and, when the window
 * ends, records its average into the minimum, maximum and running sum; OnGUI draws that average
 * inside a rect given as screen fractions.
 */
using UnityEngine;

namespace Common
{
	public static class Vector2Extensions
	{
			public static Vector2 Mul(this Vector2 lhs, Vector2 rhs)
			{
				return new Vector2(lhs.x * rhs.x, lhs.y * rhs.y);
			}
	}
	
	public class FramerateCounter : MonoBehaviour
	{
		/// <summary>
		/// Window length in seconds.
		/// </summary>
		public float _AverageTime = 1.0f;
		private float _FramerateAccumulator = 0;
		private float _TimeToUpdate = 0;
		public float _Framerate = 0;	
		private int _FrameCount = 0;
		public bool _ShowFrameCount;
		public Vector2 _anchorLeftTop = Vector2.zero;
		public Vector2 _anchorRightBottom = Vector2.one;
		
		private int _totalFrameCount;
		private int _totalFrameCountBelow20fps;
		private float _minAvgFPS;
		private float _maxAvgFPS;
		private float _avgFPS;
		private int _avgCount;
		
		public TextAnchor _textAnchor = TextAnchor.UpperRight;

		public int GetFrameCount{get{return _totalFrameCount;}}
		public int GetFrameCountBelow20fps{get{return _totalFrameCountBelow20fps;}}
		public float GetMinAvgFPS{get{return _minAvgFPS;}}
		public float GetMaxAvgFPS{get{return _maxAvgFPS;}}
		/// <summary>
		/// Mean of the window averages; before the first window ends both terms are 0 and the
		/// result is NaN.
		/// </summary>
		public float GetAvgFPS{get{return _avgFPS/_avgCount;}}
		
		
		void Start ()
		{
			Reset();
			_totalFrameCount = 0;
			_totalFrameCountBelow20fps = 0;
			// Starts high so the first window's average becomes the minimum.
			_minAvgFPS = 200*1000;
			_maxAvgFPS = 0;
		}
		
		void Reset()
		{
			_FrameCount = 0;
			_FramerateAccumulator = 0;
			_TimeToUpdate = _AverageTime;
		}
	
	void Update ()
	{
		   _totalFrameCount++;
			// Instantaneous rate; below 20 means a frame longer than 0.05 s.
			float curFrameRate = 1.0f / Time.deltaTime;
			if(curFrameRate < 20.0f)
				_totalFrameCountBelow20fps++;
			
			//regular
			_FramerateAccumulator += curFrameRate;
			_TimeToUpdate -= Time.deltaTime;
			_FrameCount++;
			if(_TimeToUpdate <= 0){
				_TimeToUpdate = _AverageTime;
				// Mean of per-frame rates, not frames divided by time: frames of 0.5, 0.25 and
				// 0.25 s give (2+4+4)/3 ≈ 3.33.
				_Framerate = _FramerateAccumulator/_FrameCount;
				
				if(_Framerate > _maxAvgFPS)
					_maxAvgFPS = _Framerate;
				if(_Framerate < _minAvgFPS)
					_minAvgFPS = _Framerate;
				
				_avgFPS += _Framerate;
				_avgCount++;
				Reset();	
			}
	}
	
	void OnGUI ()
	{
		
		if(_ShowFrameCount == false) 
			return;
		
		Vector2 screenSize = new Vector2 (Screen.width, Screen.height );
		Vector2 leftTop = _anchorLeftTop.Mul(screenSize);
		Vector2 rightBottom = _anchorRightBottom.Mul(screenSize);
		// Anchors are screen fractions: (0.5, 0) to (1, 0.1) on 1920×1080 gives a rect at x 960
		// with width 960 and height 108.
		Rect rect = new Rect(leftTop.x, leftTop.y, rightBottom.x-leftTop.x, rightBottom.y-leftTop.y);
		// Integer math: a box font size of 13 gives 19.
		GUI.skin.label.fontSize = 3 * GUI.skin.box.fontSize / 2;
		GUI.contentColor = Color.white;
		GUI.skin.label.alignment = _textAnchor;
		GUI.Label (rect, "["+_Framerate+" fps]");
	}

	}
}
