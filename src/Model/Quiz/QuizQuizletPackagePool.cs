/*
 * Manages Quizlet decks stored on the device. It downloads a deck's cards through
 * QuizletServerAdapter and writes them, with any card images, into one package file per deck. It
 * also keeps a text index of 'id:name' lines that feeds the in-memory TopicList.
 * RefreshDownloadedPackagesList sets up the folder and paths on first call, so it must run before
 * methods that use _downloadPath or _downloadContentFile. DownloadAndSaveQuizlet drives the flow:
 * card lines, then the image block, then the index entry and a list reload. GetPackageID strips
 * the '[quizlet:' header, so ids with or without it map to the same files.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Adapter.Server.Quizlet;
using Common.QRDebug;
using Tools.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;
using File = System.IO.File;

namespace Model.Quiz
{
	public class QuizQuizletPackagePool
	{
        /// <summary>
        /// One image to fetch: its position in the package's image block, its source url and the
        /// size reported with the card.
        /// </summary>
        private class ImageFileAndUrl
        {
            public int index;
            public string url;
            public MathExtension.int2 size;
        };

		public delegate void OnPackageListChanged();

		public const string QuizletTopicRootName = "Quizlet";

		public TopicList PackageList { get { return _downloadedPackages; } }
		public static string PackageHeader { get { return _quizletID; } }

		private const string _quizletID = "[quizlet:";
		/// <summary>
		/// Extensions, with a leading dot, that make a card's photo downloadable; filled by the
		/// static constructor.
		/// </summary>
		public static readonly List<string> ImageExtToType = new List<string>();
		public static readonly List<string> AudioExtToType = new List<string>();
		/// <summary>
		/// First string written to every package file, ending in a newline.
		/// </summary>
		public static readonly string QuizletFileHeader = "Dungenious importer V1.0" + '\n';

		/// <summary>
		/// Static so that the static GetFilename can build paths; stays empty until
		/// CreatePathDownloadsIfNonExists runs.
		/// </summary>
		private static string _downloadPath;
		private string _downloadContentFile;
		/// <summary>
		/// Chunk buffer used while images are streamed; DownloadImages allocates 1 MB and empties
		/// it afterwards.
		/// </summary>
		private byte[] _tmpbuffer;
		private QuizletServerAdapter _quizletServerAdapter = new QuizletServerAdapter();
		private TopicList _downloadedPackages = new TopicList();



		static QuizQuizletPackagePool()
		{
			ImageExtToType.Add(".png"); ImageExtToType.Add(".jpg"); ImageExtToType.Add(".jpeg");
			AudioExtToType.Add(".mp3"); AudioExtToType.Add(".ogg");
		}

		#region package database or header
		public void RefreshDownloadedPackagesList()
		{
			if (string.IsNullOrEmpty(_downloadPath))
			{
				CreatePathDownloadsIfNonExists();
			}

			if (File.Exists(_downloadContentFile))
			{
				_downloadedPackages.Clear();

				// Each line is 'id:name' split at the first colon, so names may contain colons; a
				// line without one makes Substring throw, which is logged with its 1-based line
				// number and skipped.
				var lines = FileExtension.ReadAllLines(_downloadContentFile);
				List<string> pool = new List<string>();
				pool.Add(QuizletTopicRootName);
				int i = 1;
				foreach (var line in lines)
				{
					var colon = line.IndexOf(':');
					try
					{
						string packageId = line.Substring(0, colon);
						string packageName = line.Substring(colon + 1);
						
						// Every deck goes under the single root topic in pool, stored with the
						// '[quizlet:' header.
						_downloadedPackages.AddTopic(_quizletID, packageId, packageName, pool);
					}
					catch (System.Exception exc)
					{
						ScreenMessageQueue.LogMessage("refresh package list in line (" + i + "): " + exc.Message);
					}
					i++;
				}
			}
		}
		public bool IsPackageInstalled(string packageId)
		{
			// Turns both '42' and '[quizlet:42' into '[quizlet:42' before the lookup.
			packageId = _quizletID + GetPackageID(packageId);
			return _downloadedPackages.ContainsPackage(packageId);
		}
		/// <summary>
		/// Prepends 'id:name', so the newest deck is the first line; an id already in the loaded
		/// list is not added again. Needs _downloadContentFile set by an earlier refresh.
		/// </summary>
		public void AddNewPackageName(string packageId, string packageName)
		{
			if (!File.Exists(_downloadContentFile)) File.Create(_downloadContentFile).Close();
			if (IsPackageInstalled(packageId)) return;
			var currentContent = FileExtension.ReadAllText(_downloadContentFile);
			try
			{
				FileExtension.WriteAllText(_downloadContentFile, packageId + ":" + packageName + "\n" + currentContent);
			}
			catch (System.Exception exc)
			{
				ScreenMessageQueue.LogMessage("add new package: " + exc.Message);
			}
		}


		/// <summary>
		/// For each listed deck, deletes its package file, resets its progress and unloads it if
		/// loaded, then rewrites the index without its line. Ids may carry the header. An index
		/// line without a colon, or a repeated id, throws here before anything is deleted.
		/// </summary>
		public void RemovePackagesByID(HashSet<string> quizletPackageIDs)
		{
			if (!File.Exists(_downloadContentFile)) return;
			var lines = FileExtension.ReadAllLines(_downloadContentFile);
			Dictionary<string, int> lineNumberPerPackage = new Dictionary<string, int>();
			for (int i = 0; i < lines.Length; ++i)
			{
				var line = lines[i];
				var packageId = line.Substring(0, line.IndexOf(':'));
				lineNumberPerPackage.Add(packageId, i);
			}
			foreach (var serverId in quizletPackageIDs)
			{
				var packageId = GetPackageID(serverId);
				// Ids missing from the index are ignored; an indexed deck whose package file is
				// already gone loses only its index line.
				if (lineNumberPerPackage.ContainsKey(packageId))
				{
					lineNumberPerPackage.Remove(packageId);
					var contentFile = GetFilename(packageId);
					if (File.Exists(contentFile))
					{
						File.Delete(contentFile);
						MasterManager.Quiz.ResetProgress(serverId);
						if (MasterManager.Quiz.IsPackageLoaded(serverId))
						{
							MasterManager.Quiz.ClearPackageAndProgress();
						}
					}
				}
			}
			// Remaining lines are collected in a temporary file, copied over the index, and the
			// temporary file is deleted in finally even on failure.
			var temporaryFile = Path.Combine(_downloadPath, ".tmp");
			try
			{
				File.Create(temporaryFile).Close();
				foreach (var item in lineNumberPerPackage)
				{
					FileExtension.AppendAllText(temporaryFile, (lines[item.Value] + "\n"));
				}
				File.Copy(temporaryFile, _downloadContentFile, true);
				RefreshDownloadedPackagesList();
			}
			catch (System.Exception exc)
			{
				ScreenMessageQueue.LogMessage("add new package: " + exc.Message);
			}
			finally
			{
				File.Delete(temporaryFile);
			}
		}

		private void CreatePathDownloadsIfNonExists()
		{
			_downloadPath = Path.Combine(Application.persistentDataPath, "ContentData/QLSP");
			_downloadContentFile = Path.Combine(_downloadPath, "content.dgp");
			if (!Directory.Exists(_downloadPath))
			{
				Directory.CreateDirectory(_downloadPath);
			}
		}

		#endregion

		public string GetQuizletServerAddress(string quizletID)
		{
			return _quizletServerAdapter.GetQuizletAddrById(quizletID);
		}

		/// <summary>
		/// Returns the number of cards saved, or 0 when either the server request or the save
		/// fails; packageName is filled in by the server call.
		/// </summary>
		public int DownloadAndSaveQuizlet(string quizletID, ref string packageName)
		{
			try
			{
				List<QuizletServerAdapter.ServletCard> quizletCards = _quizletServerAdapter.GetQuizletById(quizletID, ref packageName);
				try
				{
					SaveServletCardList(quizletID, quizletCards);
					AddNewPackageName(quizletID, packageName);
					RefreshDownloadedPackagesList();
				}
				catch (System.Exception exc)
				{
					ScreenMessageQueue.LogMessage(exc.Message + '\n' + exc.StackTrace);
					return 0;
				}
				// success
				return quizletCards.Count;
			}
			catch (System.Exception exc)
			{
				Debug.Log("Communication with server failed.\n" + exc.Message + "\n\n");
			}
			return 0;
		}

		// PACKAGES
		#region package help functions

		public static bool IsValidPackage(string packageID)
		{
			return packageID.StartsWith(_quizletID);
		}
		public static string GetFilename(string packageID)
		{
			var packageId = GetPackageID(packageID);
			// Example: id 42, with or without the header, maps to package.42.dgp in the download
			// folder.
			return Path.Combine(_downloadPath, "package." + packageId + ".dgp");
		}
		public string GetPackage(string packageID)
		{
			return _downloadedPackages.GetPackages[packageID];
		}
		/// <summary>
		/// Example: '[quizlet:42' gives '42', and '42' is returned unchanged.
		/// </summary>
		public static string GetPackageID(string packageID)
		{
			if (packageID.StartsWith(_quizletID))
			{
				packageID = packageID.Substring(_quizletID.Length, packageID.Length - _quizletID.Length);
			}
			return packageID;
		}

		#endregion

		#region SAVE & LOAD PACKAGES
		/// <summary>
		/// Writes the header, a 'cards:N' line and one 'front:back' line per card. A card whose
		/// photo has a listed extension gets ':bi&lt;k&gt;' appended, where k is that image's index
		/// among the deck's images, starting at 0. DownloadImages then appends the image block. Any
		/// failure is logged and rethrown.
		/// </summary>
		internal void SaveServletCardList(string quizletID, List<QuizletServerAdapter.ServletCard> scards)
		{
			string filename = GetFilename(quizletID);
			string tmpdir = Path.Combine(Application.temporaryCachePath, "tmpdown." + quizletID);
			// Removes a temporary folder left over from an earlier run so a fresh one is created;
			// the finally block deletes it again.
			if (Directory.Exists(tmpdir))
			{
				Directory.Delete(tmpdir, true);
			}
			if (Directory.CreateDirectory(tmpdir) != null)
			{
				Debug.Log("dir " + tmpdir + " created!\n\n");
			}
			
			List<ImageFileAndUrl> images = new List<ImageFileAndUrl>();
			bool fdownloadimage = false;
			try
			{
				using (BigEndianWriter writer = new BigEndianWriter(File.Open(filename, FileMode.Create), Encoding.UTF8))
				{
					writer.WriteString(QuizletFileHeader);
					writer.WriteLine("cards:" + scards.Count);
					foreach (var item in scards)
					{
						string frontTerm = QuizPackageLoaderQuizlet.ConvertStringToPackageLine(item.term);
						// A null definition is written as an empty back side.
						string backTerm = QuizPackageLoaderQuizlet.ConvertStringToPackageLine(item.definition != null ? item.definition : string.Empty);
						bool fimagecard = false;
						if (item.photoUrl != null && item.photoUrl != string.Empty)
						{
							ImageFileAndUrl ifau = new ImageFileAndUrl();
							var ext = Path.GetExtension(item.photoUrl);

							// Photos with other extensions are dropped, and the card is saved as a
							// plain text line.
							if (ImageExtToType.Contains(ext))
							{
								var newImageCounter = images.Count;
								ifau.index = newImageCounter;
								ifau.url = item.photoUrl;
								ifau.size = item.photoSize;
								images.Add(ifau);
								string imageCounterString = ":bi" + newImageCounter;
								writer.WriteLine(frontTerm + ":" + backTerm + imageCounterString);
								fimagecard = true;
								fdownloadimage = true;
							}
						}
						if (!fimagecard)
						{
							writer.WriteLine(frontTerm + ":" + backTerm);
						}
					}
				}

				// DownloadImages only runs when at least one image was queued, so its all-lost
				// check never fires on an empty list.
				if (fdownloadimage)
				{
					DownloadImages(images, quizletID, tmpdir);
				}
				Debug.Log("downloading completed...\n");
			}
			catch (System.Exception exc)
			{
				ScreenMessageQueue.LogMessage("QuizletPackagePool.SavePackage failed:");
				ScreenMessageQueue.LogException(exc);
				throw;
			}
			finally
			{
				Directory.Delete(tmpdir, true);
			}
		}
		/// <summary>
		/// At the end of the stream, writes the file's length, its extension and then its bytes in
		/// chunks of _tmpbuffer, which must already be allocated.
		/// </summary>
		private void AppendBinaryData(BigEndianWriter writer, string imagefilename)
		{
			writer.Seek(0, SeekOrigin.End);
			using (BinaryReader td = new BinaryReader(File.OpenRead(imagefilename)))
			{
				string extension = Path.GetExtension(imagefilename);
				writer.Write(td.BaseStream.Length);
				writer.Write(extension);
				while (td.BaseStream.Position < td.BaseStream.Length)
				{
					int length = td.Read(_tmpbuffer, 0, _tmpbuffer.Length);
					writer.Write(_tmpbuffer, 0, length);
				}
			}
		}

		/// <summary>
		/// Appends 'data:image', an int image count, then one entry per image from
		/// DownloadImageData. The count starts as a zero placeholder and is overwritten after the
		/// loop with the number of images attempted, failed ones included.
		/// </summary>
		private void DownloadImages(List<ImageFileAndUrl> images, string quizletID, string downloadDir)
		{
			_tmpbuffer = new byte[1024 * 1024]; // 1 megabyte max
			var filename = GetFilename(quizletID);
			int imageIndex = 0, lostImages = 0;
			Debug.Log("download started...\n");
			using (BigEndianWriter writer = new BigEndianWriter(File.Open(filename, FileMode.Append)))
			{
				writer.WriteLine("data:image");
				// The placeholder's position is taken before it is written, so the later Seek
				// lands on it.
				int imageCountPos = (int)writer.BaseStream.Length;
				int imageCount = 0;
				writer.Write(imageCount);
				foreach (var image in images)
				{
					try
					{
						Debug.Log("download image " + image.index + "...\n");
						DownloadImageData(writer, image);
					}
					catch (System.Exception exc)
					{
						ScreenMessageQueue.LogMessage("Download image " + imageIndex + " failed.\n" + exc.Message);
						++lostImages;
					}
					finally
					{
						imageIndex++;
					}
				}
				//write image count in
				writer.Seek(imageCountPos, SeekOrigin.Begin);
				imageCount = imageIndex; writer.Write(imageCount);
				writer.Seek(0, SeekOrigin.End);
				writer.Close();
			}

			// Throws only when every image failed, which makes SaveServletCardList rethrow and the
			// download report 0 cards; a partial loss is only logged.
			if (lostImages == images.Count)
				throw new System.Exception("Downloading images failed, all images are lost.");
			else if (lostImages > 0)
			{
				string msg = "Downloading Quizlet " + quizletID + " failed partially: "
					+ lostImages + " image" + (lostImages == 1 ? string.Empty : "s")
					+ " out of " + images.Count + " skipped.";
				ScreenMessageQueue.LogMessage(msg);
			}
			_tmpbuffer = new byte[0];
		}

		/// <summary>
		/// Entry layout: an int with the type in the top byte (1 for .jpg/.jpeg, 0 for .png) and
		/// the image index in the low 24 bits, then an int size, then the bytes. Example: a .jpeg
		/// with index 5 gives (1 &lt;&lt; 24) | 5 = 16777221.
		/// </summary>
		private void DownloadImageData(BigEndianWriter writer, ImageFileAndUrl image)
		{
			int indexAndType = 0;
			if (image.url.EndsWith(".jpg") || image.url.EndsWith(".jpeg")) indexAndType = 1;
			else if (image.url.EndsWith(".png")) indexAndType = 0;
			else throw new System.Exception("Download: image format not supported");

			indexAndType = (indexAndType << 24) | image.index;
			writer.Write(indexAndType);
			int size = 0;
			// reserve space
			int filepos = (int)writer.BaseStream.Length;
			writer.Write(size);
			int length = 0;
			bool fstreamerror = false;
			var request = System.Net.WebRequest.Create(image.url);
			request.Timeout = 10000;
			request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequired;
			var response = request.GetResponse();
			try
			{
				// Copies the response in chunks until Read returns 0, writing the bytes one at a
				// time.
				while (ReadBuffer(response.GetResponseStream(), ref _tmpbuffer, ref length))
				{
					for (int i = 0; i < length; i++)
					{
						writer.Write(_tmpbuffer[i]);
					}
					size += length;
				}
			}
			catch (System.Exception)
			{
				// A stream error ends the copy; the bytes already written stay in the file.
				fstreamerror = true;
			}
			finally
			{
				response.Close();
			}
			// save file size
			writer.Seek(filepos, SeekOrigin.Begin);
			// A negative size marks a cut-off image: 3000 bytes read before an error are stored as
			// -3000.
			writer.Write(fstreamerror ? -size : size);
			writer.Seek(0, SeekOrigin.End);
		}


		#endregion

		/// <summary>
		/// Fills buffer from its start and returns false once the stream has no more data.
		/// </summary>
		public static bool ReadBuffer(System.IO.Stream stream, ref byte[] buffer, ref int length)
		{
			length = stream.Read(buffer, 0, buffer.Length);
			return length > 0;
		}

	}
}
