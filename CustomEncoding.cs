/*
 * CustomEncoding is an abstract Encoding base for custom text encodings.
 */
using System.Text;
using System.Diagnostics.Contracts;

internal abstract class CustomEncoding : Encoding
{

	protected CustomEncoding() : base()
	{
	}
}
