using Model.Dungeon.AI.Attack;

namespace Model.Dungeon.AI
{
	/// <summary>
	/// Gives a dungeon character its movement and attack behaviour from the template's "ai" and
	/// "attack" ids. Movement: "nomove" stands, "sleep" sleeps until woken, "special…" follows
	/// its steps, anything else ("chase") steps toward the hero. Attack: see DungeonBaseAttack.
	/// </summary>
	public static class DungeonAIFactory
	{
		public static void CreateAIBehaviour(DungeonCharacter dungeonCharacter)
		{
			var attr = dungeonCharacter._character._internalTemplate._attr;
			CreateAIBehaviour(dungeonCharacter, attr._AI, attr._attackAI);
		}

		public static void CreateAIBehaviour(DungeonCharacter dungeonCharacter, string aiId, string attackAiId)
		{
			// the old behaviours give up their aims, so reference counts stay right
			dungeonCharacter.RemoveRefs();

			string id = (aiId ?? string.Empty).Trim();
			DungeonBaseAI movement;
			if(id.StartsWith(DungeonSpecialAI.Prefix))
			{
				movement = new DungeonSpecialAI(id.Substring(DungeonSpecialAI.Prefix.Length));
			}
			else if(id.ToLower() == "sleep")
			{
				DungeonSleepAI sleep = new DungeonSleepAI();
				sleep.FallAsleep(dungeonCharacter);
				movement = sleep;
			}
			else
			{
				movement = new DungeonBaseAI();
				movement._canMove = id.ToLower() != "nomove";
			}

			dungeonCharacter.MovementAI = movement;
			dungeonCharacter.AttackAI = DungeonBaseAttack.Create(attackAiId);
		}
	}
}
