// The plain stand-in of the native host: its start. It does what the native host does at start-up
// (creates its application object, installs ProAppDomainManager in the default domain and hands it
// the unmanaged host and the application's IDispatch), then runs one host call a line from a file
// named on the command line or from standard input, and prints what came back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using TeltaTro.MelsaNex.Interop;

namespace MelsaNexHost
{
    public static class Program
    {
        public static HostApplication Application { get; private set; }
        public static UnmanagedHost UnmanagedHost { get; private set; }
        internal static ProAppDomainManager DomainManager { get; private set; }

        public static int Main(string[] args)
        {
            Start();
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                // Each call on a thread of its own: under Mono, making or querying the COM pointer
                // of an object of an add-in's domain leaves a reference on the calling thread that
                // aborts Mono when that domain is unloaded while the thread lives.
                Thread call = new Thread(() => Run(line));
                call.Start();
                call.Join();
            }
            return 0;
        }

        /// <summary>
        /// The host's start-up. Mono ignores the runtime's AppDomainManager settings, so the host
        /// program puts the manager into the default domain itself, as the runtime host does there.
        /// </summary>
        public static void Start()
        {
            if (Application != null)
            {
                return;
            }
            Application = new HostApplication();
            UnmanagedHost = new UnmanagedHost();
            if (AppDomain.CurrentDomain.DomainManager == null)
            {
                ProAppDomainManager.InstallInCurrentDomain();
            }
            DomainManager = (ProAppDomainManager)AppDomain.CurrentDomain.DomainManager;
            Module1.DomainUnloaded = id => UnmanagedHost.Domains.Remove(id);
            Application.Expressions["ApplicationVersion()"] = () => Application.Version;
            IManagedHost managedHost = DomainManager;
            managedHost.SetUnmanagedHost(UnmanagedHost);
            managedHost.SetIDispatch(Marshal.GetIUnknownForObject(Application));
        }

        /// <summary>
        /// One host call: "event menu|status|window VALUE" sends a host event to the registered
        /// callbacks; anything else names a host export ("Module1.Name", "ProAppDomainManager.Name",
        /// "AddInManager.Name" or a bare Module1 name) followed by its arguments.
        /// </summary>
        public static void Run(string line)
        {
            List<string> tokens = Tokenize(line);
            try
            {
                if (tokens[0] == "event")
                {
                    RaiseEvent(tokens[1], tokens[2]);
                    return;
                }
                object target;
                MethodInfo[] candidates = FindExport(tokens[0], out target);
                if (candidates.Length == 0)
                {
                    Console.WriteLine("!! no host export named " + tokens[0]);
                    return;
                }
                Call(candidates, target, tokens.Skip(1).ToList());
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine("!! {0}: {1}", ex.InnerException.GetType().FullName, ex.InnerException.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("!! {0}: {1}", ex.GetType().FullName, ex.Message);
            }
        }

        private static void RaiseEvent(string kind, string value)
        {
            switch (kind)
            {
                case "menu":
                    Application.RaiseMenuItem(uint.Parse(value));
                    break;
                case "status":
                    Application.RaiseStatusText(value);
                    break;
                case "window":
                    Application.RaiseWindowContentsChanged(uint.Parse(value));
                    break;
                default:
                    throw new ArgumentException("unknown host event " + kind);
            }
        }

        private static MethodInfo[] FindExport(string name, out object target)
        {
            string typeName = "Module1";
            int dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                typeName = name.Substring(0, dot);
                name = name.Substring(dot + 1);
            }
            target = null;
            Type type;
            if (typeName == "ProAppDomainManager")
            {
                target = DomainManager;
                type = typeof(ProAppDomainManager);
            }
            else if (typeName == "AddInManager")
            {
                target = AddInManager.Instance;
                type = typeof(AddInManager);
            }
            else
            {
                type = ProgramType(typeName);
            }
            if (type == null)
            {
                return new MethodInfo[0];
            }
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            return type.GetMethods(flags).Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).ToArray();
        }

        /// <summary>
        /// A type of the program's own assemblies, by full or simple name.
        /// </summary>
        private static Type ProgramType(string typeName)
        {
            foreach (string assemblyName in new[] { "MelsaNex", "syvofen" })
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(assemblyName);
                }
                catch (FileNotFoundException)
                {
                    continue;
                }
                Type type = assembly.GetType(typeName)
                    ?? assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private static void Call(MethodInfo[] candidates, object target, List<string> tokens)
        {
            Exception lastError = null;
            foreach (MethodInfo method in candidates)
            {
                object[] values;
                try
                {
                    values = Convert(method.GetParameters(), tokens);
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is InvalidCastException)
                {
                    lastError = ex;
                    continue;
                }
                object result = method.Invoke(target, values);
                if (method.ReturnType != typeof(void))
                {
                    Console.WriteLine("-> " + Show(result));
                }
                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType.IsByRef || values[i] is Arg || values[i] is Arg[])
                    {
                        Console.WriteLine("   {0} = {1}", parameters[i].Name, Show(values[i]));
                    }
                }
                return;
            }
            throw lastError ?? new ArgumentException("no form of the export takes these arguments");
        }

        /// <summary>
        /// Converts the line's words by each parameter's type. An Arg[] takes the remaining words,
        /// each becoming a SimpleArg (a leading &amp; makes it by reference); a SimpleArg parameter is
        /// the return slot, or the object id after "this:".
        /// </summary>
        private static object[] Convert(ParameterInfo[] parameters, List<string> tokens)
        {
            object[] values = new object[parameters.Length];
            int next = 0;
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (type.IsByRef)
                {
                    type = type.GetElementType();
                }
                if (type == typeof(Arg[]))
                {
                    List<Arg> args = new List<Arg>();
                    while (next < tokens.Count && !tokens[next].StartsWith("this:"))
                    {
                        args.Add(ToArg(tokens[next++]));
                    }
                    values[i] = args.ToArray();
                    continue;
                }
                if (type == typeof(SimpleArg))
                {
                    SimpleArg slot = new SimpleArg();
                    if (parameters[i].Name == "thisPtr" && next < tokens.Count && tokens[next].StartsWith("this:"))
                    {
                        slot.ParamType = MBParamType.ThisParam;
                        slot.Data = int.Parse(tokens[next++].Substring(5), CultureInfo.InvariantCulture);
                    }
                    values[i] = slot;
                    continue;
                }
                if (next >= tokens.Count)
                {
                    if (parameters[i].IsOptional)
                    {
                        values[i] = parameters[i].DefaultValue;
                        continue;
                    }
                    throw new ArgumentException("too few arguments");
                }
                values[i] = ToValue(tokens[next++], type);
            }
            if (next < tokens.Count)
            {
                throw new ArgumentException("too many arguments");
            }
            return values;
        }

        private static object ToValue(string token, Type type)
        {
            if (type == typeof(string))
            {
                return token;
            }
            // A pointer argument goes as an IntPtr: Mono's Invoke refuses a boxed Pointer.
            if (type == typeof(sbyte*) || type == typeof(byte*))
            {
                return Marshal.StringToHGlobalAnsi(token);
            }
            if (type == typeof(char*))
            {
                return Marshal.StringToHGlobalUni(token);
            }
            if (type == typeof(IntPtr))
            {
                return new IntPtr(long.Parse(token, CultureInfo.InvariantCulture));
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, token);
            }
            return System.Convert.ChangeType(token, type, CultureInfo.InvariantCulture);
        }

        private static SimpleArg ToArg(string token)
        {
            SimpleArg arg = new SimpleArg();
            if (token.StartsWith("&"))
            {
                arg.ByRef = true;
                token = token.Substring(1);
            }
            int i;
            double d;
            bool b;
            if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                arg.ParamType = MBParamType.Integer;
                arg.Data = i;
            }
            else if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                arg.ParamType = MBParamType.Float;
                arg.Data = d;
            }
            else if (bool.TryParse(token, out b))
            {
                arg.ParamType = MBParamType.Logical;
                arg.Data = b;
            }
            else
            {
                arg.ParamType = MBParamType.String;
                arg.Data = token;
            }
            return arg;
        }

        private static unsafe string Show(object value)
        {
            if (value == null)
            {
                return "(null)";
            }
            if (value is Pointer)
            {
                return "0x" + ((ulong)Pointer.Unbox(value)).ToString("x", CultureInfo.InvariantCulture);
            }
            if (value is SimpleArg)
            {
                return Show(((SimpleArg)value).Data);
            }
            if (value is Arg[])
            {
                return "[" + string.Join(", ", ((Arg[])value).Select(Show)) + "]";
            }
            if (value is string)
            {
                return "\"" + value + "\"";
            }
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Words split at spaces; a "quoted string" is one word.
        /// </summary>
        private static List<string> Tokenize(string line)
        {
            List<string> tokens = new List<string>();
            StringBuilder word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        tokens.Add(word.ToString());
                    }
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                tokens.Add(word.ToString());
            }
            return tokens;
        }
    }
}
