using TeltaTro.MelsaNex;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.MIDisplayRssFeed;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using TeltaTro.MelsaNex.Docking;
using System.Drawing;


internal partial class Module1
{
    #region Implement Timeaware Library Service

    /// <summary>
    /// Handles on launching library service preference dialog.
    /// </summary>
    /// <returns>0 if fails, 1 if pass</returns>
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "names at this level limited by Crt")]
    internal static short InvokeLibraryServicePreferencesView()
    {
        // Invoke library service preference dialog after "TeltaTro Pro" help menu has been clicked.
        if (DialogControllers.LibraryServiceController != null)
        {
            if (DialogControllers.LibraryServiceController.LibServicePrefController != null)
            {
                IntPtr hWndOwner = InteropUtility.ObtainDialogOwner(e_win_type.WIN_MDI);
                // The dialog is owned by the MDI frame window.
                DialogControllers.LibraryServiceController.LibServicePrefController.InvokeView(hWndOwner);
                // save Library Service Preferences
                DialogControllers.LibraryServiceController.SaveLibSrvcPreferences();

                // return success of failure of service location indentifiers to calling function
                if (DialogControllers.LibraryServiceController.LibServiceInfo.DefLibServiceURL != string.Empty)
                    return 1;
            }

            // Returns 0 when the preference controller is missing, and also when no default URL is
            // set.
            return 0;
        }

        return 0;
    }

    /// <summary>
    /// Handles on clicking validate button of library service preference dialog.
    /// </summary>
    /// <returns>0 if fails, 1 if pass</returns>
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "names at this level limited by Crt")]
    internal static short ValidateLibraryServicePreferences()
    {
        // process the operation on the basis of current state of the controller.
        if (DialogControllers.LibraryServiceController != null)
        {
            if (DialogControllers.LibraryServiceController.LibServicePrefController != null)
            {
                // Returns 0 when either controller is missing, so the caller cannot tell that case
                // apart from a failed validation.
                bool result = DialogControllers.LibraryServiceController.LibServicePrefController.ValidatePreferences();
                return (short)(result ? 1 : 0);
            }

            return 0;
        }

        return 0;
    }

    /// <summary>
    /// Identify whether library service is enabled or not based on its availability mode.
    /// </summary>
    /// <returns>1 if true, 0 if false</returns>
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    internal static short IsLibraryServiceEnabled()
    {
        short enabled = 0;
        // Each link in the chain may be null. Any null gives 0.
        if (DialogControllers.LibraryServiceController != null && DialogControllers.LibraryServiceController.LibServiceInfo != null && DialogControllers.LibraryServiceController.LibServiceInfo.LibraryServicePrefs != null)
        {
            // Every availability mode other than Never counts as enabled.
            enabled = (short)(DialogControllers.LibraryServiceController.LibServiceInfo.LibraryServicePrefs.LibSvcAvailabilityMode == TeltaTro.MelsaNex.LibraryServices.AvailabilityMode.Never ? 0 : 1);
        }
        return enabled;
    }

    #endregion

    
    #region Timeaware Map Upadation Prompt

    /// <summary>
    /// Raise LibraryServiceUpdateEvent to notify third-party add-ins for new map updation.
    /// </summary>
    internal static void RaiseLibraryServiceEvent()
    {
        // Without a library service controller, no event is raised.
        if (DialogControllers.LibraryServiceController != null)
        {
            DialogControllers.LibraryServiceController.OnLibraryServiceChanged();
        }
    }

    #endregion

    #region RSS feeds

    /// <summary>
    /// This method conditionally shows product update dialog
    /// </summary>
    /// <param name="bForceDisplay">shows dialog irrespective of other affecting conditions if this param is set to true</param>
    /// <returns>flag indicating whether dialog was displayed or not</returns>
    internal static unsafe bool ShowProductUpdateDlg(bool bForceDisplay)
    {
        IntPtr hWnd = new IntPtr((void*)get_value(get_value(0, 301), 602));
        return DisplayFeeds.ShowProductUpdateDlg(bForceDisplay, hWnd, "1500", "1503");
    }

    /// <summary>
    /// This method conditionally shows news dialog
    /// </summary>
    /// <param name="bForceDisplay">shows dialog irrespective of other affecting conditions if this param is set to true</param>
    /// <returns>flag indicating whether dialog was displayed or not</returns>
    internal static unsafe bool ShowNewsDlg(bool bForceDisplay)
    {
        IntPtr hWnd = new IntPtr((void*)get_value(get_value(0, 301), 602));
        return DisplayFeeds.ShowNewsDlg(bForceDisplay, hWnd, "1500");
    }

    /// <summary>
    /// This method conditionally shows news dialog
    /// </summary>
    /// <param name="bForceDisplay">shows dialog irrespective of other affecting conditions if this param is set to true</param>
    /// <returns>flag indicating whether dialog was displayed or not</returns>
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    internal static short ShowNews(
        short                           bForceDisplay)
    {
        // Any nonzero short forces the dialog. The bool result is returned as 1 or 0.
        bool bShowForcibly = Convert.ToBoolean(bForceDisplay);
        return Convert.ToInt16(ShowNewsDlg(bShowForcibly));
    }

    /// <summary>
    /// This method conditionally shows product update dialog
    /// </summary>
    /// <param name="bForceDisplay">shows dialog irrespective of other affecting conditions if this param is set to true</param>
    /// <returns>flag indicating whether dialog was displayed or not</returns>
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    internal static short ShowProductUpdate(
        short                           bForceDisplay)
    {
        // Any nonzero short forces the dialog. The bool result is returned as 1 or 0.
        bool bShowForcibly = Convert.ToBoolean(bForceDisplay);
        return Convert.ToInt16(ShowProductUpdateDlg(bShowForcibly));
    }

    #endregion

    #region DataGrid API

    /// <summary>
    /// This function is used to set the column sort type based on the column data type.
    /// </summary>
    internal static SortItem.ColumnType DataTypeToColumnType(Engine.ALLTYPE_TYPE type)
    {
        SortItem.ColumnType eType = SortItem.ColumnType.Text;
        // The number check comes first, so numeric types become Number before the date, time and
        // logical tests. Every unlisted type sorts as Text.
        if (Engine.IsNumber(type))
        {
            eType = SortItem.ColumnType.Number;
        }
        else if (type == Engine.ALLTYPE_TYPE.ALLTYPE_DATE || type == Engine.ALLTYPE_TYPE.ALLTYPE_TIME || type == Engine.ALLTYPE_TYPE.ALLTYPE_DATETIME)
        {
            eType = SortItem.ColumnType.DateTime;
        }
        else if (type == Engine.ALLTYPE_TYPE.ALLTYPE_LOGICAL)
        {
            eType = SortItem.ColumnType.Logical;
        }
        return eType;
    }

    /// <summary>
    /// This function is used to enable the sorting in the data browser.
    /// User can sort the columns by clicking the "sort by column ascending" or 
    /// "sort by column descending" in the column header menu.
    /// </summary>
    internal unsafe static short EnableSort(uint* phDataGridDoc)
    {
        // Always reports success. The grid document pointer is not read.
        return 1;
    }
    #endregion

    #region Workspace extensibility
    internal static unsafe void ShowWorkspaceErrorDialog(sbyte* pWorkspacePath)
    {
        // The controller takes its own copy of the path, read from the native ANSI string before
        // the workspace errors are cleared.
        WorkspaceErrorController controller = new WorkspaceErrorController(new string(pWorkspacePath));
        ClearWorkspaceErrors();

        // Can be owner by task pane, master dialog or MDI frame.
        var hWndOwner = new IntPtr(obtain_dialog_owner(Engine.e_win_type.WIN_MDI));

        bool result = controller.ShowWorkspaceErrorDialog(hWndOwner);

        // User has chosen to open the workspace without resolving issues.
        if (result == true && controller.Action == WorkspaceErrorDialog.WorkspaceAction.Open)
        {
            EnvSave(0);
        }
    }
    #endregion

    #region Wpf Tile Rendering
    /// <summary>
    /// This function is used to initiate the Tiling Manager and create CWpfCachedBitmapTileManagerUnmanagedABC object.
    /// </summary>
    internal static unsafe WpfBitmapTileManagerUnmanagedABC* CreateWpfBitmapTileManager()
    {
        return CreateCachedBitmapTileManager();
    }

    /// <summary>
    /// This function is used to delete the Tiling Manager.
    /// </summary>
    /// <param name="ppWpfBitmapTileManagerUnmanagedABC">The double pointer to WpfBitmapTileManagerUnmanagedABC represents a tile manager object.</param>
    internal static unsafe void DestroyWpfBitmapTileManager(WpfBitmapTileManagerUnmanagedABC** ppWpfBitmapTileManagerUnmanagedABC)
    {
        // The caller's pointer is set to null after deletion so it does not keep pointing at the
        // freed manager.
        @delete(*ppWpfBitmapTileManagerUnmanagedABC);
        *ppWpfBitmapTileManagerUnmanagedABC = null;
    }

    /// <summary>
    /// This function is used to prepare the internal state of rendering engine for rendering, creating tile 
    /// caches based on the viewport size and frame size.
    /// </summary>
    /// <param name="pThis">A pointer to a WpfBitmapTileManagerUnmanaged object, which wraps around CWpfCachedBitmapTileManagerUnmanagedABC object.</param>
    /// <param name="win">The Window ID.</param>
    /// <param name="winType">The Window type.</param>
    /// <param name="pPortRct">The Viewport area in pixel.</param>
    /// <param name="pPortRctClip">The clip region in the Viewport.</param>
    /// <param name="hRes">The horizontal resolution of the viewport. Clip Region.</param>
    /// <param name="vRes">The vertical resolution of the viewport.</param>
    /// <param name="zoom">The zoom factor of the viewport.</param>
    /// <param name="tilesizeWidth">The width of the tile size retrieved on the C++ side.</param>
    /// <param name="tilesizeHeight">The height of the tile size retrieved on the C++ side.</param>
    internal static unsafe bool BeginWpfBitmapTiling(WpfBitmapTileManagerUnmanaged* pThis, int win, int winType, LRECT* pPortRct, LRECT* pPortRctClip, double hRes, double vRes, double zoom, int tilesizeWidth, int tilesizeHeight)
    {
        // pThis is not used. Tiling goes through the shared WpfBitmapTileManager instance, and
        // this returns false when there is none.
        WpfBitmapTileManager tileManager = WpfBitmapTileManager.GetInstance();
        bool result = false;
        if (tileManager != null)
        {
            result = tileManager.BeginTiling(win, winType, pPortRct, pPortRctClip, hRes, vRes, zoom, tilesizeWidth, tilesizeHeight);
        }

        return result;
    }

    /// <summary>
    /// This function is used to render the next tile into the host's buffer.
    /// </summary>
    /// <param name="pThis">A pointer to a WpfBitmapTileManagerUnmanaged object, which wraps around CWpfCachedBitmapTileManagerUnmanagedABC object.</param>
    /// <param name="pBits">The host's buffer for a tile of the tile size: rows of 32-bit pixels (blue, green, red, alpha).</param>
    /// <param name="stride">The bytes from one row of the buffer to the next.</param>
    /// <param name="pTileRct">Receives the tile's place in the Viewport.</param>
    /// <returns>False when no tile was left.</returns>
    internal static unsafe bool GetNextWpfBitmapTile(WpfBitmapTileManagerUnmanaged* pThis, byte* pBits, int stride, LRECT* pTileRct)
    {
        LRECT tileRct;
        System.Windows.Media.Imaging.BitmapSource tile = WpfBitmapTileManager.GetInstance().RenderNextTile(out tileRct);
        if (tile == null)
        {
            return false;
        }
        // A tile rounded up to one pixel more than its place is cut to the place.
        int width = Math.Min(tile.PixelWidth, tileRct.right - tileRct.left);
        int height = Math.Min(tile.PixelHeight, tileRct.bottom - tileRct.top);
        tile.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), (IntPtr)pBits, stride * height, stride);
        *pTileRct = tileRct;
        return true;
    }

    /// <summary>
    /// This function is used to wrap up the tiles rendering.
    /// </summary>
    /// <param name="pThis">A pointer to a WpfBitmapTileManagerUnmanaged object, which wraps around CWpfCachedBitmapTileManagerUnmanagedABC object.</param>
    internal static unsafe void EndWpfBitmapTiling(WpfBitmapTileManagerUnmanaged* pThis)
    {
        // When no tile manager instance exists, this does nothing.
        WpfBitmapTileManager tileManager = WpfBitmapTileManager.GetInstance();
        if (tileManager != null)
        {
            tileManager.EndTiling();
        }
    }
    #endregion

    #region AddIn
    /// <summary>
    /// Register an add-in information to MI .NET Add-In Manager.
    /// </summary>
    /// <param name="pAddInFileName">The add-in file name to be registered.</param>
    internal static unsafe short RegisterAddIn(sbyte* pAddInFileName)
    {
        // Always returns 1. Any failure shows up as an exception from the add-in manager, not as a
        // return code.
        string strAddIn = new string(pAddInFileName);
        AddInManager.Instance.RegisterAddIn(strAddIn);

        return 1; // TRUE
    }

    /// <summary>
    /// Unregister an add-in information from MI .NET Add-In Manager.
    /// </summary>
    /// <param name="pAddInFileName">The add-in file name to be unregistered.</param>
    internal static unsafe short UnregisterAddIn(sbyte* pAddInFileName)
    {
        // Always returns 1, as in RegisterAddIn.
        string strAddIn = new string(pAddInFileName);
        AddInManager.Instance.UnregisterAddIn(strAddIn);

        return 1; // TRUE
    }

    /// <summary>
    /// Apply the array argument members to a native ALLTYPE structure. The number of members in the array argument 
    /// and the number of members in the ALLTYPE structure are both made sure to be the same before this function is called.
    /// </summary>
    /// <param name="pAllt">A pointer to the specified native ALLTYPE structure.</param>
    /// <param name="aa">The managed array argument instance to be applied to the native ALLTYPE structure.</param>
    internal static unsafe void ApplyArrayArg(Engine.ALLTYPE* pAllt, ArrayArg aa)
    {
        // Only non-struct members are written. Struct members are left as they are in native
        // memory, but their index is still used, so aa.Members must line up one-to-one with
        // mbr_list. The cast to SimpleArg throws if a non-struct slot holds another Arg type.
        Engine.ALLTYPE* pMemberList = pAllt->mbr_list;
        uint i;
        for (i = 0; i < pAllt->mbr_count; ++i)
        {
            Engine.ALLTYPE* pMember = pMemberList + i;
            if (pMember->ptype != Engine.ALLTYPE_TYPE.ALLTYPE_STRUCT)
            {
                SimpleArg saMember = (SimpleArg)(aa.Members[i]);
                ApplySimpleArg(pMember, saMember);
            }
        } // for
    }

    /// <summary>
    /// Gets the managed array argument out of a native ALLTYPE structure.
    /// </summary>
    /// <param name="pAllt">A pointer to the ALLTYPE structure to get the array argument from.</param>
    /// <returns>Returns the managed array argument object from a native ALLTYPE structure.</returns>
    internal static unsafe ArrayArg GetArrayArg(Engine.ALLTYPE* pAllt)
    {
        ArrayArg managedArrayArg = new ArrayArg();
        Engine.ALLTYPE* pMemberList = pAllt->mbr_list;
        Arg[] managedArgs = new Arg[pAllt->mbr_count];

        // The array's declared member type picks the managed parameter type. Any type not listed
        // falls back to VariantParam.
        switch (pAllt->mbr_type)
	    {
            case Engine.ALLTYPE_TYPE.ALLTYPE_SHORT:
                managedArrayArg.MemberParamType = MbParamType.IntParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LONG:
                managedArrayArg.MemberParamType = MbParamType.LongParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_FLOAT:
                managedArrayArg.MemberParamType = MbParamType.SingleParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_DOUBLE:
                managedArrayArg.MemberParamType = MbParamType.DoubleParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_STRING:
                managedArrayArg.MemberParamType = MbParamType.StringParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LOGICAL:
                managedArrayArg.MemberParamType = MbParamType.BooleanParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_INTPTR:
                managedArrayArg.MemberParamType = MbParamType.IntPtrParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LARGEINT:
                managedArrayArg.MemberParamType = MbParamType.LargeIntParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_THIS:
                managedArrayArg.MemberParamType = MbParamType.ThisParam;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_REFPTR:
                managedArrayArg.MemberParamType = MbParamType.RefPtrParam;
                break;
            default:
                managedArrayArg.MemberParamType = MbParamType.VariantParam; // Fall back on VARIANT type.
                break;
	    }

        uint i;
        // Each member is converted by its own ptype, so a struct member gets a StructArg even when
        // mbr_type names a simple type.
        for (i = 0; i < pAllt->mbr_count; ++i)
        {
            Engine.ALLTYPE* pMember = pMemberList + i;
            if (pMember->ptype == Engine.ALLTYPE_TYPE.ALLTYPE_STRUCT)
            {
                managedArgs[i] = GetStructArg(pMember);
            }
            else
            {
                managedArgs[i] = GetSimpleArg(pMember, false);
            }
        } // for

        managedArrayArg.Members = managedArgs;
        return managedArrayArg;
    }

    /// <summary>
    /// Gets the managed structure argument out of a native ALLTYPE structure.
    /// </summary>
    /// <param name="pAllt">A pointer to the ALLTYPE structure to get the structure argument from.</param>
    /// <returns>Returns the managed structure argument object from a native ALLTYPE structure.</returns>
    internal static unsafe StructArg GetStructArg(Engine.ALLTYPE* pAllt)
    {
        StructArg managedStructArg = new StructArg();
        Engine.ALLTYPE* pMemberList = pAllt->mbr_list;
        // Structs count their members with struct_mbr_count, not mbr_count as arrays do. Reading
        // the other field would size the result wrongly.
        int mbr_count = pAllt->struct_mbr_count;
        Arg[] managedArgs = new Arg[mbr_count];
        Engine.ALLTYPE_TYPE allt_type;
        uint i;

        for (i = 0; i < pAllt->struct_mbr_count; ++i)
        {
            Engine.ALLTYPE* pMember = pMemberList + i;
            allt_type = pMember->ptype;

            // Structs may nest structs and arrays, so this recurses through GetStructArg and
            // GetArrayArg.
            if (allt_type == Engine.ALLTYPE_TYPE.ALLTYPE_STRUCT)
            {
                managedArgs[i] = GetStructArg(pMember);
            }
            else if (allt_type == Engine.ALLTYPE_TYPE.ALLTYPE_ARRAY)
            {
                managedArgs[i] = GetArrayArg(pMember);
            }
            else
            {
                managedArgs[i] = GetSimpleArg(pMember, false);
            }
        } // for

        managedStructArg.Members = managedArgs;
        return managedStructArg;
    }

    /// <summary>
    /// Called as a clean-up procedure on TABMfc.dll or TeltaTro.Engine.dll unload request.
    /// Performs clean-up work related to MI DomainManagers created inside the process.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    internal static void CleanUpAppDomainManager()
    {
        // Cleanup runs only when the current domain's manager is a ProAppDomainManager. Otherwise
        // this does nothing.
        ProAppDomainManager pAppDomainManager = AppDomain.CurrentDomain.DomainManager as ProAppDomainManager;
        if (pAppDomainManager != null)
        {
            pAppDomainManager.CleanUp();
        }
    }

    /// <summary>
    /// The callback proc the C++ code will be called back on to retrieve the TeltaTro Pro MbApplicationProxy pointer.
    /// </summary>
    /// <param name="data">The pointer to data structure with in-out information.</param>
    /// <returns>the Proc return value</returns>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    internal unsafe static int GetTeltaTroApplicationProxyCallback(void* data)
    {
        try
        {
            // The data block is read as int slots. Slot 0 holds a pointer to the ANSI add-in file
            // name. Slot 1 receives the application proxy value.
            string sAddInFileName = new string((sbyte*)((int*)data)[0]);

            // Retrieve the TeltaTro Pro application proxy MbApplicationProxy for the given add-in.
            ((int*)data)[1] = AddInManager.Instance.GetTeltaTroApplicationProxy(sAddInFileName);
        }
        catch (System.Exception)
        {
            ((int*)data)[1] = -1;
        }

        return 0;
    }

    /// <summary>
    /// The callback proc the C++ code will be called back on.
    /// </summary>
    /// <param name="data">The pointer to data structure with in-out information.</param>
    /// <returns>the Proc return value</returns>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    internal unsafe static int DestroyObjectInstanceCallback(void* data)
    {
        try
        {
            // Same layout as the proxy callback: slot 0 is the add-in file name and slot 1 is the
            // object to destroy. Failures are swallowed and the proc still returns 0.
            string sAddInFileName = new string((sbyte*)((int*)data)[0]);
            // Call AddIn Manager destroy this given object.
            AddInManager.Instance.DestroyObjectInstance(sAddInFileName, ((int*)data)[1]);
        }
        catch (System.Exception)
        {
        }

        return 0;
    }

    /// <summary>
    /// Callback function called by AddInManager to handle the heap allocation.
    /// </summary>
    /// <param name="size">The heap space to be allocated.</param>
    /// <param name="pHandle">The handle to the heap that was allocated.</param>
    /// <param name="ppMem">The address of heap memory in order for MI .NET AddIn Manager to retrieve the translated string.</param>
    /// <returns>The flag indicating whether the call was successful.</returns>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "falloc2")]
    internal static unsafe short FAlloc2(uint size, uint* pHandle, sbyte** ppMem)
    {
        return falloc2(size, pHandle, (void**)ppMem);
    }
    #endregion
    #region Adornment
    internal static void CreateAdornmentManager()
    {
        // GetInstance is called only for its side effect of creating the manager.
        AdornmentManager.GetInstance();
    }
    internal static void DeleteAdornmentManager()
    {
        // GetCurrentInstance is used here so that no manager is created just to be disposed. It
        // may return null, which is why the result is checked.
        AdornmentManager managerInstance = AdornmentManager.GetCurrentInstance();
        if (managerInstance != null)
        {
            managerInstance.Dispose();
        }
    }
    internal static void ShowCreateAdornmentDialog(
        int win, short adornmentType)
    {
        // GetInstance creates the manager on demand, so this works even if CreateAdornmentManager
        // was never called.
        AdornmentManager managerInstance = AdornmentManager.GetInstance();
        managerInstance.CreateAdornment(win, adornmentType);
    }
    #endregion Adornment

    #region Cocoon
#if LEFT_OUT
    internal unsafe static void LeaveCriticalSection(
    ATL.CComCriticalSection* cs)
    {
    }

    internal unsafe static int TryEnterCriticalSection(
        ATL.CComCriticalSection* cs)
    {
        int result = 0;
        // A zero return means failure, so the error is read at once, before any other call can
        // overwrite the thread's last-error value.
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)cs, 0u, 0u) == 0)
        {
            uint i = GetLastError();
            // This builds an HRESULT from the Win32 error in the standard way: the low 16 bits of
            // the code, facility 7 (Win32) and the severity bit. For example, error 5 becomes
            // 0x80070005. A value that is zero or negative as an int is passed through unchanged.
            result = (int)(((int)i > 0) ? (i & 0xffff) | (7u << 16) | 0x80000000 : i);
        }
        return result;
    }
#endif
    #endregion

    #region DomainUnload
    // This is called to notify the docking manager that MI is unloading its appdomain,
    // and the hosted panes must be destroyed now.
    // NOTE against FxCop: this function is interop & catches exceptions and passes to native code
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    internal static void DomainUnloadCallbackProc(
        int domainId)
    {
        try
        {
            // Exceptions are logged rather than thrown, because this is called from native code
            // during domain unload.
            DockingManager.GetDockingManager().OnAppdomainUnload(domainId);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }

    // This registers a native CDockablePane that implements IHostedDockWindow for
    // inclusion in docking
    // NOTE against FxCop: this function uses unsafe code and handles any non-CLR exceptions
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    internal unsafe static short RegisterDockWindow(
        HWND__* hwndContent,
        int id,
        short bBuiltIn,
        int domainid)
    {
        try
        {
            // The pane must exist before its content window can be attached. Only a value of
            // exactly 1 counts as built-in. Returns 0 after a logged failure and 1 on success.
            var doc = DockingManager.GetDockingManager();
            doc.CreatePane(id, bBuiltIn == 1, domainid);
            doc.SetPaneContent(id, (IntPtr)(void*)hwndContent);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
            return 0;
        }

        return 1;
    }

    internal static void DockDockWindow(
        int id,
        int position,
        int cx,
        int cy)
    {
        try
        {
            DockingManager dm = DockingManager.GetDockingManager();
            // position is passed through as the numeric DockState value, the same form
            // GetDockWindowDockState writes back.
            DockState state = (DockState)position;
            dm.DockPane(id, state, cx, cy);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }

    internal static void FloatDockWindow(
        int id,
        int left,
        int top,
        int right,
        int bottom)
    {
        try
        {
            DockingManager.GetDockingManager().FloatPane(id, left, top, right, bottom);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }

    internal unsafe static short UnregisterDockWindow(
        int id)
    {
        try
        {
            // Returns 0 when destruction throws, and 1 otherwise.
            DockingManager docMgr = DockingManager.GetDockingManager();
            docMgr.DestroyPane(id);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
            return 0;
        }

        return 1;
    }

    [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Drawing.Point.#ctor(System.Int32,System.Int32)", Justification="This data is going to be passed to managed code")]
    internal unsafe static void SetDockWindowCaption(
        int id,
        sbyte* caption)
    {
        try
        {
            DockingManager.GetDockingManager().SetPaneTitle(id, new string(caption));
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }

    [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Drawing.Point.#ctor(System.Int32,System.Int32)", Justification="This data is going to be passed to managed code")]
    [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(System.String)", Justification="Data needs to be contained in long lived buffer")]
    internal unsafe static void GetDockWindowCaption(
        int id,
        sbyte* caption,
        int len)
    {
        try
        {
            // The title is copied into an HGlobal ANSI buffer and then into the caller's buffer of
            // len bytes. The temporary buffer is freed right after the copy.
            var strUnmanaged = Marshal.StringToHGlobalAnsi(DockingManager.GetDockingManager().GetPaneTitle(id));
            sbyte* strManaged = (sbyte*)strUnmanaged.ToPointer();
            strncpy(caption, strManaged, (uint)len);
            Marshal.FreeHGlobal(strUnmanaged);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }

    internal static void ShowDockWindow(
        int id)
    {
        try
        {
            DockingManager.GetDockingManager().ActivatePane(id);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }

    internal static void CloseDockWindow(
        int id)
    {
        try
        {
            DockingManager.GetDockingManager().ClosePane(id);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }

    internal static void PinDockWindow(
        int id)
    {
        try
        {
            DockingManager.GetDockingManager().HidePane(id);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }

    internal static short GetDockWindowActive(
        int id)
    {
        try
        {
            // Each query maps true/false to 1/0. A logged exception gives 0, the same as false.
            return Convert.ToInt16(DockingManager.GetDockingManager().IsPaneActive(id));
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }

        return 0;
    }

    internal static short GetDockWindowClosed(
        int id)
    {
        try
        {
            return Convert.ToInt16(DockingManager.GetDockingManager().IsPaneClosed(id));
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }

        return 0;
    }

    internal static short GetDockWindowExists(
        int id)
    {
        try
        {
            return Convert.ToInt16(DockingManager.GetDockingManager().IsPaneInitialized(id));
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }

        return 0;
    }

    internal static short GetDockWindowFloating(
        int id)
    {
        try
        {
            return Convert.ToInt16(DockingManager.GetDockingManager().IsPaneFloating(id));
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }

        return 0;
    }

    internal static short GetDockWindowPinned(
        int id)
    {
        try
        {
            // This returns the inverse of IsPanePinned: 1 when the pane is not pinned.
            return Convert.ToInt16(!DockingManager.GetDockingManager().IsPanePinned(id));
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }

        return 0;
    }

    internal unsafe static short GetDockWindowDockState(
        int id,
        int* position,
        int* cx,
        int* cy)
    {
        try
        {
            // The outputs are written one by one, so if a later getter throws, the earlier outputs
            // may already be set. The return value is 0 in that case.
            DockingManager doc = DockingManager.GetDockingManager();
            DockState state = doc.GetDockPosition(id);
            *position = (int)state;
            *cx = doc.GetDockSizeCX(id);
            *cy = doc.GetDockSizeCY(id);
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
            return 0;
        }

        return 1;
    }

    internal static int GetUniqueDockWindowId()
    {
        try
        {
            // -1 is returned when no id could be obtained.
            return DockingManager.GetDockingManager().GetUniqueId();
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }

        return -1;
    }

    [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Drawing.Point.#ctor(System.Int32,System.Int32)", Justification="This data is going to be passed to managed code")]
    internal unsafe static void EnsureFloatingDockableFullyVisible(
        tagPOINT* pPoint,
        int cx,
        int cy)
    {
        try
        {
            DockingManager dm = DockingManager.GetDockingManager();
            // pPoint is in/out. It is changed only when a docking manager exists and may be moved
            // so a cx by cy window stays on screen.
            Point p = new Point(pPoint->x, pPoint->y);
            if (dm != null)
            {
                dm.EnsureAllOnScreen(ref p, cx, cy);
                pPoint->x = p.X;
                pPoint->y = p.Y;
            }
        }
        // just eat unknown exceptions
        catch (System.Exception e)
        {
            LogUnhandledException(e);
        }
    }
    #endregion DomainUnload

    #region Vector
#if LEFT_OUT
    internal unsafe static void CleanupVector(
        ATL.hc* vector)
    {
        // pVec is held as a handle value and passed to free. Zero means no buffer is attached, so
        // nothing is freed. The sizes are reset either way, so calling this twice is harmless.
        uint i;
        /*
         * If the vector has a memory buffer handle, then free it.
         */
        if (0 != (i = (uint)vector->pVec))
        {
            free(i);
            // The pointer is cleared so a second cleanup does not free the same handle again.
            vector->pVec = null;
        }
        vector->VecSize = 0;
        vector->TotAllocSize = 0;
    }
#endif
    #endregion Vector

    
    #region MainForm messages
    internal static void RaiseActiveMdiWindowChanged(int WindowID)
    {
        // Events raised while suspended are dropped, not deferred.
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnActiveMdiWindowChanged(WindowID);
        }
    }

    internal static void RaiseMapOpened(int MapWindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnMapOpened(MapWindowID);
        }
    }

    internal static void RaiseMdiWindowClosed(int WindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnMdiWindowClosed(WindowID);
        }
    }

    internal static void RaiseLayerChanged(int MapWindowID, int LayerID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnLayerChanged(MapWindowID, LayerID);
        }
    }

    internal static void RaiseGroupLayerChanged(int MapWindowID, int GroupLayerID)
    {
        // The broker is fetched once and reused for the check and the raise.
        EventBroker evtBroker = EventBroker.GetEventBroker();
        if (!evtBroker.EventsSuspended)
        {
            evtBroker.OnGroupLayerChanged(MapWindowID, GroupLayerID);
        }
    }

    internal static void RaiseLayerAdded(int MapWindowID, int LayerID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnLayerAdded(MapWindowID, LayerID);
        }
    }

    internal static void RaiseLayerRemoved(int MapWindowID, int LayerId)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnLayerRemoved(MapWindowID, LayerId);
        }
    }

    internal static void RaiseGroupLayerRemoved(int MapWindowID, int GroupLayerID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnGroupLayerRemoved(MapWindowID, GroupLayerID);
        }
    }

    internal static void RaiseUnGroupLayer(int MapWindowID, int GroupLayerID, short bUngroupAll)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            // Any nonzero value means ungroup all.
            bool bUngroupAll2 = Convert.ToBoolean(bUngroupAll);
            EventBroker.GetEventBroker().OnUnGroupLayer(MapWindowID, GroupLayerID, bUngroupAll2);
        }
    }

    internal static void RaiseLayerReordered(int MapWindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnLayerReordered(MapWindowID);
        }
    }

    internal static void RaiseApplicationStarting()
    {
        // Application start and close are raised even while events are suspended.
        EventBroker.GetEventBroker().OnApplicationStarting();
    }

    internal static void RaiseApplicationClosing()
    {
        EventBroker.GetEventBroker().OnApplicationClosing();
    }

    internal static void RaiseWorkspaceOpenComplete()
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnWorkspaceOpenComplete();
        }
    }

    internal static void RaiseSelectionChanged()
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnSelectionChanged();
        }
    }

    internal static void RaiseWindowTitleChanged(int WindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnWindowTitleChanged(WindowID);
        }
    }

    internal static void RaiseZoomChanged(int WindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnZoomChanged(WindowID);
        }
    }

    internal static void RaiseDistanceUnitsChanged(int WindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnDistanceUnitsChanged(WindowID);
        }
    }

    internal static void RaiseMultipleWindowsAdded(short bSuspendEvents)
    {
        EventBroker evtBroker = EventBroker.GetEventBroker();
        if (bSuspendEvents != 0)
        {
            evtBroker.SuspendEvents();
        }
        else
        {
            evtBroker.ResumeEvents();
        }

        // Unlike the single-item events, this always raises, even while suspended. The current
        // suspended flag is passed along so listeners know whether per-item events were dropped.
        // The suspend state set here stays in place until a later call with zero resumes it.
        evtBroker.OnMultipleWindowsAdded(evtBroker.EventsSuspended);
    }

    internal static void RaiseCloseAllInProgress(short bSuspendEvents)
    {
        EventBroker evtBroker = EventBroker.GetEventBroker();
        if (bSuspendEvents != 0)
        {
            evtBroker.SuspendEvents();
        }
        else
        {
            evtBroker.ResumeEvents();
        }

        // Always raised with the suspend flag, as in RaiseMultipleWindowsAdded. A nonzero argument
        // suspends every guarded Raise method in this class until a later zero call.
        evtBroker.OnCloseAllExecuted(evtBroker.EventsSuspended);
    }

    internal unsafe static void RaiseTableOpened(sbyte* pTableName)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            // The name is converted only when the event will actually be raised.
            String strTableName = new String(pTableName);
            EventBroker.GetEventBroker().OnTableOpened(strTableName);
        }
    }

    internal unsafe static void RaiseTableClosed(sbyte* pTableName)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            String strTableName = new String(pTableName);
            EventBroker.GetEventBroker().OnTableClosed(strTableName);
        }
    }

    internal unsafe static void RaiseTableRenamed(sbyte* pOldTableName, sbyte* pNewTableName)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            // Both names are converted from native ANSI strings before the event is raised.
            string strTableName = new String(pOldTableName);
            string newTableName = new String(pNewTableName);

            EventBroker.GetEventBroker().OnTableRenamed(strTableName, newTableName);
        }
    }

    internal static void RaiseMultipleTablesOpened(short bSuspendEvents)
    {
        EventBroker evtBroker = EventBroker.GetEventBroker();
        if (bSuspendEvents != 0)
        {
            evtBroker.SuspendEvents();
        }
        else
        {
            evtBroker.ResumeEvents();
        }

        // Always raised with the suspend flag. Table open events raised while suspended are
        // dropped, not queued, by the guards in this class.
        evtBroker.OnMultipleTablesOpened(evtBroker.EventsSuspended);
    }

    internal unsafe static void RaiseTableTypeChanged(sbyte* pOldTableName)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            String strTableName = new String(pOldTableName);
            EventBroker.GetEventBroker().OnTableTypeChanged(strTableName);
        }
    }

    internal unsafe static void RaiseTableSaved(sbyte* pTableName)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            String strTableName = new String(pTableName);
            EventBroker.GetEventBroker().OnTableSaved(strTableName);
        }
    }

    internal static void RaiseMultipleTablesSaved(short bSuspendEvents, uint hTableList)
    {
        EventBroker evtBroker = EventBroker.GetEventBroker();
        if (bSuspendEvents != 0)
        {
            evtBroker.SuspendEvents();
        }
        else
        {
            evtBroker.ResumeEvents();
        }

        // hTableList is forwarded untouched as a native handle. The event is raised whether or not
        // events are suspended.
        evtBroker.OnMultipleTablesSaved(evtBroker.EventsSuspended, hTableList);
    }

    internal unsafe static void RaiseTableInUseChanged(sbyte* pTableName)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            String strTableName = new String(pTableName);
            EventBroker.GetEventBroker().OnTableInUseChanged(strTableName);
        }
    }

    internal static void RaiseWindowVisibilityChanged(int WindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnWindowVisibilityChanged(WindowID);
        }
    }

    internal unsafe static bool RaiseCommandExecuted(int CommandID)
    {
        // Whether a subscriber handled the command; a command raised while suspended is not.
        bool bHandled = false;
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnCommandExecuted(CommandID, &bHandled);
        }
        return bHandled;
    }

    internal static void RaiseSelectableLabelsChanged(int WindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnSelectableLabelsChanged(WindowID);
        }
    }

    internal static void RaiseLayoutDesignerTextStyleChanged(int WindowID)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnLayoutDesignerTextStyleChanged(WindowID);
        }
    }

    internal static void RaiseLayoutFrameAdded(int layoutId, int frameId)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnLayoutFrameAdded(layoutId, frameId);
        }
    }

    internal static void RaiseLayoutFrameRemoved(int layoutId, int frameId)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnLayoutFrameRemoved(layoutId, frameId);
        }
    }

    internal static void RaiseLayoutFrameChanged(int layoutId, int frameId)
    {
        if (!EventBroker.GetEventBroker().EventsSuspended)
        {
            EventBroker.GetEventBroker().OnLayoutFrameChanged(layoutId, frameId);
        }
    }
    #endregion
}
