using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// Provides an abstract document page for print or paginate purposes.
    /// </summary>
    public class DataGridPage : UserControl
    {
        // Define page margin.
        private const int _pageMargin = 75;

        // Header row (column names) height.
        private const int _headerHeight = 25;

        // Height of each line.
        private const int _lineHeight = 20;

        // Width of each column.
        private const int _columnWidth = 140;

        // Variable properties (row number is only variable if multiple pages).
        private readonly int _currentRow;
        /// <summary>
        /// Sizes are in device-independent units. The same margin is applied on all four sides.
        /// </summary>
        private readonly int _rows;

        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="currentRow">Starting row for this page.</param>
        /// <param name="rows">Number of rows on this page.</param>
        public DataGridPage(int currentRow, int rows)
        {
            // RowsPerPage subtracts this margin twice, once for the top and once for the bottom.
            this.Margin = new Thickness(_pageMargin, _pageMargin, _pageMargin, _pageMargin);
            _currentRow = currentRow;
            _rows = rows;
        }

        /// <summary>
        /// Calculates the number of rows per page.
        /// </summary>
        /// <param name="height">Height of page, minus page margin and header height.</param>
        /// <returns>Number of rows per page</returns>
        public static int RowsPerPage(double height)
        {
            // Example: a height of 1056 gives (1056 - 150 - 25) / 20 = 44.05, floored to 44. A
            // partial row is never counted, and heights below 175 give a negative count.
            return (int)Math.Floor((height - (2 * _pageMargin) - _headerHeight) / _lineHeight);
        }

        /// <summary>
        /// Creates text using current Typeface.
        /// </summary>
        /// <param name="text">Text string to create.</param>
        /// <returns></returns>
        private static FormattedText MakeText(string text)
        {
            return new FormattedText(
                        text,
                        System.Globalization.CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight,
                        new Typeface("Tahoma"),
                        14,
                        Brushes.Black);
        }

        /// <summary>
        /// Renders the data grid page.
        /// </summary>
        /// <param name="dc">Drawing context.</param>
        protected override void OnRender(DrawingContext dc)
        {

            // The heading row is "Row Number" plus three columns, each 140 units wide.
            System.Windows.Point anchor = new Point(0, 0); ;
            dc.DrawText(MakeText("Row Number"), anchor);
            anchor.X += _columnWidth;

            // Draw the column headings
            for (int c = 1; c < 4; c++)
            {
                dc.DrawText(MakeText("Column " + c), anchor);
                anchor.X += _columnWidth;
            }

            anchor.X = 0;
            anchor.Y += _lineHeight;

            // Line.
            dc.DrawRectangle(Brushes.Black, null, new Rect(anchor, new Size(Width, 2)));
            // Leaves a 5 unit gap below the 2 unit separator line.
            anchor.Y += 5;

            Random random = new Random();

            // Draw the contents.
            for (int row = _currentRow; row < (_currentRow + _rows); row++)
            {
                // Draw the row number.
                dc.DrawText(MakeText(row.ToString()), anchor);
                anchor.X += _columnWidth;

                // Draw data columns.
                for (int c = 1; c < 4; c++)
                {
                    dc.DrawText(MakeText(random.Next().ToString()), anchor);
                    anchor.X += _columnWidth;
                }

                anchor.Y += _lineHeight;
                anchor.X = 0;
            }
        }
    }
}
