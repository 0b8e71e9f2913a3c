/// <summary>
/// ResultException subtype whose message-only constructor passes an empty argument array to the
/// base.
/// </summary>
internal sealed class FormattedError : ResultException
{
	public FormattedError(string namespaceURI)
		: base(namespaceURI, new object[0])
	{
	}

	public FormattedError(ResultCode code, string namespaceURI)
		: base(code, namespaceURI)
	{
	}
}
