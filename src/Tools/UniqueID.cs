using System;
using System.Text;

namespace Tools
{
    /// <summary>
    /// A 128-bit template ID kept in saves and used as a dictionary key. A string gets a fixed
    /// 128-bit hash of its text. Null is all zero.
    /// </summary>
    [Serializable]
    public struct UniqueID : IEquatable<UniqueID>
    {
        public static readonly UniqueID Null = new UniqueID(0UL, 0UL);

        private ulong _upper;
        private ulong _lower;

        /// <summary>The halves in the order BigEndianWriter writes them: upper, then lower.</summary>
        public UniqueID(ulong upper, ulong lower)
        {
            _upper = upper;
            _lower = lower;
        }

        public UniqueID(string id)
        {
            byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(id));
            using (IO.BigEndianReader reader = new IO.BigEndianReader(new System.IO.MemoryStream(hash)))
            {
                _upper = reader.ReadUInt64();
                _lower = reader.ReadUInt64();
            }
        }

        public ulong GetUpper
        {
            get { return _upper; }
        }

        public ulong GetLower
        {
            get { return _lower; }
        }

        public static bool operator ==(UniqueID a, UniqueID b)
        {
            return a._upper == b._upper && a._lower == b._lower;
        }

        public static bool operator !=(UniqueID a, UniqueID b)
        {
            return !(a == b);
        }

        public bool Equals(UniqueID other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is UniqueID && this == (UniqueID)obj;
        }

        public override int GetHashCode()
        {
            return (_upper ^ _lower).GetHashCode();
        }
    }
}
