/*
 * Pairs a native handle with an integer flags value in one value type.
 */
using System;
using System.Windows.Forms;

namespace DorviLor
{
	internal struct HandleInfo
	{
		public nint handle;
		public int flags;
		public HandleInfo(nint handle, int flags)
		{
			this.handle = handle;
			this.flags = flags;
		}
	}
}
