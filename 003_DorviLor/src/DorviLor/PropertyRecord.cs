/*
 * Typed accessors over numbered ChannelBase2 slots. Getters read through hls, hlr, hlt and hlv,
 * and setters write through hmx and hmy. Slots 0 to 3 and 5 to 9 are used. Slot 2 is read and
 * written as an int by GetLayer and SetLayer, and as a bool by IsVisible and SetVisible.
 */
using System.Windows.Forms;

namespace DorviLor
{
	internal sealed class PropertyRecord : ChannelBase2
	{
		private float[] values;
		/// <summary>
		/// Passes the context and the ChannelBase2.aduy value to the base.
		/// </summary>
		public PropertyRecord(NativeDrawingContext context) : base(context, ChannelBase2.aduy)
		{
		}
		public float GetScale()
		{
			return hls(0);
		}
		public void SetScale(float value)
		{
			hmx(0, value);
		}
		public void SetMaterial(MaterialRef value)
		{
			this.hmy<MaterialRef>(1, value);
		}
		public int GetLayer()
		{
			// The slot holds an unsigned value, so a cast is applied in each direction. For
			// example, SetLayer(-1) stores 4294967295 and GetLayer reads it back as -1.
			return (int)hlr(2);
		}
		public void SetLayer(int value)
		{
			hmx(2, (uint)value);
		}
		public int GetFlags()
		{
			return (int)hlr(3);
		}
		public void SetFlags(int value)
		{
			hmx(3, (uint)value);
		}
		public float GetWeight()
		{
			return hls(5);
		}
		public void SetWeight(float value)
		{
			hmx(5, value);
		}
		public float GetOpacity()
		{
			return hls(6);
		}
		public void SetOpacity(float value)
		{
			hmx(6, value);
		}
		public PackedPoint GetOwner()
		{
			return hlv(7);
		}
		public void SetOwner(PackedPoint value)
		{
			hmx(7, value);
		}
		public bool GetEnabled()
		{
			return hlt(8);
		}
		public void SetEnabled(bool value)
		{
			hmx(8, value);
		}
		public void SetStyle(StyleInfo value)
		{
			this.hmy<StyleInfo>(9, value);
		}
		public bool IsVisible()
		{
			return hlt(2);
		}
		public void SetVisible(bool value)
		{
			hmx(2, value);
		}
	}
}
