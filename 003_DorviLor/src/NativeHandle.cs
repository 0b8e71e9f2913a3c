[System.Runtime.InteropServices.Guid("035f3ab4-482e-4e50-b41f-8a7f8bd8960b")]
internal partial class NativeHandle : ComBase {
    public NativeHandle(nint handle) : base(handle) {
    }
    /// <summary>
    /// A zero handle becomes null instead of a wrapper, so callers can test the cast result for
    /// null.
    /// </summary>
    public static explicit operator NativeHandle(nint handle) {
        if (handle != System.IntPtr.Zero) {
            return new NativeHandle(handle);
        }
        return null;
    }
    /// <summary>
    /// Each accessor forwards to an inherited member and returns that member's out value unchanged.
    /// </summary>
    public nint GetNativeValue() {
        nint value;
        ldv(out value);
        return value;
    }
    public int GetIntValue() {
        int value;
        ldy(out value);
        return value;
    }
    public void SetIntValue(int value) {
        ldx(value);
    }
}
