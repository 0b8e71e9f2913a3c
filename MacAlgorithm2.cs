/*
 * Abstract base that declares computing a MAC over bytes and verifying bytes against a given MAC.
 */
using System;

internal abstract class MacAlgorithm2
{
  public abstract Boolean Verify(Byte[] data, Byte[] mac);
  public abstract Byte[] ComputeMac(Byte[] data);

  protected MacAlgorithm2()
  { }
}
