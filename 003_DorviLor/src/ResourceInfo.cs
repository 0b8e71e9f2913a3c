/*
 * Event data built from a SignedMessage: it records the exported public key bytes, the message
 * name, the key size and an MD5 digest of the exported key, and marks itself valid. Only the
 * validity flag can change after construction, because the other setters are private.
 */
using System;
using System.Security.Cryptography;

internal sealed class ResourceInfo : EventArgs
{
  private bool isValid;
  private byte[] contentBytes;
  private string name;
  private byte[] md5Hash;
  private int size;

  public ResourceInfo(SignedMessage message)
  {
    this.SetIsValid(true);
    // ExportPublicKey is called twice, once for the stored bytes and once for the digest, so the
    // hash is computed over a second export rather than over contentBytes itself.
    this.SetContentBytes(message.ExportPublicKey());
    this.SetName(message.GetName());
    this.SetSize(message.GetKey().GetKeySize());
    using (MD5 md5 = CryptoFactory.CreateMd5())
      this.SetMd5Hash(md5.ComputeHash(message.ExportPublicKey()));
  }

  public bool GetIsValid() => this.isValid;

  public void SetIsValid(bool value) => this.isValid = value;

  public byte[] GetContentBytes() => this.contentBytes;

  private void SetContentBytes(byte[] value) => this.contentBytes = value;

  public string GetName() => this.name;

  private void SetName(string value) => this.name = value;

  public byte[] GetMd5Hash() => this.md5Hash;

  private void SetMd5Hash(byte[] value) => this.md5Hash = value;

  public int GetSize() => this.size;

  private void SetSize(int value) => this.size = value;
}
