/*
 * Code-behind for the WPF table list: a list bound to ViewInfo.TableCollection whose default
 * collection view is regrouped and resorted by SortingType. The same class serves as the
 * group-header converter, turning each enTableType into the label set through the TableType
 * setters. Double-click, right-click and F1 go to ITlvController. A mouse drag past the system
 * threshold starts a copy drag of the selected tables, and _dragging flags it while it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The table list pane: the open tables, as opened, by name, or by kind under the kinds'
    /// labels. Its commands go to the controller; tables dragged from it carry the selected
    /// entries.
    /// </summary>
    public partial class TlvControl : UserControl, ITlvView, IValueConverter
    {
        /// <summary>
        /// Filled only by the TableType setters; a kind without an entry falls back to its enum
        /// name in Convert.
        /// </summary>
        private readonly Dictionary<enTableType, string> _typeLabels = new Dictionary<enTableType, string>();
        private enSortingType _sortingType;
        private Point _dragStart;
        private bool _dragging;

        public TlvControl()
        {
            InitializeComponent();
            // ViewInfo is created by its property initializer, which runs before this body, so the
            // collection already exists when it is bound.
            lstTables.ItemsSource = ViewInfo.TableCollection;
        }

        public TlvViewInfo ViewInfo { get; } = new TlvViewInfo();

        public ITlvController TlvController { get; set; }

        public bool IsLibraryServiceEnabled { get; set; }

        public string TableTypeNATIVE { set { _typeLabels[enTableType.Native] = value; } }
        public string TableTypeRASTER { set { _typeLabels[enTableType.Raster] = value; } }
        public string TableTypeGRID { set { _typeLabels[enTableType.Grid] = value; } }
        public string TableTypeSEAMLESS { set { _typeLabels[enTableType.Seamless] = value; } }
        public string TableTypeQUERIES { set { _typeLabels[enTableType.Query] = value; } }
        public string TableTypeWFS { set { _typeLabels[enTableType.WFS] = value; } }
        public string TableTypeWMS { set { _typeLabels[enTableType.WMS] = value; } }
        public string TableTypeVIEWS { set { _typeLabels[enTableType.View] = value; } }
        public string TableTypeLINKED { set { _typeLabels[enTableType.Linked] = value; } }
        public string TableTypeSHAPE { set { _typeLabels[enTableType.Shape] = value; } }
        public string TableTypeDBMS { set { _typeLabels[enTableType.DBMS] = value; } }
        public string TableTypeFME { set { _typeLabels[enTableType.FME] = value; } }
        public string TableTypeTILE_SERVER { set { _typeLabels[enTableType.TileServer] = value; } }

        public enSortingType SortingType
        {
            get
            {
                return _sortingType;
            }
            set
            {
                _sortingType = value;
                // The default view is shared by every binding to this collection, so its grouping
                // and sorting show wherever the collection is bound.
                ICollectionView tables = CollectionViewSource.GetDefaultView(ViewInfo.TableCollection);
                // Clearing first makes each assignment replace the previous arrangement rather
                // than stack on top of it.
                tables.GroupDescriptions.Clear();
                tables.SortDescriptions.Clear();
                // Type groups the tables by kind and sorts them by kind, then by name. Any other
                // value except None sorts by name only, and None keeps the collection's own order.
                if (value == enSortingType.Type)
                {
                    // Passing this as the converter makes Convert supply each group's header.
                    tables.GroupDescriptions.Add(new PropertyGroupDescription("Type", this));
                    tables.SortDescriptions.Add(new SortDescription("Type", ListSortDirection.Ascending));
                }
                if (value != enSortingType.None)
                {
                    tables.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
            }
        }

        public List<TlvTableDefinition> SelectionCollection
        {
            // Builds a new list on each call; the cast expects every selected item to be a
            // TlvTableDefinition.
            get { return lstTables.SelectedItems.Cast<TlvTableDefinition>().ToList(); }
        }

        public enSelectionType SelectionType
        {
            get { return lstTables.SelectedItems.Count > 0 ? enSelectionType.Table : enSelectionType.None; }
        }

        public bool DraggedFromTlvControl()
        {
            // True only while DoDragDrop runs from this control, so a drop handler can tell it is
            // receiving the pane's own tables.
            return _dragging;
        }

        public void SetSelectedItem(TlvTableDefinition table)
        {
            lstTables.SelectedItem = table;
        }

        public void SelectAll()
        {
            lstTables.SelectAll();
        }

        /// <summary>
        /// A kind of table as its group's label.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string label;
            // Throws if the grouped value is not an enTableType.
            return _typeLabels.TryGetValue((enTableType)value, out label) ? label : value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private void lstTables_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TlvController.ExecuteTableListCommand(TableListCommandId.Browse);
        }

        private void lstTables_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            TlvController.ShowContextMenus(e.GetPosition(this));
        }

        private void lstTables_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                TlvController.ShowHelp();
            }
        }

        private void lstTables_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records where a possible drag starts; PreviewMouseMove measures from this point in
            // the same control coordinates.
            _dragStart = e.GetPosition(this);
        }

        private void lstTables_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Vector moved = e.GetPosition(this) - _dragStart;
            // Needs the left button down, a selection, no drag already running, and a move beyond
            // the system minimum on either axis.
            if (e.LeftButton == MouseButtonState.Pressed && lstTables.SelectedItems.Count > 0 && !_dragging
                && (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance
                    || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                _dragging = true;
                try
                {
                    // Blocks until the drop ends; the data is a snapshot list of the selected
                    // tables, offered for copying only.
                    DragDrop.DoDragDrop(lstTables, SelectionCollection, DragDropEffects.Copy);
                }
                finally
                {
                    // Reset in finally so that a failed drag cannot leave DraggedFromTlvControl
                    // stuck at true.
                    _dragging = false;
                }
            }
        }
    }
}
