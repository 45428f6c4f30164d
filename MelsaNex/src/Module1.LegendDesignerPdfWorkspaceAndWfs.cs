using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media;
using TeltaTro.MelsaNex;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Controls.MILegendDesigner;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Mws;


/// <summary>
/// ManagedInterop wrapper class for interop calls from unmanaged code.
/// </summary>
internal partial class Module1
{
    #region Legend Designer helper functions

    /// <summary>
    /// Refreshes the current Legend Designer
    /// </summary>
    /// <param name="win">The identifier of the legend designer</param>
    /// <param name="hParentVL">The handle to the parent Frame variable. Passing NULL (0) will determine if the frame is required and a new frame will be created automatically.</param>
    /// <returns></returns>
    internal static short LegendDesignerRefreshStyles(int win, uint hParentVL)
    {
        ILegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller != null)
        {
            if (hParentVL != 0)
            {
                UIntPtr parentHandle = (UIntPtr)hParentVL;
                // A nonzero handle refreshes inside that parent frame; zero lets the controller
                // decide whether a frame is needed.
                return (short)(controller.RefreshStyles(parentHandle) ? 1 : 0);
            }
            else
            {
                return (short)(controller.RefreshStyles() ? 1 : 0);
            }
        }

        return 0;
    }

    /// <summary>
    /// Retrieves the visible size of the current legend designer
    /// </summary>
    /// <param name="win">The identifier of the legend designer</param>
    /// <param name="plWidth">The width of the visible part of the legend designer</param>
    /// <param name="plHeight">The height of the visible part of the legend designer</param>
    /// <returns></returns>
    internal static unsafe short LegendDesignerGetVisibleSize(int win, int* plWidth, int* plHeight)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller != null)
        {
            return (short)(controller.GetVisibleSize(plWidth, plHeight) ? 1 : 0);
        }

        return 0;
    }

    /// <summary>
    /// Sets the Legend Designer guidelines
    /// </summary>
    /// <param name="win">The identifier of the legend designer</param>
    /// <param name="color">The color of the lines to use</param>
    internal static void SetLegendDesignerGuidelines(int win, uint color)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.SetGuidelines(color);
    }

    /// <summary>
    /// Sets the Legend Designer grid
    /// </summary>
    /// <param name="win">The identifier of the legend designer</param>
    /// <param name="color">The color of the lines to use</param>
    /// <param name="showGrid">Whether to show the grid</param>
    /// <param name="snapToGrid">Whether to snap to the grid</param>
    internal static void SetLegendDesignerGrid(int win, uint color, [MarshalAs(UnmanagedType.U1)] bool showGrid, [MarshalAs(UnmanagedType.U1)] bool snapToGrid)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.SetGrid(color, showGrid, snapToGrid);
    }

    /// <summary>
    /// Gets the minimum length of a line for a given frame.
    /// </summary>
    /// <param name="win">The identifier of the legend designer.</param>
    /// <param name="frameID">The frame identifier.</param>
    /// <returns>Returns the minimum length of a line for the given frame; otherwise, returns -1 if the frame ID is not valid for the given legend designer control.</returns>
    internal static double GetLegendDesignerFrameMinLineLength(int win, int frameID)
    {
        var controller = LegendDesignerController.GetController(win);
        if (controller != null)
        {
            return controller.GetFrameMinLineLength(frameID);
        }

        // -1 is also returned when no controller exists for the window, not only for an unknown
        // frame.
        return -1;
    }

    /// <summary>
    /// Gets the minimum legend swatch height for a given frame.
    /// </summary>
    /// <param name="win">The identifier of the legend designer.</param>
    /// <param name="frameID">The frame identifier.</param>
    /// <returns>Returns the minimum height of the legend swatch for the given frame;  otherwise, returns -1 if the frame ID is not valid for the given legend designer control.</returns>
    internal static double GetLegendDesignerFrameMinSwatchHeight(int win, int frameID)
    {
        var controller = LegendDesignerController.GetController(win);
        if (controller != null)
        {
            return controller.GetFrameMinSwatchHeight(frameID);
        }

        return -1;
    }

    /// <summary>
    /// Gets the minimum legend swatch width for a given frame.
    /// </summary>
    /// <param name="win">The identifier of the legend designer.</param>
    /// <param name="frameID">The frame identifier.</param>
    /// <returns>Returns the minimum width of the legend swatch for the given frame; otherwise, returns -1 if the frame ID is not valid for the given legend designer control.</returns>
    internal static double GetLegendDesignerFrameMinSwatchWidth(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller != null)
        {
            return controller.GetFrameMinSwatchWidth(frameID);
        }

        return -1;
    }

    /// <summary>
    /// Gets the auto font size flag for a given frame.
    /// </summary>
    /// <param name="win">The identifier of the legend designer.</param>
    /// <param name="frameID">The frame identifier.</param>
    /// <returns>Returns the auto font size flag for the given frame; otherwise, returns FontAutoSizeSetting.None if the frame ID is not valid for the given legend designer control.</returns>
    internal static FontAutoSizeSetting GetLegendDesignerFrameAutoFontSizeFlag(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller != null)
        {
            return controller.GetFrameAutoSizeSetting(frameID);
        }

        return FontAutoSizeSetting.None;
    }

    #endregion

    #region Legend Designer / Layout Window related functions

    /// <summary>
    /// Removes all legends currently held by the Legend Designer
    /// </summary>
    /// <param name="win">The identifier of the legend designer</param>
    /// <param name="winLayout">The identifier of the parent layout</param>
    internal static unsafe void LegendDesignerRemoveLayoutLegends(int win, int winLayout)
    {
        LegendDesignerController legendDesignerController = LegendDesignerController.GetController(win);
        if (legendDesignerController != null)
        {
            legendDesignerController.RemoveAllLegends();
            LegendDesignerController controller = LegendDesignerController.GetController(win);
            // The controller is looked up again after the legends are removed so the notice
            // carries the current legend map window, or null if it is gone.
            LayoutNotifyLegendsRemoved(winLayout, controller == null ? 0 : (int)controller.GetLegendMapWindow());
        }
    }

    /// <summary>
    /// Copies the current Legend Designer frames registered for export to the specified Layout window at the given (X,Y) position.
    /// </summary>
    /// <param name="winLegendDesigner">The win ID of the legend designer</param>
    /// <param name="x">The x-coordinate at which to insert the legend frames</param>
    /// <param name="y">The y-coordinate at which to insert the legend frames</param>
    /// <param name="intoWindow">The win ID to the window into which to insert the legend frames</param>
    internal static unsafe short LayoutAddLegends(int winLegendDesigner, double x, double y, int intoWindow)
    {
        short result = 0;

        // A window ID of zero on either side returns 0 without touching any controller.
        if (winLegendDesigner != 0 && intoWindow != 0)
        {
            LegendDesignerController controller = LegendDesignerController.GetController(winLegendDesigner);
            // Only a result of exactly 1 counts as success; other values map to 0.
            result = (short)(LayoutControlAddLegends(winLegendDesigner, x, y, controller == null ? 0 : (int)controller.GetLegendMapWindow(), intoWindow) == 1 ? 1 : 0);
        }

        return result;
    }

    /// <summary>
    /// Creates a new Legend Designer and adds legends to a Layout window
    /// </summary>
    /// <param name="win">The identifier of the legend designer</param>
    /// <param name="x">The x-coordinate at which to insert the legend frames</param>
    /// <param name="y">The y-coordinate at which to insert the legend frames</param>
    /// <param name="hres">The horizontal resolution of the map control in pixels</param>
    /// <param name="vres">The vertical resolution of the map control in pixels</param>
    /// <param name="intoWindow">true if the legends should be added to a layout window</param>
    internal static short LayoutCreateLegends(int win, double x, double y, double hres, double vres, int intoWindow)
    {
        short result = 0;

        if (win != 0 && intoWindow != 0)
        {
            MapLegendProvider provider = null;
            try
            {
                // A provider that throws while being built is treated as a failure and nothing is
                // registered.
                provider = new MapLegendProvider(win, hres, vres);
            }
            catch (Exception)
            {
                return 0;
            }

            if (provider != null)
            {
                // Create the legend designer
                var legendDesigner = new LegendDesignerController(win, provider);
                if (legendDesigner != null)
                {
                    // The designer must be registered before LayoutAddLegends, which looks it up
                    // by the same window ID.
                    LegendDesignerController.RegisterWindow(win, legendDesigner);

                    // Add to the specified layout window
                    if (LayoutAddLegends(win, x, y, intoWindow) == 1)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;

                        // Close the designer if the legends could not be added
                        LegendDesignerControlClose(win);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Retrieves the current Legend Designer view.
    /// </summary>
    /// <param name="win">The win identifier of the Legend Designer.</param>
    /// <returns>Obtains a reference to the current <see cref="ILegendDesignerView"/>; otherwise, returns <c>null</c>.</returns>
    internal static ILegendDesignerView GetLegendDesignerView(int win)
    {
        ILegendDesignerView legendDesignerView = null;

        var controller = LegendDesignerController.GetController(win);
        if (controller != null)
        {
            legendDesignerView = controller.GetLegendDesignerView();
        }

        return legendDesignerView;
    }

    #endregion

    internal static void LegendDesignerEndTiling(Visual visual)
    {
        try
        {
            LegendDesignerMedia.EndTiling(visual);
        }
        catch (Exception e)
        {
            InteropUtility.SetMIMBError(4,
                1471,
                e.Message, null);
        }
    }

    internal static unsafe short LegendDesignerRenderToBitmap(int win, sbyte* pPath, int ftype, LRECT* lrect, int lHRes, int lVRes)
    {
        bool returnValue = false;

        string filePath = new string(pPath);

        try
        {
            var legendDesignerView = GetLegendDesignerView(win);
            if (legendDesignerView != null)
            {
                // Only the right and bottom of the rectangle are used as the render size; left and
                // top are ignored.
                var bitmap = LegendDesignerMedia.RenderAsBitmap(legendDesignerView, lrect->right, lrect->bottom, lHRes, lVRes);
                if (bitmap != null)
                {
                    returnValue = SaveRenderTargetBitmapToFile(bitmap, filePath, ftype);
                }
            }
        }
        catch (DirectoryNotFoundException)
        {
            InteropUtility.SetMIMBError(4, 370, filePath, null);
        }
        catch (Exception e)
        {
            InteropUtility.SetMIMBError(4,
                1761,
                e.Message, null);
        }

        return (short)(returnValue ? 1 : 0);
    }

    internal static unsafe void delete(void* A_0, void* A_1)
    {
    }

#if LEFT_OUT
    internal static unsafe void DestroyRuntimeError(std.runtime_error* error)
    {
        bdb((std.exception*)error);
    }

    internal static unsafe void ReleaseNativeObject(std.cn* nativeObject)
    {
        apz(nativeObject, true, 0u);
    }
#endif

    /// <summary>
    /// Converts from device pixels to Avalon/WPF pixels, assuming a 96 DPI 
    /// device layout 
    /// </summary>
    /// <param name="lDevicePixels">The device pixels</param>
    /// <param name="lDeviceRes">The device resolution</param>
    /// <returns>WPF pixels</returns>
    internal static double DeviceToWPFPixels(int lDevicePixels, int lDeviceRes)
    {
        double returnValue = 0;

        if (lDeviceRes > 0)
        {
            // Scales to 96 DPI units; 300 pixels at 150 DPI give 192. A resolution of zero or less
            // returns 0 instead of dividing by it.
            returnValue = lDevicePixels / (double)lDeviceRes * 96;
        }

        return returnValue;
    }

    #region Amyuni Public Helper Routines

    /// <summary>
    /// Initializes the PDF library
    /// </summary>
    /// <returns>
    /// true if the initialization was successful, otherwise, returns false if the initialization failed
    /// </returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitPDFLibrary()
    {
        return AmyuniWrapper.InitPdfLibrary();
    }

    /// <summary>
    /// Terminates/Closes the PDF library
    /// </summary>
    internal static void TermPDFLibrary()
    {
        AmyuniWrapper.TermPdfLibrary();
    }
    #endregion

    #region MiWorkspace Helper Routines

    internal static unsafe short RunMwsWorkspace(sbyte* mf)
    {
        return (short)(new MwsController(new string(mf)).readMwsFileName() ? 1 : 0);
    }
    #endregion

    #region NotificationsPreferences Helper Routines

    internal static unsafe void ShowNotificationsPreferencesDialog()
    {
        NotificationsPreferencesController notificationsPreferencesController = new NotificationsPreferencesController();
        // The map window's dialog owner parents the dialog so it stays above the application.
        IntPtr activeWindow = (IntPtr)obtain_dialog_owner(e_win_type.WIN_TYPE_MAP);

        notificationsPreferencesController.ShowNotificationsPreferencesDialog(activeWindow);
    }

    #endregion

#if LEFT_OUT
    /// <summary>
    /// Helper function used by C++ interop.
    /// Determines if the provided geometry column name is valid.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsValidGeomColumnNameInEvent(ProWFSCapabilities* outThis)
    {
        // The geometry column name length is read from offset 0x6C; a positive length counts as
        // valid.
        return *((int*)((byte*)outThis + 0x6CL)) > 0;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the length of the geometry column name.
    /// </summary>
    internal static unsafe int GeomColumnNameInEventLength(ProWFSCapabilities* outThis)
    {
        return *((int*)((byte*)outThis + 0x6CL));
    }

    /// <summary>
    /// Sets a flag indicating whether or not to qualify column names e.g. [tableOrView].[columnName].
    /// </summary>
    internal static unsafe void SetQualifyColumnNames(ProWFSCapabilities* outThis, [MarshalAs(UnmanagedType.U1)] bool bQualifyColumns)
    {
        *((bool*)((byte*)outThis + 0x08u)) = bQualifyColumns;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Determines if the list of column names should be qualified e.g. [tableOrView].[columnName].
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool QualifyColumnNames(ProWFSCapabilities* outThis)
    {
        // Reads the same byte at offset 0x08 that SetQualifyColumnNames writes.
        return *((sbyte*)((byte*)outThis + 0x08u)) != 0;
    }

    /// <summary>
    /// Has no effect.
    /// </summary>
    internal static unsafe void SetAdapterTimeouts(WebTimeouts* outThis)
    {
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the previously set POST filename.
    /// </summary>
    internal static unsafe char* PostFileName(ProWFSCapabilities* outThis)
    {
        // The field holds a 32-bit pointer, so this layout assumes a 32-bit process.
        return (char*)*((int*)((byte*)outThis + 0x28L));
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the previously set SEL filename.
    /// </summary>
    internal static unsafe char* SelectionFilename(ProWFSCapabilities* outThis)
    {
        return (char*)*((int*)((byte*)outThis + 0x2CL));
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the HTTP request method used for retrieving capabilities.
    /// </summary>
    internal static unsafe HttpRequestType RequestMethodToURLv110(ProWFSCapabilities* outThis)
    {
        return HttpRequestType.Get;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the HTTP request method used for retrieving the DescribeFeatureType.
    /// </summary>
    internal static unsafe HttpRequestType RequestMethodToURLv100(ProWFSCapabilities* outThis)
    {
        return HttpRequestType.Get;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the HTTP request method used for performing a table query.
    /// </summary>
    internal static unsafe HttpRequestType WFS_RequestMethodToURLv100(ProWFSCapabilities* outThis)
    {
        return HttpRequestType.Get;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the current WFS version.
    /// </summary>
    internal static unsafe WFSVersion* WFSVersion(ProWFSCapabilities* outThis)
    {
        return (WFSVersion*)*((int*)((byte*)outThis + 0xCL));
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the previously set HTTP Post data
    /// </summary>
    internal static unsafe char* PostData(ProWFSCapabilities* outThis)
    {
        return (char*)*((int*)((byte*)outThis + 0x30L));
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the previously set HTTP UserName.
    /// </summary>
    internal static unsafe char* HttpUserName(ProWFSCapabilities* outThis)
    {
        return (char*)*((int*)((byte*)outThis + 0x34L));
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the previously set HTTP Password.
    /// </summary>
    internal static unsafe char* HttpPassword(ProWFSCapabilities* outThis)
    {
        return (char*)*((int*)((byte*)outThis + 0x38L));
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the number of available remassigned modified column names.
    /// </summary>
    internal static unsafe uint NumberOfRemappedColumnNamesInEvent(ProWFSCapabilities* outThis)
    {
        // The vector's end pointer sits 4 bytes after its start pointer; their byte difference
        // shifted right by 2 gives the element count for 4-byte entries, so 0x100 to 0x10C yields
        // 3.
        return (uint)((*((int*)((byte*)outThis + 0x40L + 0x4)) - *((int*)((byte*)outThis + 0x40L))) >> 0x2);
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the index of the modified column name to return; always zero.
    /// </summary>
    internal static unsafe uint MapNameMatch(ProWFSCapabilities* outThis)
    {
        return 0;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves remapped column names.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetRemappedColumnNamesInEvent(ProWFSCapabilities* outThis, char** pFormat, uint index)
    {
        return false;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Determines if an event is removed from a previously transmitted WFS request.
    /// </summary>
    /// <param name="outThis">pointer to an outputstream.</param>
    /// <returns>
    /// true if an event is removed from a previously transmitted WFS request, 
    /// otherwise, returns false if an event is not removed from a previously transmitted WFS request.
    /// </returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EventRemoved(ProWFSCapabilities* outThis)
    {
        return *((sbyte*)((byte*)outThis + 0x3CL)) != 0;
    }

    /// <summary>
    ///  Helper function used by C++ interop.
    ///  Determines if an event is set to be updated or refreshed.
    /// </summary>
    /// <param name="outThis">pointer to an outputstream.</param>
    /// <returns>
    /// true if an event is set to be updated or refreshed, otherwise, 
    /// returns false if an event is not set to be updated or refreshed.
    /// </returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EventUpdated(ProWFSCapabilities* outThis)
    {
        return *((sbyte*)((byte*)outThis + 0x3DL)) != 0;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Finds the index of the Class Property name provided.
    /// </summary>
    /// <param name="outThis">pointer to an outputstream.</param>
    /// <param name="pName">The name to search for.</param>
    /// <returns>
    /// true if the index of the Class Property name provided is successfully 
    /// obtained, otherwise, returns false if the index of the Class Property name provided fails to be obtained.
    /// </returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetTagNameIndex(ProWFSCapabilities* outThis, char* pName)
    {
        return false;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Determines if custom WFS table requests is enabled.
    /// </summary>
    /// <param name="outThis">pointer to an outputstream.</param>
    /// <returns>
    /// true if custom WFS table requests is enabled, otherwise, 
    /// returns false if custom WFS table requests is not enabled.
    /// </returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportedCustomGetRequests(ProWFSCapabilities* outThis)
    {
        return false;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the WFS Filters.
    /// </summary>
    /// <param name="outThis">pointer to an outputstream.</param>
    /// <returns>A pointer to the WFESFilters object if set, otherwise a pointer to NULL.</returns>
    internal static unsafe WFSFilters* Filters(ProWFSCapabilities* outThis)
    {
        return (WFSFilters*)*((int*)((byte*)outThis + 0x68L));
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Retrieves the WFS NameSpaceMap.
    /// </summary>
    /// <param name="outThis">pointer to an outputstream.</param>
    /// <returns>A pointer to the NameSpaceMapLite object if set, otherwise a pointer to NULL.</returns>
    internal static unsafe NameSpaceMapLite* NameSpaceMapLite(ProWFSCapabilities* outThis)
    {
        return (NameSpaceMapLite*)*((int*)((byte*)outThis + 0x64L));
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Assigns a null-terminated wide string to the string object.
    /// </summary>
    /// <param name="thisptr">The string object.</param>
    /// <param name="pSrc">The null-terminated source string.</param>
    internal static unsafe std.de* WFS_set(std.de* thisptr, char* pSrc)
    {
        *((int*)((byte*)thisptr + 0x010u)) = 0;
        *((int*)((byte*)thisptr + 0x014u)) = 0;
        // The length at 0x10 and capacity at 0x14 are zeroed first so arw sees an empty string and
        // assigning starts clean.
        arw(thisptr, false, 0u);
        uint len;
        // An empty source skips the scan and assigns zero characters.
        if (*pSrc == 0)
        {
            len = 0;
        }
        else
        {
            char* endptr = pSrc;

            while (*endptr != 0)
            {
                endptr++;
            }
            // Length is in characters, not bytes, as the pointer difference is on char pointers.
            len = (uint)(endptr - pSrc);
        }
        arz(thisptr, pSrc, len);

        return thisptr;
    }

    /// <summary>
    /// Helper function used by C++ interop.
    /// Releases the storage of the string object.
    /// </summary>
    /// <param name="thisptr">The string object.</param>
    internal static unsafe void WFS_ClearSend(std.de* thisptr)
    {
        arw(thisptr, true, 0u);
    }

    /// <summary>
    /// Frees up memory space
    /// </summary>
    /// <param name="outThis">pointer to the allocated memory space to be freed up.</param>
    internal static unsafe void VectorWStringDestructor(std.du* outThis)
    {
        TidyFeatureTypes(outThis);
    }

    /* Appends a feature type pointer to a vector, growing it when full */
    internal static unsafe void PushBackFeatureType(std.du* vector, WFSFeatureType** value)
    {
        int* first = (int*)vector;
        int* last = (int*)((byte*)vector + 4);
        int* capacityEnd = (int*)((byte*)vector + 8);
        uint lastAddress = (uint)*last;
        // A value pointing into the vector's own storage must be turned into an index before any
        // growth, since growing can move the storage and leave the raw pointer dangling.
        bool valueInsideVector = (uint)value < lastAddress && (uint)*first <= (uint)value;

        if (valueInsideVector)
        {
            // Index of the referenced element within the vector; the element is re-read through
            // the start pointer after growth so it comes from the current storage.
            int index = ((int)value - *first) >> 2;
            // Growth happens only when the end pointer has reached the capacity end pointer at
            // offset 8.
            if ((int)lastAddress == *capacityEnd)
            {
                arx(vector, 1u);
            }

            int* source = (int*)(index * 4 + *first);
            int* target = (int*)*last;
            // A null end pointer means nothing was written, yet the end pointer is still advanced
            // by 4 below.
            if (target != null)
            {
                *target = *source;
            }
        }
        else
        {
            if ((int)lastAddress == *capacityEnd)
            {
                arx(vector, 1u);
            }

            int* target = (int*)*last;
            if (target != null)
            {
                *target = *(int*)value;
            }
        }

        *last += 4;
    }

    /* Removes all elements from a vector */
    internal static unsafe void ClearFeatureTypes(std.du* vector)
    {
        // Setting end equal to start empties the vector but keeps its capacity for reuse.
        bdd((std._Container_base0*)vector);
        *(int*)((byte*)vector + 4) = *(int*)vector;
    }

    /* Frees up the storage of a vector */
    internal static unsafe void TidyFeatureTypes(std.du* vector)
    {
        // A zero start pointer means no storage was ever allocated, so a second call does nothing.
        if (*(int*)vector != 0)
        {
            bdd((std._Container_base0*)vector);
            // All three pointers are zeroed afterwards so the vector reads as empty and no freed
            // pointer can be used again.
            delete((void*)*(int*)vector);
            *(int*)vector = 0;
            *(int*)((byte*)vector + 4) = 0;
            *(int*)((byte*)vector + 8) = 0;
        }
    }

    /* Copies a range of feature type pointers */
    internal static unsafe WFSFeatureType** CopyFeatureTypes(WFSFeatureType** _First, WFSFeatureType** _Last, WFSFeatureType** _Dest, std.dx* __unnamed003, WFSFeatureType** __unnamed004, std._Scalar_ptr_iterator_tag __unnamed005)
    {
        // The byte distance is rounded down to whole 4-byte elements; for example 10 bytes apart
        // copies 8 bytes, two pointers.
        uint num = (uint)((((byte*)_Last - (byte*)_First) >> 2) * 4);
        // Returns one past the last destination element written, so callers can keep appending
        // from there.
        return (WFSFeatureType**)((byte*)memmove(_Dest, _First, num) + num);
    }

    /* Compares two strings of the given length */
    internal static unsafe int wmemcmp(char* _First1, char* _First2, uint _Count)
    {
        for (; _Count > 0; _Count--, _First1++, _First2++)
        {
            if (*_First1 != *_First2)
            {
                return *_First1 < *_First2 ? -1 : 1;
            }
        }

        return 0;
    }
#endif


    /* Builds a web feature service GetFeatureXML request with the specified URI and typeName */
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool create_WFSGetFeatureXml_uri_string_typeName_string_crsName_string_GMLVersion_writeMode(ProWFSClient* outThis, WFSGetFeatureXml** pGetFeatureXml, char* pURL, char* pName, char* pCoordSys, WFSVersion* pVersion, GMLType gmlType, [MarshalAs(UnmanagedType.U1)] bool bOverrideCoordinateOrder)
    {
        WFSGetFeatureXml* pMaxOccur = CreateWFSGetFeatureXml((WFSClient*)outThis, pURL, pName, pCoordSys, pVersion, gmlType, bOverrideCoordinateOrder);
        *pGetFeatureXml = pMaxOccur;
        
        return pMaxOccur != (void *) 0;
    }

    /// <summary>
    /// Builds a web feature service GetFeatureXML request from the specified tableXML file
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool create_WFSGetFeatureXml_filename_pszFilename(ProWFSClient *outThis, WFSGetFeatureXml** pGetFeatureXml, char* pFilename)
    {
        WFSGetFeatureXml* pMaxOccur = CreateWFSGetFeatureXml((WFSClient*)outThis, pFilename);
        *pGetFeatureXml = pMaxOccur;

        return pMaxOccur != (void*)0;
    }

    /// <summary>
    /// Creates a WFS GetFeature request from the specified GetFeatureXML and selection file both of which were created by this library
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool create_WFSGetFeature_pszTable_selection(ProWFSClient* outThis, WFSGetFeature** pGetFeature, WFSGetFeatureXml* pTableXml, char* pFile)
    {
        WFSGetFeature* pMaxOccur = CreateWFSGetFeature((WFSClient*)outThis, pTableXml, pFile);
        *pGetFeature = pMaxOccur;

        return pMaxOccur != (void*)0;
    }

#if LEFT_OUT
    /// <summary>
    /// Retrieves the coordinate system information of the client
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool get_CSYSInfo_CoordSys(ProWFSClient* outThis, CSYSInfo** pCSYSInfo)
    {
        CSYSInfo* pMaxOccur = (CSYSInfo*)*(int*)((byte*)outThis + 0x20L);
        *pCSYSInfo = pMaxOccur;

        return pMaxOccur != null;
    }
#endif

    /// <summary>
    /// Issues the WFS GET and POST requests
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SendRequest_url_timeouts_response_file_post_file(ProWFSClient* outThis, char* pURL, WebTimeouts* Timeouts, char* pResponseFile, char* pPostFile)
    {
        bool returnValue = false;

        try
        {
            string url = new string(pURL);

            // Post
            if (pPostFile != null)
            {
                // Connect and send timeouts are summed into one value; for example 30 and 60 give
                // 90.
                int connectTimeout = *((int*)((byte*)Timeouts + 4));
                int sendTimeout = *((int*)((byte*)Timeouts + 8));

                var hWnd = new IntPtr(InteropUtility.GetApplicationHWND());
                // The value at offset 0 of the timeouts is passed separately from the summed pair.
                var communicate = new TeltaTro.MelsaNex.MiWFS.WfsCommunicate(null, url, hWnd, *(int*)((byte*)Timeouts + 0), sendTimeout + connectTimeout);

                // For POST the URL is passed in the second slot and the first is null; GET swaps
                // them.
                communicate.Post(new string(pPostFile), new string(pResponseFile), DoWeKeepWFSTempFiles());
                returnValue = true;
            }
            else
            {
                int connectTimeout = *((int*)((byte*)Timeouts + 4));
                int sendTimeout = *((int*)((byte*)Timeouts + 8));

                var hWnd = new IntPtr(InteropUtility.GetApplicationHWND());
                var communicate = new TeltaTro.MelsaNex.MiWFS.WfsCommunicate(url, null, hWnd, *(int*)((byte*)Timeouts + 0), sendTimeout + connectTimeout);

                communicate.Get(new string(pResponseFile));
                returnValue = true;
            }
        }
        catch (TeltaTro.MelsaNex.MiWFS.WfsCommunicate.WfsExceptionReportException exe)
        {
            // Errors are recorded only when the exception carries a message; otherwise the call
            // just returns false.
            if (!string.IsNullOrEmpty(exe.Message))
            {
                InteropUtility.SetMIMBError((int)MIBASE_ERRORS.MI_ERR_GENERAL, (int)MIWARNING.MIW_WFS_QUEERY_EXCEPTION_REPORT, exe.Message, new string(pURL));
            }
        }
        catch (TeltaTro.MelsaNex.MiWFS.WfsCommunicate.WfsCommunicateException c)
        {
            if (!string.IsNullOrEmpty(c.Message))
            {
                InteropUtility.SetMIMBError((int)MIBASE_ERRORS.MI_ERR_GENERAL, (int)MIWARNING.MIW_WFS_COMMUNICATION_ERROR, c.Message, new string(pURL));
            }
        }
        catch (Exception)
        {
            // Any other exception is swallowed in release builds and the method returns false.
            Debug.Fail("General exception caught in ProWFSClient::SendRequest.");
        }

        return returnValue;
    }

#if LEFT_OUT
    /* Frees up memory space previously allocated for the container */
    internal static unsafe void TidyA(std.et* a)
    {
        delete((void*)*(int*)a);
    }

    /* Frees up memory space previously allocated for the container */
    internal static unsafe void TidyA2(std.eu* a)
    {
        delete((void*)*(int*)a);
    }

    /* Frees up memory space previously allocated for the container */
    internal static unsafe void TidyA3(std.ev* a)
    {
        delete((void*)*(int*)a);
    }

    /* Frees up a single node of an object map */
    internal static unsafe void FreeAnyObjectNode(std.ff* a, std.fe* _Pnode)
    {
        delete((void*)_Pnode);
    }

    /* Frees up a single node of a name map */
    internal static unsafe void FreeNameMapNode(std.fi* a, std.fh* _Pnode)
    {
        delete((void*)_Pnode);
    }

    /* Creates a pair from the specified node */    
    internal static unsafe std.fj* alloc_create_pair(std.fj* a, std.fe* _Pnode, std.fg* _Plist) 
    {
        *(int*)a = (int)_Pnode;

        return a;
    }
    
    /* Creates a pair from the specified node */    
    internal static unsafe std.fk* alloc_create_pair_node_base(std.fk* a, std.fa* _Pnode, std.fc* _Plist)
    {
        *(int*)a = (int)_Pnode;

        return a;
    }
    
    /* Creates a pair from the specified node */    
    internal static unsafe std.fm* alloc_create_pair_NameMap_base(std.fm* a, std.fh* _Pnode, std.fl* _Plist)
    {
        *(int*)a = (int)_Pnode;

        return a;
    }

    /* Deletes memory from an aggregate tree */
    internal static unsafe void destroy_tree(std.ek* outThis, std.fa* _Rootnode)
    { 
        std.fa* _Pnode = _Rootnode;

        // The byte at offset 13 marks the sentinel node; reaching it ends both the recursion and
        // the loop, so an empty tree frees nothing.
        if (*((sbyte*)_Rootnode + 13) == 0)
        {
            do
            {
                // The subtree at offset 8 is freed first, then the walk moves to the node at
                // offset 0, so each node is freed once and after its descendants.
                destroy_tree(outThis, (std.fa*)*(int*)((byte*)_Pnode + 8));
                // The next node is read before the current one is freed, as its memory is invalid
                // after delete.
                _Pnode = (std.fa*)*(int*)_Pnode;
                std.er* path_id = (std.er*)((byte*)_Rootnode + 16);

                // The string stored at offset 16 is released before its node, otherwise its heap
                // buffer would be lost.
                arw((std.de*)path_id, true, 0u);
                delete(_Rootnode); 
                _Rootnode = _Pnode;

            } while (*((sbyte*)_Pnode + 13) == 0);
        }
    }

    /* Frees up memory from an aggregate tree */
    internal static unsafe void destroy_tree_from_map(std.em* outThis, std.fe* _Rootnode)
    {
        std.fe* _Pnode = _Rootnode;

        if (*((sbyte*)_Rootnode + 13) == 0)
        {
            do
            {
                destroy_tree_from_map(outThis, (std.fe*)*(int*)((byte*)_Pnode + 8));
                _Pnode = (std.fe*)*(int*)_Pnode;
                std.eq* data1 = (std.eq*)((byte*)_Rootnode + 16);

                arw((std.de*)data1, true, 0u);
                delete(_Rootnode);
                _Rootnode = _Pnode;

            } while (*((sbyte*)_Pnode + 13) == 0);
        }
    }

    /* Frees up memory from a name map tree */
    internal static unsafe void basic_string_main_table(std.eo* outThis, std.fh* _Rootnode)
    {
        std.fh* _Pnode = _Rootnode;

        if (*((sbyte*)_Rootnode + 13) == 0)
        {
            do
            {
                basic_string_main_table(outThis, (std.fh*)*(int*)((byte*)_Pnode + 8));
                _Pnode = (std.fh*)*(int*)_Pnode;

                // Nodes in this tree hold a different value type at offset 16, released through
                // avj rather than the string release.
                avj((std.es*)((byte*)_Rootnode + 16), 0u);
                delete(_Rootnode);
                _Rootnode = _Pnode;

            } while (*((sbyte*)_Pnode + 13) == 0);
        }
    }

    /* Determines if the specified string is less than the string object in the specified location. */
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool operator_less(std.de* _ThisStr, std.de* _Right)
    {
        char* c;
        uint name_size = (uint)*(int*)((byte*)_Right + 0x010u);
        // A capacity of 8 or more means the characters live in a heap buffer whose pointer is
        // stored at the start of the object; below 8 they sit inline at the start.
        if (8 <= (uint)*(int*)((byte*)_Right + 0x014u))
        {
            c = *(char**)_Right;
        }
        else
        {
            c = (char*)_Right;
        }

        // True only when the compare result is negative, so equal strings do not count as less.
        return auw(_ThisStr, 0u, (uint)*(int*)((byte*)_ThisStr + 0x010u), c, name_size) < 0;
    }

    /* Allocates memory for the nodes of a map */
    internal static unsafe std.fa* AllocateIdOnlyNodes(uint _Count, std.fa* __unnamed001)
    { 
        void * pMemory = null;

        if(_Count != 0)
        {
            // The count limit keeps count times 44 bytes within 32 bits; 97612893 times 44 is
            // about 4.29e9, just under 2^32, so the product cannot wrap.
            if (97612893 < _Count || (pMemory = @new(_Count * 44)) == null)
            {
                // not enough memory
                bdc();
                // A null result after bdc means too large a count or a failed allocation; a count
                // of zero also returns null without calling bdc.
                return null;
            }
        }
        return (std.fa*)pMemory;
    }

    /* Allocates memory for the nodes of a map */
    internal static unsafe std.fe* AllocateAnyObjectNodes(uint _Count, std.fe* __unnamed001)
    {
        void* pMemory = null;

        if (_Count != 0)
        {
            if (97612893 < _Count || (pMemory = @new(_Count * 44)) == null)
            {
                // not enough memory
                bdc();
                return null;
            }
        }
        return (std.fe*)pMemory;
    }
    
    /* Allocates memory for the nodes of a mapped container */
    internal static unsafe std.fh* AllocateNameMapNodes(uint _Count, std.fh* __unnamed001)
    {
        void* pMemory = null;

        if (_Count != 0)
        {
            // Nodes here are 64 bytes, so the limit is 67108863, whose product with 64 stays just
            // below 2^32.
            if (67108863 < _Count || (pMemory = @new(_Count * 64)) == null)
            {
                // not enough memory
                bdc();
                return null;
            }
        }
        return (std.fh*)pMemory;
    }

    /* Compares two string objects */
    internal static unsafe int CompareStrings(std.de* _ThisStr, std.de* _Right)
    {
        char* c;
        uint name_size = (uint)*(int*)((byte*)_Right + 0x010u);
        // Same inline or heap buffer rule as in operator_less, based on the capacity at offset
        // 0x14.
        if (8 <= (uint)*(int*)((byte*)_Right + 0x014u))
        {
            c = *(char**)_Right;
        }
        else
        {
            c = (char*)_Right;
        }

        return auw(_ThisStr, 0u, (uint)*(int*)((byte*)_ThisStr + 0x010u), c, name_size);
    }

    /* Gets the GetFeatureXml of a feature request */
    internal static unsafe WFSGetFeatureXml* WFS_GetFeatureXmlFromGetFeature(ProWFSGetFeature* a)
    {
        return (WFSGetFeatureXml*)*((int*)((byte*)a + 8));
    }

    /* Gets value pointer for a feature type */
    internal static unsafe char* WFS_getValue(ProWFSGetFeature* a)
    {
        return (char*)((byte*)a + 34);
    }

    /* Gets ref_count feature type */
    internal static unsafe int WFS_getRefCount(ProWFSGetFeature* a)
    {
        return *((int*)((byte*)a + 556));
    }

    /* Gets WFS Client reference */
    internal static unsafe WFSClient* WFS_BaseClient(ProWFSGetFeature* a)
    {
        return (WFSClient*)*((int*)((byte*)a + 4));
    }

    /* Determines if lock on the layer is acquired */
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool WFS_drawLockAcquired(ProWFSGetFeature* a)
    {
        return *((sbyte*)((byte*)a + 573)) != 0;
    }

    /* Finds the last occurrence of a character in a string */
    internal static unsafe char* wcsrchr(char* _Str, [MarshalAs(UnmanagedType.U2)] char _Ch)
    {
        return bhs(_Str, _Ch);
    }

    /* Gets first occurrence of a string */
    internal static unsafe char* wcsstr(char* _Str, char* _SubStr)
    {
        return bht(_Str, _SubStr);
    }

    internal static unsafe void bump_up_pio_next(std._Iterator_base12* a)
    {
    }

    /* Releases the schema location string when it holds data */
    internal static unsafe void ReleaseSchemaLocator(ProWFSSchemaLocator* a)
    {
        // The check reads the value at offset 28; only above 1 is there storage to release.
        if ((uint)*(int*)((byte*)a + 28) > 1u)
        {
            awt((std.gd*)((byte*)a + 12));
        }
    }

    /* Deletes memory for a container pointer */    
    internal static unsafe void pio_deallocate(std.gg* a)
    {
        delete((void*)*(int*)a);
    }

    /* Moves the contents of one string object to another */
    internal static unsafe void basic_string_Copy(std.de* _Left, std.de* _Right)
    {
        // Inline strings with capacity under 8 are copied by value, including the terminator,
        // hence length plus one characters at 2 bytes each.
        if ((uint)*(int*)((byte*)_Right + 0x014u) < 8)
        {
            uint name = (uint)(*(int*)((byte*)_Right + 0x010u) + 1);
            if (name != 0)
            {
                memmove(_Left, _Right, name << 1);
            }
        }
        else
        {
            // Heap strings move by pointer; the source pointer is zeroed so the buffer ends up
            // with only one owner.
            if (_Left != null)
            {
                *(int*)_Left = *(int*)_Right;
            }

            *(int*)_Right = 0;
        }

        *(int*)((byte*)_Left + 0x010u) = *(int*)((byte*)_Right + 0x010u);
        *(int*)((byte*)_Left + 0x014u) = *(int*)((byte*)_Right + 0x014u);

        // Resets the source to an empty string without releasing storage, as its buffer now
        // belongs to the destination.
        arw(_Right, false, 0u);
    }

    internal static unsafe void ReleaseEmptyContainer(std.gn* a)
    {
    }

    /* Deletes memory for a container */
    internal static unsafe void destroy_pio_Container(std.go* outThis)
    {
        bdn((std._Container_base12*)outThis);
    }

    /* Tidys up a container */
    internal static unsafe void WFS_pio_Tidy(std.gi* outThis)
    {
        bdo((std._Container_base12*)outThis);
        // The start pointer is zeroed after delete so a repeated tidy does not free it twice.
        delete((void*)*(int*)outThis);
        *(int*)outThis = 0;
    }

    /* Creates a pair from the specified node */
    internal static unsafe std.gm* alloc_create_pair_LinkMap(std.gm* a, std.gj* _Pnode, std.gl* _Plist)
    {
        *(int*)a = (int)_Pnode;

        return a;
    }

    /* Frees up node memory for a collection */
    internal static unsafe void LinkDestroyTree(std.ge* outThis, std.gj* _Rootnode)
    { 
        std.gj* _Pnode = _Rootnode;

        if (*((sbyte*)_Rootnode + 13) == 0)
        {
            do
            {
                // Same ordering as destroy_tree: child subtree first, next pointer read before the
                // node is freed.
                LinkDestroyTree(outThis, (std.gj*)*(int*)((byte*)_Pnode + 8));
                _Pnode = (std.gj*)*(int*)_Pnode;

                std.gr* _PValue = (std.gr*)((byte*)_Rootnode + 16);                
                arw((std.de*)_PValue, true, 0u);
                
                delete(_Rootnode);
                _Rootnode = _Pnode;

            } while (*((sbyte*)_Pnode + 13) == 0);
        }
    }

    /* Buys or allocates memory from the heap for a map tree */
    internal static unsafe std.gj* AllocateLinkNodes(uint _Count, std.gj* __unnamed001)
    {
        void* pMemory = null;

        if (_Count != 0)
        {
            if (97612893 < _Count || (pMemory = @new(_Count * 44)) == null)
            {
                // not enough memory
                bdc();
                return null;
            }
        }
        return (std.gj*)pMemory;
    }

    /* Copies a range of string pointers */
    internal static unsafe std.de** Copy2(std.de** _First, std.de** _Last, std.de** _Dest, std.gq* __unnamed003, std._Scalar_ptr_iterator_tag __unnamed004)
    {
        uint num = (uint)((((byte*)_Last - (byte*)_First) >> 2) * 4);
        return (std.de**)((byte*)memmove(_Dest, _First, num) + num);
    }
#endif

    /* Helper function used by interop with CPP.
        * Allocates memory space for the *ppMem and returns a handle *pHandle that can be used
        * to convert and void* or LPVOID
        */
    internal static unsafe short XAlloc2(uint size, uint* pHandle, _GUID** ppMem)
    {
        return falloc2(size, pHandle, (void**)ppMem);
    }

    #region LibServices useful functions

    /// <summary>
    /// Initializes the Library Service controller.
    /// </summary>
    internal static void InitializeLibServiceInterop()
    {
        // new Library Service
        DialogControllers.LibraryServiceController = 
            new LibraryServiceController(EventBroker.GetEventBroker());

        if (DialogControllers.LibraryServiceController != null)
        {
            // The new controller is resumed right away so it can serve requests.
            DialogControllers.LibraryServiceController.Unsuspend();
        }
    }

    /// <summary>
    ///  Retrieves the default Library Service Published Url.
    /// </summary>
    /// <returns> Obtains a reference to the default Library Service Published <see cref="uint"/> string; otherwise, returns <c>0</c>.</returns>
    internal static uint GetLibraryServiceDefaultURL()
    {
        uint url = 0;

        if (DialogControllers.LibraryServiceController != null)
        {
            string libserviceinfo = DialogControllers.LibraryServiceController.LibServiceInfo.DefLibServiceURL;
            // An empty default URL leaves the result at 0, the same as when no controller exists,
            // though only the missing controller records an error.
            if (libserviceinfo != string.Empty)
            {
                url = InteropUtility.StringToChar(libserviceinfo);
            }
        }
        else
        {
            InteropUtility.SetMIMBError((int)MIBASE_ERRORS.MI_ERR_GENERAL,
                                        (int)MIERRS.MIE_ALLOC_FAILED);
        }

        return url;
    }
    #endregion
}
