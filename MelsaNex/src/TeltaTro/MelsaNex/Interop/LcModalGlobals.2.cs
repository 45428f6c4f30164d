/*
 * A single static slot holding an LcModalController that any code may set or read.
 */
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Interop
{
    public class LcModalGlobals
    {
        public static LcModalController LcModalController;
    }
}
