namespace Tools.InputStyle
{
	/// <summary>What an input style asks the player's character to do this turn.</summary>
	public enum UserCommand
	{
		Idle,
		Walk,
		PickUp,
		WalkEndPickUp,
		Attack
	}
}
