/// <summary>
/// Concrete AsyncResultBase that passes the callback and state object straight to the base.
/// </summary>
internal sealed class AsyncOperation : AsyncResultBase
{
    public AsyncOperation(System.AsyncCallback callback, object o)
        : base(callback, o)
    {
    }
}
