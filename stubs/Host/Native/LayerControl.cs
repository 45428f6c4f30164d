// The plain stand-in of the native host: the functions its maps, layers, tables and dialogs offer
// the layer control, over its model in LayerControlHost. Dialogs the host would show print what
// they show and answer with what the stand-in was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    #region Memory

    /// <summary>
    /// A zeroed block for a copy of styles, below 4 GB.
    /// </summary>
    internal static unsafe void* AllocStyles(uint size)
    {
        return LayerControlHost.Alloc<byte>((int)size);
    }

    /// <summary>
    /// The stand-in's blocks lie in pages it keeps for the process: freeing them is a no-op.
    /// </summary>
    internal static unsafe void FreeStyles(void* block)
    {
    }

    #endregion

    #region Windows and maps

    internal static int GetMapWindowCount()
    {
        return LayerControlHost.Maps.Count;
    }

    internal static int GetMapWindow(int index)
    {
        return LayerControlHost.Maps[index];
    }

    /// <summary>
    /// The frontmost window of the type; only map windows (Win_Types.WIN_MAPPER) are known.
    /// </summary>
    internal static int get_active_window(int type)
    {
        return type == Win_Types.WIN_MAPPER && LayerControlHost.Maps.Count > 0 ? LayerControlHost.Maps[0] : 0;
    }

    internal static unsafe sbyte* get_window_title(int win)
    {
        return LayerControlHost.Title(win);
    }

    internal static unsafe short WindowIsVisible(int win)
    {
        return (short)(LayerControlHost.Title(win) != null || DataGridHost.Window(win) != null ? 1 : 0);
    }

    internal static unsafe VIEW_DOC* GetViewDoc(int win)
    {
        return LayerControlHost.ViewDoc(win);
    }

    internal static unsafe short ViewLabelSelectionEnabled(int win)
    {
        VIEW_DOC* doc = LayerControlHost.ViewDoc(win);
        return doc != null ? doc->labelSelection : (short)0;
    }

    /// <summary>
    /// The map window the host's map commands work on.
    /// </summary>
    internal static int _mapwin;

    internal static unsafe short MapHasCustomLabelOrder(int win)
    {
        VIEW_DOC* doc = LayerControlHost.ViewDoc(win);
        return doc != null ? doc->customLabelOrder : (short)0;
    }

    internal static unsafe void xvt_note2(sbyte* text)
    {
        Console.WriteLine("host: note \"{0}\"", new string(text));
    }

    #endregion

    #region Layers

    /// <summary>
    /// The handle (address) of the map's layer; 0 when there is none.
    /// </summary>
    internal static unsafe uint GetViewLayer(int win, int layerId)
    {
        return (uint)LayerControlHost.Layer(win, layerId);
    }

    internal static unsafe uint ViewTable2(VIEWLAYER* pViewLayer)
    {
        return (uint)pViewLayer->TableDef;
    }

    internal static unsafe short filter_viewlayer_raster(VIEWLAYER* pViewLayer)
    {
        return (short)(pViewLayer->kind == (short)VIEWLAYER_KIND.VL_RASTER ? 1 : 0);
    }

    internal static unsafe short filter_viewlayer_WMS(VIEWLAYER* pViewLayer)
    {
        return (short)(pViewLayer->kind == (short)VIEWLAYER_KIND.VL_WMS ? 1 : 0);
    }

    internal static unsafe short filter_viewlayer_tileserver(VIEWLAYER* pViewLayer)
    {
        return (short)(pViewLayer->kind == (short)VIEWLAYER_KIND.VL_TILESERVER ? 1 : 0);
    }

    internal static unsafe short filter_viewlayer_grid(VIEWLAYER* pViewLayer)
    {
        return (short)(pViewLayer->kind == (short)VIEWLAYER_KIND.VL_GRID ? 1 : 0);
    }

    internal static unsafe short ViewLayersTableIsEditable(uint hViewLayer)
    {
        VIEWLAYER* pViewLayer = (VIEWLAYER*)hViewLayer;
        return (short)(pViewLayer->kind == (short)VIEWLAYER_KIND.VL_TABLE && pViewLayer->FiltType == 0 ? 1 : 0);
    }

    /// <summary>
    /// A layer of a table with edits not saved makes the host ask before it is removed.
    /// </summary>
    internal static unsafe short LayerNeedsSaveDiscardPrompt(int win, int layerId)
    {
        VIEWLAYER* pViewLayer = LayerControlHost.Layer(win, layerId);
        return (short)(pViewLayer != null && GraphicBaseTable((uint)pViewLayer->TableDef)->editInfo != 0 ? 1 : 0);
    }

    /// <summary>
    /// A seamless table opens the sheet it reads; the stand-in's tables are all open.
    /// </summary>
    internal static void SeamlessSheetUse(uint table, int sheet)
    {
    }

    internal static unsafe int DBL_GetNumAreaObjects(DBLAYER* layer)
    {
        return layer->numArea;
    }

    internal static unsafe int DBL_GetNumLineObjects(DBLAYER* layer)
    {
        return layer->numLine;
    }

    internal static unsafe int DBL_GetNumPointObjects(DBLAYER* layer)
    {
        return layer->numPoint;
    }

    internal static unsafe int DBL_GetNumMiscObjects(DBLAYER* layer)
    {
        return layer->numMisc;
    }

    /// <summary>
    /// A zoom rounded as the map shows it in its unit: to 6 significant digits.
    /// </summary>
    internal static unsafe double ViewRoundDouble(double value, UNIT_INFO* unit)
    {
        return value == 0 ? 0 : Math.Round(value, Math.Max(0, 5 - (int)Math.Floor(Math.Log10(Math.Abs(value)))));
    }

    /// <summary>
    /// Whether a table's labels show at this zoom: those of a table with labels show at any zoom.
    /// </summary>
    internal static short MILabelDisplayLabels(uint table, double zoom, short units)
    {
        return (short)(LayerControlHost.Table(table) != null ? 1 : 0);
    }

    #endregion

    #region Tables

    internal static int GetOpenTableCount()
    {
        return s_openTables.Count;
    }

    internal static uint GetOpenTable(int index)
    {
        return s_openTables[index];
    }

    internal static unsafe sbyte* TableAlias(uint hTable)
    {
        return hTable != 0 ? ((table*)hTable)->name : null;
    }

    internal static short TableHasDefaultTheme(uint hTable)
    {
        LayerControlHost.LcHostTable table = LayerControlHost.Table(hTable);
        return (short)(table != null && table.HasDefaultTheme ? 1 : 0);
    }

    internal static unsafe TOOL_SETTINGS* TableDefaultStyles(uint hTable)
    {
        LayerControlHost.LcHostTable table = LayerControlHost.Table(hTable);
        return table != null ? table.DefaultStyles : null;
    }

    internal static unsafe basetable* GraphicBaseTable(uint hTable)
    {
        return (basetable*)((table*)hTable)->htab;
    }

    internal static int TableColumnCount(uint hTable)
    {
        LayerControlHost.LcHostTable table = LayerControlHost.Table(hTable);
        return table != null ? table.Columns.Count : 0;
    }

    internal static unsafe sbyte* TableColumnName(uint hTable, int index)
    {
        return (sbyte*)Marshal.StringToHGlobalAnsi(LayerControlHost.Table(hTable).Columns[index]);
    }

    /// <summary>
    /// The table filter of the layer control's Add Layer dialog: tables a map can show.
    /// </summary>
    internal static short filter_mappabletables(int table)
    {
        LayerControlHost.LcHostTable hostTable = LayerControlHost.Table((uint)table);
        return (short)(hostTable != null && hostTable.Mappable ? 1 : 0);
    }

    /// <summary>
    /// Whether the table's metadata can be written: not for a table opened read-only.
    /// </summary>
    internal static short TableMetadataWritable(uint hTable)
    {
        LayerControlHost.LcHostTable table = LayerControlHost.Table(hTable);
        return (short)(table != null && !table.ReadOnly ? 1 : 0);
    }

    internal static short StoreStyleMetadata(uint hViewLayer, uint hStyles, sbyte styleType)
    {
        Console.WriteLine("host: style metadata of layer {0:X} ({1})", hViewLayer, (char)styleType);
        return 1;
    }

    #endregion

    #region Hotlinks

    internal static int HotlinkCount(uint hHotlinks)
    {
        List<IntPtr> list;
        return LayerControlHost.Hotlinks.TryGetValue(hHotlinks, out list) ? list.Count : 0;
    }

    internal static unsafe HOTLINK* HotlinkGet(uint hHotlinks, int index)
    {
        return (HOTLINK*)LayerControlHost.Hotlinks[hHotlinks][index];
    }

    internal static uint HotlinkCreate(uint hTable)
    {
        LayerControlHost.Hotlinks[++LayerControlHost.LastHotlinkHandle] = new List<IntPtr>();
        s_hotlinkTables[LayerControlHost.LastHotlinkHandle] = hTable;
        return LayerControlHost.LastHotlinkHandle;
    }

    internal static unsafe void HotlinkAdd(uint hHotlinks, sbyte* expression, short mode, short relative, short enabled, sbyte* alias)
    {
        HOTLINK* hotlink = LayerControlHost.Alloc<HOTLINK>();
        LayerControlHost.SetText(hotlink->expression, 256, new string(expression));
        LayerControlHost.SetText(hotlink->alias, 64, new string(alias));
        hotlink->mode = mode;
        hotlink->relative = relative;
        hotlink->enabled = enabled;
        LayerControlHost.Hotlinks[hHotlinks].Add((IntPtr)hotlink);
    }

    internal static void HotlinkWriteMetadata(uint hHotlinks)
    {
        Console.WriteLine("host: hotlinks {0} written into their table's metadata", hHotlinks);
        s_metadataHotlinks[s_hotlinkTables[hHotlinks]] = new List<IntPtr>(LayerControlHost.Hotlinks[hHotlinks]);
    }

    internal static void HotlinkDestroy(uint hHotlinks)
    {
        LayerControlHost.Hotlinks.Remove(hHotlinks);
    }

    #endregion

    #region Preferences and dialogs

    internal static short GetPrefAutoDefaultTheme()
    {
        return LayerControlHost.AutoDefaultTheme;
    }

    internal static short GetPrefLabelWarning()
    {
        return LayerControlHost.LabelWarning;
    }

    internal static short GetPrefThemeWarning()
    {
        return LayerControlHost.ThemeWarning;
    }

    /// <summary>
    /// The host's raster style window over a raster layer's styles; the stand-in prints it and
    /// opens it (1).
    /// </summary>
    internal static unsafe short ShowRasterStyleWindow(uint hLayer, ImageStyles* styles, int owner, int shadowWindow, int layerId)
    {
        Console.WriteLine("host: raster style window of layer {0}", layerId);
        return 1;
    }

    internal static int LcDialogOverrideCount()
    {
        return LayerControlHost.HiddenDialogControls.Count;
    }

    internal static int LcDialogOverride(int index)
    {
        return LayerControlHost.HiddenDialogControls[index];
    }

    /// <summary>
    /// The expression dialog: prints the table and the expression it starts with and answers
    /// LayerControlHost.ExpressionAnswer (0 for Cancel when that is null).
    /// </summary>
    internal static unsafe short ExpressionDialog(sbyte* table, sbyte* expression, int size)
    {
        Console.WriteLine("host: expression dialog on {0}: \"{1}\"", new string(table), new string(expression));
        if (LayerControlHost.ExpressionAnswer == null)
        {
            return 0;
        }
        LayerControlHost.SetText(expression, size, LayerControlHost.ExpressionAnswer);
        return 1;
    }

    #endregion

    #region Styles

    /// <summary>
    /// The host's style picker: prints its kind and answers LayerControlHost.StylePickerAnswer
    /// (0 for Cancel), the styles chosen being LayerControlHost.StylePickerResult, of which the
    /// attributes in LayerControlHost.StylePickerChangedTools were changed.
    /// </summary>
    internal static unsafe short StylePickerDialog(HWND__* owner, int styleType, TOOL_SETTINGS* tools, uint* changedTools, short penInterleaved, short showFontSize)
    {
        Console.WriteLine("host: style picker {0} -> {1}", styleType, LayerControlHost.StylePickerAnswer);
        if (LayerControlHost.StylePickerAnswer == 0)
        {
            return 0;
        }
        *tools = LayerControlHost.StylePickerResult;
        *changedTools = LayerControlHost.StylePickerChangedTools;
        return 1;
    }

    /// <summary>
    /// Each Change...Attributes copies its part of the styles when the changed-tools mask names
    /// it (TOOL_NAME) and it differs; 1 when it did.
    /// </summary>
    internal static unsafe short ChangePenAttributes(s_cpen* target, s_cpen* source, uint toolName)
    {
        return ChangePart(target, source, sizeof(s_cpen), toolName, TOOL_NAME.TN_PEN);
    }

    internal static unsafe short ChangeBorderAttributes(s_cpen* target, s_cpen* source, uint toolName)
    {
        return ChangePart(target, source, sizeof(s_cpen), toolName, TOOL_NAME.TN_BORDER);
    }

    internal static unsafe short ChangeBrushAttributes(XBRUSH* target, XBRUSH* source, uint toolName)
    {
        return ChangePart(target, source, sizeof(XBRUSH), toolName, TOOL_NAME.TN_BRUSH);
    }

    internal static unsafe short ChangeSymbolAttributes(SYMBOL* target, SYMBOL* source, uint toolName)
    {
        return ChangePart(target, source, sizeof(SYMBOL), toolName, TOOL_NAME.TN_SYMBOL);
    }

    internal static unsafe short ChangeFontAttributes(XFONT* target, XFONT* source, uint toolName)
    {
        return ChangePart(target, source, sizeof(XFONT), toolName, TOOL_NAME.TN_FONT);
    }

    private static unsafe short ChangePart(void* target, void* source, int size, uint toolName, TOOL_NAME part)
    {
        if ((toolName & (uint)part) == 0)
        {
            return 0;
        }
        byte* to = (byte*)target;
        byte* from = (byte*)source;
        short changed = 0;
        for (int i = 0; i < size; i++)
        {
            if (to[i] != from[i])
            {
                to[i] = from[i];
                changed = 1;
            }
        }
        return changed;
    }

    #endregion
}