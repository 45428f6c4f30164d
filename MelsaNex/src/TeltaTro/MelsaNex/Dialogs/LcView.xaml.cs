/*
 * Code-behind for a WPF user control that shows maps and layers through its layerContainer element
 * and sends every button to an ILcController. The controller drives it through ILcView: it sets
 * LcController, which also wires the container, before any UpdateList call, and it switches button
 * enabling and visibility and calls the update methods after each change. Every change
 * notification falls back to one full refill from the controller's ViewInfo.Maps. The redraw
 * toggle's checked state stands for the map not being frozen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The layer control: the maps with their layers, and the buttons acting on the selected ones.
    /// The docked pane and the modal dialog both show it.
    /// </summary>
    public partial class LcView : UserControl, ILcView
    {
        /// <summary>
        /// Shared with layerContainer by the LcController setter and null until that setter runs,
        /// so UpdateList and the click handlers need it set first.
        /// </summary>
        private ILcController _controller;
        private UIntPtr _activeWindowId;

        public LcView()
        {
            InitializeComponent();
        }

        public ILcController LcController
        {
            get { return _controller; }
            set
            {
                _controller = value;
                layerContainer.Controller = value;
            }
        }

        public ILcLayerContainer LcLayerContainer
        {
            get { return layerContainer; }
        }

        public List<ItemId> SelectionCollection
        {
            get { return layerContainer.SelectionCollection; }
        }

        public UIntPtr ActiveWindowID
        {
            get { return _activeWindowId; }
            set
            {
                _activeWindowId = value;
                // Keeps the container's active map in step with the stored window id, so both
                // always hold the same value.
                layerContainer.ActiveMap = value;
            }
        }

        public string StatusText
        {
            get { return statusText.Text; }
            set { statusText.Text = value; }
        }

        /// <summary>
        /// Read only by ConfirmRemovals; when false, removals go ahead without a prompt.
        /// </summary>
        public bool ShowRemovalConfirmations { get; set; }

        public bool IsMoveUpEnabled
        {
            get { return upButton.IsEnabled; }
            set { upButton.IsEnabled = value; }
        }

        public bool IsMoveDownEnabled
        {
            get { return downButton.IsEnabled; }
            set { downButton.IsEnabled = value; }
        }

        /// <summary>
        /// Acts on the same addButton as DlgOverHideAdd: this one enables or disables it, while
        /// that one collapses it, and the two settings are independent.
        /// </summary>
        public bool IsAddLayerDialogEnabled
        {
            get { return addButton.IsEnabled; }
            set { addButton.IsEnabled = value; }
        }

        public bool IsAutomaticRedrawEnabled
        {
            get { return redrawButton.IsEnabled; }
            set { redrawButton.IsEnabled = value; }
        }

        public bool IsLabelPriorityEnabled
        {
            get { return labelPriorityButton.IsEnabled; }
            set { labelPriorityButton.IsEnabled = value; }
        }

        public bool DlgOverHideAdd
        {
            get { return IsHidden(addButton); }
            set { Hide(addButton, value); }
        }

        public bool DlgOverHideRemove
        {
            get { return IsHidden(removeButton); }
            set { Hide(removeButton, value); }
        }

        public bool DlgOverHideUp
        {
            get { return IsHidden(upButton); }
            set { Hide(upButton, value); }
        }

        public bool DlgOverHideDown
        {
            get { return IsHidden(downButton); }
            set { Hide(downButton, value); }
        }

        public bool DlgOverHideDisplay
        {
            get { return IsHidden(displayButton); }
            set { Hide(displayButton, value); }
        }

        /// <summary>
        /// The label part of the layer properties; the controller hands it on to that dialog.
        /// </summary>
        public bool DlgOverHideLabel { get; set; }

        public bool DlgOverHideTheme
        {
            get { return IsHidden(themeButton); }
            set { Hide(themeButton, value); }
        }

        public bool DlgOverHideHotlink
        {
            get { return IsHidden(hotlinkButton); }
            set { Hide(hotlinkButton, value); }
        }

        public bool DlgOverHideHelp
        {
            get { return IsHidden(helpButton); }
            set { Hide(helpButton, value); }
        }

        /// <summary>
        /// Counts both Hidden and Collapsed as hidden, though Hide itself only ever sets Collapsed
        /// or Visible.
        /// </summary>
        private static bool IsHidden(UIElement element)
        {
            return element.Visibility != Visibility.Visible;
        }

        private static void Hide(UIElement element, bool hide)
        {
            // Collapsed rather than Hidden, so a hidden button gives up its space in the layout.
            element.Visibility = hide ? Visibility.Collapsed : Visibility.Visible;
        }

        public void UpdateList()
        {
            // Rebuilds the container from the controller's current ViewInfo.Maps; every other
            // UpdateList overload and change notification below ends here.
            layerContainer.Fill(_controller.ViewInfo.Maps);
        }

        public void UpdateList(bool keepSelection)
        {
            // Only a caller that wants a fresh start clears the selection; with keepSelection
            // true, the refill runs with the selection left in place.
            if (!keepSelection)
            {
                layerContainer.ClearSelection(false);
            }
            UpdateList();
        }

        /// <summary>
        /// Like the notifications after it, this refills the whole list rather than just the given
        /// map, layers or item.
        /// </summary>
        public void UpdateList(MapDefinition mapDef)
        {
            UpdateList();
        }

        public void UpdateList(MapDefinition mapDef, int[] layerIds)
        {
            UpdateList();
        }

        public void UpdateGroup(MapDefinition mapDef, int[] groupIds)
        {
            UpdateList();
        }

        public void AddNewMap(MapDefinition mapDef)
        {
            UpdateList();
        }

        public void RemoveMapItem(UIntPtr mapId)
        {
            UpdateList();
        }

        public void RemoveLayerItem(UIntPtr mapId, int layerId, bool isGroup)
        {
            UpdateList();
        }

        public void UngroupLayerItem(UIntPtr mapId, int groupId)
        {
            UpdateList();
        }

        public void UpdateMapTitle(UIntPtr mapId, string title)
        {
            UpdateList();
        }

        public void UpdateMapSelectableLabels(UIntPtr mapId, bool selectable)
        {
            UpdateList();
        }

        public void ForceAutomaticRedrawOn()
        {
            // IsChecked is a nullable bool, so both unchecked and indeterminate count as off. When
            // the toggle is already on, nothing happens and FreezeMap is not called again.
            if (redrawButton.IsChecked != true)
            {
                redrawButton.IsChecked = true;
                // Setting IsChecked in code raises no Click, so Redraw_Click does not run and the
                // map has to be unfrozen here directly.
                _controller.FreezeMap(false);
            }
        }

        public bool ConfirmRemovals()
        {
            // Short-circuits: with confirmations off it returns true without showing a message
            // box; otherwise only a Yes answer returns true.
            return !ShowRemovalConfirmations
                || MessageBox.Show(Window.GetWindow(this), "Remove the selected items?", "Layer Control", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        private void Expand_Click(object sender, RoutedEventArgs e)
        {
            // Each expand button carries its row in Tag; a sender whose Tag is not an LcRow makes
            // the cast throw.
            layerContainer.ToggleRow((LcRow)((FrameworkElement)sender).Tag);
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _controller.InvokeAddLayerView(true);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            _controller.RemoveSelectedLayers();
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            _controller.OnMoveUpClicked();
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            _controller.OnMoveDownClicked();
        }

        private void Display_Click(object sender, RoutedEventArgs e)
        {
            _controller.InvokeDisplayPropsView(-1);
        }

        private void Theme_Click(object sender, RoutedEventArgs e)
        {
            _controller.InvokeThemeOptionsView();
        }

        private void Hotlink_Click(object sender, RoutedEventArgs e)
        {
            _controller.InvokeHotlinkPropsView();
        }

        private void LabelPriority_Click(object sender, RoutedEventArgs e)
        {
            _controller.InvokeLabelPriorityView();
        }

        private void Redraw_Click(object sender, RoutedEventArgs e)
        {
            // Reads the toggle state after the click has flipped it: unchecked freezes the map and
            // checked unfreezes it.
            _controller.FreezeMap(redrawButton.IsChecked != true);
        }

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            _controller.InvokeOptionsView();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            _controller.ShowHelp();
        }
    }
}
