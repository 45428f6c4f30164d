/*
 * Shows maps as a flat WPF list of LcRow items, one row per map, group, layer and override, which
 * Fill rebuilds from scratch whenever what is shown changes. Whether a map is open is kept in this
 * control's dictionary, while groups and layers keep their own IsExpanded flag. Toggles and
 * selections by item change those flags and call Fill again, which keeps the selection by ItemId.
 * User actions go to the Controller, and _quiet keeps selection changes made in code from reaching
 * it. Renaming uses a popup text box tied to one row until the edit is finished.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The layer control's list: each map with its groups, layers and overrides below it, indented
    /// by level, with a check box for whether the map shows each. Items are selected, renamed,
    /// dragged onto other items, and opened by double click or right click through the controller.
    /// </summary>
    public class LcLayerContainer : ListBox, ILcLayerContainer
    {
        /// <summary>
        /// Open or closed state per map id, set by the user or by SelectItem; a map missing from it
        /// falls back to the MapDisplayCriteria default in AddMapRows.
        /// </summary>
        private readonly Dictionary<UIntPtr, bool> _mapExpanded = new Dictionary<UIntPtr, bool>();
        /// <summary>
        /// The maps of the last Fill, reused when a toggle or a selection rebuilds the list; empty
        /// until the first Fill.
        /// </summary>
        private IEnumerable<MapDefinition> _maps = new MapDefinition[0];
        /// <summary>
        /// True while the list is rebuilt or the selection is set without notice, so
        /// OnSelectionChanged doesn't report to the controller.
        /// </summary>
        private bool _quiet;
        /// <summary>
        /// Where the left button went down, so a later move can be measured against the system drag
        /// distances.
        /// </summary>
        private Point _dragStart;
        private Popup _editPopup;
        private TextBox _editBox;
        /// <summary>
        /// The row being renamed; null when no name edit is open, which FinishPendingNameEdit
        /// checks first.
        /// </summary>
        private LcRow _editRow;

        public LcLayerContainer()
        {
            SelectionMode = SelectionMode.Extended;
            AllowDrop = true;
        }

        public ILcController Controller { get; set; }

        /// <summary>
        /// The map window that is active in the host.
        /// </summary>
        public UIntPtr ActiveMap { get; set; }

        public bool ShowToolTips { get; set; }

        public bool ShowLayerTypeIcons { get; set; }

        public bool ShowFriendlyNames { get; set; }

        public bool ReadFriendlyNamesFromTabFile { get; set; }

        public MapDisplayCriteria MapDisplayCriteria { get; set; }

        public bool RecycleControls { get; set; }

        /// <summary>
        /// The selected items, in list order.
        /// </summary>
        public List<ItemId> SelectionCollection
        {
            get
            {
                // Walks Items rather than SelectedItems, so the ids come in list order and not in
                // the order they were clicked.
                List<ItemId> selection = new List<ItemId>();
                foreach (LcRow row in Items)
                {
                    if (SelectedItems.Contains(row))
                    {
                        selection.Add(row.ItemId);
                    }
                }
                return selection;
            }
        }

        /// <summary>
        /// Shows the maps again, keeping the selection.
        /// </summary>
        public void Fill(IEnumerable<MapDefinition> maps)
        {
            _maps = maps;
            // The ids are read before Items.Clear drops the rows, then matched against the new
            // rows.
            List<ItemId> selection = SelectionCollection;
            _quiet = true;
            Items.Clear();
            foreach (MapDefinition map in maps)
            {
                // A map the controller rules out gets no rows.
                if (Controller.ShouldViewShowMap(map.Id))
                {
                    AddMapRows(map);
                }
            }
            foreach (LcRow row in Items)
            {
                // Example: a selected layer is selected again after the rebuild if its row is
                // still shown; inside a group that is now collapsed, it drops out of the
                // selection.
                if (selection.Exists(row.Is))
                {
                    SelectedItems.Add(row);
                }
            }
            _quiet = false;
        }

        private void AddMapRows(MapDefinition map)
        {
            bool active = map.Id == ActiveMap;
            // HighlightClosed shows only the active map; the others get no row at all.
            if (MapDisplayCriteria == MapDisplayCriteria.HighlightClosed && !active)
            {
                return;
            }
            bool expanded;
            // A map the user never toggled opens by default, except that CollapseClosed opens only
            // the active one.
            if (!_mapExpanded.TryGetValue(map.Id, out expanded))
            {
                expanded = MapDisplayCriteria != MapDisplayCriteria.CollapseClosed || active;
            }
            // A map row uses layer 0, group 0 and depth 0, and passes true where a layer row
            // passes whether it has overrides.
            Items.Add(new LcRow(new ItemId(map.Id, 0, 0), map, null, 0, map.Title.Value, true, expanded));
            if (!expanded)
            {
                return;
            }
            // Depth by group id: top-level items (parent 0) sit at depth 1, and each group records
            // depth + 1 for its members. A group must come before its members in map.Layers; an
            // unknown parent leaves depth at 0.
            Dictionary<int, int> groupDepths = new Dictionary<int, int> { { 0, 1 } };
            HashSet<int> hiddenGroups = new HashSet<int>();
            // Counting starts at 1, so the first entry of map.Layers never gets a row.
            for (int i = 1; i < map.Layers.Count; i++)
            {
                LayerDefinition layer = map.Layers[i];
                int depth;
                groupDepths.TryGetValue(layer.ParentGroup, out depth);
                bool hidden = hiddenGroups.Contains(layer.ParentGroup);
                if (layer.Type == LayerType.Group)
                {
                    groupDepths[layer.Id] = depth + 1;
                    // A collapsed group, or any group inside a hidden one, hides its whole
                    // subtree. Example: collapsed group 4 inside open group 2 still shows its own
                    // row, but neither its layers nor group 9 nested under it.
                    if (hidden || !layer.IsExpanded)
                    {
                        hiddenGroups.Add(layer.Id);
                    }
                    if (!hidden)
                    {
                        // A group row puts the group id in the third ItemId slot with layer 0; a
                        // layer row below uses the second slot.
                        Items.Add(new LcRow(new ItemId(map.Id, 0, layer.Id), map, layer, depth, layer.Title.Value, true, layer.IsExpanded));
                    }
                    continue;
                }
                if (hidden)
                {
                    continue;
                }
                bool hasOverrides = layer.StyleOverrides.Count + layer.LabelOverrides.Count > 0;
                // The friendly name is used only when it is switched on and not empty; otherwise
                // the table name is shown.
                string name = ShowFriendlyNames && layer.FriendlyName.Value.Length > 0 ? layer.FriendlyName.Value : layer.TableName.Value;
                LcRow row = new LcRow(new ItemId(map.Id, layer.Id, 0), map, layer, depth, name, hasOverrides, layer.IsExpanded);
                row.ToolTip = ShowToolTips ? layer.TableName.Value + " (" + layer.Type + ")" : null;
                Items.Add(row);
                // Overrides are listed only under an expanded layer, one level deeper, style
                // overrides before label overrides.
                if (layer.IsExpanded)
                {
                    AddOverrideRows(map, layer, layer.StyleOverrides, false, depth + 1);
                    AddOverrideRows(map, layer, layer.LabelOverrides, true, depth + 1);
                }
            }
        }

        private void AddOverrideRows(MapDefinition map, LayerDefinition layer, IList<LayerDefinition> overrides, bool label, int depth)
        {
            foreach (LayerDefinition overrideDef in overrides)
            {
                double min = label ? overrideDef.LabelProps.LabelMinZoom.Value : overrideDef.DisplayProps.DisplayMinZoom.Value;
                double max = label ? overrideDef.LabelProps.LabelMaxZoom.Value : overrideDef.DisplayProps.DisplayMaxZoom.Value;
                // Example: a style override with id 2 and zooms 0 and 5000 reads "Style override 2
                // (0 - 5000)", with the numbers formatted in the current culture.
                string text = string.Format("{0} {1} ({2} - {3})", label ? "Label override" : "Style override", overrideDef.Id, min, max);
                // The override's own definition becomes the row's Layer, so Layer is null only on
                // map rows.
                Items.Add(new LcRow(new ItemId(map.Id, layer.Id, overrideDef.Id, label), map, overrideDef, depth, text, false, false));
            }
        }

        /// <summary>
        /// Opens or closes the row's map, group or layer.
        /// </summary>
        public void ToggleRow(LcRow row)
        {
            // A map row has no Layer: its open state lives in _mapExpanded, while a group's or
            // layer's lives in its own IsExpanded.
            if (row.Layer == null)
            {
                _mapExpanded[row.Map.Id] = !row.IsExpanded;
            }
            else
            {
                row.Layer.IsExpanded = !row.IsExpanded;
            }
            // The rebuild applies the new state, and Fill keeps the selection.
            Fill(_maps);
        }

        public void ClearSelection()
        {
            ClearSelection(true);
        }

        public void ClearSelection(bool notify)
        {
            // With notify false the controller doesn't hear of the cleared selection.
            _quiet = !notify;
            UnselectAll();
            _quiet = false;
        }

        public void SelectItem(ItemId itemId, LayerDefinition layerDef, bool notify, bool makeCurrent, bool expand, bool scrollIntoView)
        {
            // Expanding first opens the map and every group above the layer, then rebuilds, so a
            // row exists for an item that was hidden before the search.
            if (expand)
            {
                _mapExpanded[itemId.MapId] = true;
                if (layerDef != null && layerDef.mapDef != null)
                {
                    ExpandGroups(layerDef.mapDef, layerDef.ParentGroup);
                }
                Fill(_maps);
            }
            foreach (LcRow row in Items)
            {
                if (row.Is(itemId))
                {
                    _quiet = !notify;
                    // Adds to the selection rather than replacing it. Only the first matching row
                    // is taken, and an item with no row shown stays unselected.
                    SelectedItems.Add(row);
                    _quiet = false;
                    if (makeCurrent)
                    {
                        SelectedItem = row;
                    }
                    if (scrollIntoView)
                    {
                        ScrollIntoView(row);
                    }
                    return;
                }
            }
        }

        public void SelectItem(MapDefinition mapDef, int layerId, int groupId, bool makeCurrent, bool expand, bool scrollIntoView)
        {
            // A non-zero layer id means a layer and drops the group id, while layer id 0 selects
            // the group; selection through here never notifies the controller.
            SelectItem(new ItemId(mapDef.Id, layerId, layerId == 0 ? groupId : 0), null, false, makeCurrent, expand, scrollIntoView);
        }

        public void SelectGroupMembers(MapDefinition mapDef, int groupId, int position, int count)
        {
            List<LayerDefinition> members = new List<LayerDefinition>();
            for (int i = 1; i < mapDef.Layers.Count; i++)
            {
                if (mapDef.Layers[i].ParentGroup == groupId)
                {
                    members.Add(mapDef.Layers[i]);
                }
            }
            ClearSelection(false);
            // position counts from 1 among the group's direct members in list order. Example:
            // members A, B, C with position 2 and count 2 select B and C, and position 0 is read
            // as 1.
            for (int i = Math.Max(position - 1, 0); i < members.Count && count > 0; i++, count--)
            {
                LayerDefinition member = members[i];
                ItemId itemId = member.Type == LayerType.Group ? new ItemId(mapDef.Id, 0, member.Id) : new ItemId(mapDef.Id, member.Id, 0);
                SelectItem(itemId, member, false, false, false, false);
            }
        }

        /// <summary>
        /// Opens the group, then every group above it by recursing on its parent; it stops at group
        /// 0 (top level) or at an id that matches no group.
        /// </summary>
        private void ExpandGroups(MapDefinition mapDef, int groupId)
        {
            foreach (LayerDefinition layer in mapDef.Layers)
            {
                if (groupId != 0 && layer.Type == LayerType.Group && layer.Id == groupId)
                {
                    layer.IsExpanded = true;
                    ExpandGroups(mapDef, layer.ParentGroup);
                    return;
                }
            }
        }

        public void SetItemIsExpanded(ItemId itemId, bool isExpanded)
        {
            // Acts only on an item that has a row now; the state of a hidden item isn't changed.
            foreach (LcRow row in Items)
            {
                if (row.Is(itemId))
                {
                    if (row.Layer == null)
                    {
                        _mapExpanded[row.Map.Id] = isExpanded;
                    }
                    else
                    {
                        row.Layer.IsExpanded = isExpanded;
                    }
                    Fill(_maps);
                    return;
                }
            }
        }

        /// <summary>
        /// Opens an edit box over the focused map, group or layer for its new name.
        /// </summary>
        public void EditItemName()
        {
            LcRow row = SelectedItem as LcRow;
            ListBoxItem item = row != null ? ItemContainerGenerator.ContainerFromItem(row) as ListBoxItem : null;
            // A generated container is needed to anchor the popup, so a row without one, or an
            // override row, cannot be renamed.
            if (item == null || row.ItemId.IsOverride)
            {
                return;
            }
            // An edit still open on another row is dropped without being applied.
            FinishPendingNameEdit(false);
            _editRow = row;
            _editBox = new TextBox { Text = row.Text, MinWidth = 120 };
            _editBox.KeyDown += EditBox_KeyDown;
            // Leaving the box applies the edit, as Enter does.
            _editBox.LostKeyboardFocus += (sender, e) => FinishPendingNameEdit(true);
            // With StaysOpen false, a click outside closes the popup.
            _editPopup = new Popup { PlacementTarget = item, Placement = PlacementMode.Relative, Child = _editBox, StaysOpen = false, IsOpen = true };
            _editBox.Focus();
            _editBox.SelectAll();
        }

        private void EditBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                FinishPendingNameEdit(e.Key == Key.Enter);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ends a name edit; with apply the controller renames the item.
        /// </summary>
        public void FinishPendingNameEdit(bool apply)
        {
            if (_editRow == null)
            {
                return;
            }
            LcRow row = _editRow;
            string name = _editBox.Text;
            // _editRow is cleared before the popup closes: closing can take focus out of the box,
            // and the LostKeyboardFocus handler then re-enters this method, which must find no
            // edit and return.
            _editRow = null;
            _editPopup.IsOpen = false;
            // A discarded or unchanged name leads to no controller call.
            if (!apply || name == row.Text)
            {
                return;
            }
            // A map row renames the map, a group row the group by its group id, and any other row
            // the layer by its layer id.
            if (row.Layer == null)
            {
                Controller.RenameMap(row.Map.Id, name);
            }
            else if (row.ItemId.IsGroup)
            {
                Controller.RenameGroup(row.Map.Id, row.ItemId.GroupId, name);
            }
            else
            {
                Controller.RenameLayer(row.Map.Id, row.ItemId.LayerId, name);
            }
        }

        public void OnTableSelectionChanged()
        {
            // Redraws the existing rows without rebuilding them, so selection and expansion stay
            // as they are.
            Items.Refresh();
        }

        public void Ungroup(bool all)
        {
            LcRow row = SelectedItem as LcRow;
            // Only a focused group can be ungrouped; all is passed on as it is.
            if (row != null && row.ItemId.IsGroup)
            {
                Controller.Ungroup(row.Map.Id, row.ItemId.GroupId, all);
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Controller can still be null when the selection changes before it is assigned.
            if (!_quiet && Controller != null)
            {
                Controller.OnSelectionChanged(true);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Controller.OnDoubleClick();
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            LcRow row = RowAt(e);
            // Right-clicking an unselected row makes it the selected item, while right-clicking
            // inside the current selection keeps it, so the menu acts on what is shown selected.
            if (row != null && !SelectedItems.Contains(row))
            {
                SelectedItem = row;
            }
            Controller.ShowContextMenus(PointToScreen(e.GetPosition(this)));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.F2)
            {
                EditItemName();
            }
            else if (e.Key == Key.Delete)
            {
                Controller.RemoveSelectedLayers();
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _dragStart = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            Vector moved = e.GetPosition(this) - _dragStart;
            // A drag starts only with the left button held, something selected and a move past the
            // system minimum distance on either axis; the dragged data is the selected ids in list
            // order.
            if (e.LeftButton == MouseButtonState.Pressed && SelectedItems.Count > 0
                && (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                DragDrop.DoDragDrop(this, SelectionCollection, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// The selection dropped on the upper third of a row goes above it, on the lower third below
        /// it, else onto it.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // Finds the row under the drop point; a drop on empty space or on a map row does
            // nothing.
            ListBoxItem item = ContainerFromElement(this, (DependencyObject)e.OriginalSource) as ListBoxItem;
            LcRow row = item != null ? ItemContainerGenerator.ItemFromContainer(item) as LcRow : null;
            if (row == null || row.Layer == null)
            {
                return;
            }
            double y = e.GetPosition(item).Y;
            // Example: with a row 30 high, y 6 gives -1 (above), y 25 gives 1 (below) and y 15
            // gives 0 (onto).
            int relativePosition = y < item.ActualHeight / 3 ? -1 : y > item.ActualHeight * 2 / 3 ? 1 : 0;
            Controller.OnDrop(row.Layer, relativePosition);
        }

        private LcRow RowAt(MouseEventArgs e)
        {
            // Null when the mouse is over no row.
            ListBoxItem item = ContainerFromElement(this, (DependencyObject)e.OriginalSource) as ListBoxItem;
            return item != null ? ItemContainerGenerator.ItemFromContainer(item) as LcRow : null;
        }
    }
}
