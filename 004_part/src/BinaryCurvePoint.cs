/*
 * Does point arithmetic on a binary curve for the coordinate systems selected by
 * curve.__n67dbb8e68d30e505c303a783(). System 0 uses two coordinates, systems 1 and 6 add one Z
 * value read from hiz()[0], and in systems 5 and 6 the second coordinate is an L value from which
 * Negate derives Y. Each operation settles its degenerate cases first (hja() on an operand, or a
 * zero X), then branches on the system and throws InvalidOperationException for any system it does
 * not cover. Results are new points built through the unchecked constructor and carry this point's
 * hjb() flag.
 */
using System;
using Renci.SshNet.Security.Org.BouncyCastle.Math;

internal sealed class BinaryCurvePoint : EntryItem
{
	public BinaryCurvePoint(arv curve, IFieldElement x, IFieldElement y) : this(curve, x, y, false)
	{
	}

	/// <summary>
	/// Both coordinates null is accepted; only a mix of null and non-null throws. Non-null
	/// coordinates must be compatible with each other and, when a curve is given, with
	/// curve.__n1fcf92bcf86b17be0647bd29().
	/// </summary>
	public BinaryCurvePoint(arv curve, IFieldElement x, IFieldElement y, bool withCompression) : base(curve, x, y, withCompression)
	{
		if ((x == null) != (y == null))
		{
			throw new ArgumentException("Exactly one of the field elements is null");
		}
		if (x != null)
		{
			BinaryFieldElement.CheckCompatible(x, y);
			if (curve != null)
			{
				BinaryFieldElement.CheckCompatible(x, curve.__n1fcf92bcf86b17be0647bd29());
			}
		}
	}

	/// <summary>
	/// Skips every check, so callers must pass values taken from already compatible points, as the
	/// arithmetic below does.
	/// </summary>
	internal BinaryCurvePoint(arv curve, IFieldElement x, IFieldElement y, IFieldElement[] zs, bool withCompression) : base(curve, x, y, zs, withCompression)
	{
	}

	/// <summary>
	/// The null curve makes the checking constructor skip its curve compatibility test.
	/// </summary>
	protected override Argument Detach()
	{
		return new BinaryCurvePoint(null, __n597bfd4047674bc308fa3f6b(), __ne44605c96cef23b85695505b());
	}

	/// <summary>
	/// Returns a field element, not a point. In systems 5 and 6 it is (L + X)·X, further divided by
	/// Z in system 6 unless Z is one. If hja() holds or X is zero, L comes back unchanged, and the
	/// other systems return hiy() directly.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public override IFieldElement Negate()
	{
		int coord = __n8d419d53f093b7bdd3c24a46();
		if (coord == 5 || coord == 6)
		{
			IFieldElement X = hix();
			IFieldElement L = hiy();
			if (hja() || X.IsZero())
			{
				return L;
			}
			IFieldElement aff_Y = L.Add(X).Multiply(X);
			if (6 == coord)
			{
				IFieldElement Z = hiz()[0];
				if (!Z.IsOne())
				{
					aff_Y = aff_Y.Divide(Z);
				}
			}
			return aff_Y;
		}
		return hiy();
	}

	/// <summary>
	/// Yields the trace bit of Y/X, or false when X is zero. In systems 5 and 6, Negate's relation
	/// gives Y/X = L + X when Z is one, and because the trace is additive, comparing the two trace
	/// bits gives the same bit without a division.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	protected internal override bool IsNegative()
	{
		IFieldElement X = hix();
		if (X.IsZero())
		{
			return false;
		}
		IFieldElement Y = hiy();
		int coord = __n8d419d53f093b7bdd3c24a46();
		if (coord == 5 || coord == 6)
		{
			return Y.IsTraceOne() != X.IsTraceOne();
		}
		IFieldElement aff_Y = Y.Divide(X);
		return aff_Y.IsTraceOne();
	}

	/// <summary>
	/// When hja() holds for either operand, the other operand is returned unchanged.
	/// </summary>
	public override Argument Add(Argument b)
	{
		if (hja())
		{
			return b;
		}
		if (b.hja())
		{
			return this;
		}
		arv curve = __n6e44550978edbc25d138d7bc();
		int coord = curve.__n67dbb8e68d30e505c303a783();
		IFieldElement X1 = hix(), Y1 = hiy();
		IFieldElement X2 = b.hix();
		switch (coord)
		{
		case 0:
		{
			IFieldElement Y2 = b.hiy();
			// A zero dx means the X values are equal. If the Y values are equal too, this is a
			// doubling; otherwise the points cancel and the curve supplies the result.
			IFieldElement dx = X1.Add(X2), dy = Y1.Add(Y2);
			if (dx.IsZero())
				return dy.IsZero() ? Twice() : curve.__nb73c20fea52dd8c2893e66fc();

			// X3 holds the slope dy/dx and Y3 holds the new X value, which is why the constructor
			// receives Y3 and Y3_ as the two coordinates.
			var X3 = dy.Divide(dx);
			var Y3 = X3.Square().Add(X3).Add(dx).Add(curve.__n1fcf92bcf86b17be0647bd29());
			var Y3_ = X3.Multiply(X1.Add(Y3)).Add(Y3).Add(Y1);

			return new BinaryCurvePoint(curve, Y3, Y3_, hjb());
		}
		case 1:
		{
			IFieldElement Z1 = hiz()[0];
			IFieldElement Y2 = b.hiy(), Z2 = b.hiz()[0];

			// Cross-multiplying by the other point's Z compares the two points without a division.
			// With Z1 equal to one, U2 and V2 stay Y2 and X2, which saves two multiplications.
			var Z1IsOne = Z1.IsOne();
			var U2 = Y2;
			var V2 = X2;
			if (!Z1IsOne) {
				U2 = U2.Multiply(Z1);
				V2 = V2.Multiply(Z1);
			}

			var Z2IsOne = Z2.IsOne();
			var U1 = Y1;
			var V1 = X1;
			if (!Z2IsOne) {
				U1 = U1.Multiply(Z2);
				V1 = V1.Multiply(Z2);
			}

			var U = U2.Add(U1);
			var V = V2.Add(V1);
			if (V.IsZero()) {
				return U.IsZero() ? Twice() : curve.__nb73c20fea52dd8c2893e66fc();
			}

			var VSq = V.Square();
			var VCu = VSq.Multiply(V);

			// W is Z1·Z2, and the product is skipped when either factor is one.
			var W = Z1IsOne ? Z2 : Z2IsOne ? Z1 : Z1.Multiply(Z2);
			var uv = U.Add(V);
			var A = uv.AddProduct(U, VSq, curve.__n1fcf92bcf86b17be0647bd29()).Multiply(W).Add(VCu);

			var X3 = V.Multiply(A);
			var VSqZ2 = Z2IsOne ? VSq : VSq.Multiply(Z2);
			var Y3 = U.AddProduct(X1, V, Y1).AddProduct(VSqZ2, uv, A);
			var Z3 = VCu.Multiply(W);

			return new BinaryCurvePoint(curve, X3, Y3, new IFieldElement[]{ Z3 }, hjb());
		}
		case 6:
		{
			// The general formulas need a nonzero X1. When only this point has zero X, swapping
			// the operands makes the nonzero point the receiver, so the call lands in the branch
			// for a zero X2.
			if (X1.IsZero())
			{
				if (X2.IsZero())
				{
					return curve.__nb73c20fea52dd8c2893e66fc();
				}
				return b.Add(this);
			}

			IFieldElement Z1 = hiz()[0];
			IFieldElement L2 = b.hiy(), Z2 = b.hiz()[0];

			bool Z1IsOne = Z1.IsOne();
			IFieldElement U2 = X2, S2 = L2;
			if (!Z1IsOne)
			{
				U2 = U2.Multiply(Z1);
				S2 = S2.Multiply(Z1);
			}

			bool Z2IsOne = Z2.IsOne();
			IFieldElement U1 = X1, S1 = Y1;
			if (!Z2IsOne)
			{
				U1 = U1.Multiply(Z2);
				S1 = S1.Multiply(Z2);
			}

			// A sums the cross-multiplied X values and B sums the L values. A zero A means equal X
			// values, and B then decides between doubling and cancellation.
			IFieldElement B = S1.Add(S2);
			IFieldElement A = U1.Add(U2);
			if (A.IsZero())
			{
				return B.IsZero() ? Twice() : curve.__nb73c20fea52dd8c2893e66fc();
			}

			IFieldElement X3, L3, Z3;
			// Negate returns hiy() unchanged when X is zero, so here L2 already serves as b's Y.
			// This point passes through __n0c4a6b06868c8dc03d1cf564() first, and its X and Negate
			// value are read from that result.
			if (X2.IsZero())
			{
				Argument normalized = __n0c4a6b06868c8dc03d1cf564();
				X1 = normalized.hix();
				IFieldElement Y1Affine = normalized.Negate();

				IFieldElement L = Y1Affine.Add(L2).Divide(X1);
				X3 = L.Square().Add(L).Add(X1).Add(curve.__n1fcf92bcf86b17be0647bd29());
				// A zero X3 is stored with the square root of curve.__n1bf38e11711551ea5d78430c()
				// as its second coordinate, the same special form that Twice and Subtract build.
				if (X3.IsZero())
				{
					return new BinaryCurvePoint(curve, X3, curve.__n1bf38e11711551ea5d78430c().SquareRoot(), hjb());
				}

				IFieldElement Y3 = L.Multiply(X1.Add(X3)).Add(X3).Add(Y1Affine);
				// Inverting Negate's relation, L = Y/X + X turns the computed Y back into the L
				// form.
				L3 = Y3.Divide(X3).Add(X3);
				Z3 = curve.__n2195671504a7605d6c6ec350(BigInteger.pcy);
			}
			else
			{
				// The squared X sum A enters the Z and L terms, while the new X is the product of
				// B·U1 and B·U2.
				A = A.Square();

				IFieldElement AU1 = B.Multiply(U1);
				IFieldElement AU2 = B.Multiply(U2);

				X3 = AU1.Multiply(AU2);
				if (X3.IsZero())
				{
					return new BinaryCurvePoint(curve, X3, curve.__n1bf38e11711551ea5d78430c().SquareRoot(), hjb());
				}

				IFieldElement ABZ2 = B.Multiply(A);
				if (!Z2IsOne)
				{
					ABZ2 = ABZ2.Multiply(Z2);
				}

				L3 = AU2.Add(A).SquareMultiplyAdd(ABZ2, Y1.Add(Z1));

				Z3 = ABZ2;
				if (!Z1IsOne)
				{
					Z3 = Z3.Multiply(Z1);
				}
			}

			return new BinaryCurvePoint(curve, X3, L3, new IFieldElement[]{ Z3 }, hjb());
		}
		default:
			throw new InvalidOperationException("unsupported coordinate system");
		}
	}

	public override Argument Twice()
	{
		if (hja())
		{
			return this;
		}
		arv curve = __n6e44550978edbc25d138d7bc();
		IFieldElement X1 = hix();
		// A point with zero X doubles to the curve's cancellation result, which also lets the
		// formulas below divide by X.
		if (X1.IsZero())
		{
			return curve.__nb73c20fea52dd8c2893e66fc();
		}

		int coord = curve.__n67dbb8e68d30e505c303a783();

		switch (coord)
		{
		case 0:
		{
			// Despite its name, X1Squared holds the slope Y/X + X, and gamma, built from it,
			// becomes the new X coordinate.
			IFieldElement X1Squared = hiy().Divide(X1).Add(X1);
			IFieldElement gamma = X1Squared.Square().Add(X1Squared).Add(curve.__n1fcf92bcf86b17be0647bd29());
			IFieldElement Y3 = X1.SquareMultiplyAdd(gamma, X1Squared.Copy());
			return new BinaryCurvePoint(curve, gamma, Y3, hjb());
		}
		case 1:
		{
			IFieldElement Y1 = hiy(), Z1 = hiz()[0];

			bool Z1IsOne = Z1.IsOne();
			// Products with Z1 are skipped when Z1 is one, which saves multiplications without
			// changing the values.
			IFieldElement X1Z1 = Z1IsOne ? X1 : X1.Multiply(Z1);
			IFieldElement Y1Z1 = Z1IsOne ? Y1 : Y1.Multiply(Z1);

			IFieldElement X1Sq = X1.Square();
			IFieldElement S = X1Sq.Add(Y1Z1);
			IFieldElement V = X1Z1;
			IFieldElement VSq = V.Square();
			IFieldElement SV = S.Add(V);
			IFieldElement H = SV.AddProduct(S, VSq, curve.__n1fcf92bcf86b17be0647bd29());

			IFieldElement X3 = V.Multiply(H);
			IFieldElement Y3 = X1Sq.Square().AddProduct(V, H, SV);
			IFieldElement Z3 = V.Multiply(VSq);

			return new BinaryCurvePoint(curve, X3, Y3, new IFieldElement[]{ Z3 }, hjb());
		}
		case 6:
		{
			IFieldElement L1 = hiy(), Z1 = hiz()[0];

			bool Z1IsOne = Z1.IsOne();
			IFieldElement L1Z1 = Z1IsOne ? L1 : L1.Multiply(Z1);
			IFieldElement Z1Sq = Z1IsOne ? Z1 : Z1.Square();
			IFieldElement curveA = curve.__n1fcf92bcf86b17be0647bd29();
			IFieldElement aZ1Sq = Z1IsOne ? curveA : curveA.Multiply(Z1Sq);
			IFieldElement T = L1.Square().Add(L1Z1).Add(aZ1Sq);
			// A zero T would make both X3 = T² and Z3 = T·Z1² zero, so the result is built
			// directly with zero X and the square root of the curve's
			// __n1bf38e11711551ea5d78430c() value.
			if (T.IsZero())
			{
				return new BinaryCurvePoint(curve, T, curve.__n1bf38e11711551ea5d78430c().SquareRoot(), hjb());
			}

			IFieldElement X3 = T.Square();
			IFieldElement Z3 = Z1IsOne ? T : T.Multiply(Z1Sq);

			IFieldElement curveB = curve.__n1bf38e11711551ea5d78430c();
			IFieldElement L3;
			// Picks one of two L3 formulas by comparing curveB's bit length with half the value
			// from __na4da83d7ae9303e2c93cd120(). If that value were 10, any curveB of bit length
			// 4 or less would take this branch.
			if (curveB.GetBitLength() < curve.__na4da83d7ae9303e2c93cd120() >> 1)
			{
				IFieldElement t1 = L1.Add(X1).Square();
				IFieldElement t2;
				if (curveB.IsOne())
				{
					t2 = aZ1Sq.Add(Z1Sq).Square();
				}
				else
				{
					t2 = aZ1Sq.SquareMultiplyAdd(curveB, Z1Sq.Square());
				}
				L3 = t1.Add(T).Add(Z1Sq).Multiply(t1).Add(t2).Add(X3);
				// The last term depends on curveA: zero adds Z3, one adds nothing, and any other
				// value adds curveA·Z3.
				if (curveA.IsZero())
				{
					L3 = L3.Add(Z3);
				}
				else if (!curveA.IsOne())
				{
					L3 = L3.Add(curveA.Copy().Multiply(Z3));
				}
			}
			else
			{
				IFieldElement X1Z1 = Z1IsOne ? X1 : X1.Multiply(Z1);
				L3 = X1Z1.SquareMultiplyAdd(T, L1Z1).Add(X3).Add(Z3);
			}

			return new BinaryCurvePoint(curve, X3, L3, new IFieldElement[]{ Z3 }, hjb());
		}
		default:
			throw new InvalidOperationException("unsupported coordinate system");
		}
	}

	/// <summary>
	/// Despite its name, the result is this point doubled plus b, as both fallbacks compute
	/// Twice().Add(b). Only system 6 with a b that has nonzero X and a Z of one gets the combined
	/// formula.
	/// </summary>
	public override Argument Subtract(Argument b)
	{
		if (hja())
		{
			return b;
		}
		if (b.hja())
		{
			return Twice();
		}
		arv curve = __n6e44550978edbc25d138d7bc();
		IFieldElement X1 = hix();
		// A point with zero X doubles to the cancellation result, so the sum is just b.
		if (X1.IsZero())
		{
			return b;
		}
		if (curve.__n67dbb8e68d30e505c303a783() == 6)
		{
			IFieldElement X2 = b.hix(), Z2 = b.hiz()[0];
			if (X2.IsZero() || !Z2.IsOne())
			{
				return Twice().Add(b);
			}

			IFieldElement L1 = hiy(), Z1 = hiz()[0];
			IFieldElement L2 = b.hiy();

			IFieldElement X1Sq = X1.Square();
			IFieldElement L1Sq = L1.Square();
			IFieldElement Z1Sq = Z1.Square();
			IFieldElement L1Z1 = L1.Multiply(Z1);

			IFieldElement T = curve.__n1fcf92bcf86b17be0647bd29().Multiply(Z1Sq).Add(L1Sq).Add(L1Z1);
			IFieldElement L2plus1 = L2.Copy();
			IFieldElement A = curve.__n1fcf92bcf86b17be0647bd29().Add(L2plus1).Multiply(Z1Sq).Add(L1Sq).AddProduct(T, X1Sq, Z1Sq);
			IFieldElement X2Z1Sq = X2.Multiply(Z1Sq);
			IFieldElement B = X2Z1Sq.Add(T).Square();

			// Degenerate cases are settled before A and B reach the general formulas. A zero B
			// returns b doubled when A is also zero, and the curve's cancellation result
			// otherwise; a zero A alone gives the special zero-X point form.
			if (B.IsZero())
			{
				if (A.IsZero())
				{
					return b.Twice();
				}
				return curve.__nb73c20fea52dd8c2893e66fc();
			}

			if (A.IsZero())
			{
				return new BinaryCurvePoint(curve, A, curve.__n1bf38e11711551ea5d78430c().SquareRoot(), hjb());
			}

			IFieldElement X3 = A.Square().Multiply(X2Z1Sq);
			IFieldElement Z3 = A.Multiply(B).Multiply(Z1Sq);
			IFieldElement L3 = A.Add(B).Square().AddProduct(T, L2plus1, Z3);

			return new BinaryCurvePoint(curve, X3, L3, new IFieldElement[]{ Z3 }, hjb());
		}
		return Twice().Add(b);
	}

	/// <summary>
	/// Keeps X, and Z where there is one, and changes only the second coordinate: Y + X in systems
	/// 0 and 1, L + Z in system 6, and a copy of L in system 5. A point for which hja() holds, or
	/// with zero X, is returned as itself.
	/// </summary>
	public override Argument Square()
	{
		if (hja())
		{
			return this;
		}
		IFieldElement X1 = hix();
		if (X1.IsZero())
		{
			return this;
		}
		arv curve = __n6e44550978edbc25d138d7bc();
		int coord = curve.__n67dbb8e68d30e505c303a783();
		switch (coord)
		{
		case 0:
		{
			IFieldElement Y1 = hiy();
			return new BinaryCurvePoint(curve, X1, Y1.Add(X1), hjb());
		}
		case 1:
		{
			IFieldElement Y1 = hiy(), Z1 = hiz()[0];
			return new BinaryCurvePoint(curve, X1, Y1.Add(X1), new IFieldElement[]{ Z1 }, hjb());
		}
		case 5:
		{
			IFieldElement Y1 = hiy();
			return new BinaryCurvePoint(curve, X1, Y1.Copy(), hjb());
		}
		case 6:
		{
			IFieldElement Y1 = hiy(), W1 = hiz()[0];
			return new BinaryCurvePoint(curve, X1, Y1.Add(W1), new IFieldElement[]{ W1 }, hjb());
		}
		default:
			throw new InvalidOperationException("unsupported coordinate system");
		}
	}
}
