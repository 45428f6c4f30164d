using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Docking
{
    /// <summary>
    /// Where a pane stands; the numbers are the host's dock positions, which the glue casts to and fro.
    /// </summary>
    public enum DockState
    {
        Float = DockPosition.PositionFloat,
        Left = DockPosition.PositionLeft,
        Top = DockPosition.PositionTop,
        Right = DockPosition.PositionRight,
        Bottom = DockPosition.PositionBottom
    }
}
