/*
 * Resolves types by searching several assemblies in turn, and reads, writes or invokes members by
 * name, turning most failures into null or a default. BlockCipherMode brings input up to whole
 * blocks through a padding object, then transforms each block either itself or through a chained
 * transform. Both Encrypt and DecryptRange check that the per-block byte counts add up to the full
 * length.
 */
#pragma warning disable 0067, 0169, 1591, 1572, 1574, 1587

using System;

internal static class ReflectionHelper
{
	/// <summary>
	/// Tries the caller of ResolveType first, then the file at assemblyPath, then this assembly,
	/// then the entry assembly, stopping at the first match. Returns null if none has the type.
	/// </summary>
	public static Type ResolveType(string typeName, string assemblyPath)
	{
		Type result = null;
		if (!TryGetType(System.Reflection.Assembly.GetCallingAssembly(), typeName, ref result) && !TryGetType(assemblyPath, typeName, ref result) && !TryGetType(System.Reflection.Assembly.GetExecutingAssembly(), typeName, ref result))
		{
			TryGetType(System.Reflection.Assembly.GetEntryAssembly(), typeName, ref result);
		}
		return result;
	}

	/// <summary>
	/// A missing file or a load that throws both give false, so the search moves on to the next
	/// assembly.
	/// </summary>
	private static bool TryGetType(string assemblyPath, string typeName, ref Type result)
	{
		try
		{
			if (System.IO.File.Exists(assemblyPath))
			{
				return TryGetType(System.Reflection.Assembly.LoadFrom(assemblyPath), typeName, ref result);
			}
		}
		catch
		{

		}

		return false;
	}

	private static bool TryGetType(System.Reflection.Assembly assembly, string typeName, ref Type result)
	{
		if (assembly != null)
		{
			try
			{
				// Matching is case-sensitive and returns null rather than throwing when the type
				// is absent.
				result = assembly.GetType(typeName, false, false);
				return result != null;
			}
			catch
			{

			}
		}
		return false;
	}

	/// <summary>
	/// Returns default(T) when target is null or no public method matches parameterTypes.
	/// Exceptions from Invoke or the conversion are not caught here.
	/// </summary>
	public static T InvokeMethod<T>(object target, string methodName, Type[] parameterTypes, object[] arguments)
	{
		System.Reflection.MethodInfo method = target?.GetType().GetMethod(methodName, parameterTypes);
		if (method != null)
		{
			return (T)Convert.ChangeType(method.Invoke(target, arguments), typeof(T));
		}
		return default(T);
	}

	public static T GetPropertyValue<T>(object target, string propertyName, T defaultValue)
	{
		// Any failure returns defaultValue: a missing property, an exception from the getter, or a
		// failed conversion to T.
		if (target == null)
		{
			return defaultValue;
		}

		try
		{
			return (T)Convert.ChangeType(target.GetType().InvokeMember(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, target, null, null), typeof(T));
		}
		catch
		{

		}
		return defaultValue;
	}

	/// <summary>
	/// Does nothing when target is null, and silently ignores any failure to set the value.
	/// </summary>
	public static void SetPropertyValue<T>(object target, string propertyName, T value)
	{
		if (target != null)
		{
			try
			{
				target.GetType().InvokeMember(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetProperty, null, target, new object[] { value }, null);
			}
			catch
			{

			}
		}
	}
}

internal abstract class BlockCipherMode : CipherTransformBase
{
	private readonly BlockTransform innerTransform;

	private readonly BlockPadding padding;

	private readonly byte blockSize;

	/// <summary>
	/// A non-null innerTransform is handed this instance before any block is processed.
	/// </summary>
	protected BlockCipherMode(byte[] key, byte blockSize, BlockTransform innerTransform, BlockPadding padding) : base(key)
	{
		this.blockSize = blockSize;
		this.innerTransform = innerTransform;
		this.padding = padding;
		if (this.innerTransform != null)
		{
			this.innerTransform.iqu(this);
		}
	}

	public override byte BlockSize()
	{
		return GetBlockSize();
	}

	public byte GetBlockSize()
	{
		return this.blockSize;
	}

	public override byte[] Encrypt(byte[] data, int offset, int count)
	{
		if (count % this.blockSize > 0)
		{
			if (this.padding == null)
			{
				throw new ArgumentException(StringTable.gso(-188963181));
			}

			// Example: with blockSize 16 and count 20, 20 % 16 is 4, so padLength is 12 and count
			// becomes 32, which gives two blocks.
			int padLength = this.blockSize - count % this.blockSize;
			data = this.padding.nmk(data, offset, count, padLength);
			count += padLength;
			// The padded array is read from index 0, so the caller's original offset no longer
			// applies.
			offset = 0;
		}
		byte[] output = new byte[count];
		int processed = 0;
		for (int block = 0; block < count / this.blockSize; block++)
		{
			if (this.innerTransform == null)
			{
				processed += __n2284654fe5e6e6b0f1a83578(data, offset + block * this.blockSize, this.blockSize, output, block * this.blockSize);
			}
			else
			{
				processed += this.innerTransform.__n2284654fe5e6e6b0f1a83578(data, offset + block * this.blockSize, this.blockSize, output, block * this.blockSize);
			}
		}
		// Each block call returns how many bytes it wrote, and a total below count means at least
		// one block fell short.
		if (processed < count)
		{
			throw new InvalidOperationException(StringTable.gso(-188917969));
		}
		return output;
	}

	public override byte[] Decrypt(byte[] data)
	{
		return DecryptRange(data, 0, data.Length);
	}

	public override byte[] DecryptRange(byte[] data, int offset, int count)
	{
		if (count % this.blockSize > 0)
		{
			if (this.padding == null)
			{
				throw new ArgumentException(StringTable.gso(-188963181));
			}

			// After padding, the whole returned array is processed, so count is taken from its
			// length.
			data = this.padding.nmk((int)this.blockSize, data, offset, count);
			offset = 0;
			count = data.Length;
		}
		byte[] output = new byte[count];
		int processed = 0;
		for (int block = 0; block < count / this.blockSize; block++)
		{
			if (this.innerTransform == null)
			{
				processed += __nf95dc6d0a1568a83e6f690a7(data, offset + block * this.blockSize, this.blockSize, output, block * this.blockSize);
			}
			else
			{
				processed += this.innerTransform.__nf95dc6d0a1568a83e6f690a7(data, offset + block * this.blockSize, this.blockSize, output, block * this.blockSize);
			}
		}

		if (processed < count)
		{
			throw new InvalidOperationException(StringTable.gso(-188917969));
		}
		return output;
	}
}
