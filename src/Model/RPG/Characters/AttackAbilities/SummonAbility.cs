namespace Model.RPG.Characters.AttackAbilities
{
	/// <summary>
	/// "summon TYPE:CHANCE": with CHANCE percent (100 when left out) the monster calls a monster of
	/// the bestiary type TYPE to its side; the dungeon floor places it on a free neighbour cell.
	/// </summary>
	public class SummonAbility : AbstractAttackAbility
	{
		public delegate void SummonCharacterDelegate(CharacterTemplate template, Character summoner);
		public static event SummonCharacterDelegate HandleSummonCharacter;

		private string					_type;
		private int						_chance;
		private CharacterTemplate.List	_templates;

		public SummonAbility(string type, int chance)
		{
			_type	= type;
			_chance	= chance;
		}

		public override void Finish()
		{
			_templates = MasterPool.CharacterTemplatePool.GetBestiaryByType(_type);
		}

		public override void Apply(Character me, Character enemy)
		{
			if(_templates == null || _templates.Count == 0 || HandleSummonCharacter == null)
				return;
			if(UnityEngine.Random.Range(0, 100) >= _chance)
				return;

			HandleSummonCharacter(_templates.GetRandomTemplate(), me);
		}
	}
}
