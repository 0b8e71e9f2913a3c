/// <summary>
/// Packs several fields into one 16-bit word. Bits 0–3 hold the kind, bits 4, 5 and 6 are single
/// flags, and bits 7–15 hold a 9-bit value. All five short fields overlay offset 0, so they are one
/// storage under different names, and each setter clears only its own bits.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct PackedFlags3
{
	[System.Runtime.InteropServices.FieldOffset(0)]
	internal short rawWord;

	[System.Runtime.InteropServices.FieldOffset(0)]
	internal short highFlags;

	[System.Runtime.InteropServices.FieldOffset(0)]
	internal short flagBits;

	[System.Runtime.InteropServices.FieldOffset(0)]
	internal short statusBits;

	[System.Runtime.InteropServices.FieldOffset(0)]
	internal short extendedBits;

	public ShapeStyle GetKind()
	{
		return (ShapeStyle)GetKindBits();
	}

	public void SetKind(ShapeStyle value)
	{
		SetKindBits((short)value);
	}

	internal short GetKindBits()
	{
		return (short)(rawWord & 0xF);
	}

	internal void SetKindBits(short value)
	{
		// -16 keeps bits 4–15; wider values are truncated, so 0x13 stores 3.
		rawWord = (short)((rawWord & -16) | (value & 0xF));
	}

	public bool IsHighFlag()
	{
		return ((highFlags >> 4) & 1) != 0;
	}

	public void SetHighFlag(bool value)
	{
		highFlags = (short)((highFlags & -17) | (((value ? 1 : 0) & 1) << 4));
	}

	public bool IsFlagBit()
	{
		return ((flagBits >> 5) & 1) != 0;
	}

	public void SetFlagBit(bool value)
	{
		flagBits = (short)((flagBits & 0xFFDF) | (((value ? 1 : 0) & 1) << 5));
	}

	public bool IsStatusBit()
	{
		return ((statusBits >> 6) & 1) != 0;
	}

	public void SetStatusBit(bool value)
	{
		statusBits = (short)((statusBits & 0xFFBF) | (((value ? 1 : 0) & 1) << 6));
	}

	internal short GetExtendedBits()
	{
		// Masking after the shift drops the sign bits that an arithmetic shift copies down, so the
		// result stays within 0–511.
		return (short)((extendedBits >> 7) & 0x1FF);
	}

	internal void SetExtendedBits(short value)
	{
		// -65409 keeps only bits 0–6 before the new value is shifted in; a value of 3 becomes
		// 0x180.
		extendedBits = (short)((extendedBits & -65409) | ((value & 0x1FF) << 7));
	}
}
