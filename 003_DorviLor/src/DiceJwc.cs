/*
 * Message and key types for a secure-shell packet layer. SshIgnoreMessage carries one
 * length-prefixed byte string and tolerates a declared length past the end of the input.
 * SignatureScheme reads a run of BER integers into entries and leaves signing and verifying to an
 * algorithm its subclass supplies. KeyedTransform checks that an element is on its curve, then
 * splits a reduced point into two parts and combines them. KeyBlobRecord holds eight byte strings
 * and writes them in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

[Descriptor("SSH_MSG_IGNORE", 2)]
internal sealed class SshIgnoreMessage : MessageBase
{
    private byte[] payload;

    /// <summary>
    /// Starts with an empty payload, so GetPayload does not return null for a message built by
    /// either constructor.
    /// </summary>
    public SshIgnoreMessage()
    {
        SetPayload(EmptyArray<byte>.Empty);
    }

    public SshIgnoreMessage(byte[] data)
    {
        if (data == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667332415));
        }
        SetPayload(data);
    }

    public byte[] GetPayload()
    {
        return payload;
    }

    private void SetPayload(byte[] value)
    {
        payload = value;
    }

    /// <summary>
    /// The 4 counts the length prefix that ReadFields reads before the payload bytes.
    /// </summary>
    protected override int ComputeSize()
    {
        return base.ComputeSize() + 4 + GetPayload().Length;
    }

    /// <summary>
    /// Reads a 4-byte length, then that many bytes. A length above int.MaxValue throws. A length
    /// larger than what remains, for example 20 with 10 bytes left, gives an empty payload and
    /// leaves the remaining bytes unread.
    /// </summary>
    protected override void ReadFields()
    {
        uint length = ReadUInt32();
        if (length > int.MaxValue)
        {
            throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, ObfuscatedStringCache.GetString(667327216), int.MaxValue));
        }
        if (length > GetStream().Length - GetStream().Position)
        {
            SetPayload(EmptyArray<byte>.Empty);
            return;
        }
        SetPayload(ReadBytes((int)length));
    }

    protected override void WriteFields()
    {
        WriteBlob(GetPayload());
    }

    internal override void Accept(MessageVisitor visitor)
    {
        visitor.Visit(this);
    }
}

internal abstract class SignatureScheme
{
    protected BigNumber[] entries;

    protected abstract MacAlgorithm2 CreateAlgorithm();

    public abstract BigNumber[] GetEntries();

    public abstract void SetEntries(BigNumber[] value);

    public abstract int GetEntryCount();

    protected SignatureScheme(byte[] data)
    {
        if (data == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667305564));
        }
        // The first integer is read and discarded, and every integer after it up to the end
        // becomes an entry, in order. Input holding only that first integer gives an empty entries
        // array.
        BerBuffer reader = new BerBuffer(data, false);
        reader.ReadInteger();
        List<BigNumber> list = new List<BigNumber>();
        while (!reader.IsAtEnd())
        {
            list.Add(reader.ReadInteger());
        }
        entries = list.ToArray();
    }

    protected SignatureScheme()
    {
    }

    /// <summary>
    /// Each call gets its algorithm from CreateAlgorithm; no instance is kept between Sign and
    /// Verify.
    /// </summary>
    public byte[] Sign(byte[] data)
    {
        return CreateAlgorithm().Sign(data);
    }

    public bool Verify(byte[] data, byte[] signature)
    {
        return CreateAlgorithm().Verify(data, signature);
    }
}

internal sealed class KeyedTransform : TransformBase
{
    protected readonly CurvePoint keyProvider;
    protected readonly CipherSpec encoder;

    /// <summary>
    /// Requires a key provider that has a field modulus; encoder is stored without a check.
    /// </summary>
    public KeyedTransform(CurvePoint keyProvider, CipherSpec encoder)
    {
        if (keyProvider == null || keyProvider.GetFieldModulus() == null)
        {
            throw new ArgumentException(ObfuscatedStringCache.GetString(667311162), ObfuscatedStringCache.GetString(667311202));
        }
        this.keyProvider = keyProvider;
        this.encoder = encoder;
    }

    /// <summary>
    /// The element's curve must be equivalent to keyProvider, or InvalidOperationException is
    /// thrown. The point is reduced by that curve's field modulus and split by encoder into at
    /// least two parts. The first two parts are combined with the element, and unless IsDirect is
    /// true the encoder's context is first bound to the element.
    /// </summary>
    protected override ITreeElement Transform(ITreeElement element, CoordinatePoint point)
    {
        if (!keyProvider.IsEquivalentTo(element.GetCurve()))
        {
            throw new InvalidOperationException();
        }
        CoordinatePoint modulus = element.GetCurve().GetFieldModulus();
        CoordinatePoint[] parts = encoder.Split(point.Reduce(modulus));
        CoordinatePoint first = parts[0];
        CoordinatePoint second = parts[1];
        ProcessingContext context = encoder.GetContext();
        if (encoder.IsDirect())
        {
            return Processor.Combine(element, first, context, second);
        }
        return Processor.Combine(element, first, context.Bind(element), second);
    }
}

internal sealed class KeyBlobRecord : PacketBase
{
    private byte[] name;
    private byte[] value;
    private byte[] typeData;
    private byte[] publicData;
    private byte[] privateData;
    private byte[] signatureData;
    private byte[] extraData;
    private byte[] trailer;

    public KeyBlobRecord()
    {
    }

    public void SetNameText(string text)
    {
        name = PacketBase.Utf8Encoding.GetBytes(text);
    }

    public void SetValueText(string text)
    {
        value = PacketBase.Utf8Encoding.GetBytes(text);
    }

    public byte[] GetTypeData()
    {
        return typeData;
    }

    public void SetTypeData(byte[] data)
    {
        typeData = data;
    }

    public byte[] GetPublicData()
    {
        return publicData;
    }

    public void SetPublicData(byte[] data)
    {
        publicData = data;
    }

    public byte[] GetPrivateData()
    {
        return privateData;
    }

    public void SetPrivateData(byte[] data)
    {
        privateData = data;
    }

    public byte[] GetSignatureData()
    {
        return signatureData;
    }

    public void SetSignatureData(byte[] data)
    {
        signatureData = data;
    }

    public byte[] GetExtraData()
    {
        return extraData;
    }

    public void SetExtraData(byte[] data)
    {
        extraData = data;
    }

    public byte[] GetTrailer()
    {
        return trailer;
    }

    public void SetTrailer(byte[] data)
    {
        trailer = data;
    }

    /// <summary>
    /// Every field adds 4 plus its length, so all eight must be set before sizing or serializing;
    /// the constructor leaves them null.
    /// </summary>
    protected override int ComputeSize()
    {
        return base.ComputeSize() + 4 + value.Length + 4 + name.Length + 4 + GetTypeData().Length + 4 + GetPublicData().Length + 4 + GetPrivateData().Length + 4 + GetSignatureData().Length + 4 + GetExtraData().Length + 4 + GetTrailer().Length;
    }

    /// <summary>
    /// Written in the order value, name, type, public, private, signature, extra, trailer, with
    /// value placed before name.
    /// </summary>
    protected override void OnSerialize()
    {
        WriteBlob(value);
        WriteBlob(name);
        WriteBlob(GetTypeData());
        WriteBlob(GetPublicData());
        WriteBlob(GetPrivateData());
        WriteBlob(GetSignatureData());
        WriteBlob(GetExtraData());
        WriteBlob(GetTrailer());
    }
}
