using System;
using System.Windows.Forms;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The layer properties dialog over its controller's working copy of the layers; the raster
    /// style window its controller opens disables it until it closes and hands back the alpha.
    /// </summary>
    public class LcDisplayPropsView : Form
    {
        private readonly LcDisplayPropsController _controller;

        public LcDisplayPropsView(LcDisplayPropsController controller, int nActiveTab)
        {
            _controller = controller;
            Text = "Layer Properties";
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button help = new Button { Text = "Help" };
            help.Click += (sender, e) => _controller.ShowHelp();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { help, cancel, ok });
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The alpha of the raster layer the dialog shows.
        /// </summary>
        public short RasterAlpha { get; set; }
    }
}
