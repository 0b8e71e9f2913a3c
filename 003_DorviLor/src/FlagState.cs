/// <summary>
/// Tracks three independent one-way flags (active, complete, disposed) that start false and can be
/// set but never cleared. Marker is read from the string cache once, when the type initializes.
/// </summary>
internal sealed class FlagState : ITreeNode
{
    internal static readonly string Marker = ObfuscatedStringCache.GetString(667311221);

    private bool active;
    private bool complete;
    private bool disposed;

    internal bool IsActive()
    {
        return active;
    }

    internal void Activate()
    {
        active = true;
    }

    internal bool IsComplete()
    {
        return complete;
    }

    internal void Complete()
    {
        complete = true;
    }

    internal bool IsDisposed()
    {
        return disposed;
    }

    internal void MarkDisposed()
    {
        disposed = true;
    }
}
