/// <summary>
/// Holds one BufferSlice; an ArraySlice argument is cast to BufferSlice on construction.
/// </summary>
internal sealed class ComRefHandle<T>
{
  private readonly BufferSlice<T> slice;

  public ComRefHandle(ArraySlice<T> value)
  {
    slice = (BufferSlice<T>)value;
  }

  public ComRefHandle(BufferSlice<T> value)
  {
    slice = value;
  }
}
