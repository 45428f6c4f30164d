namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The PDF library the host prints PDF files with: started once for all who ask for it and
    /// ended when the last of them is done.
    /// </summary>
    public class AmyuniWrapper
    {
        private static int s_users;
        private static int s_hDriver;

        /// <summary>
        /// False when the library can't be started.
        /// </summary>
        public static bool InitPdfLibrary()
        {
            if (s_users == 0)
            {
                s_hDriver = Module1.PdfDriverInit();
                if (s_hDriver == 0)
                {
                    return false;
                }
            }
            s_users++;
            return true;
        }

        public static void TermPdfLibrary()
        {
            if (s_users > 0 && --s_users == 0)
            {
                Module1.PdfDriverEnd(s_hDriver);
                s_hDriver = 0;
            }
        }
    }
}
