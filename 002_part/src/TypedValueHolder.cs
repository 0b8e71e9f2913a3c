/// <summary>
/// BSON token pairing any value with a construction-time ValueKind; ValueType returns that kind
/// unchecked.
/// </summary>
internal class TypedValueHolder : BsonToken
{
    private readonly object value;
    private readonly ValueKind kind;

    public TypedValueHolder(object value, ValueKind kind)
    {
        this.value = value;
        this.kind = kind;
    }

    public object GetValue()
    {
        return this.value;
    }

    public override ValueKind ValueType()
    {
        return this.kind;
    }
}
