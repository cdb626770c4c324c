/*
 * Forwards save-slot requests to one GameData instance and always passes the global floor adapter.
 * Loading takes two steps. LoadSaveGame first decodes the slot file, then resumes through
 * MasterManager.GameData, which rebuilds the floor and hands the loaded settings to the live game
 * settings. Either step failing returns false.
 */
using UnityEngine;
using Common;
using QRDebug = Common.QRDebug;
using Core;
using Adapter;
using Model.Dungeon;
using Model.Quiz;
using Tools;
using Tools.IO;

namespace GameData
{
public class GameDataManager
{
  private GameData _gameData = new GameData();

  public ScoreData ScoreData { get { return _gameData.ScoreData; } }
  public string PackageID { get { return _gameData.GetPackageId; } }

  public void OnStartGameCopySettings(Game.Settings settings)
  {
    _gameData.SetSettings = settings;
    _gameData.ClearGameData();
  }

  /// <summary>
  /// This call or GetGameSlotPackageID sets the file path that LoadSaveGame reads, so one of them
  /// should run for the same slot before loading.
  /// </summary>
  public bool CheckGameSlotReady(int gameSlotIndex)
  {
    return _gameData.ExistsGameData(gameSlotIndex);
  }

  public string GetGameSlotPackageID(int gameSlotIndex)
  {
    return _gameData.GetGameDataPackageID(gameSlotIndex);
  }

  public bool CheckResumeGame(ref Game.Settings settings, int gameSlotIndex)
  {
    if (_gameData.InitGameData(MasterAdapter.FloorAdapter))
    {
      QRDebug.ScreenMessageQueue.LogMessage("Run game from restored game data slot #" + gameSlotIndex + ".");
      settings = _gameData.GetSettings;
      return true;
    }
    return false;
  }

  public void DeleteSaveGame(int gameSlotIndex)
  {
    _gameData.DeleteGameData(gameSlotIndex);
  }

  public void SaveCurrentGame(int gameSlotIndex)
  {
    _gameData.SaveGameData(MasterAdapter.FloorAdapter, gameSlotIndex);
  }

  public bool LoadSaveGame(int gameSlotIndex)
  {
    if (!_gameData.LoadGameData(MasterAdapter.FloorAdapter, gameSlotIndex))
    {
      QRDebug.ScreenMessageQueue.LogMessage("failed to load data slot #" + gameSlotIndex + ".");
      return false;
    }

    // playerType and quiz settings loaded from file
    if (!MasterManager.GameData.CheckResumeGame(ref Game.Instance._settings, gameSlotIndex))
    {
      QRDebug.ScreenMessageQueue.LogMessage("corrupt data slot #" + gameSlotIndex + ".");
      return false;
    }

    return true;
  }

}
}
