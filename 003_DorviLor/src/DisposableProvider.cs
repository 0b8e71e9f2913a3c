/// <summary>
/// Abstract source of items fetched by index together with a count. Each closed generic type gets
/// one shared default instance, and Dispose forwards to the overridable Dispose(true) before
/// suppressing finalization.
/// </summary>
internal abstract class DisposableProvider<T> : System.IDisposable
{
	/// <summary>
	/// Created once per T when the type initializes, so GetDefault always returns this same object.
	/// </summary>
	private static readonly DisposableProvider<T> defaultInstance = new DefaultProvider<T>();

	public static DisposableProvider<T> GetDefault()
	{
		return DisposableProvider<T>.defaultInstance;
	}

	public abstract ItemResult<T> CreateItem(int index);

	public abstract int GetCount();

	protected abstract void Dispose(bool disposing);

	protected DisposableProvider()
	{
	}

	public void Dispose()
	{
		this.Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
