using System;

internal sealed class RemoveDirectoryRecord : OffsetMessage
{
	private byte[] _FileText;
	private System.Text.Encoding _encoding;

	public RemoveDirectoryRecord(uint u1Key, uint u4Value, string pstrFileText, System.Text.Encoding psfData, System.Action<RecordContext> callback) : base(u1Key, u4Value, callback)
	{
		_setencSetEncoding(psfData);
		_setFileText(pstrFileText);
	}

	public override enSettingAndFile Command()
	{
		return enSettingAndFile.RmDir;
	}
	

	public string Text()
	{
		return Encoding().GetString(_FileText, 0, _FileText.Length);
	}

	private void _setFileText(string pSPHSource)
	{
		this._FileText = this.Encoding().GetBytes(pSPHSource);
	}
	

	public System.Text.Encoding Encoding()
	{
		return _encoding;
	}
	
	private void _setencSetEncoding(System.Text.Encoding psenEncoding)
	{
		this._encoding = psenEncoding;
	}

	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4 + this._FileText.Length;
	}

	protected override void RejectOperation()
	{
		base.RejectOperation();
		_FileText = _UnpackByteArray();
	}

	protected override void WriteFields()
	{
		base.WriteFields();
		_packByteArray(_FileText);
	}
}
