/*
 * Pairs an algorithm identifier with a required point; the shorter constructor supplies a fixed
 * algorithm string. Two requests are equal only when their points are equal and the base IsEqualTo
 * agrees, and the hash XORs both parts, so equal requests hash alike.
 */
using System;
using System.Text;

internal sealed class KeyedRequest : AlgorithmIdentifier
{
    private readonly CoordinatePoint point;

    public KeyedRequest(CoordinatePoint point, KeyOptions options)
      : this(ObfuscatedStringCache.GetString(667333880), point, options)
    {
    }

    public KeyedRequest(string algorithm, CoordinatePoint point, KeyOptions options)
      : base(algorithm, true, options)
    {
        // A null point would break Equals and GetHashCode, which call into it without a check.
        if (point == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667308306));
        }

        this.point = point;
    }

    public CoordinatePoint GetSigningKey()
    {
        return point;
    }

    public override bool Equals(object obj)
    {
        if (obj == this)
        {
            return true;
        }

        KeyedRequest other = obj as KeyedRequest;
        if (other == null)
        {
            return false;
        }

        return IsEquivalentTo(other);
    }

    protected bool IsEquivalentTo(KeyedRequest other)
    {
        return point.Equals(other.point) && IsEqualTo(other);
    }

    public override int GetHashCode()
    {
        return point.GetHashCode() ^ base.GetHashCode();
    }
}
