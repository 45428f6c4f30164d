using System;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Controls.Layout;

namespace TeltaTro.MelsaNex.Interop
{
    public class LayoutProvider 
    {        
        public LayoutProvider()
        {
        }

        /// <summary>
        /// Returns false and leaves the text unchanged when either argument is null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public virtual bool SetTextFrameString(TextFrameControl textFrame,  sbyte* pString)
        {
            bool bRet = false;
            if (textFrame != null && pString != null)
            {
                // Reads a null-terminated byte string using the system default code page.
                String str = new String(pString);
                textFrame.Text = str;
                bRet = true;
            }

            return bRet;
        }
    }
}
