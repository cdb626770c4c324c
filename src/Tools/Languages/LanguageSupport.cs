/*
 * Maintains the set of selectable languages and the per-ISO locale file and version tables. A
 * newline-separated resource list seeds the set. A local babel file is decoded with the RuneStone
 * key and fetched from the package server if missing; when it decodes, it replaces all three
 * collections. IsUpdateNeeded compares a remote babel listing with the loaded tables, and
 * UpdateBabel stores new babel bytes and reloads. The download path is only set once
 * InitSupportedLanguages has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Adapter;
using Common;
using QRDebug = Common.QRDebug;
using Tools.IO;
using UnityEngine;
using MiniJSON;

namespace Tools.Languages
{
	using Convert = System.Convert;
	public static class LanguageSupport
	{
		private const int RuneStone = 2139783728;

		private static string _downloadBabelFile;
		private static string _downloadPath;
		
		private static HashSet<string> _supportedLanguages = new HashSet<string>();
		private static Dictionary<string,string> _isoLocalsFile = new Dictionary<string, string>();
		private static Dictionary<string,int> _isoLocalesVID = new Dictionary<string, int>();
		/// <summary>
		/// Allows one delete-and-reload attempt per process after a corrupt babel file.
		/// </summary>
		private static bool _selfupdate = true;
		
		public static HashSet<string> SupportedLanguages
		{
			get 
			{ 
				// An empty set triggers loading, so a babel file that parses to no languages
				// causes a reload on every access.
				if (_supportedLanguages.Count == 0) {
					InitSupportedLanguages();
				}
				return _supportedLanguages;
			}
		}
		
		public static string GetBabelFilename {
			get{ return _downloadBabelFile; }
		}

		private static void InitSupportedLanguages()
		{
			_supportedLanguages.Clear();
			TextAsset text = Resources.Load("supportedLanguages") as TextAsset;
			string[] fields = text.text.Split(new char[] {'\n'});
			foreach (string field in fields) {
				if (field == null || field.Length == 0){
					continue;
				}
				_supportedLanguages.Add(field);
			}
			// overwrite with latest babel
			CreatePathDownloadsIfNonExists();
			// A missing local file is downloaded first; download failures are only logged, and the
			// resource list then stays in effect.
			if (!File.Exists(_downloadBabelFile)) {
				DownloadAndSaveRemoteBabel();
			}
			if (File.Exists(_downloadBabelFile)) {
				// If a babel file exists and decodes, its contents fully replace the resource list.
				try {
					string txtBabel;
					DecoderEncoder.DecodeText(_downloadBabelFile,out txtBabel,null,RuneStone);

					_supportedLanguages.Clear();
					_isoLocalsFile.Clear();
					_isoLocalesVID.Clear();
					ParseJsonText(txtBabel);
				}
				catch (Exception ex) {
					QRDebug.ScreenMessageQueue.LogMessage("Babel file exception:\n" + ex.Message + "\n" + ex.StackTrace);
				}
			}
		}
		
		public static bool SupportsLanguage(string language)
		{
			// Reloads on every call, including a possible download, instead of using the cached
			// set.
			InitSupportedLanguages();
			return _supportedLanguages.Contains(language);
		}
		
		public static bool CheckLanguageAvailability() 
		{
			// Any stored language missing from the supported set, including an empty one, is
			// replaced by English; the result is always true.
			string language = GamePrefs.GetString("Language",string.Empty);
			if (!SupportedLanguages.Contains(language)) {
				language = "English";
				GamePrefs.SetString("Language",language);
			}
			return true;
		}
		
		public static bool LocalBabelExists()
		{
			// _downloadBabelFile is null before the first load, and File.Exists returns false for
			// null.
			return File.Exists(_downloadBabelFile);
		}
		
		public static void DownloadAndSaveRemoteBabel()
		{
			try {
				string adrBabel = MasterAdapter.PackageServer.GetDownloadBabelAddress();
				MasterAdapter.PackageServer.DownloadAndSaveServerContent(_downloadBabelFile,adrBabel,RuneStone);
			}
			catch (Exception ex) {
				QRDebug.ScreenMessageQueue.LogMessage(ex.Message + "\n" + ex.StackTrace);
			}
		}
		
		private static void CreatePathDownloadsIfNonExists()
		{
			_downloadPath = Path.Combine(Application.persistentDataPath,"ContentData/DGSP");
			_downloadBabelFile = Path.Combine(_downloadPath,"babel.dgp");
			if (!Directory.Exists(_downloadPath)) {
				Directory.CreateDirectory(_downloadPath);
			}
		}
		
		private static bool IsJsonHeaderOK(Dictionary<string,object> dict)
		{
			try {
				// A missing header key or a null dictionary throws inside the try and yields false
				// after logging.
				string header = Convert.ToString(dict[ "header" ]);
				if (header != null && header == "Dungenious babel list version 1.0") {
					return true;
				}
			}
			catch (Exception exe) {
				QRDebug.ScreenMessageQueue.LogException(exe);
			}
			return false;
		}
		
		private static void ParseJsonText(string text)
		{
			try {
				var dict = Json.Deserialize(text) as Dictionary<string, object>;
				if (dict == null) {
					throw new FormatException("not a JSON object");
				}
				if (IsJsonHeaderOK(dict)) {
					var babel = (List<object>)dict["babel"];
					// For a repeated ISO code the first entry's file and vid win; languages are
					// added regardless.
					foreach (Dictionary<string,object> table in babel) {
						int vid = Convert.ToInt32(table["vid"]);
						string iso = Convert.ToString(table["iso"]);
						string file = Convert.ToString(table["file"]);
						string lang = Convert.ToString(table["language"]);
						if (!_supportedLanguages.Contains(lang)) {
							_supportedLanguages.Add(lang);
						}
						if (!_isoLocalsFile.ContainsKey(iso)) {
							_isoLocalsFile.Add(iso, file);
							_isoLocalesVID.Add(iso, vid);
						}
					}
				}
			}
			catch (Exception exe) {
				QRDebug.ScreenMessageQueue.LogMessage("babel json corrupt: " + exe.Message);
				// Deleting the file makes the nested InitSupportedLanguages download a fresh copy;
				// clearing _selfupdate first stops this from recursing more than once.
				if (_selfupdate) {
					_selfupdate = false;
					File.Delete(_downloadBabelFile);
					InitSupportedLanguages();
				}
			}
		}
		
		// returns babel files we need to download
		public static HashSet<string> IsUpdateNeeded(string text)
		{
			HashSet<string> nameOfFilesWeNeedToDownload = new HashSet<string>();
			var dict = Json.Deserialize(text) as Dictionary<string, object>;
			if (IsJsonHeaderOK(dict)) {
				var babel = (List<object>)dict["babel"];
				foreach (Dictionary<string,object> table in babel) {
					int vid = Convert.ToInt32(table["vid"]);
					string iso = Convert.ToString(table["iso"]);
					string file = Convert.ToString(table["file"]);
					
					// we only have a Resources-file without any version
					if (!_isoLocalsFile.ContainsKey(iso)) {
						if (!nameOfFilesWeNeedToDownload.Contains(file)) {
							nameOfFilesWeNeedToDownload.Add(file);
						}
					}
					// this is where we check the version, either later version or new file (as location may move)
					else if (_isoLocalesVID[iso] < vid || _isoLocalsFile[iso] != file) {
						if (!nameOfFilesWeNeedToDownload.Contains(file)) {
							nameOfFilesWeNeedToDownload.Add(file);
						}
					}
				}
				return nameOfFilesWeNeedToDownload;
			}
			// null signals an unreadable listing, distinct from an empty set meaning nothing to
			// download.
			return null;
		}
		
		public static void UpdateBabel(byte[] bytes)
		{
			// Uses the same key as decoding, then reloads so the tables come from the new data.
			DecoderEncoder.Encode(_downloadBabelFile, bytes, RuneStone);
			InitSupportedLanguages();
		}
		
	}
}
