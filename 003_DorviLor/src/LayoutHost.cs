/*
 * A message component that reports the Attrs kind. On deserialize it runs the base step first,
 * then stores the packet reader's result as its layout node.
 */
using System.Runtime.CompilerServices;

internal sealed class LayoutHost : ComponentBase2
{
	private LayoutNode layout;

	public LayoutHost(uint id)
		: base(id)
	{
	}

	[SpecialName]
	public override AttributeKind MessageType()
	{
		return AttributeKind.Attrs;
	}

	public LayoutNode GetLayout()
	{
		return layout;
	}

	private void SetLayout(LayoutNode value)
	{
		layout = value;
	}

	protected override void OnDeserialize()
	{
		base.OnDeserialize();
		SetLayout(GetPacketReader());
	}
}
