// The plain stand-in of the native host: the region and line style pickers that a layout frame's
// properties dialog opens. The stand-in has no user: it prints what it was asked and answers
// s_styleDialogAnswer, with the style as it was given.
using System;

internal partial class Module1
{
    /// <summary>
    /// What the user does in the style pickers: 1 OK, 0 Cancel.
    /// </summary>
    internal static short s_styleDialogAnswer = 1;

    internal static unsafe short RegionStyleDialog(TOOL_SETTINGS* tools, uint mixedTools, uint* changedTools)
    {
        return StyleDialog("region", tools, mixedTools, changedTools);
    }

    internal static unsafe short LineStyleDialog(TOOL_SETTINGS* tools, uint mixedTools, uint* changedTools)
    {
        return StyleDialog("line", tools, mixedTools, changedTools);
    }

    private static unsafe short StyleDialog(string kind, TOOL_SETTINGS* tools, uint mixedTools, uint* changedTools)
    {
        Console.WriteLine("host: {0} style dialog (fill 0x{1:x6}, border 0x{2:x6} width {3}, mixed 0x{4:x}) -> {5}",
            kind, tools->Brush.forecolor, tools->Border.color, tools->Border.penwidth, mixedTools, s_styleDialogAnswer);
        if (changedTools != null)
        {
            *changedTools = 0;
        }
        return s_styleDialogAnswer;
    }
}
