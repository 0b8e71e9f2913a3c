/*
 * Models the key-exchange init message, type code 20. It holds a 16-byte random cookie, ten
 * algorithm name lists, a first-packet-follows flag and a reserved uint32. The constructor fills
 * the cookie, and callers set the name lists before sending. ReadFields and WriteFields walk the
 * fields in the same fixed wire order, so one sequence must never be reordered without the other.
 * Accept hands the message to a visitor for dispatch.
 */
using System.Windows.Forms;

namespace DorviLor
{
	[DescriptorAttribute("SSH_MSG_KEXINIT", (byte)20)]
	internal sealed class KexInitMessage : MessageBase, IMessageSerializable
	{
		/// <summary>
		/// Sixteen random bytes set on construction and replaced by the received bytes when the
		/// message is read.
		/// </summary>
		private byte[] cookie;
		/// <summary>
		/// The ten lists travel in this field order: key exchange, host key, then cipher, MAC,
		/// compression and language, each client-to-server before server-to-client.
		/// </summary>
		private string[] kexAlgorithms;
		private string[] serverHostKeyAlgorithms;
		private string[] encryptionClientToServer;
		private string[] encryptionServerToClient;
		private string[] macClientToServer;
		private string[] macServerToClient;
		private string[] compressionClientToServer;
		private string[] compressionServerToClient;
		private string[] languagesClientToServer;
		private string[] languagesServerToClient;
		/// <summary>
		/// When true, a guessed key-exchange packet follows this one.
		/// </summary>
		private bool firstKexPacketFollows;
		/// <summary>
		/// Read and written as a uint32 and carried through unchanged.
		/// </summary>
		private uint reserved;
		public KexInitMessage()
		{
			// Every new message gets its own cookie; reading a received message overwrites it.
			byte[] randomCookie = new byte[16];
			CryptoFactory.GetRandomBytes(randomCookie);
			SetCookie(randomCookie);
		}
		public byte[] GetCookie()
		{
			return cookie;
		}
		private void SetCookie(byte[] value)
		{
			cookie = value;
		}
		public string[] GetKexAlgorithms()
		{
			return kexAlgorithms;
		}
		public void SetKexAlgorithms(string[] value)
		{
			kexAlgorithms = value;
		}
		public string[] GetServerHostKeyAlgorithms()
		{
			return serverHostKeyAlgorithms;
		}
		public void SetServerHostKeyAlgorithms(string[] value)
		{
			serverHostKeyAlgorithms = value;
		}
		public string[] GetEncryptionClientToServer()
		{
			return encryptionClientToServer;
		}
		public void SetEncryptionClientToServer(string[] value)
		{
			encryptionClientToServer = value;
		}
		public string[] GetEncryptionServerToClient()
		{
			return encryptionServerToClient;
		}
		public void SetEncryptionServerToClient(string[] value)
		{
			encryptionServerToClient = value;
		}
		public string[] GetMacClientToServer()
		{
			return macClientToServer;
		}
		public void SetMacClientToServer(string[] value)
		{
			macClientToServer = value;
		}
		public string[] GetMacServerToClient()
		{
			return macServerToClient;
		}
		public void SetMacServerToClient(string[] value)
		{
			macServerToClient = value;
		}
		public string[] GetCompressionClientToServer()
		{
			return compressionClientToServer;
		}
		public void SetCompressionClientToServer(string[] value)
		{
			compressionClientToServer = value;
		}
		public string[] GetCompressionServerToClient()
		{
			return compressionServerToClient;
		}
		public void SetCompressionServerToClient(string[] value)
		{
			compressionServerToClient = value;
		}
		public string[] GetLanguagesClientToServer()
		{
			return languagesClientToServer;
		}
		public void SetLanguagesClientToServer(string[] value)
		{
			languagesClientToServer = value;
		}
		public string[] GetLanguagesServerToClient()
		{
			return languagesServerToClient;
		}
		public void SetLanguagesServerToClient(string[] value)
		{
			languagesServerToClient = value;
		}
		public bool GetFirstKexPacketFollows()
		{
			return firstKexPacketFollows;
		}
		public void SetFirstKexPacketFollows(bool value)
		{
			firstKexPacketFollows = value;
		}
		public uint GetReserved()
		{
			return reserved;
		}
		public void SetReserved(uint value)
		{
			reserved = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected override int GetSizeHint()
		{
			// Returns -1 instead of a byte count, since the length depends on the contents of the
			// name lists.
			return -1;
		}
		protected override void ReadFields()
		{
			// Reads exactly 16 bytes for the cookie, then the ten lists, the boolean and the
			// uint32, matching WriteFields step for step.
			SetCookie(ReadBytes(16));
			SetKexAlgorithms(ReadNameList());
			SetServerHostKeyAlgorithms(ReadNameList());
			SetEncryptionClientToServer(ReadNameList());
			SetEncryptionServerToClient(ReadNameList());
			SetMacClientToServer(ReadNameList());
			SetMacServerToClient(ReadNameList());
			SetCompressionClientToServer(ReadNameList());
			SetCompressionServerToClient(ReadNameList());
			SetLanguagesClientToServer(ReadNameList());
			SetLanguagesServerToClient(ReadNameList());
			SetFirstKexPacketFollows(ReadBool());
			SetReserved(ReadUInt32());
		}
		protected override void WriteFields()
		{
			// Each call picks its Write overload by argument type (byte[], string[], bool or
			// uint), in the same order that ReadFields reads.
			Write(GetCookie());
			Write(GetKexAlgorithms());
			Write(GetServerHostKeyAlgorithms());
			Write(GetEncryptionClientToServer());
			Write(GetEncryptionServerToClient());
			Write(GetMacClientToServer());
			Write(GetMacServerToClient());
			Write(GetCompressionClientToServer());
			Write(GetCompressionServerToClient());
			Write(GetLanguagesClientToServer());
			Write(GetLanguagesServerToClient());
			Write(GetFirstKexPacketFollows());
			Write(GetReserved());
		}
		internal override void Accept(MessageVisitor visitor)
		{
			// Double dispatch: the visitor's stz overload for KexInitMessage handles this message.
			visitor.stz(this);
		}
	}
}
