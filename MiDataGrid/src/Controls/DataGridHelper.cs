/*
 * Prepares off-screen copies of a DataGridControl for printing and bitmap export.
 * CreateSizeScrollClone drives the work. It clones the grid, strips interactive visuals with
 * PrepareForPrintOrExport and forces synchronous layout with ResizeDataGridControl. It then copies
 * the original's scroll position and uses CalculateSize to shrink the clone to the whole columns
 * and rows that fit the requested area, before fixing column widths. Clone or scroll-sync failures
 * surface as ApplicationException for callers to catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TeltaTro.MelsaNex.Controls
{
    internal static class DataGridHelper
    {
        //removes scrollbars
        //Boders visible when printing and exporting grid
        internal static void PrepareForPrintOrExport(DataGridControl dataGridControl)
        {
            // Turns off selection visuals, scrollbars and the row header so output shows only
            // cells; FindResource throws if the DGRowStyle key is not in the grid's resource
            // scope.
            dataGridControl.ShowSelectionHighlighting = false;
            dataGridControl.dataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
            dataGridControl.dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            dataGridControl.dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            dataGridControl.dataGrid.RowHeaderWidth = 0;
            dataGridControl.dataGrid.RowStyle = (Style)dataGridControl.dataGrid.FindResource("DGRowStyle");
            dataGridControl.dataGrid.BorderThickness = new Thickness(2);
        }


        internal static void ResizeDataGridControl(DataGridControl dataGridControl, double width, double height)
        {
            // Sets explicit sizes on both the outer control and its inner grid, then measures,
            // arranges and updates each in turn so ActualWidth, ActualHeight and realized row and
            // header containers reflect the new size at once rather than after the next layout
            // pass.
            dataGridControl.Width = width;
            dataGridControl.Height = height;

            dataGridControl.dataGrid.Width = width;
            dataGridControl.dataGrid.Height = height;

            dataGridControl.Measure(new Size(width, height));
            dataGridControl.Arrange(new Rect(0, 0, width, height));
            dataGridControl.UpdateLayout();

            dataGridControl.dataGrid.Measure(new Size(width, height));
            dataGridControl.dataGrid.Arrange(new Rect(0, 0, width, height));
            dataGridControl.dataGrid.UpdateLayout();
        }

        /// <summary>
        /// Fills size with the extent of the columns from hOffset and rows from vOffset that fit
        /// within maxWidth by maxHeight; size is zeroed first, so a missing header presenter yields
        /// 0 by 0 and returns hOffset.
        /// </summary>
        internal static int CalculateSize(DataGrid datagrid, double maxWidth, double maxHeight, int hOffset, int vOffset, ref Size size)
        {
            size.Width = 0;
            size.Height = 0;
            int endColIndex = hOffset;
            double prevWidth = 0;
            double prevHeight = 0;

            // Add any data grid margins and borders to calculated size.
            prevWidth += datagrid.Margin.Left;
            prevWidth += datagrid.BorderThickness.Left + datagrid.BorderThickness.Right;
            prevWidth += datagrid.RowHeaderActualWidth;

            DataGridColumnHeadersPresenter header = MIVisualTreeHelper.FindChild<DataGridColumnHeadersPresenter>(datagrid);
            if (header == null)
            {
                return endColIndex;
            }

            // Go through column headers for widths.
            int colIndex;
            for (colIndex = hOffset; colIndex < header.Items.Count; colIndex++)
            {
                // ContainerFromIndex returns null for columns that are not generated; those and
                // collapsed headers are skipped without ending the loop.
                DataGridColumnHeader headerItem = (DataGridColumnHeader)header.ItemContainerGenerator.ContainerFromIndex(colIndex);
                {

                    if (headerItem != null && headerItem.Visibility == Visibility.Visible)
                    {
                        double headerWidth = headerItem.Column.Width.DisplayValue;
                        // Strict comparison: with 4 of overhead, maxWidth 300 and columns 100,
                        // 100, 120 from hOffset 0, width reaches 104 and 204, then 324 fails, so
                        // endColIndex is 2 and width stays 204.
                        if (prevWidth + headerWidth < maxWidth)
                        {
                            prevWidth += headerWidth;
                        }
                        else
                        {
                            // A first column wider than the area is clamped to maxWidth so it
                            // still gets the whole width.
                            if (colIndex == hOffset)
                            {
                                prevWidth = maxWidth;
                                endColIndex = colIndex;
                            }
                            else
                            {
                                endColIndex = colIndex;
                            }
                            break;
                        }
                    }
                }
            }
            // When every column fits, the loop ends without break and endColIndex becomes the last
            // column, whereas a break leaves it at the first column that did not fit.
            if (colIndex >= header.Items.Count)
            {
                endColIndex = header.Items.Count - 1;
            }
            size.Width = prevWidth;

            prevHeight += header.ActualHeight;

            // Add any data grid margins and borders to calculated size.
            prevHeight += datagrid.BorderThickness.Top + datagrid.BorderThickness.Bottom;

            double rowHeight;
            int rowIndex;
            // The row at vOffset is added whenever it is realized and visible, even if taller than
            // maxHeight; later rows are added only while the total stays below maxHeight, and
            // unrealized rows are skipped.
            for (rowIndex = vOffset; rowIndex < datagrid.Items.Count; rowIndex++)
            {
                DataGridRow row = (DataGridRow)datagrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
                if (row != null && row.Visibility == Visibility.Visible)
                {
                    rowHeight = row.ActualHeight;
                    if (rowIndex == vOffset)
                    {
                        prevHeight += rowHeight;
                    }
                    else if (prevHeight + rowHeight < maxHeight)
                    {
                        prevHeight += rowHeight;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            
            size.Height = prevHeight;
            return endColIndex;
        }

        /// <summary>
        /// Clones a Datagrid and sets same horizontal and vertical offsets
        /// </summary>
        /// <param name="original">Original datagrid</param>
        /// <param name="width">Width of cloned datagrid</param>
        /// <param name="height">Height of cloned datagrid</param>
        /// <param name="size">Calculated size of the cloned datagrid</param>
        /// <returns></returns>
        internal static DataGridControl CreateSizeScrollClone(DataGridControl original, double width, double height, out Size size)
        {
            DataGridControl clone = original.Clone();

            if (clone == null)
                throw new ApplicationException();

            size = new Size(width, height);

            PrepareForPrintOrExport(clone);
            ResizeDataGridControl(clone, width, 10);

            ScrollViewer g_scroller = MIVisualTreeHelper.FindChild<ScrollViewer>(clone.dataGrid);

            // Set the actual scroll viewer.
            if (g_scroller != null)
            {
                // Copies the original's content offsets so the clone starts at the same scroll
                // position; if either ScrollViewer is not found, the clone keeps its default
                // offsets.
                ScrollViewer scrollviewer = MIVisualTreeHelper.FindChild<ScrollViewer>(original.dataGrid);
                if (scrollviewer != null)
                {
                    g_scroller.ScrollToVerticalOffset(scrollviewer.ContentVerticalOffset);
                    g_scroller.ScrollToHorizontalOffset(scrollviewer.ContentHorizontalOffset);
                }
            }

            ResizeDataGridControl(clone, width, height);
            double ignorH = 0;
            if (!clone.ScrollToSameView(clone, original, out ignorH))
                throw new ApplicationException();

            // ColumnDisplayIndex becomes the first column and ignorH, truncated to int, the first
            // row; size is overwritten with the fitted extent, and the clone is then resized to it
            // and re-synced.
            CalculateSize(clone.dataGrid, width, height, original.ColumnDisplayIndex, (int)ignorH, ref size);

            ResizeDataGridControl(clone, size.Width, size.Height);

            if (!clone.ScrollToSameView(clone, original, out ignorH))
                throw new ApplicationException();

            LockGridColumnWidths(clone.dataGrid.Columns);

            return clone;
        }

        private static void LockGridColumnWidths(IEnumerable<DataGridColumn> columns)
        {
            if (columns == null)
                throw new ArgumentNullException("columns");

            foreach (var column in columns)
            {
                // Replaces each width with a fixed pixel length equal to its current display
                // value, so star or auto sizing no longer redistributes space when the clone is
                // later resized or transformed.
                column.Width = (DataGridLength) ((double) column.Width.DisplayValue);
            }
        }

        internal static bool WPFPixelsEqual(double val1, double val2)
        {
            // Rounds both to 10 decimal places before comparing, so 0.1 + 0.2 and 0.3 count as
            // equal.
            return Math.Round(val1, 10) == Math.Round(val2, 10);
        }
    }
}
