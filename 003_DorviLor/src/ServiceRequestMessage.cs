/*
 * Builds an outgoing SSH service request, message number 5, by converting the service name to
 * bytes once and writing them as the body. Deserializing is refused.
 */
using System;
using System.Runtime.CompilerServices;

[Descriptor("SSH_MSG_SERVICE_REQUEST", 5)]
internal sealed class ServiceRequestMessage : MessageBase
{
	private readonly byte[] data;

	public ServiceRequestMessage(ByteBuffer serviceName)
	{
		data = BlobConverter.aade(serviceName);
	}

	public ByteBuffer DecodeData()
	{
		return BlobConverter.aadf(data);
	}

	/// <summary>
	/// The 4 is the uint32 length ahead of an SSH string, so a 12-byte name adds 16.
	/// </summary>
	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4 + data.Length;
	}

	protected override void RejectDeserialize()
	{
		throw new InvalidOperationException(ObfuscatedStringCache.GetString(667331983));
	}

	protected override void WriteBody()
	{
		vaf(data);
	}

	internal override void Accept(MessageVisitor visitor)
	{
		visitor.stv(this);
	}
}
