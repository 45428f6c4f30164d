// The plain stand-in of the native host: a table as the program reads it through the table
// handle (the handle is the struct's address): the handle of its base table, then its alias. The
// base table holds the library GUID of a managed table at byte 1388.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct table
{
    public uint htab;
    public fixed sbyte name[32];
}
