using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// One row of a browser's table: its values, reached by the grid's bindings as [column], in
    /// the column order of the provider. Edits are kept until EndEdit writes the changed cells to
    /// the host. The grid can't create a row itself, so it shows no new-row placeholder.
    /// </summary>
    public class TeltaTroRow : IEditableObject, INotifyPropertyChanged, IDisposable
    {
        private readonly uint _hDoc;
        private readonly IList<int> _tableColumns;
        private readonly IList<ALLTYPE_TYPE> _types;
        private object[] _values;
        private object[] _valuesBeforeEdit;

        /// <param name="hDoc">The host's browser document</param>
        /// <param name="rowId">Position of the row in the document, from 1</param>
        /// <param name="tableColumns">The table column of each column</param>
        /// <param name="types">The host type of each column</param>
        internal TeltaTroRow(uint hDoc, int rowId, IList<int> tableColumns, IList<ALLTYPE_TYPE> types)
        {
            _hDoc = hDoc;
            RowId = rowId;
            _tableColumns = tableColumns;
            _types = types;
            _values = new object[tableColumns.Count];
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int RowId { get; private set; }

        /// <summary>
        /// False for a row the host has deleted.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// True while the grid shows the row.
        /// </summary>
        public bool IsBound { get; set; }

        /// <summary>
        /// True when the row may no longer match the host.
        /// </summary>
        public bool IsStale { get; set; }

        public bool IsInEdit
        {
            get { return _valuesBeforeEdit != null; }
        }

        /// <summary>
        /// A value set is converted to the column's type; text that doesn't convert throws and
        /// leaves the value as it was.
        /// </summary>
        public object this[int column]
        {
            get
            {
                return _values[column];
            }
            set
            {
                Type type = AlltypeWrapper.ToType(_types[column]);
                _values[column] = value == null || (value is string && type != typeof(string) && ((string)value).Length == 0)
                    ? null : Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads the row from the host.
        /// </summary>
        internal unsafe void Load()
        {
            IsValid = Module1.DataGridRowIsDeleted(_hDoc, RowId) == 0;
            for (int i = 0; i < _values.Length; i++)
            {
                ALLTYPE value;
                _values[i] = IsValid && Module1.DataGridGetValue(_hDoc, RowId, _tableColumns[i], &value) != 0
                    ? AlltypeWrapper.ToObject(&value) : null;
            }
            OnPropertyChanged();
        }

        internal void CopyFrom(TeltaTroRow source)
        {
            IsValid = source.IsValid;
            _values = (object[])source._values.Clone();
            OnPropertyChanged();
        }

        /// <summary>
        /// The value of column with its host type, as the host takes it.
        /// </summary>
        internal AlltypeWrapper CellValue(int column)
        {
            return new AlltypeWrapper(_values[column], _types[column]);
        }

        public void BeginEdit()
        {
            if (_valuesBeforeEdit == null)
            {
                _valuesBeforeEdit = (object[])_values.Clone();
            }
        }

        public void CancelEdit()
        {
            if (_valuesBeforeEdit != null)
            {
                _values = _valuesBeforeEdit;
                _valuesBeforeEdit = null;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Writes the changed cells; if the host refuses one, the row is read back from it.
        /// </summary>
        public unsafe void EndEdit()
        {
            if (_valuesBeforeEdit == null)
            {
                return;
            }
            bool written = true;
            for (int i = 0; i < _values.Length; i++)
            {
                if (!Equals(_values[i], _valuesBeforeEdit[i]))
                {
                    ALLTYPE value;
                    CellValue(i).GetValue(&value);
                    written &= Module1.DataGridSetValue(_hDoc, RowId, _tableColumns[i], &value) != 0;
                }
            }
            _valuesBeforeEdit = null;
            if (!written)
            {
                Load();
            }
        }

        /// <summary>
        /// Lets go of the bindings listening to the row.
        /// </summary>
        public void Dispose()
        {
            PropertyChanged = null;
            IsBound = false;
        }

        private void OnPropertyChanged()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Item[]"));
            }
        }
    }
}
