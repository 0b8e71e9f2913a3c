internal sealed class NamedRecord : NamedRecordBase
{
	private byte[] _Serial;

	public NamedRecord()
	{
		SetFlag(true);
	}

	public NamedRecord(string pSerial) : this()
	{
		_SetSerial(pSerial);
	}

	public override string CommandName()
	{
		return "GET_PID";
	}

	public string Name()
	{
		return TextEncodings.Unicode.GetString(_Serial, 0, _Serial.Length);
	}

	private void _SetSerial(string pPID)
	{
		_Serial = TextEncodings.Unicode.GetBytes(pPID);
	}

	protected override int ComputeLength()
	{
		return base.ComputeLength() + 4 + _Serial.Length;
	}

	protected override void ReadBody()
	{
		base.ReadBody();
		_Serial = _UnpackByteArray();
	}

	protected override void WriteBody()
	{
		base.WriteBody();
		_packByteArray(_Serial);
	}
}

internal sealed class PaddingRecord : DataRecordBase
{

	public PaddingRecord() : base()
	{}

	public override string Tag()
	{
		return "GET_GPL";
	}

	protected override int FixedSize()
	{
		return 160;
	}
}
