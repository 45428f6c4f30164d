/*
 * Serves two catalog error messages as static properties. Each get looks its key up again, so the
 * text follows the current UI culture.
 */
using System.Resources;

namespace TeltaTro.MelsaNex.Properties
{
    /// <summary>
    /// The assembly's strings (Resources.resx).
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// The base name must equal the embedded resource name, and a key that is missing makes
        /// GetString return null.
        /// </summary>
        private static readonly ResourceManager _resourceManager = new ResourceManager("TeltaTro.MelsaNex.Properties.Resources", typeof(Resources).Assembly);

        public static string CoreERR_MAPCATALOG_READONLY
        {
            get { return _resourceManager.GetString("CoreERR_MAPCATALOG_READONLY"); }
        }

        public static string CoreERR_MAPCATALOG_INSERTDELETENOTSUPPORTED
        {
            get { return _resourceManager.GetString("CoreERR_MAPCATALOG_INSERTDELETENOTSUPPORTED"); }
        }
    }
}
