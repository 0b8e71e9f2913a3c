/// <summary>
/// An abstract PacketBase whose subclasses supply only a name. Its serialize and deserialize hooks
/// are empty overrides.
/// </summary>
internal abstract class HashAlgorithmBase : PacketBase
{
  public abstract string GetName();

  protected HashAlgorithmBase()
  {
  }

  protected override void OnDeserialize()
  {
  }

  protected override void OnSerialize()
  {
  }
}
