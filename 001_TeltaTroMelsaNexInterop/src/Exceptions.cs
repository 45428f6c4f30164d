using System;

namespace TeltaTro.MelsaNex.Interop
{
    // Exception thrown when the dock system reports an unknown window identifier
    public class MIDockSystemInvalidWindowException : ApplicationException
    {
        /// <summary>
        /// Id of the dock window whose call reported the invalid-window error.
        /// </summary>
        public int Id { get; private set; }
        public MIDockSystemInvalidWindowException(int id)
        {
            Id = id;
        }
    }

    public class MIDockSystemNotInitializedException : ApplicationException
    {
        public MIDockSystemNotInitializedException() { }
    }

    public class MIDockSystemInitializationException : ApplicationException
    {
        public MIDockSystemInitializationException() { }
    }

    public class MIDockSystemCreateWindowException : ApplicationException
    {
        public int Id { get; private set; }
        /// <summary>
        /// Id of the dock window whose call reported the create-window error.
        /// </summary>
        public MIDockSystemCreateWindowException(int id)
        {
            Id = id;
        }
    }

    public class MIDockSystemUnknownException : ApplicationException
    {
        public MIDockSystemUnknownException() { }
    }
}
