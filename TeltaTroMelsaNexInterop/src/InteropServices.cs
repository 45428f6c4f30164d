using System;

namespace TeltaTro.MelsaNex.Interop
{
    public class InteropServices
    {
        private static TeltaTroApplication _teltatroApplication;

        /// <summary>
        /// Returns the shared instance of the TeltaTroApplication class, which provides an object-oriented alternative to the programming model for programs running under TeltaTro Pro
        /// </summary>
        public static TeltaTroApplication TeltaTroApplication
        {
            get
            {
                // Built once per AppDomain on first use. It stays null, and is tried again on the
                // next access, when the domain is not managed by ProAppDomainManager.
                if (_teltatroApplication == null)
                {
                    ProAppDomainManager manager = System.AppDomain.CurrentDomain.DomainManager as ProAppDomainManager;
                    if (manager != null)
                    {
                        _teltatroApplication = new TeltaTroApplication(manager.TeltaTroApplicationProxy);
                    }
                }
                
                return _teltatroApplication;
            }
        }

        /// <summary>
        /// Returns an IDisp pointer corresponding to the TeltaTro application object.
        /// </summary>
        public static IntPtr ProDispatchPtr
        {
            get
            {
                ProAppDomainManager manager = System.AppDomain.CurrentDomain.DomainManager as ProAppDomainManager;
                // Outside a ProAppDomainManager domain there is no host pointer, so IntPtr.Zero is
                // returned.
                if (manager == null)
                {
                    return IntPtr.Zero;
                }

                return manager.IDispatch;
            }
        }
    }
}
