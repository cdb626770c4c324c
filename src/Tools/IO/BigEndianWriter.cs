/*
 * Writes big-endian numbers on top of BinaryWriter by byte-swapping each 16- or 32-bit value on
 * little-endian hosts before the base class writes it. Signed and 64-bit writes funnel into those,
 * so BigEndianReader gets the same values back.
 */
using System;
using System.IO;
using System.Text;

namespace Tools.IO
{
	public class BigEndianWriter : BinaryWriter
	{
		public BigEndianWriter(Stream stream) : base(stream)
		{
		}

		public BigEndianWriter(Stream stream, Encoding encoding) : base(stream, encoding)
		{
		}

		public override void Write(uint value)
		{
			if (BitConverter.IsLittleEndian)
			{
				ushort high = (ushort)(value >> 16);
				ushort low = (ushort)(value & 0xffff);
				uint swappedHigh = (ushort)((high >> 8) | (high << 8));
				uint swappedLow = (ushort)((low >> 8) | (low << 8));
				value = (swappedLow << 16) | swappedHigh;
			}
			base.Write(value);
		}

		public override void Write(int value)
		{
			this.Write((uint)value);
		}

		public override void Write(ushort value)
		{
			if (BitConverter.IsLittleEndian)
			{
				value = (ushort)((value >> 8) | (value << 8));
			}
			base.Write(value);
		}

		public override void Write(short value)
		{
			this.Write((ushort)value);
		}

		public override void Write(ulong value)
		{
			// The high word goes first, so 0x0102030405060708 becomes the bytes 01 through 08.
			this.Write((uint)(value >> 32));
			this.Write((uint)(value & 0xffffffff));
		}

		public override void Write(long value)
		{
			this.Write((ulong)value);
		}

		public void Write(UniqueID uniqueID)
		{
			this.Write(uniqueID.GetUpper);
			this.Write(uniqueID.GetLower);
		}

		public const char Newline = '\n';

		/// <summary>
		/// Writes each character in the writer's encoding with no length prefix or terminator, so
		/// unlike WriteLine it can't be read back by ReadLine.
		/// </summary>
		public void WriteString(string word)
		{
			char[] characters = word.ToCharArray();
			for (int i = 0; i < characters.Length; i++)
			{
				base.Write(characters[i]);
			}
		}

		public void WriteLine(string line)
		{
			// Uses BinaryWriter's length-prefixed string write, which is the layout
			// BigEndianReader.ReadLine expects when it was given Encoding.UTF8.
			this.Write(line + Newline);
		}
	}
}
