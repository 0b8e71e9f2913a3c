/*
 * Builds and parses secure-shell messages, wraps native COM interface pointers, and holds small
 * curve, array and string helpers. Each message appends its own fields after the base fields and
 * sizes itself by counting 4 per uint32 and 4 plus the byte length per blob, in the same order it
 * writes them. Each handle wrapper turns a nonzero IntPtr into an instance and zero into null, and
 * some are filled by a factory call on another native object. HostKeyVerifier hashes exchange
 * state captured from the key-exchange init message and checks the host's signature over that
 * hash. BatchCommand packs jagged text-item arrays into one unmanaged block for each native call
 * and frees it afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Wire layout after the base fields: name blob, name code as uint32, value blob, value code as
/// uint32. Both texts travel as UTF-8.
/// </summary>
internal sealed class KeyedValueMessage : HashAlgorithmBase
{
	private byte[] nameBytes;

	private byte[] valueBytes;

	private uint nameCode;

	private uint valueCode;

	public KeyedValueMessage(byte[] data)
	{
		Deserialize(data);
	}

	/// <summary>
	/// Texts are encoded to UTF-8 right away, so ComputeSize and OnSerialize work with byte counts,
	/// not character counts.
	/// </summary>
	public KeyedValueMessage(string name, uint nameId, string value, uint valueId)
	{
		SetNameText(name);
		SetNameCode(nameId);
		SetValueText(value);
		SetValueCode(valueId);
	}

	public override string GetName()
	{
		return ObfuscatedStringCache.GetString(667332223);
	}

	public string NameText()
	{
		return PacketBase.Utf8Encoding.GetString(nameBytes, 0, nameBytes.Length);
	}

	private void SetNameText(string value)
	{
		nameBytes = PacketBase.Utf8Encoding.GetBytes(value);
	}

	public uint GetNameCode()
	{
		return nameCode;
	}

	private void SetNameCode(uint value)
	{
		nameCode = value;
	}

	public string ValueText()
	{
		return PacketBase.Utf8Encoding.GetString(valueBytes, 0, valueBytes.Length);
	}

	private void SetValueText(string value)
	{
		valueBytes = PacketBase.Utf8Encoding.GetBytes(value);
	}

	public uint GetValueCode()
	{
		return valueCode;
	}

	private void SetValueCode(uint value)
	{
		valueCode = value;
	}

	/// <summary>
	/// Example: name "ab" (2 bytes) and value "xyz" (3 bytes) add 4+2+4+4+3+4 = 21 bytes to the
	/// base size.
	/// </summary>
	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4 + nameBytes.Length + 4 + 4 + valueBytes.Length + 4;
	}

	/// <summary>
	/// The read order must match OnSerialize exactly (blob, uint32, blob, uint32); any other order
	/// would misread every later field.
	/// </summary>
	protected override void OnDeserialize()
	{
		base.OnDeserialize();
		nameBytes = ReadBlob();
		SetNameCode(ReadUInt32());
		valueBytes = ReadBlob();
		SetValueCode(ReadUInt32());
	}

	protected override void OnSerialize()
	{
		base.OnSerialize();
		WriteBlob(nameBytes);
		Write(GetNameCode());
		WriteBlob(valueBytes);
		Write(GetValueCode());
	}
}
/// <summary>
/// Sends a fixed, ASCII-encoded request name to the base with true, then appends a UTF-8 label blob
/// and a uint32 code after the base fields.
/// </summary>
internal sealed class KeyedRecord : GlobalRequestMessage
{
	private byte[] labelBytes;

	private uint labelCode;

	public KeyedRecord(string label, uint code)
		: base(PacketBase.AsciiEncoding.GetBytes(ObfuscatedStringCache.GetString(667332310)), true)
	{
		SetLabelText(label);
		SetLabelCode(code);
	}

	public string LabelText()
	{
		return PacketBase.Utf8Encoding.GetString(labelBytes, 0, labelBytes.Length);
	}

	private void SetLabelText(string value)
	{
		labelBytes = PacketBase.Utf8Encoding.GetBytes(value);
	}

	public uint GetLabelCode()
	{
		return labelCode;
	}

	private void SetLabelCode(uint value)
	{
		labelCode = value;
	}

	/// <summary>
	/// Example: label "host" adds 4+4+4 = 12 bytes.
	/// </summary>
	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4 + labelBytes.Length + 4;
	}

	protected override void WriteFields()
	{
		base.WriteFields();
		WriteBlob(labelBytes);
		Write(GetLabelCode());
	}
}
[Guid("E8EDA601-3D48-431a-AB44-69059BE88BBE")]
internal partial class NativeBufferObject : vx
{
	public NativeBufferObject(IntPtr handle)
		: base(handle)
	{
	}

	/// <summary>
	/// Uses two calls: the first passes size 0 and no buffer only to learn the required size. If
	/// that size is 0, an empty array is returned without a second call; otherwise a buffer of that
	/// size is filled.
	/// </summary>
	public byte[] GetBuffer(int index)
	{
		int size = 0;
		myp(index, size, null, out size);
		if (size == 0)
		{
			return new byte[0];
		}
		byte[] buffer = new byte[size];
		myp(index, size, buffer, out size);
		return buffer;
	}

	/// <summary>
	/// A zero handle gives null rather than a wrapper around nothing; the other wrappers in this
	/// file convert the same way.
	/// </summary>
	public static explicit operator NativeBufferObject(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new NativeBufferObject(handle);
		}
		return null;
	}

	public Guid GetGuid()
	{
		myu(out var value);
		return value;
	}

	public ccy GetItem()
	{
		myv(out var value);
		return value;
	}

	public int GetIntValue()
	{
		myw(out var value);
		return value;
	}

	public int GetCountValue()
	{
		myx(out var value);
		return value;
	}
}
internal partial class VtableProvider : CallbackRegistryBase
{
	/// <summary>
	/// One static table is shared by every instance, and Table hands back that same object each
	/// time.
	/// </summary>
	private static readonly VtableData vtable = new VtableData(0);

	protected override VtableDescriptor Table()
	{
		return vtable;
	}

	internal partial class VtableData : CallbackRegistryBase.ComVtableBase
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int ReadCallback(IntPtr p0, IntPtr p1, int p2, out int p3);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int WriteCallback(IntPtr p0, IntPtr p1, int p2, out int p3);

		/// <summary>
		/// The base is sized for slotOffset plus the two callbacks registered here. The order of
		/// registration, write before read, fixes their slot positions.
		/// </summary>
		public VtableData(int slotOffset)
			: base(slotOffset + 2)
		{
			iww(new WriteCallback(myz));
			iww(new ReadCallback(mza));
		}
	}
}
[Guid("1a799d8a-69f7-4e4c-9fed-437ccc6684cc")]
internal partial class MessageSink : NativeHandleWrapper
{
	public MessageSink(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator MessageSink(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new MessageSink(handle);
		}
		return null;
	}

	public void Submit(NativeBool value)
	{
		mzd(value);
	}
}
[Guid("06152247-6f50-465a-9245-118bfd3b6007")]
internal partial class DeviceHandle : NativeObjectBase2
{
	public DeviceHandle()
		: this(default(ProcessInfo))
	{
	}

	public DeviceHandle(ProcessInfo info)
		: this(info, default(ComponentOptions))
	{
	}

	/// <summary>
	/// When options is zero, settings stays null and no settings object is passed. The native
	/// creation call returns a handle, and TransferFrom gives it to this wrapper.
	/// </summary>
	public DeviceHandle(ProcessInfo info, ComponentOptions options)
		: base(IntPtr.Zero)
	{
		kw? settings = null;
		if (options != 0)
		{
			settings = new kw
			{
				hhs = options
			};
		}
		{
			cav.abwu(info, GuidHelper.fim(GetType()), settings, out var handle);
			TransferFrom(handle);
		}
	}

	public DeviceHandle(IntPtr handle)
		: base(handle)
	{
	}

	/// <summary>
	/// The native call reports width and height separately; they are combined into one ContextFlags
	/// value.
	/// </summary>
	public ContextFlags GetSize()
	{
		mzg(out var width, out var height);
		return new ContextFlags(width, height);
	}

	public static explicit operator DeviceHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new DeviceHandle(handle);
		}
		return null;
	}
}
[Guid("9d8e1289-d7b3-465f-8126-250e349af85d")]
internal sealed class ResourceHandle : ComBase
{
	public ResourceHandle(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator ResourceHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ResourceHandle(handle);
		}
		return null;
	}
}
[Guid("2cd9069d-12e2-11dc-9fed-001143a055f9")]
internal partial class BufferHandle : NativeSessionHandle
{
	/// <summary>
	/// The device's mzn call fills this wrapper, with no values and a count of 0.
	/// </summary>
	public BufferHandle(DeviceHandle device, bru properties)
		: base(IntPtr.Zero)
	{
		device.mzn(ref properties, null, 0, this);
	}

	/// <summary>
	/// The count comes from values.Length, so values must not be null here.
	/// </summary>
	public BufferHandle(DeviceHandle device, bru properties, float[] values)
		: base(IntPtr.Zero)
	{
		device.mzn(ref properties, values, values.Length, this);
	}

	public BufferHandle(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator BufferHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new BufferHandle(handle);
		}
		return null;
	}

	public bxs GetFirstView()
	{
		return nad();
	}

	public bxs GetSecondView()
	{
		return nae();
	}

	public bxs GetThirdView()
	{
		return naf();
	}

	public float GetScale()
	{
		return nag();
	}

	public ard GetRange()
	{
		return nah();
	}

	public float GetOffset()
	{
		return nai();
	}

	public clj GetBounds()
	{
		return naj();
	}

	public int GetCount()
	{
		return nak();
	}
}
[Guid("3D585D5A-BD4A-489E-B1F4-3DBCB6452FFB")]
internal sealed class CameraHandle : bxz
{
	public CameraHandle(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator CameraHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new CameraHandle(handle);
		}
		return null;
	}
}
/// <summary>
/// Every callback is an empty virtual, so subclasses override only the notifications they handle.
/// </summary>
internal abstract class EmptyHandler : ReferenceCountedBase, INativeNotifier, ComponentRef, IComSink, IDisposable
{
	protected EmptyHandler()
	{
	}

	public virtual void OnUpdate(NativeResource resource, NativeArguments arguments)
	{
	}

	public virtual void OnRender(NativeMessage message)
	{
	}

	public virtual void OnClose(NativeArguments arguments)
	{
	}
}
[Guid("3B16811B-6A43-4ec9-A813-3D930C13B940")]
internal partial class ItemQuery : HandleBase
{
	public ItemQuery(IntPtr handle)
		: base(handle)
	{
	}

	/// <summary>
	/// This overload also returns the native result code and hands the items back through out; the
	/// next overload returns the items directly.
	/// </summary>
	public ResultCode QueryItems(ComObjectHandle2 source, out ccy[] items)
	{
		return io.fhw(new ri(nbk), source, out items);
	}

	public ccy[] QueryItems(ComObjectHandle2 source)
	{
		return io.fhw(new ri(nbk), source);
	}

	/// <summary>
	/// Returns a fresh zero-length array on every call.
	/// </summary>
	public ccy[] GetEmptyItems()
	{
		return new ccy[0];
	}

	public static explicit operator ItemQuery(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ItemQuery(handle);
		}
		return null;
	}

	public ObjectHandleBase GetItemInfo()
	{
		nbj(out var info);
		return info;
	}

	public HandleBase GetOwner()
	{
		nbl(out var owner);
		return owner;
	}
}
[Guid("7632e1f5-ee65-4dca-87fd-84cd75f8838d")]
internal sealed class ModelHandle : FactoryObject
{
	public ModelHandle(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator ModelHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ModelHandle(handle);
		}
		return null;
	}
}
/// <summary>
/// A typed view over NativeHandleArray. Both the indexer and the enumerator cast stored items to
/// the element type, so an item of another type throws InvalidCastException when read.
/// </summary>
internal sealed class TypedList<T0> : NativeHandleArray, IEnumerable<T0>, IEnumerable where T0 : NativeObjectBase2
{
	private struct TypedEnumerator<T1> : IEnumerator<T1>, IDisposable, IEnumerator where T1 : NativeObjectBase2
	{
		private readonly IEnumerator inner;

		public T1 Current => (T1)inner.Current;

		object IEnumerator.Current => Current;

		public TypedEnumerator(IEnumerator source)
		{
			inner = source;
		}

		/// <summary>
		/// Empty, because the wrapped non-generic enumerator has nothing here to release.
		/// </summary>
		public void Dispose()
		{
		}

		public bool MoveNext()
		{
			return inner.MoveNext();
		}

		public void Reset()
		{
			inner.Reset();
		}
	}

	public TypedList(int count)
		: base(count)
	{
	}

	public T0 this[int index]
	{
		get
		{
			return (T0)(object)GetItem(index);
		}
		set
		{
			SetItem(index, value);
		}
	}

	public IEnumerator<T0> GetEnumerator()
	{
		return new TypedEnumerator<T0>(base.GetEnumerator());
	}
}
/// <summary>
/// Each property is tied to a fixed slot of the base channel: layer 0, style 1, transform 2,
/// opacity 3. A getter and setter for the same property must use the same index.
/// </summary>
internal sealed class LayerProperties : ChannelBase2
{
	public LayerProperties(NativeDrawingContext context)
		: base(context, ChannelBase2.adwx)
	{
	}

	public void SetLayer(BrushInfo value)
	{
		hmy(0, value);
	}

	public void SetStyle(StyleInfo value)
	{
		hmy(1, value);
	}

	public MatrixValue GetTransform()
	{
		return hmc(2);
	}

	public void SetTransform(MatrixValue value)
	{
		hmx(2, value);
	}

	public float GetOpacity()
	{
		return hls(3);
	}

	public void SetOpacity(float value)
	{
		hmx(3, value);
	}
}
[Guid("f292e401-c050-4cde-83d7-04962d3b23c2")]
internal sealed partial class BatchHandle : NativeSessionHandle
{
	/// <summary>
	/// The owner's rwb call fills this handle; count is passed separately from the items array.
	/// </summary>
	public BatchHandle(NativeObjectHandle2 owner, bpm[] items, int count)
		: this(IntPtr.Zero)
	{
		owner.rwb(items, count, this);
	}

	public BatchHandle(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator BatchHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new BatchHandle(handle);
		}
		return null;
	}

	public int GetLength()
	{
		return nbz();
	}
}
/// <summary>
/// Slots used: mode 0, color 1, alpha 2 (alpha has both a getter and a setter).
/// </summary>
internal sealed class ShaderProperties : ChannelBase2
{
	public ShaderProperties(NativeDrawingContext context)
		: base(context, ChannelBase2.advf)
	{
	}

	public void SetMode(akx value)
	{
		hmy(0, value);
	}

	public void SetColor(StyleInfo value)
	{
		hmy(1, value);
	}

	public float GetAlpha()
	{
		return hls(2);
	}

	public void SetAlpha(float value)
	{
		hmx(2, value);
	}
}
internal sealed partial class NativeCallbacks : CallbackRegistryBase
{
	public sealed partial class NativeCallbackTable : CallbackRegistryBase.ComVtableBase
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal unsafe delegate int InitializeCallback(IntPtr p0, int* p1, IntPtr* p2);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int ReleaseCallback(IntPtr p0, IntPtr p1);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int AddRefCallback(IntPtr p0, IntPtr p1);

		/// <summary>
		/// base(3) matches the three callbacks registered here. Their order (initialize, add-ref,
		/// release) fixes their slot positions.
		/// </summary>
		public unsafe NativeCallbackTable()
			: base(3)
		{
			iww(new InitializeCallback(ncq));
			iww(new AddRefCallback(ncr));
			iww(new ReleaseCallback(ncs));
		}
	}

	/// <summary>
	/// The static field keeps the table and its delegates reachable for as long as the type is
	/// loaded.
	/// </summary>
	private static readonly NativeCallbackTable callbackTable = new NativeCallbackTable();

	public static IntPtr GetPointer(IInspectable inspectable)
	{
		return NativeHandleBase.GetCallbackPointer(inspectable);
	}

	protected override VtableDescriptor Table()
	{
		return callbackTable;
	}
}
[Guid("B06FE5B9-43EC-4393-881B-DBE4DC72FDA7")]
internal sealed class SessionHandle : NativeObjectBase2
{
	public SessionHandle(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator SessionHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new SessionHandle(handle);
		}
		return null;
	}
}
internal sealed class LabelProperties : ChannelBase2
{
	public LabelProperties(NativeDrawingContext context)
		: base(context, ChannelBase2.adus)
	{
	}

	public void SetLabel(sj value)
	{
		hmy(0, value);
	}
}
[Guid("28506e39-ebf6-46a1-bb47-fd85565ab957")]
internal partial class OptionsHandle : NativeSessionHandle
{
	public OptionsHandle(DeviceHandle device)
		: this(device, default(aah?), null)
	{
	}

	public OptionsHandle(DeviceHandle device, aah options)
		: this(device, options, null)
	{
	}

	public OptionsHandle(DeviceHandle device, NativeView view)
		: this(device, default(aah?), view)
	{
	}

	/// <summary>
	/// A null options value means none are sent; device.mzo fills this wrapper.
	/// </summary>
	public OptionsHandle(DeviceHandle device, aah? options, NativeView view)
		: base(IntPtr.Zero)
	{
		device.mzo(options, view, this);
	}

	public OptionsHandle(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator OptionsHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new OptionsHandle(handle);
		}
		return null;
	}

	public aah GetOptions()
	{
		nda(out var options);
		return options;
	}

	public void SetOptions(aah options)
	{
		ndb(ref options);
	}

	public NativeView GetCallback()
	{
		ndd(out var view);
		return view;
	}

	public void SetCallback(NativeView view)
	{
		ndc(view);
	}
}
/// <summary>
/// Sequential layout with 4-byte packing: two floats in 8 bytes, X first, in the layout the native
/// side reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct PackedPoint
{
	public float X;

	public float Y;

	public PackedPoint(float x, float y)
	{
		X = x;
		Y = y;
	}
}
/// <summary>
/// Requires a non-null curve context. The optional data goes through ArrayHelper.Copy both when
/// stored and again on every GetData.
/// </summary>
internal sealed class PayloadWrapper
{
	private readonly CurvePoint context;

	private readonly byte[] data;

	public PayloadWrapper(CurvePoint context)
		: this(context, null)
	{
	}

	public PayloadWrapper(CurvePoint context, byte[] data)
	{
		if (context == null)
		{
			throw new ArgumentNullException(ObfuscatedStringCache.GetString(667307773));
		}
		this.context = context;
		this.data = ArrayHelper.Copy(data);
	}

	public CurvePoint GetContext()
	{
		return context;
	}

	public byte[] GetData()
	{
		return ArrayHelper.Copy(data);
	}
}
internal abstract class HostKeyVerifier : MessageBase2
{
	protected byte[] sessionIdentifier;

	protected byte[] exchangeValue;

	protected byte[] hostKeyBlob;

	protected byte[] signatureHash;

	protected byte[] signatureBlob;

	protected byte[] signature;

	/// <summary>
	/// Fills a KeyBlobRecord in a fixed order and hashes its serialized form. The fields set and
	/// their order decide the hash, so both sides must assemble it identically or no signature will
	/// verify.
	/// </summary>
	protected override byte[] ComputeExchangeHash()
	{
		KeyBlobRecord record = new KeyBlobRecord();
		record.SetValueText(xcn().sru());
		record.SetNameText(xcn().srs());
		record.SetTypeData(sessionIdentifier);
		record.SetPublicData(exchangeValue);
		record.SetPrivateData(signatureBlob);
		record.SetSignatureData(hostKeyBlob);
		record.SetExtraData(signatureHash);
		record.SetTrailer(xcp());
		return __nb0e084c2f22679b37e2199b2(record.Serialize());
	}

	/// <summary>
	/// signatureBlob starts with a uint32 length followed by the algorithm name, so the name is
	/// read at offset 4. For example, a blob beginning 00 00 00 07 "ssh-rsa" yields the name
	/// "ssh-rsa". A verifier is built from the blob by the factory registered under that name, and
	/// success needs both xcr(verifier) and a valid signature over the hash.
	/// </summary>
	protected override bool VerifyHostKey()
	{
		byte[] data = ComputeExchangeHash();
		uint nameLength = ByteHelper.isn(signatureBlob);
		string hostAlgorithm = Encoding.UTF8.GetString(signatureBlob, 4, (int)nameLength);
		SignedMessage verifier = xcn().srw().actf()[hostAlgorithm](signatureBlob);
		xcn().srw().acuo(hostAlgorithm);
		return xcr(verifier) && verifier.Verify(data, signature);
	}

	/// <summary>
	/// Captures the serialized init message as exchangeValue, and srr()'s serialized form as
	/// sessionIdentifier. This must run before ComputeExchangeHash, which reads both.
	/// </summary>
	public override void ReadExchangeState(MessageVisitor visitor, KexInitMessage message)
	{
		base.ReadExchangeState(visitor, message);
		exchangeValue = message.Serialize();
		sessionIdentifier = xcn().srr().Serialize();
	}

	protected abstract int GetHashSize();
}
/// <summary>
/// The scaled length multiplies the base length by the scale factor: a base of 5 with a factor of 3
/// gives 15.
/// </summary>
internal sealed class ScaledSize : apx, cai, bjg
{
	protected readonly bjg baseSize;

	protected readonly IntArrayBase scale;

	internal ScaledSize(bjg baseSize, IntArrayBase scale)
	{
		this.baseSize = baseSize;
		this.scale = scale;
	}

	public CoordinatePoint GetBaseOffset()
	{
		return baseSize.GetBaseOffset();
	}

	public int GetScaledLength()
	{
		return baseSize.GetScaledLength() * scale.GetScaleFactor();
	}

	public bjg GetBase()
	{
		return baseSize;
	}

	public int GetScaleFactor()
	{
		return scale.GetScaleFactor();
	}

	public IntArrayBase GetScaleUnit()
	{
		return scale;
	}

	public override bool Equals(object obj)
	{
		if (this == obj)
		{
			return true;
		}
		ScaledSize other = obj as ScaledSize;
		if (other == null)
		{
			return false;
		}
		return baseSize.Equals(other.baseSize) && scale.Equals(other.scale);
	}

	public override int GetHashCode()
	{
		// Rotating the scale's hash by 16 bits keeps equal base and scale hashes from cancelling
		// to zero under XOR.
		return baseSize.GetHashCode() ^ BitRotation.RotateLeft(scale.GetHashCode(), 16);
	}
}
internal abstract class RangeNodeFactory : CurvePoint
{
	protected RangeNodeFactory(CoordinatePoint modulus)
		: base(yy.kqp(modulus))
	{
	}

	public override bool IsValidCoordinate(CoordinatePoint value)
	{
		return value != null && value.afgn() >= 0 && value.afer(GetCurve().GetBaseOffset()) < 0;
	}

	/// <summary>
	/// Computes y from the x built from the coordinate, and throws if no y results. If y's oddness
	/// does not match parity (1 means odd), the other root from Inverse is taken before the point
	/// is assembled.
	/// </summary>
	protected override ITreeElement __nd3563de71046733778d8bdec(int parity, CoordinatePoint coordinate)
	{
		FieldElement x = CreatePoint(coordinate);
		FieldElement y = x.GetOne().Divide(GetFirstPoint()).Mod(x)
			.Divide(GetSecondPoint())
			.Clone();
		if (y == null)
		{
			throw new ArgumentException(ObfuscatedStringCache.GetString(667309388));
		}
		if (y.IsOdd() != (parity == 1))
		{
			y = y.Inverse();
		}
		return AddPoints(x, y, true);
	}
}
/// <summary>
/// Carries a single ASCII blob. Characters outside ASCII are replaced by '?' when encoded.
/// </summary>
internal sealed class StringMessage : IRequest
{
	private byte[] textBytes;

	public StringMessage()
	{
		adnp(false);
	}

	public StringMessage(string text)
		: this()
	{
		SetText(text);
	}

	public override string MessageTypeName()
	{
		return ObfuscatedStringCache.GetString(667331178);
	}

	public string GetText()
	{
		return PacketBase.AsciiEncoding.GetString(textBytes, 0, textBytes.Length);
	}

	private void SetText(string value)
	{
		textBytes = PacketBase.AsciiEncoding.GetBytes(value);
	}

	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4 + textBytes.Length;
	}

	protected override void ReadFields()
	{
		base.ReadFields();
		textBytes = ReadBlob();
	}

	protected override void WriteFields()
	{
		base.WriteFields();
		WriteBlob(textBytes);
	}
}
/// <summary>
/// After the base channel field come a uint32 data type and a data blob. A 10-byte payload adds
/// 4+4+10 = 18 bytes.
/// </summary>
[Descriptor("SSH_MSG_CHANNEL_EXTENDED_DATA", 95)]
internal sealed class ChannelExtendedDataMessage : SshMessageBase
{
	private uint dataType;

	private byte[] data;

	public ChannelExtendedDataMessage()
	{
	}

	public ChannelExtendedDataMessage(uint channel, uint type, byte[] payload)
		: base(channel)
	{
		SetDataType(type);
		SetData(payload);
	}

	public uint GetDataType()
	{
		return dataType;
	}

	private void SetDataType(uint value)
	{
		dataType = value;
	}

	/// <summary>
	/// Returns the stored array itself, so changes made through the returned array affect what is
	/// written.
	/// </summary>
	public byte[] GetData()
	{
		return data;
	}

	private void SetData(byte[] value)
	{
		data = value;
	}

	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4 + 4 + GetData().Length;
	}

	protected override void ReadFields()
	{
		base.ReadFields();
		SetDataType(ReadUInt32());
		SetData(ReadBlob());
	}

	protected override void WriteFields()
	{
		base.WriteFields();
		Write(GetDataType());
		WriteBlob(GetData());
	}

	internal override void Accept(MessageVisitor visitor)
	{
		visitor.sus(this);
	}
}
/// <summary>
/// After the base channel field, carries one uint32: the number of bytes to add to the window.
/// </summary>
[Descriptor("SSH_MSG_CHANNEL_WINDOW_ADJUST", 93)]
internal sealed class ChannelWindowAdjustMessage : SshMessageBase
{
	private uint windowAdjust;

	public ChannelWindowAdjustMessage()
	{
	}

	public ChannelWindowAdjustMessage(uint channel, uint bytesToAdd)
		: base(channel)
	{
		SetWindowAdjust(bytesToAdd);
	}

	public uint GetWindowAdjust()
	{
		return windowAdjust;
	}

	private void SetWindowAdjust(uint value)
	{
		windowAdjust = value;
	}

	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4;
	}

	protected override void ReadFields()
	{
		base.ReadFields();
		SetWindowAdjust(ReadUInt32());
	}

	protected override void WriteFields()
	{
		base.WriteFields();
		Write(GetWindowAdjust());
	}

	internal override void Accept(MessageVisitor visitor)
	{
		visitor.suq(this);
	}
}
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class ArrayHelpers
{
	/// <summary>
	/// Appends from start to the end of text: "abcdef" with start 2 appends "cdef". A start equal
	/// to text.Length appends nothing.
	/// </summary>
	internal static StringBuilder AppendFrom(StringBuilder builder, string text, int start)
	{
		return builder.Append(text, start, text.Length - start);
	}

	/// <summary>
	/// A null list throws; an empty list gives default(T).
	/// </summary>
	internal static T GetFirstOrDefault<T>(List<T> list)
	{
		if (list == null)
		{
			throw new ArgumentNullException();
		}
		if (list.Count > 0)
		{
			return list[0];
		}
		return default(T);
	}

	/// <summary>
	/// Either argument null throws. The same reference is equal at once, and different lengths
	/// differ at once; otherwise bytes are compared in order, stopping at the first mismatch.
	/// </summary>
	internal static bool BytesEqual(byte[] first, byte[] second)
	{
		if (first == null || second == null)
		{
			throw new ArgumentNullException();
		}
		if (first == second)
		{
			return true;
		}
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int index = 0; index < first.Length; index++)
		{
			if (first[index] != second[index])
			{
				return false;
			}
		}
		return true;
	}
}
/// <summary>
/// Carries no data; Inherited = false keeps it from applying to derived types.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Field, Inherited = false)]
internal sealed class MarkerAttribute : Attribute
{
	public MarkerAttribute()
	{
	}
}
[Guid("8c427831-3d90-4476-b647-c4fae349e4db")]
internal class DialogHandle : bzz
{
	/// <summary>
	/// The board's acmc call fills this wrapper for the given context.
	/// </summary>
	public DialogHandle(NativeBoardBase board, ContextHandle4 context)
		: base(IntPtr.Zero)
	{
		board.acmc(context, this);
	}

	public DialogHandle(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator DialogHandle(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new DialogHandle(handle);
		}
		return null;
	}
}
[Guid("b7e6163e-7f46-43b4-84b3-e4e6249c365d")]
internal partial class BatchCommand : NativeObjectBase2
{
	public BatchCommand(NativeContext context)
	{
		context.abui(this);
	}

	public BatchCommand(IntPtr handle)
		: base(handle)
	{
	}

	/// <summary>
	/// The table is freed in finally even if the native call throws. The width count passed is 0
	/// when widths is null.
	/// </summary>
	public void Execute(string text, int start, NativeCollectionHandle collection, bool first, bool second, awq mode, string label, NativeObjectWrapper wrapper, TextItem[][] textItems, int[] widths, int flags, short[] indices, bnm[] glyphs, short[] clusters, PackedFlags3[] properties, out int result)
	{
		IntPtr table = BuildTextItemTable(textItems);
		try
		{
			net(text, start, collection, (NativeBool)first, (NativeBool)second, mode, label, wrapper, table, widths, widths?.Length ?? 0, flags, indices, glyphs, clusters, properties, out result);
		}
		finally
		{
			if (table != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(table);
			}
		}
	}

	public void ExecuteWithFloats(string text, short[] indices, bnm[] glyphs, int glyphCount, short[] clusters, PackedFlags3[] properties, int length, NativeCollectionHandle collection, float size, bool first, bool second, awq mode, string label, TextItem[][] textItems, int[] widths, float[] advances, NativeElement[] elements)
	{
		IntPtr table = BuildTextItemTable(textItems);
		try
		{
			neu(text, indices, glyphs, glyphCount, clusters, properties, length, collection, size, (NativeBool)first, (NativeBool)second, mode, label, table, widths, widths?.Length ?? 0, advances, elements);
		}
		finally
		{
			if (table != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(table);
			}
		}
	}

	public void ExecuteWithNullableFloat(string text, short[] indices, bnm[] glyphs, int glyphCount, short[] clusters, PackedFlags3[] properties, int length, NativeCollectionHandle collection, float size, float scale, MatrixValue? transform, bool first, bool second, bool third, awq mode, string label, TextItem[][] textItems, int[] widths, float[] advances, NativeElement[] elements)
	{
		IntPtr table = BuildTextItemTable(textItems);
		try
		{
			nev(text, indices, glyphs, glyphCount, clusters, properties, length, collection, size, scale, transform, (NativeBool)first, (NativeBool)second, (NativeBool)third, mode, label, table, widths, widths?.Length ?? 0, advances, elements);
		}
		finally
		{
			if (table != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(table);
			}
		}
	}

	/// <summary>
	/// Lays out one unmanaged block: a pointer per row, then a cof header per row, then every
	/// TextItem in row order. Each pointer leads to its row's header, which stores the address of
	/// the row's first item and its count. For two rows of 3 and 1 items on 64-bit, that is 16
	/// bytes of pointers + 2 headers + 4 items. Null or empty input returns zero, which callers
	/// skip freeing. A null row throws before any memory is allocated.
	/// </summary>
	private static unsafe IntPtr BuildTextItemTable(TextItem[][] items)
	{
		byte* buffer = null;
		if (items != null && items.Length != 0)
		{
			int pointerBytes = sizeof(IntPtr) * items.Length;
			int totalBytes = pointerBytes + sizeof(cof) * items.Length;
			foreach (TextItem[] entry in items)
			{
				if (entry == null)
				{
					throw new ArgumentNullException(ObfuscatedStringCache.GetString(667294400), ObfuscatedStringCache.GetString(667294411));
				}
				totalBytes += sizeof(TextItem) * entry.Length;
			}
			buffer = (byte*)(void*)Marshal.AllocHGlobal(totalBytes);
			cof* header = (cof*)(buffer + pointerBytes);
			// Items begin right after the last header, and target advances through them row by
			// row.
			TextItem* target = (TextItem*)(header + items.Length);
			for (int index = 0; index < items.Length; index++)
			{
				((IntPtr*)buffer)[index] = (IntPtr)header;
				TextItem[] row = items[index];
				header->afck = (IntPtr)target;
				header->afcl = row.Length;
				header++;
				for (int column = 0; column < row.Length; column++)
				{
					*target = row[column];
					target++;
				}
			}
		}
		return (IntPtr)buffer;
	}

	public static explicit operator BatchCommand(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new BatchCommand(handle);
		}
		return null;
	}
}
