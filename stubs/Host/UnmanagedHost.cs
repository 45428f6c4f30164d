// The plain stand-in of the native host: the callbacks through which ProAppDomainManager tells the
// host of the AppDomains it creates and the assemblies they load.
using System;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Interop;

namespace MelsaNexHost
{
    public class UnmanagedHost : MarshalByRefObject, IUnmanagedHost
    {
        /// <summary>
        /// Each registered domain id with the id of the domain that owns it.
        /// </summary>
        public Dictionary<int, int> Domains { get; } = new Dictionary<int, int>();

        public List<KeyValuePair<int, string>> Assemblies { get; } = new List<KeyValuePair<int, string>>();

        public void RegisterDomain(int primaryDomainId, int domainId)
        {
            Domains[domainId] = primaryDomainId;
            Console.WriteLine("host: RegisterDomain {0} (owner {1})", domainId, primaryDomainId);
        }

        public void RegisterAssembly(int domainId, string assemblyName)
        {
            Assemblies.Add(new KeyValuePair<int, string>(domainId, assemblyName));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
