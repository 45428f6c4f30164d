namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// What the legend frame properties dialog edits: the titles, the rows' columns, order and
    /// height (in PaperUnits, a host paper unit).
    /// </summary>
    public class LegendFrameProperties
    {
        public string Title { get; set; }

        public string Subtitle { get; set; }

        public int Columns { get; set; }

        public double Height { get; set; }

        public short PaperUnits { get; set; }

        public Order Order { get; set; }
    }
}
