using System.Collections.ObjectModel;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// What the table list shows: the open tables, the selection table first.
    /// </summary>
    public class TlvViewInfo
    {
        public ObservableCollection<TlvTableDefinition> TableCollection { get; } = new ObservableCollection<TlvTableDefinition>();
    }
}
