/*
 * Sealed NamedRecordBase subclass that passes false to fzk on construction and whose override
 * returns the fixed string "guid".
 */
using System;

internal sealed class DefaultOptions : NamedRecordBase
{
    public DefaultOptions()
    {
        fzk(false);
    }
    public override String __n377aefbb5d66bfde85866f01()
    {
        return "guid";
    }
}
