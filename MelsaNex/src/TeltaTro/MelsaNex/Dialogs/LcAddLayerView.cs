/*
 * Lists the tables the controller says can be mapped and lets several be chosen. On Add it passes
 * each chosen table to the controller before the form closes with an OK result. The list shows
 * each table's Name, and a double click acts as pressing Add.
 */
using System;
using System.Windows.Forms;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The open tables a map can show; OK hands the chosen ones to the controller.
    /// </summary>
    public class LcAddLayerView : Form
    {
        private readonly ILcAddLayerController _controller;
        private readonly ListBox _tables = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, DisplayMember = "Name" };

        public LcAddLayerView(ILcAddLayerController controller)
        {
            _controller = controller;
            Text = "Add Layers";
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Button ok = new Button { Text = "Add", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button help = new Button { Text = "Help" };
            ok.Click += OK_Click;
            help.Click += (sender, e) => _controller.ShowHelp();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // With right-to-left flow the first control added sits rightmost, so the buttons read
            // Add, Cancel, Help from left to right.
            buttons.Controls.AddRange(new Control[] { help, cancel, ok });
            Controls.Add(_tables);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            foreach (TableDefinition table in _controller.GetMappableTables())
            {
                _tables.Items.Add(table);
            }
            _tables.DoubleClick += (sender, e) => ok.PerformClick();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            // With nothing selected nothing is passed on, and the form still closes with OK.
            foreach (TableDefinition table in _tables.SelectedItems)
            {
                _controller.AddToSelectedTables(table);
            }
        }
    }
}
