/*
 * Collects a run's quiz and floor statistics: overall and per-floor question counts, per-card
 * stats, the five quickest and five slowest correct answers, and steps taken. ResetForNewFloor
 * must run before QuestionAsked or AnotherAnimalFreed, because those methods index the per-floor
 * lists with the position it sets. ScoreDataRW stores and restores most of these fields.
 */
using System;
using System.Collections.Generic;
using Model.Quiz;
using QuizSelection = Model.Quiz.QuizSelection;
using Core;

namespace GameData
{
public class ScoreData
{
  public struct QuizcardScore
  {
    public QuizcardId   _cardID;
    public float        _progress;

    public override string ToString()
    {
      return _cardID + " " + _progress;
    }
  }

  public int _questionsAsked;
  public int _questionsCorrect;
  public List<int> _monsterPerFloor = new List<int>();
  public List<int> _scorePerFloor   = new List<int>();
  public List<int> _questionsCorrectPerFloor = new List<int>();
  public List<int> _questionsAskedPerFloor   = new List<int>();

  public Dictionary<QuizcardId, QuizSelection.QuizcardStats> _cardstats = new Dictionary<QuizcardId, QuizSelection.QuizcardStats>();

  /// <summary>
  /// The first table is kept sorted fastest first and the second slowest first. A slot whose card
  /// ID is -1 counts as empty, which is the state ClearScoreData sets.
  /// </summary>
  public QuizcardScore[]  _quickest = new QuizcardScore[5];
  public QuizcardScore[]  _slowest  = new QuizcardScore[5];
  /// <summary>
  /// Holds the player's age when the floor started, until FinalizeScoreData turns it into the
  /// difference.
  /// </summary>
  public int _stepsTaken;
  int _index;

  public ScoreData()
  {
  }

  public void ClearScoreData()
  {
    _questionsAsked = 0;
    _questionsCorrect = 0;

    _monsterPerFloor.Clear();
    _scorePerFloor.Clear();
    _questionsCorrectPerFloor.Clear();
    _questionsAskedPerFloor.Clear();

    _cardstats.Clear();
    for (int i = 0; i < _quickest.Length; ++i)
      _quickest[i]._cardID = new QuizcardId(-1);
    for (int i = 0; i < _slowest.Length; ++i)
      _slowest[i]._cardID = new QuizcardId(-1);
    _stepsTaken = 0;
  }

  public void FinalizeScoreData()
  {
    _stepsTaken = Game.Instance.GetFloorAdapter.GetPlayer.GetDungeonCharacter._age - _stepsTaken; // take into account loading a previous save
  }

  public void ResetForNewFloor(int floorNumber)
  {
    // Pads every per-floor list with zeros up to floorNumber entries, so ResetForNewFloor(3) on
    // empty lists gives three zeros each and _index 2. floorNumber must be at least 1, or the
    // per-floor updates index -1 and throw.
    while (_monsterPerFloor.Count < floorNumber)
    {
      _monsterPerFloor.Add(0);
      _scorePerFloor.Add(0);
      _questionsCorrectPerFloor.Add(0);
      _questionsAskedPerFloor.Add(0);
    }
    if (Game.Instance.GetFloorAdapter.GetPlayer != null)
      _stepsTaken = Game.Instance.GetFloorAdapter.GetPlayer.GetDungeonCharacter._age; // take into account loading a previous save
    else
      _stepsTaken = 2;

    _index = floorNumber - 1;
  }

  public void QuestionAsked(QuizcardId cardId, bool correct, float time)
  {
    if (!_cardstats.ContainsKey(cardId))
    {
      _cardstats.Add(cardId, new QuizSelection.QuizcardStats());
      _cardstats[cardId].cardIndex = cardId;
    }
    ++_questionsAsked;
    ++_questionsAskedPerFloor[_index];
    ++_cardstats[cardId].tested;
    if (correct)
    {
      ++_questionsCorrect;
      ++_questionsCorrectPerFloor[_index];
      ++_cardstats[cardId].correct;
      ++_cardstats[cardId].correctRun;
      // A correct answer clears the card's weight. A wrong one raises it by 1 and ends its correct
      // run.
      _cardstats[cardId].Weight = 0;
    } else
    {
      ++_cardstats[cardId].Weight;
      _cardstats[cardId].correctRun = 0;
    }

    // Only correct answers with a non-negative time are ranked. Insertion shifts later entries
    // down and drops the last one: with quickest times 2.0 and 3.5 filled, 3.0 lands at index 1
    // and 3.5 moves to index 2. An equal time goes after the existing entries because the
    // comparison is strict.
    if (correct && time >= 0)
    {
      for (int i = 0; i < _quickest.Length; ++i)
      {
        if (time < _quickest[i]._progress || (int)_quickest[i]._cardID == -1)
        {
          for (int j = _quickest.Length-1; j >= i+1; --j)
          {
            _quickest[j] = _quickest[j-1];
          }
          _quickest[i]._progress = time;
          _quickest[i]._cardID = cardId;
          break;
        }
      }
      for (int i = 0; i < _slowest.Length; ++i)
      {
        if (time > _slowest[i]._progress || (int)_slowest[i]._cardID == -1)
        {
          for (int j = _slowest.Length-1; j >= i+1; --j)
          {
            _slowest[j] = _slowest[j-1];
          }
          _slowest[i]._progress = time;
          _slowest[i]._cardID = cardId;
          break;
        }
      }
    }
  }

  public void AnotherAnimalFreed(int value)
  {
    ++_monsterPerFloor[_index];
    _scorePerFloor[_index] += value;
  }

  public List<QuizSelection.QuizcardStats> GetQuizcardStatsList()
  {
    List<QuizSelection.QuizcardStats> list = new List<QuizSelection.QuizcardStats>();
    foreach (KeyValuePair<QuizcardId, QuizSelection.QuizcardStats> kvp in _cardstats)
    {
      list.Add(kvp.Value);
    }
    return list;
  }
}
}
