/*
 * Holds one instance of each skill subclass found by reflection and looks them up by their runtime
 * type name; every lookup hands out that shared instance, not a new one.
 */
using System.Collections.Generic;

namespace Model.RPG.Characters.Skills
{
    public class SkillManager
    {
        private List<AbstractSkill> _availableSkills;
    	private Dictionary<string,AbstractSkill> _skillsByName = new Dictionary<string, AbstractSkill>();

        public SkillManager()
        {
            _availableSkills = Tools.ReflectionSubClassCollector.GetEnumerableOfType< AbstractSkill >();
            foreach (var s in _availableSkills)
            {
        	    // Dictionary.Add throws if two skill types share a simple name, even when they sit
        	    // in different namespaces.
        	    _skillsByName.Add( s.GetType().Name, s );
            }
        }

        public List<AbstractSkill> AvailableSkills
        {
            get
            {
                return _availableSkills;
            }
        }

        public AbstractSkill GetSkillByName(string name)
        {
            if (_skillsByName.ContainsKey(name))
            {
                return _skillsByName[name];
            }
            // Unknown names give null, so callers must check the result.
            return null;
        }
    }
}
