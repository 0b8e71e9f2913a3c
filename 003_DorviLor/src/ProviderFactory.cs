/// <summary>
/// Maps a curve name to one of three prime-field elliptic-curve parameter sets. Each test accepts
/// either of two names, and an unknown name gives null. Each set lives in a private singleton
/// ContextProvider whose CreateContext decodes hex text for the prime, the coefficients a and b,
/// the seed, the order and the generator, builds a PrimeCurvePoint with cofactor one, and wraps the
/// result in KeyExchangeData. Callers reach a set only through GetContext on its singleton.
/// </summary>
internal sealed class ProviderFactory
{
  public ProviderFactory()
  {
  }

  public static KeyExchangeData CreateProvider(string name)
  {
    // Only GetContext is called here, never CreateContext, so building and any reuse of the
    // context are left to ContextProvider.
    if (name == ObfuscatedStringCache.GetString(667305972) || name == ObfuscatedStringCache.GetString(667307725))
      return ProviderFactory.CipherProviderThree.ProviderThreeInstance.GetContext();
    if (name == ObfuscatedStringCache.GetString(667305976) || name == ObfuscatedStringCache.GetString(667307741))
      return ProviderFactory.CipherProviderTwo.ProviderTwoInstance.GetContext();
    // When neither of the last two names matches, the method returns null, so callers must check
    // the result before using it.
    return !(name == ObfuscatedStringCache.GetString(667305996)) && !(name == ObfuscatedStringCache.GetString(667307757)) ? (KeyExchangeData) null : ProviderFactory.CipherProviderOne.ProviderOneInstance.GetContext();
  }

  private static CoordinatePoint FromHex(
    string hex)
  {
    // Every big-number parameter of all three curves goes through this helper. The seed is the
    // exception: it stays as raw decoded bytes.
    return new CoordinatePoint(1, HexEncoding.Decode(hex));
  }

  internal sealed class CipherProviderOne : ContextProvider
  {
    private CipherProviderOne()
    {
    }

    /// <summary>
    /// Created once when the type is initialised, and the private constructor keeps it the only
    /// instance.
    /// </summary>
    internal static readonly ContextProvider ProviderOneInstance = (ContextProvider) new ProviderFactory.CipherProviderOne();

    protected override KeyExchangeData CreateContext()
    {
      // The argument order matters: PrimeCurvePoint takes the prime, a, b, the order and the
      // cofactor, and KeyExchangeData takes the curve, the generator, the order, the cofactor and
      // the seed.
      CoordinatePoint prime = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306992));
      CoordinatePoint coefficientA = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667307080));
      CoordinatePoint coefficientB = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667307168));
      byte[] seed = HexEncoding.Decode(ObfuscatedStringCache.GetString(667307307));
      CoordinatePoint order = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667307354));
      // The cofactor is fixed at one in all three sets, so the curve's point count is taken to
      // equal the order.
      CoordinatePoint cofactor = CoordinatePoint.One;
      PrimeCurvePoint curve = new PrimeCurvePoint(prime, coefficientA, coefficientB, order, cofactor);
      // KeyHolder receives the curve together with the decoded generator bytes.
      KeyHolder generator = new KeyHolder((CurvePoint) curve, HexEncoding.Decode(ObfuscatedStringCache.GetString(667307452)));
      return new KeyExchangeData((CurvePoint) curve, generator, order, cofactor, seed);
    }
  }

  internal sealed class CipherProviderTwo : ContextProvider
  {
    private CipherProviderTwo()
    {
    }

    /// <summary>
    /// Like ProviderOneInstance, this single instance is created at type initialisation.
    /// </summary>
    internal static readonly ContextProvider ProviderTwoInstance = (ContextProvider) new ProviderFactory.CipherProviderTwo();

    protected override KeyExchangeData CreateContext()
    {
      // Built the same way as in CipherProviderOne, but from its own parameter strings.
      CoordinatePoint prime = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306476));
      CoordinatePoint coefficientA = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306520));
      CoordinatePoint coefficientB = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306580));
      byte[] seed = HexEncoding.Decode(ObfuscatedStringCache.GetString(667306675));
      CoordinatePoint order = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306722));
      CoordinatePoint cofactor = CoordinatePoint.One;
      PrimeCurvePoint curve = new PrimeCurvePoint(prime, coefficientA, coefficientB, order, cofactor);
      KeyHolder generator = new KeyHolder((CurvePoint) curve, HexEncoding.Decode(ObfuscatedStringCache.GetString(667306799)));
      return new KeyExchangeData((CurvePoint) curve, generator, order, cofactor, seed);
    }
  }

  internal sealed class CipherProviderThree : ContextProvider
  {
    private CipherProviderThree()
    {
    }

    internal static readonly ContextProvider ProviderThreeInstance = (ContextProvider) new ProviderFactory.CipherProviderThree();

    protected override KeyExchangeData CreateContext()
    {
      // Built the same way as in CipherProviderOne, but from its own parameter strings.
      CoordinatePoint prime = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306000));
      CoordinatePoint coefficientA = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306079));
      CoordinatePoint coefficientB = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306150));
      byte[] seed = HexEncoding.Decode(ObfuscatedStringCache.GetString(667306221));
      CoordinatePoint order = ProviderFactory.FromHex(ObfuscatedStringCache.GetString(667306268));
      CoordinatePoint cofactor = CoordinatePoint.One;
      PrimeCurvePoint curve = new PrimeCurvePoint(prime, coefficientA, coefficientB, order, cofactor);
      KeyHolder generator = new KeyHolder((CurvePoint) curve, HexEncoding.Decode(ObfuscatedStringCache.GetString(667306331)));
      return new KeyExchangeData((CurvePoint) curve, generator, order, cofactor, seed);
    }
  }
}
