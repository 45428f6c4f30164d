namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// What the legend text frame properties dialog edits.
    /// </summary>
    public class LegendTextFrameProperties
    {
        public string Text { get; set; }
    }
}
