// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types: values that convert to and from their plain type (kept plain here), serialized as the plain value.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Json.NET writes each obscured value as its plain number or string and reads it back through
    /// the implicit conversions. A JSON null gives a null ObscuredString or a zero-valued struct.
    /// The structs also compare equal to a boxed plain value of their own type.
    /// </summary>
    [Serializable, JsonConverter(typeof(ObscuredConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        [SerializeField] int value;
        ObscuredInt(int v) { value = v; }
        public static implicit operator ObscuredInt(int v) { return new ObscuredInt(v); }
        public static implicit operator int(ObscuredInt o) { return o.value; }
        public bool Equals(ObscuredInt other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredInt ? Equals((ObscuredInt)obj) : obj is int && value == (int)obj; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable, JsonConverter(typeof(ObscuredConverter))]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        [SerializeField] long value;
        ObscuredLong(long v) { value = v; }
        public static implicit operator ObscuredLong(long v) { return new ObscuredLong(v); }
        public static implicit operator long(ObscuredLong o) { return o.value; }
        public bool Equals(ObscuredLong other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredLong ? Equals((ObscuredLong)obj) : obj is long && value == (long)obj; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable, JsonConverter(typeof(ObscuredConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        [SerializeField] float value;
        ObscuredFloat(float v) { value = v; }
        public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat(v); }
        public static implicit operator float(ObscuredFloat o) { return o.value; }
        public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat ? Equals((ObscuredFloat)obj) : obj is float && value.Equals((float)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable, JsonConverter(typeof(ObscuredConverter))]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        [SerializeField] string value;
        ObscuredString() { value = string.Empty; }   // what a serialized field's loader creates
        ObscuredString(string v) { value = v; }
        public static implicit operator ObscuredString(string v) { return v == null ? null : new ObscuredString(v); }
        public static implicit operator string(ObscuredString o) { return o == null ? null : o.value; }
        public bool Equals(ObscuredString other) { return !ReferenceEquals(other, null) && value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredString ? Equals((ObscuredString)obj) : obj is string && value == (string)obj; }
        public override int GetHashCode() { return value == null ? 0 : value.GetHashCode(); }
        public override string ToString() { return value; }
    }

    // Reads and writes obscured values as their plain JSON value (e.g. "coin": 500).
    sealed class ObscuredConverter : JsonConverter
    {
        public override bool CanConvert(Type t)
        {
            return t == typeof(ObscuredInt) || t == typeof(ObscuredLong) || t == typeof(ObscuredFloat) || t == typeof(ObscuredString);
        }

        public override void WriteJson(JsonWriter writer, object v, JsonSerializer serializer)
        {
            if (v is ObscuredInt) writer.WriteValue((int)(ObscuredInt)v);
            else if (v is ObscuredLong) writer.WriteValue((long)(ObscuredLong)v);
            else if (v is ObscuredFloat) writer.WriteValue((float)(ObscuredFloat)v);
            else writer.WriteValue((string)(v as ObscuredString));
        }

        public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
        {
            if (Nullable.GetUnderlyingType(t) != null) t = Nullable.GetUnderlyingType(t);
            object v = reader.Value;
            if (t == typeof(ObscuredString)) return (ObscuredString)(v == null ? null : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            if (v == null) return Activator.CreateInstance(t);
            if (t == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(v, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(ObscuredLong)) return (ObscuredLong)Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture);
            return (ObscuredFloat)Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
