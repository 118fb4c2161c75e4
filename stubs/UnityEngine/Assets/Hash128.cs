// Stand-in for Unity's Hash128 (UnityEngine): a bundle's version hash, as a manifest gives it.
using System;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly string _value;

        private Hash128(string value)
        {
            _value = value;
        }

        /// <summary>
        /// Any non-empty trimmed text counts as valid here, even if it is not hex; Unity's Hash128
        /// holds 128 bits parsed from hex.
        /// </summary>
        public bool isValid
        {
            get { return !string.IsNullOrEmpty(_value); }
        }

        public static Hash128 Parse(string hashString)
        {
            return new Hash128((hashString ?? string.Empty).Trim().ToLowerInvariant());
        }

        public bool Equals(Hash128 other)
        {
            return string.Equals(_value ?? string.Empty, other._value ?? string.Empty, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (_value ?? string.Empty).GetHashCode();
        }

        public static bool operator ==(Hash128 a, Hash128 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Hash128 a, Hash128 b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return _value ?? string.Empty;
        }
    }
}
