namespace TeltaTro.MelsaNex.MiGeometry
{
    /// <summary>
    /// A rectangle in map coordinates, from (X1, Y1) to (X2, Y2).
    /// </summary>
    public struct DRect
    {
        public double X1;
        public double Y1;
        public double X2;
        public double Y2;

        public DRect(double x1, double y1, double x2, double y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        /// <summary>
        /// True for the rectangle of no size, which stands for everywhere.
        /// </summary>
        public bool IsEmpty
        {
            get { return X1 == X2 && Y1 == Y2; }
        }

        public bool Intersects(DRect other)
        {
            return System.Math.Min(X1, X2) <= System.Math.Max(other.X1, other.X2)
                && System.Math.Min(other.X1, other.X2) <= System.Math.Max(X1, X2)
                && System.Math.Min(Y1, Y2) <= System.Math.Max(other.Y1, other.Y2)
                && System.Math.Min(other.Y1, other.Y2) <= System.Math.Max(Y1, Y2);
        }
    }
}
