/*
 * An exception that carries an ErrorCode along with its message and optional inner exception. The
 * code is fixed when the exception is constructed and is read back through GetErrorCode.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class ErrorCodeException : AppException
{
	private ErrorCode errorCode;

	/// <summary>
	/// Leaves errorCode at the default value of ErrorCode, whereas the message-only constructor
	/// explicitly sets ErrorCode.None.
	/// </summary>
	public ErrorCodeException()
	{
	}

	public ErrorCodeException(string message) : base(message)
	{
		SetErrorCode(ErrorCode.None);
	}

	public ErrorCodeException(string message, ErrorCode code) : base(message)
	{
		SetErrorCode(code);
	}

	public ErrorCodeException(string message, ErrorCode code, Exception innerException) : base(message, innerException)
	{
		SetErrorCode(code);
	}

	protected ErrorCodeException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	public ErrorCode GetErrorCode()
	{
		return errorCode;
	}

	private void SetErrorCode(ErrorCode code)
	{
		errorCode = code;
	}
}
