// One concept under several names: the other names as aliases (shared/DESIGN.md).
global using ALLTYPE = TeltaTro.Engine.ALLTYPE;
global using ALLTYPE_TYPE = TeltaTro.Engine.ALLTYPE_TYPE;
global using e_win_type = TeltaTro.Engine.e_win_type;
global using Engine = TeltaTro.Engine;
global using MbParamType = TeltaTro.MelsaNex.Interop.MBParamType;
global using e_help_context = TeltaTro.MelsaNex.Interop.HelpContext;
global using Methods = Module1;
global using NativeMethods = Module1;
