namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// What a legend swatch shows of a style.
    /// </summary>
    public enum StyleSwatchType
    {
        Region = 1,
        Line,
        Symbol
    }
}
