using System.Net;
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

		/// <summary>
		/// The proxy the program's web requests go through: the system's, with the user's credentials.
		/// </summary>
		public static IWebProxy GetProxySettings()
		{
			IWebProxy proxy = WebRequest.GetSystemWebProxy();
			proxy.Credentials = CredentialCache.DefaultCredentials;
			return proxy;
		}
	}

	#endregion declaration
}
