/*
 * Computes a windowed signed-digit multiple of a point. It precomputes positive and negative
 * tables for a window of 2 to 16 bits and splits the scalar into packed digits. It then walks the
 * digits from the most significant end, adding each digit's table entry and applying that digit's
 * shift.
 */
using System;

#nullable disable
internal sealed class TrellisDecoder : TransformBase
{
  protected override ITreeElement DecodeLevel(ITreeElement point, CoordinatePoint scalar)
  {
    int width = Math.Max(2, Math.Min(16, this.GetWindowWidth(scalar.afeo())));
    cah precomputed = bhq.xmn(point, width, true);
    ITreeElement[] positive = precomputed.__n633adfd5d2b63462776f95f7();
    ITreeElement[] negative = precomputed.__n5956f2a35e5c62388caef8d5();
    int[] digits = bhq.xmf(width, scalar);
    ITreeElement result = point.__n39290dc2eb190c2d23e7d05e().__n89690945be761dadba58c920();
    int index = digits.Length;
    if (index > 1)
    {
      int digit = digits[--index];
      // Each digit packs a signed value in the high 16 bits and a shift in the low 16 bits, so a
      // digit built from -3 and 5 unpacks to value -3 and shift 5.
      int value = digit >> 16;
      int shift = digit & (int) ushort.MaxValue;
      int magnitude = Math.Abs(value);
      ITreeElement[] table = value < 0 ? negative : positive;
      if (magnitude << 2 < 1 << width)
      {
        int bits = bgn.xfm[magnitude];
        int scale = width - bits;
        int lower = magnitude ^ 1 << bits - 1;
        int first = (1 << width - 1) - 1;
        int second = (lower << scale) + 1;
        result = table[first >> 1].__nf214c0552a9ffa3527e8314f(table[second >> 1]);
        shift -= scale;
      }
      else
      {
        // Entries are indexed by the magnitude halved, so magnitude 5 reads entry 2.
        result = table[magnitude >> 1];
      }
      result = result.__n420327fdb886357ccc399fb1(shift);
    }
    while (index > 0)
    {
      int digit = digits[--index];
      int value = digit >> 16;
      int shift = digit & (int) ushort.MaxValue;
      int magnitude = Math.Abs(value);
      ITreeElement addend = (value < 0 ? negative : positive)[magnitude >> 1];
      result = result.__n7a4c990344973797de43122d(addend);
      result = result.__n420327fdb886357ccc399fb1(shift);
    }
    return result;
  }

  protected int GetWindowWidth(int bits) => bhq.xml(bits);
}
