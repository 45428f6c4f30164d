/*
 * Connects native window-level calls to a WPF data grid. Almost every entry point takes a native
 * window id, finds the DataGridController registered for it (or reaches its IDataGridView through
 * that controller), and forwards the request. When no controller is registered it does nothing or
 * returns a default short. OnDataGridWindowCreate and NewDataGridControl create and register
 * controllers, so those must run for a window before any other call can affect it;
 * UnregisterAllDataGridControllers empties the registry. The sort and filter entry points copy
 * parallel native arrays into managed lists. GetBitmapSettingsForFileType and
 * DataGridRenderToBitmap support image export, and two helpers create and dispose the cursor-type
 * singleton.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Collections.Generic;
using System.IO;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.CursorType;
using TeltaTro.MelsaNex.Cursor;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

internal partial class Module1
{
    /// <summary>
    /// Returns a new encoder for the export filter code and writes the pixel format that matches it
    /// into *pixelFormat. For an unknown code it records a bad-filter error, leaves *pixelFormat
    /// unchanged and returns null, so callers must check for null before using either result.
    /// pixelFormat must point to writable memory.
    /// </summary>
    internal static unsafe BitmapEncoder GetBitmapSettingsForFileType(Int32 ftype, PixelFormat* pixelFormat)
    {
        BitmapEncoder bmpEncoder = null;
        // The int is cast without range checking, so any value that matches no case, including one
        // outside the enum, reaches the default branch.
        switch((EXPORTFILTERS)ftype)
        {
            case EXPORTFILTERS.EF_JPEG:
                bmpEncoder = new JpegBitmapEncoder();
                *pixelFormat = PixelFormats.Rgb24;
                break;
            // The four TIFF cases create the same encoder type and differ only in compression and
            // pixel format; EF_TIFF uses no compression.
            case EXPORTFILTERS.EF_TIFF:
                TiffBitmapEncoder tiffEncoder = new TiffBitmapEncoder();
                tiffEncoder.Compression = TiffCompressOption.None;
                bmpEncoder = tiffEncoder;
                *pixelFormat = PixelFormats.Rgb24;
                break;
            // CMYK export keeps compression off and switches the pixel format to Cmyk32 instead of
            // Rgb24.
            case EXPORTFILTERS.EF_TIFFCMYK:
                TiffBitmapEncoder tiffCMYKEncoder = new TiffBitmapEncoder();
                tiffCMYKEncoder.Compression = TiffCompressOption.None;
                bmpEncoder = tiffCMYKEncoder;
                *pixelFormat = PixelFormats.Cmyk32;
                break;
            // CCITT Group 4 compression is defined for bilevel images, which is why this case
            // pairs it with BlackWhite.
            case EXPORTFILTERS.EF_TIFFGROUP4:
                TiffBitmapEncoder tiffGroup4Encoder = new TiffBitmapEncoder();
                tiffGroup4Encoder.Compression = TiffCompressOption.Ccitt4;
                bmpEncoder = tiffGroup4Encoder;
                *pixelFormat = PixelFormats.BlackWhite;
                break;
            case EXPORTFILTERS.EF_TIFFLZW:
                TiffBitmapEncoder tiffLZWEncoder = new TiffBitmapEncoder();
                tiffLZWEncoder.Compression = TiffCompressOption.Lzw;
                bmpEncoder = tiffLZWEncoder;
                *pixelFormat = PixelFormats.Rgb24;
                break;
            case EXPORTFILTERS.EF_BMP:
                bmpEncoder = new BmpBitmapEncoder();
                *pixelFormat = PixelFormats.Rgb24;
                break;
            case EXPORTFILTERS.EF_PNG:
                bmpEncoder = new PngBitmapEncoder();
                *pixelFormat = PixelFormats.Rgb24;
                break;
            // GIF stores palette-based images, so the requested format is Indexed8 rather than the
            // Rgb24 used by the other raster formats.
            case EXPORTFILTERS.EF_GIF:
                bmpEncoder = new GifBitmapEncoder();
                *pixelFormat = PixelFormats.Indexed8;
                break;
            default:
                // The error text is built from FileTypeToString of the rejected code, so the
                // message names the filter that was requested.
                SetError((int)ERR_SUBSYS.ERR_TOOL, (int)ERR_TOOL.ERR_TOOL_BAD_FILTER, FileTypeToString(ftype));
                break;
        }
        return bmpEncoder;
    }

    /// <summary>
    /// Stores the CursorType singleton in InputUtility.CursorType so input handling can reach it
    /// through that property.
    /// </summary>
    internal static void CreateCursorTypeManager()
    {
        InputUtility.CursorType = TeltaTro.MelsaNex.Cursor.CursorType.GetInstance();
    }

    /// <summary>
    /// Disposes the singleton only when GetInstance returns non-null and the instance implements
    /// IDisposable; in every other case the method does nothing. InputUtility.CursorType is not
    /// reset here.
    /// </summary>
    internal static void DeleteCursorTypemanager()
    {
        TeltaTro.MelsaNex.Cursor.CursorType instance = TeltaTro.MelsaNex.Cursor.CursorType.GetInstance();
        if (instance != null)
        {
            IDisposable dispose = instance as IDisposable;
            if (dispose != null)
            {
                dispose.Dispose();
            }
        }
    }


    /// <summary>
    /// Hosts a new DataGridControl in an HwndSource under the native parent window of win, with a
    /// browser or redistricter controller registered for win.
    /// </summary>
    internal static unsafe void OnDataGridWindowCreate(int win, [MarshalAs(UnmanagedType.U1)] bool bRedistricter, [MarshalAs(UnmanagedType.U1)] bool bShowToolbar)
    {
        // The HwndSource is created under the native parent window read from win's
        // WIN_INFO_HWND_PARENT value, so the grid appears inside that window.
        HwndSource hWin = CreateDataGridHwndSource(Module1.get_value(win, (int)WIN_INFO.WIN_INFO_HWND_PARENT));

        // RootVisual is set before a controller is built because both controller constructors
        // receive it cast to IDataGridView.
        hWin.RootVisual = new DataGridControl();

        IDataGridProvider<TeltaTroRow> dataProvider = GetDataGridProvider(win);

        DataGridController controller = null;
        // bRedistricter chooses the controller type. Both branches pass the same HwndSource, view
        // and data provider.
        if (!bRedistricter)
        {
            controller = new BrowserController(hWin, (IDataGridView)hWin.RootVisual, dataProvider);
        }
        else
        {
            controller = new RedistricterController(hWin, (IDataGridView)hWin.RootVisual, dataProvider);
        }

        if (controller != null)
        {
            // Registering under win lets every later GetDataGridController(win) call in this class
            // find this controller.
            DataGridController.RegisterDataGridWindow(win, controller);
        }

        // Toolbar visibility is decided by the front document window, not by win. If that id is
        // not a valid document window, ShowToolBar keeps the control's default.
        int winId = Module1.get_front_doc_window();
        if (InteropUtility.IsValidDocumentWindowId(winId))
        {
            wininfo* docInfo = Module1.get_app_data(winId);
            // The flags word is read straight from the raw wininfo memory at offset
            // WIN_INFO_FLAGS. The toolbar is shown only when the caller asks for it and the
            // WIN_INFO_BROWSE_NO_TOOLBAR bit is clear.
            if (bShowToolbar && (*(Int32*)((byte*)docInfo + WININFOOFFSET.WIN_INFO_FLAGS) & (Int32)WIN_INFO_FLAGS.WIN_INFO_BROWSE_NO_TOOLBAR) == 0)
            {
                IDataGridView dataView = hWin.RootVisual as IDataGridView;
                if (dataView != null)
                {
                    dataView.ShowToolBar = true;
                }
            }
        }
    }


    /// <summary>
    /// Returns 1 (visible) when no controller is registered, so an unknown window reports grid
    /// lines as shown.
    /// </summary>
    internal static short GetGridLinesVisibility(int win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        return controller != null ? (short)(controller.ShowGridLines ? 1 : 0) : (short)1;
    }

    internal static void SetGridLinesVisibility(int win, short bVisible)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // Only the value 1 counts as visible; any other value, such as 2, turns grid lines
            // off.
            bool bNewGridLineStatus = (bVisible == 1);
            // The setting is reapplied and a contents-changed notification is sent whenever the
            // value changes. It also happens when the value is unchanged, as long as the
            // controller is not selection based.
            if (bNewGridLineStatus != controller.ShowGridLines || !controller.IsSelectionBased())
            {
                controller.ShowGridLines = bNewGridLineStatus;
                controller.NotifyWinContentsChanged();
            }
        }
    }


    /// <summary>
    /// Calls Toggle with false as its second argument. The column-header path in
    /// DataGridToggleViewColumnHeaderClick instead calls the one-argument Toggle(true).
    /// </summary>
    internal static void ToggleCustomView(int win, [MarshalAs(UnmanagedType.U1)] bool bOn)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            controller.Toggle(bOn, false);
        }
    }


    /// <summary>
    /// useMbCommand is passed through unchanged; this method only looks up the controller.
    /// </summary>
    internal static void ReApplySortFilters(int win, [MarshalAs(UnmanagedType.U1)] bool useMbCommand)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            controller.ReApplySortFilters(useMbCommand);
        }
    }

    internal static void ClearSortFilters(int win, [MarshalAs(UnmanagedType.U1)] bool useMbCommand)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            controller.ClearSortFilters(useMbCommand);
        }
    }

    internal static void SetDataGridScrollBarVisibility(int win, short bVisible)
    {
        IDataGridView dataGridView = GetDataGridView(win);
        
        if (null != dataGridView)
        {
            // As with grid lines, only exactly 1 shows the scroll bars; every other value hides
            // them.
            bool visibility = bVisible == 1 ? true : false;
            dataGridView.ShowScrollBars = visibility;
        }
    }

    internal static void SetDataGridRowHeaderVisibility(int win, short bVisible)
    {
        IDataGridView dataGridView = GetDataGridView(win);

        if (null != dataGridView)
        {
            bool visibility = bVisible == 1 ? true : false;
            dataGridView.ShowRowHeaders = visibility;
        }
    }

    /// <summary>
    /// Returns 1 when no view exists, which matches the visible default used by
    /// GetGridLinesVisibility.
    /// </summary>
    internal static short GetDataGridToolBarVisibility(int win)
    {
        IDataGridView dataGridView = GetDataGridView(win);

        if (null != dataGridView)
        {
            return dataGridView.ShowToolBar ? (short)1 : (short)0;
        }

        return 1;
    }

    internal static void SetDataGridToolBarVisibility(int win, short bVisible)
    {
        IDataGridView dataGridView = GetDataGridView(win);

        if (null != dataGridView)
        {
            // The view flag and the menu check mark are updated together, and only when a view
            // exists, so the menu never changes for a window without a grid. CheckMenu receives
            // the raw bVisible value.
            dataGridView.ShowToolBar = bVisible == 1;
            CheckMenu((int)WIN_MENUITEM.WIN_BROWSE_TOOLBAR, bVisible);
        }
    }

    /// <summary>
    /// int.MinValue is a sentinel meaning "leave this axis alone". For example, (int.MinValue, 10)
    /// sets only the top row. The method is skipped when no controller is registered or the
    /// controller is empty.
    /// </summary>
    internal static void SetDataGridOrigin(int win, int column, int row)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (null != controller && !controller.IsEmpty)
        {
            // An out-of-range value is ignored silently. Because the column is assigned first, a
            // column that throws also stops the row from being applied.
            try
            {
                if (column != int.MinValue)
                {
                    controller.LeftmostColumn = column;
                }
                if (row != int.MinValue)
                {
                    controller.TopmostRow = row;
                }
            }
            catch (ArgumentOutOfRangeException)
            { /* do nothing */ }

            // The notification is sent even when an assignment threw, so the native side redraws
            // whatever origin resulted.
            controller.NotifyWinContentsChanged();
        }
    }

    /// <summary>
    /// When a controller exists the outputs are written whatever the result; otherwise they are
    /// left untouched. The method returns 1 only when the top row is greater than 0 and the column
    /// is at least 0. For example, row 0 with column 3 writes both values but returns 0.
    /// </summary>
    internal static unsafe short GetDataGridOrigin(int win, int* row, int* column)
    {
        Int16 retVal = 0;
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            *column = controller.LeftmostColumn;

            int top = controller.TopmostRow;
            *row = top;

            if (top > 0 && *column >= 0)
            {
                retVal = 1;
            }
            else { retVal = 0; }
        
        }
        return retVal;
    }

    internal static void ResizeColumns(int win, [MarshalAs(UnmanagedType.U1)] bool bIgnoreUserModifiedColumns, double dScale)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // The resize is done before the notification so the native side sees the new column
            // widths.
            controller.ResizeColumns(bIgnoreUserModifiedColumns, dScale);
            controller.NotifyWinContentsChanged();
        }
    }

    internal static void OnDataGridWindowReset(int win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // Order matters here: the grid is reset, then the sort/filter history is refreshed
            // from that state, and only then is the native side notified.
            controller.Reset(false);
            controller.RefreshSortFilterHistory();
            controller.NotifyWinContentsChanged();
        }
    }

    internal static void OnDataGridUpdateRows(int win, int id, [MarshalAs(UnmanagedType.U1)] bool bInsert, [MarshalAs(UnmanagedType.U1)] bool bUnsortUnfilter)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // id, bInsert and bUnsortUnfilter are passed through as they are; this method only
            // resolves the controller.
            controller.UpdateRows(id, bInsert, bUnsortUnfilter);
        }
    }

    internal static short DataGridNewRecord(int win)
    {
        Int16 retVal = 0;
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // Returns 1 only when the controller reports that a record was created, and 0 for
            // failure or when no controller is registered.
            retVal = (Int16)(controller.NewRecord() ? 1 : 0);
        }
        return retVal;
    }


    internal static unsafe short DataGridSetFont(Int32 win, XFONT* pXfont)
    {
        Int16 retVal = 0;
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
               // The XFONT pointer is handed to the controller as it is; it must stay valid for
               // the length of the call.
               retVal = (Int16)(controller.SetFont(pXfont) ? 1 : 0);
        }
        return retVal;
    }

    internal static short DataGridSetAlternatingRowColor(Int32 win, UInt32 rowcolor)
    {
        Int16 retVal = 0;
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // rowcolor is passed as a raw 32-bit value. The result is 1 only when the controller
            // reports success.
            retVal = (Int16)(controller.SetAlternatingRowColor(rowcolor) ? 1 : 0);
        }
        return retVal;
    }

    internal static void DataGridEditClose(int win, Int16 save)
    {
        IDataGridView dataGridView = GetDataGridView(win);
        if (null != dataGridView)
        {
            // Only save == 1 passes true to CloseEdit; any other value passes false.
            dataGridView.CloseEdit(1 == save);
        }
    }


    internal static void DataGridResetReadOnly(int win)
    {
        IDataGridView dataGridView = GetDataGridView(win);
        if (null != dataGridView)
        {
            // Does nothing when win has no registered grid view.
            dataGridView.ResetReadOnly();
        }
    }


    internal static void DataGridSortByColumnHeaderClick(int win, Int32 direction)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // direction is passed to the controller as an untranslated integer.
            controller.ColumnHeaderSortMenuClicked(direction);
        }
    }

    internal static void DataGridFilterByColumnHeaderClick(Int32 win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            controller.ColumnHeaderFilterMenuClicked();
        }
    }

    internal static void DataGridClearFilterByColumnHeaderClick(Int32 win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            controller.ColumnHeaderUnFilterMenuClicked();
        }
    }

    internal static void DataGridToggleViewColumnHeaderClick(Int32 win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // Uses the one-argument Toggle(true), unlike ToggleCustomView, which passes its
            // caller's flag and false.
            controller.Toggle(true);
        }
    }

    internal static void DataGridClearAllFiltersByColumnHeaderClick(Int32 win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // Clearing from the column header always passes true for the command flag, whereas
            // OnDataGridUnFilterAll passes its caller's value.
            controller.UnFilterAll(true);
        }
    }

    internal static void DataGridSelectAllClick(Int32 win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            controller.SelectAll();
        }
    }


    /// <summary>
    /// Maps the five edit context-menu ids to WPF ApplicationCommands. An unknown id leaves the
    /// command null, but the view is still asked to handle it. Returns 0 when no view exists.
    /// </summary>
    internal static short OnDataGridCommand(Int32 win, Int32 menuID)
    {
        bool bHandled = true;
        IDataGridView dataGridView = GetDataGridView(win);
        if (null != dataGridView)
        {
            System.Windows.Input.RoutedCommand command = null;
            switch ((MIW_DATAGRID_MENUITEM)menuID)
            {
                case MIW_DATAGRID_MENUITEM.WIN_DATAGRIDCTXT_EDIT_UNDO:
                    command = System.Windows.Input.ApplicationCommands.Undo;
                    break;
                case MIW_DATAGRID_MENUITEM.WIN_DATAGRIDCTXT_EDIT_CUT:
                    command = System.Windows.Input.ApplicationCommands.Cut;
                    break;
                case MIW_DATAGRID_MENUITEM.WIN_DATAGRIDCTXT_EDIT_COPY:
                    command = System.Windows.Input.ApplicationCommands.Copy;
                    break;
                case MIW_DATAGRID_MENUITEM.WIN_DATAGRIDCTXT_EDIT_PASTE:
                    command = System.Windows.Input.ApplicationCommands.Paste;
                    break;
                case MIW_DATAGRID_MENUITEM.WIN_DATAGRIDCTXT_EDIT_DELETE:
                    command = System.Windows.Input.ApplicationCommands.Delete;
                    break;
                default:
                    break;
            }
            // bHandled is always true here, so the result is 1 exactly when the view reports that
            // it handled the command.
            Int16 retVal = (bHandled == dataGridView.OnDataGridCommand(command)) ? (Int16)1 : (Int16)0;
            return retVal;
        }
        return 0;
    }


    internal static short DataGridIsEditing(Int32 win)
    {
        Int16 retVal = 0;
        IDataGridView dataGridView = GetDataGridView(win);
        if (null != dataGridView)
        {
            // Reports 1 while the view is editing an item, and 0 otherwise or when no view exists.
            retVal = dataGridView.IsEditingItem ? (Int16)1 : (Int16)0;
        }
        return retVal;
    }


    internal static void OnDataGridCurrentTool(Int32 win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            controller.OnCurrentTool();
        }
    }


    internal static unsafe short DataGridCurrentCellValue(Int32 win, ALLTYPE* value)
    {
        Int16 retVal = 0;
        // Goes through the Module1 wrapper, which returns the same controller as the static lookup
        // used elsewhere.
        DataGridController controller = GetDataGridController(win);
        if (null != controller)
        {
            AlltypeWrapper data = controller.CurrentCellValue;
            // The caller's ALLTYPE is written only when a current cell value exists. In that case
            // the method returns 1; otherwise the buffer is left unchanged and the method returns
            // 0.
            if (null != data)
            {
                data.GetValue(value);
                retVal = 1;
            }
        }
        return retVal;
    }


    internal static unsafe short GenerateDataGridSetBrowseCommand(Int32 win, sbyte* command, UInt32 commandLen)
    {
        Int16 retVal = 0;
        // A null buffer or zero length returns 0 and writes nothing.
        if (IntPtr.Zero != (IntPtr)command && commandLen > 0)
        {
            *command = 0;
            // A command is built only when grid lines are hidden. It is made of four localized
            // tokens joined by spaces, and the result is 1 only if StringToChar fits it into
            // commandLen.
            if (Module1.GetGridLinesVisibility(win) == 0)
            {
                retVal = InteropUtility.StringToChar(string.Format("{0} {1} {2} {3}", InteropUtility.TokenText((int)MI_TOKENS.TOK_GRID), InteropUtility.TokenText((int)MI_TOKENS.TOK_OFF), InteropUtility.TokenText((int)MI_TOKENS.TOK_ROW), InteropUtility.TokenText((int)MI_TOKENS.TOK_HEADERS)), command, commandLen) ? (Int16)1 : (Int16)0;
            }
        }
        return retVal;
    }


    internal static void RefreshAllRows(int win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // Does nothing when no controller is registered for win.
            controller.RefreshAllRows();
        }
    }


    internal static void RefreshAddRowGUI(int win, [MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        IDataGridView dataGridView = GetDataGridView(win);
        if (null != dataGridView)
        {
            // Sets only the view's IsNewRowEnabled flag; the controller is not notified.
            dataGridView.IsNewRowEnabled = enabled;
        }
    }

    internal static void RefreshToolBarMenus(int win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            controller.RefreshToolBarMenus();
        }
    }

    /// <summary>
    /// columNames and isAscending are parallel arrays with columnsCount entries, and each name is a
    /// null-terminated 8-bit string. A count of 0 still calls Sort, with empty lists.
    /// </summary>
    internal static unsafe void OnDataGridSort(int win, sbyte** columNames, Int16* isAscending, UInt16 columnsCount, [MarshalAs(UnmanagedType.U1)] bool toggleOff)
    {

        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            List<string> columnNames = new List<string>();
            List<bool> columnsAscending = new List<bool>();
            for (Int32 index = 0; index < columnsCount; ++index)
            {
                string columnName = new string(*(columNames + index));
                columnNames.Add(columnName);
                bool ascending = false;
                // Only exactly 1 means ascending; 0, 2 or -1 all sort descending.
                if (*(isAscending + index) == 1)
                {
                    ascending = true;
                }
                columnsAscending.Add(ascending);
            }
            controller.Sort(columnNames, columnsAscending, false, toggleOff);
        }
    }
    
    internal static void OnDataGridUnSort(int win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // Passes false as the flag argument, the same value the sort and filter paths pass as
            // their third-from-last argument.
            controller.UnSortAll(false);
        }
    }

    /// <summary>
    /// Seven parallel native arrays of columnsCount entries each describe one filter condition per
    /// column: name, where clause, two operators with their constants, and an or-combine flag.
    /// </summary>
    internal static unsafe void OnDataGridFilter(int win, sbyte** columnsNames, sbyte** whereClauseStrings,
                                                Int32* firstOperators, sbyte** firstConstants,
                                                Int32* secondOperators, sbyte** secondConstants,
                                             Int16* bCombineWithOrs, UInt16 columnsCount, [MarshalAs(UnmanagedType.U1)] bool toggleOff)
    {

        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            List<string> columnNames = null,
                         modifiedWhereCls = null,
                         queryConstants1 = null,
                         queryConstants2 = null;
            List<int> queryOperators1 = null,
                      queryOperators2 = null;
            List<bool> booleanOrs = null;
            // With a count of 0 every list stays null and Filter is still called with those nulls.
            // This differs from OnDataGridSort, which passes empty lists.
            if (columnsCount > 0)
            {
                columnNames = new List<string>();
                modifiedWhereCls = new List<string>();
                queryConstants1 = new List<string>();
                queryConstants2 = new List<string>();
                queryOperators1 = new List<int>();
                queryOperators2 = new List<int>();
                booleanOrs = new List<bool>();

                for (Int32 index = 0; index < columnsCount; ++index)
                {
                    // All four string arrays are read at every index, so each must hold
                    // columnsCount valid pointers.
                    string cnames1 = new string(*(columnsNames + index)),
                           cnames2 = new string(*(whereClauseStrings + index)),
                           cnames3 = new string(*(firstConstants + index)),
                           cnames4 = new string(*(secondConstants + index));
                    
                    columnNames.Add(cnames1);
                    modifiedWhereCls.Add(cnames2);
                    queryConstants1.Add(cnames3);
                    queryConstants2.Add(cnames4);
                    queryOperators1.Add(*(firstOperators + index));
                    queryOperators2.Add(*(secondOperators + index));

                    // Only exactly 1 means combine with OR; every other value becomes false.
                    byte cond = (*(bCombineWithOrs + index) == 1) ? (byte)1 : (byte)0;
                    booleanOrs.Add(cond != 0);
                }
            }
            controller.Filter(columnNames, modifiedWhereCls, queryOperators1, queryConstants1, queryOperators2, queryConstants2, booleanOrs, false, toggleOff);
        }
    }


    /// <summary>
    /// The sort part and the filter part are converted independently, each only when its count is
    /// above 0. Parts with a count of 0 are passed as null.
    /// </summary>
    internal static unsafe void OnDataGridSortFilter(int win, sbyte** sortColumNames, Int16* isAscending, UInt16 sortColumnsCount,
                                               sbyte** filterColumnsNames, sbyte** whereClauseStrings,Int32* firstOperators, 
                                               sbyte** firstConstants, Int32* secondOperators, sbyte** secondConstants,
                                               Int16* bCombineWithOrs, UInt16 filterColumnsCount, [MarshalAs(UnmanagedType.U1)] bool toggleOff)
    {

        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            List<string> sortColumnNames = null,
                         filterColumnNames = null,
                         modifiedWhereCls = null,
                         queryConstants1 = null,
                         queryConstants2 = null;
            List<int> queryOperators1 = null,
                      queryOperators2 = null;
            List<bool> booleanOrs = null,
                       sortCols = null;
            if (sortColumnsCount > 0)
            {
                sortColumnNames = new List<string>();
                sortCols = new List<bool>();
                for (Int32 index = 0; index < sortColumnsCount; ++index)
                {
                    string columnName = new string(*(sortColumNames + index));
                    sortColumnNames.Add(columnName);
                    bool ascending = false;
                    if (*(isAscending + index) == 1)
                    {
                        ascending = true;
                    }
                    sortCols.Add(ascending);
                }
            }
            if (filterColumnsCount > 0)
            {
                filterColumnNames = new List<string>();
                modifiedWhereCls = new List<string>();
                queryConstants1 = new List<string>();
                queryConstants2 = new List<string>();
                queryOperators1 = new List<int>();
                queryOperators2 = new List<int>();
                booleanOrs = new List<bool>();

                for (Int32 index = 0; index < filterColumnsCount; ++index)
                {
                    string cnames1 = new string(*(filterColumnsNames + index)),
                           cnames2 = new string(*(whereClauseStrings + index)),
                           cnames3 = new string(*(firstConstants + index)),
                           cnames4 = new string(*(secondConstants + index));

                    filterColumnNames.Add(cnames1);
                    modifiedWhereCls.Add(cnames2);
                    queryConstants1.Add(cnames3);
                    queryConstants2.Add(cnames4);
                    queryOperators1.Add(*(firstOperators + index));
                    queryOperators2.Add(*(secondOperators + index));

                    byte cond = (*(bCombineWithOrs + index) == 1) ? (byte)1 : (byte)0;
                    booleanOrs.Add(cond != 0);
                }
            }
            // When both counts are 0 nothing is called. Otherwise SortFilter receives both parts,
            // and the command type is fixed to QueryWhereClause.
            if ((sortColumnNames != null) || (filterColumnNames != null))
            {
                controller.SortFilter(sortColumnNames, sortCols, filterColumnNames, modifiedWhereCls, ECommandType.QueryWhereClause, queryOperators1, queryConstants1,
                    queryOperators2, queryConstants2, booleanOrs, false, toggleOff);
            }
        }
    }

    internal static void OnDataGridUnFilterAll(int win, [MarshalAs(UnmanagedType.U1)] bool useMbCommand)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // useMbCommand is passed through unchanged.
            controller.UnFilterAll(useMbCommand);
        }
    }

    /// <summary>
    /// Returns the size that InteropUtility.GetStringSize gives for the last executed sort/filter
    /// command, or 0 when there is no command or no controller. The two applied flags are requested
    /// but not used.
    /// </summary>
    internal static UInt16 OnGetDataGridSortFilterCommandLength(int win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            bool isSortFilterApplied = false, wasSortFilterApplied = false;
            string command = controller.GetLastExecutedSortFilter(ref isSortFilterApplied, ref wasSortFilterApplied);
    
            if (command != null && command != string.Empty)
            {
                // The cast keeps only the low 16 bits, so a size of 70000 would come back as 4464.
                return (UInt16)InteropUtility.GetStringSize(command);
            }
            return 0;
        }
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static  bool IsFiltered(Int32 win)
    {
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // Returns false when no controller is registered.
            return controller.IsFiltered();
        }
        return false;
    }

    /// <summary>
    /// Works only for windows of the data-grid type and returns null for any other. Unlike
    /// OnDataGridWindowCreate, the controller is built from the window id instead of an HwndSource,
    /// and it is also attached to the control through its Controller property.
    /// </summary>
    internal static UserControl NewDataGridControl(Int32 windowId)
    {
        if (WindowIsType(windowId, (int)MIWinTypes.MIDataGridWinT) != 0)
        {
            DataGridControl control = new DataGridControl();
            IDataGridProvider<TeltaTroRow> dataProvider = GetDataGridProvider(windowId);
            DataGridController controller = new BrowserController(windowId, control, dataProvider);
            if (controller != null)
            {
                // The registration happens before the control is returned, so later lookups by
                // windowId reach this controller.
                DataGridController.RegisterDataGridWindow(windowId, controller);
                control.Controller = controller;
                return control;
            }
        }
        return null;
    }

    internal static unsafe short EmbedAsControl(Int32 dataGridWindow, Double xPos, Double yPos, Double width, Double height, LayoutDesignerFrameProperties* pFrameProps, Int32 frameId)
    {
        // Names the true value that LayoutControlEmbedControl returns for a successful embed.
        const bool WIN_EMBED_CONTROL_OPERATION = true;
        Int16 returnValue = 0;
        UserControl dataGridControl = NewDataGridControl(dataGridWindow);
        if (dataGridControl != null)
        {
            // The grid is made read-only only after a successful embed, and the method then
            // returns 1.
            if (LayoutControlEmbedControl(dataGridControl, xPos, yPos, width, height, pFrameProps, frameId) == WIN_EMBED_CONTROL_OPERATION)
            {
                returnValue = 1;
                ((DataGridControl)dataGridControl).SetReadOnly(true);
            }
            else
            {
                returnValue = 0;
                // On a failed embed the new control is disposed if it implements IDisposable; its
                // controller registration from NewDataGridControl is left in place.
                IDisposable dispose = dataGridControl as IDisposable;
                if (dispose != null)
                {
                    dispose.Dispose();
                }
            }
        }
        return returnValue;
    }

    internal static unsafe void DataGridEndTiling(Visual visual)
    {
        // The cast and EndTiling both run inside the try, so a visual that is not a
        // DataGridControl is reported as a general failure instead of throwing back to the native
        // caller.
        try
        {
            DataGridMedia.EndTiling((DataGridControl)visual);
        }
        catch (Exception e)
        {
            InteropUtility.SetMIMBError((int)ERR_SUBSYS.ERR_APP, (int)ERR_APP.ERR_GENERAL_FAILURE, e.Message);
        }
    }

    /// <summary>
    /// Underlying Grid object can be different at different time after DataGrid type win is created.
    /// So dont cache the return object.
    /// </summary>
    /// <returns>null or Grid object</returns>
    internal static IDataGridView GetDataGridView(Int32 win)
    {
        IDataGridView gridView = null;
        DataGridController controller = DataGridController.GetDataGridController(win);
        if (controller != null)
        {
            // The view is asked for on every call rather than stored, in line with the summary
            // above.
            gridView = controller.GetDataGridView();
        }
        return gridView;
    }

    internal static unsafe short DataGridRenderToBitmap(Int32 win, sbyte* pPath, Int32 ftype, LRECT* lrect, Int32 lHRes, Int32 lVRes)
    {
        RenderTargetBitmap image;
        const short FAILURE = 0;
        bool success = false;
        // The path is decoded before the try block so the DirectoryNotFoundException handler can
        // include it in the error.
        string path = new string(pPath);
        try
        {
            IDataGridView gridView = GetDataGridView(win);
            if (null != gridView)
            {
                // Reads the third and fourth 32-bit fields of the LRECT by byte offset and passes
                // them, with the two resolutions, to RenderAsBitmap.
                image = DataGridMedia.RenderAsBitmap(gridView, (*(Int32*)((byte*)lrect + 0x8)), (*(Int32*)((byte*)lrect + 0xc)), lHRes, lVRes);
                if (image != null)
                {
                    // success becomes true only when rendering returned an image and the save
                    // reported success.
                    success = SaveRenderTargetBitmapToFile(image, path, ftype);
                }
            }
        }
        catch (DirectoryNotFoundException)
        {
            // A missing directory is reported as a cannot-open error naming the path; any other
            // exception becomes a general failure carrying its message.
            InteropUtility.SetMIMBError((int)ERR_SUBSYS.ERR_GENERIC, (int)ERR_GENERIC.ERR_GENERIC_CANTOPEN, path);
        }
        catch (Exception e)
        {
            InteropUtility.SetMIMBError((int)ERR_SUBSYS.ERR_APP, (int)ERR_APP.ERR_GENERAL_FAILURE, e.Message);
        }
        // Returns 1 on success and 0 for every failure, including when no grid view exists.
        return (success == false) ? FAILURE : (short)(1);
    }

    internal static DataGridController GetDataGridController(int win)
    {
        // Same lookup as DataGridController.GetDataGridController; it gives callers a Module1
        // entry point for it.
        return DataGridController.GetDataGridController(win);
    }
    
    internal static void UnregisterAllDataGridControllers()
    {
        // Clears every registration, so all later window-id lookups return null until controllers
        // are registered again.
        DataGridController.UnregisterAll();
    }
}
