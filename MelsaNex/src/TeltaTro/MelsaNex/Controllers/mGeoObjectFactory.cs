/*
 * A single, lazily created factory that copies one native geometry object into a collection
 * object. It takes each IGeoObject's raw handle and locks the destination, then the source. It
 * then calls Module1.CopyObjIntoCollection with allowOverride as 1 or 0 and unlocks in reverse
 * order. Any non-zero native result becomes true.
 */
using TeltaTro.MelsaNex.Interop;
using System;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Controllers
{
    public class mGeoObjectFactory : IGeoObjectFactory
    {
        static private mGeoObjectFactory _factory = null;

        private mGeoObjectFactory()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static mGeoObjectFactory Instance()
        {
            if (_factory == null)
            {
                _factory = new mGeoObjectFactory();
            }
            return _factory;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean CopyObjectIntoCollection(IGeoObject collectionGeoObject, IGeoObject geoObject, [MarshalAs(UnmanagedType.U1)] bool allowOverride)
        {
            unsafe
            {
                UIntPtr p;
                uint handle;

                p = collectionGeoObject.GetUnManagedInternal();
                handle = p.ToUInt32();

                OBJECT* destColl = Module1.LockMIObject(handle);

                p = geoObject.GetUnManagedInternal();
                uint srcHandle = p.ToUInt32();
                OBJECT* srcObj = Module1.LockMIObject(srcHandle);

                int allowOverRide = allowOverride ? 1 : 0;

                bool result = Module1.CopyObjIntoCollection(destColl, srcObj, (short)allowOverRide) == 0 ? false : true;

                // Unlocking the source before the destination mirrors the lock order, and both
                // locks are released whatever the native result.
                Module1.UnLockMIObject(srcHandle);
                Module1.UnLockMIObject(handle);

                return result;
            }
        }
    }
}
