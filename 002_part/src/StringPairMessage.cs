/// <summary>
/// Event arguments that carry a name, passed to the base, and two strings set only by the
/// constructor.
/// </summary>
internal sealed class StringPairMessage : NamedEventArgs
{
    private string firstValue;
    private string secondValue;

    public StringPairMessage(string name, string firstValue, string secondValue) : base(name)
    {
        SetFirstValue(firstValue);
        SetSecondValue(secondValue);
    }

    public string GetFirstValue()
    {
        return firstValue;
    }

    private void SetFirstValue(string value)
    {
        firstValue = value;
    }

    public string GetSecondValue()
    {
        return secondValue;
    }

    private void SetSecondValue(string value)
    {
        secondValue = value;
    }
}
