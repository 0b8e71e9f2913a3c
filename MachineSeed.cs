/*
 * Holds one string of the machine identity (the ID, its hashed form or its signed form). A value
 * type, so an unset field reads as an empty string instead of failing.
 */
internal struct MachineSeed
{
	private string value;

	public MachineSeed(string value)
	{
		this.value = value;
	}

	public string ewc()
	{
		return value ?? string.Empty;
	}

	public void ewf(string newValue)
	{
		value = newValue;
	}
}
