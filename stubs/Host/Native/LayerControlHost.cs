// The plain stand-in of the native host: its map windows (their documents and layer lists) and the
// tables they show, as the layer control reads them. The host's data lies below 4 GB so that the
// addresses the program keeps as 32-bit handles stay valid.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe class LayerControlHost
{
    private static readonly Dictionary<int, IntPtr> _mapInfos = new Dictionary<int, IntPtr>();
    private static readonly Dictionary<int, IntPtr> _viewDocs = new Dictionary<int, IntPtr>();
    private static readonly Dictionary<int, IntPtr> _titles = new Dictionary<int, IntPtr>();
    private static readonly Dictionary<uint, LcHostTable> _tables = new Dictionary<uint, LcHostTable>();

    /// <summary>
    /// A table as the layer control sees it: its columns, default styles and whether it can be
    /// mapped or holds a default theme.
    /// </summary>
    public class LcHostTable
    {
        public uint Handle;
        public List<string> Columns = new List<string>();
        public bool Mappable = true;
        public bool HasDefaultTheme;
        public bool ReadOnly;
        public TOOL_SETTINGS* DefaultStyles;
    }

    /// <summary>
    /// Hotlink lists by handle.
    /// </summary>
    public static Dictionary<uint, List<IntPtr>> Hotlinks { get; } = new Dictionary<uint, List<IntPtr>>();

    public static uint LastHotlinkHandle;

    /// <summary>
    /// The controls of the layer control dialog a MapBasic program hid (LC_DIALOG_CONTROL).
    /// </summary>
    public static List<int> HiddenDialogControls { get; } = new List<int>();

    /// <summary>
    /// Preferences: add a table's default theme with it, warn before losing labels or themes.
    /// </summary>
    public static short AutoDefaultTheme = 1;
    public static short LabelWarning;
    public static short ThemeWarning;

    /// <summary>
    /// What the expression dialog answers: the expression, or null for Cancel.
    /// </summary>
    public static string ExpressionAnswer;

    /// <summary>
    /// What the style picker answers: 1 (OK) or 0 (Cancel), the styles chosen and which parts of
    /// them were changed (TOOL_NAME bits).
    /// </summary>
    public static short StylePickerAnswer;
    public static TOOL_SETTINGS StylePickerResult;
    public static uint StylePickerChangedTools;

    /// <summary>
    /// The map windows, the frontmost first.
    /// </summary>
    public static List<int> Maps { get; } = new List<int>();

    public static LcHostTable Table(uint hTable)
    {
        LcHostTable table;
        _tables.TryGetValue(hTable, out table);
        return table;
    }

    public static T* Alloc<T>(int count = 1) where T : unmanaged
    {
        int size = sizeof(T) * Math.Max(count, 1);
        byte* memory = (byte*)DataGridHost.AllocBelow4GB(size);
        for (int i = 0; i < size; i++)
        {
            memory[i] = 0;
        }
        return (T*)memory;
    }

    public static void SetText(sbyte* buffer, int size, string text)
    {
        byte[] bytes = System.Text.Encoding.Default.GetBytes(text ?? string.Empty);
        int length = Math.Min(bytes.Length, size - 1);
        for (int i = 0; i < length; i++)
        {
            buffer[i] = (sbyte)bytes[i];
        }
        buffer[length] = 0;
    }

    /// <summary>
    /// Opens a table: its default styles are a black line, a white fill with a black border and a
    /// black 12 point symbol.
    /// </summary>
    public static LcHostTable OpenTable(string alias, string path = null)
    {
        LcHostTable table = new LcHostTable();
        table.Handle = Module1.HostOpenTable(alias, path ?? "/data/" + alias + ".tab", (int)TeltaTro.MelsaNex.Dialogs.enTableType.Native);
        table.DefaultStyles = Alloc<TOOL_SETTINGS>();
        table.DefaultStyles->Pen = new s_cpen { penwidth = 1, size = 1, pattern = 2 };
        table.DefaultStyles->Border = new s_cpen { penwidth = 1, size = 1, pattern = 2 };
        table.DefaultStyles->Brush = new XBRUSH { pattern = 2, forecolor = 0xFFFFFF, backcolor = -1 };
        table.DefaultStyles->Symbol.code = 35;
        table.DefaultStyles->Symbol.size = 12;
        _tables[table.Handle] = table;
        return table;
    }

    /// <summary>
    /// Opens a map window in front of the others, with its cosmetic table and no layers.
    /// </summary>
    public static int OpenMap(string title)
    {
        int win = DataGridHost.NewTableId();
        wininfo* info = Alloc<wininfo>();
        info->win = win;
        info->type = Win_Types.WIN_MAPPER;
        VIEW_DOC* doc = Alloc<VIEW_DOC>();
        LcHostTable cosmetic = OpenTable("Cosmetic" + win);
        cosmetic.Mappable = false;
        doc->MetadataTable = (int)cosmetic.Handle;
        doc->ViewLayers = Alloc<LayerList>();
        _mapInfos[win] = (IntPtr)info;
        _viewDocs[win] = (IntPtr)doc;
        _titles[win] = Marshal.StringToHGlobalAnsi(title);
        Maps.Insert(0, win);
        Module1.HostOpenWindow(win);
        DataGridHost.FrontWindow = win;
        Module1._mapwin = win;
        return win;
    }

    public static wininfo* Info(int win)
    {
        IntPtr info;
        return _mapInfos.TryGetValue(win, out info) ? (wininfo*)info : null;
    }

    public static VIEW_DOC* ViewDoc(int win)
    {
        IntPtr doc;
        return _viewDocs.TryGetValue(win, out doc) ? (VIEW_DOC*)doc : null;
    }

    /// <summary>
    /// The window's title as host text; null for a window that is not a map.
    /// </summary>
    public static sbyte* Title(int win)
    {
        IntPtr title;
        return _titles.TryGetValue(win, out title) ? (sbyte*)title : null;
    }

    /// <summary>
    /// Adds an entry at the bottom of a layer list.
    /// </summary>
    private static LayerListEntry* AddEntry(LayerList* list)
    {
        LayerListEntry* entries = Alloc<LayerListEntry>(list->count + 1);
        for (int i = 0; i < list->count; i++)
        {
            entries[i] = list->entries[i];
        }
        list->entries = entries;
        return entries + list->count++;
    }

    /// <summary>
    /// Adds a layer of the table at the bottom of the list (the map's own list when list is null),
    /// drawn with one style, a copy of the table's default, and labelled with a black font.
    /// </summary>
    public static VIEWLAYER* AddLayer(int win, LayerList* list, uint hTable, VIEWLAYER_KIND kind = VIEWLAYER_KIND.VL_TABLE)
    {
        LayerListEntry* entry = AddEntry(list != null ? list : ViewDoc(win)->ViewLayers);
        VIEWLAYER* layer = Alloc<VIEWLAYER>();
        layer->TableDef = (int)hTable;
        layer->kind = (short)kind;
        layer->visible = 1;
        layer->alpha = 255;
        layer->numStyles = 1;
        layer->styles = Alloc<TOOL_SETTINGS>();
        *layer->styles = *Table(hTable).DefaultStyles;
        layer->defStyles = Table(hTable).DefaultStyles;
        layer->rasterStyles = kind == VIEWLAYER_KIND.VL_RASTER ? Alloc<ImageStyles>() : null;
        LABELDEF* label = Alloc<LABELDEF>();
        label->font = Alloc<TOOL_SETTINGS>();
        SetText(label->font->__FONT.szFontName, 32, "Arial");
        label->font->__FONT.itsPointsHigh = 9;
        layer->LabelDef = (uint)label;
        SetText(layer->zoomUnits, 16, "mi");
        SetText(label->units.name, 16, "mi");
        entry->layer = layer;
        entry->visible = 1;
        return layer;
    }

    /// <summary>
    /// Adds a group at the bottom of the list (the map's own list when list is null); its layer
    /// list is returned.
    /// </summary>
    public static LayerList* AddGroup(int win, LayerList* list, string name)
    {
        LayerListEntry* entry = AddEntry(list != null ? list : ViewDoc(win)->ViewLayers);
        entry->group = Alloc<LayerList>();
        entry->visible = 1;
        SetText(entry->name, 64, name);
        return entry->group;
    }

    /// <summary>
    /// The line form: adds a layer of the table last opened under the alias at the bottom of the
    /// named group (of the map's own list when group is null).
    /// </summary>
    public static VIEWLAYER* AddLayer(int win, string alias, string group = null)
    {
        IntPtr name = Marshal.StringToHGlobalAnsi(alias);
        uint hTable = Module1.TableAliasToHandle((sbyte*)name);
        Marshal.FreeHGlobal(name);
        return AddLayer(win, group != null ? FindGroup(ViewDoc(win)->ViewLayers, group) : null, hTable);
    }

    /// <summary>
    /// The line form: adds a group at the bottom of the map's own list.
    /// </summary>
    public static void AddGroup(int win, string name)
    {
        AddGroup(win, null, name);
    }

    /// <summary>
    /// The layer list of the group of that name, searched depth first; null when there is none.
    /// </summary>
    private static LayerList* FindGroup(LayerList* list, string name)
    {
        for (int i = 0; i < list->count; i++)
        {
            LayerListEntry* entry = list->entries + i;
            if (entry->group != null)
            {
                LayerList* found = new string(entry->name) == name ? entry->group : FindGroup(entry->group, name);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Adds a style or label override to the layer for this zoom range.
    /// </summary>
    public static VIEWLAYER_OVERRIDE* AddOverride(VIEWLAYER* layer, bool label, double minZoom, double maxZoom)
    {
        int count = label ? layer->numLabelOverrides : layer->numStyleOverrides;
        VIEWLAYER_OVERRIDE* overrides = Alloc<VIEWLAYER_OVERRIDE>(count + 1);
        VIEWLAYER_OVERRIDE* old = label ? layer->labelOverrides : layer->styleOverrides;
        for (int i = 0; i < count; i++)
        {
            overrides[i] = old[i];
        }
        VIEWLAYER_OVERRIDE* added = overrides + count;
        added->minZoom = minZoom;
        added->maxZoom = maxZoom;
        added->enabled = 1;
        added->alpha = 255;
        added->numStyles = 1;
        added->styles = Alloc<TOOL_SETTINGS>();
        *added->styles = *layer->styles;
        SetText(added->units, 16, "mi");
        if (label)
        {
            layer->labelOverrides = overrides;
            layer->numLabelOverrides = count + 1;
        }
        else
        {
            layer->styleOverrides = overrides;
            layer->numStyleOverrides = count + 1;
        }
        return added;
    }

    /// <summary>
    /// The n-th layer of the map (counted from 1 depth first, groups not counted); null when there
    /// is none.
    /// </summary>
    public static VIEWLAYER* Layer(int win, int layerId)
    {
        VIEW_DOC* doc = ViewDoc(win);
        int count = 0;
        return doc != null ? FindLayer(doc->ViewLayers, layerId, ref count) : null;
    }

    private static VIEWLAYER* FindLayer(LayerList* list, int layerId, ref int count)
    {
        for (int i = 0; i < list->count; i++)
        {
            LayerListEntry* entry = list->entries + i;
            if (entry->group != null)
            {
                VIEWLAYER* found = FindLayer(entry->group, layerId, ref count);
                if (found != null)
                {
                    return found;
                }
            }
            else if (++count == layerId)
            {
                return entry->layer;
            }
        }
        return null;
    }
}
