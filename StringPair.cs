/*
 * Holds a key and a value as strings and compares pairs by content. It also copies both strings to
 * and from a native pair of ANSI pointers on the global heap. WriteNative allocates the two
 * blocks, ReadNative copies them back, and FreeNative must follow to release them.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
internal struct StringPair : IEquatable<StringPair>
{
  public string Key;
  public string Value;

  public StringPair(string key, object value)
  {
    this.Key = key;
    // The value is stored as its ToString text, and null stays null.
    this.Value = value == null ? (string) null : value.ToString();
  }

  public bool Equals(StringPair other) => string.Equals(this.Key, other.Key) && string.Equals(this.Value, other.Value);

  public override bool Equals(object obj) => obj != null && obj is StringPair other && this.Equals(other);

  /// <summary>
  /// Combines both hashes with the multiplier 397, with null counting as 0, so equal pairs always
  /// hash alike.
  /// </summary>
  public override int GetHashCode() => (this.Key != null ? this.Key.GetHashCode() : 0) * 397 ^ (this.Value != null ? this.Value.GetHashCode() : 0);

  public static bool operator ==(StringPair left, StringPair right) => left.Equals(right);

  public static bool operator !=(StringPair left, StringPair right) => !left.Equals(right);

  internal void FreeNative(ref StringPair.NativeStringPair native)
  {
    Marshal.FreeHGlobal(native.KeyPointer);
    Marshal.FreeHGlobal(native.ValuePointer);
  }

  internal void ReadNative(ref StringPair.NativeStringPair native)
  {
    this.Key = Marshal.PtrToStringAnsi(native.KeyPointer);
    this.Value = Marshal.PtrToStringAnsi(native.ValuePointer);
  }

  internal void WriteNative(ref StringPair.NativeStringPair native)
  {
    native.KeyPointer = Marshal.StringToHGlobalAnsi(this.Key);
    native.ValuePointer = Marshal.StringToHGlobalAnsi(this.Value);
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal struct NativeStringPair
  {
    public IntPtr KeyPointer;
    public IntPtr ValuePointer;
  }
}
