/*
 * Reads the chunked package format: an 8-byte signature, the two version words, then a 32-bit
 * offset to the first chunk. Each chunk is a marker like <text| that must end at the expected
 * offset, a 32-bit offset to the next chunk, a body and a closing '>'; the walk ends when the next
 * offset is not positive. Bodies fill the package's texts, cards, tags, tag combinations and
 * attributions, plus local topic, format and per-text format lists; unknown chunks are skipped.
 * Afterwards, formatted texts are rebuilt from their templates. PreloadQuizPackage walks the same
 * chain for only the card count and attributions.
 */
using UnityEngine;
using System.Collections.Generic;
using Tools.IO;
using System.IO;
using System.Text;
using Common;
using QRDebug = Common.QRDebug;

namespace Model.Quiz
{
	public class QuizPackageLoaderV1 : QuizPackageLoaderQuizlet
	{
		/// <summary>
		/// One format byte per text, in text order; 0 means unformatted and n selects
		/// _formats[n-1].
		/// </summary>
		protected List<int> _indexFormat = new List<int>();
		protected List<string> _formats = new List<string>();
		protected List<string> _topics = new List<string>();
		protected string _name = string.Empty;

	
		#region properties
		
		public static new ushort VersionMajorHeader    { get { return (ushort)0xEF44; } }
		protected static uint check0 = 0xEF445150;
		protected static uint check1 = 0x0D0A1A0A;
		
		#endregion
		
		public static bool CheckByteArray(byte[] bytes)
		{
			// 2<<2 is 8, the length of the two signature words; shorter arrays fail at once.
			if(bytes.Length < 2<<2) {
				return false;
			}
			
			for(int j=0; j<2; ++j)
			{
				uint check = (j==0)?check0:check1;
				for(int i=0; i<4; ++i) {
					// Compares in big-endian order: for word j, byte j*4+(3-i) must equal bits 8i
					// to 8i+7 of the check value, so the first byte holds the top byte.
					if( bytes[(j<<2)+(3-i)] != (byte)( (check>>(i<<3))&0xFF ) ) {
						return false;
					}
				}
			}
			
			return true;
		}
		
		public override bool LoadAndCheckHeader (BigEndianReader reader)
		{
			// Consumes the 8 signature bytes, leaving the cursor at the version words the base
			// LoadQuizPackage reads next.
			uint header0 = reader.ReadUInt32 ();
			uint header1 = reader.ReadUInt32 ();
			
			return header1 == check1 && header0 == check0;
		}
		
		public override void PreloadQuizPackage(BigEndianReader reader)
		{
			base.PreloadQuizPackage(reader);
			
			// Offset of the first chunk; each marker read returns the offset of the next.
			int position = reader.ReadInt32();
			bool attributionPreloaded = false;
			bool cardsPreloaded = false;
			
			// Stops once both the card count and the attributions are found, or when the chain
			// ends.
			while(position>0 && !(cardsPreloaded && attributionPreloaded))
			{
				string markerName;
				
				// process marker and place cursor at beginning of content!
				position = ReadMarkerAndChunkPosition(reader, position, out markerName);
				
				switch(markerName) {
				case "<card|":
					cardsPreloaded = true;
					// Only the chunk's first int, the card count, is read; the rest of the chunk
					// is skipped below.
					MasterManager.Quiz.CardCountPreloaded = reader.ReadInt32();
					break;
				case "<attribution|": 
					attributionPreloaded = true;
					ReadTextRefDataBlock(reader, MasterManager.Quiz.AttributionPreloaded);
					// The attribution body is consumed in full here, end marker included, so the
					// content step below leaves this chunk alone.
					ReadMarkerString(reader, markerName+" end marker", ">"); // note, this is a hack, attributionPreloaded will not work for other files!
					break;
				}
				
				// A negative next offset ends the walk before any skip, since SeekToEndOfUnknown
				// seeks from the next chunk's offset.
				if(position<0) {
					break;
				}
				
				// process content
				switch(markerName) {
				case "<attribution|": /* already processed during preloaded!*/ break;
				default: 
					SeekToEndOfUnknown(reader, ref position, markerName);
					ReadMarkerString(reader, markerName+" end marker", ">");
					break;
				}
				
			}
		}

		protected override void LoadQuizPackage(BigEndianReader reader)
		{
			// Cleared because FinalizePackageFormatTexts indexes this list by text position.
			_indexFormat.Clear ();

			// Offset of the first chunk, reused as the loop variable that holds each next chunk's
			// offset.
			int size = reader.ReadInt32 ();
			
			// Quiz Package Version Flags (including content flags)
			_package.Content = (QuizPackage.QuizPackageContent)(_versionMinor&0x7F);
			_versionMinor = (ushort)(_versionMinor>>8);

			while(size>0) {
				
				string markerName;
				
				// process marker
				size = ReadMarkerAndChunkPosition(reader, size, out markerName);

				// process content
				switch(markerName) {
				case "<image|": ReadImageDataBlock(reader); break;
				case "<audio|": ReadAudioDataBlock(reader); break;
				case "<card|": ReadCardDataBlock(reader); break;
				case "<text|": ReadTextDataBlock(reader);  break;
				case "<tag|": ReadTextRefDataBlock(reader, _package.Tags); break;
				case "<tagcomb|": ReadTagCombinationDataBlock(reader); break;
				case "<topic|": ReadTextRefDataBlock(reader, _topics); break;
				case "<format|": ReadTextRefDataBlock(reader, _formats); break;
				case "<package|": _name = reader.ReadString(); break;
				case "<attribution|": ReadTextRefDataBlock(reader, _package.Attributions); break;
				default:  
					// Unknown chunks are logged and skipped, so a file with extra chunk types
					// still loads the known ones.
					QRDebug.ScreenMessageQueue.LogMessage("Warning: file format, no implementation for "+markerName+" (marker name unknown)!");
					SeekToEndOfUnknown(reader, ref size, markerName);
					break;
				}

				// Every chunk, known or skipped, must close with '>' right before the next marker.
				ReadMarkerString(reader, markerName+" end marker", ">");
			} // for init

			FinalizePackage();
		}
		
		protected void FinalizePackage()
		{
			FinalizePackageFormatTexts();
		} // FinalizePackage
		
		protected void FinalizePackageFormatTexts()
		{
			// Without formats, every text is kept as read.
			if(_formats.Count<=0) return;
			StringBuilder stringBuf = new StringBuilder(100);
			string[] sep = new string[]{"{}"};
			
			for(int i=0; i<_package.Texts.Count; ++i)
			{
				// check if text needs reformating!
				int index = _indexFormat[i]-1;
				if(index>=0) 
				{
					string format = _formats[index];
					// The template is split at each {} and the text at commas into at most that
					// many parts, then the two are interleaved. "{} km" splits into "" and " km",
					// so text "5" becomes "5 km"; "{}/{}" with "3,4" gives "3/4"; extra commas
					// stay in the last part.
					string[] formSplit = format.Split (sep, System.StringSplitOptions.None);
					string[] textSplit = _package.Texts[i].Split (new char[]{','}, formSplit.Length);

					int k=0;
					stringBuf.Length = 0;
					for(; k<textSplit.Length; ++k) {
						stringBuf.Append(formSplit[k]);
						stringBuf.Append(textSplit[k]);
					}
					// Appends the trailing template piece when the text supplied fewer parts than
					// the template has pieces.
					if(k<formSplit.Length) {
						stringBuf.Append(formSplit[k]);
					}

					_package.Texts[i] = stringBuf.ToString();
				}
			}

		}
		
		
		
		protected void ReadTextDataBlock(BigEndianReader reader)
		{
			int numEntries = CheckedCount(reader, reader.ReadInt32 (), "text");
			_package.Texts.Capacity = numEntries;
			
			for(int i=0; i<numEntries; ++i) {				
				// Each text is prefixed by its one-byte format index, and the string is decoded
				// back to real line feeds and colons.
				_indexFormat.Add ( reader.ReadByte() );
				_package.Texts.Add(QuizPackageLoaderQuizlet.ConvertPackageLineToString( reader.ReadString() ));
			}
		}
		
		protected void ReadTextRefDataBlock(BigEndianReader reader, List<string> texts)
		{
			int numEntries = CheckedCount(reader, reader.ReadInt32 (), "text reference");
			// Clears first, so a repeated chunk of the same kind replaces the earlier list rather
			// than extending it.
			texts.Clear ();
			texts.Capacity = numEntries;
			for(int i=0; i<numEntries; ++i)
			{
				texts.Add(reader.ReadString());
			}
		}

		
		
		private static int CheckedCount(BigEndianReader reader, int count, string msg)
		{
			if(count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position) {
				throw new System.Exception("PackageException: File format corrupted ("+msg+" count out of range)!");
			}
			return count;
		}

		// returns next position in stream
		protected int ReadMarkerAndChunkPosition(BigEndianReader reader, int position, out string name)
		{
			// A marker is '<', lowercase letters, then '|'; the builder starts as 20 spaces so
			// characters can be written by index. Any other character before '|' throws with the
			// partial name. If the first character is not '<', the name stays empty and the offset
			// check still runs.
			int index;
			char c;
			System.Text.StringBuilder sb;
			
			index = 0;
			sb = new System.Text.StringBuilder("                    ");
			
			
			if((c = reader.ReadChar()) == '<')
			{
				sb[index++] = c;
				
				while( (c = reader.ReadChar()) !='|' && c>='a' && c<='z' && index<sb.Capacity)
				{
					sb[index++] = c;
				}
				
				if(c != '|')
				{
					sb.Length = index;
					throw new System.Exception("PackageException: File format corrupted ("+sb.ToString()+" marker format corrupt)!");
				}
				
				sb[index++] = c;
			}

			sb.Length = index;
			// position is the offset right after the marker, where the next-chunk int sits; the
			// previous chunk's pointer must land exactly there.
			if(position != reader.BaseStream.Position) {
				throw new System.Exception("PackageException: File format corrupted ("+sb.ToString()+" marker index mismatch "+NGUIMath.DecimalToHex32(position)+" "+NGUIMath.DecimalToHex32((int)reader.BaseStream.Position)+")!");
			}
			
			
			// set name
			name = sb.ToString();
			
			// return position of next chunk!
			return reader.ReadInt32();
		}
		
		protected void SeekToEndOfUnknown(BigEndianReader reader, ref int position, string unkownMarker)
		{
			char c;
			int limit = 20; 
			
			// Starts at the byte before the next chunk's offset, the '|' of the next marker, and
			// steps back one byte per loop until that marker's '<' is found, with the counter
			// starting at 20 bounding the search. The final seek of -2 then places the cursor on
			// the byte before '<', where the current chunk's '>' is expected.
			reader.BaseStream.Seek (position-1, SeekOrigin.Begin);
			while( (c = reader.ReadChar()) !='<' &&  limit-->=0)
			{
				// go back 2 steps since we read one for checking before
				reader.BaseStream.Seek(-2, SeekOrigin.Current);
			}
			
			if(limit<0 || c!='<')
			{
				throw new System.Exception("PackageException: File format corrupted, can't catch up with unkown marker "+ unkownMarker +"!");
			}
			
			// set position to this '<'
			reader.BaseStream.Seek(-2, SeekOrigin.Current);
		}
		
		
		
		
		
		
		
		
		/// Card
		
		private void ReadCardDataBlock(BigEndianReader reader)
		{
			int numCards = CheckedCount(reader, reader.ReadInt32 (), "card");
			_package.Cards.Capacity = numCards;
			
			for(int i=0; i<numCards; ++i)
			{
				// Media Compounds
				QuizMediaCompound mediaCompoundFront = ReadQuizMediaCompund(reader);
				QuizMediaCompound mediaCompoundBack = ReadQuizMediaCompund(reader);
				
				// TagCombination
				int tagCombination = reader.ReadInt32 ();
				
				// Adding to Cards
				QuizCard card = new QuizCard(mediaCompoundFront, mediaCompoundBack, tagCombination);
				_package.Cards.Add (card);
			}
		}
		
		private QuizMediaCompound ReadQuizMediaCompund(BigEndianReader reader)
		{
			// On disk the image index comes before the audio index, both signed 16-bit, while the
			// constructor takes text, audio, image, so the order is swapped here.
			int text = reader.ReadInt32 ();
			int image = reader.ReadInt16 ();
			int audio = reader.ReadInt16 ();
			
			return new QuizMediaCompound(text, audio, image);
		}
		
		private void ReadTagCombinationDataBlock(BigEndianReader reader)
		{
			int numTagCombinations = CheckedCount(reader, reader.ReadInt32 (), "tag combination");
			
			_package.TagCombinations.Capacity = numTagCombinations;
			
			for(int i=0; i<numTagCombinations; ++i) 
			{
				// Each combination is a 16-bit count followed by that many 16-bit tag indices,
				// widened to ints.
				int tagnum = reader.ReadUInt16 ();
				
				// read all tags in sequence and then add to combinations
				int[] tagnums = new int[tagnum];
				for(int j=0; j<tagnum; ++j)
				{
					tagnums[j] = reader.ReadUInt16 ();
				}
				
				_package.TagCombinations.Add( tagnums );
			}
		}
	}
}
