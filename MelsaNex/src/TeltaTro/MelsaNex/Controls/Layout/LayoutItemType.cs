namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// What a frame of a layout shows; the host reads the numbers (GetLayoutItemType).
    /// </summary>
    public enum LayoutItemType
    {
        /// <summary>A host window (map, browser, ...), or an empty container frame.</summary>
        Window = 1,
        /// <summary>A control of the program (an embedded read-only grid).</summary>
        Control = 2,
        Shape = 3,
        Text = 4,
        Image = 5,
        /// <summary>A legend (or legend title) of a legend designer window.</summary>
        Legend = 6
    }
}
