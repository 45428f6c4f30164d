/*
 * Holds the single shared layer-control modal controller that ShowLcModalDialog sets.
 */
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Interop
{
    internal class LcModalGlobals
    {
        internal static ILcModalController LcModalController = null;
    }
}
