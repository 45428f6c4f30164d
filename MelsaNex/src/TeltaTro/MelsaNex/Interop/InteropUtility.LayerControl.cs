using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        public static unsafe int MapBasicWindowIDFromWindow(void* windowId)
        {
            return MapBasicWindowIDFromWindow((int)windowId);
        }

        internal static unsafe bool IsValidDocumentWindowId(void* win)
        {
            return IsValidDocumentWindowId((int)win);
        }

        /// <summary>
        /// The host's map windows, front to back.
        /// </summary>
        public static List<int> GetMapWindowList()
        {
            List<int> windows = new List<int>();
            int count = Module1.GetMapWindowCount();
            for (int i = 0; i < count; i++)
            {
                windows.Add(Module1.GetMapWindow(i));
            }
            return windows;
        }

        /// <summary>
        /// The frontmost window of this type; 0 when there is none.
        /// </summary>
        public static int GetActiveMapWindow(int winType)
        {
            return Module1.get_active_window(winType);
        }

        public static int GetActiveMap()
        {
            return GetActiveMapWindow(Win_Types.WIN_MAPPER);
        }

        public static int GetFrontDocWindow()
        {
            return Module1.get_front_doc_window();
        }

        /// <summary>
        /// 1 (Win_Types.WIN_MAPPER) for a map window, 0 for any other.
        /// </summary>
        public static int GetWindowType(int win)
        {
            return Module1.WindowIsType(win, Win_Types.WIN_MAPPER) != 0 ? Win_Types.WIN_MAPPER : 0;
        }

        public static unsafe int GetWindowType(void* win)
        {
            return GetWindowType((int)win);
        }

        public static unsafe string GetCaption(int win)
        {
            sbyte* caption = Module1.get_window_title(win);
            return caption != null ? new string(caption) : string.Empty;
        }

        public static bool IsWindowVisible(int win)
        {
            return Module1.WindowIsVisible(win) != 0;
        }

        public static void EnableMenu(int menuId, short enable)
        {
            Module1.EnableMenu(menuId, enable);
        }

        /// <summary>
        /// The host's string resource; null when it has none of that id.
        /// </summary>
        public static unsafe string GetResString(int id)
        {
            sbyte* text = Module1.strres(id);
            return text != null ? new string(text) : null;
        }

        /// <summary>
        /// A number as a MapBasic literal: a dot for the decimals whatever the culture, with
        /// bTrimZeros no trailing zeros.
        /// </summary>
        public static string DoubleToMBString(double value, bool bTrimZeros)
        {
            return value.ToString(bTrimZeros ? "0.##########" : "0.0000000000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The handle of a layer of a map window; 0 when there is no such layer.
        /// </summary>
        public static uint GetViewLayerHandle(int mapId, int layerId)
        {
            return Module1.GetViewLayer(mapId, layerId);
        }

        public static uint GetViewLayerHandle(uint mapId, int layerId)
        {
            return GetViewLayerHandle((int)mapId, layerId);
        }

        public static uint GetViewLayerHandle(UIntPtr mapId, int layerId)
        {
            return GetViewLayerHandle((int)(uint)mapId, layerId);
        }

        /// <summary>
        /// The open table of this alias; null when none is open under it.
        /// </summary>
        public static TableDefinition GetTableDefinition(string alias)
        {
            uint hTable = TableAliasToHandle(alias);
            return hTable != 0 ? GetTableDefinition(hTable) : null;
        }

        private static unsafe TableDefinition GetTableDefinition(uint hTable)
        {
            return new TableDefinition(new string(Module1.TableAlias(hTable)), Module1.TableHasDefaultTheme(hTable) != 0);
        }

        /// <summary>
        /// The open tables the filter takes, sorted by alias with bSorted.
        /// </summary>
        public static List<TableDefinition> GetOpenTableList(filterproc filter, bool bSorted)
        {
            List<TableDefinition> tables = new List<TableDefinition>();
            int count = Module1.GetOpenTableCount();
            for (int i = 0; i < count; i++)
            {
                uint hTable = Module1.GetOpenTable(i);
                if (filter == null || filter((int)hTable) != 0)
                {
                    tables.Add(GetTableDefinition(hTable));
                }
            }
            if (bSorted)
            {
                tables.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            }
            return tables;
        }

        public static unsafe string GetSelectionTableName()
        {
            uint hTable = GetSelectionTable();
            return hTable != 0 ? new string(Module1.TableAlias(hTable)) : string.Empty;
        }

        /// <summary>
        /// The names of the table's columns.
        /// </summary>
        public static unsafe void GetTableColumns(string tableName, List<string> columnNames, ColumnTypeFilter filter)
        {
            uint hTable = TableAliasToHandle(tableName);
            int count = Module1.TableColumnCount(hTable);
            for (int i = 0; i < count; i++)
            {
                columnNames.Add(new string(Module1.TableColumnName(hTable, i)));
            }
        }

        /// <summary>
        /// The host's expression dialog over the table's columns; false when cancelled, else the
        /// expression built is in expression.
        /// </summary>
        public static unsafe bool ShowExpressionDialog(ref string expression, string tableName)
        {
            const int size = 1024;
            sbyte* buffer = stackalloc sbyte[size];
            if (!StringToChar(expression ?? string.Empty, buffer, size))
            {
                buffer[0] = 0;
            }
            IntPtr table = Marshal.StringToHGlobalAnsi(tableName);
            try
            {
                if (Module1.ExpressionDialog((sbyte*)table, buffer, size) == 0)
                {
                    return false;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(table);
            }
            expression = new string(buffer);
            return true;
        }

        /// <summary>
        /// Writes the layer's style into its table's metadata.
        /// </summary>
        public static bool StoreMetaData(uint hViewLayer, uint hStyles, char styleType)
        {
            return Module1.StoreStyleMetadata(hViewLayer, hStyles, (sbyte)styleType) != 0;
        }

        public static bool GetAutoDefaultThemePreference()
        {
            return Module1.GetPrefAutoDefaultTheme() != 0;
        }

        public static bool GetLabelWarningPreference()
        {
            return Module1.GetPrefLabelWarning() != 0;
        }

        public static bool GetThemeWarningPreference()
        {
            return Module1.GetPrefThemeWarning() != 0;
        }

        /// <summary>
        /// Whether removing the layer makes the host ask to save or discard its changes.
        /// </summary>
        public static bool GetLayerNeedsSaveDiscardPrompt(UIntPtr mapId, int layerId)
        {
            return Module1.LayerNeedsSaveDiscardPrompt((int)(uint)mapId, layerId) != 0;
        }

        /// <summary>
        /// How many parts of the layer control dialog a MapBasic program asked to hide.
        /// </summary>
        public static int GetLcOverridesCount()
        {
            return Module1.LcDialogOverrideCount();
        }

        public static void GetLcOverrides(LcAlterTeltatroDialogInfo info)
        {
            int count = Module1.LcDialogOverrideCount();
            for (int i = 0; i < count; i++)
            {
                switch ((LC_DIALOG_CONTROL)Module1.LcDialogOverride(i))
                {
                    case LC_DIALOG_CONTROL.LC_ADD: info.Add = true; break;
                    case LC_DIALOG_CONTROL.LC_REMOVE: info.Remove = true; break;
                    case LC_DIALOG_CONTROL.LC_UP: info.Up = true; break;
                    case LC_DIALOG_CONTROL.LC_DOWN: info.Down = true; break;
                    case LC_DIALOG_CONTROL.LC_DISPLAY: info.Display = true; break;
                    case LC_DIALOG_CONTROL.LC_LABEL: info.Label = true; break;
                    case LC_DIALOG_CONTROL.LC_THEME: info.Theme = true; break;
                    case LC_DIALOG_CONTROL.LC_HOTLINKS: info.Hotlinks = true; break;
                    case LC_DIALOG_CONTROL.LC_HELP: info.Help = true; break;
                }
            }
        }
    }
}
