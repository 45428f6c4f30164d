namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// The order of a legend's rows: as given, by their values up or down, or as the user set them.
    /// </summary>
    public enum Order
    {
        LD_SORT_NONE,
        LD_SORT_NUMERIC_ASCEND,
        LD_SORT_NUMERIC_DESCEND,
        LD_SORT_CUSTOM
    }
}
