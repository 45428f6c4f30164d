namespace TeltaTro.MelsaNex
{
    /// <summary>
    /// The kind of layout frame event a FrameEventArgs carries.
    /// </summary>
    public enum LayoutFrameEventType
    {
        Added,
        Removed,
        Changed,
        Activated,
        Deactivated,
        FontChanged
    }
}
