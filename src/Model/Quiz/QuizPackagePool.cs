/*
 * Keeps per-package play data in memory and saves it to one encoded progress file, along with a
 * most-recently-played list of at most three packages. The data covers card counts, chosen
 * difficulty, progress and per-difficulty high scores. InitPackagePool loads the file and
 * FinishPackagePool writes it. Between the two, callers go through the Update and Get methods,
 * several of which create a default entry on first access. Each saved record is one string of
 * fields joined by GroupSeparator. On load, records whose first field starts with '[' are read as
 * packages, and the record starting with recentPackListID is read as the recent list.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Tools.IO;
using UnityEngine;

namespace Model.Quiz
{
	public class QuizPackagePool
	{
		/// <summary>
		/// Marker that starts the recent-list record; loading checks only its first character ':'
		/// to tell this record apart from package records, which start with '['.
		/// </summary>
		private const string recentPackListID = ":recentpack:";
		/// <summary>
		/// File name, inside the quiz progress folder, holding every package record and the recent
		/// list.
		/// </summary>
		private const string allProgressFile = "progressal.dgp";

		/// <summary>
		/// Is the character on the keyboard that conceptually 
		/// separates words or larger units into pairs.
		/// http://en.wikipedia.org/wiki/ASCII
		/// </summary>
		public const char GroupSeparator = '\u001D';

		/// <summary>
		/// Is the character on the keyboard that conceptually separates and delimits data filds in pairs.
		/// http://en.wikipedia.org/wiki/ASCII
		/// </summary>
		public const char UnitSeparator = '\u001F';


		private QuizQuizletPackagePool _quizletPackagePool = new QuizQuizletPackagePool();
		public QuizQuizletPackagePool QuizletPackagePool { get { return _quizletPackagePool; } }

		private QuizRemotePackagePool _remotePackagePool = new QuizRemotePackagePool();
		public QuizRemotePackagePool RemotePackagePool { get { return _remotePackagePool; } }

		/// <summary>
		/// Card count per package id; RecentListToString reads it for every recent package, so each
		/// of them needs an entry here.
		/// </summary>
		private Dictionary<string, int> _packagesNumCards = new Dictionary<string, int>();

		private Dictionary<string, int> _packagesDifficulty = new Dictionary<string, int>();
		private Dictionary<string, int> _packagesProgress = new Dictionary<string, int>();
		private Dictionary<string, int> _packageCloudUpdate = new Dictionary<string, int>();
		public Dictionary<string, int> PackageCloudUpdate { get { return _packageCloudUpdate; } }

		/// <summary>
		/// Best score per difficulty for one package; the array length is the number of configured
		/// difficulty settings when the object is built, and indexes outside it throw.
		/// </summary>
		public class HighScore
		{
			public int[] _score;
			public HighScore()
			{
				_score = new int[Core.Game.Instance._settings._difficultySettings.Length];
			}
			/// <summary>
			/// Keeps the higher score and reports the outcome: 1 when the new score beats the
			/// stored one and replaces it, 0 on a tie, -1 when lower. Example: with 50 stored, a
			/// score of 70 stores 70 and returns 1, and a second 70 returns 0.
			/// </summary>
			public int Update(int difficultyIndex, int score)
			{
				if (_score[difficultyIndex] < score)
				{
					_score[difficultyIndex] = score;
					return 1;
				}
				else if (_score[difficultyIndex] == score)
				{
					return 0;
				}
				return -1;
			}

			public int GetHighscore(int difficultyIndex)
			{
				return _score[difficultyIndex];
			}

			/// <summary>
			/// used for serialization
			/// </summary>
			public string AppendHighscore()
			{
				// Every score is prefixed by GroupSeparator, so the result starts with a separator
				// and can be appended straight after the difficulty field; scores [10, 0, 25] give
				// <GS>10<GS>0<GS>25.
				string output = string.Empty;
				for (int i = 0; i < _score.Length; i++)
				{
					output += GroupSeparator + _score[i].ToString();
				}
				return output;
			}
		}
		private Dictionary<string, HighScore> _packagesHighscore = new Dictionary<string, HighScore>();

		private List<string> _recentPackages = new List<string>();
		public List<string> RecentPlayedPackages { get { return _recentPackages; } }

		/// <summary>
		/// The remote pool's language is set before its refresh because that call picks the content
		/// file the refresh reads.
		/// </summary>
		public void RefreshPackagesLists() { _quizletPackagePool.RefreshDownloadedPackagesList(); RemotePackagePool.SetUILanguage(Core.Game.Language); RemotePackagePool.RefreshDownloadedPackagesList(); }

		#region difficulty and progress meta
		public void UpdatePackageNumCards(string packageId, int numCards)
		{
			if (_packagesNumCards.ContainsKey(packageId))
			{
				_packagesNumCards[packageId] = numCards;
			}
			else
			{
				_packagesNumCards.Add(packageId, numCards);
			}
		}

		public int GetPackageNumCards(string packageId)
		{
			if (_packagesNumCards.ContainsKey(packageId))
			{
				return _packagesNumCards[packageId];
			}
			else
			{
				return 0;
			}
		}

		public void UpdatePackageDifficulty(string packageId, int difficultyIndex)
		{
			if (_packagesDifficulty.ContainsKey(packageId))
			{
				_packagesDifficulty[packageId] = difficultyIndex;
			}
			else
			{
				_packagesDifficulty.Add(packageId, difficultyIndex);
			}

		}

		/// <summary>
		/// Reads the stored difficulty into difficultyIndex; when none is stored, the caller's
		/// incoming value is left as is and recorded as the package's difficulty.
		/// </summary>
		public void GetPackageDifficulty(string packageId, ref int difficultyIndex)
		{
			if (_packagesDifficulty.ContainsKey(packageId))
			{
				difficultyIndex = _packagesDifficulty[packageId];
			}
			else
			{
				_packagesDifficulty.Add(packageId, difficultyIndex);
			}
		}

		/// <summary>
		/// Progress defaults to 0 through PackagesProgressCheckInstance.
		/// </summary>
		public void UpdatePackageProgress(string packageId, int progress)
		{
			PackagesProgressCheckInstance(packageId);
			_packagesProgress[packageId] = progress;
		}
		
		/// <summary>
		/// Reading also creates a 0 entry for an unknown package, which makes that package part of
		/// the next save.
		/// </summary>
		public int GetPackageProgress(string packageId)
		{
			PackagesProgressCheckInstance(packageId);
			return _packagesProgress[packageId];
		}
		private void PackagesProgressCheckInstance(string packageId)
		{
			if (!_packagesProgress.ContainsKey(packageId))
			{
				_packagesProgress.Add(packageId, 0);
			}
		}

		/// <summary>
		/// Returns HighScore.Update's 1/0/-1 result, creating an all-zero HighScore for the package
		/// first if needed.
		/// </summary>
		public int UpdatePackageScore(string packageId, int difficultyIndex, int score)
		{
			PackagesHighscoreCheckInstance(packageId);
			return _packagesHighscore[packageId].Update(difficultyIndex, score);
		}
		public int GetPackageScore(string packageId, int difficultyIndex)
		{
			PackagesHighscoreCheckInstance(packageId);
			return _packagesHighscore[packageId]._score[difficultyIndex];
		}
		private void PackagesHighscoreCheckInstance(string packageId)
		{
			if (!_packagesHighscore.ContainsKey(packageId))
			{
				_packagesHighscore.Add(packageId, new HighScore());
			}
		}
		#endregion // difficulty and progress meta

		/// <summary>
		/// Moves packageID to the front of the list and ignores the tutorial package. Example:
		/// [A,B,C] then D gives [D,A,B]; [A,B,C] then B gives [B,A,C].
		/// </summary>
		public void UpdateRecentList(string packageID)
		{
			if (packageID == Core.Game.Instance._tutorialPackage) return;
			foreach (var item in _recentPackages)
			{
				if (item == packageID)
				{
					//remove iffff is in 
					_recentPackages.Remove(item);
					// Leaving the loop right after Remove is required, since continuing to
					// enumerate a modified List throws.
					break;
				}
			}
			// Only true when the id was not found, so dropping the oldest entry keeps the count at
			// three after the insert.
			if (_recentPackages.Count >= 3)
			{
				_recentPackages.RemoveAt(_recentPackages.Count - 1);
			}
			_recentPackages.Insert(0, packageID);
		}
		
		public void FinishPackagePool() { SaveAllPackagesProgress(); }
		public void InitPackagePool() { LoadAllPackagesProgress(); }

		private void SaveAllPackagesProgress()
		{
			// Handed to the encoder with the stream; the load side decodes with null in its place.
			MathExtension.RandomExt rand = new MathExtension.RandomExt();

			try
			{
				var dir = MasterManager.Quiz.GetProgressFolder;
				var path = Path.Combine(dir, allProgressFile);
				using (MemoryStream stream = new MemoryStream(1048576))
				using (BigEndianWriter writer = new BigEndianWriter(stream, Encoding.UTF8))
				{
					// Only packages with a progress entry are written, so the difficulty and
					// scores of a package without one are not saved. Record layout: id, progress,
					// difficulty (0 when unset), then one field per difficulty score when a
					// HighScore exists.
					foreach (var item in _packagesProgress)
					{
						string serializedData = item.Key + GroupSeparator + item.Value.ToString();
						if (_packagesDifficulty.ContainsKey(item.Key))
						{
							serializedData += GroupSeparator + _packagesDifficulty[item.Key].ToString();
						}
						else
						{
							serializedData += GroupSeparator + "0";
						}
						if (_packagesHighscore.ContainsKey(item.Key))
						{
							serializedData += _packagesHighscore[item.Key].AppendHighscore();
						}
						// Each record is one string, read back with ReadString in the same order
						// on load.
						writer.Write(serializedData);
					}

					// The recent list is the last record; if a recent package has no card count
					// this throws, and the catch below logs the error and skips the save.
					writer.Write(RecentListToString());
					
					// Encodes the whole buffered stream into the progress file while the writer is
					// still open.
					DecoderEncoder.Encode(stream, path, rand, 0);
					writer.Close();
				}
			}
			catch (System.Exception exc)
			{
				Common.QRDebug.ScreenMessageQueue.LogMessage("save all packages progress failed:\n" + exc.Message);
			}
		}
		
		private void LoadAllPackagesProgress()
		{
			// Cleared first, so a missing or failing file leaves an empty recent list; the other
			// dictionaries keep whatever they already held.
			_recentPackages.Clear();
			try
			{
				var dir = MasterManager.Quiz.GetProgressFolder;
				var path = Path.Combine(dir, allProgressFile);

				if (File.Exists(path))
				{
					int[] buffer;
					// The decoder returns the content as ints; the loop below writes each one back
					// big-endian to rebuild the byte stream the save produced.
					DecoderEncoder.Decode(path, out buffer, null, 0);                    

					MemoryStream stream = new MemoryStream(4 * buffer.Length);
					using (BigEndianWriter writer = new BigEndianWriter(stream))
					{
						int index = 0;
						while (index < buffer.Length)
						{
							writer.Write(buffer[index++]);
						}
						stream.Flush();
						// Rewind so the reader starts at the first record.
						stream.Seek(0, SeekOrigin.Begin);
						
						using (BigEndianReader reader = new BigEndianReader(stream, Encoding.UTF8))
						{
							// Reads records until the stream ends; any exception stops the rest of
							// the file, keeps the records already applied, and is logged below.
							while (reader.BaseStream.Position < reader.BaseStream.Length)
							{
								var line = reader.ReadString();

								string[] arguments = line.Split(GroupSeparator);
								var firstField = arguments[0];
								if (!string.IsNullOrEmpty(firstField))
								{
									// Package ids from both pools start with '[', and only the
									// recent-list record starts with ':'; records with any other
									// first character are skipped.
									if (firstField[0] == '[')
									{
										SetPackageProgress(firstField, arguments);
									}
									else if (firstField[0] == recentPackListID[0])
									{
										LoadRecentList(arguments);
									}
								}
							}
							reader.Close();
						}
					}
					stream.Close();
				}
			}
			catch (System.Exception exc)
			{
				Common.QRDebug.ScreenMessageQueue.LogMessage("load all packages progress failed:\n" + exc.Message);
			}
		}

		/// <summary>
		/// Fields are [1] progress, [2] difficulty, and [3..] high scores by difficulty index i -
		/// 3. Example: id&lt;GS&gt;40&lt;GS&gt;2&lt;GS&gt;10&lt;GS&gt;0&lt;GS&gt;25 sets progress
		/// 40, difficulty 2 and scores 10, 0, 25. Non-numeric fields throw FormatException, and
		/// more score fields than difficulties throw an out-of-range error.
		/// </summary>
		private void SetPackageProgress(string packageID, string[] arguments)
		{
			if (arguments.Length > 1)
			{
				var savedProgress = System.Convert.ToInt32(arguments[1]);
				if (_packagesProgress.ContainsKey(packageID))
				{
					_packagesProgress[packageID] = savedProgress;
				}
				else
				{
					_packagesProgress.Add(packageID, savedProgress);
				}
			}
			if (arguments.Length > 2)
			{
				var savedDifficulty = System.Convert.ToInt32(arguments[2]);
				if (_packagesDifficulty.ContainsKey(packageID))
				{
					_packagesDifficulty[packageID] = savedDifficulty;
				}
				else
				{
					_packagesDifficulty.Add(packageID, savedDifficulty);
				}
			}
			if (arguments.Length > 3)
			{
				if (!_packagesHighscore.ContainsKey(packageID))
				{
					_packagesHighscore.Add(packageID, new HighScore());
				}
				for (int i = 3; i < arguments.Length; i++)
				{
					var newScore = System.Convert.ToInt32(arguments[i]);
					// Update keeps the higher value, so a loaded score never lowers one already
					// held in memory.
					_packagesHighscore[packageID].Update(i - 3, newScore);
				}
			}
		}
		private string RecentListToString()
		{
			// Layout: the marker, then <GS>id<US>numCards per recent package, newest first.
			StringBuilder builder = new StringBuilder(recentPackListID);
			for (int i = 0, size = _recentPackages.Count; i < size; ++i)
			{
				string recentpackid = _recentPackages[i];
				int numCards = _packagesNumCards[recentpackid];
				builder.Append(GroupSeparator + recentpackid + UnitSeparator + numCards);
			}
			return builder.ToString();
		}
		/// <summary>
		/// Index 0 holds the marker and is skipped; every later field must contain an id and a card
		/// count split by UnitSeparator, or recent[1] throws. The saved order is restored as is.
		/// </summary>
		private void LoadRecentList(string[] recentlist)
		{
			_recentPackages.Clear();
			for (int i = 1, size = recentlist.Length; i < size; ++i)
			{
				var recent = recentlist[i].Split(UnitSeparator);
				string recentpackid = recent[0];
				_recentPackages.Add(recentpackid);
				var numCards = System.Convert.ToInt32(recent[1]);
				UpdatePackageNumCards(recentpackid, numCards);
			}
		}

	}
}
