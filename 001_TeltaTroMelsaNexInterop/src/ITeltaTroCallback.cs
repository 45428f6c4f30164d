using System.ComponentModel;

namespace TeltaTro.MelsaNex.Interop
{
  /// <summary>
  /// This is hidden from IntelliSense but stays public so implementers can provide it.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface ITeltaTroCallback
  {
    int WindowContentsChanged(uint windowID);
    int SetStatusText(string text);
    void MenuItemHandler(string commandInfo);
  }
}
