/*
 * Reads the fixed-layout format in which four 32-bit section offsets follow the version words, and
 * sections come in a set order: front media, back media, tag strings, cards. Each section opens
 * with a marker whose end offset must match the stored value and closes with '>'. Front and back
 * texts share one text list, and card back indices are shifted by the number of front texts. Audio
 * is stored per text index, and cards reuse their text index as audio and image index when the
 * content flags allow it. Identical tag lists share one entry in the package's tag combinations.
 */
using UnityEngine;
using System.Collections.Generic;
using Tools.IO;

namespace Model.Quiz
{
	public class QuizPackageLoaderV0 : QuizPackageLoaderBase
	{
		#region properties
		
		public static ushort VersionMajorHeader    { get { return (ushort)0x0000; } }
		
		#endregion
		#region loading
		
		protected override void LoadQuizPackage(BigEndianReader reader)
		{
			// Quiz Package Version Flags (including content flags)
			_package.Content = (QuizPackage.QuizPackageContent)(_versionMinor&0x7F);
			_versionMinor = (ushort)(_versionMinor>>8);
			_hasAudio = (_package.Content & QuizPackage.QuizPackageContent.Audio) == QuizPackage.QuizPackageContent.Audio;
			_hasImage = (_package.Content & QuizPackage.QuizPackageContent.Image) == QuizPackage.QuizPackageContent.Image;
			
			int markerFront = reader.ReadInt32();
			int markerBack = reader.ReadInt32();
			int markerTagstrings = reader.ReadInt32();
			int markerCard = reader.ReadInt32();
			
			// Read content
			ReadMedia(reader, "front", "<front|", markerFront);
			// Front text count; ReadCards adds it to every back index because back indices are
			// stored relative to the back section. With 10 front texts, a stored back index 2
			// becomes 12.
			int backTextsShift = _package.Texts.Count;
			ReadMedia(reader, "back", "<back|", markerBack);
			
			// some shift in pos ahead
			if(_versionMinor <= 0x50) {
				// For minors up to 0x50, (position+2)%4 bytes are skipped here: position 101 skips
				// 3 bytes to reach 104, while position 102 skips none.
				for(int shift=(int)(reader.BaseStream.Position+2)%4; shift>0; --shift) {
					reader.ReadByte();
				}
			}
			ReadTagStrings(reader, "tags", "<tagstrings|", markerTagstrings);
			ReadCards(reader, "card", "<card|", markerCard, backTextsShift);
		}
		
		private void ReadMedia(BigEndianReader reader, string msg, string comparemarker, int compareindex)
		{
			ReadMarkerString(reader, msg, comparemarker, compareindex);
			
			int numTexts, count;
			
			// text
			numTexts = count = reader.ReadInt32(); // Anzahl Str…ge
			CheckedCount(reader, numTexts, msg);
			_package.Texts.Capacity = _package.Texts.Count+numTexts;
			for(int i=0; i<count; i++) {
				_package.Texts.Add ( reader.ReadString() );
			} // for in
			
			// audioclips
			if(_hasAudio)
			{
				// Each clip carries its own index, and clips are placed by that index so that
				// audio position matches text position.
				count = reader.ReadInt32(); // Anzahl Audioclips
				_audioClips.Capacity = _audioClips.Count+numTexts;
				for(int i=0; i<count; i++) {
					int index;
					string filename = ReadAudioData(reader, out index);
					
					// Pads with empty names so the file lands at position index: with 2 entries
					// and index 5, three blanks fill positions 2 to 4 and the file goes to 5. An
					// index below the count is simply appended.
					while(index > _audioClips.Count) {
						_audioClips.Add(string.Empty);
					}
					_audioClips.Add (filename);
				} // for in
				
				// Fills up to the text count so every text, front and back, has an audio slot even
				// without a clip.
				for(int i=_audioClips.Count; i<_package.Texts.Count; ++i) {
					_audioClips.Add(string.Empty);
				}
			} // hasAudio
			
			ReadMarkerString(reader, msg+" end marker", ">");
		}
		
		
		
		private void ReadCards(BigEndianReader reader, string msg, string comparemarker, int compareindex, int shiftindex)
		{
			ReadMarkerString(reader, msg, comparemarker, compareindex);
			
			int numCards = CheckedCount(reader, reader.ReadInt32 (), msg);
			
			// Cards ...
			_package.Cards.Capacity = numCards;
			for(int i=0; i<numCards; i++) {
				
				int frontIndex = reader.ReadInt32 ();
				int backIndex = shiftindex + reader.ReadInt32 ();
				
				// Media-Compounds for both Cards
				
				QuizMediaCompound quizMediacompoundFrontCard = new QuizMediaCompound(frontIndex, (_hasAudio)? frontIndex : -1, (_hasImage)? frontIndex : -1);
				QuizMediaCompound quizMediacompoundBackCard = new QuizMediaCompound(backIndex, (_hasAudio)? backIndex : -1, (_hasImage)? backIndex : -1);
				
				// TagArray^
				int tagArrayArrayIndex = ReadCardTagsBlock(reader);
				
				_package.Cards.Add( new QuizCard (quizMediacompoundFrontCard, quizMediacompoundBackCard, tagArrayArrayIndex));
			} // for init
			
			//Revision 28.02.2013
			ReadMarkerString(reader, "card end marker", ">");
		}
		
		protected int ReadCardTagsBlock(BigEndianReader reader)
		{
			// The combination is order-sensitive: [1,2] and [2,1] end up as separate entries.
			int numTags = reader.ReadInt32 ();
			List<int> tagList = new List<int>();
			for(int j=0; j<numTags; ++j) {
				int tag = reader.ReadInt32 ();
				tagList.Add(tag);
			} // for init
			int[] cardTags = tagList.ToArray();
			int cardTagArrayID = -1;
			
			// Linear search for an identical combination: with combinations [[],[3]], a card
			// tagged [3] gets 1, while [4] is appended as 2.
			for(int i=0; i<_package.TagCombinations.Count; ++i)
			{
				int[] tagsComparison = _package.TagCombinations[i];
				
				if(CompareTagArrays(cardTags, tagsComparison)) 
				{
					cardTagArrayID = i;
					break;
				}
			}
			
			if(cardTagArrayID<0)
			{
				cardTagArrayID = _package.TagCombinations.Count;
				_package.TagCombinations.Add( cardTags );
			}
			
			return cardTagArrayID;
		}

		private static int CheckedCount(BigEndianReader reader, int count, string msg)
		{
			if(count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position) {
				throw new System.Exception("PackageException: File format corrupted ("+msg+" count out of range)!");
			}
			return count;
		}

		protected bool CompareTagArrays(int[] a, int[] b)
		{
			// compare element by element
			if(a.Length!=b.Length) {
				return false;
			}
			
			for(int i=0; i<a.Length; ++i) {
				if(a[i]!=b[i]) {
					return false;
				}
			}
			
			return true; // both sequences are the same
		}
		
		#endregion
	}
}
