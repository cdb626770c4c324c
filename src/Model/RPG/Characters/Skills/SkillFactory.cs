namespace Model.RPG.Characters.Skills
{
    /// <summary>
    /// Creates Instance of CharacterSkills based on their ID
    /// </summary>
    public class SkillFactory
    {
        public SkillFactory()
        {
        }

        /// <summary>
        /// Creates the skill.
        /// </summary>
        /// <returns>The skill.</returns>
        /// <param name="skillId">Skill identifier.</param>
        public static AbstractSkill CreateSkill(string skillId)
        {
            // Returns the shared registered instance, not a new one, or null for an unknown id.
            return MasterManager.Skills.GetSkillByName(skillId);
        }
    }
}
