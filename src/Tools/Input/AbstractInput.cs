/*
 * Base for the input sources: subclasses update the shared old and new screen and world positions
 * and the world direction on each call, then report a gesture. ScreenToGamePoint maps a screen
 * point onto the game plane.
 */
using System.Collections.Generic;
using MathExtension;
using UnityEngine;

namespace Tools.Input
{
	public abstract class AbstractInput
	{
		protected Vector2 _oldScreenPos = Vector3.zero;

		protected Vector2 _newScreenPos = Vector3.zero;

		protected Vector3 _oldWorldPos = Vector3.zero;

		protected Vector3 _newWorldPos = Vector3.zero;

		protected Vector3 _worldDirection = Vector3.zero;

		protected List<int2> _path;

		/// <summary>
		/// Subclasses multiply this by the main camera's orthographic size to decide whether a
		/// release counts as a click.
		/// </summary>
		public static float PanJitterThreshold = 0.05f;
		public Vector2 LastScreenPos
		{
			get
			{
				return this._oldScreenPos;
			}
		}

		public Vector2 CurrentScreenPos
		{
			get
			{
				return this._newScreenPos;
			}
		}

		public Vector3 LastWorldPos
		{
			get
			{
				return this._oldWorldPos;
			}
		}

		public Vector3 CurrentWorldPos
		{
			get
			{
				return this._newWorldPos;
			}
		}

		public Vector3 CurrentWorldDirection
		{
			get
			{
				return this._worldDirection;
			}
		}

		public List<int2> Path
		{
			get
			{
				return this._path;
			}
			set
			{
				this._path = value;
			}
		}

		public static Vector3 ScreenToGamePoint(Vector2 screenPoint)
		{
			float distance;
			Ray ray = Camera.main.ScreenPointToRay(screenPoint);
			// The plane passes through the origin with View.ModelToView.up as its normal;
			// Raycast's returned flag is not checked.
			new Plane(View.ModelToView.up, 0f).Raycast(ray, out distance);
			return ray.GetPoint(distance);
		}

		public abstract InputGesture GetInputGesture(int2 positionOnMap);
	}
}
