/*
 * Copies a name and two native values between a managed record and a sequential native struct. The
 * name is marshalled as a Unicode string on the global heap, which FreeNative releases. The nested
 * accessor keeps the reflected property, stdcall read and write delegate types and their native
 * pointers. The generic binding adds per-value-type reading and writing.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

#nullable disable
internal sealed class PropertyMetadata
{
  private PropertyMetadata.PropertyAccessor accessor;
  private bht info;
  public string name;
  /// <summary>
  /// Copied unchanged in both directions by ReadNative and WriteNative, and no memory is allocated
  /// or freed for them here.
  /// </summary>
  internal IntPtr nativeValueA;
  internal IntPtr nativeValueB;

  protected PropertyMetadata()
  {
  }

  public string GetDisplayName() => lu.hnu(this.GetInfo().afhs);

  public bht GetInfo() => this.info;

  private void SetInfo(bht value) => this.info = value;

  internal void FreeNative(ref PropertyMetadata.NativeInfo native) => Marshal.FreeHGlobal(native.namePointer);

  internal void ReadNative(ref PropertyMetadata.NativeInfo native)
  {
    this.name = Marshal.PtrToStringUni(native.namePointer);
    this.nativeValueA = native.nativeValueA;
    this.nativeValueB = native.nativeValueB;
  }

  internal void WriteNative(ref PropertyMetadata.NativeInfo native)
  {
    // Allocates the name copy, so the same struct must later go to FreeNative.
    native.namePointer = Marshal.StringToHGlobalUni(this.name);
    native.nativeValueA = this.nativeValueA;
    native.nativeValueB = this.nativeValueB;
  }

  public abstract class PropertyAccessor
  {
    protected PropertyMetadata.PropertyAccessor.ReadDelegate readFunction;
    protected PropertyMetadata.PropertyAccessor.WriteDelegate writeFunction;
    protected Type targetType;
    protected PropertyInfo property;
    private IntPtr readPointer;
    private IntPtr writePointer;

    public PropertyAccessor(Type type, PropertyInfo propertyInfo)
    {
      this.targetType = type;
      this.property = propertyInfo;
    }

    public IntPtr GetReadPointer() => this.readPointer;

    protected void SetReadPointer(IntPtr pointer) => this.readPointer = pointer;

    public IntPtr GetWritePointer() => this.writePointer;

    protected void SetWritePointer(IntPtr pointer) => this.writePointer = pointer;

    /// <summary>
    /// StdCall signatures let delegates of these types be turned into native function pointers.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    protected delegate int ReadDelegate(IntPtr p0, IntPtr p1, int p2, out int p3);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    protected delegate int WriteDelegate(IntPtr p0, IntPtr p1, int p2);
  }

  public sealed class GenericBinding<T0> : PropertyMetadata.PropertyAccessor where T0 : struct
  {
    private readonly bhi<T0> reader;
    private readonly ahe<T0> writer;
    /// <summary>
    /// Computed once per closed generic type in the static constructor and shared by every instance
    /// for that T0.
    /// </summary>
    private static readonly int size;

    static GenericBinding() => GenericBinding<T0>.size = GuidHelper.fib<T0>();

    public GenericBinding(Type type, PropertyInfo propertyInfo)
      : base(type, propertyInfo)
    {
    }

    protected void ReadValue(IntPtr pointer, out T0 value) => GuidHelper.fig<T0>(pointer, out value);

    protected void WriteValue(IntPtr pointer, ref T0 value) => GuidHelper.fii<T0>(pointer, ref value);
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal struct NativeInfo
  {
    public IntPtr namePointer;
    public IntPtr nativeValueA;
    public IntPtr nativeValueB;
  }
}
