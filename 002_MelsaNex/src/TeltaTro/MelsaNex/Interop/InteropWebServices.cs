using System.Runtime.InteropServices;


using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Interop
{
	#region declaration

	/// <summary>
	/// Interop class for Cloud and Cloud ish projects to gain access to it's services and underlying communication platform.
	/// </summary>
	[ComVisible(false)]
	public class InteropWebServices
	{

		/// <summary>
		/// Public constructor.
		/// </summary>
		public InteropWebServices()
		{
		}
	}

	#endregion declaration
}
