// The plain stand-in of the native host: its setting for drawing true-colour cursors.

internal partial class Module1
{
    /// <summary>
    /// 1 while the host draws true-colour cursors, 0 while it draws plain ones.
    /// </summary>
    internal static short HostTrueColorCursors = 1;

    internal static short GetTrueColorCursors()
    {
        return HostTrueColorCursors;
    }
}
