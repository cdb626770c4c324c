/*
 * Saves a player's dungeon and question skills as count-prefixed lists of asset names plus skill
 * fields. It restores them by finding the available upgrade with the same asset name, filling its
 * skill's fields and applying it to the player. Which fields exist depends on the interfaces the
 * skill implements, and the write and read sides check the same interfaces in the same order so
 * the stream stays aligned.
 */
using System;
using System.Collections.Generic;
using Tools.IO;
using Tools;
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;
using Model.RPG.Characters.Upgrades;

namespace GameData
{
public static class SkillRWData
{
  public static void WriteSkillData(BigEndianWriter writer, Player player)
  {
    WriteSkillList(writer, player._dungeonSkills);
    WriteSkillList(writer, player._questionSkills);
  }

  public static void ReadSkillData(BigEndianReader reader, ref Player player)
  {
    ReadSkillList(reader, ref player);
    // Both lists are read by the same routine, so where each restored skill ends up is left to
    // Upgrade.Apply.
    ReadSkillList(reader, ref player);
  }

  static void WriteSkillList(BigEndianWriter writer, List<AbstractSkill> skills)
  {
    writer.Write(skills.Count);
    foreach (var skill in skills)
    {
      writer.Write(skill.AssetName);
      WriteSkillData(writer, skill);
    }
  }

  static void ReadSkillList(BigEndianReader reader, ref Player player)
  {
    int count = reader.ReadInt32();
    for (int i = 0; i < count; ++i)
    {
      string skillAssetName = reader.ReadString();
      // An asset name with no matching upgrade gives null, and the next call then throws on
      // upgrade.Skill, ending the read.
      Upgrade upgrade = GetUpgradeBySkillAssetName(skillAssetName);
      ReadSkillData(reader, ref upgrade);
      upgrade.Apply(player);
    }
  }

  static void WriteSkillData(BigEndianWriter writer, AbstractSkill skill)
  {
    ISkillGPCost gpCost = skill;
    if(gpCost!=null)
      writer.Write(gpCost.GetGPCost);
    ISkillUpgradeCount upgradeCount = skill as ISkillUpgradeCount;
    // The extra ints are stored only when the skill has an upgrade count, so a skill with
    // ISkillInt1 but no upgrade count stores none of them.
    if (upgradeCount != null)
    {
      writer.Write(upgradeCount.GetUpgradeCount);
      ISkillInt1 int1 = skill as ISkillInt1;
      if (int1 != null)
        writer.Write(int1.GetInt1);
      ISkillInt2 int2 = skill as ISkillInt2;
      if (int2 != null)
        writer.Write(int2.GetInt2);
      ISkillInt3 int3 = skill as ISkillInt3;
      if (int3 != null)
        writer.Write(int3.GetInt3);
    }
  }

  static void ReadSkillData(BigEndianReader reader, ref Upgrade upgrade)
  {
    AbstractSkill skill = upgrade.Skill;
    ISkillGPCost gpCost = skill;
    if(gpCost!=null)
      gpCost.SetGPCost = reader.ReadInt32();
    ISkillUpgradeCount upgradeCount = skill as ISkillUpgradeCount;
    if (upgradeCount != null)
    {
      upgradeCount.SetUpgradeCount = reader.ReadInt32();
      ISkillInt1 int1 = skill as ISkillInt1;
      if (int1 != null)
        int1.SetInt1 = reader.ReadInt32();
      ISkillInt2 int2 = skill as ISkillInt2;
      if (int2 != null)
        int2.SetInt2 = reader.ReadInt32();
      ISkillInt3 int3 = skill as ISkillInt3;
      if (int3 != null)
        int3.SetInt3 = reader.ReadInt32();
    }
  }

  static Upgrade GetUpgradeBySkillAssetName(string assetName)
  {
    foreach (Upgrade up in MasterManager.Upgrades.AvailableUpgrades)
    {
      if (up.AssetName == assetName)
        return up;
    }
    return null;
  }

}
}
