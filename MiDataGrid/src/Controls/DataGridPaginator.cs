using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// Custom paginator that is used to paginate a data grid.
    /// </summary>
    public class DataGridPaginator : DocumentPaginator
    {
        /// <summary>
        /// Number of rows that fit on one page.
        /// </summary>
        private int _rowsPerPage;

        /// <summary>
        /// Size of the data grid when it is paginated to fit onto coulmns
        /// and rows.
        /// </summary>
        private Size _datagridPrintSize;

        /// <summary>
        /// Allowable printer area.
        /// </summary>
        private Size _pageSize;

        /// <summary>
        /// DataGridControl to be paginated onto one or more pages.
        /// </summary>
        private readonly DataGrid _dataGrid;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataGrid">Data grid to be paginated.</param>
        /// <param name="datagridPrintSize">The size of the data grid after 
        /// it has been paginated to include only full columns and rows that can fit within the 
        /// pageMediaSize.
        /// </param>
        /// <param name="pageMediaSize">Size of all pages.</param>
        public DataGridPaginator(DataGrid dataGrid, Size datagridPrintSize, PageMediaSize pageMediaSize)
        {
            // The grid is stored, not copied. GetPage measures and arranges this same instance on
            // every call.
            _dataGrid = dataGrid;

            _datagridPrintSize = datagridPrintSize;

            // Width and Height are nullable. If either is missing, PageSize stays 0 x 0.
            if (pageMediaSize.Width != null && pageMediaSize.Height != null)
                PageSize = new Size(pageMediaSize.Width.Value, pageMediaSize.Height.Value);
        }

        /// <summary>
        /// Get the document page (aka printable area for this printer) for the requested page.
        /// </summary>
        /// <param name="pageNumber">The zero-based page number of the document page that 
        /// is needed.</param>
        /// <returns>The System.Windows.Documents.DocumentPage for the specified pageNumber.</returns>
        public override DocumentPage GetPage(int pageNumber)
        {
            //Setting up the dataGrid so it can be rendered into the print enclosure.

            //Create a copy of the PageSize.
            Size size = PageSize;

            // Lays the grid out at the smaller of the page size and the print size on each axis.
            // Example: page 816 x 1056 and print size 900 x 400 give 816 x 400.
            size.Width = Math.Min(size.Width, _datagridPrintSize.Width);
            size.Height = Math.Min(size.Height, _datagridPrintSize.Height);

            //then measure the _dataGrid so we we can resize based on the print surface constraints 
            //rather than using the viewport constraints on the display.
            _dataGrid.Measure(size);

            // The arrange will allow us to change the data grid to accommodate what was determined outside of this
            // method, as the Measure and Arrange does the needed refresh.
            _dataGrid.Arrange(new Rect(new Point(0, 0), size));

            //Return the current printing page.
            DocumentPage
                documentPage = new DocumentPage(_dataGrid, _pageSize, new Rect(),
                                                new Rect(0, 0, _datagridPrintSize.Width, _datagridPrintSize.Height));
            // The bleed box is the empty Rect. The content box is the full print size, even where
            // it exceeds the page.
            return documentPage;
        }

        /// <summary>
        /// True if PageCount is valid. If PageCount requires a full formatting of the source in order to be determined, 
        /// this property should return false until PageCount is determined.
        /// </summary>
        public override bool IsPageCountValid
        {
            // Always true, because the page count is fixed.
            get { return true; }
        }

        /// <summary>
        /// PageCount is the total number of pages.
        /// For our purposes this is always 1 as this paginator doesn't know how many rows or columns will be displayed.
        /// </summary>
        public override int PageCount
        {
            get
            {
                // With exactly one page reported, the writer asks only for page 0, and GetPage
                // does not read pageNumber.
                return 1;
            }
        }

        /// <summary>
        /// Get or set the document page size.
        /// The size (in device independent pixels, where 1/96 inch = one pixel)
        /// to produce the current layout for.
        /// </summary>
        public sealed override Size PageSize
        {
            get
            {
                return _pageSize;
            }

            set
            {
                _pageSize = value;

                // Keeps _rowsPerPage in step with every page size assignment, including the one in
                // the constructor.
                _rowsPerPage = DataGridPage.RowsPerPage(PageSize.Height);
            }
        }

        /// <summary>
        /// Gets the document limit Source.
        /// </summary>
        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }
    }
}
