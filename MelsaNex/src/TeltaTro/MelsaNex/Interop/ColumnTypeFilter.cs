namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Which column types a column list leaves out.
    /// </summary>
    public enum ColumnTypeFilter
    {
        DenyNone = 0
    }
}
