/*
 * Declares a COM-visible, IUnknown-based interface with two registration calls: one links a domain
 * id to a primary domain id, and the other names an assembly for a domain.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("0886321D-F7A8-4239-A2C9-E6BD6FA77EDA")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IUnmanagedHost
  {
    void RegisterDomain(int primaryDomainId, int domainId);
    void RegisterAssembly(int domainId, string assemblyName);
  }
}
