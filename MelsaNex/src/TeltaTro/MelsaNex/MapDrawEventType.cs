namespace TeltaTro.MelsaNex
{
    /// <summary>
    /// The kind of map draw a MapDrawEventArgs carries, as the host numbers it.
    /// </summary>
    public enum MapDrawEventType
    {
    }
}
