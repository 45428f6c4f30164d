using System;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The program's managed wrapper over the host's native functions.
    /// </summary>
    internal static partial class InteropUtility
    {
    }
}
