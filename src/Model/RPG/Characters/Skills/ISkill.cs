namespace Model.RPG.Characters.Skills
{
    // The values a skill keeps in a save game (SkillRWData): which of these a skill implements
    // decides which ints are written and read. Each is a get property and a set property.

    public interface ISkillGPCost
    {
        int GetGPCost { get; }
        int SetGPCost { set; }
    }

    public interface ISkillUpgradeCount
    {
        int GetUpgradeCount { get; }
        int SetUpgradeCount { set; }
    }

    public interface ISkillInt1
    {
        int GetInt1 { get; }
        int SetInt1 { set; }
    }

    public interface ISkillInt2
    {
        int GetInt2 { get; }
        int SetInt2 { set; }
    }

    public interface ISkillInt3
    {
        int GetInt3 { get; }
        int SetInt3 { set; }
    }
}
