/*
 * Wraps a native CSYS block behind the coordinate-system interfaces. Each factory method allocates
 * 880 bytes through Module1.@new, initializes them with a Module1 routine, and returns a wrapper,
 * or null if allocation fails. A wrapper owns its block by default and frees it in Dispose.
 * SetUnManagedInternal swaps in another pointer with an explicit ownership flag, freeing the old
 * block first when it was owned.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    public class mCoordSys: ICoordSysFactory, ICoordSys, IDisposable
    {
        /// <summary>
        /// Frees the block only when this wrapper owns it. The pointer is then nulled so a second
        /// call does nothing.
        /// </summary>
        unsafe private void DestroyInternal()
        {
            if (m_pInternal != null && m_bOwnInternal == true)
            {
                Module1.delete(m_pInternal);
                m_pInternal = null;
            }
        }
       
        unsafe CSYS* m_pInternal;
        /// <summary>
        /// True for blocks created by the constructor. SetUnManagedInternal can turn ownership off
        /// so a borrowed pointer is never deleted.
        /// </summary>
        bool m_bOwnInternal = true;

        public unsafe mCoordSys(CSYS* pInternal)
        {
            m_pInternal = pInternal;            
        }

        public unsafe void* GetUnManagedInternal()
        {
            return m_pInternal;
        }

        /// <summary>
        /// The old block is deleted before the new pointer is stored. GC.KeepAlive keeps this
        /// object reachable until the swap has finished.
        /// </summary>
        public unsafe void SetUnManagedInternal(void* pInternal, [MarshalAs(UnmanagedType.U1)] bool bOwnInternal)
        {
            if (m_pInternal != null && m_bOwnInternal == true)
            {
                Module1.delete(m_pInternal);
                m_pInternal = null;
            }
            m_pInternal = (CSYS*)pInternal;
            m_bOwnInternal = bOwnInternal;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This overload borrows the pointer; the wrapper will not delete it.
        /// </summary>
        public unsafe void SetUnManagedInternal(void* pInternal)
        {
            SetUnManagedInternal(pInternal, false);
        }

        /// <summary>
        /// The factory wraps a freshly allocated block that no init routine has been run on.
        /// </summary>
        public static unsafe ICoordSysFactory InitAsFactory()
        {
            CSYS* pmCoordSys = (CSYS*)Module1.@new(880);
            if (pmCoordSys != null)
            {
                return new mCoordSys(pmCoordSys);
            }
            return null;
        }

        public static int CoordMin = -1000000000;
        public static int CoordMax = 1000000000;

        public virtual unsafe ICoordSys InitCSysAsDefaultLl()
        {
            CSYS* pmCoordSys = (CSYS*)Module1.@new(880);
            if (pmCoordSys != null)
            {
                Module1.InitCSYSAsDefaultLL(pmCoordSys);
                return new mCoordSys(pmCoordSys);
            }
            return null;
        }

        public virtual unsafe ICoordSys InitNoOpCSys()
        {
            CSYS* pmCoordSys = (CSYS*)Module1.@new(880);
            if (pmCoordSys != null)
            {
                Module1.InitNoOpCSYS(pmCoordSys);
                return new mCoordSys(pmCoordSys);
            }
            return null;
        }

        public virtual unsafe ICoordSys InitCSysFromMapBasicString(string pchMbString)
        {
            mCoordSys csys = null;
            CSYS* pmCoordSys;
            sbyte* cMapCsysString;
            // One extra byte is allocated for the string terminator. The temporary buffer is
            // deleted on every path once the CSYS has been built or its allocation has failed.
            int len = pchMbString.Length + 1;
            cMapCsysString = (sbyte*)Module1.@new((uint)len);
            InteropUtility.StringToChar(pchMbString, cMapCsysString, (uint)len, true);

            pmCoordSys = (CSYS*)Module1.@new(880);
            if (pmCoordSys != null)
            {                    
                Module1.StringToCSYS(pmCoordSys, cMapCsysString, 1);
                csys = new mCoordSys(pmCoordSys);
            }
            Module1.delete((void*)cMapCsysString);
            return csys;
        }

        public virtual unsafe ICoordSys InitCSysFromEpsgCode(int code)
        {
            CSYS* pmCoordSys = (CSYS*)Module1.@new(880);
            if (pmCoordSys != null)
            {                   
                // The integer code is passed straight to POSCToCSYS, which fills the new block.
                Module1.POSCToCSYS((int)code, pmCoordSys);
                return new mCoordSys(pmCoordSys);
            }
            return null;
        }

        /// <summary>
        /// The disposing flag is not consulted; the native block is released the same way on every
        /// call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {            
            DestroyInternal();
        }

        /// <summary>
        /// Frees the native block and tells the runtime no finalization is needed for this object.
        /// </summary>
        public void Dispose()
        {           
            this.Dispose(true);            
            GC.SuppressFinalize(this);
        }
    }
}
