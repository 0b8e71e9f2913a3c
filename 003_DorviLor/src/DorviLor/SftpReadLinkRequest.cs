/*
 * A request asking the server to resolve a link path. The path travels as bytes in the given
 * encoding after the base header. Replies are routed by type: a name table goes to nameAction, and
 * anything else goes to the base handling with the status callback.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace DorviLor
{
	internal sealed class SftpReadLinkRequest : ChannelMessage
	{
		private byte[] pathBytes;
		private readonly System.Action<EncodedTable> nameHandler;
		private System.Text.Encoding encoding;
		public SftpReadLinkRequest(uint protocolVersion, uint requestId, string path, System.Text.Encoding encoding, System.Action<EncodedTable> nameAction, System.Action<CompletionArgs> statusAction) : base(protocolVersion, requestId, statusAction)
		{
			// The encoding must be set before the path, because SetTargetPath encodes with it. A
			// null encoding or a null path throws there.
			SetEncoding(encoding);
			SetTargetPath(path);
			nameHandler = nameAction;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public override AttributeKind GetPacketType()
		{
			return AttributeKind.ReadLink;
		}
		public string GetTargetPath()
		{
			return GetEncoding().GetString(pathBytes, 0, pathBytes.Length);
		}
		private void SetTargetPath(string value)
		{
			pathBytes = GetEncoding().GetBytes(value);
		}
		public System.Text.Encoding GetEncoding()
		{
			return encoding;
		}
		private void SetEncoding(System.Text.Encoding value)
		{
			encoding = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected override int GetSizeHint()
		{
			// Adds 4 bytes plus the path length to the base size. For example, "/a" in UTF-8 adds
			// 4 + 2 = 6.
			return base.GetSizeHint() + 4 + pathBytes.Length;
		}
		protected override void ReadFields()
		{
			base.ReadFields();
			// Reading stores the raw bytes; GetTargetPath decodes them only when called.
			pathBytes = ReadBlob();
		}
		protected override void WriteFields()
		{
			base.WriteFields();
			WriteBlob(pathBytes);
		}
		public override void __nc97fe07d430d5afec08f98b0(ComponentBase2 response)
		{
			// nameAction must not be null if a name table can arrive, since it is invoked without
			// a check.
			EncodedTable table = (object)response as EncodedTable;
			if (table != null)
			{
				nameHandler.Invoke(table);
				return;
			}
			base.__nc97fe07d430d5afec08f98b0(response);
		}
	}
}
