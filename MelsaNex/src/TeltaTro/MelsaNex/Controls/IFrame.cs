namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// A frame of a page layout, as its properties dialog is opened for it.
    /// </summary>
    public interface IFrame
    {
    }
}
