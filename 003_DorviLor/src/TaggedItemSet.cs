/// <summary>
/// Command item whose single child is an ItemFilter built from the description and the given
/// KeyFileReader values, which it also keeps as its own collection. All constructors chain into the
/// last one and fill anything omitted with CommandBase.acrq as catalog id, ItemMode.None, start 0
/// and empty strings. Disposal disposes each child from acth() that implements IDisposable.
/// </summary>
internal sealed class TaggedItemSet : CommandBase, System.IDisposable
{
    private System.Collections.Generic.ICollection<KeyFileReader> valueList;

    private bool disposed;

    /// <summary>
    /// Overloads are told apart by whether the second argument is a string title or an int catalog
    /// id.
    /// </summary>
    public TaggedItemSet(string named, string title, params KeyFileReader[] valueList)
        : this(named, CommandBase.acrq, title, ItemMode.None, string.Empty, 0, string.Empty, string.Empty, valueList)
    {  }

    public TaggedItemSet(string named, int catalogID, string description, params KeyFileReader[] valueList)
        : this(named, catalogID, description, ItemMode.None, string.Empty, 0, string.Empty, string.Empty, valueList)
    {  }

    public TaggedItemSet(string named, int catalogID, string description, ItemMode tipezion, string name, int start, params KeyFileReader[] valueList)
        : this(named, catalogID, description, tipezion, name, start, string.Empty, string.Empty, valueList)
    {  }

    public TaggedItemSet(string named, int catalogID, string description, ItemMode tipezion, string name, int start, string type, params KeyFileReader[] valueList)
        : this(named, catalogID, description, tipezion, name, start, type, string.Empty, valueList)
    {
    }

    public TaggedItemSet(string named, string title, ItemMode tipezion, string name, int start, params KeyFileReader[] valueList)
        : this(named, CommandBase.acrq, title, tipezion, name, start, string.Empty, string.Empty, valueList)
    {  }

    public TaggedItemSet(string named, string title, ItemMode tipezion, string name, int start, string type, params KeyFileReader[] valueList)
        : this(named, CommandBase.acrq, title, tipezion, name, start, type, string.Empty, valueList)
    {  }

    public TaggedItemSet(string named, string title, ItemMode tipezion, string name, int start, string type, string @namespace, params KeyFileReader[] valueList)
        : this(named, CommandBase.acrq, title, tipezion, name, start, type, @namespace, valueList)
    {  }

    public TaggedItemSet(string named, int catalogID, string description, ItemMode tipezion, string name, int start, string type, string @namespace, params KeyFileReader[] valueList)
        : base(named, catalogID, description, tipezion, name, start, type, @namespace, new ChildItem[] { new ItemFilter(description, valueList) })
    {
        // Collection<T> wraps the params array instead of copying it, so the collection reflects
        // later changes to that array. Because an array has a fixed size, Add or Remove through
        // GetItems() throws NotSupportedException.
        SetItemList(new System.Collections.ObjectModel.Collection<KeyFileReader>(valueList));
    }

    public System.Collections.Generic.ICollection<KeyFileReader> GetItems()
    {
        return valueList;
    }

    private void SetItemList(System.Collections.Generic.ICollection<KeyFileReader> valueList)
    {
        this.valueList = valueList;
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }
        // Children are disposed only on the explicit path. During finalization, other managed
        // objects may already have been finalized, so nothing is touched.
        if (disposing)
        {
            if (acth() != null)
            {
                foreach (ChildItem item in acth())
                {
                    (item as System.IDisposable)?.Dispose();
                }
            }
            // The flag is set only when disposing is true, so a finalizer run does not mark the
            // object as disposed.
            disposed = true;
        }
    }

    ~TaggedItemSet()
    {
        Dispose(false);
    }
}
