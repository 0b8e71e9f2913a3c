[System.Diagnostics.Tracing.EventSource(Name = "System.Buffers.ArrayPoolEventSource")]
internal sealed partial class ArrayPoolEventSource : System.Diagnostics.Tracing.EventSource {
    /// <summary>
    /// The single instance that all events go through. Listeners find the source by the name in the
    /// attribute.
    /// </summary>
    internal static readonly ArrayPoolEventSource Log = new ArrayPoolEventSource();
    [System.Diagnostics.Tracing.Event(1, Level = System.Diagnostics.Tracing.EventLevel.Verbose)]
    internal unsafe void BufferAllocated(int bufferId, int bufferSize, int poolId, int bucketId) {
        // Each EventData entry points at a parameter on this stack frame. The pointers stay valid
        // only until the method returns, and WriteEventCore reads them before then.
        System.Diagnostics.Tracing.EventSource.EventData* data = stackalloc System.Diagnostics.Tracing.EventSource.EventData[4];
        data[0] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&bufferId)};
        data[1] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&bufferSize)};
        data[2] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&poolId)};
        data[3] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&bucketId)};
        WriteEventCore(1, 4, data);
    }
    [System.Diagnostics.Tracing.Event(2, Level = System.Diagnostics.Tracing.EventLevel.Informational)]
    internal unsafe void BufferRented(int bufferId, int bufferSize, int poolId, int bucketId, ArrayPoolEventSource.acs reason) {
        System.Diagnostics.Tracing.EventSource.EventData* data = stackalloc System.Diagnostics.Tracing.EventSource.EventData[5];
        data[0] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&bufferId)};
        data[1] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&bufferSize)};
        data[2] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&poolId)};
        data[3] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&bucketId)};
        // Reason is written as a 4-byte value like the ints.
        data[4] = new System.Diagnostics.Tracing.EventSource.EventData(){Size = 4, DataPointer = (System.IntPtr)(void*)(&reason)};
        WriteEventCore(2, 5, data);
    }
    [System.Diagnostics.Tracing.Event(3, Level = System.Diagnostics.Tracing.EventLevel.Verbose)]
    internal void BufferTrimmed(int bufferId, int bufferSize, int poolId) {
        // The three-int WriteEvent overload packs the arguments itself, so no manual EventData is
        // needed.
        WriteEvent(3, bufferId, bufferSize, poolId);
    }
}
