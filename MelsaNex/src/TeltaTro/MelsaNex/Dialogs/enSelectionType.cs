/*
 * The kinds of selection: nothing, or a table.
 */
namespace TeltaTro.MelsaNex.Dialogs
{
    public enum enSelectionType
    {
        None,
        Table
    }
}
