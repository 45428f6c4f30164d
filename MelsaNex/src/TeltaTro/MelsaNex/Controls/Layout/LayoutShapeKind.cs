namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// The shapes a layout draws from the host's shape specs.
    /// </summary>
    public enum LayoutShapeKind
    {
        Rectangle = 1,
        RoundedRectangle = 2,
        Ellipse = 3,
        Line = 4
    }
}
