/*
 * Builds a block sized to the RSA key, made of type byte 01, a run of FF bytes, a 00 separator and
 * the data at the end, then runs it through ezl; Unpad reverses this by running ezl first and
 * keeping only the bytes after the separator.
 */
using System;
using System.Security.Cryptography;

internal sealed partial class Pkcs1Padding : PaddingScheme
{
    private readonly IRsaKeySource keySource;

    private readonly bool publicKeyMode;

    public Pkcs1Padding(IRsaKeySource keySource)
    {
        if (keySource == null)
        {
            throw new ArgumentNullException(ResourceStrings.jdc(211515326));
        }
        this.keySource = keySource;
        this.publicKeyMode = (this.keySource.lcr().fcc() ? false : true);
    }

    public override byte[] Pad(byte[] data, int offset, int count)
    {
        RsaKeyInfo keyInfo = this.keySource.lcp();
        int num = keyInfo.fbp();
        // Length is the key size in bytes rounded up, minus one: 2048 bits gives 255 bytes, so 20
        // data bytes leave FF at 1..233, the zero separator at 234 and the data at 235..254.
        byte[] array = new byte[num / 8 + ((num % 8 > 0) ? 1 : 0) - 1];
        array[0] = 1;
        for (int i = 1; i < array.Length - count - 1; i++)
        {
            array[i] = 255;
        }
        Buffer.BlockCopy(data, offset, array, array.Length - count, count);
        return this.ApplyKey(array);
    }

    public override byte[] Unpad(byte[] data)
    {
        return this.Unpad(data, 0, data.Length);
    }

    public override byte[] Unpad(byte[] data, int offset, int count)
    {
        byte[] array = this.ezl(data, offset, count);
        // Type byte 01 or 02 is accepted and anything else throws; the data starts after the first
        // zero past it, and a block with no such zero throws CryptographicException.
        if (array[0] != 1 && array[0] != 2)
        {
            throw new NotSupportedException(ResourceStrings.jdc(211515307));
        }
        int num;
        for (num = 1; num < array.Length && array[num] != 0; num++)
        {
        }
        if (num >= array.Length)
        {
            throw new CryptographicException();
        }
        num++;
        byte[] array2 = new byte[array.Length - num];
        Buffer.BlockCopy(array, num, array2, 0, array2.Length);
        return array2;
    }

    private byte[] ApplyKey(byte[] data)
    {
        return this.ezl(data, 0, data.Length);
    }
}
