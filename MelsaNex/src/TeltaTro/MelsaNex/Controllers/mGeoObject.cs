/*
 * Wraps one native geometry object handle and answers questions about it through Module1. Every
 * query locks the handle to get a pointer, then either reads its first byte as the type code or
 * calls a native routine. It then unlocks the handle and calls GC.KeepAlive, so the wrapper stays
 * reachable until the native work is done. Type tests compare that byte with Module1.OBJECT_TYPES
 * values, and several overlap: an MIPLineObj answers true to IsPline, IsLinear and IsNodeObject.
 * Dispose routes to FreeObject, and GetUnManagedInternal exposes the raw handle to code such as
 * mGeoObjectFactory.
 */
using TeltaTro.MelsaNex.Interop;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Windows;

namespace TeltaTro.MelsaNex.Controllers
{
    public partial class mGeoObject : IGeoObject
    {
        /// <summary>
        /// Native handle; it is locked into a pointer inside each call and never left locked
        /// between calls.
        /// </summary>
        private uint m_hObj;
        private bool m_bOwnsInternal;

        public mGeoObject(uint hObj, [MarshalAs(UnmanagedType.U1)] bool bOwns)
        {
            this.m_bOwnsInternal = bOwns;
            this.m_hObj = hObj;
        }

        #region IGeoObject Members

        #region IGeoObject Members

        /// <summary>
        /// bWithinAlreadySet picks the routine that respects within flags already set on the
        /// object. bCalcCentroid goes over as 1 or 0, and any non-zero native result is reported as
        /// true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Finish([MarshalAs(UnmanagedType.U1)] bool bCalcCentroid, [MarshalAs(UnmanagedType.U1)] bool bWithinAlreadySet)
        {
            unsafe
            {
                bool ret;
                OBJECT* obj = Module1.LockMIObject(this.m_hObj);

                short result;

                if (bWithinAlreadySet)
                {
                    result = Module1.FinishObjectGeometryRespectingWithinFlags(obj, (short)(bCalcCentroid ? 1 : 0));
                }
                else
                {
                    result = Module1.FinishObjectGeometry(obj, (short)(bCalcCentroid ? 1 : 0));
                }

                // The lock is released whichever routine ran, and before the result is tested.
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);

                if (result == 0)
                {
                    ret = false;
                }
                else
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// True for MICmpdObj, MIPgnObj and MIPLineObj; every other code, including MIArcObj,
        /// MILineObj and MICollectionObj, gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsNodeObject()
        {
            unsafe
            {
                // The first byte at the locked pointer is the type code, compared after casting
                // each enum value to byte.
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal;

                switch (*lptr)
                {
                    case (byte)Module1.OBJECT_TYPES.MICmpdObj:
                    case (byte)Module1.OBJECT_TYPES.MIPgnObj:
                    case (byte)Module1.OBJECT_TYPES.MIPLineObj:
                        bVal = true;
                        break;

                    default:
                        bVal = false;
                        break;
                }

                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);

                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsArc()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MIArcObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsEllipse()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MIEllipseObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsLine()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MILineObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsPline()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MIPLineObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsEmpty()
        {
            unsafe
            {
                bool result;

                // The pointer from LockMIObject goes straight into the native test and is not used
                // after UnLockMIObject.
                short iresult = Module1.IsObjectEmpty(Module1.LockMIObject(this.m_hObj));
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);

                if (iresult != 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                return result;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsClosed()
        {
            unsafe
            {
                bool result;

                // Any non-zero native answer counts as closed.
                short iresult = Module1.ObjIsClosed(Module1.LockMIObject(this.m_hObj));
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);

                if (iresult != 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                return result;
            }
        }

        /// <summary>
        /// True for MILineObj, MIPLineObj and MIArcObj; MIPgnObj gives false here, though
        /// IsNodeObject accepts it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsLinear()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal;

                switch (*lptr)
                {
                    case (byte)Module1.OBJECT_TYPES.MILineObj:
                    case (byte)Module1.OBJECT_TYPES.MIPLineObj:
                    case (byte)Module1.OBJECT_TYPES.MIArcObj:
                        bVal = true;
                        break;

                    default:
                        bVal = false;
                        break;
                }

                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);

                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsPoint()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MIPointObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRect()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MIRectObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRegion()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MIPgnObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRoundRect()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MIRoundRectObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsTextObj()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MITextObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        /// <summary>
        /// Tests MICmpdObj, a code IsNodeObject also accepts, so any object true here is true there
        /// as well.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsMpoint()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MICmpdObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        /// <summary>
        /// MICollectionObj is accepted by neither IsNodeObject nor IsLinear.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsCollection()
        {
            unsafe
            {
                byte* lptr = (byte*)Module1.LockMIObject(this.m_hObj);
                bool bVal = (*lptr == (byte)Module1.OBJECT_TYPES.MICollectionObj);
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
                return bVal;
            }
        }

        /// <summary>
        /// Passes the locked object to CalcPolyObjBounds whatever its type code.
        /// </summary>
        public virtual void CalcNodeObjectBounds()
        {
            unsafe
            {
                Module1.CalcPolyObjBounds(Module1.LockMIObject(this.m_hObj));
                Module1.UnLockMIObject(this.m_hObj);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the handle widened to UIntPtr; mGeoObjectFactory narrows it back with ToUInt32,
        /// so a handle that began as a uint round-trips unchanged.
        /// </summary>
        public virtual UIntPtr GetUnManagedInternal()
        {
            GC.KeepAlive(this);

            return (UIntPtr)this.m_hObj;
        }

        /// <summary>
        /// The disposing flag is ignored: FreeObject runs for both true and false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            this.FreeObject();
        }

        private void DestroyObject()
        {
            this.FreeObject();
        }
        #endregion


        #endregion

        #region IDisposable Members

        /// <summary>
        /// SuppressFinalize after FreeObject has run keeps the runtime from finalizing the wrapper
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
