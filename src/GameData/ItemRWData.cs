/*
 * Serialises one item as a marker, template ID, field count, level and map position, and reads it
 * back into a new Item built from the template pool. An item with no dungeon position is written
 * at (-1, -1).
 */
using MathExtension;
using Tools.IO;
using Tools;
using Model.RPG.Items;
using Model.Dungeon;

namespace GameData
{
public static class ItemRWData
{
  public const string ItemMarker = "itm>";

  public static void WriteItemData(BigEndianWriter writer, Item item)
  {
    WriteItemData(writer, item, new int2(-1, -1));
  }

  public static void WriteItemData(BigEndianWriter writer, DungeonItem dungeonItem)
  {
    WriteItemData(writer, dungeonItem._item, dungeonItem._position);
  }

  static void WriteItemData(BigEndianWriter writer, Item item, int2 position)
  {
    writer.WriteString(ItemMarker);
    // A null item writes only the marker and a null ID. ReadItemData then returns null and leaves
    // position unchanged.
    if (item == null)
    {
      writer.Write(UniqueID.Null);
      return;
    }

    writer.Write(item._template._uniqueID);
    // This field count is read back as dataNumber. Values above 6 make the reader skip the extra
    // ints that follow the position.
    writer.Write(6);
    writer.Write(item._level);

    writer.Write(position.x);
    writer.Write(position.y);
  }

  public static Item ReadItemData(BigEndianReader reader, int versionMinor, ref int2 position)
  {
    reader.ReadAndCheckString(ItemMarker);
    UniqueID uid = reader.ReadUniqueID();
    if (uid == UniqueID.Null)
    {
      return null;
    }

    int dataNumber = reader.ReadInt32();
    int level = reader.ReadInt32();

    position.x = reader.ReadInt32();
    position.y = reader.ReadInt32();

    for (; dataNumber > 6; --dataNumber) 
    {
      reader.ReadInt32(); // future proofing
    }

    ItemTemplate template = TemplatePoolData.FindItem(uid);
    return new Item(template) { _level = level };
  }
}
}
