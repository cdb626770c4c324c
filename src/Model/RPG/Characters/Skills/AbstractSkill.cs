/*
 * Base classes for skills. AbstractSkill holds the genius-point cost and builds localized info
 * texts keyed by AssetName. Its UpgradeInfoStringFormatter compares a skill with an upgraded copy
 * and lists the cost and values with coloured deltas. DungeonSkill adds an upgrade counter,
 * default range, stun and Apply behaviour, the upgrade limit, and helpers that raise the cost
 * every second or third upgrade.
 */
using Model.Dungeon;
using System.Xml.Serialization;
using UnityEngine;

namespace Model.RPG.Characters.Skills
{
	public abstract class AbstractSkill : ISkillGPCost
	{
		public const int						MaxGPCost = 5;
		private const string					badColor = "[f00000]";
		private const string 					goodColor = "[00f000]";

		protected int							_gpCost;
		public abstract string AssetName { get; }

		public abstract void Upgrade();

		protected AbstractSkill()
		{
		}

		public int GetGPCost
		{
			get { return _gpCost; }
		}

		public int SetGPCost
		{
			set { _gpCost = value; }
		}


		public virtual bool CanUpgrade(Player player)
		{
			return false;
		}

		public virtual string InfoString()
		{
			return Localization.Get(AssetName + ".info");
		}

		protected string InfoFormat(int value)
		{
			string info = Localization.Get(AssetName + ".info");

			// When the localized text holds variants separated by '/', the absolute value picks
			// one: 0 takes the first, 1 the second, and 2 or more the third.
			if(info.Contains("/"))
			{
				int index = Mathf.Abs(value);
				if(index > 2)
					index = 2;
				info = info.Split('/')[index];
			}

			return info;
		}

		public virtual string UpgradeInfoString(bool upgrade)
		{
			return string.Empty;
		}
		
		private string UIFormat()
		{
			return Localization.Get(AssetName + ".upgradeinfo");
		}

		protected string UpgradeInfoStringFormatter(bool upgrade, AbstractSkill self, AbstractSkill up)
		{
			string result = string.Empty;
			string content;
			string format = UIFormat();

			// Reads a format of space-separated $tokens. For "$cost $damage", the first pass reads
			// "cost", then the format is cut after the space and the second pass reads "damage". A
			// non-cost token takes its value from the GetInt property matching its position, with
			// the cost token counted too, so "damage" here uses GetInt1.
			int aIndex = format.IndexOf('$');
			int counter = 0;
			int val = 0;
			int upgradeVal = 0;

			while(aIndex >= 0)
			{
				// Only the first space is searched, so each token must end at a space or at the
				// end of the format.
				int nextM = format.IndexOf(' ');
				string subStr = format.Substring(aIndex + 1, (nextM > 0 ? nextM : format.Length) - aIndex - 1);

				switch(subStr)
				{
					case "cost":
					{
						content = Localization.Get("skill.cost") + ":[size] [/size]" + up._gpCost;
						int costChange = up._gpCost - self._gpCost;
						// A cost rise shows in badColor as (+n) and a drop in goodColor as (-n).
						// For the other values the colours swap, so a lower value shows in
						// badColor.
						if(upgrade && costChange != 0)
							content += (costChange > 0 ? badColor + "(+" : goodColor + "(") + costChange + ")[-]";
					}
					break;
					default:
					{
						content = Localization.Get("skill." + subStr) + ":[size] [/size]";
						switch(counter)
						{
							case 1: 
								val			= (self as ISkillInt1).GetInt1;
								if(upgrade)
									upgradeVal	= (up as ISkillInt1).GetInt1;
							break;
							case 2: 
								val			= (self as ISkillInt2).GetInt2;
								if(upgrade)
									upgradeVal	= (up as ISkillInt2).GetInt2;
							break;
							case 3: 
								val			= (self as ISkillInt3).GetInt3;
								if(upgrade)
									upgradeVal	= (up as ISkillInt3).GetInt3;
							break;
						}

						int delta = upgradeVal - val;
						if(upgrade && delta != 0)
							content += upgradeVal + (delta < 0 ? badColor + "(" : goodColor + "(+") + delta + ")[-]";
						else
							content += val;
					}
					break;
				}

				result += "  " + content;

				++counter;
				if(nextM > 0)
				{
					format	= format.Substring(nextM + 1);
					aIndex	= format.IndexOf('$');
				}
				else
					aIndex = -1;
			}

			return result;
		}
	}

	public abstract class DungeonSkill : AbstractSkill, ISkillUpgradeCount
	{
		public enum ApplyResult
		{
			FollowCharacter,
			MissedMonster,
			HitMonster,
			Failed,
			Success
		}

		protected int							_upgradeCount;

		protected DungeonSkill()
		{
		}

		public int GetUpgradeCount
		{
			get { return _upgradeCount; }
		}

		public int SetUpgradeCount
		{
			set { _upgradeCount = value; }
		}

		/// <summary>
		/// Returns -1 unless a subclass with a range overrides it.
		/// </summary>
		public virtual int GetDistance { get { return -1; } }

		/// <summary>
		/// Defaults to true; DungeonSkillFreeze overrides it to false.
		/// </summary>
		public virtual bool IgnoreStunnedEnemies { get { return true; } }

		public virtual ApplyResult Apply(DungeonCharacter thisChar, DungeonCharacter otherChar)
		{
			return ApplyResult.Failed;
		}

		public override bool CanUpgrade(Player player)
		{
			// The cost plus one must stay below the genius-point maximum, and the cost below
			// MaxGPCost. With a maximum of 4, a cost of 2 can upgrade (3 < 4) but a cost of 3
			// cannot.
			return _gpCost + 1 < player.Geniuspoints.Max && _gpCost < MaxGPCost;
		}

		protected void IncGPCostEveryTwo()
		{
			// The counter is raised first, so the cost goes up on upgrades 2, 4, 6 and so on.
			++_upgradeCount;
			if((_upgradeCount & 1) == 0)
				_gpCost++;
		}

		protected void IncGPCostEveryThree()
		{
			// The cost goes up on upgrades 3, 6, 9 and so on.
			++_upgradeCount;
			if(_upgradeCount % 3 == 0)
				_gpCost++;
		}
	}
}
