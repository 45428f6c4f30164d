/*
 * Keeps one options object and shows a modal options dialog owned by a native parent window
 * handle, reporting whether the user confirmed it.
 */
using System;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
	public class LcOptionsController : ILcOptionsController
	{
		private LcOptionsInfo _info;
		
		public LcOptionsController(LcOptionsInfo info)
		{
			_info = info;
		}

		#region ILcOptionsController Members

		public virtual bool InvokeView(IntPtr hWndParent)
		{
			LcOptionsView  view  = new LcOptionsView(this);
			WindowWrapper  owner = new WindowWrapper(hWndParent);
			view.ShowDialog(owner);

			// True only when the dialog closed with OK; any other result, such as Cancel, gives
			// false.
			return view.DialogResult == System.Windows.Forms.DialogResult.OK;
		}

		public virtual LcOptionsInfo GetOptionsInfo()
		{
			// Returns the same instance passed to the constructor, since nothing else assigns the
			// field.
			return _info;
		}

		public virtual void ShowHelp()
		{
			InteropUtility.OpenHelpContext(10021);
		}

		#endregion
	}
}
