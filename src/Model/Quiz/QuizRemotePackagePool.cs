/*
 * Handles packages from the game's package server. It tracks three kinds of file: a per-language
 * content file listing the available packages with version ids, the downloaded package files, and
 * small per-package files holding the version id that was saved. SetUILanguage and
 * SetContentLanguage pick content-<language>.dgp, and RefreshDownloadedPackagesList reads it into
 * the TopicList and the version map, then raises PackageListChangedHook. Comparing a package's
 * saved version id with the one in the content file tells whether newer content exists. The
 * download folder is created by the first method that needs it.
 */
using System.Collections.Generic;
using System.IO;
using Tools.IO;
using UnityEngine;

namespace Model.Quiz
{
	public class QuizRemotePackagePool
	{
		public delegate void OnPackageListChanged();

		public event OnPackageListChanged PackageListChangedHook;

		private const string _packageHeader = "[DGP:";

		/// <summary>
		/// Passed when content files are read, written and downloaded; package downloads pass 0
		/// instead.
		/// </summary>
		private const int RuneStone = 1111111111;


		public TopicList PackageList { get { return _downloadedPackages; } }
		public static string PackageHeader { get { return _packageHeader; } }

		private static string _downloadPath;
		private string _downloadContentFile;
		private TopicList _downloadedPackages = new TopicList();
		/// <summary>
		/// Version id per package as returned when the content file is read; replaced on every
		/// refresh.
		/// </summary>
		private Dictionary<string, int> _packageVID = new Dictionary<string, int>();


		public void RefreshDownloadedPackagesList()
		{
			if (string.IsNullOrEmpty(_downloadPath))
			{
				CreatePathDownloadsIfNonExists();
			}

			if (File.Exists(_downloadContentFile))
			{
				_downloadedPackages.Clear();
				// The hook fires only when a content file exists and has been read.
				_packageVID = _downloadedPackages.ReadFile(PackageHeader, _downloadContentFile, RuneStone);
				if (PackageListChangedHook != null)
				{
					PackageListChangedHook.Invoke();
				}
			}
		}
		/// <summary>
		/// Checks for the package file on disk, not the loaded list.
		/// </summary>
		public bool IsPackageInstalled(string packageID)
		{
			return File.Exists(GetFilename(packageID));
		}

		private void CreatePathDownloadsIfNonExists()
		{
			_downloadPath = Path.Combine(Application.persistentDataPath, "ContentData/DGSP");
			if (!Directory.Exists(_downloadPath))
			{
				Directory.CreateDirectory(_downloadPath);
			}
		}

		/// <summary>
		/// Sets the content file for language first; for a language not in
		/// Localization.knownLanguages, also loads locale-&lt;language&gt;.dgp into Localization
		/// when that file exists.
		/// </summary>
		public void SetUILanguage(string language)
		{
			if (string.IsNullOrEmpty(_downloadPath))
			{
				CreatePathDownloadsIfNonExists();
			}
			SetContentLanguage(language);
			foreach (var lang in Localization.knownLanguages)
			{
				if (lang == language) return;
			}
			string file = Path.Combine(_downloadPath, "locale-" + language + ".dgp");
			if (File.Exists(file))
			{
				var dictionary = ByteReader.Open(file).ReadDictionary();
				Localization.Set(language, dictionary);
			}
		}
		private void SetContentLanguage(string language)
		{
			if (string.IsNullOrEmpty(_downloadPath))
			{
				CreatePathDownloadsIfNonExists();
			}
			_downloadContentFile = Path.Combine(_downloadPath, "content-" + language + ".dgp");
		}

		/// <summary>
		/// Fetches the content file for language and stores it at the path SetContentLanguage
		/// picked; returns false on any failure, logging the path and address.
		/// </summary>
		public bool DownloadAndSaveRemoteContent(string language)
		{
			string address = string.Empty;
			try
			{
				SetContentLanguage(language);
				address = Adapter.MasterAdapter.PackageServer.GetDownloadContentsAddress(language);

				Adapter.MasterAdapter.PackageServer.DownloadAndSaveServerContent(_downloadContentFile, address, RuneStone);
				return true;
			}
			catch (System.Exception exc)
			{
				Common.QRDebug.ScreenMessageQueue.LogMessage("Download failed: " + _downloadContentFile + "@" + address + '\n' + exc.Message + '\n' + exc.StackTrace);
				return false;
			}
		}
		public string GetDownloadPackageAddress(string packageID)
		{
			string wwwRequestContentPackage = GetPackageID(packageID);
			return Adapter.MasterAdapter.PackageServer.GetDownloadPackageAddress(wwwRequestContentPackage);
		}
		/// <summary>
		/// After the package is stored, its current version id from the content file goes into its
		/// vid file, so CheckNewContent reports it as current until the content file lists a higher
		/// id.
		/// </summary>
		public bool SaveWWWPackage(string packageID, WWW data)
		{
			bool writeResult = Adapter.MasterAdapter.PackageServer.SaveWWWContent(GetFilename(packageID), data);
			if (writeResult)
			{
				string vidFileName = GetVIDFilename(packageID);
				using (BigEndianWriter vidWriter = new BigEndianWriter(File.Open(vidFileName, FileMode.Create)))
				{
					vidWriter.Write(_packageVID[packageID]);
				}
				return true;
			}
			return writeResult;
		}
		public bool DownloadAndSaveRemotePackage(string packageID)
		{
			try
			{
				string wwwRequestContentPackage = GetPackageID(packageID);
				string wwwRequestFileName = GetFilename(wwwRequestContentPackage);
				string wwwRequestAddress = Adapter.MasterAdapter.PackageServer.GetDownloadPackageAddress(wwwRequestContentPackage);

				Adapter.MasterAdapter.PackageServer.DownloadAndSaveServerContent(wwwRequestFileName, wwwRequestAddress, 0);

				return true;
			}
			catch (System.Exception exc)
			{
				Debug.Log("Communication with server failed.\n" + exc.Message + "\n\n");
			}
			return false;
		}
		private string GetVIDFilename(string packageID)
		{
			var wwwRequestContentPackage = GetPackageID(packageID);
			return Path.Combine(_downloadPath, "vid." + wwwRequestContentPackage);
		}
		public void ClearVIDFile(string packageID)
		{
			var wwwRequestContentPackage = GetPackageID(packageID);
			try
			{
				File.Delete(Path.Combine(_downloadPath, "vid." + wwwRequestContentPackage));
			}
			catch (System.Exception exc)
			{
				Common.QRDebug.ScreenMessageQueue.LogException(exc);
			}
		}
		/// <summary>
		/// True when the package has no vid file, meaning it was never saved, or when its saved id
		/// is lower than the content file's; ids without the server header give false.
		/// </summary>
		public bool CheckNewContent(string packageID)
		{
			if (!IsValidPackage(packageID)) return false;

			string vidFile = GetVIDFilename(packageID);
			if (!File.Exists(vidFile)) return true;
			int vid = -1;
			using (BigEndianReader vidReader = new BigEndianReader(File.Open(vidFile, FileMode.Open)))
			{
				vid = vidReader.ReadInt32();
			}
			// The package must be in the version map, or the indexer throws.
			return vid < _packageVID[packageID];
		}

		#region package help
		public static bool IsValidPackage(string packageID)
		{
			return packageID.StartsWith(_packageHeader);
		}
		public static string GetFilename(string serverPackageID)
		{
			var wwwRequestContentPackage = GetPackageID(serverPackageID);
			return Path.Combine(_downloadPath, "package." + wwwRequestContentPackage + ".dgp");
		}
		public string GetPackage(string packageID)
		{
			return _downloadedPackages.GetPackages[packageID];
		}
		private static string GetPackageID(string packageID)
		{
			if (packageID.StartsWith(_packageHeader))
			{
				packageID = packageID.Substring(_packageHeader.Length, packageID.Length - _packageHeader.Length);
			}
			return packageID;
		}
		#endregion

		/// <summary>
		/// Also switches the active content file to language as a side effect.
		/// </summary>
		public bool CheckContentAvailability(string language)
		{
			if (string.IsNullOrEmpty(_downloadPath))
			{
				CreatePathDownloadsIfNonExists();
			}
			SetContentLanguage(language);
			if (!File.Exists(_downloadContentFile)) return false;

			return true;
		}
		public void RefreshPackagesList()
		{
			// An unset preference gives an empty language and so the path content-.dgp.
			string lang = GamePrefs.GetString("Language", string.Empty);
			SetContentLanguage(lang);
			RefreshDownloadedPackagesList();
		}

		/// <summary>
		/// We remove all cached server resources. This includes server contents, leaderboards, translations and server packages
		/// </summary>
		public void ClearDirectoriesOnVersionChange(string oldversion)
		{
			if (string.IsNullOrEmpty(_downloadPath))
			{
				CreatePathDownloadsIfNonExists();
			}
			// An empty old version becomes '---' so Substring(0, 3) has three characters to read;
			// the current version needs at least three too. Example: '1.4.2' against '1.3.9'
			// compares '1.4' with '1.3' and clears; '1.4.0' against '1.4.7' does not.
			if (string.IsNullOrEmpty(oldversion)) oldversion = "---";
			string newversion = Game.InitAndPreferenceFile.CurrentVersion;
			bool didAppVersionChanged = newversion.Substring(0, 3) != oldversion.Substring(0, 3);
			// A missing 'Runes' preference counts as a first run; setting it to 1 means later
			// starts clear only when the version prefix changes.
			bool isFirstTime = GamePrefs.GetInt("Runes", 0) == 0;
			if (isFirstTime || didAppVersionChanged)
			{
				GamePrefs.SetInt("Runes", 1);
				GamePrefs.DeleteKeyStartsWith("Monster.");
				File.Delete(Path.Combine(_downloadPath, "leaderboard.dgp"));
				File.Delete(Path.Combine(_downloadPath, "content-English.dgp"));
				File.Delete(Path.Combine(_downloadPath, "content-German.dgp"));
			}
		}

		/// <summary>
		/// Writes each language's data to its own content file and reloads after each, then
		/// restores the previous content file and reloads so the active list matches the current
		/// language. Example: keys English and German write content-English.dgp and
		/// content-German.dgp.
		/// </summary>
		public void Update(Dictionary<string, byte[]> languageData)
		{
			var original = _downloadContentFile;
			foreach (var languagePackage in languageData)
			{
				SetContentLanguage(languagePackage.Key);
				DecoderEncoder.Encode(_downloadContentFile, languagePackage.Value, RuneStone);
				RefreshDownloadedPackagesList();
			}
			_downloadContentFile = original;
			RefreshDownloadedPackagesList();
		}


		/// <summary>
		/// Copies a bundled tutorial package from Resources into the download folder, under the
		/// package file name built from key; an empty asset is skipped.
		/// </summary>
		public void CopyTutorialResources()
		{
			if (string.IsNullOrEmpty(_downloadPath))
			{
				CreatePathDownloadsIfNonExists();
			}
			const string key = "#noizoo#";
			string address = "tutorial/" + key;
			TextAsset data = Resources.Load(address) as TextAsset;
			if (data.bytes.Length == 0) return;

			string filename = GetFilename(key);
			FileExtension.WriteAllBytes(filename, data.bytes);
		}
	}
}
