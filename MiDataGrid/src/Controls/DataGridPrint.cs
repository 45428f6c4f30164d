/*
 * Prints a DataGridControl as XPS to a printer chosen by name and configured by a native DEVMODE
 * buffer. Print turns the buffer into a PrintTicket, opens the queue and an XpsDocumentWriter, and
 * clones the grid with DataGridHelper.CreateSizeScrollClone. The clone gets a render transform for
 * margins and any shrink-to-fit scale. It is written either inside one FixedPage in a
 * FixedDocument or through DataGridPaginator using its inner DataGrid. ApplicationException and
 * PrintSystemException become a false result.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Xps;
using System.Printing;
using System.Printing.Interop;

namespace TeltaTro.MelsaNex.Controls
{
    public class DataGridPrint
    {
        /// <summary>
        /// Prints the rows and columns to the output type.
        /// CURRENTLY ONLY SUPPORTS XPS OUTPUT TYPE.
        /// </summary>
        public static bool Print(IDataGridView dgv, int numRecords, string strPrinterName, IntPtr pDevMode, int nDevModeSize, Thickness margins, Size printSize, string strDocumentName, bool bPrintToSinglePage)
        {
            bool status;
            DataGridControl dataGrid = dgv as DataGridControl;
            try
            {
                // A view that is not a DataGridControl reaches the ApplicationException handler
                // and Print returns false.
                if (dataGrid == null)
                    throw new ApplicationException();

                // Copies nDevModeSize bytes of the native DEVMODE buffer into managed memory, so
                // pDevMode must point to at least that many readable bytes.
                byte[] pdMode = new byte[nDevModeSize];
                Marshal.Copy(pDevMode, pdMode, 0, nDevModeSize);

                PrintQueue printQueue = GetPrintQueue(strPrinterName);
                var conv = new PrintTicketConverter(strPrinterName, PrintTicketConverter.MaxPrintSchemaVersion);

                PrintTicket pt = conv.ConvertDevModeToPrintTicket(pdMode);
                printQueue.CurrentJobSettings.Description = strDocumentName;

                XpsDocumentWriter xpsdw = PrintQueue.CreateXpsDocumentWriter(printQueue);


                //------------------------------------

                double displayOffsetX = dataGrid.dataGrid.ActualWidth;
                double displayOffsetY = dataGrid.dataGrid.ActualHeight;

                Size size;
                // The clone starts from the on-screen size of the inner grid; size receives the
                // fitted extent of whole rows and columns, which the paginator uses as its content
                // box.
                DataGridControl clone = DataGridHelper.CreateSizeScrollClone(dataGrid, displayOffsetX,
                                                                             displayOffsetY, out size);
                var tt = new TranslateTransform(margins.Left, margins.Top);

                // Clone is the DataGrid Control that will be printed
                // We need to resize it to fit the printer space.
                bool scaled = (clone.ActualWidth > printSize.Width || clone.ActualHeight > printSize.Height);

                // Only a clone larger than printSize in either dimension is shrunk; smaller grids
                // print at their own size.
                if (scaled)
                {
                    // One factor for both axes keeps the aspect ratio: a 1000 by 500 clone on an
                    // 800 by 600 area gives min(0.8, 1.2) = 0.8, printing at 800 by 400.
                    double scale = Math.Min(printSize.Width / clone.ActualWidth,
                        printSize.Height / clone.ActualHeight);

                    var scaleTransform = new ScaleTransform(scale, scale);
                    var group = new TransformGroup();
                    group.Children.Add(scaleTransform);
                    // TransformGroup applies children in order, so the grid is scaled first and
                    // then moved by the margins, which stay unscaled.
                    group.Children.Add(tt);
                    clone.RenderTransform = group;
                }
                else
                {
                    clone.RenderTransform = tt;
                }

                if (bPrintToSinglePage)
                {
                    // Print to Single Page
                    //Make sure everything is aware of the new grid size.
                    clone.UpdateLayout();
                    clone.dataGrid.UpdateLayout();

                    status = PrintDataGridToSinglePage(clone, pt, xpsdw);
                }
                else
                {
                    // Print Multi-"Page"
                    var paginator = new DataGridPaginator(clone.dataGrid, size, pt.PageMediaSize);
                    // The constructor set PageSize from the media size as given; this swaps it for
                    // landscape tickets, and the setter recomputes rows per page.
                    paginator.PageSize = GetPageSize(pt, paginator.PageSize);
                    // The paginator reports a PageCount of 1, so the writer asks for a single page
                    // holding the clone's inner grid.
                    xpsdw.Write(paginator, pt);

                    status = true;
                }

                clone.Deinitialize();
            }
            catch (ApplicationException)
            {
                status = false;
            }
            catch (PrintSystemException)
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Print DataGrid To a Single Page
        /// </summary>
        /// <param name="uiElement">clone of the original DataGrid</param>
        /// <param name="pt"></param>
        /// <param name="xpsdw"></param>
        /// <returns></returns>
        private static bool PrintDataGridToSinglePage(UIElement uiElement, PrintTicket pt, SerializerWriter xpsdw)
        {
            FixedDocument fixedDocument = CreateFixedDocument(uiElement, pt);
            xpsdw.Write(fixedDocument, pt);
            return true;
        }

        private static PrintQueue GetPrintQueue(string strPrinterName)
        {
            PrintQueue printQueue;
            // A null or empty name selects the local print server's default queue.
            if (string.IsNullOrEmpty(strPrinterName))
            {
                var localPrintServer = new LocalPrintServer();
                return localPrintServer.DefaultPrintQueue;
            }
            // A name such as \\host\queue is split at the first backslash after the leading pair:
            // IndexOf from 2 gives 6, so the server is \\host and the queue is queue; with no such
            // backslash IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
            if (strPrinterName.StartsWith(@"\\"))
            {
                int nIndex = strPrinterName.IndexOf(@"\", 2);
                string printerSeverName = strPrinterName.Substring(0, nIndex);
                var printServer = new PrintServer(printerSeverName);
                string printQueueName = strPrinterName.Substring(nIndex + 1);
                printQueue = printServer.GetPrintQueue(printQueueName);
            }
            else
            {
                var localPrintServer = new LocalPrintServer();
                printQueue = localPrintServer.GetPrintQueue(strPrinterName);
            }

            return printQueue;
        }

        private static FixedDocument CreateFixedDocument(System.Windows.UIElement uiElement, PrintTicket pt)
        {
            // Returns null when the ticket carries no complete media size.
            if (pt == null || pt.PageMediaSize == null || pt.PageMediaSize.Width == null ||
                pt.PageMediaSize.Height == null)
                return null;

            var fixedDocument = new FixedDocument();

            // The document's page size uses the media size as given, while CreateFixedPage swaps
            // it for landscape.
            fixedDocument.DocumentPaginator.PageSize
                                = new Size((double)pt.PageMediaSize.Width,
                                           (double)pt.PageMediaSize.Height);

            var pageContent = new PageContent();
            FixedPage fixedPage = CreateFixedPage(uiElement, pt);
            
            ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
            fixedDocument.Pages.Add(pageContent);

            return fixedDocument;
        }

        private static FixedPage CreateFixedPage(UIElement uiElement, PrintTicket pt)
        {
            if(pt == null || pt.PageMediaSize == null || pt.PageMediaSize.Width == null ||
                pt.PageMediaSize.Height == null)
                return null;

            var fixedPage = new FixedPage();

            Size size = GetPageSize(pt, new Size((double) pt.PageMediaSize.Width, (double) pt.PageMediaSize.Height));

            fixedPage.Width = size.Width;
            fixedPage.Height = size.Height;

            // Adding the clone makes the page its parent; measure, arrange and UpdateLayout then
            // lay it out at the page size before the writer serializes it.
            fixedPage.Children.Add(uiElement);
            fixedPage.Measure(size);
            fixedPage.Arrange(new Rect(new Point(), size));
            fixedPage.UpdateLayout();
            return fixedPage;
        }

        private static Size GetPageSize(PrintTicket pt, Size size)
        {
            // A null orientation counts as portrait; both landscape kinds swap the dimensions, so
            // 816 by 1056 becomes 1056 by 816.
            switch (pt.PageOrientation ?? PageOrientation.Portrait)
            {
                case PageOrientation.Landscape:
                case PageOrientation.ReverseLandscape:
                    return new Size(size.Height, size.Width);

                default:
                    return new Size(size.Width, size.Height);
            }
        }
    }
}
