/// <summary>
/// Computes a Poly1305 tag over a whole message in one call, using a key taken from state: acei
/// through acel give r and acem through acep give s. The accumulator h and r are held as five
/// 26-bit limbs, so 64-bit products never overflow. Each 16-byte block is added to h and multiplied
/// by r modulo 2^130-5, then h is fully reduced, s is added, and 16 bytes are written at outOff.
/// </summary>
internal sealed class Poly1305Hasher
{
	public Poly1305Hasher()
	{
	}

	internal static void ProcessBlocks(byte[] output, int outOff, byte[] input, int inOff, int len, ref HashState<uint> state)
	{
		uint c;
		uint g0;
		uint g1;
		uint g2;
		uint g3;
		uint t0 = state.acei;
		uint t1 = state.acej;
		uint t2 = state.acek;
		int i;
		uint t3 = state.acel;
		byte[] block;
		// These masks split r into 26-bit limbs and clear the key bits that Poly1305 requires to
		// be zero. For example, r1's mask 0x3FFFF03 clears the two low bits of that limb.
		uint r0 = t0 & 67108863u;
		t0 >>= 26;
		t0 |= t1 << 6;
		uint r1 = t0 & 67108611u;
		t1 >>= 20;
		t1 |= t2 << 12;
		uint r2 = t1 & 67092735u;
		t2 >>= 14;
		t2 |= t3 << 18;
		uint r3 = t2 & 66076671u;
		t3 >>= 8;
		uint r4 = t3 & 1048575u;
		// Because 2^130 ≡ 5 (mod 2^130-5), any product term that lands past limb 4 folds back into
		// the low limbs multiplied by 5. Precomputing s1 to s4 saves that multiplication in every
		// round.
		uint s1 = r1 * 5;
		uint s2 = r2 * 5;
		uint s3 = r3 * 5;
		uint s4 = r4 * 5;
		uint h0 = 0u;
		uint h1 = 0u;
		uint h2 = 0u;
		uint h3 = 0u;
		uint h4 = 0u;
		if (len >= 16)
		{
			do
			{
				inOff += 16;
				len -= 16;
				t0 = BinaryAccess.npf(input, inOff - 16);
				t1 = BinaryAccess.npf(input, inOff - 12);
				t2 = BinaryAccess.npf(input, inOff - 8);
				t3 = BinaryAccess.npf(input, inOff - 4);
				h0 += t0 & 67108863u;
				h1 += (uint)(((ulong)t1 << 32 | t0) >> 26 & 67108863ul);
				h2 += (uint)(((ulong)t2 << 32 | t1) >> 20 & 67108863ul);
				h3 += (uint)(((ulong)t3 << 32 | t2) >> 14 & 67108863ul);
				// 0x1000000 in limb 4 is bit 128 (limb 4 starts at bit 104). This is the padding
				// bit added to every full 16-byte block.
				h4 += (t3 >> 8) | 0x1000000u;
				ulong d0 = (ulong)h0 * r0 + (ulong)h1 * s4 + (ulong)h2 * s3 + (ulong)h3 * s2 + (ulong)h4 * s1;
				ulong d1 = (ulong)h0 * r1 + (ulong)h1 * r0 + (ulong)h2 * s4 + (ulong)h3 * s3 + (ulong)h4 * s2;
				ulong d2 = (ulong)h0 * r2 + (ulong)h1 * r1 + (ulong)h2 * r0 + (ulong)h3 * s4 + (ulong)h4 * s3;
				ulong d3 = (ulong)h0 * r3 + (ulong)h1 * r2 + (ulong)h2 * r1 + (ulong)h3 * r0 + (ulong)h4 * s4;
				ulong d4 = (ulong)h0 * r4 + (ulong)h1 * r3 + (ulong)h2 * r2 + (ulong)h3 * r1 + (ulong)h4 * r0;
				h0 = (uint)d0 & 0x3FFFFFFu;
				ulong carry = d0 >> 26;
				d1 += carry;
				h1 = (uint)d1 & 0x3FFFFFFu;
				c = (uint)(d1 >> 26);
				d2 += c;
				h2 = (uint)d2 & 0x3FFFFFFu;
				c = (uint)(d2 >> 26);
				d3 += c;
				h3 = (uint)d3 & 0x3FFFFFFu;
				c = (uint)(d3 >> 26);
				ulong top = d4 + c;
				h4 = (uint)top & 0x3FFFFFFu;
				c = (uint)(top >> 26);
				// The carry out of limb 4 stands for multiples of 2^130, so it re-enters limb 0
				// multiplied by 5.
				h0 += c * 5;
			}
			while (len >= 16);
		}
		if (len != 0)
		{
			block = new byte[16];
			i = 0;
			while (i < len)
			{
				block[i] = input[inOff + i];
				i++;
			}
			// A short tail gets a 0x01 byte right after its data and zeros after that, instead of
			// the bit-128 flag. For example, with 20 input bytes, the tail holds 4 bytes, then
			// 0x01 at index 4, then zeros from 5 to 15.
			block[i++] = 1;
			while (i < 16)
			{
				block[i] = 0;
				i++;
			}
			len = 0;
			t0 = BinaryAccess.npf(block, 0);
			t1 = BinaryAccess.npf(block, 4);
			t2 = BinaryAccess.npf(block, 8);
			t3 = BinaryAccess.npf(block, 12);
			// The temporary block is wiped once its words have been read.
			ConstantTime.Wipe(block);
			h0 += t0 & 67108863u;
			h1 += (uint)(((ulong)t1 << 32 | t0) >> 26 & 67108863ul);
			h2 += (uint)(((ulong)t2 << 32 | t1) >> 20 & 67108863ul);
			h3 += (uint)(((ulong)t3 << 32 | t2) >> 14 & 67108863ul);
			h4 += t3 >> 8;
			ulong d0 = (ulong)h0 * r0 + (ulong)h1 * s4 + (ulong)h2 * s3 + (ulong)h3 * s2 + (ulong)h4 * s1;
			ulong d1 = (ulong)h0 * r1 + (ulong)h1 * r0 + (ulong)h2 * s4 + (ulong)h3 * s3 + (ulong)h4 * s2;
			ulong d2 = (ulong)h0 * r2 + (ulong)h1 * r1 + (ulong)h2 * r0 + (ulong)h3 * s4 + (ulong)h4 * s3;
			ulong d3 = (ulong)h0 * r3 + (ulong)h1 * r2 + (ulong)h2 * r1 + (ulong)h3 * r0 + (ulong)h4 * s4;
			ulong d4 = (ulong)h0 * r4 + (ulong)h1 * r3 + (ulong)h2 * r2 + (ulong)h3 * r1 + (ulong)h4 * r0;
			h0 = (uint)d0 & 0x3FFFFFFu;
			ulong carry = d0 >> 26;
			d1 += carry;
			h1 = (uint)d1 & 0x3FFFFFFu;
			c = (uint)(d1 >> 26);
			d2 += c;
			h2 = (uint)d2 & 0x3FFFFFFu;
			c = (uint)(d2 >> 26);
			d3 += c;
			h3 = (uint)d3 & 0x3FFFFFFu;
			c = (uint)(d3 >> 26);
			ulong top = d4 + c;
			h4 = (uint)top & 0x3FFFFFFu;
			c = (uint)(top >> 26);
			h0 += c * 5;
		}
		// One more carry pass brings every limb under 2^26 before the final comparison.
		c = h0 >> 26;
		h0 &= 0x3FFFFFFu;
		h1 += c;
		c = h1 >> 26;
		h1 &= 0x3FFFFFFu;
		h2 += c;
		c = h2 >> 26;
		h2 &= 0x3FFFFFFu;
		h3 += c;
		c = h3 >> 26;
		h3 &= 0x3FFFFFFu;
		h4 += c;
		c = h4 >> 26;
		h4 &= 0x3FFFFFFu;
		h0 += c * 5;
		// g = h + 5 - 2^130 is computed limb by limb. It is non-negative exactly when h ≥ 2^130-5,
		// and in that case g is the reduced value.
		g0 = h0 + 5;
		c = g0 >> 26;
		g0 &= 0x3FFFFFFu;
		g1 = h1 + c;
		c = g1 >> 26;
		g1 &= 0x3FFFFFFu;
		g2 = h2 + c;
		c = g2 >> 26;
		g2 &= 0x3FFFFFFu;
		g3 = h3 + c;
		c = g3 >> 26;
		g3 &= 0x3FFFFFFu;
		uint g4 = h4 + c - 67108864;
		// When g4's sign bit is clear, c is all ones and g is chosen; otherwise c is zero and h is
		// kept. The choice uses masks, not a branch.
		c = (g4 >> 31) - 1;
		uint inverseMask = ~c;
		h0 = (h0 & inverseMask) | (g0 & c);
		h1 = (h1 & inverseMask) | (g1 & c);
		h2 = (h2 & inverseMask) | (g2 & c);
		h3 = (h3 & inverseMask) | (g3 & c);
		h4 = (h4 & inverseMask) | (g4 & c);
		// The limbs are repacked into four 32-bit words, and s is added in 64-bit arithmetic so
		// the carry out of each word is kept.
		ulong f0 = (ulong)(h0 | (h1 << 26)) + (ulong)state.acem;
		ulong f1 = (ulong)((h1 >> 6) | (h2 << 20)) + (ulong)state.acen;
		ulong f2 = (ulong)((h2 >> 12) | (h3 << 14)) + (ulong)state.aceo;
		ulong f3 = (ulong)((h3 >> 18) | (h4 << 8)) + (ulong)state.acep;
		BinaryAccess.npg(output, outOff, (uint)f0);
		// Each word's carry moves into the next, and the carry out of the top word is dropped,
		// leaving the tag as (h + s) mod 2^128.
		f1 += f0 >> 32;
		BinaryAccess.npg(output, outOff + 4, (uint)f1);
		f2 += f1 >> 32;
		BinaryAccess.npg(output, outOff + 8, (uint)f2);
		f3 += f2 >> 32;
		BinaryAccess.npg(output, outOff + 12, (uint)f3);
	}
}
