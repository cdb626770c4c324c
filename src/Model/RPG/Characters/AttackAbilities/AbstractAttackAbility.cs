namespace Model.RPG.Characters.AttackAbilities
{
	/// <summary>
	/// What a monster does when it survives a blow (Character.UseAttackAbilityOnEnemy). Made by
	/// AbilityFactory from a template's "ability" text while the templates are read.
	/// </summary>
	public abstract class AbstractAttackAbility
	{
		public abstract void Apply(Character me, Character enemy);

		/// <summary>
		/// Called by AbilityFactory.FinishFactory once all templates are loaded, to look up the
		/// templates the ability names.
		/// </summary>
		public virtual void Finish()
		{
		}
	}
}
