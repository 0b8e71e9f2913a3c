/// <summary>
/// Holds an EntryItem array in a protected field, read and replaced through a plain getter and
/// setter pair.
/// </summary>
internal sealed class ItemArrayHolder : ArgumentSetBase
{
    protected EntryItem[]? items;

    public EntryItem[] __n4872c95615924ea0ea7c47e5()
    {
        return items;
    }

    public void __ned90f7e648ce5a03759eaf5b(EntryItem[] value)
    {
        items = value;
    }
}
