/*
 * Base for keys tied to a named algorithm and a KeyOptions parameter set. The constructor rejects
 * null arguments and names outside a fixed two-entry list, and stores the accepted name in upper
 * case. Equality requires equal parameters plus the base check shg. CreateEngine pairs the
 * parameters with the given engine options.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace DorviLor
{
	internal abstract class AlgorithmIdentifier : KeyBase
	{
		private readonly string algorithmName;
		private readonly KeyOptions keyParameters;
		/// <summary>
		/// The accepted names, matched exactly and case-sensitively by Normalize before
		/// upper-casing.
		/// </summary>
		private static readonly string[] supportedNames = new string[]{ObfuscatedStringCache.GetString(667333880), ObfuscatedStringCache.GetString(667305953)};
		protected AlgorithmIdentifier(string name, bool flag, KeyOptions parameters) : base(flag)
		{
			if (name == null)
			{
				throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667308242));
			}
			if (parameters == null)
			{
				throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667308261));
			}
			algorithmName = Normalize(name);
			keyParameters = parameters;
		}
		public string GetAlgorithmName()
		{
			return algorithmName;
		}
		public KeyOptions GetKeyParameters()
		{
			return keyParameters;
		}
		public override bool Equals(object obj)
		{
			if (obj == (object)this)
			{
				return true;
			}
			// Any AlgorithmIdentifier subclass may compare equal, since the runtime type is not
			// checked.
			AlgorithmIdentifier other = obj as AlgorithmIdentifier;
			if (other == null)
			{
				return false;
			}
			return IsEqualTo(other);
		}
		protected bool IsEqualTo(AlgorithmIdentifier other)
		{
			return keyParameters.Equals((object)other.keyParameters) && shg(other);
		}
		public override int GetHashCode()
		{
			// Parameters are combined with the base hash, so objects that are equal under Equals
			// must also agree on base.GetHashCode.
			return keyParameters.GetHashCode() ^ base.GetHashCode();
		}
		internal EngineHandle CreateEngine(EngineOptions options)
		{
			return new EngineHandle(keyParameters, options);
		}
		internal static string Normalize(string name)
		{
			if (System.Array.IndexOf<string>(supportedNames, name, 0, supportedNames.Length) < 0)
			{
				throw new System.ArgumentException(ObfuscatedStringCache.GetString(667308264) + name, ObfuscatedStringCache.GetString(667308303));
			}
			// ToUpper uses the current culture's casing rules.
			return name.ToUpper();
		}
	}
}
