using System;
 using System.IO;
using System.Text;

namespace Tools.IO
{
	public static class FileExtension
	{
		/// <summary>
		/// Despite the name this holds the line-feed character only, so carriage returns stay in
		/// the split lines.
		/// </summary>
		public static char[] CR = new char[]
		{
			'\n'
		};

		public static string[] ReadAllLines(string path)
		{
			string str = FileExtension.ReadAllText(path, null);
			// Empty lines are dropped, so line numbers in the result can differ from the file's.
			return str.Split(FileExtension.CR, StringSplitOptions.RemoveEmptyEntries);
		}

		public static string ReadAllText(string path, Encoding encoding = null)
		{
			byte[] array = FileExtension.ReadAllBytes(path);
			string result;
			if (encoding != null)
			{
				result = encoding.GetString(array, 0, array.Length);
			}
			else
			{
				result = Encoding.UTF8.GetString(array, 0, array.Length);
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
            // Each byte is written singly; single bytes have no byte order, so this is a plain
            // UTF-8 append.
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
