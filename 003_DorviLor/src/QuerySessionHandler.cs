/*
 * Supplies a fixed name from the string table, and for each session runs the base handling first
 * and then calls gcs with true.
 */
using System.Runtime.CompilerServices;

internal sealed class QuerySessionHandler : pc
{
    [SpecialName]
    public override string __n2acfaec4cd7a4af10988f366()
    {
        return StringTable.nlv(429672106);
    }
    
    public override void __n4a93145f19d26d25b8398ea9(QuerySession session)
    {
        base.__n4a93145f19d26d25b8398ea9(session);
        this.gcs(true);
    }
}
