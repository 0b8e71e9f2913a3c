/*
 * Compares byte ranges in a loop whose work depends only on the length, not on where bytes differ.
 * It also clears buffers, and each public overload checks its arguments before the shared private
 * helper runs. The hex encoders pick each digit with arithmetic masks instead of a branch, and the
 * remaining helpers convert to and from Base64.
 */
using System;
using System.Runtime.CompilerServices;

#nullable disable
internal static class ConstantTime
{
  internal static bool ConstantTimeEquals(byte[] left, byte[] right)
  {
    if (left == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667335595));
    if (right == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667335614));
    // Arrays of different lengths throw rather than returning false.
    if ((uint) left.Length != (uint) right.Length)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667335617));
    return ConstantTime.EqualityBit(left, 0, right, 0, left.Length) > 0U;
  }

  internal static bool ConstantTimeEquals(ArraySegment<byte> left, ArraySegment<byte> right)
  {
    if (left.Array == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667335660));
    if (right.Array == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667335666));
    if (left.Count != right.Count)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667335680));
    return ConstantTime.EqualityBit(left.Array, left.Offset, right.Array, right.Offset, left.Count) > 0U;
  }

  internal static bool ConstantTimeEquals(byte[] left, int leftOffset, byte[] right, int rightOffset, int count)
  {
    if (left == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667335713));
    if (leftOffset < 0)
      throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667335732), ObfuscatedStringCache.GetString(667335743));
    if (right == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667335753));
    if (rightOffset < 0)
      throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667335772), ObfuscatedStringCache.GetString(667335783));
    if (count < 0)
      throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667335793), ObfuscatedStringCache.GetString(667335812));
    // Subtracting from the length instead of adding offset and count avoids overflow. An offset
    // past the end makes the left side negative, so it throws too.
    if (left.Length - leftOffset < count)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667335829));
    if (right.Length - rightOffset < count)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667335863));
    return ConstantTime.EqualityBit(left, leftOffset, right, rightOffset, count) > 0U;
  }

  private static uint EqualityBit(byte[] left, int leftOffset, byte[] right, int rightOffset, int count)
  {
    int difference = 0;
    // ORs every XOR together, so the loop always runs count times. The difference ends between 0
    // and 255 and is 0 only when all bytes match.
    for (int index = 0; index < count; ++index)
      difference |= (int) left[leftOffset + index] ^ (int) right[rightOffset + index];
    // Turns 0 into 1 and anything else into 0 without branching. 0 minus 1 as uint is all ones, so
    // bit 8 is set, while 1 to 255 minus one stays below 256 and shifts to 0. An empty range
    // counts as equal.
    return 1U & (uint) (difference - 1) >> 8;
  }

  internal static void Wipe(byte[] buffer)
  {
    if (buffer == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667335889));
    ConstantTime.ClearBytes(buffer, 0, buffer.Length);
  }

  internal static void Wipe(byte[] buffer, int offset, int count)
  {
    if (buffer == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667335908));
    if (offset < 0)
      throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667335919));
    if (count < 0)
      throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667335922), ObfuscatedStringCache.GetString(667335941));
    // The unsigned cast stops an overflowing offset plus count from passing the check.
    if ((uint) (offset + count) > (uint) buffer.Length)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667335967));
    ConstantTime.ClearBytes(buffer, offset, count);
  }

  internal static void Wipe(ArraySegment<byte> segment)
  {
    if (segment.Array == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667336012));
    ConstantTime.ClearBytes(segment.Array, segment.Offset, segment.Count);
  }

  /// <summary>
  /// NoInlining keeps the clear as a separate call rather than merged into its callers.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static void ClearBytes(byte[] buffer, int offset, int count) => Array.Clear((Array) buffer, offset, count);

  /// <summary>
  /// Resets a struct to its default value through the reference.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static void ClearValue<T>(ref T value) where T : struct => value = default (T);

  internal static string ToHexUpper(byte[] data)
  {
    if (data == null)
      return (string) null;
    char[] chArray = new char[data.Length * 2];
    for (int index = 0; index < data.Length; ++index)
    {
      int high = (int) data[index] >> 4;
      // Adding 55 maps 10 to 'A'. For nibbles below 10, the shifted sign gives a mask that
      // subtracts 7 more, reaching '0' to '9'. For 0x3C, 3 gives 51 ('3') and 12 gives 67 ('C').
      chArray[index * 2] = (char) (55 + high + ((high - 10 >> 31) & -7));
      int low = (int) data[index] & 15;
      chArray[index * 2 + 1] = (char) (55 + low + ((low - 10 >> 31) & -7));
    }
    return new string(chArray);
  }

  internal static string ToHexLower(byte[] data)
  {
    if (data == null)
      return (string) null;
    char[] chArray = new char[data.Length * 2];
    for (int index = 0; index < data.Length; ++index)
    {
      int high = (int) data[index] >> 4;
      // Same scheme with base 87 for 'a' and a correction of 39, so 12 gives 'c' and 3 still gives
      // '3'.
      chArray[index * 2] = (char) (87 + high + ((high - 10 >> 31) & -39));
      int low = (int) data[index] & 15;
      chArray[index * 2 + 1] = (char) (87 + low + ((low - 10 >> 31) & -39));
    }
    return new string(chArray);
  }

  internal static byte[] FromHex(string hex)
  {
    if (hex == null)
      return (byte[]) null;
    // Odd-length input throws. Each pair is parsed as base 16, so either letter case is accepted
    // and any other character makes Convert throw.
    if (hex.Length % 2 != 0)
      throw new FormatException(ObfuscatedStringCache.GetString(667336029));
    byte[] numArray = new byte[hex.Length / 2];
    for (int index = 0; index < numArray.Length; ++index)
      numArray[index] = Convert.ToByte(hex.Substring(index * 2, 2), 16);
    return numArray;
  }

  /// <summary>
  /// Null passes through as null in both Base64 helpers.
  /// </summary>
  internal static string ToBase64(byte[] data) => data == null ? (string) null : Convert.ToBase64String(data);

  internal static byte[] FromBase64(string text) => text == null ? (byte[]) null : Convert.FromBase64String(text);
}
