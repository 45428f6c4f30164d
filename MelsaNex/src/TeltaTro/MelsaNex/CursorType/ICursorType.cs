namespace TeltaTro.MelsaNex.CursorType
{
    /// <summary>
    /// Tells input code which kind of cursors the host draws.
    /// </summary>
    public interface ICursorType
    {
        bool GetTrueColorCursorVal();
    }
}
