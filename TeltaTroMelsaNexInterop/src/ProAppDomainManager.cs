using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Text;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Lets the native host hand this domain manager its callback interface and a raw IDispatch
    /// pointer after the domain manager is created.
    /// </summary>
    [ComVisible(true)]
    [Guid("630B7C36-5D45-40c6-A5B2-16E5BD1DEBA8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IManagedHost
    {
        void SetUnmanagedHost(IUnmanagedHost unmanagedHost);

        void SetIDispatch(IntPtr iDisp);
    }

    internal class ProAppDomainManager : AppDomainManager, IManagedHost
    {
        private IUnmanagedHost _unmanagedHost;
        private IntPtr _proDispatch;
        private int _ownerDomainId;
        /// <summary>
        /// The managed objects the host holds in this domain, by the ids it was given for them.
        /// </summary>
        private readonly Dictionary<int, object> _objects = new Dictionary<int, object>();
        private int _lastObjectId;

        private static TraceSource _domainTraceSource;

        internal int OwnerDomainId
        {
            get { return _ownerDomainId; }
            set { _ownerDomainId = value; }
        }

        private static TraceSource DomainTraceSource
        {
            get
            {
                if (_domainTraceSource == null)
                {
                    _domainTraceSource = new TraceSource("DomainTraceSource");
                }
                return _domainTraceSource;
            }
        }

        /// <summary>
        /// Called to create a new user-defined application domain.
        /// </summary>
        /// <param name="friendlyName">The friendly name of the domain.</param>
        /// <param name="securityInfo">An Evidence object containing evidence for the domain.</param>
        /// <param name="appDomainInfo">An AppDomainSetup containing configuration data for the domain.</param>
        /// <returns>The application domain object.</returns>
        public override AppDomain CreateDomain(string friendlyName, Evidence securityInfo, AppDomainSetup appDomainInfo)
        {
            if (appDomainInfo == null)
            {
                appDomainInfo = new AppDomainSetup();
            }
            string name;
            string version, codeBase, publickeyToken;
            GetAssemblyInfo(out name, out version, out codeBase, out publickeyToken);
            string[] assemblyNames = new string[]
                                                {"syvofen", "micm", "miinteropmanager"};
            string assemblyCodebase = codeBase.Substring(0, codeBase.LastIndexOf("/") + 1);
            // The new domain gets in-memory binding redirects, so its add-ins load these
            // assemblies at this assembly's version, key token and folder.
            appDomainInfo.SetConfigurationBytes(GetConfigBytes(assemblyNames, version, assemblyCodebase, publickeyToken));

            // What base.CreateDomain does on the .NET Framework (Mono's also initializes this
            // domain again and needs a HostSecurityManager).
            AppDomain domain = CreateDomainHelper(friendlyName, securityInfo, appDomainInfo);
            // Mono ignores the AppDomainManager settings and leaves the new domain without one:
            // this type is installed there and handed the host's callbacks and IDispatch, as the
            // runtime and the native host do on the .NET Framework.
            if (domain.DomainManager == null)
            {
                domain.DoCallBack(InstallInCurrentDomain);
                ((IManagedHost)domain.DomainManager).SetUnmanagedHost(_unmanagedHost);
                ((IManagedHost)domain.DomainManager).SetIDispatch(_proDispatch);
            }
            // Assumes every new domain also runs this domain manager; any other domain manager
            // makes this cast throw InvalidCastException.
            ProAppDomainManager proDomainManager = (ProAppDomainManager)domain.DomainManager;

            

            //if creating domain from default domain, create proxies and assign this domain's id as owner domain
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                // A domain created from the default domain is its own owner, so its own id becomes
                // the owner id.
                proDomainManager.OwnerDomainId = domain.Id;
                // Only one application proxy is built, and it wraps the new domain's IDispatch;
                // later domains reuse it.
                if (TeltaTroApplicationProxy == null)
                {
                    TeltaTroApplicationProxy = new TeltaTroApplicationProxy(proDomainManager.IDispatch);
                }
            }
            else    //if already in owner domain, look up owner domain id, create proxy
            {
                // A domain created from inside an add-in domain inherits that domain's owner.
                proDomainManager.OwnerDomainId = OwnerDomainId;
            }
            proDomainManager.TeltaTroApplicationProxy = TeltaTroApplicationProxy;

            // Register the app domain on a callback interface
            if (_unmanagedHost != null)
            {
                // Runs after OwnerDomainId is set, so the host records the final owner for this
                // domain.
                _unmanagedHost.RegisterDomain(proDomainManager.OwnerDomainId, domain.Id);
            }

            return domain;
        }

        /// <summary>
        /// Property to get the application proxy
        /// </summary>
        public TeltaTroApplicationProxy TeltaTroApplicationProxy { get; internal set; }

        /// <summary>
        /// Called after the runtime has loaded this domain manager into an application domain.
        /// </summary>
        /// <param name="appDomainInfo">An AppDomainSetup containing configuration data for the domain.</param>
        public override void InitializeNewDomain(AppDomainSetup appDomainInfo)
        {
            // Registers this domain manager with the unmanaged host, which is how the host reaches
            // it through IManagedHost.
            InitializationFlags = AppDomainManagerInitializationOptions.RegisterWithHost;
            //point managed assembly loader at default app base "Catalog Browser" folder
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                // Concatenated without a separator, so ApplicationBase must already end with one.
                appDomainInfo.PrivateBinPath = appDomainInfo.ApplicationBase + "Catalog Browser";
            }
            // Every assembly later loaded in this domain is reported to the host.
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
        }

        #region Overrideable methods

        /// <summary>
        /// Initializes a lifetime service object to control the lifetime policy for this instance.
        /// </summary>
        /// <returns>An object of type ILease used to control the lifetime policy for this instance.</returns>
        public override object InitializeLifetimeService()
        {
            // A null lease keeps remote references to this object alive for the life of the domain
            // instead of letting them expire.
            return null;
        }

        #endregion

        #region API exposed to unmanaged world

        /// <summary>
        /// Calls the method on the object that thisPtr names, or a static one when it names none.
        /// A returned object stays in this domain and the host gets its id.
        /// </summary>
        public void CallMethod(string assemblyName, string className, string methodName, Arg[] args, SimpleArg returnArg, SimpleArg thisPtr = null)
        {
            Assembly assem = null;

            try
            {
                assem = LoadAssembly(assemblyName);
            }
            catch (Exception ex)
            {
                throw new MIAssemblyLoadException(assemblyName, ex);
            }

            //Verify that the version of syvofen we reference in the caller assembly is not higher than the version of syvofen currently on disk
            VerifySyvofenVersion(assem);

            Type objType;
            try
            {
                // Passing true makes a missing type throw, so it is wrapped below rather than
                // returning null.
                objType = assem.GetType(className, true);
            }
            catch (Exception ex)
            {
                throw new MIClassNotFoundException(className, ex);
            }

            object instance = thisPtr == null || thisPtr.Data == null ? null : _objects[(int)thisPtr.Data];
            SimpleArg result = new SimpleArg();
            MethodInvoker.CallMethod(objType, methodName, args, result, instance);
            if (returnArg != null)
            {
                object value = result.Data;
                if (value != null && !(value is string) && !value.GetType().IsValueType)
                {
                    value = AddObjectInstance(value);
                }
                returnArg.Data = value;
            }
        }

        /// <summary>
        /// The id under which the host holds this domain's application object.
        /// </summary>
        public int GetTeltaTroApplicationInstance()
        {
            return AddObjectInstance(InteropServices.TeltaTroApplication);
        }

        /// <summary>
        /// Releases the object the host held under the id, disposing it when asked.
        /// </summary>
        public void DestroyObjectInstance(int objectId, bool dispose)
        {
            object instance;
            if (_objects.TryGetValue(objectId, out instance))
            {
                _objects.Remove(objectId);
                if (dispose && instance is IDisposable)
                {
                    ((IDisposable)instance).Dispose();
                }
            }
        }

        /// <summary>
        /// Releases every object the host still holds in this domain.
        /// </summary>
        public void CleanUp()
        {
            foreach (int objectId in new List<int>(_objects.Keys))
            {
                DestroyObjectInstance(objectId, true);
            }
        }

        #endregion

        #region IManagedHost Members

        void IManagedHost.SetUnmanagedHost(IUnmanagedHost unmanagedHost)
        {
            _unmanagedHost = unmanagedHost;
        }

        void IManagedHost.SetIDispatch(IntPtr iDisp)
        {
            _proDispatch = iDisp;
        }

        internal IntPtr IDispatch
        {
            get
            {
                return _proDispatch;
            }
        }
        
        #endregion

        #region Utility code

        private int AddObjectInstance(object instance)
        {
            _objects.Add(++_lastObjectId, instance);
            return _lastObjectId;
        }

        /// <summary>
        /// Makes a new ProAppDomainManager the current domain's manager, where the runtime made
        /// none (Mono ignores the AppDomainManager settings).
        /// </summary>
        internal static void InstallInCurrentDomain()
        {
            // Mono builds a domain's evidence (read when it creates a domain) through the manager's
            // HostSecurityManager, which this one leaves null: it is built before.
            Evidence evidence = AppDomain.CurrentDomain.Evidence;
            ProAppDomainManager manager = new ProAppDomainManager();
            FieldInfo field = typeof(AppDomain).GetField("_domain_manager", BindingFlags.NonPublic | BindingFlags.Instance)
                ?? typeof(AppDomain).GetField("_domainManager", BindingFlags.NonPublic | BindingFlags.Instance);
            field.SetValue(AppDomain.CurrentDomain, manager);
            manager.InitializeNewDomain(AppDomain.CurrentDomain.SetupInformation);
        }

        private Assembly LoadAssembly(string assemblyName)
        {
            string an = assemblyName;
            // Assembly.Load takes a display name, not a file name, so a ".dll" or ".exe" suffix is
            // dropped first; the match is case-sensitive.
            if (assemblyName.EndsWith(".dll") || assemblyName.EndsWith(".exe"))
                an = Path.GetFileNameWithoutExtension(assemblyName);

            Assembly assem = Assembly.Load(an);
            return assem;
        }

        /// <summary>
        /// Matches by simple name against this assembly. It throws only when the add-in references
        /// a newer version, and passes equal or older references and add-ins that do not reference
        /// it.
        /// </summary>
        private void VerifySyvofenVersion(Assembly assem)
        {
            //Verify that the version of syvofen we reference in the caller assembly is not higher than the version of syvofen currently on disk
            AssemblyName syvofenAssemName = Assembly.GetExecutingAssembly().GetName();
            foreach (AssemblyName refAssemName in assem.GetReferencedAssemblies())
            {
                if (syvofenAssemName.Name == refAssemName.Name)
                {
                    if (syvofenAssemName.Version < refAssemName.Version)
                    {
                        throw new MIMiamdVersionException(assem.GetName().Name, refAssemName.Version.ToString());
                    }
                }
            }
        }
        
        /// <summary>
        /// The public key token becomes lowercase hex with two digits per byte, so bytes 0x0A and
        /// 0xFF give "0aff".
        /// </summary>
        private void GetAssemblyInfo(out string name, out string version, out string codeBase, out string publicKeyToken)
        {
            Assembly assem = Assembly.GetExecutingAssembly();
            name = assem.GetName().Name;
            version = assem.GetName().Version.ToString();
            codeBase = assem.GetName().CodeBase;
            byte[] pubKeyBytes = assem.GetName().GetPublicKeyToken();
            publicKeyToken = "";
            for (int i = 0; i < pubKeyBytes.GetLength(0); i++)
            {
                publicKeyToken += pubKeyBytes[i].ToString("x2");
            }
        }

        private byte[] GetConfigBytes(string[] assemblyNames, string assemblyVersion, string assemblyCodebase, string assemblyKeyToken)
        {
            string config = "<configuration> " +
                             "<runtime> " +
                                 "<assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\"> ";
            string assem;
            foreach (string assemblyName in assemblyNames)
            {
                assem =     "<dependentAssembly> "+
                            "<assemblyIdentity name=\"{0}\" publicKeyToken=\"{1}\" culture=\"neutral\" /> " +
                            "<codeBase version=\"{2}\" href=\"{3}{0}.dll\" />" +
                                "<bindingRedirect oldVersion=\"9.5.0.0-{2}\" newVersion=\"{2}\"/></dependentAssembly> ";
                config += string.Format(assem, assemblyName, assemblyKeyToken, assemblyVersion, assemblyCodebase);
            }
            
            config += 		    "</assemblyBinding> " +
                            "</runtime> " +
                         "</configuration>";
            return Encoding.UTF8.GetBytes(config);

        }

        #endregion

        #region Events

        private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            if (_unmanagedHost != null)
            {
                // Reports by the loading domain's id and the assembly's full display name.
                _unmanagedHost.RegisterAssembly(AppDomain.CurrentDomain.Id, args.LoadedAssembly.FullName);
            }
        }
        #endregion
    }
}
