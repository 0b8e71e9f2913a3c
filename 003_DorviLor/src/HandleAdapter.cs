/// <summary>
/// Computes a shared value from the key passed to Bind and a peer public key, so Bind must run
/// first. GetByteLength rounds a bit count up to whole bytes: 256 gives 32 and 521 gives 66.
/// BuildFromReference throws InvalidOperationException in three cases: the peer's parameters differ
/// from the stored key's, the decoded peer point fails the kpq check, or the product fails it.
/// Otherwise it returns one coordinate of the normalised product.
/// </summary>
internal sealed class HandleAdapter {
    private KeyedRequest key;
    public void Bind(KeyBase parameters) {
        key = (KeyedRequest)parameters;
    }
    public int GetByteLength() {
        return (key.GetKeyParameters().rgn().__n292393a81567b863a96bb06f() + 7) / 8;
    }
    public CoordinatePoint BuildFromReference(chb publicKey) {
        KeyOptions parameters = key.GetKeyParameters();
        if (!parameters.Equals((object)publicKey.GetKeyParameters())) {
            throw new System.InvalidOperationException(ObfuscatedStringCache.GetString(667307776));
        }
        CoordinatePoint scalar = parameters.rgq().afft(key.GetSigningKey()).afff(parameters.rgp());
        ITreeElement point = Processor.rfx(parameters.rgn(), publicKey.adlw());
        if (point.kpq()) {
            throw new System.InvalidOperationException(ObfuscatedStringCache.GetString(667307827));
        }
        ITreeElement product = point.__n6f761f39a9c2d178a82824d5(scalar).__n1674f627e71b24583bfa5228();
        if (product.kpq()) {
            throw new System.InvalidOperationException(ObfuscatedStringCache.GetString(667307886));
        }
        return product.__nd638d4d050ec697132b7cb91().__ndce82392edcb670e93d5ea39();
    }
}
