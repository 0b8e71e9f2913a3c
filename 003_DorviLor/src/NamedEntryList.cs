/*
 * Holds a name passed to the base plus a kind, a label and a sequence of item descriptors. All
 * three are set once in the constructor through private setters, so outside code can only read
 * them. The item sequence is stored as given, so a lazy sequence is evaluated again each time
 * GetItems' result is enumerated.
 */
using System.Collections.Generic;
using System.Windows.Forms;

internal sealed class NamedEntryList : NamedBlobBase
{
    private string label;
    private string kind;
    private IEnumerable<ItemDescriptor> items;

    public NamedEntryList(string name, string kind, string label, IEnumerable<ItemDescriptor> items)
      : base(name)
    {
        SetKind(kind);
        SetLabel(label);
        SetItems(items);
    }

    public string GetLabel()
    {
        return label;
    }

    private void SetLabel(string value)
    {
        label = value;
    }

    public string GetKind()
    {
        return kind;
    }

    private void SetKind(string value)
    {
        kind = value;
    }

    public IEnumerable<ItemDescriptor> GetItems()
    {
        return items;
    }

    private void SetItems(IEnumerable<ItemDescriptor> value)
    {
        items = value;
    }
}
