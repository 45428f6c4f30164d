namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// How the filters handed to SortFilter are given: QueryWhereClause, as the where clause of
    /// each column.
    /// </summary>
    public enum ECommandType
    {
        QueryWhereClause
    }
}
