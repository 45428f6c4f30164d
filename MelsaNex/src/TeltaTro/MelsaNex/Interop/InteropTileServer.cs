/*
 * Declares a public class with no state and an empty parameterless constructor.
 */
namespace TeltaTro.MelsaNex.Interop {

    public class InteropTileServer {

        public InteropTileServer() {}

    }
}
