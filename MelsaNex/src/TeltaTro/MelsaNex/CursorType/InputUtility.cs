namespace TeltaTro.MelsaNex.CursorType
{
    /// <summary>
    /// Where input code finds the cursor type the program published at start-up.
    /// </summary>
    public static class InputUtility
    {
        public static ICursorType CursorType { get; set; }
    }
}
