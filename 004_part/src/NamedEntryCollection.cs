/*
 * Carries a name passed to the base class plus an owner, a label and a sequence of afg items. All
 * of them are set once in the constructor through private setters and can only be read afterwards.
 */
using System.Collections.Generic;

internal sealed class NamedEntryCollection : StatusEventArgs
{
	private string _label, _owner;
	private IEnumerable<afg> _items;

	public NamedEntryCollection(string name, string owner, string label, IEnumerable<afg> items)
        : base(name)
	{
		SetOwner(owner);
        SetLabel(label);
		SetItems(items);
	}

	public string GetLabel()
	{
		return _label;
	}

	private void SetLabel(string label)
	{
		_label = label;
	}

	public string GetOwner()
	{
		return _owner;
	}

	private void SetOwner(string owner)
	{
		_owner = owner;
	}

	public IEnumerable<afg> GetItems()
	{
		return _items;
	}

	private void SetItems(IEnumerable<afg> items)
	{
		_items = items;
	}
}
