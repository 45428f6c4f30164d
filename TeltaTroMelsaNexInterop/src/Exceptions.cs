/*
 * Defines the exceptions that the interop layer raises toward the host. The five dock-system types
 * are thrown by DockWindow.CheckForErrors, one per dock error code, and two of them carry the
 * failing window's id. The ambiguous-call, not-found, invalid-argument and user exceptions are
 * thrown by MethodInvoker.CallMethod. Every type is [Serializable] and has a protected
 * serialization constructor. Types with an extra property write it under a fixed key in
 * GetObjectData and read the same key back, so both spellings must stay in step.
 */
using System;
using System.Runtime.Serialization;

namespace TeltaTro.MelsaNex.Interop
{
    // Exception thrown when the dock system reports an unknown window identifier
    [Serializable]
    public class MIDockSystemInvalidWindowException : ApplicationException
    {
        /// <summary>
        /// Reads Id from the "Id" entry that GetObjectData adds; renaming the key on only one side
        /// makes deserialization fail.
        /// </summary>
        protected MIDockSystemInvalidWindowException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Id = info.GetInt32("Id");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data must be written first so the message and stack survive the round trip
            // along with Id.
            base.GetObjectData(info, context);
            info.AddValue("Id", Id);
        }

        /// <summary>
        /// Id of the dock window whose call reported the invalid-window error.
        /// </summary>
        public int Id { get; private set; }
        /// <summary>
        /// DockWindow.CheckForErrors passes its own id here, read without a further error check, so
        /// building this exception cannot throw again.
        /// </summary>
        public MIDockSystemInvalidWindowException(int id)
        {
            Id = id;
        }
    }

    [Serializable]
    public class MIDockSystemNotInitializedException : ApplicationException
    {
        /// <summary>
        /// No extra state, so the base serialization constructor restores everything.
        /// </summary>
        protected MIDockSystemNotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public MIDockSystemNotInitializedException() { }
    }

    [Serializable]
    public class MIDockSystemInitializationException : ApplicationException
    {
        protected MIDockSystemInitializationException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public MIDockSystemInitializationException() { }
    }

    [Serializable]
    public class MIDockSystemCreateWindowException : ApplicationException
    {
        protected MIDockSystemCreateWindowException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Pairs with the "Id" entry written by GetObjectData below, as in the invalid-window
            // exception.
            Id = info.GetInt32("Id");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Id", Id);
        }

        public int Id { get; private set; }
        /// <summary>
        /// Id of the dock window whose call reported the create-window error.
        /// </summary>
        public MIDockSystemCreateWindowException(int id)
        {
            Id = id;
        }
    }

    [Serializable]
    public class MIDockSystemUnknownException : ApplicationException
    {
        protected MIDockSystemUnknownException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public MIDockSystemUnknownException() { }
    }

    // The exceptions below reach the host from MethodInvoker and ProAppDomainManager, often from an
    // add-in's own AppDomain, so each can be serialized across the domain boundary.
    [Serializable]
    public class MIAmbiguousCallException : ApplicationException
    {
        /// <summary>
        /// CallMethod throws this as soon as a second method with the same name and arity is only a
        /// possible match for struct arguments.
        /// </summary>
        public MIAmbiguousCallException(string methodName)
            : base("Ambiguous call to method " + methodName) { }
        protected MIAmbiguousCallException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MIMethodNotFoundException : ApplicationException
    {
        /// <summary>
        /// Raised when no public method of the right name, arity, static-ness and argument kinds is
        /// found.
        /// </summary>
        public MIMethodNotFoundException(string methodName)
            : base("Method not found: " + methodName) { }
        protected MIMethodNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MIInvalidArgumentException : ApplicationException
    {
        /// <summary>
        /// inner is the ArgumentException or InvalidCastException raised while converting the host
        /// arguments to the parameter types.
        /// </summary>
        public MIInvalidArgumentException(string methodName, Exception inner)
            : base("Invalid argument to method " + methodName, inner) { }
        protected MIInvalidArgumentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MIUserException : ApplicationException
    {
        /// <summary>
        /// The type name of the exception that the called method threw.
        /// </summary>
        public string TypeName { get; private set; }
        /// <summary>
        /// typeName is the short Type.Name of the exception thrown inside the called method;
        /// CallMethod passes empty strings for both arguments when no inner exception is available.
        /// </summary>
        public MIUserException(string typeName, string message)
            : base(message)
        {
            TypeName = typeName;
        }
        protected MIUserException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the "TypeName" entry written by GetObjectData; keep both keys identical.
            TypeName = info.GetString("TypeName");
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("TypeName", TypeName);
        }
    }

    [Serializable]
    public class MIAssemblyLoadException : ApplicationException
    {
        public MIAssemblyLoadException(string assemblyName, Exception inner)
            : base("Could not load assembly " + assemblyName, inner) { }
        protected MIAssemblyLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MIClassNotFoundException : ApplicationException
    {
        public MIClassNotFoundException(string className, Exception inner)
            : base("Class not found: " + className, inner) { }
        protected MIClassNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MIMiamdVersionException : ApplicationException
    {
        /// <summary>
        /// The message is built by placing the assembly name and the version string around fixed
        /// wording.
        /// </summary>
        public MIMiamdVersionException(string assemblyName, string version)
            : base(assemblyName + " references syvofen version " + version + ", newer than the one installed") { }
        protected MIMiamdVersionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
