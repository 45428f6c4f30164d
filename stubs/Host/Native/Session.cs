// The plain stand-in of the native host: its engine's session, holding the settings of the
// running program that the engine itself reads.

namespace TeltaTro
{
    public static partial class Engine
    {
        public class Session
        {
            private static readonly Session _current = new Session();

            public static Session Current
            {
                get { return _current; }
            }

            /// <summary>
            /// 1 when a saved workspace records the tool windows, 0 when not.
            /// </summary>
            public short WriteToolWindowsToWorkspace;
        }
    }
}
