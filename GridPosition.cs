/// <summary>
/// Row and column pair with sequential layout, so row precedes column when marshalled.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct GridPosition
{
    public int row;

    public int column;

    public GridPosition(int row, int column)
    {
        this.row = row;
        this.column = column;
    }
}
