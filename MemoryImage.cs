/// <summary>
/// Holds one 4096-byte block for flashing, together with its target memory type, address and count.
/// The block starts filled with 255 and the type defaults to MEM_FLASH. GetData returns the live
/// array, so writes through it change the image. Address and count are stored as given, with no
/// check against the block size.
/// </summary>
internal sealed class MemoryImage
{
    private MemoryType memoryType;
    private uint address;
    private ushort count;
    private byte[] data = new byte[4096];

    public MemoryImage()
    {
        memoryType = MemoryType.MEM_FLASH;
        for (int i = 0; i < 4096; i++)
        {
            data[i] = 255;
        }
    }

    public byte[] GetData()
    {
        return data;
    }

    public MemoryType GetMemoryType()
    {
        return memoryType;
    }

    public void SetMemoryType(MemoryType type)
    {
        memoryType = type;
    }

    public uint GetAddress()
    {
        return address;
    }

    public void SetAddress(uint value)
    {
        address = value;
    }

    public ushort GetCount()
    {
        return count;
    }

    public void SetCount(ushort value)
    {
        count = value;
    }

    public enum MemoryType
    {
        MEM_FLASH = 0,
        MEM_RAM1 = 1,
        MEM_RAM2 = 2,
        MEM_FLASH_MB = 64,
        MEM_FLASH_EXP = 128,
    }
}
