/*
 * Saves and restores one game slot as two encoded files under the persistent data folder. The main
 * file holds the version, settings, score, player, floor and package data, and a small companion
 * file holds only the quiz dictionary identifier. Writes fill a big-endian memory stream in a
 * fixed section order, and the matching reads replay that order, checking string markers between
 * sections. The stream is then encoded with a seed taken from the main file's last-write time.
 * CreatePathRestoreIfNonExists must run before any file access because it sets the slot's paths,
 * and a successful load must come before InitGameData, which rebuilds the floor from the parsed
 * data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using MathExtension;
using Common;
using QRDebug = Common.QRDebug;
using Model.RPG.Items;
using Model.Dungeon;
using Core;
using Adapter;
using Adapter.Floors;
using Tools.IO;
using Model.RPG.Characters;
using Model.Quiz;
using Adapter.Characters;
using Model.RPG.Characters.Skills;
using Tools;
using Model.RPG.Characters.Upgrades;

namespace GameData
{
public class GameData
{
  /// <summary>
  /// Each section begins with one of these markers, and the matching Read method checks for the
  /// same string, so a stream that has slipped out of step fails at the next section.
  /// </summary>
  const string FloorSettingsMarker = "cfs>";
  const string GameSettingsMarker = "cgs>";
  const string ScoreDataMarker = "csd>";
  const string FloorDataMarker = "cfd>";
  const string PackageDataMarker = "cpd>";

  /// <summary>
  /// Written at the head of every save. ReadGameData parses only a file whose major equals this
  /// value, and it passes the minor down to the player and floor readers.
  /// </summary>
  public const ushort _versionMajor = 16;
  public const ushort _versionMinor = 4096;

  List<DungeonCharacter>  _friends      = new List<DungeonCharacter>();
  List<FloorData>         _floorDataList= new List<FloorData>();
  DungeonCharacter        _player       = null;
  int                     _slotNumber   = 0;
  /// <summary>
  /// Floor number from the last read or write. Zero means there is no usable data, and InitGameData
  /// refuses to run until it is positive.
  /// </summary>
  int                     _rwFloorNumber= 0;
  string                  _pathRestore  = null;
  /// <summary>
  /// Full path of the main save file, set by CreatePathRestoreIfNonExists. Its timestamp also feeds
  /// the encoding seed for both files.
  /// </summary>
  string                  _filenameBySlotIndex  = null;
  ScoreData               _scoreData = new ScoreData();
  string                  _packageID = null;
  int                     _packageDifficulty = 0;

  public DungeonCharacter Player{ get { return _player; } }
  public int SaveSlotNumber{ get { return _slotNumber; } }
  public bool IsFloorNumberOK{ get { return _rwFloorNumber > 0; } }
  public ScoreData ScoreData { get { return _scoreData; } }
  public string GetPackageId { get { return _packageID; } }
  public int GetPackageDifficulty { get { return _packageDifficulty; } }

  /// <summary>
  /// Both properties go straight to the global game settings, so reads and writes here act on the
  /// live settings and not on a field of this class.
  /// </summary>
  public Game.Settings SetSettings { set { Game.Instance._settings = value; } }
  public Game.Settings GetSettings { get { return Game.Instance._settings; } }

  public bool ExistsGameData(int slotIndex)
  {
    // Sets the slot paths as a side effect, and LoadGameData later depends on them. Any exception
    // is logged and reported as no save.
    try
    {
      CreatePathRestoreIfNonExists(slotIndex);
      return File.Exists(_filenameBySlotIndex);
    }
    catch(Exception e){ QRDebug.ScreenMessageQueue.LogMessage(e.Message + "\n" + e.StackTrace); }
    return false;
  }

  private string GetGameDataExtended()
  {
    string fileName = Path.GetFileName(_filenameBySlotIndex);
    // Swaps everything before the first dot for "ext", so "progress.en.0.dgp" becomes
    // "ext.en.0.dgp" in the same folder, keeping the slot and language of the main file.
    fileName = "ext" + fileName.Substring(fileName.IndexOf('.'));
    return Path.Combine(_pathRestore, fileName);
  }
  public string GetGameDataPackageID(int slotIndex)
  {
    string resID = string.Empty;
    try
    {
      CreatePathRestoreIfNonExists(slotIndex);
      int[] decodedPackage;
      // The companion file is decoded with the seed taken from the main file's timestamp, not its
      // own.
      int seed = SeedFromSlotFileTime();
      DecoderEncoder.Decode(GetGameDataExtended(), out decodedPackage, null, seed);

      // Decode yields ints, 4 bytes each. Writing them back big-endian rebuilds the byte stream,
      // which is then rewound and parsed with typed reads.
      var ms = new MemoryStream(4*decodedPackage.Length);// make big enough
      using (var writer = new BigEndianWriter(ms))
      {
        for (int i = 0; i < decodedPackage.Length; ++i)
          writer.Write(decodedPackage[i]);
        ms.Flush();
        ms.Seek(0, SeekOrigin.Begin);

        using (var reader = new BigEndianReader(ms))
        {
          // The companion file holds just this one string.
          resID = reader.ReadString();
        }
      }
    
      ms.Close();
      QRDebug.ScreenMessageQueue.LogMessage("Load game ext data " + slotIndex + " success (" + resID + ").");
      return resID;
    }
    catch (Exception e)
    {
      // On any failure only the companion file is deleted and the empty string is returned. The
      // main save is left in place.
      if (File.Exists(GetGameDataExtended()))
        File.Delete(GetGameDataExtended()); // delete corrupt file
      QRDebug.ScreenMessageQueue.LogMessage("Load game ext data " + slotIndex + " error:\n" + e.Message + "\n" + e.StackTrace);
    }
    return resID;
  }

  public void DeleteGameData(int slotIndex)
  {
    try
    {
      // Removes the companion file before the main one. An exception is logged and skips any
      // deletion still pending.
      CreatePathRestoreIfNonExists(slotIndex);
      string ext = GetGameDataExtended();
      if (File.Exists(ext))
        File.Delete(ext);
      if (File.Exists(_filenameBySlotIndex))
        File.Delete(_filenameBySlotIndex);
    }
    catch (Exception e)
    {
      QRDebug.ScreenMessageQueue.LogMessage(e.Message + "\n" + e.StackTrace);
    }
  }

  /// <summary>
  /// Relies on _filenameBySlotIndex having been set by an earlier path-setting call for this slot,
  /// such as ExistsGameData. The slotIndex argument is used only in log text.
  /// </summary>
  public bool LoadGameData(DungeonFloorAdapter floorAdapter, int slotIndex)
  {
    try
    {
      int[] decodedPackage;
      int seed = SeedFromSlotFileTime();
      DecoderEncoder.Decode(_filenameBySlotIndex, out decodedPackage, null, seed);

      var ms = new MemoryStream(4*decodedPackage.Length);// make big enough
      using (var writer = new BigEndianWriter(ms))
      {
        for (int i = 0; i < decodedPackage.Length; ++i)
          writer.Write(decodedPackage[i]);
        ms.Flush();
        ms.Seek(0, SeekOrigin.Begin);

        using (var reader = new BigEndianReader(ms))
        {
          // ReadGameData clears the held data and parses every section. Any exception it throws
          // lands in the catch below.
          ReadGameData(reader, floorAdapter);
        }
      }
    
      ms.Close();
      QRDebug.ScreenMessageQueue.LogMessage("Load game data " + slotIndex + " success.");
      return true;
    }
    catch (Exception e)
    {
      // A failed read deletes the main file, so ExistsGameData then reports no save for the slot.
      if (File.Exists(_filenameBySlotIndex))
        File.Delete(_filenameBySlotIndex); // delete corrupt file
      QRDebug.ScreenMessageQueue.LogMessage("Load game data " + slotIndex + " error:\n" + e.Message + "\n" + e.StackTrace);
    }

    return false;
  }

  int SeedFromSlotFileTime()
  {
    // The seed uses the local last-write time down to the minute and ignores seconds. The int
    // arithmetic is unchecked by default, so large intermediate values wrap, but the same
    // timestamp always gives the same seed. Touching or rewriting the main file changes the seed
    // needed for both files.
    DateTime d = File.GetLastWriteTime(_filenameBySlotIndex);
    // The division by 4 merges neighbouring minutes. For example, if the bracketed sum comes to
    // 400, 401, 402 or 403, each gives 100 * 11 = 1100.
    return ((( (d.Year*12071 + d.DayOfYear)*1013 + d.Hour)*97 + d.Minute)/4)*11;
  }
  public void SaveGameData(DungeonFloorAdapter floorAdapter, int slotIndex)
  {
    try
    {
      CreatePathRestoreIfNonExists(slotIndex);
      int seed;
      using (var ms = new MemoryStream(1024*1024))
      {
        using (var writer = new BigEndianWriter(ms))
        {
          WriteGameData(writer, floorAdapter);
          // Creating the file sets its last-write time, which the next line turns into the seed.
          // The data was already built in memory before this step.
          File.Create(_filenameBySlotIndex).Close(); // touch
          seed = SeedFromSlotFileTime();
          DecoderEncoder.Encode(ms, _filenameBySlotIndex, floorAdapter._dungeonFloor._map._rand, seed);
          ms.Close();
        }
      }

      using (var ms = new MemoryStream(1024*1024))
      {
        using (var writer = new BigEndianWriter(ms))
        {
          // The companion file gets only the quiz dictionary identifier. It is encoded with the
          // same seed as the main file, which lets GetGameDataPackageID decode it.
          writer.Write(MasterManager.Quiz.GetDictionaryIdentifier);
          DecoderEncoder.Encode(ms, GetGameDataExtended(), floorAdapter._dungeonFloor._map._rand, seed);
          ms.Close();
        }
      }
      QRDebug.ScreenMessageQueue.LogMessage("Save game data " + slotIndex + " success.");
    }
    catch (Exception e)
    {
      // Any failure, including one while writing the companion file, deletes the main file, so a
      // half-written save is not reported as existing.
      if (File.Exists(_filenameBySlotIndex))
        File.Delete(_filenameBySlotIndex); // delete corrupt file
      QRDebug.ScreenMessageQueue.LogMessage("Save game data " + slotIndex + " error:\n" + e.Message + "\n" + e.StackTrace);
    }
  }

  /// <summary>
  /// Resets what a read fills in. ReadGameData calls this before parsing, so the floor list never
  /// keeps an entry from an earlier load. The package ID stays "*" until ReadPackageData overwrites
  /// it.
  /// </summary>
  public void ClearGameData()
  {
    _floorDataList.Clear();
    _friends.Clear();
    _player = null;
    _rwFloorNumber = 0;
    _packageID = "*";
  }

  /// <summary>
  /// Needs a prior successful LoadGameData, which sets the floor number and leaves exactly one
  /// FloorData in the list. That entry is restored onto the adapter together with the loaded
  /// player. Without a floor number it returns false and leaves the floor untouched.
  /// </summary>
  public bool InitGameData(DungeonFloorAdapter floorAdapter)
  {
    if (!IsFloorNumberOK)
    {
      return false;
    }

    DungeonFloor floor = floorAdapter._dungeonFloor;

    floor._currentFloor = _rwFloorNumber;
    int floorIdx = 0; // single floor
    {
      FloorData fdata = _floorDataList[floorIdx];
      fdata.RestoreFloorData(floorAdapter, _player);
      return fdata.IsValid;
    }
  }

  void CreatePathRestoreIfNonExists(int slotIndex)
  {
    _slotNumber = slotIndex;

    // Save files are kept per language. With language "en" and slot 2, the file is
    // GameData/progress.en.2.dgp under the persistent data path.
    _pathRestore = Path.Combine(Application.persistentDataPath, "GameData");

    string language = GamePrefs.GetString("Language", string.Empty);
    _filenameBySlotIndex = Path.Combine(_pathRestore, "progress." + language + "." + _slotNumber + ".dgp");
    if (!Directory.Exists(_pathRestore))
      Directory.CreateDirectory(_pathRestore);
    string logsPath = Path.Combine(Application.persistentDataPath, "Logs");
    if (!Directory.Exists(logsPath))
      Directory.CreateDirectory(logsPath);
  }

  void WriteGameData(BigEndianWriter writer, DungeonFloorAdapter floorAdapter)
  {
    // The header is the major then the minor as two 16-bit values, and ReadGameData reads them
    // before anything else.
    writer.Write(_versionMajor);
    writer.Write(_versionMinor);

    WriteGameDataBinary(writer, floorAdapter);
  }

  void ReadGameData(BigEndianReader reader, DungeonFloorAdapter floorAdapter)
  {
    ushort versionMajor = reader.ReadUInt16();
    ushort versionMinor = reader.ReadUInt16();

    // A newer major is refused here, and an older one falls to the default case and is refused
    // too. Both exceptions reach LoadGameData's catch, which deletes the file.
    if (versionMajor > _versionMajor)
      throw new Exception("Game Data version mismatch!");

    ClearGameData();

    switch (versionMajor)
    {
      case _versionMajor:
        ReadGameDataBinary(reader, floorAdapter, versionMinor);
        break;

      default:
        throw new Exception("Game Data version not supported!");
    }
  }

  void WriteGameDataBinary(BigEndianWriter writer, DungeonFloorAdapter floorAdapter)
  {
    // Records the floor being saved. The same number is written again as the last field of the
    // stream.
    _rwFloorNumber = floorAdapter._dungeonFloor._currentFloor;

    // The writes below must match ReadGameDataBinary field for field: difficulty, floor, floor
    // settings, game settings, score, player, floor data, package, then the trailing floor number.
    writer.Write(GetSettings._difficultyIndex);

    writer.Write(floorAdapter._dungeonFloor._currentFloor);
    WriteFloorSettings(writer);
    WriteGameSettings(writer);
    WriteScoreData(writer);
    WritePlayerData(writer, floorAdapter);
    WriteFloorData(writer);
    WritePackageData(writer);

    writer.Write(_rwFloorNumber);
  }

  void ReadGameDataBinary(BigEndianReader reader, DungeonFloorAdapter floorAdapter, int versionMinor)
  {
    GetSettings._difficultyIndex = reader.ReadInt32();

    floorAdapter._dungeonFloor._currentFloor = reader.ReadInt32();
    ReadFloorSettings(reader);
    ReadGameSettings(reader);
    ReadScoreData(reader);
    ReadPlayerData(reader, versionMinor);
    ReadFloorData(reader, versionMinor);
    ReadPackageData(reader);

    // The trailing number is read to consume it and is then replaced by the floor read at the
    // start. On save both fields hold the same value.
    _rwFloorNumber = reader.ReadInt32();
    _rwFloorNumber = floorAdapter._dungeonFloor._currentFloor;
  }

  void WriteScoreData(BigEndianWriter writer)
  {
    writer.WriteString(ScoreDataMarker);
    ScoreDataRW.WriteScoreData(writer, _scoreData);
  }

  void ReadScoreData(BigEndianReader reader)
  {
    reader.ReadAndCheckString(ScoreDataMarker);
    ScoreDataRW.ReadScoreData(reader, ref _scoreData);
  }

  void WriteFloorSettings(BigEndianWriter writer)
  {
    writer.WriteString(FloorSettingsMarker);
    // store the current floor settings for reloading the game
    DungeonFloorSettings settings = Game.Instance.CurrentFloorSettings;

    writer.Write(settings.hasLimit);
    writer.Write(settings.exit.x);
    writer.Write(settings.exit.y);
    writer.Write(settings.PlayerFreeSpace);
    writer.Write(settings.currentNumChest);
    // A null population is stored as count 0, which reads back as an empty population.
    int len = (settings.CurrentPopulation == null) ? 0 : settings.CurrentPopulation.Count;
    writer.Write(len);
    if (len != 0)
    {
      foreach (var kvp in settings.CurrentPopulation)
      {
        writer.Write(kvp.Key);
        writer.Write(kvp.Value);
      }
    }
  }

  void ReadFloorSettings(BigEndianReader reader)
  {
    reader.ReadAndCheckString(FloorSettingsMarker);
    // Init runs before the stored fields are applied, so anything not stored here keeps whatever
    // Init sets.
    DungeonFloorSettings settings = Game.Instance.CurrentFloorSettings;
    settings.Init();

    settings.hasLimit = reader.ReadBoolean();
    settings.exit.x = reader.ReadInt32();
    settings.exit.y = reader.ReadInt32();
    settings.PlayerFreeSpace = reader.ReadInt32();
    settings.currentNumChest = reader.ReadInt32();
    int len = reader.ReadInt32();
    // When the live settings have no population map, the stored entries are still read and dropped
    // so the reader reaches the next marker. The mismatch is logged, not thrown.
    if (settings.CurrentPopulation != null)
    {
      settings.CurrentPopulation.Clear();
      for (int i = 0; i < len; ++i)
      {
        string key = reader.ReadString();
        int count = reader.ReadInt32();
        settings.CurrentPopulation.Add(key, count);
      }
    }
    else
    if (len != 0)
    {
      QRDebug.ScreenMessageQueue.LogException(new Exception("population found in an empty floor."));
      for (int i = 0; i < len; ++i)
      {
        reader.ReadString();
        reader.ReadInt32();
      }
    }
  }

  void WriteGameSettings(BigEndianWriter writer)
  {
    writer.WriteString(GameSettingsMarker);
    // Player type is stored as its int value and cast back on read. The four floats follow in a
    // fixed order.
    writer.Write((int)GetSettings._playerType);
    writer.Write(GetSettings._quizAnswerDelayTime);
    writer.Write(GetSettings._quizAnswerDelayMinTime);
    writer.Write(GetSettings._quizFirstTestDelayScale);
    writer.Write(GetSettings._delayTimeForInfo);
  }

  void ReadGameSettings(BigEndianReader reader)
  {
    reader.ReadAndCheckString(GameSettingsMarker);
    GetSettings._playerType = (Game.Settings.PlayerType)reader.ReadInt32();
    GetSettings._quizAnswerDelayTime = reader.ReadSingle();
    GetSettings._quizAnswerDelayMinTime = reader.ReadSingle();
    GetSettings._quizFirstTestDelayScale = reader.ReadSingle();
    GetSettings._delayTimeForInfo = reader.ReadSingle();
  }

  void WriteDungeonPlayerData(BigEndianWriter writer, DungeonCharacter dungeonPlayer)
  {
    CharacterRWData.WritePlayerData(writer, dungeonPlayer);
  }

  DungeonCharacter ReadDungeonPlayerData(BigEndianReader reader, int versionMinor)
  {
    return CharacterRWData.ReadPlayerData(reader, versionMinor);
  }
  
  void WritePlayerData(BigEndianWriter writer, DungeonFloorAdapter floorAdapter)
  {
    // Saving also caches the current player in _player.
    _player = floorAdapter.GetPlayer.GetDungeonCharacter;
    WriteDungeonPlayerData(writer, _player);
  }

  void ReadPlayerData(BigEndianReader reader, int versionMinor)
  {
    _player = ReadDungeonPlayerData(reader, versionMinor);
  }

  void WritePackageData(BigEndianWriter writer)
  {
    writer.WriteString(PackageDataMarker);
    // The same identifier is also written to the companion file, so it can be read without
    // decoding the main save.
    string resID = MasterManager.Quiz.GetDictionaryIdentifier;
    writer.Write(resID);
  }

  void ReadPackageData(BigEndianReader reader)
  {
    reader.ReadAndCheckString(PackageDataMarker);
    _packageID = reader.ReadString();
  }

  void WriteFloorData(BigEndianWriter writer)
  {
    writer.WriteString(FloorDataMarker);

    // A fresh FloorData captures the current floor state through StoreFloorData. Nothing from
    // _floorDataList is written.
    FloorData fdata = new FloorData();
    fdata.StoreFloorData();
    fdata.WriteFloorData(writer);
  }


  void ReadFloorData(BigEndianReader reader, int versionMinor)
  {
    reader.ReadAndCheckString(FloorDataMarker);

    FloorData fdata = new FloorData();
    fdata.ReadFloorDataFromFile(reader, versionMinor);
    // The list ends with exactly this one entry, which InitGameData reads at index 0.
    _floorDataList.Clear();
    _floorDataList.Add(fdata);
  }

}
}
