/*
 * Shared reading machinery for quiz package loaders: a subclass implements the protected
 * LoadQuizPackage, while the public LoadQuizPackage reads the two version words, records the
 * extraction folders, binds the target package, clears the media lists and then hands over.
 * Helpers check section markers against expected stream offsets, bound counts by the bytes left,
 * and copy embedded audio and image blobs into numbered files. Audio files go to the temporary
 * root and images to its image subfolder. Both paths come from the path given to LoadQuizPackage,
 * so that call must come before any blob is read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Tools.IO;
using System.IO;

namespace Model.Quiz
{
	public abstract class QuizPackageLoaderBase
	{
		protected string _tempPath = null;
		protected string _tempImgPath = null;
		protected bool _hasAudio = false;
		protected bool _hasImage = false;
		protected QuizPackage _package;

		protected List<string> _audioClips = new List<string>();
		protected List<string> _images = new List<string>();
		
		/// <summary>
		/// Filled from the two 16-bit words after the header; subclasses may reinterpret
		/// _versionMinor, as V0 and V1 take its low bits as content flags.
		/// </summary>
		protected ushort _versionMajor;
		protected ushort _versionMinor;

		#region properties

		/// <summary>
		/// Static, so it cannot be overridden: each subclass hides it with new, and the value seen
		/// depends on the type named at the call site.
		/// </summary>
		public static ushort VersionMajorHeader    { get { return 0; } } // defined by subclass!
		public List<string> AudioClips { get { return _audioClips; } }
		public List<string> Images { get { return _images; } }
		public QuizPackage Package { get { return _package; } }
		public string AdPath { get { return _tempPath; } }
		public string ImgPath { get { return _tempImgPath; } }

		#endregion
		#region loading

		// may be overriden by subclass
		public virtual bool LoadAndCheckHeader (BigEndianReader reader)
		{
			return true;
		}

		// may be overriden by subclass
		public virtual void PreloadQuizPackage(BigEndianReader reader)
		{
			// Consumes the same two version words that LoadQuizPackage stores, leaving the cursor
			// just past them for a subclass's preload.
			reader.ReadUInt16 (); // just for simple init is done
			reader.ReadUInt16 ();
		}

		public void LoadQuizPackage(BigEndianReader reader, QuizPackage quizpackage, string temporaryPath)
		{
			_versionMajor = reader.ReadUInt16();
			_versionMinor = reader.ReadUInt16();

			_tempPath = temporaryPath;
			_tempImgPath = Path.Combine(_tempPath, QuizPackageManager.ImagePath);


			_package = quizpackage;
			// QuizPackageManager reuses shared loader instances, so clearing here keeps media
			// names from an earlier package out of this one.
			_audioClips.Clear();
			_images.Clear();
			
			// The format-specific reader starts with the cursor right after the version words.
			LoadQuizPackage(reader);

		} // QuizPackage.Load(..)

		public IEnumerator LoadQuizDataFromFile()
		{
			throw new IOException("dont call me!");
		} 

		protected abstract void LoadQuizPackage(BigEndianReader reader);

		protected void ReadTagStrings(BigEndianReader reader, string msg, string comparemarker, int compareindex)
		{
			 ReadMarkerString(reader, msg, comparemarker, compareindex);

			int numTags = CheckedCount(reader, reader.ReadInt32(), msg);
			_package.Tags.Capacity = numTags;
			for(int i=0; i<numTags; i++) {
				string tagname = reader.ReadString ();
				_package.Tags.Add(tagname);
			}
			
			ReadMarkerString(reader, msg+" end marker", ">");
		}
		
		protected void ReadMarkerString(BigEndianReader reader, string msg, string compare, int compareindex)
		{
			ReadMarkerString(reader, msg+" marker", compare);
			
			// compareindex is the offset just after the marker text, because the check follows
			// reading it; a marker stored at offset 16 with 12 single-byte characters must leave
			// the position at 28.
			if(compareindex != reader.BaseStream.Position) {
				throw new System.Exception("PackageException: File format corrupted ("+msg+" marker index mismatch)!");
			}
		}
		
		protected void ReadMarkerString(BigEndianReader reader, string msg, string compare)
		{
			// Stops at the first differing character, so a partial match leaves the cursor inside
			// the marker when the exception is thrown.
			foreach(char c in compare) {
				if(reader.ReadChar() != c) {
					throw new System.Exception("PackageException: File format corrupted ("+msg+" mismatch)!");
				}
			}
		}
		
		protected string IndexToFilename(int index)
		{
			// Zero-pads to six digits by prefixing six zeros and keeping the last six characters:
			// index 42 gives "00000042", then "000042".
			string s = "000000"+index;
			return s.Substring(s.Length-6);
		}
		
		protected void GetIndexAndType(int value, out int index, out int type)
		{
			// The top byte carries the media type and the low 24 bits the index: 0x01000005 gives
			// type 1 and index 5.
			type = (value >>24) & 0xFF;
			index = value & 0xFFFFFF;
		}

		private static int CheckedCount(BigEndianReader reader, int count, string msg)
		{
			// Rejects negative counts and any count larger than the bytes remaining, so a
			// corrupted length fails before a list capacity or read loop is sized from it.
			if(count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position) {
				throw new System.Exception("PackageException: File format corrupted ("+msg+" count out of range)!");
			}
			return count;
		}
		
		protected string ReadAudioData(BigEndianReader reader, out int index)
		{
			int type;
			GetIndexAndType (reader.ReadInt32 (), out index, out type);
			return ReadAudioDataInternal (reader, index, type);
		}

		protected string ReadAudioDataInternal(BigEndianReader reader, int index, int type)
		{
			// Type 0 is written as .mp3; any other type value as .ogg.
			string ext = (type == 0)? ".mp3" : ".ogg";
			string indexname = IndexToFilename(index);
			string filename = indexname+ext;
			string completePath = Path.Combine(_tempPath, filename);

			int size = reader.ReadInt32 ();
			if (size < 0) {
				// A negative size marks a blob to skip: the cursor moves forward by its magnitude
				// and no file is created.
				reader.BaseStream.Seek (-size, SeekOrigin.Current);
				return string.Empty; // do not right file reference!
			}
			CheckedCount(reader, size, "audio data");

			// FileMode.Create overwrites any file already there with the same index and extension.
			using(BigEndianWriter w = new BigEndianWriter(File.Open(completePath, FileMode.Create))) {
				w.Write(reader.ReadBytes(size));
				w.Close();
			}

			return filename;
		}

		protected string ReadImageData(BigEndianReader reader, int index)
		{
			int type, storedIndex;
			// Only the type byte is used; the file name comes from the caller's index, not the
			// index packed in the value.
			GetIndexAndType (reader.ReadInt32 (), out storedIndex, out type);

			return ReadImageDataInternal (reader, index, type);
		}

		protected string ReadImageDataInternal(BigEndianReader reader, int index, int type)
		{
			// Type 0 becomes .png, any other value .jpg.
			string ext = (type == 0)? ".png" : ".jpg";
			string indexname = IndexToFilename(index);
			string filename = indexname+ext;
			string completePath = Path.Combine(_tempImgPath, filename);

			int size = reader.ReadInt32 ();
			if (size < 0) {
				reader.BaseStream.Seek (-size, SeekOrigin.Current);
				return string.Empty; // do not right file reference!
			}
			CheckedCount(reader, size, "image data");
			
			using(BigEndianWriter w = new BigEndianWriter(File.Open(completePath, FileMode.Create))) {
				w.Write(reader.ReadBytes(size));
				w.Close();
			}
			
			return filename;
		}
		#endregion
	}
}
