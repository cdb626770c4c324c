namespace Tools.Input
{
	/// <summary>
	/// What the finger or mouse did this frame, as flags: Start and End mark the press and the
	/// release and may come with a Click or Pan in one value; Mask keeps the gesture without them.
	/// </summary>
	[System.Flags]
	public enum InputGesture
	{
		Idle = 0,
		Start = 1,
		End = 2,
		Click = 4,
		Pan = 8,
		Zoom = 16,
		Illegal = 32,
		Mask = Click | Pan | Zoom | Illegal
	}
}
