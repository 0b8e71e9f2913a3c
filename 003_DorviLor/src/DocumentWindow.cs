/// <summary>
/// Wraps a native object as a ComStreamWrapper. Every constructor passes InterfaceIdSecond. The
/// nint constructor adopts an existing handle, and the others create one from an owner with an
/// optional class id and an optional stream or document.
/// </summary>
internal sealed class DocumentWindow : ComStreamWrapper {
    public DocumentWindow(nint handle) : base(handle) {
    }
    public DocumentWindow(ComObjectHandle2 owner) : base(owner, InterfaceIdRegistry.InterfaceIdSecond) {
    }
    public DocumentWindow(ComObjectHandle2 owner, System.IO.Stream stream = null) : base(owner, InterfaceIdRegistry.InterfaceIdSecond, stream) {
    }
    public DocumentWindow(ComObjectHandle2 owner, System.Guid classId, System.IO.Stream stream = null) : base(owner, InterfaceIdRegistry.InterfaceIdSecond, classId, stream) {
    }
    public DocumentWindow(ComObjectHandle2 owner, DocumentWrapper document = null) : base(owner, InterfaceIdRegistry.InterfaceIdSecond, document) {
    }
    public DocumentWindow(ComObjectHandle2 owner, System.Guid classId, DocumentWrapper document = null) : base(owner, InterfaceIdRegistry.InterfaceIdSecond, classId, document) {
    }
}
