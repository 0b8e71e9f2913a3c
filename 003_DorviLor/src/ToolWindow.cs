internal sealed class ToolWindow : CreatedObjectHandle {
    public ToolWindow(nint handle) : base(handle) {
    }
    public ToolWindow(ComObjectHandle2 owner) : base(owner, InterfaceIdRegistry.InterfaceIdFifth) {
    }
    public ToolWindow(ComObjectHandle2 owner, System.Guid classId) : base(owner, InterfaceIdRegistry.InterfaceIdFifth, classId) {
    }
}
