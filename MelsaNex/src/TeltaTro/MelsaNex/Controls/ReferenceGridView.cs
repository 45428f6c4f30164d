/*
 * A read-only grid that shows a bitmap sheet of equal-sized entries, one entry per cell, for
 * picking a single cell. InitView lays out the columns and rows, copies the bitmap from a GDI
 * handle and sets a tooltip on each cell. OnCellPainting then cuts each cell's entry out of the
 * bitmap, draws a black border around it and adds an inset blue frame on the selected cell. Column
 * headers are letters and row headers are numbers, so a cell is named like B3. The pen and bitmap
 * belong to the grid and are released on disposal, together with the rows and columns.
 */
namespace TeltaTro.MelsaNex.Controls
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [DefaultMember("Item")]
    internal partial class ReferenceGridView : DataGridView
    {
        private int m_numItems;
        private int m_margin;
        private int m_highlight;
        private int m_width;
        private int m_height;
        private Bitmap m_bitmap;
        private Pen m_pen;

        public ReferenceGridView()
        {
            this.m_numItems = 0;
            this.m_margin = 0;
            this.m_highlight = 0;
            this.m_width = 0;
            this.m_height = 0;
            this.m_bitmap = null;
            this.m_pen = null;
            // If creating the pen throws, the half-built control is disposed before the exception
            // leaves the constructor.
            bool constructed = false;
            try
            {
                this.m_pen = new Pen(Color.Black, 3f);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Fields are set to null after disposal, so a repeated call disposes nothing a second
        /// time.
        /// </summary>
        private void ReleaseResources()
        {
            IDisposable disposable;
            IDisposable disposable2 = this.m_bitmap;
            if (disposable2 != null)
            {
                disposable2.Dispose();
            }
            this.m_bitmap = null;
            disposable = this.m_pen;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            this.m_pen = null;
            base.Columns.Clear();
            base.Rows.Clear();
        }

        public unsafe bool InitView(HBITMAP__* hBMP, int numItems, int numCols, int numRows, int cellWidth, int cellHeight, int margin, int highlight)
        {
            bool flag = false;
            // Short-circuit: a failed layout skips loading the bitmap, and tooltips are set only
            // when both steps succeed.
            if (this.InitDimensions(cellWidth, cellHeight, numCols, numRows) && this.InitBitmap(hBMP, numItems, margin, highlight))
            {
                this.InitToolTipText();
                flag = true;
            }
            return flag;
        }

        public void SelectCell(int col, int row)
        {
            // A column or row past the grid is ignored; setting CurrentCell selects the cell and
            // raises CurrentCellChanged.
            if ((col < base.ColumnCount) && (row < base.RowCount))
            {
                DataGridViewCell cell = this[col, row];
                base.CurrentCell = cell;
            }
        }

        protected virtual void SetPropertyDefaults()
        {
            base.ColumnHeadersVisible = true;
            base.RowHeadersVisible = true;
            this.ReadOnly = true;
            base.AllowUserToAddRows = false;
            base.AllowUserToDeleteRows = false;
            base.AllowUserToOrderColumns = false;
            base.AllowUserToResizeColumns = false;
            base.AllowUserToResizeRows = false;
            base.SelectionMode = DataGridViewSelectionMode.CellSelect;
            base.MultiSelect = false;
            base.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            base.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            base.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            base.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            base.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            base.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            base.RowHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            Point point = new Point(0, 0);
            this.Location = point;
            // Fills the host form and applies the read-only, single-cell selection settings.
            this.Dock = DockStyle.Fill;
            this.SetPropertyDefaults();
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            // Header cells, and any cell while no bitmap is loaded, keep the default painting.
            if (((e.ColumnIndex != -1) && (e.RowIndex != -1)) && (this.m_bitmap != null))
            {
                Rectangle destRect;
                int highlight = this.m_highlight;
                // Each entry sits after the margin, with highlight pixels before it. Example:
                // width 32, highlight 2, margin 4 and column 3 give 3*34+4+2 = 108.
                int srcX = ((e.ColumnIndex * (this.m_width + highlight)) + this.m_margin) + highlight;
                highlight = this.m_highlight;
                int srcY = ((e.RowIndex * (this.m_height + highlight)) + this.m_margin) + highlight;
                Rectangle cellBounds = e.CellBounds;
                destRect = new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width, cellBounds.Height);
                Rectangle srcRect = new Rectangle(srcX, srcY, this.m_width, this.m_height);
                e.Graphics.DrawImage(this.m_bitmap, destRect, srcRect, GraphicsUnit.Pixel);
                // The single pen is reset on every paint because the selection frame below changes
                // its colour and width.
                this.m_pen.Color = Color.Black;
                this.m_pen.Width = 1f;
                e.Graphics.DrawRectangle(this.m_pen, destRect);
                if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None)
                {
                    // Shrinks the rectangle by one pixel on each side before the 3-pixel blue
                    // frame is drawn.
                    destRect.X++;
                    destRect.Y++;
                    destRect.Width -= 2;
                    destRect.Height -= 2;
                    this.m_pen.Color = Color.Blue;
                    this.m_pen.Width = 3f;
                    e.Graphics.DrawRectangle(this.m_pen, destRect);
                }
                // Marks the cell as painted, so the grid draws nothing over the image.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lays out numCols columns named A, B, ... and numRows rows numbered from 1, each cell
        /// cellWidth by cellHeight, the size of an entry in the bitmap. False for an empty grid.
        /// </summary>
        protected virtual bool InitDimensions(int cellWidth, int cellHeight, int numCols, int numRows)
        {
            // The size is stored and the old rows and columns are cleared even when the call then
            // fails.
            this.m_width = cellWidth;
            this.m_height = cellHeight;
            base.Rows.Clear();
            base.Columns.Clear();
            if ((numCols <= 0) || (numRows <= 0))
            {
                return false;
            }
            for (int j = 0; j < numCols; j++)
            {
                string name = string.Empty;
                // Bijective base 26: n = j + 1 maps 1 to A, 26 to Z and 28 to AB. For 28, (27 %
                // 26) gives B, then n = 27 / 26 = 1 gives A.
                for (int n = j + 1; n > 0; n = (n - 1) / 26)
                {
                    name = (char)('A' + ((n - 1) % 26)) + name;
                }
                // Columns.Add returns the new column's index, which is used here to set its width.
                base.Columns[base.Columns.Add(name, name)].Width = cellWidth;
            }
            base.Rows.Add(numRows);
            for (int i = 0; i < numRows; i++)
            {
                base.Rows[i].Height = cellHeight;
                base.Rows[i].HeaderCell.Value = (i + 1).ToString();
            }
            return true;
        }

        protected virtual unsafe bool InitBitmap(HBITMAP__* hBMP, int numItems, int margin, int highlight)
        {
            this.m_numItems = numItems;
            this.m_margin = margin;
            this.m_highlight = highlight;
            Bitmap bitmap = this.m_bitmap;
            if (bitmap != null)
            {
                bitmap.Dispose();
                this.m_bitmap = null;
            }
            // The Bitmap is built from the handle as a separate object, and the handle itself is
            // not released here. A null handle leaves no bitmap, and the call returns false.
            if (hBMP != null)
            {
                IntPtr hbitmap = new IntPtr(hBMP);
                this.m_bitmap = Image.FromHbitmap(hbitmap);
            }
            else
            {
                this.m_bitmap = null;
            }
            return (this.m_bitmap != null);
        }

        protected virtual void InitToolTipText()
        {
            this.ShowCellToolTips = true;
            for (int i = 0; i < base.RowCount; i++)
            {
                for (int j = 0; j < base.ColumnCount; j++)
                {
                    DataGridViewCell cell = this[j, i];
                    // The tooltip is the column name followed by the row number, as in B3.
                    string str = string.Format("{0}{1}", base.Columns[j].Name, base.Rows[i].HeaderCell.Value);
                    cell.ToolTipText = str;
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // ReleaseResources runs first, and the base disposal runs even if it throws.
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
