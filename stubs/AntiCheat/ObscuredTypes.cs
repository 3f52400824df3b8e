// Stand-in for Anti-Cheat Toolkit's ObscuredTypes: plain serializable value holders, no encryption.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// In this stub the int sits unencrypted in hiddenValue, unlike Anti-Cheat Toolkit, which keeps
    /// it encrypted under a random key and can report memory tampering.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable, IFormattable
    {
        private int hiddenValue;
        public ObscuredInt(int value) { hiddenValue = value; }
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.hiddenValue;
        public static ObscuredInt operator ++(ObscuredInt input) => new ObscuredInt(input.hiddenValue + 1);
        public static ObscuredInt operator --(ObscuredInt input) => new ObscuredInt(input.hiddenValue - 1);
        public bool Equals(ObscuredInt other) => hiddenValue == other.hiddenValue;
        public override bool Equals(object obj) => obj is ObscuredInt o ? Equals(o) : obj is int i && i == hiddenValue;
        public override int GetHashCode() => hiddenValue.GetHashCode();
        public int CompareTo(ObscuredInt other) => hiddenValue.CompareTo(other.hiddenValue);
        public int CompareTo(object obj) => obj is ObscuredInt o ? CompareTo(o) : hiddenValue.CompareTo(obj);
        public override string ToString() => hiddenValue.ToString();
        public string ToString(string format) => hiddenValue.ToString(format);
        public string ToString(string format, IFormatProvider provider) => hiddenValue.ToString(format, provider);
    }

    /// <summary>
    /// As with ObscuredInt, the long is stored plainly here, with no encryption or tamper check.
    /// </summary>
    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>, IComparable<ObscuredLong>, IComparable, IFormattable
    {
        private long hiddenValue;
        public ObscuredLong(long value) { hiddenValue = value; }
        public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);
        public static implicit operator long(ObscuredLong value) => value.hiddenValue;
        public static ObscuredLong operator ++(ObscuredLong input) => new ObscuredLong(input.hiddenValue + 1);
        public static ObscuredLong operator --(ObscuredLong input) => new ObscuredLong(input.hiddenValue - 1);
        public bool Equals(ObscuredLong other) => hiddenValue == other.hiddenValue;
        public override bool Equals(object obj) => obj is ObscuredLong o ? Equals(o) : obj is long l && l == hiddenValue;
        public override int GetHashCode() => hiddenValue.GetHashCode();
        public int CompareTo(ObscuredLong other) => hiddenValue.CompareTo(other.hiddenValue);
        public int CompareTo(object obj) => obj is ObscuredLong o ? CompareTo(o) : hiddenValue.CompareTo(obj);
        public override string ToString() => hiddenValue.ToString();
        public string ToString(string format) => hiddenValue.ToString(format);
        public string ToString(string format, IFormatProvider provider) => hiddenValue.ToString(format, provider);
    }

    /// <summary>
    /// The bool is likewise kept plainly here, unlike the encrypted Anti-Cheat Toolkit version.
    /// </summary>
    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool hiddenValue;
        public ObscuredBool(bool value) { hiddenValue = value; }
        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.hiddenValue;
        public bool Equals(ObscuredBool other) => hiddenValue == other.hiddenValue;
        public override bool Equals(object obj) => obj is ObscuredBool o ? Equals(o) : obj is bool b && b == hiddenValue;
        public override int GetHashCode() => hiddenValue.GetHashCode();
        public override string ToString() => hiddenValue.ToString();
    }
}
