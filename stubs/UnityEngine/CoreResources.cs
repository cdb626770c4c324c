// Stand-in for the Unity engine's Resources and TextAsset (UnityEngine): assets read from the Resources folder beside the running program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return (byte[])_bytes.Clone(); }
        }

        // The bytes as UTF-8, without a byte order mark.
        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv" };
        private static readonly string[] ImageExtensions = { ".png" };
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        // The folder searched: Resources beside the running program.
        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // The first file named path.* that gives an asset of the type: text files a TextAsset,
        // images a Texture2D; null when there is none.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            List<string> files = new List<string>(Directory.GetFiles(dir));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (Path.GetFileNameWithoutExtension(file) != stem)
                {
                    continue;
                }
                bool isText = Array.IndexOf(TextExtensions, ext) >= 0;
                bool isImage = Array.IndexOf(ImageExtensions, ext) >= 0;
                if ((isText && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                    || (isImage && systemTypeInstance.IsAssignableFrom(typeof(Texture2D))))
                {
                    if (_loaded.TryGetValue(file, out Object cached) && cached)
                    {
                        return cached;
                    }
                    Object asset = isText ? new TextAsset(File.ReadAllBytes(file)) : (Object)LoadImage(File.ReadAllBytes(file));
                    asset.name = stem;
                    _loaded[file] = asset;
                    return asset;
                }
            }
            return null;
        }

        private static Texture2D LoadImage(byte[] data)
        {
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(data);
            return texture;
        }

        // Forgets the loaded assets; the next Load reads the files again.
        public static AsyncOperation UnloadUnusedAssets()
        {
            _loaded.Clear();
            return new AsyncOperation();
        }
    }
}
