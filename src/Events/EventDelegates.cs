namespace Events
{
	public delegate void VoidVoidDelegate();

	public delegate void VoidBoolDelegate(bool value);

	/// <summary>A quiz timer ran out.</summary>
	public delegate void QuizTimeoutEventHandler();

	public delegate void CombatEventHandler(object sender, CombatEventArgs e);

	/// <summary>Points of a character changed: the change asked for and the change actually made.</summary>
	public delegate void AttributePointsChangedDelegate(Model.RPG.Characters.Character character, int delta, int changed);
}
