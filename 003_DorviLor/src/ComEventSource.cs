/*
 * Wraps a native object given by pointer that exposes an item array and raises one event. GetItems
 * reads the count and then copies that many items, and GetItem reads a single item. The first
 * handler added through AddChanged creates and registers a nested sink, whose OnEvent raises the
 * managed event on this wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("e9550983-360b-4f53-b391-afd695078691")]
internal sealed partial class ComEventSource : ComObject4
{
  private IEventCallback eventSink;
  private EventHandler<EventArgs> ArrayReturnedEvent;

  public ComEventSource(IntPtr value)
    : base(value)
  { }

  public QuadInt[] GetItems()
  {
    // The array is sized from the count read first, and CopyItems is given that same count.
    Int32 count = GetItemCount();
    QuadInt[] returnValue = new QuadInt[count];
    CopyItems(returnValue, count);
    return returnValue;
  }

  public void AddChanged(EventHandler<EventArgs> value)
  {
    // The sink is created and registered only once; later handlers just join the delegate.
    // RemoveChanged never unregisters the sink.
    if (this.eventSink == null)
    {
      this.eventSink = new EventSink(this);
      RegisterSink(this.eventSink);
    }

    this.ArrayReturnedEvent += value;
  }

  public void RemoveChanged(EventHandler<EventArgs> value)
  {
    this.ArrayReturnedEvent -= value;
  }

  private void OnArrayReturned()
  {
    EventHandler<EventArgs> handler = this.ArrayReturnedEvent;
    if (handler != null)
    {
      handler(this, EventArgs.Empty);
    }
  }

  public static explicit operator ComEventSource(IntPtr value)
  {
    // A zero pointer yields null instead of a wrapper.
    return (value == IntPtr.Zero) ? null : new ComEventSource(value);
  }

  public QuadInt GetItem()
  {
    QuadInt value;

    ReadItem(out value);

    return value;
  }

  private sealed class EventSink : ReferenceCountedBase, IEventCallback, ComponentRef, IComSink, IDisposable
  {
    /// <summary>
    /// Back-reference that OnEvent uses to raise the event on the owning wrapper.
    /// </summary>
    private ComEventSource obj;

    public EventSink(ComEventSource value)
    {
      this.obj = value;
    }

    public void OnEvent()
    {
      obj.OnArrayReturned();
    }
  }
}
