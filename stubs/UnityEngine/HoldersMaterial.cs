// Stand-in for the Unity engine's Material, Shader, Texture and Texture2D (UnityEngine): they hold the values and pixels set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }

    public enum FilterMode
    {
        Bilinear,
        Trilinear,
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>The shader of that name; the same object each time for the same name.</summary>
        public static Shader Find(string name)
        {
            lock (Found)
            {
                if (!Found.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    Found[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Shader shader;
        public Texture mainTexture;
        public Vector2 mainTextureOffset = Vector2.zero;
        public Vector2 mainTextureScale = Vector2.one;
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        /// <summary>A copy of source with all its values.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            renderQueue = source.renderQueue;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        /// <summary>The "_Color" property.</summary>
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        /// <summary>The colour set under that name; white when none was set.</summary>
        public Color GetColor(string name) => _colors.TryGetValue(name, out Color c) ? c : Color.white;

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }
    }

    public class Texture : Object
    {
        protected int _width;
        protected int _height;

        public int width => _width;
        public int height => _height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;
    }

    /// <summary>A picture of width x height pixels kept as Color32, row by row from the bottom.</summary>
    public class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height)
        {
            SetSize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height)
        {
        }

        private void SetSize(int w, int h)
        {
            if (w < 0 || h < 0)
                throw new ArgumentException("Texture2D: negative size " + w + "x" + h);
            _width = w;
            _height = h;
            _pixels = new Color32[w * h];
        }

        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels32: " + (colors == null ? 0 : colors.Length)
                    + " colours given for " + _width + "x" + _height + " pixels.");
            Array.Copy(colors, _pixels, colors.Length);
        }

        /// <summary>Nothing to upload here: the pixels set are already what reads give back.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        /// <summary>
        /// Takes the size from a PNG (IHDR) header and gives a blank picture of that size; for other
        /// data it returns false and leaves the texture as it was.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h))
                return false;
            SetSize(w, h);
            return true;
        }

        private static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null)
                return false;
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d.Length >= 24 && d.AsSpan(0, 8).SequenceEqual(png) && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            return false;
        }
    }
}
