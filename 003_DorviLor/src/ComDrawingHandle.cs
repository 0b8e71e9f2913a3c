/*
 * Native handle wrapper. The two convenience constructors start from a zero pointer and then call
 * DXProjMatrix on the given GraphicsContext, passing this handle as the target. The pointer
 * constructor and the explicit cast wrap an existing pointer, and a zero pointer casts to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("a16907d7-bc02-4801-99e8-8cf7f485f774")]
internal sealed class ComDrawingHandle : NativeSessionHandle
{
  public ComDrawingHandle(GraphicsContext matrix, SpatialQuery viewport, Single aspectRatio)
    : this(IntPtr.Zero)
  {
    matrix.DXProjMatrix(viewport, aspectRatio, this);
  }

  public ComDrawingHandle(GraphicsContext matrix, SpatialQuery viewport, Single near, Single far, BufferHandle handle)
    : this(IntPtr.Zero)
  {
    matrix.DXProjMatrix(viewport, near, far, handle, this);
  }

  public ComDrawingHandle(IntPtr value)
    : base(value)
  { }

  public static explicit operator ComDrawingHandle(IntPtr value)
  {
    return (value == IntPtr.Zero) ? null : new ComDrawingHandle(value);
  }
}
