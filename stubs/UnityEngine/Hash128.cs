// Stand-in for the Unity engine: Hash128, a 128-bit hash as asset bundle versions carry it.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        private ulong m_u64_0;
        private ulong m_u64_1;

        /// Reads the 32 hex digits that ToString writes.
        public static Hash128 Parse(string hashString)
        {
            Hash128 pHash = new Hash128();
            string strHex = (hashString ?? string.Empty).PadRight(32, '0');
            ulong.TryParse(strHex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out pHash.m_u64_0);
            ulong.TryParse(strHex.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out pHash.m_u64_1);
            return pHash;
        }

        public override string ToString()
        {
            return m_u64_0.ToString("x16") + m_u64_1.ToString("x16");
        }

        public bool Equals(Hash128 other) { return m_u64_0 == other.m_u64_0 && m_u64_1 == other.m_u64_1; }
        public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
        public override int GetHashCode() { return m_u64_0.GetHashCode() ^ m_u64_1.GetHashCode(); }
    }
}
