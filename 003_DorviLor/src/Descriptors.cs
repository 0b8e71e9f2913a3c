/*
 * Plain data shapes for native interop. Bounds is four ints laid out in declaration order with
 * 4-byte packing. NativeDescriptor2 is a managed record holding a string label, three Anchor
 * values, a stamp and an owner. Nested inside it, DescriptorBuffer is a fixed layout of 128 inline
 * UTF-16 characters followed by sizes, three pointers, a timestamp and a source.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout makes the field order the native order: Left, Top, Right, Bottom, 16 bytes in
/// all. Reordering the fields changes what native code reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Bounds
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public Bounds(int left, int top, int right, int bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }
}

/// <summary>
/// Has no StructLayout attribute and holds a string, so it is not blittable; the explicit layout is
/// carried by DescriptorBuffer below.
/// </summary>
internal struct NativeDescriptor2
{
    public string Label;
    public int Kind;
    public int Mode;
    public int Limit;
    public int Reserved;
    public Anchor Start;
    public Anchor End;
    public Anchor Pivot;
    public long Stamp;
    public ContextInfo Owner;

    internal void ApplyBuffer(ref DescriptorBuffer buffer)
    {
    }

    /// <summary>
    /// The Unicode char set makes each char 2 bytes, so the 128 slots fill bytes 0 to 255 as a
    /// fixed-length text field. Pack = 4 caps alignment at 4, so Timestamp falls on a 4-byte
    /// boundary rather than 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
    internal struct DescriptorBuffer
    {
        /// <summary>
        /// The slots are separate fields, not an array, so the characters stay inline in the
        /// struct. Adding or removing a slot shifts every later offset.
        /// </summary>
        public char CharSlot001;
        public char CharSlot002;
        public char CharSlot003;
        public char CharSlot004;
        public char CharSlot005;
        public char CharSlot006;
        public char CharSlot007;
        public char CharSlot008;
        public char CharSlot009;
        public char CharSlot010;
        public char CharSlot011;
        public char CharSlot012;
        public char CharSlot013;
        public char CharSlot014;
        public char CharSlot015;
        public char CharSlot016;
        public char CharSlot017;
        public char CharSlot018;
        public char CharSlot019;
        public char CharSlot020;
        public char CharSlot021;
        public char CharSlot022;
        public char CharSlot023;
        public char CharSlot024;
        public char CharSlot025;
        public char CharSlot026;
        public char CharSlot027;
        public char CharSlot028;
        public char CharSlot029;
        public char CharSlot030;
        public char CharSlot031;
        public char CharSlot032;
        public char CharSlot033;
        public char CharSlot034;
        public char CharSlot035;
        public char CharSlot036;
        public char CharSlot037;
        public char CharSlot038;
        public char CharSlot039;
        public char CharSlot040;
        public char CharSlot041;
        public char CharSlot042;
        public char CharSlot043;
        public char CharSlot044;
        public char CharSlot045;
        public char CharSlot046;
        public char CharSlot047;
        public char CharSlot048;
        public char CharSlot049;
        public char CharSlot050;
        public char CharSlot051;
        public char CharSlot052;
        public char CharSlot053;
        public char CharSlot054;
        public char CharSlot055;
        public char CharSlot056;
        public char CharSlot057;
        public char CharSlot058;
        public char CharSlot059;
        public char CharSlot060;
        public char CharSlot061;
        public char CharSlot062;
        public char CharSlot063;
        public char CharSlot064;
        public char CharSlot065;
        public char CharSlot066;
        public char CharSlot067;
        public char CharSlot068;
        public char CharSlot069;
        public char CharSlot070;
        public char CharSlot071;
        public char CharSlot072;
        public char CharSlot073;
        public char CharSlot074;
        public char CharSlot075;
        public char CharSlot076;
        public char CharSlot077;
        public char CharSlot078;
        public char CharSlot079;
        public char CharSlot080;
        public char CharSlot081;
        public char CharSlot082;
        public char CharSlot083;
        public char CharSlot084;
        public char CharSlot085;
        public char CharSlot086;
        public char CharSlot087;
        public char CharSlot088;
        public char CharSlot089;
        public char CharSlot090;
        public char CharSlot091;
        public char CharSlot092;
        public char CharSlot093;
        public char CharSlot094;
        public char CharSlot095;
        public char CharSlot096;
        public char CharSlot097;
        public char CharSlot098;
        public char CharSlot099;
        public char CharSlot100;
        public char CharSlot101;
        public char CharSlot102;
        public char CharSlot103;
        public char CharSlot104;
        public char CharSlot105;
        public char CharSlot106;
        public char CharSlot107;
        public char CharSlot108;
        public char CharSlot109;
        public char CharSlot110;
        public char CharSlot111;
        public char CharSlot112;
        public char CharSlot113;
        public char CharSlot114;
        public char CharSlot115;
        public char CharSlot116;
        public char CharSlot117;
        public char CharSlot118;
        public char CharSlot119;
        public char CharSlot120;
        public char CharSlot121;
        public char CharSlot122;
        public char CharSlot123;
        public char CharSlot124;
        public char CharSlot125;
        public char CharSlot126;
        public char CharSlot127;
        public char CharSlot128;
        /// <summary>
        /// Four ints at offsets 256, 260, 264 and 268, directly after the character slots.
        /// </summary>
        public int Width;
        public int Height;
        public int Stride;
        public int Depth;
        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so the offsets from HandleB
        /// onward and the total size depend on process bitness.
        /// </summary>
        public IntPtr HandleA;
        public IntPtr HandleB;
        public IntPtr HandleC;
        public long Timestamp;
        public ContextInfo Source;
    }
}
