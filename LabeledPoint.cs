/// <summary>
/// Holds a mutable point made of float X and Y coordinates and a text label. The constructor sets X
/// through its setter and the other two fields directly, with no validation.
/// </summary>
internal sealed class LabeledPoint
{
	private float positionX;

	private float positionY;

	private string label;

	public LabeledPoint(float x, float y, string text)
	{
		SetPositionX(x);
		positionY = y;
		label = text;
	}

	public float GetPositionX()
	{
		return positionX;
	}

	public void SetPositionX(float value)
	{
		positionX = value;
	}

	public float GetPositionY()
	{
		return positionY;
	}

	public void SetPositionY(float value)
	{
		positionY = value;
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}
}
