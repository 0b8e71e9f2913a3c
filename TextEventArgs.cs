/// <summary>
/// Event data holding one replaceable string. The constructor's argument, even null, overwrites the
/// empty default.
/// </summary>
internal sealed class TextEventArgs : System.EventArgs
{
    private string _NameSpace = string.Empty;

    public TextEventArgs(string name)
    {
        _NameSpace = name;
    }

    public string GetText()
    {
        return _NameSpace;
    }

    public void SetText(string value)
    {
        _NameSpace = value;
    }
}
