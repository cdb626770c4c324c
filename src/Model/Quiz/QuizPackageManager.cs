/*
 * Static entry point for reading quiz packages from disk. Init must run first: it creates a .tmp
 * folder with an image subfolder under Unity's temporary cache, where loaders extract audio and
 * image blobs. LoadQuizPackage picks a shared loader from the file's first 16-bit word, rewinds,
 * checks the full header and fills the given package, then builds its tag groups and checks
 * integrity. PreloadQuizPackage accepts only the V1 format and runs that loader's preload instead.
 * The loader that accepted the last file is kept as Loader, and its media lists and paths describe
 * the extracted files.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using Tools.IO;
using Common;
using QRDebug = Common.QRDebug;

namespace Model.Quiz
{
	public class QuizPackageManager
	{		
		public const string ImagePath = "img";

		#region fields
		
		private static string _tempPath = null;
		private static QuizPackageLoaderBase _loader = null;
		
		#endregion
		
		/// <summary>
		/// One shared instance per format, reused for every file; the base LoadQuizPackage resets
		/// their media lists on each load.
		/// </summary>
		private static QuizPackageLoaderV1 _packageLoaderV1 = new QuizPackageLoaderV1();
		private static QuizPackageLoaderQuizlet _quizletLoader = new QuizPackageLoaderQuizlet();
		
		public QuizPackageManager ()
		{
			// nothing yet
		}
		
		// Loader things...
		
		#region static methods
		
		public static void Init()
		{
			_tempPath = Path.Combine(Application.temporaryCachePath, ".tmp");

			Directory.CreateDirectory(_tempPath);
			string imgpath = Path.Combine(_tempPath, ImagePath);
			Directory.CreateDirectory(imgpath);
		}
		
		public static void Finish()
		{
			DeleteFiles(true);
		}
		
		public static void DeleteFiles(bool deleteDirectories)
		{
			// The image folder goes first: it lives inside _tempPath, and the non-recursive
			// Directory.Delete fails on a folder that still contains it.
			DeleteAllFilesAndDirectory(Path.Combine(_tempPath, ImagePath), deleteDirectories);
			DeleteAllFilesAndDirectory(_tempPath, deleteDirectories);
		}
		
		private static void DeleteAllFilesAndDirectory(string path, bool deleteDirectory)
		{
            var exists = Directory.Exists(path);
            if (exists) 
            {
                // Only top-level files are deleted, which is why DeleteFiles handles the image
                // subfolder separately.
                string[] allfiles = Directory.GetFiles(path);
                foreach (string file in allfiles) 
                {
                    File.Delete(file);
                }
				
				if(deleteDirectory) {
					Directory.Delete(path);
				}
			}
		}
		
		#endregion
		#region properties
		
		public static QuizPackageLoaderBase Loader { get { return _loader; } }
		
		#endregion
		#region loading
		
		public static void PreloadQuizPackage(string filename)
		{
			FileStream stream = File.Open(filename, FileMode.Open);

		
			using(BigEndianReader reader = new BigEndianReader(stream, Encoding.UTF8)) {
				
				QuizPackageLoaderBase loader = null;
				ushort packageVersionHeader = reader.ReadUInt16();

				// Preloading is limited to the V1 format; any other first word returns without
				// setting Loader.
				if(packageVersionHeader != QuizPackageLoaderV1.VersionMajorHeader) {
					return;
				}
				loader = _packageLoaderV1;
				
				// Rewinds because the header check reads the signature from offset 0, including
				// the word just peeked.
				reader.BaseStream.Seek(0, SeekOrigin.Begin);
				if(loader.LoadAndCheckHeader(reader))
				{
					_loader = loader;
					loader.PreloadQuizPackage(reader);
				}
				
				reader.Close();
			} // stream
			stream.Close ();
		} // PreLoadQuizPackage
		
		
		public static void LoadQuizPackage(QuizPackage quizpackage, string filename)
		{
			DateTime startTime = DateTime.Now;

			// Removes files extracted for the previous package but keeps the folders for this one.
			DeleteFiles(false);
			
			
			FileStream stream = File.Open(filename, FileMode.Open);
			using(BigEndianReader reader = new BigEndianReader(stream, Encoding.UTF8)) {
				
				QuizPackageLoaderBase loader = null;
				ushort packageVersionHeader = reader.ReadUInt16();
				
				// actual version of the package is easy to process... but when things get trashy? Let's see!
				if(packageVersionHeader == QuizPackageLoaderV1.VersionMajorHeader) {
					loader = _packageLoaderV1;
				}
				// Quizlet files are recognized by either of two first words; the checks are
				// independent, and the last match wins.
				if(packageVersionHeader == QuizPackageLoaderQuizlet.VersionMajorHeader) {
					loader = _quizletLoader;
				}
				if(packageVersionHeader == QuizPackageLoaderQuizlet.VersionMajorHeader2) {
					loader = _quizletLoader;
				}
				
				if(loader==null) {
					throw new System.Exception("PackageException: corrupt header");
				}
				
				reader.BaseStream.Seek(0, SeekOrigin.Begin);
				// If the full header check fails, nothing is loaded and Loader keeps its old
				// value, yet the tag-group and integrity calls below still run on the package.
				if(loader.LoadAndCheckHeader(reader))
				{
					_loader = loader;
					loader.LoadQuizPackage(reader, quizpackage, _tempPath);
				}
				
				reader.Close ();
			} // reader
			stream.Close();
			
			DateTime endTime = DateTime.Now;
			TimeSpan deltaTime = endTime - startTime;
			QRDebug.ScreenMessageQueue.LogMessage("Quiz Package read "+filename+" @ "+startTime+" "+deltaTime);
			
			quizpackage.CreateQuizcardTagGroups();
			quizpackage.CheckIntegrity();
		} // LoadQuizpackage
		
		public static void FinalizePackageLoading()
		{
			// Deletes only the extracted image files, leaving audio files and both folders in
			// place.
			DeleteAllFilesAndDirectory(Path.Combine(_tempPath, ImagePath), false);
		}
		
		// methods
		
		// Check if file exists
		public static bool CheckFileExistsLocally(string packageID)
		{
			string file = string.Empty;
			// The Quizlet pool is asked first; an ID valid in neither pool leaves an empty name,
			// which returns false.
			if(QuizQuizletPackagePool.IsValidPackage(packageID)) {
				file = QuizQuizletPackagePool.GetFilename(packageID);
			} else if(QuizRemotePackagePool.IsValidPackage(packageID)) {
				file = QuizRemotePackagePool.GetFilename(packageID);
			}
			
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
			{
				QRDebug.ScreenMessageQueue.LogMessage("Package file doesn't exists: "+file);
				
				return false;
			}
			else
				return true;
		}
		
		#endregion
	}
}
