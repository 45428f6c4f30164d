// The plain stand-in of the native host: the structs its legend designer glue shares with the
// program (a layer's stacked styles, an open file of the C runtime, the designer window asked
// for its reference samples). Layouts and numbers are the stand-in's own.
using System.Runtime.InteropServices;

/// <summary>
/// The styles a layer draws its objects with, one pass each, the first pass first.
/// </summary>
public unsafe struct MultiPassStyle
{
    public const int MaxPasses = 8;
    public int count;
    public fixed uint hStyles[MaxPasses];
}

/// <summary>
/// An open file (FILE) of the host's C runtime.
/// </summary>
public struct _iobuf
{
    public int fd;
}

public struct LegendDesignerControllerHandle
{
    public int win;
    public short success;
}
