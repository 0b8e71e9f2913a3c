/*
 * Tests whether a point's x and y satisfy its curve's equation, and supplies the merge test and
 * the reduction used by the wa base. Before the comparison, the curve coefficients a and b are
 * adjusted for the point's first z value according to a mode number.
 */
using System;

internal abstract class AlgebraicTermBase : wa
{
    protected AlgebraicTermBase(CurvePoint curve, FieldElement x, FieldElement y, bool compressed)
        : base(curve, x, y, compressed)
    {
    }

    protected AlgebraicTermBase(CurvePoint curve, FieldElement x, FieldElement y, FieldElement[] zs, bool compressed)
        : base(curve, x, y, zs, compressed)
    {
    }

    protected internal override bool CanMerge
    {
        // True exactly when the value returned by __na4f47cdcd12d9034ffaeb95c is odd.
        get { return __na4f47cdcd12d9034ffaeb95c().IsOdd(); }
    }

    protected override bool ComputeResult()
    {
        FieldElement x = kpn();
        FieldElement y = kpo();
        FieldElement a = __n39290dc2eb190c2d23e7d05e().GetFirstPoint();
        FieldElement b = __n39290dc2eb190c2d23e7d05e().GetSecondPoint();
        FieldElement left = y.GetOne();

        // Mode 0 compares against a and b as stored. Modes 1 to 4 read the first z value and,
        // unless it is one, rescale a and b by values derived from z through GetOne and Mod. Only
        // mode 1 also rescales the left side by z, and any other mode throws.
        switch (__n2696dc9ed8c5830b53a2477e())
        {
            case 0:
                break;
            case 1:
            {
                FieldElement z = kpp()[0];
                if (!z.IsOne())
                {
                    FieldElement z2 = z.GetOne();
                    FieldElement z3 = z.Mod(z2);
                    left = left.Mod(z);
                    a = a.Mod(z2);
                    b = b.Mod(z3);
                }
                break;
            }
            case 2:
            case 3:
            case 4:
            {
                FieldElement z = kpp()[0];
                if (!z.IsOne())
                {
                    FieldElement z2 = z.GetOne();
                    FieldElement z4 = z2.GetOne();
                    FieldElement z6 = z2.Mod(z4);
                    a = a.Mod(z4);
                    b = b.Mod(z6);
                }
                break;
            }
            default:
                throw new InvalidOperationException(ObfuscatedStringCache.GetString(667309502));
        }

        FieldElement right = x.GetOne().Divide(a).Mod(x).Divide(b);
        return left.EqualsValue(right);
    }

    public override ITreeElement Reduce(ITreeElement other)
    {
        // If kpq() on other is true, this point is returned unchanged.
        if (other.kpq())
        {
            return this;
        }
        return __nf214c0552a9ffa3527e8314f(other.__n5eaa1c023dde5599ce58fba1());
    }
}
