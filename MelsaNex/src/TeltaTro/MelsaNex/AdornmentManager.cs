using System;

namespace TeltaTro.MelsaNex
{
    /// <summary>
    /// The process-wide manager of map adornments, made on demand; the adornments themselves are
    /// the host's, kept in each map window's adornment queue.
    /// </summary>
    internal sealed class AdornmentManager : IDisposable
    {
        private static AdornmentManager _instance;

        public static AdornmentManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AdornmentManager();
            }
            return _instance;
        }

        /// <summary>
        /// The manager if one was made; null otherwise.
        /// </summary>
        public static AdornmentManager GetCurrentInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Has the host create an adornment of the type in the map window.
        /// </summary>
        public void CreateAdornment(int win, short type)
        {
            Module1.Adornment_Create(win, type);
        }

        public void Dispose()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
