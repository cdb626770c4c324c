/*
 * Writes and reads a ScoreData as a fixed run of big-endian ints: steps, totals, four
 * count-prefixed per-floor lists, then the card stats. The quickest and slowest tables are not
 * stored, so after a read they hold the empty state set by ClearScoreData.
 */
using System.Collections.Generic;
using Tools.IO;
using Model.Quiz;
using QuizSelection = Model.Quiz.QuizSelection;

namespace GameData
{
public static class ScoreDataRW
{
  public static void WriteScoreData(BigEndianWriter writer, ScoreData scoreData)
  {
    writer.Write(scoreData._stepsTaken);
    writer.Write(scoreData._questionsAsked);
    writer.Write(scoreData._questionsCorrect);
    WriteListInt(writer, scoreData._scorePerFloor);
    WriteListInt(writer, scoreData._monsterPerFloor);
    WriteListInt(writer, scoreData._questionsCorrectPerFloor);
    WriteListInt(writer, scoreData._questionsAskedPerFloor);
    WriteDictionaryStats(writer, scoreData._cardstats);
  }

  public static void ReadScoreData(BigEndianReader reader, ref ScoreData scoreData)
  {
    // Clearing first matters because ReadListInt and ReadDictionaryStats append. Without it,
    // restored values would follow the old ones, and repeated card IDs would make Dictionary.Add
    // throw.
    scoreData.ClearScoreData();
    scoreData._stepsTaken = reader.ReadInt32();
    scoreData._questionsAsked = reader.ReadInt32();
    scoreData._questionsCorrect = reader.ReadInt32();
    ReadListInt(reader, ref scoreData._scorePerFloor);
    ReadListInt(reader, ref scoreData._monsterPerFloor);
    ReadListInt(reader, ref scoreData._questionsCorrectPerFloor);
    ReadListInt(reader, ref scoreData._questionsAskedPerFloor);
    ReadDictionaryStats(reader, ref scoreData._cardstats);
  }

  static void WriteListInt(BigEndianWriter writer, List<int> list)
  {
    int cnt = list.Count;
    writer.Write(cnt);
    for (int i = 0; i < cnt; ++i)
    {
      writer.Write(list[i]);
    }
  }

  static void ReadListInt(BigEndianReader reader, ref List<int> list)
  {
    int cnt = reader.ReadInt32();
    // Setting Capacity below the current Count throws, which the earlier clear rules out. A
    // negative count from a damaged stream also throws here.
    list.Capacity = cnt;
    for (int i = 0; i < cnt; ++i)
    {
      list.Add(reader.ReadInt32());
    }
  }

  static void WriteDictionaryStats(BigEndianWriter writer, Dictionary<QuizcardId, QuizSelection.QuizcardStats> dict)
  {
    int cnt = dict.Count;
    writer.Write(cnt);
    foreach(var item in dict)
    {
      QuizSelection.QuizcardStats cstat = item.Value;
      // Each card takes five ints in this order, and the read side rebuilds the dictionary key
      // from cardIndex.
      writer.Write((int)cstat.cardIndex);
      writer.Write(cstat.tested);
      writer.Write(cstat.correct);
      writer.Write(cstat.correctRun);
      writer.Write(cstat.Weight);
    }
  }

  static void ReadDictionaryStats(BigEndianReader reader, ref Dictionary<QuizcardId, QuizSelection.QuizcardStats> dict)
  {
    int cnt = reader.ReadInt32();
    for (int i = 0; i < cnt; ++i)
    {
      QuizSelection.QuizcardStats cstat = new QuizSelection.QuizcardStats();
      cstat.cardIndex = new QuizcardId(reader.ReadInt32());
      cstat.tested = reader.ReadInt32();
      cstat.correct = reader.ReadInt32();
      cstat.correctRun = reader.ReadInt32();
      cstat.Weight = reader.ReadInt32();
      dict.Add(cstat.cardIndex, cstat);
    }
  }
}
}
