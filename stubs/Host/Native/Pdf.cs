// The plain stand-in of the native host: the PDF printer driver it prints PDF files with. Starting
// it hands out a handle of the running driver; the stand-in keeps which are running.
using System;
using System.Collections.Generic;

internal partial class Module1
{
    internal static readonly HashSet<int> s_pdfDrivers = new HashSet<int>();
    private static int s_lastPdfDriver;

    /// <summary>
    /// Starts the driver; its handle, 0 when it can't be started.
    /// </summary>
    internal static int PdfDriverInit()
    {
        s_pdfDrivers.Add(++s_lastPdfDriver);
        Console.WriteLine("host: PDF driver {0} started", s_lastPdfDriver);
        return s_lastPdfDriver;
    }

    internal static void PdfDriverEnd(int hDriver)
    {
        if (s_pdfDrivers.Remove(hDriver))
        {
            Console.WriteLine("host: PDF driver {0} ended", hDriver);
        }
    }
}
