namespace TeltaTro.MelsaNex.MiTileServer
{
    /// <summary>
    /// A tile's size in pixels.
    /// </summary>
    public struct Size
    {
        public int Width;
        public int Height;

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
