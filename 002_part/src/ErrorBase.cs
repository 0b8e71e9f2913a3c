/// <summary>
/// A user-auth request whose third base argument is a fixed resource string.
/// </summary>
internal sealed class ErrorBase : UserAuthRequestMessage
{
    public ErrorBase(ErrorContext context, string message)
        : base(context, message, ResourceStrings.Resolve(211486601))
    {
    }
}
