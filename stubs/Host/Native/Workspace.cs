// The plain stand-in of the native host: the errors it met reading a workspace, its going on with
// a workspace (EnvSave), the Win32 beep the workspace error dialog sounds, and its DBMS connections
// as the open-tables dialog asks about them. It prints the beep and EnvSave; the Oracle connections
// are those listed in s_oracleConnections.
using System;
using System.Collections.Generic;

internal partial class Module1
{
    internal static readonly List<string> s_workspaceErrors = new List<string>();
    internal static readonly HashSet<uint> s_oracleConnections = new HashSet<uint>();

    internal static void ClearWorkspaceErrors()
    {
        s_workspaceErrors.Clear();
    }

    internal static void EnvSave(short flags)
    {
        Console.WriteLine("host: EnvSave {0}", flags);
    }

    internal static int MessageBeep(uint type)
    {
        Console.WriteLine("host: beep {0}", type);
        return 1;
    }

    internal static short IsOracle(uint hConnection)
    {
        return (short)(s_oracleConnections.Contains(hConnection) ? 1 : 0);
    }
}
