using UnityEngine;


namespace View
{
/// <summary>
/// Model to view.
/// Collection of static utility methods for converting from model values (hex grid positions) to 
/// view values (unity positions).
/// </summary>
public static class ModelToView
{
	public static Vector3 up
	{
		get
		{
			return Vector3.up;
		}
	}

	public static Vector3 forward
	{
		get {
			return Vector3.forward;
		}
	}

	
	/// <summary>
	/// Grid x maps to world x and grid y to world z, on the ground plane where height is 0. For
	/// example, (3, 5) becomes (3, 0, 5).
	/// </summary>
	public static Vector3 GetVector3(MathExtension.int2 position)
	{
		return new Vector3(position.x, 0.0f, position.y);
	}
	
	public static Vector3 GetVector3(MathExtension.int2 position, float height)
	{
		return new Vector3(position.x, height, position.y);
	}
	
	/// <summary>
	/// The reverse of GetVector3. It drops the height, so (3, 2, 5) becomes (3, 5).
	/// </summary>
	public static Vector2 GetVector2MapPosition(Vector3 worldpos)
	{
		return new Vector2(worldpos.x, worldpos.z);
	}
		
}

} // View
