using System.ComponentModel;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
  /// <summary>
  /// This is hidden from IntelliSense but stays public so implementers can provide it. The host
  /// asks the registered callback object for it by this IID and calls it through its vtable.
  /// </summary>
  [Guid("C73C6B2C-203E-41C5-88CF-9DE33536A5E5")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface ITeltaTroCallback
  {
    int WindowContentsChanged(uint windowID);
    int SetStatusText(string text);
    void MenuItemHandler(string commandInfo);
  }
}
