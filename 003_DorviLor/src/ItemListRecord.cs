/// <summary>
/// Holds an ItemRecord array through plain get and set calls; the same array reference is stored
/// and returned.
/// </summary>
internal sealed class ItemListRecord : ITreeNode
{
  protected ItemRecord[] items;

  public ItemListRecord()
  { }

  public ItemRecord[] GetItems()
  {
    return items;
  }

  public void SetItems(ItemRecord[] value)
  {
    items = value;
  }
}
