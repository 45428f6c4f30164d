/*
 * Builds, in code, a fixed-size modal WinForms dialog with one check box per layer-control option,
 * plus OK, Cancel and Help buttons. The constructor lays out the controls and then copies each
 * flag from the controller's LcOptionsInfo into its box; OK_Click copies the boxes back. Cancel
 * writes nothing, and Help hands off to the controller without closing the form.
 */
using System;
using System.Windows.Forms;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The layer control's options; OK writes them into the controller's LcOptionsInfo.
    /// </summary>
    public class LcOptionsView : Form
    {
        /// <summary>
        /// The source of the options object, asked for it both when loading and when saving, and
        /// the target of Help.
        /// </summary>
        private readonly ILcOptionsController _controller;
        private readonly CheckBox _showToolTips = new CheckBox { Text = "Show tooltips" };
        private readonly CheckBox _confirmLayerRemoval = new CheckBox { Text = "Confirm layer removal" };
        private readonly CheckBox _collapseInactiveMaps = new CheckBox { Text = "Collapse inactive maps" };
        private readonly CheckBox _hideInactiveMaps = new CheckBox { Text = "Hide inactive maps" };
        private readonly CheckBox _showLayerTypeIcons = new CheckBox { Text = "Show layer type icons" };
        private readonly CheckBox _showFriendlyNames = new CheckBox { Text = "Show friendly names" };
        private readonly CheckBox _readFriendlyNameFromTabFile = new CheckBox { Text = "Read friendly names from table files" };

        public LcOptionsView(ILcOptionsController controller)
        {
            _controller = controller;
            Text = "Layer Control Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
            // The array order sets the top-to-bottom order of the boxes in the panel.
            CheckBox[] boxes = { _showToolTips, _confirmLayerRemoval, _collapseInactiveMaps, _hideInactiveMaps, _showLayerTypeIcons, _showFriendlyNames, _readFriendlyNameFromTabFile };
            foreach (CheckBox box in boxes)
            {
                box.AutoSize = true;
                panel.Controls.Add(box);
            }
            // Because OK and Cancel carry a DialogResult, clicking either one closes the modally
            // shown form; Help has none, so it leaves the dialog open.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button help = new Button { Text = "Help" };
            ok.Click += OK_Click;
            help.Click += (sender, e) => _controller.ShowHelp();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { ok, cancel, help });
            Controls.Add(panel);
            Controls.Add(buttons);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Enter acts as OK and Escape as Cancel, so the keyboard follows the same save or
            // discard paths.
            AcceptButton = ok;
            CancelButton = cancel;

            // Values are loaded only after all controls exist, so each box starts with the current
            // option rather than unchecked.
            LcOptionsInfo info = _controller.GetOptionsInfo();
            _showToolTips.Checked = info.ShowToolTips.Value;
            _confirmLayerRemoval.Checked = info.ConfirmLayerRemoval.Value;
            _collapseInactiveMaps.Checked = info.CollapseInactiveMaps.Value;
            _hideInactiveMaps.Checked = info.HideInactiveMaps.Value;
            _showLayerTypeIcons.Checked = info.ShowLayerTypeIcons.Value;
            _showFriendlyNames.Checked = info.ShowFriendlyNames.Value;
            _readFriendlyNameFromTabFile.Checked = info.ReadFriendlyNameFromTabFile.Value;
        }

        /// <summary>
        /// Runs before the form closes with OK. It gets the options object from the controller
        /// again and overwrites all seven values, whether or not the user changed them.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            LcOptionsInfo info = _controller.GetOptionsInfo();
            info.ShowToolTips.Value = _showToolTips.Checked;
            info.ConfirmLayerRemoval.Value = _confirmLayerRemoval.Checked;
            info.CollapseInactiveMaps.Value = _collapseInactiveMaps.Checked;
            info.HideInactiveMaps.Value = _hideInactiveMaps.Checked;
            info.ShowLayerTypeIcons.Value = _showLayerTypeIcons.Checked;
            info.ShowFriendlyNames.Value = _showFriendlyNames.Checked;
            info.ReadFriendlyNameFromTabFile.Value = _readFriendlyNameFromTabFile.Checked;
        }
    }
}
