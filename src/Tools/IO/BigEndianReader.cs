/*
 * Reads big-endian numbers on top of BinaryReader. Each override takes the native little-endian
 * value from the base class and byte-swaps it on little-endian hosts, and the signed and 64-bit
 * reads reuse the unsigned 16- and 32-bit ones, mirroring BigEndianWriter.
 */
using System;
using System.IO;
using System.Text;

namespace Tools.IO
{
	public class BigEndianReader : BinaryReader
	{
		private bool _utf8enconding;

		public BigEndianReader(Stream stream) : base(stream)
		{
		}

		public BigEndianReader(Stream stream, Encoding encoding) : base(stream, encoding)
		{
		    // Encoding defines no == operator, so this compares references: only the Encoding.UTF8
		    // instance itself turns on the length-prefixed ReadLine path.
		    _utf8enconding = encoding == Encoding.UTF8;
		}

		public override uint ReadUInt32()
		{
			uint value = base.ReadUInt32();
			// Example: bytes 12 34 56 78 arrive as 0x78563412, and swapping each half and
			// exchanging the halves gives 0x12345678.
			if (BitConverter.IsLittleEndian)
			{
				ushort high = (ushort)(value >> 16);
				ushort low = (ushort)(value & 0xffff);
				high = (ushort)((high << 8) | (high >> 8));
				low = (ushort)((low << 8) | (low >> 8));
				value = high | ((uint)low << 16);
			}
			return value;
		}

		public override int ReadInt32()
		{
			return (int)this.ReadUInt32();
		}

		public override ushort ReadUInt16()
		{
			ushort value = base.ReadUInt16();
			if (BitConverter.IsLittleEndian)
			{
				value = (ushort)((value >> 8) | (value << 8));
			}
			return value;
		}

		public override short ReadInt16()
		{
			return (short)this.ReadUInt16();
		}

		public override ulong ReadUInt64()
		{
			// The first four bytes form the high word, matching BigEndianWriter.Write(ulong).
			ulong high = this.ReadUInt32();
			ulong low = this.ReadUInt32();
			return (high << 32) | low;
		}

		public override long ReadInt64()
		{
			return (long)this.ReadUInt64();
		}

		public UniqueID ReadUniqueID()
		{
			// The first eight bytes go to UniqueID's upper half, which BigEndianWriter writes first.
			ulong lower = this.ReadUInt64();
			ulong upper = this.ReadUInt64();
			return new UniqueID(lower, upper);
		}

		public void ReadAndCheckString(string checkString)
		{
			StringBuilder stringBuilder = new StringBuilder(checkString);
			// Reads exactly checkString.Length characters, however many bytes they take in the
			// reader's encoding; an empty checkString reads nothing and passes.
			for (int j = 0; j < stringBuilder.Length; j++)
			{
				stringBuilder[j] = this.ReadChar();
			}
			string marker = stringBuilder.ToString();
			if (marker != checkString)
			{
				throw new Exception("wrong marker (" + checkString + "/" + this.BaseStream.Position + ")");
			}
		}

		public string ReadLine()
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (this._utf8enconding)
			{
				// Expects a length-prefixed string ending in the newline that
				// BigEndianWriter.WriteLine appends; a stored empty string makes Remove throw.
				stringBuilder.Append(ReadString());
				stringBuilder.Remove(stringBuilder.Length - 1, 1);
			}
			else
			{
				// The '\n' is consumed but not kept, and reaching the end of the stream first
				// makes ReadChar throw.
				for (char c = ReadChar(); c != '\n'; c = ReadChar())
				{
					stringBuilder.Append(c);
				}
			}
		    return stringBuilder.ToString();
		}
	}
}
