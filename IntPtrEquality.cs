/*
 * Supplies one shared equality comparer for native pointers that compares them by address value
 * and hashes them with IntPtr's own hash code.
 */
using System;
using System.Collections.Generic;

internal static class IntPtrEquality
{
	public static readonly IEqualityComparer<IntPtr> Comparer = new IntPtrComparer ();
	internal sealed class IntPtrComparer : EqualityComparer<IntPtr>
	{
		public IntPtrComparer ()
		{
		}
		public override bool Equals (IntPtr value, IntPtr obj)
		{
			return value == obj;
		}
		public override int GetHashCode (IntPtr i)
		{
			return i.GetHashCode ();
		}
	}
}
