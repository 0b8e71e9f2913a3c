/*
 * Value type pairing a CharacterItem with a count, laid out sequentially with Unicode character
 * marshaling.
 */
using System.Windows.Forms;

namespace DorviLor
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	internal struct TextItem
	{
		public CharacterItem item;
		public int count;
		public TextItem(CharacterItem item, int count)
		{
			this.item = item;
			this.count = count;
		}
	}
}
