/*
 * RecordHeader groups a title string, a QuadInt origin, a NativeBool, a Metrics value and a native
 * handle. Its nested NameBuffer keeps the same four trailing fields but stores the name inline as
 * 32 separate chars, so it has a fixed size and holds no string reference.
 */
using System;
using System.Runtime.InteropServices;

internal struct RecordHeader
{
	/// <summary>
	/// Sequential layout with the Unicode charset keeps the 32 chars as consecutive two-byte UTF-16
	/// units in declaration order. They come ahead of Anchor, Sizing, Tag and Extent.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct NameBuffer
	{
		public char Letter01;

		public char Letter02;

		public char Letter03;

		public char Letter04;

		public char Letter05;

		public char Letter06;

		public char Letter07;

		public char Letter08;

		public char Letter09;

		public char Letter10;

		public char Letter11;

		public char Letter12;

		public char Letter13;

		public char Letter14;

		public char Letter15;

		public char Letter16;

		public char Letter17;

		public char Letter18;

		public char Letter19;

		public char Letter20;

		public char Letter21;

		public char Letter22;

		public char Letter23;

		public char Letter24;

		public char Letter25;

		public char Letter26;

		public char Letter27;

		public char Letter28;

		public char Letter29;

		public char Letter30;

		public char Letter31;

		public char Letter32;

		public QuadInt Anchor;

		public NativeBool Sizing;

		public Metrics Tag;

		public IntPtr Extent;
	}

	public string Title;

	public QuadInt Origin;

	public NativeBool Bounds;

	public Metrics Owner;

	public IntPtr Handle;
}
