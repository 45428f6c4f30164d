using System.Collections.Generic;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The table list pane as its controller sees it.
    /// </summary>
    public interface ITlvView
    {
        TlvViewInfo ViewInfo { get; }

        ITlvController TlvController { get; set; }

        enSortingType SortingType { get; set; }

        List<TlvTableDefinition> SelectionCollection { get; }

        enSelectionType SelectionType { get; }

        bool IsLibraryServiceEnabled { get; set; }

        /// <summary>
        /// The labels of the kinds of table.
        /// </summary>
        string TableTypeNATIVE { set; }
        string TableTypeRASTER { set; }
        string TableTypeGRID { set; }
        string TableTypeSEAMLESS { set; }
        string TableTypeQUERIES { set; }
        string TableTypeWFS { set; }
        string TableTypeWMS { set; }
        string TableTypeVIEWS { set; }
        string TableTypeLINKED { set; }
        string TableTypeSHAPE { set; }
        string TableTypeDBMS { set; }
        string TableTypeFME { set; }
        string TableTypeTILE_SERVER { set; }

        /// <summary>
        /// True while tables dragged from the list are being dropped.
        /// </summary>
        bool DraggedFromTlvControl();

        void SetSelectedItem(TlvTableDefinition table);

        void SelectAll();
    }
}
