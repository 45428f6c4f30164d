/*
 * Hosts a ReferenceGridView in a tool window kept off the taskbar and runs it as a modal picker
 * that returns the chosen column and row through pointers. getHostForm creates the form on first
 * use, and getReferenceGrid adds the grid as the form's only control. InitReferenceGrid must
 * therefore run before ShowReferenceGridView, which otherwise finds no form and returns false. The
 * grid's events record the current cell in m_selectedCol and m_selectedRow and close the form with
 * OK or Cancel. ShowReferenceGridView reads those fields back after the modal loop ends.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    using TeltaTro.MelsaNex.Controls;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class ReferenceGridViewController : DialogController, IDisposable
    {
        public static ReferenceGridViewController ptrController;
        /// <summary>
        /// Initial size of the host form, 380 by 340, set in the static constructor.
        /// </summary>
        private static Size DEFAULT_FORM_SIZE;
        private Form m_parentForm;
        /// <summary>
        /// Last cell picked in the grid; GetSelectedCell copies it out when the form closes with
        /// OK.
        /// </summary>
        private int m_selectedCol;
        private int m_selectedRow;

        public ReferenceGridViewController()
        {
            this.m_parentForm = null;
            this.m_selectedCol = 0;
            this.m_selectedRow = 0;
        }

        /// <summary>
        /// Disposing the form also disposes the grid it contains.
        /// </summary>
        private void ReleaseForm()
        {
            Form parentForm = this.m_parentForm;
            if (parentForm != null)
            {
                parentForm.Dispose();
            }
            this.m_parentForm = null;
        }

        /// <summary>
        /// Builds the form and grid on the first call, then hands layout and bitmap to the grid;
        /// returns false when either step fails.
        /// </summary>
        public unsafe bool InitReferenceGrid(HBITMAP__* hBMP, int numEntries, int numCols, int numRows, int cellWidth, int cellHeight, int margin, int highlight)
        {
            ReferenceGridView referenceGrid = this.getReferenceGrid();
            if (referenceGrid != null)
            {
                return referenceGrid.InitView(hBMP, numEntries, numCols, numRows, cellWidth, cellHeight, margin, highlight);
            }
            return false;
        }

        /// <summary>
        /// The pointers serve as both input and output. Their values preselect a cell before the
        /// form is shown, and they receive the chosen cell only when the form closes with OK; on
        /// cancel they keep their values.
        /// </summary>
        public unsafe bool ShowReferenceGridView(Point loc, int* pSelectedCol, int* pSelectedRow)
        {
            if ((pSelectedCol == null) || (pSelectedRow == null))
            {
                return false;
            }
            bool flag = false;
            Form parentForm = this.m_parentForm;
            if (parentForm != null)
            {
                // This location takes effect because getHostForm set StartPosition to Manual.
                parentForm.Location = loc;
                this.SelectCell(*pSelectedCol, *pSelectedRow);
                if (base.InvokeForm(this.m_parentForm) == DialogResult.OK)
                {
                    this.GetSelectedCell(pSelectedCol, pSelectedRow);
                    flag = true;
                }
            }
            return flag;
        }

        public void HideReferenceGridView()
        {
            Form parentForm = this.m_parentForm;
            if (parentForm != null)
            {
                parentForm.Close();
            }
        }

        /// <summary>
        /// Creates the form once and reapplies the window style on every call.
        /// </summary>
        protected virtual Form getHostForm()
        {
            if (this.m_parentForm == null)
            {
                this.m_parentForm = new Form();
                this.m_parentForm.Size = DEFAULT_FORM_SIZE;
            }
            Form parentForm = this.m_parentForm;
            if (parentForm != null)
            {
                parentForm.StartPosition = FormStartPosition.Manual;
                this.m_parentForm.ShowInTaskbar = false;
                this.m_parentForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            }
            return this.m_parentForm;
        }

        protected virtual ReferenceGridView getReferenceGrid()
        {
            ReferenceGridView view;
            Form hostForm = this.getHostForm();
            view = null;
            if (hostForm == null)
            {
                return view;
            }
            // An empty form means first use, so the grid is created and its handlers are attached
            // only once. Later calls return the existing first control, or null if that control is
            // not a ReferenceGridView.
            if (hostForm.Controls.Count == 0)
            {
                view = new ReferenceGridView();
                if (view != null)
                {
                    view.CurrentCellChanged += new EventHandler(this.rgv_CurrentCellChanged);
                    view.KeyDown += new KeyEventHandler(this.rgv_KeyDown);
                    view.CellClick += new DataGridViewCellEventHandler(this.rgv_CellClick);
                    hostForm.Controls.Add(view);
                }
                return view;
            }
            try
            {
                view = (ReferenceGridView) hostForm.Controls[0];
            }
            catch (InvalidCastException)
            {
                view = null;
            }
            return view;
        }

        protected virtual void SelectCell(int col, int row)
        {
            ReferenceGridView referenceGrid = this.getReferenceGrid();
            if (referenceGrid != null)
            {
                referenceGrid.SelectCell(col, row);
            }
        }

        /// <summary>
        /// Negative indexes are written out as 0.
        /// </summary>
        protected virtual unsafe void GetSelectedCell(int* pCol, int* pRow)
        {
            if ((pCol != null) && (pRow != null))
            {
                *pCol = (this.m_selectedCol >= 0) ? this.m_selectedCol : 0;
                *pRow = (this.m_selectedRow >= 0) ? this.m_selectedRow : 0;
            }
        }

        /// <summary>
        /// Records the cell only while it is selected, so a current cell without selection leaves
        /// the last choice in place.
        /// </summary>
        protected virtual void rgv_CurrentCellChanged(object sender, EventArgs e)
        {
            DataGridView view = null;
            try
            {
                view = (DataGridView) sender;
            }
            catch (InvalidCastException)
            {
                return;
            }
            DataGridViewCell currentCell = view.CurrentCell;
            if ((currentCell != null) && currentCell.Selected)
            {
                this.m_selectedCol = currentCell.ColumnIndex;
                this.m_selectedRow = currentCell.RowIndex;
            }
        }

        /// <summary>
        /// Navigation keys are left to the grid, and F1 held with Alt, Ctrl or Shift passes through
        /// untouched. Escape closes the form with Cancel. Any other key, plain F1 included, closes
        /// it with OK and accepts the cell last recorded.
        /// </summary>
        protected virtual void rgv_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode != Keys.F1) || (!e.Alt && !e.Control && !e.Shift))
            {
                if ((e.KeyCode != Keys.Down) && (e.KeyCode != Keys.Left) && (e.KeyCode != Keys.Right) && (e.KeyCode != Keys.Up)
                    && (e.KeyCode != Keys.Next) && (e.KeyCode != Keys.Prior) && (e.KeyCode != Keys.Home) && (e.KeyCode != Keys.End))
                {
                    if (e.KeyCode == Keys.Escape)
                    {
                        this.m_parentForm.DialogResult = DialogResult.Cancel;
                    }
                    else
                    {
                        this.m_parentForm.DialogResult = DialogResult.OK;
                    }
                    if (this.m_parentForm != null)
                    {
                        this.m_parentForm.Close();
                    }
                    e.Handled = true;
                }
            }
        }

        protected virtual void rgv_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks (index -1) are ignored. A click on a cell accepts it at once: the
            // clicked cell is the choice, as under Mono the grid selects it only after this event.
            if ((e.ColumnIndex != -1) && (e.RowIndex != -1))
            {
                this.m_selectedCol = e.ColumnIndex;
                this.m_selectedRow = e.RowIndex;
                this.m_parentForm.DialogResult = DialogResult.OK;
                if (this.m_parentForm != null)
                {
                    this.m_parentForm.Close();
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseForm();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        static ReferenceGridViewController()
        {
            ptrController = null;
            DEFAULT_FORM_SIZE = new Size(380, 340);
        }
    }
}
