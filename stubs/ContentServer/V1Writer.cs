// Stand-in for the game's package server's package builder: writes quiz packages in the game's V1
// format (the layout Model/Quiz/QuizPackageLoaderV1 reads) from plain card lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentServer
{
    /// <summary>
    /// A card list is UTF-8 text. Empty lines and lines starting with '#' are skipped; the first
    /// other line is the package name; "@key:text" lines are attributions; "!oneway" and
    /// "!backside" set those content flags. Every other line is a card: front TAB back, then
    /// optional TAB-separated fields: fi=file / bi=file (image on the front / back, .png),
    /// fa=file / ba=file (audio, .mp3), with paths relative to the card list's folder, and
    /// tags=a,b (the card's tags; the game draws wrong answers from a card's first tag).
    /// </summary>
    public static class V1Writer
    {
        private const uint Check0 = 0xEF445150;
        private const uint Check1 = 0x0D0A1A0A;
        private const ushort VersionMajor = 1;
        private const int VersionMinor = 0;
        private const int FlagText = 0x01, FlagAudio = 0x02, FlagImage = 0x04, FlagOneWay = 0x40, FlagBackside = 0x60;

        public static byte[] Build(string cardsFile)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(cardsFile));
            string name = null;
            int flags = FlagText;
            List<string> texts = new List<string>(), images = new List<string>(), audios = new List<string>();
            List<string> tags = new List<string>(), attributions = new List<string>();
            List<string> combinations = new List<string> { "" };
            List<int[]> cards = new List<int[]>(); // front text, image, audio, back text, image, audio, tag combination

            foreach (string raw in File.ReadAllLines(cardsFile, Encoding.UTF8))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                if (name == null) { name = line.Trim(); continue; }
                if (line.StartsWith("@")) { attributions.Add(line.Substring(1).Trim()); continue; }
                if (line.Trim() == "!oneway") { flags |= FlagOneWay; continue; }
                if (line.Trim() == "!backside") { flags |= FlagBackside; continue; }

                string[] fields = line.Split('\t');
                if (fields.Length < 2)
                    throw new FormatException(cardsFile + ": a card needs front TAB back: " + line);
                int[] card = { IndexOf(texts, fields[0].Trim()), -1, -1, IndexOf(texts, fields[1].Trim()), -1, -1, 0 };
                for (int i = 2; i < fields.Length; i++)
                {
                    string field = fields[i].Trim();
                    if (field.StartsWith("tags="))
                    {
                        List<string> indices = new List<string>();
                        foreach (string tag in field.Substring(5).Split(','))
                            if (tag.Trim().Length > 0) indices.Add(IndexOf(tags, tag.Trim()).ToString());
                        card[6] = IndexOf(combinations, string.Join(",", indices));
                    }
                    else if (field.Length > 3 && field[2] == '=' && "fb".IndexOf(field[0]) >= 0 && "ia".IndexOf(field[1]) >= 0)
                    {
                        bool image = field[1] == 'i';
                        string file = Path.GetFullPath(Path.Combine(dir, field.Substring(3)));
                        if (!File.Exists(file)) throw new FileNotFoundException(cardsFile + ": no media file " + file);
                        card[(field[0] == 'f' ? 0 : 3) + (image ? 1 : 2)] = IndexOf(image ? images : audios, file);
                        flags |= image ? FlagImage : FlagAudio;
                    }
                    else if (field.Length > 0)
                    {
                        throw new FormatException(cardsFile + ": unknown card field " + field);
                    }
                }
                cards.Add(card);
            }
            if (name == null) throw new FormatException(cardsFile + ": no package name");

            Package p = new Package();
            p.U32(Check0);
            p.U32(Check1);
            p.U16(VersionMajor);
            p.U16((ushort)(VersionMinor << 8 | flags));
            p.Next = p.Position; // the first chunk's position
            p.I32(-1);

            p.Chunk("package");
            p.Str(name);
            p.Chunk("text");
            p.I32(texts.Count);
            foreach (string text in texts)
            {
                p.W.Write((byte)0); // no format text
                p.Str(text.Replace("\n", "\x1F").Replace("\r", "\x1F").Replace(":", "\x1D"));
            }
            p.Chunk("tag");
            p.Strings(tags);
            p.Chunk("tagcomb");
            p.I32(combinations.Count);
            foreach (string combination in combinations)
            {
                string[] indices = combination.Length == 0 ? new string[0] : combination.Split(',');
                p.U16((ushort)indices.Length);
                foreach (string index in indices) p.U16(ushort.Parse(index));
            }
            p.Chunk("card");
            p.I32(cards.Count);
            foreach (int[] card in cards)
            {
                for (int side = 0; side < 6; side += 3)
                {
                    p.I32(card[side]);
                    p.U16((ushort)(short)card[side + 1]);
                    p.U16((ushort)(short)card[side + 2]);
                }
                p.I32(card[6]);
            }
            if (images.Count > 0)
            {
                p.Chunk("image");
                p.Media(images);
            }
            if (audios.Count > 0)
            {
                p.Chunk("audio");
                p.Media(audios);
            }
            p.Chunk("attribution"); // last: the game's preload stops after it
            p.Strings(attributions);
            p.W.Write((byte)'>');
            return p.Bytes.ToArray();
        }

        private static int IndexOf(List<string> list, string item)
        {
            int index = list.IndexOf(item);
            if (index >= 0) return index;
            list.Add(item);
            return list.Count - 1;
        }

        /// <summary>
        /// The bytes written so far; integers are big-endian, strings length-prefixed UTF-8.
        /// </summary>
        private class Package
        {
            public readonly MemoryStream Bytes = new MemoryStream();
            public readonly BinaryWriter W;
            public long Next = -1;
            private bool _inChunk;

            public Package()
            {
                W = new BinaryWriter(Bytes, new UTF8Encoding(false));
            }

            public long Position { get { return Bytes.Position; } }

            public void U32(uint v) { W.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }
            public void I32(int v) { U32((uint)v); }
            public void U16(ushort v) { W.Write(new[] { (byte)(v >> 8), (byte)v }); }
            public void Str(string s) { W.Write(s); }

            public void Strings(List<string> list)
            {
                I32(list.Count);
                foreach (string s in list) Str(s);
            }

            /// <summary>
            /// Ends the chunk before with '>' and starts "&lt;name|"; the position just after '|'
            /// goes into the slot the chunk before left, and this chunk's slot holds -1 until
            /// another chunk follows.
            /// </summary>
            public void Chunk(string name)
            {
                if (_inChunk) W.Write((byte)'>');
                _inChunk = true;
                W.Write(Encoding.ASCII.GetBytes("<" + name + "|"));
                long here = Position;
                Bytes.Position = Next;
                I32((int)here);
                Bytes.Position = here;
                Next = here;
                I32(-1);
            }

            /// <summary>
            /// Each file: the index (with type 0, png or mp3, in the top byte), the size, then the bytes.
            /// </summary>
            public void Media(List<string> files)
            {
                I32(files.Count);
                for (int i = 0; i < files.Count; i++)
                {
                    byte[] data = File.ReadAllBytes(files[i]);
                    I32(i);
                    I32(data.Length);
                    W.Write(data);
                }
            }
        }
    }
}
