/*
 * Reads a line-based card list: a count line, then one line per card with colon-separated front
 * text, back text and media tokens, optionally followed by binary image and audio blocks
 * introduced by their own lines. The inherited public LoadQuizPackage still consumes two words as
 * version, but this override rewinds to the start, so no content flags are taken from them. Texts
 * are deduplicated into the package's text list, every card gets tag combination 0, and blob data
 * goes through the base helpers. Static converters map newlines and colons to control separators
 * and back, so a text never breaks the line or field structure.
 */
using UnityEngine;
using System.Collections.Generic;
using Tools.IO;
using System.IO;
using Common;

namespace Model.Quiz
{
	public class QuizPackageLoaderQuizlet : QuizPackageLoaderV0
	{
		private const char GroupSeparator = (char)0x1D;
		private const char UnitSeparator  = (char)0x1F;


		#region properties

		/// <summary>
		/// 0x6361 and 0x4475 are the upper 16 bits of the two 32-bit values LoadAndCheckHeader
		/// accepts, so the manager can pick this loader from the first word alone.
		/// </summary>
		public static new ushort VersionMajorHeader    { get { return (ushort)0x6361; } }
		public static ushort VersionMajorHeader2   { get { return (ushort)0x4475; } }

		#endregion
		#region loading

		public override bool LoadAndCheckHeader (BigEndianReader reader)
		{
			int header = reader.ReadInt32 ();
			// Rewinds so that the header check does not move the cursor.
			reader.BaseStream.Seek(0, SeekOrigin.Begin);
			
			return header == 0x63617264 || header == 0x44756E67;
		}
		
		protected override void LoadQuizPackage(BigEndianReader reader)
		{
			reader.BaseStream.Seek(0, SeekOrigin.Begin);
			
			// check if raw unicode
			bool unicode = false;
			// A first byte of 'D', the same byte that starts the 0x4475 header, selects the
			// variant that begins with QuizletFileHeader; otherwise the first line is read
			// directly from offset 0.
			if(reader.ReadByte() == 'D') {
				unicode = true;
			} 
			
			reader.BaseStream.Seek(0, SeekOrigin.Begin);
			if(unicode) {
				// String Check
				reader.ReadAndCheckString(QuizQuizletPackagePool.QuizletFileHeader);
			}
			
			// Read First Text Line
			string line = reader.ReadLine();
			// Only the second colon field is used, as the number of card lines; a first line
			// ending in ":3" means three card lines follow.
			string[] lineSplit = line.Split (':');
			
			// Lines Loop
			int halfLoopCount = System.Convert.ToInt32(lineSplit[1]);
			// Tag combination 0 is an empty array, so the 0 given to every card below means no
			// tags.
			_package.TagCombinations.Add ( new int[]{} );
			for(int xhalf=0; xhalf<halfLoopCount; ++xhalf)
			{
				line = reader.ReadLine ();
				
				// first for front!
				lineSplit = line.Split (':');
				
				// Text Halfes
				int textHalfIndex1 = ReadTextData(lineSplit[0], _package.Texts);
				// Both halves go through ReadTextData, so cards with identical text share one text
				// index.
				int textHalfIndex2 = ReadTextData(lineSplit[1], _package.Texts);
				
				// MediaCompound
				QuizMediaCompound mediaCompound1 = new QuizMediaCompound(textHalfIndex1, -1, -1);
				// Audio and image start at -1 until a media token replaces them.
				QuizMediaCompound mediaCompound2 = new QuizMediaCompound(textHalfIndex2, -1, -1);
				
				// Card !
				QuizCard card = new QuizCard(mediaCompound1, mediaCompound2, 0);
				_package.Cards.Add (card);
				
				// Parse Medias and Attach to mediaCompound Card (if set)
				for(int i=2; i<lineSplit.Length; ++i) {
					// Tokens from the third field on: first character 'f' targets the front,
					// anything else the back; the second character 'i' or 'a' picks image or
					// audio; the rest is the media index. "fi3" sets front image 3, "ba12" sets
					// back audio 12, and any other second character is ignored.
					bool firstMedia = lineSplit[i][0]=='f';
					QuizMediaCompound mediaCompound = (firstMedia)? mediaCompound1 : mediaCompound2;
					int mediaIndex = System.Convert.ToInt32(lineSplit[i].Substring(2));
					
					switch(lineSplit[i][1]) {
					case 'i':
						mediaCompound.ReplaceImage( mediaIndex );
						break;
					case 'a':
						mediaCompound.ReplaceAudio( mediaIndex );
						break;
					}
				}
				
			}
			
			
			// Check for Blob Data
			bool streamHasMoreData = reader.BaseStream.Position < reader.BaseStream.Length;
			if(streamHasMoreData)
			{
				_package.Content = _package.Content | QuizPackage.QuizPackageContent.AlwaysBackside;
			}
			
			while(streamHasMoreData)
			{
				line = reader.ReadLine ();
				
				// first for front!
				lineSplit = line.Split (':');
				
				
				// The remaining data is a series of lines whose second colon field names a block,
				// each followed by that block's binary data; a line naming anything else is passed
				// over with no data read.
				if(lineSplit[1]=="image")
				{
					ReadImageDataBlock(reader);
				}
				else if(lineSplit[1]=="audio")
				{
					ReadAudioDataBlock(reader);
				}
				
				streamHasMoreData = reader.BaseStream.Position < reader.BaseStream.Length;
			}
			
		}
		
		
		
		protected int ReadTextData(string text, List<string> texts)
		{
			text = ConvertPackageLineToString(text); 
			
			// Linear search: an identical text returns its existing index, otherwise it is
			// appended. With texts ["a","b"], "b" gives 1 and "c" is added at 2.
			int index = texts.IndexOf(text);
			if(index<0) {
				index = texts.Count; // index to be added+1...
				texts.Add(text);
			}
			return index;
		}
		
		// Extern (file Data) Handler
		protected void ReadAudioDataBlock(BigEndianReader reader)
		{
			int numFiles = reader.ReadInt32();
			
			for(int i=0; i<numFiles; ++i) {
				string file = ReadAudioData(reader, i);
				// Added even when empty (a skipped blob), so list position stays equal to the
				// block's file order i.
				AudioClips.Add(file);
			}
		}

		protected string ReadAudioData(BigEndianReader reader, int index)
		{
			int storedIndex, type;
			// Unlike the base overload, the stored index is discarded and the caller's loop
			// position names the file.
			GetIndexAndType (reader.ReadInt32 (), out storedIndex, out type);
			
			return ReadAudioDataInternal (reader, index, type);
		}

		/// <summary>
		/// The base class's copy is private, so this class keeps its own.
		/// </summary>
		private static int CheckedCount(BigEndianReader reader, int count, string msg)
		{
			if(count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position) {
				throw new System.Exception("PackageException: File format corrupted ("+msg+" count out of range)!");
			}
			return count;
		}

		protected void ReadImageDataBlock(BigEndianReader reader)
		{
			int numFiles = CheckedCount(reader, reader.ReadInt32(), "image");
			_images.Capacity = numFiles;
			
			for(int i=0; i<numFiles; ++i) {
				string file = ReadImageData(reader, i);
				_images.Add(file);
			}
		}
		
		#endregion
		
		
		// statics:
		
		internal static string ConvertStringToPackageLine(string text)
		{
			// Windows line breaks are collapsed first so each becomes one separator rather than
			// two.
			text = text.Replace("\r\n", "\n");
			text = text.Replace("\n", UnitSeparator.ToString());
			text = text.Replace("\r", UnitSeparator.ToString());
			// Colons become group separators because a package line is split into fields on ':';
			// "a:b" followed by CR LF and "c" becomes a, GS, b, US, c.
			text = text.Replace(":", GroupSeparator.ToString());
			
			return text;
		}
		
		internal static string ConvertPackageLineToString(string text)
		{
			// Inverse mapping: unit separators come back as line feeds and group separators as
			// ':'.
			text = text.Replace(UnitSeparator.ToString(), "\n");
			text = text.Replace(UnitSeparator.ToString(), "\r");
			text = text.Replace(GroupSeparator.ToString(), ":");
			
			return text;
		}
		
		
		
		
	}
}
