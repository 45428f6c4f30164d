// The plain stand-in of the native host: the window handle type and the window kinds its dialog
// owner lookup takes. The numbers are the stand-in's own.

public struct HWND__
{
}

namespace TeltaTro
{
    public static partial class Engine
    {
        /// <summary>
        /// The kinds of host window a dialog can be owned by; the callers' other spellings are
        /// aliases.
        /// </summary>
        public enum e_win_type
        {
            WIN_MDI = 0,
            WIN_MAPPER = 1,
            WIN_LAYER_CONTROL = 2,

            win_type_client = WIN_MDI,
            _WIN_MAP_WINDOW = WIN_MAPPER,
            WIN_TYPE_MAP = WIN_MAPPER,
            Mapper = WIN_MAPPER,
            MAP = WIN_MAPPER,
            type_map = WIN_MAPPER
        }
    }
}
