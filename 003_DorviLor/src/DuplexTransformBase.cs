/*
 * Compresses outgoing data and decompresses incoming data through two zq streams, each writing
 * into its own MemoryStream. Until a subclass calls SetConfigured(true), both directions pass data
 * through unchanged. Initialize only stores the visitor for subclasses and does not turn the
 * transform on.
 */
using System;
using System.IO;

internal abstract class DuplexTransformBase : NamedItemBase, IDisposable
{
    private readonly zq compressor;
    private readonly zq decompressor;
    private MemoryStream compressorStream;
    private MemoryStream decompressorStream;
    private bool configured;
    private MessageVisitor parameters;
    private bool disposed;

    protected DuplexTransformBase()
    {
        compressorStream = new MemoryStream();
        decompressorStream = new MemoryStream();
        compressor = new zq(compressorStream, coe.Compress);
        decompressor = new zq(decompressorStream, coe.Decompress);
    }

    protected bool IsConfigured()
    {
        return configured;
    }

    protected void SetConfigured(bool value)
    {
        configured = value;
    }

    protected MessageVisitor GetParameters()
    {
        return parameters;
    }

    private void SetParameters(MessageVisitor value)
    {
        parameters = value;
    }

    public virtual void Initialize(MessageVisitor visitor)
    {
        SetParameters(visitor);
    }

    public virtual byte[] Encrypt(byte[] data)
    {
        return EncryptSegment(data, 0, data.Length);
    }

    public virtual byte[] EncryptSegment(byte[] data, int offset, int length)
    {
        if (!IsConfigured())
        {
            return CopySegment(data, offset, length);
        }
        // The stream is emptied first so the result holds only this call's output, and ToArray
        // copies it out before the stream is reused. Each direction has a single stream, so calls
        // on one instance must not overlap.
        compressorStream.SetLength(0L);
        compressor.krq(data, offset, length);
        return compressorStream.ToArray();
    }

    public virtual byte[] Decrypt(byte[] data)
    {
        return DecryptSegment(data, 0, data.Length);
    }

    public virtual byte[] DecryptSegment(byte[] data, int offset, int length)
    {
        if (!IsConfigured())
        {
            return CopySegment(data, offset, length);
        }
        decompressorStream.SetLength(0L);
        decompressor.krq(data, offset, length);
        return decompressorStream.ToArray();
    }

    private static byte[] CopySegment(byte[] data, int offset, int length)
    {
        // Asking for the whole array returns that same array, not a copy. For example, Encrypt on
        // an unconfigured instance returns its input, while a sub-range gets a new array of
        // exactly length bytes.
        if (offset == 0 && length == data.Length)
        {
            return data;
        }
        byte[] copy = new byte[length];
        Buffer.BlockCopy(data, offset, copy, 0, length);
        return copy;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }
        // Only the managed streams are released, so a finalizer call with disposing false does
        // nothing and leaves disposed false. After Dispose the streams are null, so no configured
        // call may follow.
        if (disposing)
        {
            if (compressorStream != null)
            {
                compressorStream.Dispose();
                compressorStream = null;
            }
            if (decompressorStream != null)
            {
                decompressorStream.Dispose();
                decompressorStream = null;
            }
            disposed = true;
        }
    }

    ~DuplexTransformBase()
    {
        Dispose(false);
    }
}
