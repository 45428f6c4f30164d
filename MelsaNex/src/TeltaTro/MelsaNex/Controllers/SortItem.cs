namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// A column of a data grid sort.
    /// </summary>
    public class SortItem
    {
        /// <summary>
        /// How a column's values compare when sorted.
        /// </summary>
        public enum ColumnType
        {
            Text,
            Number,
            DateTime,
            Logical
        }
    }
}
