// The plain stand-in of the native host: what its layout windows offer the program (the style
// pickers a frame's properties dialog opens, its page setup, the image frames of workspaces,
// the drawing into print and export windows, the inactive images of map frames and
// their attributions and adornments), its memory calls and the geometry its GML writer reads. The
// stand-in has no user and no screen: it prints what it was asked, keeps what it was given in its
// records and answers from them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// What the user does in the style pickers: 1 OK, 0 Cancel.
    /// </summary>
    internal static short s_styleDialogAnswer = 1;

    /// <summary>
    /// The host's page setup: letter paper, a 300 dpi printer.
    /// </summary>
    internal static readonly unsafe PAGE_SETUP* pGlobalPageSetup = NewPageSetup();

    /// <summary>
    /// What was drawn into output windows (print and export), one line each.
    /// </summary>
    internal static readonly List<string> s_drawn = new List<string>();

    /// <summary>
    /// The windows an off-screen drawing is open on.
    /// </summary>
    internal static readonly HashSet<int> s_osbmDrawing = new HashSet<int>();

    /// <summary>
    /// The map documents that show a tile server layer, and the windows that have adornments.
    /// </summary>
    internal static readonly HashSet<IntPtr> s_tileServerViews = new HashSet<IntPtr>();
    internal static readonly HashSet<int> s_adornedWindows = new HashSet<int>();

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

    private static unsafe PAGE_SETUP* NewPageSetup()
    {
        PAGE_SETUP* setup = (PAGE_SETUP*)Marshal.AllocHGlobal(sizeof(PAGE_SETUP));
        *setup = new PAGE_SETUP();
        setup->paperWidth = 8.5;
        setup->paperHeight = 11;
        setup->scaleX = 300;
        setup->scaleY = 300;
        return setup;
    }

    #region Streams and memory

    /// <summary>
    /// Frees the block of the handle *pHandle (from falloc2) and clears the handle.
    /// </summary>
    internal static unsafe void ffree_(void** pHandle)
    {
        free(*(uint*)pHandle);
        *(uint*)pHandle = 0;
    }

    /// <summary>
    /// The C++ library's operator new: throws when the size can't be had.
    /// </summary>
    internal static unsafe void* @new(uint size)
    {
        if (size > int.MaxValue)
        {
            throw new OutOfMemoryException();
        }
        return Marshal.AllocHGlobal((int)Math.Max(size, 1u)).ToPointer();
    }

    #endregion

    #region Layout windows

    /// <summary>
    /// The host's paper unit (1 inches, 2 centimetres, 3 millimetres, 4 points, 5 picas).
    /// </summary>
    internal static short s_paperUnit = 1;

    /// <summary>
    /// A pen of the hollow pattern (1) draws nothing.
    /// </summary>
    internal static unsafe short IsNullPen(s_cpen* pen)
    {
        return (short)(pen->pattern == 1 ? 1 : 0);
    }

    internal static short GetPaperUnits()
    {
        return s_paperUnit;
    }

    /// <summary>
    /// The host updates its image frame of window win to the rectangle and mirroring it is given
    /// (printed).
    /// </summary>
    internal static unsafe void UpdateImageFrame(int win, LRECT* imageRect, short* bFlippedX)
    {
        Console.WriteLine("host: image frame of window {0} ({1}, {2}, {3}, {4}){5}", win, imageRect->left, imageRect->top,
            imageRect->right, imageRect->bottom, *bFlippedX != 0 ? " flipped" : "");
    }

    /// <summary>
    /// Draws a bitmap (width x height pixels, 32-bit BGRA rows) into an output window at (x, y)
    /// device pixels; 0 for no window.
    /// </summary>
    internal static unsafe short DrawBitmapIntoWindow(int win, int x, int y, int width, int height, uint* pixels)
    {
        if (win == 0 || pixels == null)
        {
            return 0;
        }
        s_drawn.Add(string.Format("bitmap {0}x{1} at ({2},{3}) into {4}", width, height, x, y, win));
        return 1;
    }

    /// <summary>
    /// Draws the contents of window frameWin into the rectangle (device pixels) of an output window.
    /// </summary>
    internal static unsafe short PrintWindowIntoRect(int frameWin, int outputWin, s_rct* rect)
    {
        if (frameWin == 0 || outputWin == 0)
        {
            return 0;
        }
        s_drawn.Add(string.Format("window {0} at ({1},{2},{3},{4}) into {5}", frameWin, rect->left, rect->top, rect->right, rect->bottom, outputWin));
        return 1;
    }

    #endregion

    #region Inactive images of map frames

    /// <summary>
    /// The image can be drawn seamless when its viewport is not empty.
    /// </summary>
    internal static unsafe bool MakeInactiveImageSeamless(InactiveImage* image)
    {
        return image->m_ViewportTeltaTroCoordRect.getWidth() > 0 && image->m_ViewportTeltaTroCoordRect.getHeight() > 0;
    }

    internal static short osbm_begindrawing(int win, int flags)
    {
        if (win == 0)
        {
            return 0;
        }
        s_osbmDrawing.Add(win);
        return 1;
    }

    internal static void osbm_enddrawing(int win, int flags)
    {
        s_osbmDrawing.Remove(win);
    }

    internal static unsafe short HaveVisibleVLWithTileServer(VIEW_DOC* doc)
    {
        return (short)(s_tileServerViews.Contains((IntPtr)doc) ? 1 : 0);
    }

    internal static unsafe short ViewDrawAllAttributions(int win, VIEW_DOC* doc, int flags, s_rct* rect, s_rct* clip, short lastLayer, int options)
    {
        if (!s_osbmDrawing.Contains(win))
        {
            return 0;
        }
        s_drawn.Add(string.Format("attributions of layers 0-{0} into {1}", lastLayer, win));
        return 1;
    }

    internal static short WindowHasAdornments(int win)
    {
        return (short)(s_adornedWindows.Contains(win) ? 1 : 0);
    }

    internal static unsafe short Adornment_Print(uint hAdornment, int win, s_rct* rect, int flags)
    {
        if (!s_osbmDrawing.Contains(win))
        {
            return 0;
        }
        s_drawn.Add(string.Format("adornment {0} into {1}", hAdornment, win));
        return 1;
    }

    #endregion

    #region Geometry

    /// <summary>
    /// The host's projection list: the CoordSys clause of each EPSG code it knows.
    /// </summary>
    internal static readonly Dictionary<int, string> s_projections = new Dictionary<int, string>
    {
        { 4326, "CoordSys Earth Projection 1, 104" },
        { 3857, "CoordSys Earth Projection 10, 157, \"m\", 0" }
    };

    /// <summary>
    /// The CoordSys clause of an EPSG code into the buffer; 0 for a code not in the list or a
    /// buffer too short.
    /// </summary>
    internal static unsafe short EPSGToCoordSys(int code, sbyte* coordSys, int length)
    {
        string clause;
        if (!s_projections.TryGetValue(code, out clause) || clause.Length + 1 > length)
        {
            return 0;
        }
        for (int i = 0; i < clause.Length; i++)
        {
            coordSys[i] = (sbyte)clause[i];
        }
        coordSys[clause.Length] = 0;
        return 1;
    }

    /// <summary>
    /// The EPSG code of a CoordSys clause (spaces and case aside); 0 for a clause not in the list.
    /// </summary>
    internal static unsafe int CoordSysToEPSG(sbyte* coordSys)
    {
        string clause = System.Text.RegularExpressions.Regex.Replace(new string(coordSys), @"\s+", " ").Trim();
        foreach (var projection in s_projections)
        {
            if (string.Equals(projection.Value, clause, StringComparison.OrdinalIgnoreCase))
            {
                return projection.Key;
            }
        }
        return 0;
    }

    /// <summary>
    /// The stand-in keeps coordinates in millionths of a user unit.
    /// </summary>
    internal static unsafe void SysToUser(LPNT* from, DPNT* to, int convType, int count)
    {
        for (int i = 0; i < count; i++)
        {
            to[i].x = from[i].x / 1000000.0;
            to[i].y = from[i].y / 1000000.0;
        }
    }

    internal static unsafe short CollectionHasMpoint(OBJECT* collection)
    {
        return (short)(collection->mpoint_o != 0 ? 1 : 0);
    }

    internal static unsafe short CollectionHasPline(OBJECT* collection)
    {
        return (short)(collection->pline_o != 0 ? 1 : 0);
    }

    internal static unsafe short CollectionHasRegion(OBJECT* collection)
    {
        return (short)(collection->region_o != 0 ? 1 : 0);
    }

    #endregion
}
