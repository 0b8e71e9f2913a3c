/// <summary>
/// Abstract base whose subclasses each supply a name through GetItemName.
/// </summary>
internal abstract class NamedItemBase
{
    public abstract string GetItemName();

    protected NamedItemBase()
    {
    }
}
