/*
 * Convenience overloads over native geometry operations. Each public method fills in what its
 * caller left out, passing no transform matrix and the instance's stored tolerance unless these
 * are given. It then calls the full overload of the same name. Location arguments are first copied
 * into a PackedPoint by X and Y. QueryKind values are cast numerically to QueryFlags, so the two
 * enums must share their numbering.
 */
using System;
using System.Runtime.InteropServices;

[Guid("2cd906a1-12e2-11dc-9fed-001143a055f9")]
internal partial class SpatialQuery : NativeSessionHandle
{
    /// <summary>
    /// Default tolerance for every overload that takes none; it is 0.25 until SetTolerance changes
    /// it.
    /// </summary>
    private float tolerance = 0.25f;

    public SpatialQuery(IntPtr handle) : base(handle)
    {
    }

    public float GetTolerance()
    {
        return tolerance;
    }

    /// <summary>
    /// No range check is made; later native calls receive the value as it is.
    /// </summary>
    public void SetTolerance(float value)
    {
        tolerance = value;
    }

    public void Apply(SpatialQuery other, SpatialContext context, QueryKind kind)
    {
        // On a fresh instance this is Apply(other, context, null, 0.25f, (QueryFlags)kind).
        Apply(other, context, default(MatrixValue?), GetTolerance(), (QueryFlags)kind);
    }

    public void Apply(SpatialQuery other, SpatialContext context, float tolerance, QueryKind kind)
    {
        Apply(other, context, default(MatrixValue?), tolerance, (QueryFlags)kind);
    }

    public QueryResult Find(SpatialQuery other)
    {
        return Find(other, default(MatrixValue?), GetTolerance());
    }

    public QueryResult Find(SpatialQuery other, float tolerance)
    {
        return Find(other, default(MatrixValue?), tolerance);
    }

    /// <summary>
    /// Same as Measure(null, GetTolerance()), so after SetTolerance(0.1f) it measures at 0.1.
    /// </summary>
    public float Measure()
    {
        return Measure(default(MatrixValue?), GetTolerance());
    }

    public float Measure(float tolerance)
    {
        return Measure(default(MatrixValue?), tolerance);
    }

    public float Estimate()
    {
        return Estimate(default(MatrixValue?), GetTolerance());
    }

    public float Estimate(float tolerance)
    {
        return Estimate(default(MatrixValue?), tolerance);
    }

    /// <summary>
    /// Forwards length and the out tangent unchanged, adding no matrix and the stored tolerance.
    /// </summary>
    public PackedPoint Locate(float length, out PackedPoint tangent)
    {
        return Locate(length, default(MatrixValue?), GetTolerance(), out tangent);
    }

    public PackedPoint Locate(float length, float tolerance, out PackedPoint tangent)
    {
        return Locate(length, default(MatrixValue?), tolerance, out tangent);
    }

    public bool Contains(Location location)
    {
        PackedPoint point = new PackedPoint { X = location.X, Y = location.Y };
        // The full overload's result is converted to bool by an explicit cast.
        return (bool)Contains(point, default(MatrixValue?), GetTolerance());
    }

    public bool Contains(PackedPoint point)
    {
        return (bool)Contains(point, default(MatrixValue?), GetTolerance());
    }

    public bool Contains(Location location, float tolerance)
    {
        PackedPoint point = new PackedPoint { X = location.X, Y = location.Y };
        return (bool)Contains(point, default(MatrixValue?), tolerance);
    }

    public bool Contains(PackedPoint point, float tolerance)
    {
        return (bool)Contains(point, default(MatrixValue?), tolerance);
    }

    /// <summary>
    /// The only Contains overload here that takes a matrix; it wraps the matrix in a nullable
    /// MatrixValue, as the full overload expects.
    /// </summary>
    public bool Contains(Location location, MatrixValue matrix, float tolerance)
    {
        return (bool)Contains(new PackedPoint { X = location.X, Y = location.Y }, new MatrixValue?(matrix), tolerance);
    }

    public LabelRect Snapshot()
    {
        return Snapshot(default(MatrixValue?));
    }

    public LabelRect Cast(float width)
    {
        // Passes a null buffer and a null matrix, so only width and the tolerance carry
        // information.
        return Cast(width, null, default(MatrixValue?), GetTolerance());
    }

    public LabelRect Cast(float width, float tolerance)
    {
        return Cast(width, null, default(MatrixValue?), tolerance);
    }

    public LabelRect Cast(float width, BufferHandle buffer, float tolerance)
    {
        return Cast(width, buffer, default(MatrixValue?), tolerance);
    }

    public void Emit(QueryKind kind)
    {
        Emit(default(MatrixValue?), GetTolerance(), (QueryFlags)kind);
    }

    public void Emit(float tolerance, QueryKind kind)
    {
        Emit(default(MatrixValue?), tolerance, (QueryFlags)kind);
    }

    public void Submit(Geometry geometry, QueryFlags flags)
    {
        Submit(geometry, default(MatrixValue?), GetTolerance(), flags);
    }

    public void Submit(Geometry geometry, float tolerance, QueryFlags flags)
    {
        Submit(geometry, default(MatrixValue?), tolerance, flags);
    }

    /// <summary>
    /// These overloads chain: a Location is converted to a PackedPoint, a missing buffer becomes
    /// null, and the matrix-less form then adds the stored tolerance.
    /// </summary>
    public bool Test(Location location, float width)
    {
        return Test(location, width, null);
    }

    public bool Test(PackedPoint point, float width)
    {
        return Test(point, width, null);
    }

    public bool Test(Location location, float width, BufferHandle buffer)
    {
        return Test(new PackedPoint { X = location.X, Y = location.Y }, width, buffer);
    }

    public bool Test(PackedPoint point, float width, BufferHandle buffer)
    {
        return (bool)Test(point, width, buffer, default(MatrixValue?), GetTolerance());
    }

    /// <summary>
    /// Goes through the Location overload that takes an explicit tolerance, filling in the stored
    /// one.
    /// </summary>
    public bool Test(Location location, float width, BufferHandle buffer, MatrixValue matrix)
    {
        return Test(location, width, buffer, matrix, GetTolerance());
    }

    public bool Test(PackedPoint point, float width, BufferHandle buffer, MatrixValue matrix)
    {
        return (bool)Test(point, width, buffer, new MatrixValue?(matrix), GetTolerance());
    }

    public bool Test(Location location, float width, BufferHandle buffer, MatrixValue matrix, float tolerance)
    {
        return (bool)Test(new PackedPoint { X = location.X, Y = location.Y }, width, buffer, new MatrixValue?(matrix), tolerance);
    }

    public void Broadcast(ComObject3 target)
    {
        Broadcast(default(MatrixValue?), GetTolerance(), target);
    }

    public void Broadcast(float tolerance, ComObject3 target)
    {
        Broadcast(default(MatrixValue?), tolerance, target);
    }

    /// <summary>
    /// Without a buffer argument, Draw passes null for it, as Cast and Test do.
    /// </summary>
    public void Draw(float width, QueryKind kind)
    {
        Draw(width, null, default(MatrixValue?), GetTolerance(), (QueryFlags)kind);
    }

    public void Draw(float width, float tolerance, QueryKind kind)
    {
        Draw(width, null, default(MatrixValue?), tolerance, (QueryFlags)kind);
    }

    public void Draw(float width, BufferHandle buffer, float tolerance, QueryKind kind)
    {
        Draw(width, buffer, default(MatrixValue?), tolerance, (QueryFlags)kind);
    }

    /// <summary>
    /// Zero yields null instead of a wrapper around an empty handle.
    /// </summary>
    public static explicit operator SpatialQuery(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new SpatialQuery(handle);
        }
        return null;
    }
}
