/*
 * Base for upgrades a player can take. Each subclass fills its skill, cost and texts in Init,
 * reports through CanApply whether it fits the player, and changes the player in Apply.
 * Skill-based upgrades take their asset name, type and description from the wrapped skill via
 * SetParameters, so Init must assign the skill before calling it.
 */
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;
using System.Linq;
using System.Collections.Generic;

namespace Model.RPG.Characters.Upgrades
{
    public abstract class Upgrade
    {
        protected AbstractSkill _skill;

        public bool _availableOnBossFloorOnly;
        public bool _availableOnBossFloorToo;

        protected string _type;
        protected string _parameters;
        protected string _description;

        public abstract void Init();

        public abstract void Apply(Player player);

        public abstract bool CanApply(Player player);
        /// <summary>
        /// Stays at 99 unless Init lowers it; the add-skill checks compare the player's maximum
        /// Geniuspoints against it.
        /// </summary>
        protected int _gpBaseCost = 99;

        protected Upgrade() // ctor
        {
            /* NOP */
        }

        public virtual string AssetName
        {
            get
            {
                // Upgrades without a skill fall back to an empty name unless they override this.
                return ( _skill != null ) ? _skill.AssetName : string.Empty;
            }
        }

        public AbstractSkill Skill
        {
            get
            {
                return _skill;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of T does not count.
        /// </summary>
        protected static bool IsInSkillList<T>(List<AbstractSkill> skillList) where T : AbstractSkill
        {
            var queryIsSkillInList = from s1 in skillList
                                       where s1.GetType() == typeof(T)
                                       select s1;
            if (queryIsSkillInList.ToList().Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first exact-type match, or null when none is present.
        /// </summary>
        protected static AbstractSkill GetSkillInList<T>(List<AbstractSkill> skillList) where T : AbstractSkill
        {
            var queryIsSkillInList = from s1 in skillList
                                       where s1.GetType() == typeof(T)
                                       select s1;
            if (queryIsSkillInList.ToList().Count > 0)
            {
                return queryIsSkillInList.ToList().First();
            }
            return null;
        }

        public void DoUpgrade(Player player)
        {
            // Needs Init to have run first, since it upgrades the skill that Init created.
            _skill.Upgrade();
        }

        public virtual bool CanUpgrade(Player player)
        {
            return false;
        }

        protected void SetParameters(string upgradetype)
        {
            // For a skill with asset DSWait and type combat, the keys are skill.combat,
            // DSWait.type and DSWait.description; the first two localized texts are joined with no
            // space between them.
            var assetName = AssetName;
            _type = Localization.Get("skill." + upgradetype)
                    + Localization.Get( assetName + ".type" );
            _description = Localization.Get(assetName + ".description");
        }
    }
}
