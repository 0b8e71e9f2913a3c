/*
 * Wraps one value of T0 in a class with sequential field layout.
 */
using System.Runtime.InteropServices;

#nullable disable
[StructLayout(LayoutKind.Sequential)]
internal sealed class ValueHolder<T0>
{
  public T0 Value;
}
