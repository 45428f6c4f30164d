/*
 * Builds the layer properties form in code from the layers the controller hands over, adding pages
 * for display, translucency, style override and labels unless the controller hides them. Each
 * setting is a control made by a small helper: it reads the value from every layer, shows it only
 * when all agree, and from then on writes each change straight into every layer. Style and font
 * buttons open the controller's pickers, which change the layers themselves; the form then rereads
 * the values affected and redraws the style samples, which it also releases on close. Preview goes
 * to the controller; OK and Cancel only close the form with their result.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The layer properties dialog over its controller's working copy of the layers: their
    /// display, translucency, style override and labels. A setting the layers don't share shows
    /// blank and is left alone until it is changed. The raster style window its controller opens
    /// disables it until it closes and hands back the alpha.
    /// </summary>
    public class LcDisplayPropsView : Form
    {
        private readonly LcDisplayPropsController _controller;
        /// <summary>
        /// This is the list the controller returns, and every edit below is written into those
        /// layer objects.
        /// </summary>
        private readonly LayerDefinitionList _layers;
        /// <summary>
        /// Alpha box for a raster layer; it is placed on a page only when the controller reports a
        /// raster translucency.
        /// </summary>
        private readonly TextBox _rasterAlpha = new TextBox { Width = 100 };
        /// <summary>
        /// The last alpha that read as a number; 255 until the controller supplies one.
        /// </summary>
        private short _rasterAlphaValue = 255;
        /// <summary>
        /// One button per style kind: 0 region, 1 line, 2 symbol. An entry stays null when no layer
        /// has that kind or the display pages are hidden, and the loops that use them skip nulls.
        /// </summary>
        private readonly Button[] _styleButtons = new Button[3];
        private ComboBox _displayMode;
        private Label _fontSize;

        public LcDisplayPropsView(LcDisplayPropsController controller, int nActiveTab)
        {
            _controller = controller;
            _layers = controller.GetLayerDefinitionList();
            Text = "Layer Properties";
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 360);
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            // With display hidden only the label page exists, so nActiveTab is not applied.
            if (!_controller.DlgOverHideDisplay)
            {
                AddDisplayPages(tabs);
                // -1 and 0 open the display part, 1 the translucency, 2 the style override
                tabs.SelectedIndex = Math.Max(nActiveTab, 0);
            }
            if (!_controller.DlgOverHideLabel)
            {
                AddLabelPage(tabs);
            }
            Button preview = new Button { Text = "Preview" };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button help = new Button { Text = "Help" };
            preview.Click += (sender, e) => _controller.PreviewChanges();
            help.Click += (sender, e) => _controller.ShowHelp();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { help, cancel, ok, preview });
            Controls.Add(tabs);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            // Draws the samples once every button exists. With display hidden there are no
            // buttons, and this only asks the controller to refresh the samples.
            RefreshSamples();
        }

        /// <summary>
        /// The alpha of the raster layer the dialog shows.
        /// </summary>
        public short RasterAlpha
        {
            get
            {
                return _rasterAlphaValue;
            }
            set
            {
                // On the raster translucency page, setting the text also fires the box's
                // TextChanged handler, which passes the same value on to the controller.
                _rasterAlphaValue = value;
                _rasterAlpha.Text = value.ToString(CultureInfo.CurrentCulture);
            }
        }

        private void AddDisplayPages(TabControl tabs)
        {
            TableLayoutPanel display = AddPage(tabs, "Display");
            AddCheck(display, "Display within zoom range", l => l.DisplayProps.DisplayZoomRange);
            AddBox(display, "Min zoom", l => l.DisplayProps.DisplayMinZoom);
            AddBox(display, "Max zoom", l => l.DisplayProps.DisplayMaxZoom);
            AddBox(display, "Zoom units", l => l.DisplayProps.ZoomUnit);
            AddCheck(display, "Show line direction", l => l.DisplayProps.ShowLineDirection);
            AddCheck(display, "Show nodes", l => l.DisplayProps.ShowNodes);
            AddCheck(display, "Show centroids", l => l.DisplayProps.ShowCentroids);

            TableLayoutPanel translucency = AddPage(tabs, "Translucency");
            bool bRaster = true;
            try
            {
                // Setting RasterAlpha here, before the handler below is attached, fills the box
                // without sending the value back to the controller.
                RasterAlpha = _controller.GetRasterTranslucency();
            }
            catch (ArgumentException)
            {
                // the controller finds no raster layer among them
                bRaster = false;
            }
            if (bRaster)
            {
                _rasterAlpha.TextChanged += (sender, e) =>
                {
                    // like the other boxes, a text that reads as no alpha changes nothing
                    short alpha;
                    if (short.TryParse(_rasterAlpha.Text, out alpha))
                    {
                        _rasterAlphaValue = alpha;
                        _controller.SetRasterTranslucency(alpha);
                    }
                };
                AddRow(translucency, "Alpha (0 transparent, 255 opaque)", _rasterAlpha);
                Button imageStyle = new Button { Text = "Image Style...", AutoSize = true };
                imageStyle.Click += (sender, e) => _controller.AdjustImageStylePicker(RasterAlpha, Handle);
                Button help = new Button { Text = "Help" };
                help.Click += (sender, e) => _controller.ShowHelpIS();
                AddRow(translucency, imageStyle, help);
            }
            else
            {
                // Without a raster layer the alpha is an ordinary per-layer property, edited like
                // any other box.
                AddBox(translucency, "Alpha (0 transparent, 255 opaque)", l => l.DisplayProps.TranslucencyFactor);
            }

            TableLayoutPanel style = AddPage(tabs, "Style Override");
            // The combo index and the DisplayMode value are cast into each other, so the item
            // order must follow the enum's values.
            _displayMode = AddChoice(style, "Display", new[] { "Graphic", "Style override", "Off" }, l => (int)l.DisplayProps.Display_Mode.Value,
                (l, i) => l.DisplayProps.Display_Mode.Value = (DisplayMode)i);
            string[] kinds = { "Region style...", "Line style...", "Symbol style..." };
            for (int kind = 0; kind < kinds.Length; kind++)
            {
                // A button appears only for a kind that at least one layer holds; a set of line
                // layers alone, for example, gets only the line style button.
                if (_layers.Any(l => HasKind(l, kind)))
                {
                    // The for variable is shared by every lambda made in the loop, so each handler
                    // takes a copy; without it all three handlers would see kinds.Length, 3, when
                    // clicked.
                    int swatchType = kind;
                    _styleButtons[kind] = new Button { Text = kinds[kind], AutoSize = true, TextImageRelation = TextImageRelation.ImageBeforeText };
                    _styleButtons[kind].Click += (sender, e) =>
                    {
                        if (_controller.DisplayStylePicker(swatchType))
                        {
                            // The picker may have changed the display mode, so the combo rereads
                            // it, showing -1 (blank) if the layers now differ. Setting it fires
                            // the combo's handler, which writes the same shared value back.
                            _displayMode.SelectedIndex = SharedValue(l => (int)l.DisplayProps.Display_Mode.Value);
                            RefreshSamples();
                        }
                    };
                    AddRow(style, _styleButtons[kind], null);
                }
            }
        }

        private void AddLabelPage(TabControl tabs)
        {
            TableLayoutPanel labels = AddPage(tabs, "Labels");
            // Here the combo index is stored as the visibility mode itself, so the item order
            // fixes the numbers: 0 within zoom range, 1 on, 2 off.
            AddChoice(labels, "Show labels", new[] { "Within zoom range", "On", "Off" }, l => l.LabelProps.Visibility_Mode.Value,
                (l, i) => l.LabelProps.Visibility_Mode.Value = i);
            AddBox(labels, "Min zoom", l => l.LabelProps.LabelMinZoom);
            AddBox(labels, "Max zoom", l => l.LabelProps.LabelMaxZoom);
            AddBox(labels, "Zoom units", l => l.LabelProps.ZoomUnit);
            Button font = new Button { Text = "Font...", AutoSize = true };
            _fontSize = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
            font.Click += (sender, e) =>
            {
                // 1: the label font
                if (_controller.LabelStylePicker(1))
                {
                    // A new font can change the size shown and the label part of the samples.
                    ShowFontSize();
                    RefreshSamples();
                }
            };
            AddRow(labels, font, _fontSize);
            ShowFontSize();
            Button callout = new Button { Text = "Callout line...", AutoSize = true };
            // 3: the callout line
            callout.Click += (sender, e) => _controller.LabelStylePicker(3);
            AddRow(labels, callout, null);
            AddCheck(labels, "Position automatically", l => l.LabelProps.AutoPosition);
            AddBox(labels, "Smaller sizes to try", l => l.LabelProps.AutoSizes);
            AddBox(labels, "Size step", l => l.LabelProps.AutoSizeStep);
            AddCheck(labels, "Hide labels that don't fit", l => l.LabelProps.SuppressIfNoFit);
            AddCheck(labels, "Allow callouts", l => l.LabelProps.AllowCallouts);
        }

        private void ShowFontSize()
        {
            int size = _controller.GetCurrentLabelFontSize();
            // A negative size from the controller shows an empty label.
            _fontSize.Text = size >= 0 ? "Size " + size : "";
        }

        /// <summary>
        /// Each style button shows the sample of the first layer that holds its kind.
        /// </summary>
        private void RefreshSamples()
        {
            // The images come off the buttons before the controller redraws the samples.
            ClearSamples();
            _controller.RefreshStyleSamples(_layers, true);
            for (int kind = 0; kind < _styleButtons.Length; kind++)
            {
                // A button was made only when some layer has its kind, so wherever a button exists
                // this finds a layer. For the line button, the first layer in list order that
                // holds lines supplies LineAndLabelSample.
                LayerDefinition layer = _layers.FirstOrDefault(l => HasKind(l, kind));
                if (_styleButtons[kind] != null)
                {
                    LcDisplayPropsInfo displayProps = layer.DisplayProps;
                    _styleButtons[kind].Image = kind == 0 ? displayProps.RegionAndLabelSample : kind == 1 ? displayProps.LineAndLabelSample : displayProps.SymbolAndLabelSample;
                }
            }
        }

        /// <summary>
        /// Takes the samples off the buttons before they are freed.
        /// </summary>
        private void ClearSamples()
        {
            foreach (Button button in _styleButtons.Where(b => b != null))
            {
                button.Image = null;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The samples leave the buttons first, so no button still shows an image when the
            // controller frees them.
            ClearSamples();
            _controller.FreeStyleSamples(_layers);
            base.OnFormClosed(e);
        }

        private static bool HasKind(LayerDefinition layer, int kind)
        {
            // Kind 2 tests point objects, which the symbol style button stands for.
            return kind == 0 ? layer.DisplayProps.HasRegionObj : kind == 1 ? layer.DisplayProps.HasLineObj : layer.DisplayProps.HasPointObj;
        }

        /// <summary>
        /// The value the layers share, or -1 when they differ.
        /// </summary>
        private int SharedValue(Func<LayerDefinition, int> value)
        {
            // Example: modes 0, 0, 2 across three layers give the distinct values {0, 2} and so
            // -1, which leaves a combo box blank. One layer always yields its own value, and no
            // layers yield -1.
            int[] values = _layers.Select(value).Distinct().ToArray();
            return values.Length == 1 ? values[0] : -1;
        }

        /// <summary>
        /// Writes one value into the same property of every layer, so a single edit replaces what
        /// each layer had.
        /// </summary>
        private void SetAll<T>(Func<LayerDefinition, Property<T>> property, T value)
        {
            foreach (LayerDefinition layer in _layers)
            {
                property(layer).Value = value;
            }
        }

        private ComboBox AddChoice(TableLayoutPanel page, string label, string[] items, Func<LayerDefinition, int> value, Action<LayerDefinition, int> set)
        {
            ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
            box.Items.AddRange(items);
            // The starting index is set before the handler is attached, so opening the form writes
            // nothing. It is -1 while the layers disagree, and the handler ignores -1.
            box.SelectedIndex = SharedValue(value);
            box.SelectedIndexChanged += (sender, e) =>
            {
                if (box.SelectedIndex >= 0)
                {
                    foreach (LayerDefinition layer in _layers)
                    {
                        set(layer, box.SelectedIndex);
                    }
                }
            };
            AddRow(page, label, box);
            return box;
        }

        private void AddCheck(TableLayoutPanel page, string text, Func<LayerDefinition, Property<bool>> property)
        {
            // When the layers disagree the box starts indeterminate. The handler is attached after
            // the state is set, so opening writes nothing, and the first change writes box.Checked
            // to all layers.
            bool[] values = _layers.Select(l => property(l).Value).Distinct().ToArray();
            CheckBox box = new CheckBox { Text = text, AutoSize = true };
            box.CheckState = values.Length != 1 ? CheckState.Indeterminate : values[0] ? CheckState.Checked : CheckState.Unchecked;
            box.CheckedChanged += (sender, e) => SetAll(property, box.Checked);
            AddRow(page, box, null);
        }

        /// <summary>
        /// A box for a number or text; what is typed goes to every layer once it reads as one.
        /// </summary>
        private void AddBox<T>(TableLayoutPanel page, string label, Func<LayerDefinition, Property<T>> property)
        {
            T[] values = _layers.Select(l => property(l).Value).Distinct().ToArray();
            // Blank when the layers differ; the text is filled before the handler is attached, so
            // the initial value is not written back.
            TextBox box = new TextBox { Width = 100, Text = values.Length == 1 ? Convert.ToString(values[0], CultureInfo.CurrentCulture) : "" };
            box.TextChanged += (sender, e) =>
            {
                try
                {
                    // Every keystroke is tried. Text that does not convert, such as an empty box
                    // or a lone minus sign for a number, throws and is ignored, so the layers keep
                    // their last value until the text reads again.
                    SetAll(property, (T)Convert.ChangeType(box.Text, typeof(T), CultureInfo.CurrentCulture));
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
            };
            AddRow(page, label, box);
        }

        private static TableLayoutPanel AddPage(TabControl tabs, string text)
        {
            // Two columns: a label beside its control, or one control spanning both through
            // AddRow.
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(8) };
            TabPage page = new TabPage(text);
            page.Controls.Add(table);
            tabs.TabPages.Add(page);
            return table;
        }

        private static void AddRow(TableLayoutPanel page, string label, Control control)
        {
            // The text label goes in the first column and its control in the second.
            AddRow(page, new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, control);
        }

        /// <summary>
        /// A row of one or two controls; one alone spans both columns.
        /// </summary>
        private static void AddRow(TableLayoutPanel page, Control first, Control second)
        {
            page.Controls.Add(first);
            if (second != null)
            {
                page.Controls.Add(second);
            }
            else
            {
                page.SetColumnSpan(first, 2);
            }
        }
    }
}
