/*
 * A singleton that reports whether the host has true-color cursors turned on. GetInstance creates
 * the one instance on first use, and the private constructors stop other code from making more.
 */
using System.Runtime.InteropServices;

using TeltaTro.MelsaNex.CursorType;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Cursor
{
    public class CursorType : ICursorType
    {
        private CursorType(CursorType source)
        {
        }

        private CursorType()
        {
        }

        unsafe public static CursorType GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new CursorType();
            }
            return m_instance;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public virtual bool GetTrueColorCursorVal()
        {
           // Only a native result of exactly 1 counts as true; every other value gives false.
           return   Module1.GetTrueColorCursors() == 1 ? true : false;
        }

         static CursorType m_instance;
        }
      }
