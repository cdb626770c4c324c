/*
 * Builds one instance of each Upgrade subclass by reflection and indexes them by runtime type
 * name. It then runs Init on every one, which is what gives each its skill, costs and texts.
 * ResetAllUpgrades repeats that step, so every add-skill upgrade gets a fresh skill object at base
 * values.
 */
using System.Collections.Generic;
using Model.RPG.Characters;

namespace Model.RPG.Characters.Upgrades
{
    public class UpgradeManager
    {
        private List<Upgrade> _availableUpgrades;

        private Dictionary<string,Upgrade> _upgradesByName = new Dictionary<string, Upgrade>();

        public UpgradeManager()
        {
            if (_availableUpgrades != null)
            {
        	    return;
            }
            _availableUpgrades = Tools.ReflectionSubClassCollector.GetEnumerableOfType< Upgrade >();
            foreach (var u in _availableUpgrades)
            {
        	    // Adding throws if two upgrade types share a simple name.
        	    _upgradesByName.Add(u.GetType().Name, u);
            }
            ResetAllUpgrades();
        }

        public List<Upgrade> AvailableUpgrades
        {
            get
            {
                return _availableUpgrades;
            }
        }

        public Upgrade GetUpgradeByName(string name)
        {
            if (_upgradesByName.ContainsKey(name))
            {
                return _upgradesByName[name];
            }
            return null;
        }

        public void ResetAllUpgrades()
        {
            foreach (var upgrade in _availableUpgrades)
            {
                upgrade.Init();
            }
        }
    }
}
