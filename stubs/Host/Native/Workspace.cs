// The plain stand-in of the native host: its clearing of the errors it met reading a workspace (it
// keeps none), its going on with a workspace (EnvSave), the Win32 beep the workspace error dialog
// sounds, and its DBMS connections as the open-tables dialog asks about them. It prints the beep and
// EnvSave; the Oracle connections are those listed in s_oracleConnections.
using System;
using System.Collections.Generic;

internal partial class Module1
{
    internal static readonly HashSet<uint> s_oracleConnections = new HashSet<uint>();

    internal static void ClearWorkspaceErrors()
    {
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
