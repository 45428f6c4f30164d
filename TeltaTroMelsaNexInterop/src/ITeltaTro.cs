using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
  /// <summary>
  /// The base COM interface of the host's application object; ITeltaTro2 and ITeltaTro3 declare
  /// all their own members.
  /// </summary>
  [ComImport, Guid("8C9F0A35-6B1E-4F4B-9E0D-3A7C2D51B6E4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  interface ITeltaTro
  {
  }
}
