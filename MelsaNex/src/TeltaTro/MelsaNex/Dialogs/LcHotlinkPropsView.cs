/*
 * Edits a table's hotlink definitions in place in the info object: a list shows each expression,
 * and the controls below edit whichever definition is selected. Every control change goes straight
 * into the selected definition through Edit. Add and Remove change the definitions list and
 * rebuild the listbox from it, so the two keep the same order, and Remove also sets the info's
 * Dirty flag.
 */
using System;
using System.Windows.Forms;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The hotlinks of a table: each one's expression, what it is launched from, whether its path
    /// is relative and whether it is on.
    /// </summary>
    public class LcHotlinkPropsView : Form
    {
        private readonly LcHotlinkPropsInfo _info;
        private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill };
        private readonly TextBox _expression = new TextBox { Width = 240 };
        private readonly ComboBox _mode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox _relative = new CheckBox { Text = "Relative path", AutoSize = true };
        private readonly CheckBox _enabled = new CheckBox { Text = "On", AutoSize = true };

        public LcHotlinkPropsView(LcHotlinkPropsInfo info, string tableName)
        {
            _info = info;
            Text = "Hotlink Options - " + tableName;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            // The choices are the HotlinkMode values in enum order, so SelectedItem is a
            // HotlinkMode and casts straight back.
            foreach (HotlinkMode mode in Enum.GetValues(typeof(HotlinkMode)))
            {
                _mode.Items.Add(mode);
            }
            Button add = new Button { Text = "Add" };
            Button remove = new Button { Text = "Remove" };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            add.Click += (sender, e) =>
            {
                _info.Definitions.Add(new HotlinkDefinition());
                // Selects the new definition, which is last.
                ShowList(_info.Definitions.Count - 1);
            };
            remove.Click += (sender, e) =>
            {
                if (_list.SelectedIndex >= 0)
                {
                    _info.Definitions.RemoveAt(_list.SelectedIndex);
                    _info.Dirty = true;
                    // The listbox still holds the old items here, so SelectedIndex is the removed
                    // position. Removing entry 2 selects entry 1, and removing entry 0 falls back
                    // to 0 through the clamp in ShowList.
                    ShowList(_list.SelectedIndex - 1);
                }
            };
            _list.SelectedIndexChanged += (sender, e) => ShowSelected();
            // Typing updates both the definition's expression and its entry in the list, so the
            // list follows the box.
            _expression.TextChanged += (sender, e) => Edit(d => _list.Items[_list.SelectedIndex] = d.Expression.Value = _expression.Text);
            _mode.SelectedIndexChanged += (sender, e) => Edit(d => d.Mode.Value = (HotlinkMode)_mode.SelectedItem);
            _relative.CheckedChanged += (sender, e) => Edit(d => d.Relative.Value = _relative.Checked);
            _enabled.CheckedChanged += (sender, e) => Edit(d => d.Enabled.Value = _enabled.Checked);
            FlowLayoutPanel edit = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            edit.Controls.AddRange(new Control[] { _expression, _mode, _relative, _enabled, add, remove, ok, cancel });
            Controls.Add(_list);
            Controls.Add(edit);
            AcceptButton = ok;
            CancelButton = cancel;
            ShowList(0);
        }

        private void ShowList(int selected)
        {
            _list.Items.Clear();
            foreach (HotlinkDefinition definition in _info.Definitions)
            {
                _list.Items.Add(definition.Expression.Value);
            }
            // Clamps into range: with no definitions Count - 1 is -1, which leaves nothing
            // selected, and ShowSelected then disables the editors.
            _list.SelectedIndex = Math.Min(Math.Max(selected, 0), _list.Items.Count - 1);
            ShowSelected();
        }

        private void ShowSelected()
        {
            HotlinkDefinition definition = _list.SelectedIndex >= 0 ? _info.Definitions[_list.SelectedIndex] : null;
            // The editors are enabled only while a definition is selected.
            _expression.Enabled = _mode.Enabled = _relative.Enabled = _enabled.Enabled = definition != null;
            if (definition != null)
            {
                // Filling the controls fires their change handlers, which write the same values
                // back into this definition.
                _expression.Text = definition.Expression.Value;
                _mode.SelectedItem = definition.Mode.Value;
                _relative.Checked = definition.Relative.Value;
                _enabled.Checked = definition.Enabled.Value;
            }
        }

        private void Edit(Action<HotlinkDefinition> change)
        {
            // An edit made with nothing selected is dropped.
            if (_list.SelectedIndex >= 0)
            {
                change(_info.Definitions[_list.SelectedIndex]);
            }
        }
    }
}
