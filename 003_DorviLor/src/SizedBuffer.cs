/// <summary>
/// Keeps the given byte array as is, alongside the size passed to bbt.
/// </summary>
internal class SizedBuffer : bbt {
    private byte[] data;
    public SizedBuffer(uint size, byte[] content) : base(size) {
        SetData(content);
    }
    public byte[] GetData() {
        return data;
    }
    private void SetData(byte[] content) {
        data = content;
    }
}
