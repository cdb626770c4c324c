/*
 * Turns a byte buffer into a file of big-endian 32-bit words and back. Encode pads the data to
 * whole words plus a word holding the pad count, XORs those words with two running masks started
 * from r and f, and frames them with two check words, a seed word and a closing word. Decode
 * checks the frame and removes the masks, and DecodeText strips the padding and decodes UTF-8,
 * with both sides using the _val fixed by the static constructor.
 */
using System.IO;
using System.Text;
using MathExtension;

namespace Tools.IO
{
	public static class DecoderEncoder
	{
		private static int _base;
		private static int _val;
		private static uint check0;
		private static uint check1;
		private static byte[] _z;
		private static byte[] _s;

        static DecoderEncoder()
        {
            _base = 1;
            _val = -1;
			check0 = 4014231888u;
			check1 = 218765834u;
			_z = new byte[8];
			_s = new byte[4];
			// _base becomes 5 and then 10, and num becomes its square; _val is then built from
			// these and is not changed again.
			_base = (_base << 2) + 1;
		    _base = _base*(_val + 3);
			int num = _base * _base;
			_val = _base;
			for (int i = 0; i < 2; i++)
			{
				switch (i)
				{
				case 0:
					_val *= _base;
					_val *= _base;
					break;
				case 1:
					_val *= num;
					break;
				case 2:
					_val += _base;
					break;
				}
				_val += _base;
			}
			for (int j = 0; j < 4; j++)
			{
				// The shifts come out as 24, 16, 8 and 0, which DecodeText uses to take a word's
				// bytes most significant first.
				_s[j] = (byte)((3 - j) << 3);
			}
		}

		public static int GetVal
		{
			get
			{
				return _val;
			}
		}

		public static bool LoadAndCheckHeader(BigEndianReader reader)
		{
			uint num = reader.ReadUInt32();
			uint num2 = reader.ReadUInt32();
			return num2 == check1 && num == check0;
		}

		internal static void EncodeText(MemoryStream stream, string x, RandomExt r, int f)
		{
			DecoderEncoder.Encode(stream, x, r, f);
		}

		internal static void Encode(string x, byte[] b, int f)
		{
			using (MemoryStream memoryStream = new MemoryStream(b.Length + 16))
			{
				memoryStream.Write(b, 0, b.Length);
				RandomExt r = new RandomExt();
				DecoderEncoder.EncodeText(memoryStream, x, r, f);
				memoryStream.Close();
			}
		}

		internal static void Encode(MemoryStream stream, string x, RandomExt r, int f)
		{
			int num = (DecoderEncoder._val + 1) * DecoderEncoder._val;
			int num2 = (DecoderEncoder._val << 31) ^ DecoderEncoder._val ^ (DecoderEncoder._val >> 7);
			// Assumes the stream sits at its end: 1 to 4 zero bytes reach a word boundary (4 when
			// already aligned), and then the _z[4..7] word carries that count in its low byte.
			DecoderEncoder._z[7] = (byte)(4 - (int)stream.Position % 4);
			stream.Write(DecoderEncoder._z, 0, (int)DecoderEncoder._z[7]);
			stream.Write(DecoderEncoder._z, 4, 4);
			stream.Flush();
			stream.Seek(0L, SeekOrigin.Begin);
			int num3;
			int num4;
			int num5;
			int num6;
			int[] array;
			// Disposing this reader also closes the caller's stream.
			using (BigEndianReader bigEndianReader = new BigEndianReader(stream))
			{
				num3 = r.Next();
				num5 = 3;
				// Slots 0 to 2 and the last slot frame the data, which fills slots 3 to Length -
				// 2.
				array = new int[bigEndianReader.BaseStream.Length / 4L + 4L];
				array[2] = num3;
				num6 = array.Length - 1;
				while (num5 < num6)
				{
					array[num5++] = bigEndianReader.ReadInt32();
				}
			}
			array[0] = (int)DecoderEncoder.check0;
			array[1] = (int)DecoderEncoder.check1;
			num4 = r.Next();
			num6 = array.Length - 1;
			num5 = 3;
			// The two seeds XORed together, so Decode can recover the second one from the seed
			// word.
			array[num6] = (num4 ^ num3);
			num4 ^= f;
			while (num5 < num6)
			{
				array[num5] = array[num5++] ^ num3 ^ num4;
				num3 += num;
				num4 -= num2;
			}
			num5 = 0;
			using (BigEndianWriter bigEndianWriter = new BigEndianWriter(File.Open(x, FileMode.Create)))
			{
				while (num5 <= num6)
				{
					bigEndianWriter.Write(array[num5++]);
				}
			}
		}

		internal static void DecodeText(string s, out string t, RandomExt r, int f)
		{
			int[] array;
			DecoderEncoder.Decode(s, out array, r, f);
			int num = array[array.Length - 1];
			// Example: 5 input bytes get 3 zeros plus the count word, giving 3 words; the last
			// word holds 3, so (3 - 1) * 4 - 3 = 5 bytes remain.
			byte[] bytes = new byte[(array.Length - 1) * 4 - num];
			int num2 = 0;
			int num3 = 0;
			while (num2 < bytes.Length)
			{
				int num4 = num2 % 4;
				byte b = (byte)(array[num3] >> DecoderEncoder._s[num4]);
				bytes[num2] = b;
				if (num4 == 3)
				{
					num3++;
				}
				num2++;
			}
			t = Encoding.UTF8.GetString(bytes);
		}

		internal static void Decode(string s, out int[] x, RandomExt r, int f)
		{
			int num = (DecoderEncoder._val + 1) * DecoderEncoder._val;
			int num2 = (DecoderEncoder._val << 31) ^ DecoderEncoder._val ^ (DecoderEncoder._val >> 7);
			int num3;
			int num4;
			int i;
			int num5;
			using (BigEndianReader bigEndianReader = new BigEndianReader(File.Open(s, FileMode.Open)))
			{
				if (!DecoderEncoder.LoadAndCheckHeader(bigEndianReader))
				{
				    throw new System.Exception("wrong header");
				}
				i = 0;
				x = new int[bigEndianReader.BaseStream.Length / 4L - 4L];
				num4 = bigEndianReader.ReadInt32();
				while (i < x.Length)
				{
					x[i++] = bigEndianReader.ReadInt32();
				}
				num3 = bigEndianReader.ReadInt32();
			}
			num5 = x.Length;
			i = 0;
			// Recovers Encode's second seed and applies f again; the masks then step with swapped
			// roles, so each word gets the same XOR back.
			num3 ^= num4;
			num3 ^= f;
			while (i < num5)
			{
				x[i] = (x[i++] ^ num3 ^ num4);
				num3 -= num2;
				num4 += num;
			}
		}
	}
}
