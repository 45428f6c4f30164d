/*
 * Runs an add-in in its own application domain, whose base directory defaults to the folder that
 * holds the add-in file. The first CallMethod or GetTeltaTroApplicationProxy creates the domain,
 * and calls are then passed to its ProAppDomainManager. OnTerminate unloads the domain and clears
 * both references, so a later call creates a new domain.
 */
using System;
using System.Security.Policy;
using System.IO;

namespace TeltaTro.MelsaNex.Interop
{
    class AddIn
    {
        private string _fullName = null;
        private string _appBase;
        private AppDomain _appDomain = null;
        private ProAppDomainManager _appDomainManager = null;
        
        private void CreateDomain()
        {
            AppDomainSetup ads = new AppDomainSetup();
            ads.ApplicationBase = _appBase;
            // Through this domain's manager, as AppDomain.CreateDomain does on the .NET Framework
            // (Mono skips the manager).
            AppDomain appDomain = AppDomain.CurrentDomain.DomainManager.CreateDomain(_fullName, null, ads);
            _appDomain = appDomain;
            // Null if the new domain's manager is not a ProAppDomainManager.
            _appDomainManager = appDomain.DomainManager as ProAppDomainManager;            
        }
        private void UnloadAppDomains()
        {
            AppDomain appDomain = _appDomain;
            if (appDomain != null)
            {
                // The id is read before unloading because it is needed after the domain is gone.
                int id = appDomain.Id;
                try
                {
                    // Errors while unloading are swallowed so the collection and the native
                    // cleanup still run.
                    AppDomain.Unload(_appDomain);
                }
                catch (Exception)
                { }              

                GC.Collect();
                Module1.UnloadDomains(id);
            }
        }

        public AddIn(string addInFullPath)
        {
            _fullName = addInFullPath;
            _appBase = Path.GetDirectoryName(addInFullPath);
        }

        public void SetAppBase(string appBase)
        {
            // The base directory is only used when the domain is created, so changing it
            // afterwards throws.
            if (_appDomain != null)
                throw new ApplicationException();
            _appBase = appBase;
        }

        public void CallMethod(string assemblyName, string className, string methodName, Arg[] args, SimpleArg returnArg, SimpleArg thisPtr)
        {
            if (_appDomain == null)
                CreateDomain();
            _appDomainManager.CallMethod(assemblyName, className, methodName, args, returnArg, thisPtr);
        }
        
        public int GetTeltaTroApplicationProxy()
        {
            if (_appDomain == null)
                CreateDomain();
            return _appDomainManager.GetTeltaTroApplicationInstance();            
        }

        public void DestroyObjectInstance(int objectId)
        {
            // Does nothing when no domain has been created.
            if (_appDomain != null)
                _appDomainManager.DestroyObjectInstance(objectId, true);                
        }

        public void OnTerminate()
        {
            UnloadAppDomains();
            _appDomain = null;
            _appDomainManager = null;
        }
    }
}
