/*
 * Pools arrays in size-class buckets, represents bounds-checked views over arrays or strings
 * (the per-port registry markers that stood here are in RegistryMarker.cs), encodes key, signature
 * and global-request packets, maps identifiers to bit lengths, and wraps native pointers. Callers
 * rent arrays from PerCoreArrayPool and hand them back through its return method; each bucket
 * guards its own slots with a spin lock, so buckets never contend with each other. SignedMessage
 * builds ChainBlob and SignatureBlob on top of PacketBase, where each blob written or read carries
 * a four-byte length prefix, as every ComputeSize override counts. GuidBitLengths builds its table
 * once in the static constructor, so no lookup can see a partly filled table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

/// <summary>
/// Bucket i holds arrays of PowerOfTwoHelper.GetBlockSize(i) elements, and an array's bucket is
/// found with PowerOfTwoHelper.GetLog2Units of its length; Rent and the return method must use the
/// same mapping, or returned arrays land in the wrong bucket and the length check there throws.
/// </summary>
internal sealed class PerCoreArrayPool<T> : ArrayPoolBase<T>
{
  /// <summary>
  /// Shared by every pool instance of the same T and created on first use; zero-length rents return
  /// it, and the return method ignores zero-length arrays, so it never enters a bucket.
  /// </summary>
  private static T[] emptyArray;
  /// <summary>
  /// Holds GetLog2Units(maxArrayLength) + 1 entries, so the size class of the largest allowed
  /// length still has a bucket.
  /// </summary>
  private readonly PerCoreArrayPool<T>.PoolBucket[] buckets;

  /// <summary>
  /// Defaults to a maximum array length of 1048576 elements and 50 cached arrays per bucket.
  /// </summary>
  internal PerCoreArrayPool()
    : this(1048576, 50)
  {
  }

  internal PerCoreArrayPool(int maxArrayLength, int maxArraysPerBucket)
  {
    if (maxArrayLength <= 0)
      throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667272491));
    if (maxArraysPerBucket <= 0)
      throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667272510));
    // Clamps the length into [16, 1073741824] rather than rejecting it: a request of 8 becomes 16
    // and int.MaxValue becomes 1073741824, which bounds the bucket count.
    if (maxArrayLength > 1073741824 /*0x40000000*/)
      maxArrayLength = 1073741824 /*0x40000000*/;
    else if (maxArrayLength < 16)
      maxArrayLength = 16 /*0x10*/;
    // The instance hash code serves only as a pool identifier in event-source records; buckets
    // receive it for the same reason.
    int hashCode = this.GetPoolId();
    int maxBuckets = PowerOfTwoHelper.GetLog2Units(maxArrayLength);
    PerCoreArrayPool<T>.PoolBucket[] bucketArray = new PerCoreArrayPool<T>.PoolBucket[maxBuckets + 1];
    for (int index = 0; index < bucketArray.Length; ++index)
      bucketArray[index] = new PerCoreArrayPool<T>.PoolBucket(PowerOfTwoHelper.GetBlockSize(index), maxArraysPerBucket, hashCode);
    this.buckets = bucketArray;
  }

  private int GetPoolId() => this.GetHashCode();

  /// <summary>
  /// A bucket's Rent returns null only when all of its slots are lent out; an empty slot is filled
  /// with a new array inside the bucket, so falling through to the next bucket means the bucket is
  /// exhausted.
  /// </summary>
  public override T[] Rent(int minimumLength)
  {
    if (minimumLength < 0)
      throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667272513));
    // Zero-length requests never touch a bucket or the event log.
    if (minimumLength == 0)
      return PerCoreArrayPool<T>.emptyArray ?? (PerCoreArrayPool<T>.emptyArray = new T[0]);
    ArrayPoolEventSource log = ArrayPoolEventSource.Log;
    T[] objArray;
    // Requests whose size class is past the last bucket skip pooling and get an array of exactly
    // minimumLength, which the return method later drops.
    if (PowerOfTwoHelper.GetLog2Units(minimumLength) < this.buckets.Length)
    {
      int index = PowerOfTwoHelper.GetLog2Units(minimumLength);
      int length;
      // Tries the matching bucket, then at most one larger bucket: with a size class of 3, buckets
      // 3 and 4 are tried, and once index reaches 5 (3 + 2) or runs past the last bucket, a new
      // array is allocated.
      while (true)
      {
        objArray = this.buckets[index].Rent();
        if (objArray == null)
        {
          length = index + 1;
          index = length;
          if (length < this.buckets.Length)
          {
            if (index != PowerOfTwoHelper.GetLog2Units(minimumLength) + 2)
              continue;
          }
          // The fresh array takes the requested size class's BufferLength, not the larger
          // bucket's, so it passes that bucket's length check when it is returned.
          objArray = new T[this.buckets[PowerOfTwoHelper.GetLog2Units(minimumLength)].BufferLength];
          break;
        }
        // Records the pooled hand-out with the supplying bucket's key; logging happens only while
        // the event source is enabled.
        if (log.IsEnabled())
        {
          length = objArray.GetHashCode();
          int hashCode = this.GetPoolId();
          log.BufferAllocated(length, objArray.Length, hashCode, this.buckets[index].GetInstanceKey());
        }
        return objArray;
      }
    }
    else
      objArray = new T[minimumLength];
    // Reached only for arrays allocated here, either past the maximum size or after two exhausted
    // buckets; flag selects which reason is logged.
    if (log.IsEnabled())
    {
      bool flag = PowerOfTwoHelper.GetLog2Units(minimumLength) >= this.buckets.Length;
      int hashCode1 = objArray.GetHashCode();
      int hashCode2 = this.GetPoolId();
      log.BufferAllocated(hashCode1, objArray.Length, hashCode2, -1);
      log.BufferRented(hashCode1, objArray.Length, hashCode2, -1, flag ? ArrayPoolEventSource.BufferAllocatedReason.OverMaximumSize : ArrayPoolEventSource.BufferAllocatedReason.PoolExhausted);
    }
    return objArray;
  }

  /// <summary>
  /// Hands an array back to the bucket chosen from its length; arrays larger than the last bucket
  /// are not kept, and an array whose length maps to a bucket but differs from that bucket's
  /// BufferLength makes the bucket throw.
  /// </summary>
  public override void __nfee615bf8aac42f3b7f83bcc(T[] array, bool clearArray = false)
  {
    if (array == null)
      throw new ArgumentNullException(ObfuscatedStringCache.GetString(667272532));
    // Zero-length arrays, including the shared empty array, are accepted and ignored.
    if (array.Length == 0)
      return;
    int bucketIndex = PowerOfTwoHelper.GetLog2Units(array.Length);
    if (bucketIndex < this.buckets.Length)
    {
      // Clearing runs before the array goes back into the bucket, so no later renter sees the old
      // contents.
      if (clearArray)
        Array.Clear(array, 0, array.Length);
      this.buckets[bucketIndex].Return(array);
    }
    ArrayPoolEventSource log = ArrayPoolEventSource.Log;
    if (!log.IsEnabled())
      return;
    // Logged for every non-empty array handed back, whether the bucket kept it or not.
    log.BufferTrimmed(array.GetHashCode(), array.Length, this.GetPoolId());
  }

  /// <summary>
  /// Slots below index are lent out; slots from index upward hold cached arrays or null, and a null
  /// slot means the array is created lazily on the next rent.
  /// </summary>
  private sealed class PoolBucket
  {
    internal readonly int BufferLength;
    private readonly T[][] buffers;
    private readonly int poolId;
    /// <summary>
    /// Not readonly because SpinLock is a mutable struct; a readonly field or a copy would lock a
    /// separate instance.
    /// </summary>
    private SpinLock spinLock;
    /// <summary>
    /// Number of arrays currently lent from this bucket, from 0 to buffers.Length.
    /// </summary>
    private int index;

    internal PoolBucket(int bufferLength, int bucketSize, int poolId)
    {
      // Thread-owner tracking is enabled only while a debugger is attached, which makes misuse
      // raise exceptions during debugging.
      this.spinLock = new SpinLock(Debugger.IsAttached);
      this.buffers = new T[bucketSize][];
      this.BufferLength = bufferLength;
      this.poolId = poolId;
    }

    internal int GetInstanceKey() => this.GetHashCode();

    /// <summary>
    /// Under the lock takes the slot at index, clears it so the bucket holds no reference to a lent
    /// array, and advances index; a new array for an empty slot is allocated after the lock is
    /// released, which keeps the critical section short.
    /// </summary>
    internal T[] Rent()
    {
      T[] objArray = null;
      T[][] bufferArray = this.buffers;
      bool lockTaken = false;
      bool flag = false;
      try
      {
        this.spinLock.Enter(ref lockTaken);
        if (this.index < bufferArray.Length)
        {
          objArray = bufferArray[this.index];
          bufferArray[this.index++] = null;
          flag = objArray == null;
        }
      }
      finally
      {
        if (lockTaken)
          this.spinLock.Exit(false);
      }
      if (flag)
      {
        objArray = new T[this.BufferLength];
        ArrayPoolEventSource log = ArrayPoolEventSource.Log;
        if (log.IsEnabled())
          log.BufferRented(objArray.GetHashCode(), this.BufferLength, this.poolId, this.GetInstanceKey(), ArrayPoolEventSource.BufferAllocatedReason.Pooled);
      }
      return objArray;
    }

    internal void Return(T[] array)
    {
      // Checked before taking the lock, so arrays of a foreign length are rejected without ever
      // touching the slots.
      if (array.Length != this.BufferLength)
        throw new ArgumentException(ResourceStrings2.DefaultMessage, ObfuscatedStringCache.GetString(667272480));
      bool lockTaken = false;
      try
      {
        this.spinLock.Enter(ref lockTaken);
        // Index 0 means every slot already holds an array, so the extra array is dropped and left
        // to the garbage collector.
        if (this.index == 0)
          return;
        // Pre-decrement fills the most recently emptied slot, so the next Rent hands back the most
        // recently returned array first.
        this.buffers[--this.index] = array;
      }
      finally
      {
        if (lockTaken)
          this.spinLock.Exit(false);
      }
    }
  }
}

[Tag]
internal partial struct BufferSlice<T>
{
  /// <summary>
  /// Either the array given to a constructor or, as ToString checks, a string when T is char; null
  /// means an empty slice.
  /// </summary>
  private readonly object target;
  private readonly int start;
  /// <summary>
  /// The low 31 bits hold the length and the top bit is a flag that both Slice overloads carry over
  /// into the new slice.
  /// </summary>
  private readonly int lengthAndFlags;

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public BufferSlice(T[] array)
  {
    if (array == null)
    {
      this = new BufferSlice<T>();
    }
    else
    {
      this.target = array;
      this.start = 0;
      this.lengthAndFlags = array.Length;
    }
  }

  /// <summary>
  /// The uint casts fold the negative checks into the upper-bound checks: start = -1 becomes
  /// 4294967295 and fails; array.Length - start cannot go negative, because start was already
  /// checked against Length.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public BufferSlice(T[] array, int start, int length)
  {
    if (array == null)
    {
      // A null array is accepted only with start and length both 0, giving the empty slice.
      if (start != 0 || length != 0)
        ThrowHelper.pbr();
      this = new BufferSlice<T>();
    }
    else
    {
      if ((uint) start > (uint) array.Length || (uint) length > (uint) (array.Length - start))
        ThrowHelper.pbr();
      this.target = array;
      this.start = start;
      this.lengthAndFlags = length;
    }
  }

  /// <summary>
  /// Takes the packed value without checks, so callers must keep start and the masked length within
  /// the target.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  internal BufferSlice(object obj, int start, int lengthAndFlags)
  {
    this.target = obj;
    this.start = start;
    this.lengthAndFlags = lengthAndFlags;
  }

  public static implicit operator BufferSlice<T>(T[] array) => new BufferSlice<T>(array);

  /// <summary>
  /// Goes through the checked constructor; a default ArraySegment has a null array with offset and
  /// count 0, so it becomes the empty slice.
  /// </summary>
  public static implicit operator BufferSlice<T>(ArraySegment<T> segment) => new BufferSlice<T>(segment.Array, segment.Offset, segment.Count);

  public static BufferSlice<T> Empty() => new BufferSlice<T>();

  /// <summary>
  /// Masks off the flag bit: a packed value of int.MinValue | 5 yields 5.
  /// </summary>
  public int Length() => this.lengthAndFlags & int.MaxValue;

  public bool IsEmpty() => (this.lengthAndFlags & int.MaxValue) == 0;

  /// <summary>
  /// A char slice over a string returns its substring; a char slice over an array goes through
  /// hwx(); any other T gets a formatted text built from the type name and the length, not the
  /// elements.
  /// </summary>
  public override string ToString()
  {
    if (typeof (T) == typeof (char))
    {
      string text = this.target as string;
      return text == null ? this.hwx().ToString() : text.Substring(this.start, this.lengthAndFlags & int.MaxValue);
    }
    return string.Format(ObfuscatedStringCache.GetString(667272732), typeof (T).Name, this.lengthAndFlags & int.MaxValue);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public BufferSlice<T> Slice(int offset)
  {
    // Subtracting offset from the whole packed value keeps the flag bit, because offset never
    // exceeds the masked length: int.MinValue | 10 with offset 4 gives int.MinValue | 6.
    int current = this.lengthAndFlags;
    int num = current & int.MaxValue;
    if ((uint) offset > (uint) num)
      ThrowHelper.pbr(ExceptionArgument.start);
    return new BufferSlice<T>(this.target, this.start + offset, current - offset);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public BufferSlice<T> Slice(int offset, int length)
  {
    int current = this.lengthAndFlags;
    int num = this.lengthAndFlags & int.MaxValue;
    // The second check runs only after offset <= num is known, so num - offset cannot go negative.
    if ((uint) offset > (uint) num || (uint) length > (uint) (num - offset))
      ThrowHelper.pbr(ExceptionArgument.start);
    // The & binds tighter than |, so only the flag bit of the current value is added to the new
    // length.
    return new BufferSlice<T>(this.target, this.start + offset, length | current & int.MinValue);
  }

  public void CopyTo(ArraySlice<T> destination) => this.hwx().phr(destination.znp());

  public bool TryCopyTo(ArraySlice<T> destination) => this.hwx().phs(destination.znp());

  public T[] ToArray() => this.hwx().phu();

  /// <summary>
  /// Also accepts a boxed ArraySlice, converting it to a BufferSlice before the field comparison.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public override bool Equals(object obj)
  {
    if (obj is BufferSlice<T>)
    {
      BufferSlice<T> obj1 = (BufferSlice<T>) obj;
      return this.EqualsSlice(obj1);
    }
    if (!(obj is ArraySlice<T>))
      return false;
    ArraySlice<T> obj2 = (ArraySlice<T>) obj;
    return this.EqualsSlice((BufferSlice<T>) obj2);
  }

  /// <summary>
  /// Compares the target by reference together with start and the packed length, so equal contents
  /// in different arrays compare unequal, and so do slices that differ only in the flag bit.
  /// </summary>
  public bool EqualsSlice(BufferSlice<T> other) => this.target == other.target && this.start == other.start && this.lengthAndFlags == other.lengthAndFlags;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public override int GetHashCode()
  {
    // The empty slice and any other slice with a null target hash to 0.
    if (this.target != null)
      return BufferSlice<T>.CombineHashCodes(this.target.GetHashCode(), this.start.GetHashCode(), this.lengthAndFlags.GetHashCode());
    return 0;
  }

  /// <summary>
  /// (hash1 &lt;&lt; 5) + hash1 is hash1 * 33 and is then XORed with hash2: hash1 = 1 and hash2 = 2
  /// give 33 ^ 2 = 35.
  /// </summary>
  private static int CombineHashCodes(int hash1, int hash2) => (hash1 << 5) + hash1 ^ hash2;

  private static int CombineHashCodes(int hash1, int hash2, int hash3) => BufferSlice<T>.CombineHashCodes(BufferSlice<T>.CombineHashCodes(hash1, hash2), hash3);

  /// <summary>
  /// Exposes the raw fields, including the flag bit, for code that needs the target itself.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  internal object GetUnderlying(out int start, out int lengthAndFlags)
  {
    start = this.start;
    lengthAndFlags = this.lengthAndFlags;
    return this.target;
  }
}

internal sealed partial class SignedMessage : KeyInfoValue
{
  /// <summary>
  /// Holds the key entries; the export, signing and verification methods all go through it.
  /// </summary>
  private SignatureScheme key;

  public SignedMessage(
    string s,
    SignatureScheme scheme)
    : base(s)
  {
    this.SetKey(scheme);
  }

  /// <summary>
  /// Parses data as a ChainBlob and hands its items, converted to BigNumber values, to the key
  /// through SetEntries.
  /// </summary>
  public SignedMessage(string s, SignatureScheme scheme, byte[] data)
    : base(s)
  {
    this.SetKey(scheme);
    SignedMessage.ChainBlob chainBlob = new SignedMessage.ChainBlob();
    chainBlob.Deserialize(data);
    this.GetKey().SetEntries(chainBlob.GetItems());
  }

  public SignatureScheme GetKey() => this.key;

  private void SetKey(SignatureScheme value) => this.key = value;

  /// <summary>
  /// Serializes the aegp() name followed by the key's entries, each as a length-prefixed blob.
  /// </summary>
  public override byte[] ExportPublicKey() => new SignedMessage.ChainBlob(this.aegp(), this.GetKey().GetEntries()).Serialize();

  /// <summary>
  /// Signs data with the key and wraps the result with the aegp() name in a SignatureBlob.
  /// </summary>
  public override byte[] __n97f1992e1207c0c0f670adfd(byte[] data) => new SignedMessage.SignatureBlob(this.aegp(), this.GetKey().Sign(data)).Serialize();

  /// <summary>
  /// Only the signature part of the parsed blob reaches the key; the name that precedes it is read
  /// but not used.
  /// </summary>
  public override bool Verify(byte[] data, byte[] signature)
  {
    SignedMessage.SignatureBlob signatureBlob = new SignedMessage.SignatureBlob();
    signatureBlob.Deserialize(signature);
    return this.GetKey().Verify(data, signatureBlob.SignatureBytes());
  }

  /// <summary>
  /// Lays out a name blob followed by a signature blob, both length-prefixed.
  /// </summary>
  private sealed class SignatureBlob : PacketBase
  {
    private byte[] nameBytes;
    private byte[] signatureBytes;

    public SignatureBlob()
    {
    }

    public SignatureBlob(string s, byte[] signature)
    {
      this.SetNameBytes(PacketBase.Utf8Encoding.GetBytes(s));
      this.SetSignatureBytes(signature);
    }

    private byte[] GetNameBytes() => this.nameBytes;

    private void SetNameBytes(byte[] value) => this.nameBytes = value;

    public byte[] SignatureBytes() => this.signatureBytes;

    private void SetSignatureBytes(byte[] value) => this.signatureBytes = value;

    /// <summary>
    /// Counts four length bytes per blob: a 3-byte name and a 64-byte signature add 4 + 3 + 4 + 64
    /// = 75 bytes to the base size.
    /// </summary>
    protected override int ComputeSize() => base.ComputeSize() + 4 + this.GetNameBytes().Length + 4 + this.SignatureBytes().Length;

    /// <summary>
    /// Reads in the same order OnSerialize writes, name first and then signature.
    /// </summary>
    protected override void OnDeserialize()
    {
      this.SetNameBytes(this.ReadBlob());
      this.SetSignatureBytes(this.ReadBlob());
    }

    protected override void OnSerialize()
    {
      this.WriteBlob(this.GetNameBytes());
      this.WriteBlob(this.SignatureBytes());
    }
  }

  private sealed partial class ChainBlob : PacketBase
  {
    /// <summary>
    /// Set by SetOid or by OnDeserialize, and written first on serialization.
    /// </summary>
    private byte[] oidBytes;
    /// <summary>
    /// Set by OnDeserialize from every blob that follows the identifier.
    /// </summary>
    private List<byte[]> items;

    public ChainBlob()
    {
    }

    public ChainBlob(string oid, params BigNumber[] octetStrings)
    {
      this.SetOid(oid);
      this.hxw(octetStrings);
    }

    /// <summary>
    /// Converts each stored item through BlobConverter.aadh, keeping the order of the items.
    /// </summary>
    public BigNumber[] GetItems()
    {
      BigNumber[] result = new BigNumber[this.items.Count];
      for (int index = 0; index < this.items.Count; ++index)
      {
        byte[] item = this.items[index];
        result[index] = BlobConverter.aadh(item);
      }
      return result;
    }

    private string GetOid() => PacketBase.Utf8Encoding.GetString(this.oidBytes, 0, this.oidBytes.Length);

    private void SetOid(string value) => this.oidBytes = PacketBase.Utf8Encoding.GetBytes(value);

    /// <summary>
    /// A 7-byte identifier with items of 32 and 33 bytes adds (4 + 7) + (4 + 32) + (4 + 33) = 84
    /// bytes to the base size.
    /// </summary>
    protected override int ComputeSize()
    {
      int num = base.ComputeSize() + 4 + this.oidBytes.Length;
      foreach (byte[] current in this.items)
        num += 4 + current.Length;
      return num;
    }

    protected override void OnDeserialize()
    {
      this.oidBytes = this.ReadBlob();
      this.items = new List<byte[]>();
      // No item count is stored: every blob up to the end of the packet counts as an item, so
      // nothing may follow the items in the same packet.
      while (!this.IsAtEnd())
        this.items.Add(this.ReadBlob());
    }

    protected override void OnSerialize()
    {
      this.WriteBlob(this.oidBytes);
      foreach (byte[] item in this.items)
        this.WriteBlob(item);
    }
  }
}

internal sealed class SettingsWatcher
{
  public SettingsWatcher()
  {
  }

  private void SettingChangingEventHandler(object sender, SettingChangingEventArgs e)
  {
  }

  private void SettingsSavingEventHandler(object sender, CancelEventArgs e)
  {
  }
}

internal struct FlaggedHandle
{
  /// <summary>
  /// Public, so callers read and write Index and Handle directly.
  /// </summary>
  public int Index;
  public IntPtr Handle;
  private int flag;

  /// <summary>
  /// Any nonzero value counts as set, while SetFlag itself stores only 0 or 1.
  /// </summary>
  public bool IsFlagSet() => this.flag != 0;

  public void SetFlag(bool value) => this.flag = value ? 1 : 0;
}

/// <summary>
/// Registered as SSH_MSG_GLOBAL_REQUEST with message number 80.
/// </summary>
[Descriptor("SSH_MSG_GLOBAL_REQUEST", 80 /*0x50*/)]
internal class GlobalRequestMessage : MessageBase
{
  /// <summary>
  /// Raw name bytes, written as they are and decoded as ASCII only when RequestName is called.
  /// </summary>
  private byte[] requestName;
  private bool wantReply;

  public GlobalRequestMessage()
  {
  }

  internal GlobalRequestMessage(byte[] requestName, bool wantReply)
  {
    this.requestName = requestName;
    this.SetWantReply(wantReply);
  }

  public string RequestName() => PacketBase.AsciiEncoding.GetString(this.requestName, 0, this.requestName.Length);

  public bool WantReply() => this.wantReply;

  private void SetWantReply(bool value) => this.wantReply = value;

  /// <summary>
  /// Counts a four-byte length, the name bytes and one byte for the boolean: a 13-byte name adds 18
  /// bytes.
  /// </summary>
  protected override int ComputeSize() => base.ComputeSize() + 4 + this.requestName.Length + 1;

  /// <summary>
  /// Reads only the name and want-reply fields, in the order WriteFields writes them; data that
  /// follows them in the packet is not read here.
  /// </summary>
  protected override void ReadFields()
  {
    this.requestName = this.ReadBlob();
    this.SetWantReply(this.ReadBool());
  }

  protected override void WriteFields()
  {
    this.WriteBlob(this.requestName);
    this.Write(this.WantReply());
  }

  /// <summary>
  /// Dispatches to the visitor's suk overload for this message type.
  /// </summary>
  internal override void Accept(MessageVisitor visitor) => visitor.suk(this);
}

internal sealed class GuidBitLengths
{
  /// <summary>
  /// Filled once by the static constructor and only read afterwards.
  /// </summary>
  private static Dictionary<Guid, int> bitLengths;
  /// <summary>
  /// Static field initializers run before the static constructor body, so every identifier is
  /// parsed before the table uses it as a key.
  /// </summary>
  public static readonly Guid BitLengthGuid01 = new Guid(ObfuscatedStringCache.GetString(667298463));
  public static readonly Guid BitLengthGuid02 = new Guid(ObfuscatedStringCache.GetString(667298498));
  public static readonly Guid BitLengthGuid03 = new Guid(ObfuscatedStringCache.GetString(667298549));
  public static readonly Guid BitLengthGuid04 = new Guid(ObfuscatedStringCache.GetString(667298584));
  public static readonly Guid BitLengthGuid05 = new Guid(ObfuscatedStringCache.GetString(667298627));
  public static readonly Guid BitLengthGuid06 = new Guid(ObfuscatedStringCache.GetString(667298678));
  public static readonly Guid BitLengthGuid07 = new Guid(ObfuscatedStringCache.GetString(667298713));
  public static readonly Guid BitLengthGuid08 = new Guid(ObfuscatedStringCache.GetString(667298764));
  public static readonly Guid BitLengthGuid09 = new Guid(ObfuscatedStringCache.GetString(667298807));
  public static readonly Guid BitLengthGuid10 = new Guid(ObfuscatedStringCache.GetString(667298842));
  public static readonly Guid BitLengthGuid11 = new Guid(ObfuscatedStringCache.GetString(667298893));
  public static readonly Guid BitLengthGuid12 = new Guid(ObfuscatedStringCache.GetString(667298928));
  public static readonly Guid BitLengthGuid13 = new Guid(ObfuscatedStringCache.GetString(667298971));
  public static readonly Guid BitLengthGuid14 = new Guid(ObfuscatedStringCache.GetString(667299022));
  public static readonly Guid BitLengthGuid15 = new Guid(ObfuscatedStringCache.GetString(667299057));
  public static readonly Guid BitLengthGuid16 = new Guid(ObfuscatedStringCache.GetString(667299108));
  public static readonly Guid BitLengthGuid17 = new Guid(ObfuscatedStringCache.GetString(667299151));
  public static readonly Guid BitLengthGuid18 = new Guid(ObfuscatedStringCache.GetString(667299186));
  public static readonly Guid BitLengthGuid19 = new Guid(ObfuscatedStringCache.GetString(667299237));
  public static readonly Guid BitLengthGuid20 = new Guid(ObfuscatedStringCache.GetString(667299272));
  public static readonly Guid BitLengthGuid21 = new Guid(ObfuscatedStringCache.GetString(667299315));
  public static readonly Guid BitLengthGuid22 = new Guid(ObfuscatedStringCache.GetString(667299366));
  public static readonly Guid BitLengthGuid23 = new Guid(ObfuscatedStringCache.GetString(667299401));
  public static readonly Guid BitLengthGuid24 = new Guid(ObfuscatedStringCache.GetString(667299452));
  public static readonly Guid BitLengthGuid25 = new Guid(ObfuscatedStringCache.GetString(667299495));
  public static readonly Guid BitLengthGuid26 = new Guid(ObfuscatedStringCache.GetString(667299530));
  public static readonly Guid BitLengthGuid27 = new Guid(ObfuscatedStringCache.GetString(667299581));
  public static readonly Guid BitLengthGuid28 = new Guid(ObfuscatedStringCache.GetString(667299616));
  public static readonly Guid BitLengthGuid29 = new Guid(ObfuscatedStringCache.GetString(667299659));
  public static readonly Guid BitLengthGuid30 = new Guid(ObfuscatedStringCache.GetString(667299710));
  public static readonly Guid BitLengthGuid31 = new Guid(ObfuscatedStringCache.GetString(667299745));
  public static readonly Guid BitLengthGuid32 = new Guid(ObfuscatedStringCache.GetString(667299796));
  public static readonly Guid BitLengthGuid33 = new Guid(ObfuscatedStringCache.GetString(667299839));
  public static readonly Guid BitLengthGuid34 = new Guid(ObfuscatedStringCache.GetString(667299874));
  public static readonly Guid BitLengthGuid35 = new Guid(ObfuscatedStringCache.GetString(667299925));
  public static readonly Guid BitLengthGuid36 = new Guid(ObfuscatedStringCache.GetString(667299960));
  public static readonly Guid BitLengthGuid37 = new Guid(ObfuscatedStringCache.GetString(667300003));
  public static readonly Guid BitLengthGuid38 = new Guid(ObfuscatedStringCache.GetString(667300054));
  public static readonly Guid BitLengthGuid39 = new Guid(ObfuscatedStringCache.GetString(667300089));
  public static readonly Guid BitLengthGuid40 = new Guid(ObfuscatedStringCache.GetString(667300140));
  public static readonly Guid BitLengthGuid41 = new Guid(ObfuscatedStringCache.GetString(667300183));
  public static readonly Guid BitLengthGuid42 = new Guid(ObfuscatedStringCache.GetString(667300218));
  public static readonly Guid BitLengthGuid43 = new Guid(ObfuscatedStringCache.GetString(667300269));
  public static readonly Guid BitLengthGuid44 = new Guid(ObfuscatedStringCache.GetString(667300304));
  public static readonly Guid BitLengthGuid45 = new Guid(ObfuscatedStringCache.GetString(667300347));
  public static readonly Guid BitLengthGuid46 = new Guid(ObfuscatedStringCache.GetString(667300398));
  public static readonly Guid BitLengthGuid47 = new Guid(ObfuscatedStringCache.GetString(667300433));
  public static readonly Guid BitLengthGuid48 = new Guid(ObfuscatedStringCache.GetString(667300484));
  public static readonly Guid BitLengthGuid49 = new Guid(ObfuscatedStringCache.GetString(667300527));
  public static readonly Guid BitLengthGuid50 = new Guid(ObfuscatedStringCache.GetString(667300562));
  public static readonly Guid BitLengthGuid51 = new Guid(ObfuscatedStringCache.GetString(667300613));
  public static readonly Guid BitLengthGuid52 = new Guid(ObfuscatedStringCache.GetString(667300648));
  public static readonly Guid BitLengthGuid53 = new Guid(ObfuscatedStringCache.GetString(667300691));
  public static readonly Guid BitLengthGuid54 = new Guid(ObfuscatedStringCache.GetString(667300742));
  public static readonly Guid BitLengthGuid55 = new Guid(ObfuscatedStringCache.GetString(667300777));
  public static readonly Guid BitLengthGuid56 = new Guid(ObfuscatedStringCache.GetString(667300828));
  public static readonly Guid BitLengthGuid57 = new Guid(ObfuscatedStringCache.GetString(667300871));
  public static readonly Guid BitLengthGuid58 = new Guid(ObfuscatedStringCache.GetString(667300906));
  public static readonly Guid BitLengthGuid59 = new Guid(ObfuscatedStringCache.GetString(667300957));
  public static readonly Guid BitLengthGuid60 = new Guid(ObfuscatedStringCache.GetString(667300992));
  public static readonly Guid BitLengthGuid61 = new Guid(ObfuscatedStringCache.GetString(667301035));
  public static readonly Guid BitLengthGuid62 = new Guid(ObfuscatedStringCache.GetString(667301086));
  public static readonly Guid BitLengthGuid63 = new Guid(ObfuscatedStringCache.GetString(667301121));
  public static readonly Guid BitLengthGuid64 = new Guid(ObfuscatedStringCache.GetString(667301172));
  public static readonly Guid BitLengthGuid65 = new Guid(ObfuscatedStringCache.GetString(667301215));
  public static readonly Guid BitLengthGuid66 = new Guid(ObfuscatedStringCache.GetString(667301250));
  public static readonly Guid BitLengthGuid67 = new Guid(ObfuscatedStringCache.GetString(667301301));
  public static readonly Guid BitLengthGuid68 = new Guid(ObfuscatedStringCache.GetString(667301336));
  public static readonly Guid BitLengthGuid69 = new Guid(ObfuscatedStringCache.GetString(667301379));
  public static readonly Guid BitLengthGuid70 = new Guid(ObfuscatedStringCache.GetString(667301430));
  public static readonly Guid BitLengthGuid71 = new Guid(ObfuscatedStringCache.GetString(667301465));
  public static readonly Guid BitLengthGuid72 = new Guid(ObfuscatedStringCache.GetString(667301516));
  public static readonly Guid BitLengthGuid73 = new Guid(ObfuscatedStringCache.GetString(667301559));
  public static readonly Guid BitLengthGuid74 = new Guid(ObfuscatedStringCache.GetString(667301594));
  public static readonly Guid BitLengthGuid75 = new Guid(ObfuscatedStringCache.GetString(667301645));
  public static readonly Guid BitLengthGuid76 = new Guid(ObfuscatedStringCache.GetString(667301680));
  public static readonly Guid BitLengthGuid77 = new Guid(ObfuscatedStringCache.GetString(667301723));
  public static readonly Guid BitLengthGuid78 = new Guid(ObfuscatedStringCache.GetString(667301774));
  public static readonly Guid BitLengthGuid79 = new Guid(ObfuscatedStringCache.GetString(667301809));
  public static readonly Guid BitLengthGuid80 = new Guid(ObfuscatedStringCache.GetString(667301860));
  public static readonly Guid BitLengthGuid81 = new Guid(ObfuscatedStringCache.GetString(667301903));
  public static readonly Guid BitLengthGuid82 = new Guid(ObfuscatedStringCache.GetString(667301938));
  public static readonly Guid BitLengthGuid83 = new Guid(ObfuscatedStringCache.GetString(667301989));
  public static readonly Guid BitLengthGuid84 = new Guid(ObfuscatedStringCache.GetString(667302024));
  public static readonly Guid BitLengthGuid85 = new Guid(ObfuscatedStringCache.GetString(667302067));
  public static readonly Guid BitLengthGuid86 = new Guid(ObfuscatedStringCache.GetString(667302118));
  public static readonly Guid BitLengthGuid87 = new Guid(ObfuscatedStringCache.GetString(667302153));
  public static readonly Guid BitLengthGuid88 = new Guid(ObfuscatedStringCache.GetString(667302204));

  public GuidBitLengths()
  {
  }

  /// <summary>
  /// Unknown identifiers yield 0, because TryGetValue sets the out value to default when the key is
  /// missing.
  /// </summary>
  public static int GetBitLength(Guid id)
  {
    int num;
    GuidBitLengths.bitLengths.TryGetValue(id, out num);
    return num;
  }

  /// <summary>
  /// Rounds the total bit count up to whole bytes: 4 bits times 3 gives (12 + 7) / 8 = 2 bytes, and
  /// 128 bits times 1 gives 16.
  /// </summary>
  public static int GetByteCount(Guid id, int count)
  {
    int hashSize = GuidBitLengths.GetBitLength(id);
    // A zero bit length, whether from an unknown identifier or an entry mapped to 0, throws
    // instead of giving a zero byte count.
    if (hashSize == 0)
      throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ObfuscatedStringCache.GetString(667302247), id));
    // The product is unchecked int arithmetic, so count must keep hashSize * count + 7 within int
    // range.
    return (hashSize * count + 7) / 8;
  }

  static GuidBitLengths()
  {
    // Dictionary.Add throws on duplicate keys, so two fields parsing to the same Guid would make
    // type initialization fail.
    Dictionary<Guid, int> dictionary = new Dictionary<Guid, int>();
    dictionary.Add(GuidBitLengths.BitLengthGuid75, 72);
    dictionary.Add(GuidBitLengths.BitLengthGuid34, 48 /*0x30*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid55, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid58, 40);
    dictionary.Add(GuidBitLengths.BitLengthGuid04, 4);
    dictionary.Add(GuidBitLengths.BitLengthGuid44, 128 /*0x80*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid71, 40);
    dictionary.Add(GuidBitLengths.BitLengthGuid52, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid59, 48 /*0x30*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid14, 16);
    dictionary.Add(GuidBitLengths.BitLengthGuid02, 1);
    dictionary.Add(GuidBitLengths.BitLengthGuid70, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid41, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid77, 80 /*0x50*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid61, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid11, 16);
    dictionary.Add(GuidBitLengths.BitLengthGuid12, 16);
    dictionary.Add(GuidBitLengths.BitLengthGuid54, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid16, 24);
    dictionary.Add(GuidBitLengths.BitLengthGuid39, 128 /*0x80*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid17, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid27, 64 /*0x40*/);
    // Mapped to 0 here, so GetByteCount treats this identifier as unknown.
    dictionary.Add(GuidBitLengths.BitLengthGuid01, 0);
    dictionary.Add(GuidBitLengths.BitLengthGuid68, 40);
    dictionary.Add(GuidBitLengths.BitLengthGuid23, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid56, 24);
    dictionary.Add(GuidBitLengths.BitLengthGuid50, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid15, 24);
    dictionary.Add(GuidBitLengths.BitLengthGuid43, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid35, 96 /*0x60*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid45, 128 /*0x80*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid81, 144);
    dictionary.Add(GuidBitLengths.BitLengthGuid42, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid40, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid20, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid62, 48 /*0x30*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid32, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid07, 2);
    dictionary.Add(GuidBitLengths.BitLengthGuid60, 56);
    dictionary.Add(GuidBitLengths.BitLengthGuid13, 16);
    dictionary.Add(GuidBitLengths.BitLengthGuid33, 48 /*0x30*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid53, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid30, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid65, 96 /*0x60*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid19, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid63, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid78, 48 /*0x30*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid49, 96 /*0x60*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid72, 48 /*0x30*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid09, 8);
    dictionary.Add(GuidBitLengths.BitLengthGuid80, 128 /*0x80*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid22, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid64, 80 /*0x50*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid29, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid31, 16);
    dictionary.Add(GuidBitLengths.BitLengthGuid66, 112);
    dictionary.Add(GuidBitLengths.BitLengthGuid67, 128 /*0x80*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid69, 80 /*0x50*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid10, 8);
    dictionary.Add(GuidBitLengths.BitLengthGuid08, 4);
    // Also mapped to 0, with the same effect in GetByteCount.
    dictionary.Add(GuidBitLengths.BitLengthGuid06, 0);
    dictionary.Add(GuidBitLengths.BitLengthGuid18, 32 /*0x20*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid37, 128 /*0x80*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid79, 112);
    dictionary.Add(GuidBitLengths.BitLengthGuid46, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid51, 16);
    dictionary.Add(GuidBitLengths.BitLengthGuid03, 2);
    dictionary.Add(GuidBitLengths.BitLengthGuid28, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid05, 8);
    dictionary.Add(GuidBitLengths.BitLengthGuid73, 56);
    dictionary.Add(GuidBitLengths.BitLengthGuid25, 48 /*0x30*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid38, 128 /*0x80*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid74, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid76, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid48, 64 /*0x40*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid24, 48 /*0x30*/);
    dictionary.Add(GuidBitLengths.BitLengthGuid57, 32 /*0x20*/);
    GuidBitLengths.bitLengths = dictionary;
  }
}

[Guid("2cd9069b-12e2-11dc-9fed-001143a055f9")]
internal sealed partial class ContextHandle3 : NativeSessionHandle
{
  /// <summary>
  /// Passes a null ContextFlags on to the two-argument constructor.
  /// </summary>
  public ContextHandle3(ContextFactory cert)
    : this(cert, new ContextFlags?())
  {
  }

  /// <summary>
  /// Starts from a zero pointer and then passes itself, together with store, to cert.qwr.
  /// </summary>
  public ContextHandle3(ContextFactory cert, ContextFlags? store)
    : base(IntPtr.Zero)
  {
    cert.qwr(store, this);
  }

  public ContextHandle3(nint pCtx)
    : base(pCtx)
  {
  }

  /// <summary>
  /// A zero pointer converts to null instead of a wrapper around IntPtr.Zero.
  /// </summary>
  public static explicit operator ContextHandle3(nint pCtx) => !(pCtx == IntPtr.Zero) ? new ContextHandle3(pCtx) : null;

  public ContextFlags GetState() => this.ibz();
}

[Guid("54298223-41e1-4a41-9c08-02e8256864a1")]
internal sealed partial class NativeSessionHandle2 : NativeObjectBase2
{
  public NativeSessionHandle2(nint pChainPara)
    : base(pChainPara)
  {
  }

  /// <summary>
  /// A zero pointer converts to null instead of a wrapper around IntPtr.Zero.
  /// </summary>
  public static explicit operator NativeSessionHandle2(nint pChainPara) => !(pChainPara == IntPtr.Zero) ? new NativeSessionHandle2(pChainPara) : null;

  /// <summary>
  /// Forwards the value to icb.
  /// </summary>
  public void Bind(ComponentRef value) => this.icb(value);
}
