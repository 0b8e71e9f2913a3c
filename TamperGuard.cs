using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace DorviLor
{
	internal static class TamperGuard
	{
		/// <summary>
		/// Integer mixers used only by the CheckSum classes. Each combines two ints with xor,
		/// addition and subtraction against fixed constants, so swapping the arguments changes the
		/// result.
		/// </summary>
		private static class Mixer
		{
			internal static int Combine(int left, int right)
			{
				return left ^ right - ~unchecked(-~-(-~-~~-~1533094806));
			}
			internal static int Blend(int left, int right)
			{
				return unchecked(left - -~-~-~~-~-~-156596527 ^ right + -~-~~-~-~-~1397131513);
			}
			internal static int Fold(int left, int right)
			{
				return left ^ (right - unchecked(-~~-~-(-~~-~234512745)) ^ left - right);
			}
		}
		/// <summary>
		/// The one shared cipher that holds the cached key. DeriveKey also locks on it, so reading,
		/// computing and storing the key form one step across threads.
		/// </summary>
		private static TamperGuard.XteaCipher cipher = new TamperGuard.XteaCipher();
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static long DeriveKey()
		{
			// Returns 0 instead of throwing when called from another assembly or when the
			// stack-frame check fails.
			if ((object)System.Reflection.Assembly.GetCallingAssembly() != (object)typeof(TamperGuard).Assembly || !IsTrustedCaller())
			{
				return 0L;
			}
			ulong hash;
			System.Collections.Generic.List<byte> bytes;
			long key;
			byte[] publicKeyToken;
			int i;
			int typeToken;
			int mixToken;
			System.Reflection.AssemblyName assemblyName;
			System.Reflection.Assembly assembly;
			int count;
			long result;
			TamperGuard.XteaCipher lockObject;
			System.Threading.Monitor.Enter((object)(lockObject = cipher));
			try
			{
				// A decrypted value of zero is treated as no key stored yet, which leads to
				// building and storing one below.
				key = cipher.Decrypt();
				if (key == 0L)
				{
					assembly = System.Reflection.Assembly.GetExecutingAssembly();
					bytes = new System.Collections.Generic.List<byte>();
					try
					{
						assemblyName = assembly.GetName();
					}
					catch
					{
						assemblyName = new System.Reflection.AssemblyName(assembly.FullName);
					}
					// An empty token is treated like a missing one, so an assembly without a
					// public key token contributes only its name bytes.
					publicKeyToken = assemblyName.GetPublicKeyToken();
					if (publicKeyToken != null && publicKeyToken.Length == 0)
					{
						publicKeyToken = null;
					}
					if (publicKeyToken != null)
					{
						bytes.AddRange((System.Collections.Generic.IEnumerable<byte>)publicKeyToken);
					}
					// The name is appended as UTF-16 bytes after any token bytes.
					bytes.AddRange((System.Collections.Generic.IEnumerable<byte>)System.Text.Encoding.Unicode.GetBytes(assemblyName.Name));
					typeToken = GetToken(typeof(TamperGuard));
					mixToken = TamperGuard.CheckSumB.ComputeTokenB();
					// The bytes of the two tokens are interleaved in a fixed order (type bits
					// 16-23, mix bits 0-7, type 24-31, mix 16-23, type 8-15, mix 24-31, type 0-7,
					// mix 8-15). Changing this order changes the key.
					bytes.Add((byte)(typeToken >> 16));
					bytes.Add((byte)mixToken);
					bytes.Add((byte)(typeToken >> 24));
					bytes.Add((byte)(mixToken >> 16));
					bytes.Add((byte)(typeToken >> 8));
					bytes.Add((byte)(mixToken >> 24));
					bytes.Add((byte)typeToken);
					bytes.Add((byte)(mixToken >> 8));
					count = bytes.Count;
					hash = 0ul;
					// Each byte is added to the 64-bit state, which is then spread with a left
					// shift of 20 and a right shift of 12. Example for a single byte 1: hash 1,
					// then 1 + (1 << 20) = 1048577, then 1048577 ^ 256 = 1048833. Each consumed
					// list byte is overwritten with 0.
					for (i = 0; i != count; i++)
					{
						hash += bytes[i];
						hash += hash << 20;
						hash ^= hash >> 12;
						bytes[i] = (byte)0;
					}
					// Final mixing over the whole state. The result is then xored with a fixed
					// 64-bit constant and encrypted into the cipher, so later calls only decrypt
					// it.
					hash += hash << 6;
					hash ^= hash >> 22;
					hash += hash << 30;
					key = (long)hash;
					key ^= -1622445609823803605L;
					cipher.Encrypt(key);
				}
				result = key;
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
			return result;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ObfuscateBuffer(byte[] buffer)
		{
			// Leaves the buffer unchanged when either caller check fails.
			if ((object)System.Reflection.Assembly.GetCallingAssembly() != (object)typeof(TamperGuard).Assembly || !IsTrustedCaller())
			{
				return;
			}
			long key = DeriveKey();
			// Key bytes come from fixed positions of the key: index 0 is the low byte, then bits
			// 40, 56, 48, 32, 24, 16 and 8 in that order.
			byte[] keyBytes = new byte[8];
			keyBytes[0] = (byte)key;
			keyBytes[1] = (byte)(key >> 40);
			keyBytes[2] = (byte)(key >> 56);
			keyBytes[3] = (byte)(key >> 48);
			keyBytes[4] = (byte)(key >> 32);
			keyBytes[5] = (byte)(key >> 24);
			keyBytes[6] = (byte)(key >> 16);
			keyBytes[7] = (byte)(key >> 8);
			// Byte i is xored with (keyBytes[i mod 8] + i) truncated to a byte. For example, at i
			// = 9 the mask is keyBytes[1] + 9. Running this twice with the same key restores the
			// buffer, and an empty buffer is left as is.
			for (int length = buffer.Length, i = 0; i != length; i++)
			{
				buffer[i] ^= (byte)(keyBytes[i & 7] + i);
			}
		}
		/// <summary>
		/// Only delegates to CheckCallerFrame. Like the other checked methods it is NoInlining, so
		/// its frame always counts in the stack depth that CheckCallerFrame inspects.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool IsTrustedCaller()
		{
			if (!CheckCallerFrame())
			{
				return false;
			}
			return true;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool CheckCallerFrame()
		{
			System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
			System.Diagnostics.StackFrame frame = trace.GetFrame(3);
			System.Reflection.MethodBase method = frame == null ? null : frame.GetMethod();
			System.Type declaringType = (object)method == null ? null : method.DeclaringType;
			// Fails when frame 3 is missing or has no type, when it belongs to RuntimeMethodHandle
			// (the case for a reflection invoke), or when its type comes from another assembly.
			if ((object)declaringType == (object)typeof(System.RuntimeMethodHandle))
			{
				return false;
			}
			if ((object)declaringType == null)
			{
				return false;
			}
			if ((object)declaringType.Assembly != (object)typeof(TamperGuard).Assembly)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Metadata tokens are assigned at build time, so any build that renumbers these types
		/// changes the derived key.
		/// </summary>
		private static int GetToken(System.Type type)
		{
			return type.MetadataToken;
		}
		/// <summary>
		/// Holds the cached key as two encrypted 32-bit halves. Encrypt and Decrypt run 32
		/// XTEA-style rounds with key words built from constants, and they zero those words after
		/// use.
		/// </summary>
		private sealed class XteaCipher
		{
			private int low;
			private int high;
			internal XteaCipher()
			{
				Encrypt(0L);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal long Decrypt()
			{
				if ((object)System.Reflection.Assembly.GetCallingAssembly() != (object)typeof(TamperGuard.XteaCipher).Assembly)
				{
					// Returns a fixed nonzero value, not the stored key, when either caller check
					// fails.
					return 2918384L;
				}
				if (!TamperGuard.IsTrustedCaller())
				{
					return 2918384L;
				}
				int[] keyParts = new int[4];
				keyParts[3] = unchecked(-~~-(-~~-~-~385165450));
				keyParts[1] = ~unchecked(-~-(-~~-~-898120979));
				keyParts[2] = unchecked(-~~-~-~-(-~~987111683));
				keyParts[0] = ~unchecked(-(-~~-~-~1061496799));
				int v0 = low;
				int v1 = high;
				int sum;
				int j;
				int round;
				ulong combined;
				int delta = unchecked(-~~-(-~~-(-~~1640531527)));
				sum = ~unchecked(-(-~~-~-~957401309));
				// Rounds run in the reverse order of Encrypt's, each subtracting what an Encrypt
				// round added. The key words, delta and starting sum must therefore stay paired
				// with Encrypt's.
				for (round = 0; round != 32; round++)
				{
					v1 -= (v0 << 4 ^ v0 >> 5) + v0 ^ sum + keyParts[sum >> 11 & 3];
					sum -= delta;
					v0 -= (v1 << 4 ^ v1 >> 5) + v1 ^ sum + keyParts[sum & 3];
				}
				for (j = 0; j != 4; j++)
				{
					keyParts[j] = 0;
				}
				// v1 becomes the high 32 bits and v0 the low 32 bits, mirroring Encrypt's split.
				// The uint cast keeps a negative v0 from sign-extending; for example, v0 = -1 sets
				// only the low 32 bits.
				combined = (ulong)v1 << 32;
				combined |= (uint)v0;
				return (long)combined;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void Encrypt(long value)
			{
				// Leaves the stored halves unchanged when either check fails.
				if ((object)System.Reflection.Assembly.GetCallingAssembly() != (object)typeof(TamperGuard.XteaCipher).Assembly)
				{
					return;
				}
				if (!TamperGuard.IsTrustedCaller())
				{
					return;
				}
				int[] keyParts = new int[4];
				keyParts[1] = unchecked(-~~-(-~-~~-~-898120976));
				keyParts[0] = ~unchecked(-~-(-~~-~-~1061496798));
				keyParts[2] = unchecked(-~~-~-~-~-~987111681);
				keyParts[3] = unchecked(-~~-(-~-~~385165453));
				int v0;
				int v1;
				int sum;
				int j;
				int round;
				int delta = ~unchecked(-~-(-~-~~-~1640531525));
				// The low 32 bits go to v0 and the high 32 bits to v1. The sum starts at 0 and
				// grows by delta each round.
				v0 = (int)value;
				v1 = (int)(value >> 32);
				sum = 0;
				for (round = 0; round != 32; round++)
				{
					v0 += (v1 << 4 ^ v1 >> 5) + v1 ^ sum + keyParts[sum & 3];
					sum += delta;
					v1 += (v0 << 4 ^ v0 >> 5) + v0 ^ sum + keyParts[sum >> 11 & 3];
				}
				for (j = 0; j != 4; j++)
				{
					keyParts[j] = 0;
				}
				// Only the encrypted halves are kept in fields. The plain value exists only in
				// locals.
				low = v0;
				high = v1;
			}
		}
		/// <summary>
		/// The six CheckSum classes feed their metadata tokens into the key. Each ComputeToken
		/// method mixes several of those tokens and fixed constants through Mixer.
		/// </summary>
		private sealed class CheckSumA
		{
			public CheckSumA()
			{
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ComputeTokenA()
			{
				return TamperGuard.Mixer.Combine(TamperGuard.GetToken(typeof(TamperGuard.CheckSumD)), TamperGuard.GetToken(typeof(TamperGuard.CheckSumF)) ^ TamperGuard.Mixer.Blend(TamperGuard.GetToken(typeof(TamperGuard.CheckSumA)), TamperGuard.Mixer.Fold(TamperGuard.GetToken(typeof(TamperGuard.CheckSumE)), TamperGuard.CheckSumF.ComputeTokenF())));
			}
		}
		private sealed class CheckSumB
		{
			public CheckSumB()
			{
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ComputeTokenB()
			{
				// DeriveKey uses only this result. It reaches the others through a chain:
				// ComputeTokenE calls ComputeTokenC, which calls ComputeTokenD and ComputeTokenA,
				// and ComputeTokenA calls ComputeTokenF, the only one that calls no other.
				return TamperGuard.Mixer.Fold(TamperGuard.Mixer.Blend(TamperGuard.GetToken(typeof(TamperGuard.CheckSumA)), TamperGuard.Mixer.Fold(TamperGuard.GetToken(typeof(TamperGuard.CheckSumB)), TamperGuard.GetToken(typeof(TamperGuard.CheckSumC)))), TamperGuard.CheckSumE.ComputeTokenE());
			}
		}
		private sealed class CheckSumC
		{
			public CheckSumC()
			{
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ComputeTokenC()
			{
				return TamperGuard.Mixer.Blend(TamperGuard.Mixer.Blend(TamperGuard.CheckSumD.ComputeTokenD(), TamperGuard.Mixer.Combine(TamperGuard.GetToken(typeof(TamperGuard.CheckSumC)), TamperGuard.CheckSumA.ComputeTokenA())), TamperGuard.GetToken(typeof(TamperGuard.CheckSumE)));
			}
		}
		private sealed class CheckSumD
		{
			public CheckSumD()
			{
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ComputeTokenD()
			{
				return unchecked(TamperGuard.Mixer.Fold(TamperGuard.Mixer.Combine(TamperGuard.CheckSumA.ComputeTokenA() ^ ~-(-~~-~-~-527758449), TamperGuard.GetToken(typeof(TamperGuard.CheckSumF))), TamperGuard.Mixer.Blend(TamperGuard.GetToken(typeof(TamperGuard.CheckSumB)) ^ TamperGuard.GetToken(typeof(TamperGuard.CheckSumE)), -~-~-~-~~-~1853998684)));
			}
		}
		private sealed class CheckSumE
		{
			public CheckSumE()
			{
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ComputeTokenE()
			{
				return TamperGuard.Mixer.Combine(TamperGuard.GetToken(typeof(TamperGuard.CheckSumE)), TamperGuard.Mixer.Fold(TamperGuard.Mixer.Blend(TamperGuard.GetToken(typeof(TamperGuard.CheckSumC)), TamperGuard.GetToken(typeof(TamperGuard.CheckSumB))), TamperGuard.Mixer.Fold(TamperGuard.GetToken(typeof(TamperGuard.CheckSumD)) ^ unchecked(-~-~-~~-~-~-338716831), TamperGuard.CheckSumC.ComputeTokenC())));
			}
		}
		private sealed class CheckSumF
		{
			public CheckSumF()
			{
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ComputeTokenF()
			{
				return TamperGuard.Mixer.Fold(TamperGuard.GetToken(typeof(TamperGuard.CheckSumF)), TamperGuard.Mixer.Combine(TamperGuard.GetToken(typeof(TamperGuard.CheckSumB)), TamperGuard.Mixer.Blend(TamperGuard.GetToken(typeof(TamperGuard.CheckSumA)), TamperGuard.Mixer.Fold(TamperGuard.GetToken(typeof(TamperGuard.CheckSumD)), TamperGuard.Mixer.Combine(TamperGuard.GetToken(typeof(TamperGuard.CheckSumC)), TamperGuard.GetToken(typeof(TamperGuard.CheckSumE)))))));
			}
		}
	}
}
