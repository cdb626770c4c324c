using MathExtension;
using Model.Dungeon;
using Model.Dungeon.AI;
using Model.RPG.Characters;
using Model.RPG.Characters.Effects;
using Tools;
using Tools.IO;

namespace GameData
{
	/// <summary>
	/// class for reading and writing characters
	/// </summary>
	public static class CharacterRWData
	{
		/// <summary>
		/// start markers for reading data
		/// </summary>
		public const string PlayerMarker="pax>";

		/// <summary>
		/// start markers for reading data
		/// </summary>
		public const string BeastMarker="pet>";

		/// <summary>
		/// start markers for reading data
		/// </summary>
		public const string ObstacleMarker="pod>";

		/// <summary>
		/// special bitflag for storing character frozen state
		/// </summary>
		public const int IsFrozen = (1<<24)|(1<<16);

		/// <summary>
		/// special bitflag for storing character sleeping state
		/// </summary>
		public const int IsSleeping = (1<<24)|(1<<17);

		/// <summary>
		/// write player data into a file
		/// </summary>
		public static void WritePlayerData(BigEndianWriter writer, DungeonCharacter dungeonPlayer)
		{
			// Field order here must match ReadPlayerData exactly; the reader has no field tags and
			// relies on the marker and this sequence.
			writer.WriteString(PlayerMarker);
			// Extra size 8 reserves room for the two genius point ints that follow, so the stored
			// length becomes 16 and the reader sees 8 extra ints.
			WriteCharacterData(writer, dungeonPlayer._character,4*2);
			Player player = (Player)dungeonPlayer._character;
			writer.Write(player.Geniuspoints.Current);
			writer.Write(player.Geniuspoints.Max);

			writer.Write(dungeonPlayer._age);
			writer.Write(dungeonPlayer._position.x);
			writer.Write(dungeonPlayer._position.y);
			writer.Write(dungeonPlayer._direction);
			int special = 0;
			if(dungeonPlayer._character.HasStunningEffect())
			{
				CharacterEffectFreeze freezingEffect = (CharacterEffectFreeze)dungeonPlayer._character._effects.GetEffect("freeze");
				// The countdown occupies the low 16 bits and the flag bits sit above it, so a
				// countdown of 3 is stored as 0x01010003.
				special = IsFrozen | freezingEffect._roundCountdown;
			}
			writer.Write(special);

			writer.Write(player.Name);
			//player cap properties
			SkillRWData.WriteSkillData(writer, player);
			writer.Write(player.Score);
			writer.Write(player.AnimalsFreed);
			writer.Write(player.Damage._critical);
			writer.Write(player.Damage._normal);
		}

		/// <summary>
		/// read player data from a file
		/// </summary>
		public static DungeonCharacter ReadPlayerData(BigEndianReader reader, int versionMinor)
		{
			reader.ReadAndCheckString(PlayerMarker);
			CharacterStats characterStats;
			CharacterTemplate characterTemplate;
			// The returned count covers every int past the base block, including the genius
			// points, score, animals and damage values read below.
			int extraSize = ReadCharacterData(reader, versionMinor, out characterStats, out characterTemplate);
			Player player = new Player(characterTemplate);
			player.SetCharacterStats(characterStats);
			DungeonCharacter dungeonPlayer = new DungeonCharacter(player, int2.zero);

			int geniusPointsCurrent = reader.ReadInt32();
			int geniusPointsMax = reader.ReadInt32();
			player.Geniuspoints.SetValue(geniusPointsCurrent, geniusPointsMax);

			dungeonPlayer._age = reader.ReadInt32();
			dungeonPlayer._position.x = reader.ReadInt32();
			dungeonPlayer._position.y = reader.ReadInt32();
			dungeonPlayer._direction = reader.ReadInt32();
			// Any nonzero value is treated as frozen; only the low 16 bits are kept as the
			// remaining rounds.
			int specialProperty = reader.ReadInt32();
			if(specialProperty != 0)
			{
				CharacterEffectFreeze freezingEffect = new CharacterEffectFreeze();
				freezingEffect._roundCountdown = specialProperty & 0xFFFF;
				player._effects.AddSpecialEffectValue("freeze", freezingEffect);
			}

			//append our player cap properties
			player.Name = reader.ReadString();
			SkillRWData.ReadSkillData(reader,ref player);
			int score = reader.ReadInt32();
			int animalsFreed = reader.ReadInt32();
			player.SetScoreAndAnimals(score,animalsFreed);
			
			int critDmg = reader.ReadInt32();
			int normalDmg = reader.ReadInt32();
			player.Damage._normal = normalDmg;
			player.Damage._critical = critDmg;
			// Critical damage below normal damage is taken as a corrupt file, and loading stops
			// with an exception.
			if(critDmg < normalDmg)//extra ckeck for corrupt save games
			{
				throw new System.Exception("player data corrupt");
			}
			// The 8 extra ints include the genius points, score, animals and damage values already
			// read, so in the usual case nothing is left to skip. A larger stored length skips the
			// remainder, which lets newer files carry more ints.
			extraSize -= 8;
			
			for(;extraSize>0; extraSize--)
			{
				reader.ReadInt32();
			}
			return dungeonPlayer;
		}

		/// <summary>
		/// write beast data into a file
		/// </summary>
		public static void WriteBeastData(BigEndianWriter writer, DungeonCharacter dungeonBeast)
		{
			writer.WriteString(BeastMarker);
			// Beasts reserve no extra size, so the stored length is 8 and the reader skips
			// nothing.
			WriteCharacterData(writer, dungeonBeast._character,0);	
			writer.Write(dungeonBeast._age);
			writer.Write(dungeonBeast._position.x);
			writer.Write(dungeonBeast._position.y);
			writer.Write(dungeonBeast._direction);
			int special = 0;
			if(dungeonBeast._character.HasStunningEffect())
			{
				DungeonSleepAI sleepAI = dungeonBeast.MovementAI as DungeonSleepAI;
				if(sleepAI != null && !sleepAI.IsAwake)
				{
					special = IsSleeping;
				}
				else
				{
					special = IsFrozen;
				}
				CharacterEffectFreeze freezingEffect = (CharacterEffectFreeze)dungeonBeast._character._effects.GetEffect("freeze");
				// OR keeps the flag bits in place; a countdown that needs more than 16 bits would
				// overwrite the flag bits.
				special |= freezingEffect._roundCountdown;
			}
			writer.Write(special);
			int aiSpecial = 0;
			//API function to add special movement strategies.
			if(dungeonBeast._character._internalTemplate._attr._AI.StartsWith("special"))
			{
				DungeonSpecialAI specialAI = dungeonBeast.MovementAI as DungeonSpecialAI;
				// This assumes the movement AI is a DungeonSpecialAI whenever the template AI name
				// starts with "special".
				aiSpecial = specialAI.GetCurrentIndex;
			}
			writer.Write(aiSpecial);
		}

		/// <summary>
		/// read beast data from a file
		/// </summary>
		public static DungeonCharacter ReadBeastData(BigEndianReader reader, int versionMinor)
		{
			reader.ReadAndCheckString(BeastMarker);
			CharacterStats characterStats;
			CharacterTemplate characterTemplate;
			int extraSize = ReadCharacterData(reader, versionMinor, out characterStats, out characterTemplate);

			Character beast = new Character(characterTemplate);
			beast.SetCharacterStats(characterStats);
			DungeonCharacter dungeonBeast = new DungeonCharacter(beast, int2.zero);			
		
			dungeonBeast._age = reader.ReadInt32();
			dungeonBeast._position.x = reader.ReadInt32();
			dungeonBeast._position.y = reader.ReadInt32();
			dungeonBeast._direction = reader.ReadInt32();
			//store whole int in delta X->Freeze flag and sleeping flag + remaining frozen counter
			int specialProperty = reader.ReadInt32();//read isFrozen and sleeping bit
			// The raw value is kept in the delta and decoded later in FloorData.RestoreBeasts,
			// after the beast's AI has been set up.
			dungeonBeast._delta.x = specialProperty;
			// The step index for a special AI is cached here and applied in RestoreBeasts.
			dungeonBeast._delta.y = reader.ReadInt32();//store level ai movementstate information -> delta y (used as movement cache)
			
			for(;extraSize>0; extraSize--)
			{
				reader.ReadInt32();
			}
			return dungeonBeast;
		}

		/// <summary>
		/// write obstacle data into a file
		/// </summary>
		public static void WriteObstacleData(BigEndianWriter writer, DungeonCharacter dungeonObstacle)
		{
			// Obstacles store no template or stats; when loading, the data is laid onto the
			// obstacles the floor already holds, matched by their order.
			writer.WriteString(ObstacleMarker);
			writer.Write(dungeonObstacle._age);
			writer.Write(dungeonObstacle._position.x);
			writer.Write(dungeonObstacle._position.y);
			writer.Write(dungeonObstacle._direction);
			int aiSpecial = 0;
			//API function to add special movement strategies.
			if(dungeonObstacle._character._internalTemplate._attr._AI.StartsWith("special"))
			{
				DungeonSpecialAI specialAI = dungeonObstacle.MovementAI as DungeonSpecialAI;
				aiSpecial = specialAI.GetCurrentIndex;
			}
			writer.Write(aiSpecial);
		}

		/// <summary>
		/// read obstacle data from a file.
		/// </summary>
		public static DungeonCharacter ReadObstacleData(BigEndianReader reader, int versionMinor)
		{
			reader.ReadAndCheckString(ObstacleMarker);
			// This is only a stub holding position and state; its character is never set here.
			DungeonCharacter dungeonObstacle = new DungeonCharacter();
			dungeonObstacle._age = reader.ReadInt32();
			dungeonObstacle._position.x = reader.ReadInt32();
			dungeonObstacle._position.y = reader.ReadInt32();
			dungeonObstacle._direction = reader.ReadInt32();
			int specialProperty = reader.ReadInt32();
			//store whole int in delta Y->ai movement information (cached data)
			dungeonObstacle._delta.y = specialProperty;
			return dungeonObstacle;
		}

		/// <summary>
		/// write character base data into a file
		/// </summary>
		private static void WriteCharacterData(BigEndianWriter writer, Character character, int extraSize)
		{
			writer.Write(character._internalTemplate._attr._uniqueID);
			// The length counts ints after this field, beginning with the two hitpoint values, so
			// the reader subtracts 8 to get the extra count.
			writer.Write(4*2+extraSize);
			writer.Write(character.Hitpoints.Current);
			writer.Write(character.Hitpoints.Max);

			writer.Write(character.Level);
			writer.Write(character.Experience._current);
			writer.Write(character.Experience._delta);
			writer.Write(character.Experience._max);
		}

		/// <summary>
		/// read character base data from a file
		/// </summary>
		private static int ReadCharacterData(BigEndianReader reader, int versionMinor, out CharacterStats characterStats, out CharacterTemplate characterTemplate)
		{
			UniqueID characterID = reader.ReadUniqueID();
			// A negative result leaves the skip loops doing nothing.
			int extraFileDataLen = reader.ReadInt32() - 4*2;

			// The template is looked up by ID, so the ID must still exist in the template pool
			// when the file is loaded.
			characterTemplate = TemplatePoolData.FindCharacter(characterID);
			characterStats = CharacterStats.CreateFrom(characterTemplate._attr);
			int hitpointsCurrent = reader.ReadInt32();
			int hitpointsMax = reader.ReadInt32();
			
			int level = reader.ReadInt32();
			int experienceCurrent = reader.ReadInt32();
			int experienceDelta = reader.ReadInt32();
			int experienceMax = reader.ReadInt32();

			characterStats._hitpoints.SetValue(hitpointsCurrent, hitpointsMax);
			characterStats._level = level;
			characterStats._experience._current = experienceCurrent;
			characterStats._experience._delta = experienceDelta;
			characterStats._experience._max = experienceMax;
			return extraFileDataLen;
		}
	}
}
