// The plain stand-in of the native host: its start. It does what the native host does at start-up
// (creates its application object, installs ProAppDomainManager in the default domain and hands it
// the unmanaged host and the application's IDispatch) and makes the host's start-up calls, then runs
// one host call a line from a file named on the command line or from standard input, and prints what
// came back; at the end of input it makes the host's shutdown calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using TeltaTro;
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
            // The host's start-up calls, preferences before the library service and the panes.
            foreach (string name in new[] { "InitializeWpf", "SetUICulture \"" + CultureInfo.CurrentCulture.Name + "\"",
                "CreateCursorTypeManager", "CreateAdornmentManager", "InitPDFLibrary", "LoadManagedPreferences",
                "LoadDockingState", "InitializeLibServiceInterop", "ShowProDockingPanes", "RaiseApplicationStarting" })
            {
                RunOnOwnThread("Module1." + name);
            }
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length > 0 && !line.StartsWith("#"))
                {
                    RunOnOwnThread(line);
                }
            }
            foreach (string name in new[] { "RaiseApplicationClosing", "SaveManagedPreferences", "DeleteAdornmentManager",
                "DeleteCursorTypemanager", "TermPDFLibrary", "UnregisterAllDataGridControllers", "CleanUpAppDomainManager" })
            {
                RunOnOwnThread("Module1." + name);
            }
            return 0;
        }

        /// <summary>
        /// Prints the line and runs it on a thread of its own: under Mono, making or querying the
        /// COM pointer of an object of an add-in's domain leaves a reference on the calling thread
        /// that aborts Mono when that domain is unloaded while the thread lives.
        /// </summary>
        private static void RunOnOwnThread(string line)
        {
            Console.WriteLine("> " + line);
            Thread call = new Thread(() => Run(line));
            call.Start();
            call.Join();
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
                Dictionary<int, Func<string>> blocks = new Dictionary<int, Func<string>>();
                try
                {
                    values = Convert(method.GetParameters(), tokens, blocks);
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
                    if (parameters[i].ParameterType.IsByRef || values[i] is Arg || values[i] is Arg[] || blocks.ContainsKey(i))
                    {
                        Console.WriteLine("   {0} = {1}", parameters[i].Name, blocks.ContainsKey(i) ? blocks[i]() : Show(values[i]));
                    }
                }
                return;
            }
            throw lastError ?? new ArgumentException("no form of the export takes these arguments");
        }

        /// <summary>
        /// Converts the line's words by each parameter's type. An Arg[] takes the remaining words,
        /// each becoming a SimpleArg (a leading &amp; makes it by reference); a SimpleArg parameter is
        /// the return slot, or the object id after "this:". The host's ALLTYPE blocks are made from
        /// words the same way: one followed by its count and by-reference flags takes the words the
        /// parameters after them leave, any other one word. Any pointer takes "ptr:N" (the number N
        /// as the pointer) or "buf:N" (N zeroed bytes). Blocks are printed after the call.
        /// </summary>
        private static unsafe object[] Convert(ParameterInfo[] parameters, List<string> tokens, Dictionary<int, Func<string>> blocks)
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
                if (type == typeof(string[]))
                {
                    values[i] = tokens.Skip(next).ToArray();
                    next = tokens.Count;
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
                if (type == typeof(Engine.ALLTYPE*) && next < tokens.Count && !tokens[next].StartsWith("ptr:"))
                {
                    bool argBlock = i + 2 < parameters.Length && parameters[i + 2].ParameterType == typeof(byte*);
                    int count = argBlock ? tokens.Count - next - (parameters.Length - i - 3) : 1;
                    Engine.ALLTYPE* block = LayerControlHost.Alloc<Engine.ALLTYPE>(count);
                    byte* byRef = LayerControlHost.Alloc<byte>(count);
                    for (int k = 0; k < count; k++)
                    {
                        SimpleArg arg = ToArg(tokens[next++]);
                        block[k].ptype = AllTypeOf(arg.ParamType);
                        Module1.ApplySimpleArg(block + k, arg);
                        byRef[k] = (byte)(arg.ByRef ? 1 : 0);
                    }
                    values[i] = (IntPtr)block;
                    blocks[i] = () => argBlock
                        ? "[" + string.Join(", ", Enumerable.Range(0, count).Select(k => Show(Module1.GetSimpleArg(block + k, false)))) + "]"
                        : Show(Module1.GetSimpleArg(block, false));
                    if (argBlock)
                    {
                        values[++i] = count;
                        values[++i] = (IntPtr)byRef;
                    }
                    continue;
                }
                if (type.IsPointer && next < tokens.Count && tokens[next].StartsWith("buf:"))
                {
                    int size = int.Parse(tokens[next++].Substring(4), CultureInfo.InvariantCulture);
                    byte* block = LayerControlHost.Alloc<byte>(size);
                    Type element = type.GetElementType();
                    values[i] = (IntPtr)block;
                    blocks[i] = () => element == typeof(sbyte) || element == typeof(byte) ? "\"" + new string((sbyte*)block) + "\""
                        : element == typeof(char) ? "\"" + new string((char*)block) + "\""
                        : string.Join(", ", Enumerable.Range(0, size / 4).Select(k => ((int*)block)[k]));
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
            // "ptr:N" is a pointer's word: the form that has a pointer there takes it.
            if (type == typeof(string))
            {
                return token.StartsWith("ptr:") ? throw new ArgumentException("a pointer word") : token;
            }
            // A pointer argument goes as an IntPtr: Mono's Invoke refuses a boxed Pointer.
            if (type.IsPointer && token.StartsWith("ptr:"))
            {
                return new IntPtr(long.Parse(token.Substring(4), CultureInfo.InvariantCulture));
            }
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
            else if (token.StartsWith("this:"))
            {
                arg.ParamType = MBParamType.ThisParam;
                arg.Data = int.Parse(token.Substring(5), CultureInfo.InvariantCulture);
            }
            else
            {
                arg.ParamType = MBParamType.String;
                arg.Data = token;
            }
            return arg;
        }

        /// <summary>
        /// The host's value kind of a word's SimpleArg; "this:ID" names an object by its id.
        /// </summary>
        private static Engine.ALLTYPE_TYPE AllTypeOf(MBParamType type)
        {
            switch (type)
            {
                case MBParamType.Integer:
                    return Engine.ALLTYPE_TYPE.ALLTYPE_LONG;
                case MBParamType.Float:
                    return Engine.ALLTYPE_TYPE.ALLTYPE_DOUBLE;
                case MBParamType.Logical:
                    return Engine.ALLTYPE_TYPE.ALLTYPE_LOGICAL;
                case MBParamType.ThisParam:
                    return Engine.ALLTYPE_TYPE.ALLTYPE_THIS;
                default:
                    return Engine.ALLTYPE_TYPE.ALLTYPE_STRING;
            }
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
