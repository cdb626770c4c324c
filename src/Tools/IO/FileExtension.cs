/*
 * Wraps whole-file reads and writes around byte arrays, with UTF-8 whenever no encoding is given.
 * AppendAllText instead appends UTF-8 text byte by byte through BigEndianWriter.
 */
using System;
 using System.IO;
using System.Text;

namespace Tools.IO
{
	public static class FileExtension
	{
		/// <summary>
		/// The line-feed character only, so carriage returns stay in the split lines.
		/// </summary>
		public static char[] LF = new char[]
		{
			'\n'
		};

		public static string[] ReadAllLines(string path)
		{
			string text = FileExtension.ReadAllText(path, null);
			// Empty entries are dropped, so blank lines vanish and positions in the result no
			// longer match the file's lines.
			return text.Split(FileExtension.LF, StringSplitOptions.RemoveEmptyEntries);
		}

		public static string ReadAllText(string path, Encoding encoding = null)
		{
			byte[] bytes = FileExtension.ReadAllBytes(path);
			string result;
			if (encoding != null)
			{
				result = encoding.GetString(bytes, 0, bytes.Length);
			}
			else
			{
				result = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
			return result;
		}

		public static byte[] ReadAllBytes(string path)
		{
			return File.ReadAllBytes(path);
		}

		public static void WriteAllText(string path, string text, Encoding encoding = null)
		{
			byte[] bytes;
			if (encoding != null)
			{
				bytes = encoding.GetBytes(text);
			}
			else
			{
				// GetBytes adds no byte-order mark to the output.
				bytes = Encoding.UTF8.GetBytes(text);
			}
			FileExtension.WriteAllBytes(path, bytes);
		}

        public static void WriteAllBytes(string path, byte[] bytes)
		{
            File.WriteAllBytes(path, bytes);
		}

		public static void AppendAllText(string path, string text)
		{
            // FileMode.Append creates the file if it is missing; single bytes are not swapped, so
            // the file gains exactly the UTF-8 bytes.
            using (BigEndianWriter bigEndianWriter = new BigEndianWriter(File.Open(path, FileMode.Append)))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				for (int i = 0; i < bytes.Length; i++)
				{
					bigEndianWriter.Write(bytes[i]);
				}
			}
		}
	}
}
