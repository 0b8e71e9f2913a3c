/*
 * Default base for text-renderer and pixel-snapping callbacks. The drawing callbacks accept every
 * call and report ResultCode.Ok without drawing, the compatibility check answers false, the matrix
 * is the identity and the default opacity is 1. Subclasses override only the callbacks they need.
 */
using System;

internal abstract class RenderableBase : ReferenceCountedBase, ITextRendererCallback, IPixelSnappingCallback, ComponentRef, IComSink, IDisposable
{
  protected RenderableBase()
  {
  }

  public virtual bool IsCompatible(object drawingContext) => false;

  public virtual MatrixValue GetIdentityMatrix(object drawingContext)
  {
    // Only M11 and M22 are set and the other fields keep their default zero, which gives a unit
    // scale with no other terms.
    return new MatrixValue()
    {
      M11 = 1f,
      M22 = 1f
    };
  }

  public virtual float GetDefaultOpacity(object drawingContext) => 1f;

  public virtual ResultCode DrawWithBrush(
    object drawingContext,
    float originX,
    float originY,
    EffectSettings settings,
    NativeDataBlock data,
    BrushDescription description,
    NativeObjectBase2 effect)
  {
    return ResultCode.Ok;
  }

  public virtual ResultCode DrawWithPattern(object drawingContext, float originX, float originY, ref PatternInfo pattern, NativeObjectBase2 effect)
  {
    return ResultCode.Ok;
  }

  public virtual ResultCode DrawWithMaterial(
    object drawingContext,
    float originX,
    float originY,
    ref MaterialInfo material,
    NativeObjectBase2 effect)
  {
    return ResultCode.Ok;
  }

  public virtual ResultCode DrawWithOpacity(
    object drawingContext,
    float originX,
    float originY,
    ComSource source,
    bool isSideways,
    bool isRightToLeft,
    NativeObjectBase2 effect)
  {
    return ResultCode.Ok;
  }
}
