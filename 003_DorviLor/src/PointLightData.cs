/// <summary>
/// Gives typed accessors over a ChannelBase2 of PointLightKind, and each accessor maps its property
/// to a fixed slot index: origin is 0, scale 1, rotation 2, opacity 3, offset 4, bounds 5 and
/// texture 6. The slots hold Vector3Data, float or PackedPoint values. Texture can only be set
/// here, and it is stored through SetEnum.
/// </summary>
internal sealed class PointLightData : ChannelBase2
{
	public PointLightData(NativeDrawingContext context) : base(context, ChannelBase2.PointLightKind)
	{
	}

	public Vector3Data GetOrigin()
	{
		return this.GetVector3(0);
	}

	public void SetOrigin(Vector3Data origin)
	{
		this.SetValue(0, origin);
	}

	public float GetScale()
	{
		return this.GetFloat(1);
	}

	public void SetScale(float value)
	{
		this.SetValue(1, value);
	}

	public float GetRotation()
	{
		return this.GetFloat(2);
	}

	public void SetRotation(float value)
	{
		this.SetValue(2, value);
	}

	public float GetOpacity()
	{
		return this.GetFloat(3);
	}

	public void SetOpacity(float value)
	{
		this.SetValue(3, value);
	}

	public Vector3Data GetOffset()
	{
		return this.GetVector3(4);
	}

	public void SetOffset(Vector3Data offset)
	{
		this.SetValue(4, offset);
	}

	public PackedPoint GetBounds()
	{
		return this.GetPoint(5);
	}

	public void SetBounds(PackedPoint bounds)
	{
		this.SetValue(5, bounds);
	}

	public void SetTexture(TextureInfo texture)
	{
		base.SetEnum<TextureInfo>(6, texture);
	}
}
