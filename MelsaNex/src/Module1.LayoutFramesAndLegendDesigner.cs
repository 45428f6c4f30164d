using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using TeltaTro;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Interop;

// API EXPORTS
internal partial class Module1
{
#if HOST_IMPORTS
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetError(short p0, short p1, sbyte* p2, sbyte* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern short WindowIsType(int p0, int p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int get_value(int p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe short IsNullPen(s_cpen* p0);
#endif

     /// <summary>
    /// Getting the current frame angle
    /// </summary>
    /// <param name="data">
    /// 1) LayoutFrameAngle*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int GetLayoutFrameAngle(void* data)
    {
        // S_FALSE is returned only when the data pointer is null. Every other path returns S_OK,
        // whatever the controller did.
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutFrameAngle* pFrameAngle = (LayoutFrameAngle*) data;

            LayoutController controller = LayoutController.GetController(pFrameAngle->win);
            if (null != controller)
            {
                // The success flag inside the block reports the outcome of the operation. The S_OK
                // return value only means the block pointer was non-null.
                pFrameAngle->success = (short)(controller.GetFrameAngle(pFrameAngle->FrameID, &pFrameAngle->angle) ? 1 : 0);;
            }
            else 
            {
                // With no controller for the window, the caller still gets S_OK and learns of the
                // failure only from the success flag.
                pFrameAngle->success = 0;
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Setting the current frame angle
    /// </summary>
    /// <param name="data">
    /// 1) LayoutFrameAngle*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int SetLayoutFrameAngle(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutFrameAngle* pFrameAngle = (LayoutFrameAngle*) data;

            LayoutController controller = LayoutController.GetController(pFrameAngle->win);
            if (null != controller)
            {
                // The angle is taken by value from the block when setting, whereas the getter
                // writes it back through the block.
                pFrameAngle->success = (short)(controller.SetFrameAngle(pFrameAngle->FrameID, pFrameAngle->angle) ? 1 : 0);;
            }
            else 
            {
                pFrameAngle->success = 0;
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Saves the layout to a wor file.
    /// </summary>
    /// <param name="win">The window id.</param>
    /// <param name="pENV">The output stream.</param>
    /// <param name="windowStyle">The window style flags.</param>        
    internal static unsafe short SaveLayoutToWor(int win, _iobuf* pENV, int windowStyle)
    {
        // A missing controller gives 0, the same value as a failed save, so the caller cannot tell
        // the two apart.
        LayoutController pLayoutController = LayoutController.GetController(win);
        if (pLayoutController == null)
            return 0;
        return (short)(pLayoutController.SaveLayoutToWor(pENV, windowStyle) ? 1 : 0);;
    }

    /// <summary>
    /// Gets the item count for layout
    /// </summary>
    /// <param name="data">
    /// 1) LayoutCounts
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int GetLayoutFrameItemCount(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutCounts* pLayoutCount = (LayoutCounts*) data;

            // Filling the total number of Wor objects in the Layout under the destination window
            int* pNumItems = (int*) ((byte *)pLayoutCount + 8);
            if (pNumItems != null)
            {
                LayoutController lc = LayoutController.GetController(pLayoutCount->win);
                if (lc == null)
                    *pNumItems = -1;
                else
                {
                    IntPtr hWnd = (IntPtr)pLayoutCount->item;
                    *pNumItems = lc.GetFrameItemNum(hWnd);
                }
            }
            
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Gets the front window.
    /// </summary>
    /// <param name="data">
    /// 1) LayoutWindow
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int GetLayoutFrontWindow(void* data)
    {
        const int S_OK    = 0;  
        const int S_FALSE = 1;  
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutWindow* pLayoutWin = (LayoutWindow*) data;

            // Filling the window id of the window located at the top of window stack on frame
            int* pFrontWin = (int*) ((byte *)pLayoutWin + 4);
            if (pFrontWin != null)
            {
                LayoutController controller = LayoutController.GetController(pLayoutWin->win);
                if (controller != null)
                    *pFrontWin = controller.GetFrontWindow();
                else
                    *pFrontWin = pLayoutWin->win;
            }
            
            errorCode = S_OK;
        }

        return errorCode;
    }

    internal static short LayoutEmbeddedWindowClosing(int win, int frameWin)
    {
        LayoutController lc = LayoutController.GetController(win);
        if (lc != null)
            return (short)(lc.FrameWindowClosing(frameWin) ? 1 : 0);
        return 0;
    }

    internal static unsafe short GetLayoutItemIsSelected(int win, int itemId, short* pbIsSelected)
    {
        LayoutController lc = LayoutController.GetController(win);
        if (lc != null)
            return (short)(lc.GetItemIsSelected(itemId, pbIsSelected) ? 1 : 0);
        return 0;
    }

    internal static unsafe short GetLayoutItemIsActivated(int win, int itemId, short* pbIsActive)
    {
        LayoutController lc = LayoutController.GetController(win);
        if (lc != null)
            return (short)(lc.GetItemIsActivated(itemId, pbIsActive) ? 1 : 0);
        return 0;
    }

    internal static unsafe short GetLayoutItemIsEmpty(int win, int itemId, short* pbEmpty)
    {
        LayoutController lc = LayoutController.GetController(win);
        if (lc != null)
            return (short)(lc.GetItemIsEmpty(itemId, pbEmpty) ? 1 : 0);
        return 0;
    }

    internal static short SetLayoutCenter(int win, double x, double y)
    {
        LayoutController lc = LayoutController.GetController(win);
        if (lc == null)
            return 0;

        // A missing controller and a failed centring both give 0.
        return (short)(lc.SetCenter(x, y) ? 1 : 0);
    }

    internal static short SetLayoutZoom(int win, double zoom)
    {
        LayoutController lc = LayoutController.GetController(win);
        if (lc == null)
            return 0;

        // A missing controller and a failed zoom both give 0.
        return (short)(lc.SetZoom(zoom) ? 1 : 0);
    }

    internal static short SetLayoutPageSize(int win, double width, double height, double leftMargin, double topMargin, double rightMargin, double bottomMargin)
    {
        LayoutController lc = LayoutController.GetController(win);
        if (lc != null)
        {
            // The page size is applied without a result check, so 1 means only that a controller
            // existed.
            lc.SetPageSize(width, height, leftMargin, topMargin, rightMargin, bottomMargin);
            return 1;
        }

        return 0;
    }

    internal static void UpdateContextMenuItemState(int win)
    {
        LayoutController lc = LayoutController.GetController(win);
        if (lc != null)
        {
            // With no controller for the window, nothing is updated and no error is reported.
            lc.UpdateContextMenuItemState();
        }
    }

    internal static unsafe void RunLayoutCommand(int win, int commandId, short* pbResult)
    {
        // These are the menu command ids the native side sends. Any other id is treated as
        // unknown.
        const int PageSetup = 2903, FitLayout = 2904, ToggleActive = 2905, BringToFront = 2906, SendToBack = 2907,
                  FrameProperties = 2908, TextStyle = 2909, AddLegends = 2910, RefreshLegends = 2911, MapProperties = 2912;

        LayoutController controller = LayoutController.GetController(win);
        if (null != controller)
        {
            bool done = false;
            // Any exception thrown by a command is swallowed. The flag has already been set to
            // true before the switch, so a known command that throws still reports success.
            try
            {
                // The controller is looked up a second time inside the try block. An exception
                // thrown by this lookup or by reading LayoutCommands is therefore swallowed too.
                LayoutController lc = LayoutController.GetController(win);
                if (lc != null && lc.LayoutCommands != null)
                {
                    // The flag is set optimistically here. Only the default branch clears it, so
                    // every listed command id counts as done once Execute has been called.
                    done = true;

                    TeltaTro.MelsaNex.Controls.ILayoutCommand layoutCommands = lc.LayoutCommands;
                    switch (commandId)
                    {
                        case PageSetup:
                            // Page setup and fit-to-window run without a target. Every other
                            // command acts on the current context-menu target.
                            layoutCommands.PageSetupCommand.Execute(null);
                            break;
                        case FitLayout:
                            layoutCommands.FitLayoutInWindowCommand.Execute(null);
                            break;
                        case ToggleActive:
                            layoutCommands.ToggleActiveStateCommand.Execute(layoutCommands.ContextMenuTarget);
                            break;
                        case BringToFront: 
                            layoutCommands.BringToFrontCommand.Execute(layoutCommands.ContextMenuTarget);
                            break;
                        case SendToBack: 
                            layoutCommands.SendToBackCommand.Execute(layoutCommands.ContextMenuTarget);                            
                            break;
                        case FrameProperties: 
                            layoutCommands.FramePropertiesCommand.Execute(layoutCommands.ContextMenuTarget);                            
                            break;
                        case TextStyle: 
                            layoutCommands.TextStyleCommand.Execute(layoutCommands.ContextMenuTarget);                            
                            break;
                        case AddLegends: 
                            layoutCommands.AddLegendsCommand.Execute(layoutCommands.ContextMenuTarget);                            
                            break;
                        case RefreshLegends: 
                            layoutCommands.RefreshLegendsCommand.Execute(layoutCommands.ContextMenuTarget);                            
                            break;
                        case MapProperties: 
                            layoutCommands.ModifyThematicCommand.Execute(layoutCommands.ContextMenuTarget);                            
                            break;
                        default:
                            // Unknown ids leave the result at 0, and no exception is raised.
                            done = false; // Unknown command
                            break;
                    }
                }
            }
             catch (Exception)
            {
            }

            // The result is written only when a controller exists for the window. Otherwise the
            // caller's flag is left untouched.
            if (pbResult != null)
                *pbResult = (short)(done ? 1 : 0);
        }
    }

    /// <summary>
    /// Execute a specified layout command
    /// </summary>
    /// <param name="data">
    /// 1) LayoutCommand*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int ExecuteLayoutCommand(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutCommand* pLayoutCommand = (LayoutCommand*) data;
            // The result flag is written at byte offset 8 of the LayoutCommand block, so the
            // native struct must put its short result there. The 0 or 1 written there is separate
            // from the S_OK this method returns.
            RunLayoutCommand(pLayoutCommand->win, pLayoutCommand->commandId,  (short *)((byte *)pLayoutCommand + 8));
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Ask layout control to generate the legends onto the layout destination window
    /// </summary>
    /// <param name="winLegendDesigner">The window Id of legend designer window which contain the legend document</param>
    /// <param name="x">X coordinates of where to put the legends</param>
    /// <param name="y">Y coordinates of where to put the legends</param>
    /// <param name="map">The Mapper</param>
    /// <param name="intoWindow">The destination layout window</param>
    /// <returns>true if success; false otherwise</returns>
    internal static short LayoutControlAddLegends(int winLegendDesigner, double x, double y, int map, int intoWindow)
    {
        // The controller's boolean result is compared with true and turned into a 1 or 0 flag for
        // the native caller.
        bool result = true;
        LayoutController controller = LayoutController.GetController(intoWindow);
        if (controller != null)
            return (short)(controller.CreateLegends(winLegendDesigner, x, y, map) == result ? 1 : 0);

        return 0;
    }

     /// <summary>
    /// Determines whether a layout contains legends frames corresponding to a specific map window
    /// </summary>
    /// <param name="winLayout">The window Id of layout window</param>
    /// <param name="winMap">The window Id of Map window</param>
    /// <returns>true if layout contains legends for the map; false otherwise</returns>
    internal static short LayoutControlHasMapLegends(int winLayout, int winMap)
    {
        bool result = true;
        LayoutController controller = LayoutController.GetController(winLayout);
        if (controller != null)
            return (short)(controller.HasMapLegends(winMap) == result ? 1 : 0);

        return 0;
    }

    /// <summary>
    /// Get the legend designer for a certain map window
    /// </summary>
    /// <param name="winLayout">Layout document window id</param>
    /// <param name="winMap">Map window id</param>
    /// <returns>The map's legend designer window</returns>
    internal static unsafe int LayoutControlGetMapLegendDesigner(int winLayout, int winMap)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if (controller != null)
            return (int) controller.GetMapLegendDesigner(winMap);

        return 0;
    }

    /// <summary>
    /// Tell the layout controller that the legends associated with a specified map have
    /// been removed. This is called from the backend to allow the layout window to
    /// tidy up any associated layout item state (e.g. extents marker indices).
    /// </summary>
    /// <param name="winLayout">The window Id of layout window.</param>
    /// <param name="winMap">The window Id of Map window.</param>
    internal static void LayoutNotifyLegendsRemoved(int winLayout, int winMap)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if (controller != null)
            controller.NotifyLegendsRemoved(winMap);
    }

    /// <summary>
    /// Changes text frame style attribute
    /// </summary>
    /// <param name="data">
    /// 1) LayoutTextFrameStyle*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int SetLayoutTextFrameStyle(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutTextFrameStyle* pLayoutTextFrameStyle = (LayoutTextFrameStyle*) data;
            LayoutController controller = LayoutController.GetController(pLayoutTextFrameStyle->win);
            if (null != controller)
            {
                // Any outcome of the style change is ignored. S_OK only means the block pointer
                // was non-null.
                controller.SetTextFrameStyle(pLayoutTextFrameStyle->FrameID, pLayoutTextFrameStyle->pXfont, pLayoutTextFrameStyle->useSidelabel);
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Changes text frame string attribute
    /// </summary>
    /// <param name="data">
    /// 1) LayoutTextFrameString*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int SetLayoutTextFrameString(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutTextFrameString* pLayoutTextFrameString = (LayoutTextFrameString*) data;
            LayoutController controller = LayoutController.GetController(pLayoutTextFrameString->win);
            if (null != controller)
            {
                // The string pointer is passed through unchanged, so the native caller keeps
                // ownership of the buffer.
                controller.SetTextFrameString(pLayoutTextFrameString->FrameID, pLayoutTextFrameString->lpString);
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Recalculates all frames in the layout
    /// </summary>
    /// <param name="data">
    /// 1) LayoutWindow*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int RecalculateLayoutFrames(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutWindow* pLayoutWin = (LayoutWindow*) data;
            LayoutController controller = LayoutController.GetController(pLayoutWin->win);
            if (null != controller)
            {
                // The recalculation is triggered as a contents-changed notification on the
                // controller.
                controller.NotifyWinContentsChanged();
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

   /// <summary>
    /// Notify the Layout that backend measurement unit has been changed at Setup > Units page
    /// </summary>
    /// <param name="data">
    /// 1) LayoutWindow*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int NotifyLayoutPaperUnitsChanged(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;
        if (data != null)
        {
            LayoutWindow* pLayoutTextFrameStyle = (LayoutWindow*) data;
            LayoutController controller = LayoutController.GetController(pLayoutTextFrameStyle->win);
            if (null != controller)
            {
                // The units change reaches the controller only, with no result check.
                controller.NotifyPaperUnitsChanged();
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Notify the layout to resize its frame 
    /// </summary>
    /// <param name="data">
    /// 1) LayoutResizeFrame*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int ResizeLayoutFrame(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;
        if (data != null)
        {
            LayoutResizeFrame* pResizeFrame = (LayoutResizeFrame*) data;
            LayoutController controller = LayoutController.GetController(pResizeFrame->win);
            if (null != controller)
            {
                // The resize result is not checked, so S_OK only means the block pointer was
                // non-null.
                controller.ResizeFrame(pResizeFrame->iFrameID);
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Determine whether the automatic sizing function - 'Shrink to Text' is enabled on Legend Frame
    /// </summary>
    /// <param name="data">
    /// 1) LayoutFrameIsAutosized*
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int GetLayoutFrameIsAutosized(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;
        if (data != null)
        {
            LayoutFrameIsAutosized* pFrameIsAutosized = (LayoutFrameIsAutosized*) data;
            LayoutController controller = LayoutController.GetController(pFrameIsAutosized->win);
            if (null != controller)
            {
                // When no controller exists, the success field is left as the caller set it.
                // Unlike the angle getters, it is not cleared to 0.
                pFrameIsAutosized->success = (short)(controller.FrameIsAutoSized(pFrameIsAutosized->iFrameID) ? 1 : 0);
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Adds a text frame to the specified layout window.
    /// </summary>
    /// <param name="winLayout">The window id of the layout to which the text frame is to be added.</param>
    /// <param name="hTextFrameSpec">A pointer to a C_TextFrameHandle.</param>
    /// <returns>Non-zero on success.</returns>
    internal static unsafe short LayoutAddTextFrame(int winLayout, uint hTextFrameSpec)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        // A zero handle is rejected up front. The controller's own default position is used,
        // passed as -1 for both coordinates.
        if ((controller != null) && (hTextFrameSpec != 0))
        {
            // The native handle is widened to UIntPtr so it can be passed as an identifier.
            UIntPtr newID = (UIntPtr)hTextFrameSpec;

            // Success means AddTextFrame returned a frame object, not null.
            return (short)(controller.AddTextFrame(newID, -1, -1) != null ? 1 : 0);
        }
        return 0;
    }

    /// <summary>
    /// Queries whether the LayoutController is flagged as having one or more selected text frames.
    /// </summary>
    /// <param name="winLayout"></param>
    /// <returns></returns>
    internal static short HasSelectedTextFrames(int winLayout)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if(controller == null)
            return 0;

        return (short)(controller.HasSelectedTextFrames() ? 1 : 0);
    }

    /// <summary>
    /// Used to change the text style of any currently selected text frames frames.
    /// </summary>
    /// <param name="winLayout">The windows id of the layout containing the text frame(s).</param>
    /// <param name="pXfont">The text style to change the text frames to.</param>
    /// <param name="changedTool">A bit field to indicate which aspects of <paramref name="pXfont"/> are
    /// to applied.</param>
    internal static unsafe void LayoutSetSelectedTextFramesStyle(int winLayout, XFONT* pXfont, uint changedTool)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if (controller != null )
        {
            // The changed-tool bits are passed through to select which parts of the font are
            // applied.
            controller.SetSelectedTextFramesStyle(pXfont, changedTool);
        }
    }

        /// <summary>
    /// Add an image frame to a layout
    /// </summary>
    /// <param name="winLayout">The window Id of the layout to which we are adding the frame</param>
    /// <param name="hImageFrameSpec">A handle to the image frame specification</param>
    /// <returns>Non-zero if successful</returns>
    internal static short LayoutAddImageFrame(int winLayout, uint hImageFrameSpec)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if (controller != null)
        {
            // Only a true result from the controller gives 1. Every other path returns 0.
            if (controller.AddImageFrame(hImageFrameSpec))
                return 1;
        }
        return 0;
    }

    /// <summary>
    /// Activate a frame on the layout
    /// </summary>
    /// <param name="winLayout">Layout window ID</param>
    /// <param name="win">Frame window ID.</param>
    internal static void LayoutSetFrameFocus(int winLayout, int win)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if (controller != null)
        {
            // The frame window id is passed to the controller as an IntPtr.
            IntPtr window = (IntPtr) win;
            controller.SetFrameFocus(window);
        }
    }

    /// <summary>
    /// Select a number of items on a layout
    /// </summary>
    /// <param name="winLayout">Window ID of the layout.</param>
    /// <param name="numItemsToSelect">Number of items to select.</param>
    internal static void LayoutSelectLastNItems(int winLayout, int numItemsToSelect)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if (controller != null)
        {
            // The count is passed through unchanged, and zero or negative values are not checked
            // here.
            controller.SelectLastNItems(numItemsToSelect);
        }
    }

    /// <summary>
    ///  Updates a WOR image frame.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static unsafe int UpdateLayoutImageFrame(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;
        if (data != null)
        {
            LayoutUpdateImageFrame* pUpdateImageFrame = (LayoutUpdateImageFrame*) data;
            // The image rectangle and the flip flag are passed by address, so the callee can read
            // or write them in place inside the caller's block.
            UpdateImageFrame(pUpdateImageFrame->win, &pUpdateImageFrame->imageRect, &pUpdateImageFrame->bFlippedX);
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Removes a frame from an MDM layout window.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static unsafe int RemoveLayoutFrame(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutFrameItem* item = (LayoutFrameItem*) data;
            LayoutController controller = LayoutController.GetController(item->win);
            if (null != controller)
            {
                // The frame is removed without a result check. S_OK only means the block pointer
                // was non-null.
                controller.RemoveFrame(item->FrameID);
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Checks the visbility of a frame.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static unsafe int GetLayoutFrameVisible(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutFrameVisible* item = (LayoutFrameVisible*) data;
            // Visibility is obtained from the view's RefreshItem result, so this query also
            // refreshes the item in the view.
            item->isVisible = FrameIsVisible(item->win, item->FrameID);
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Determines whether a frame is visible in the UI.
    /// </summary>
    /// <param name="win">The window id of the layout.</param>
    /// <param name="id">The id of the frame.</param>
    /// <returns></returns>
    internal static bool FrameIsVisible(int win, int id)
    {
        bool visible = false;
        LayoutController controller = LayoutController.GetController(win);
        if (null != controller)
        {
            // A controller whose view does not implement ILayoutView is treated as not visible.
            TeltaTro.MelsaNex.Controls.Layout.ILayoutView view = controller.GetLayoutView();
            if (view != null)
            {
                visible = view.RefreshItem(id);
            }
        }
        return visible;
    }

    /// <summary>
    /// Used to indicate whether a layout window was newly converted
    /// to a WOR3 window as a result of a save with window.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static unsafe int SetLayoutConvertedFromClassic(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutConvertedFromClassic* conversionParams = (LayoutConvertedFromClassic*) data;
            LayoutController controller = LayoutController.GetController(conversionParams->win);
            if ( null != controller )
            {
                // Only the exact value 1 counts as converted. Every other value clears the flag.
                controller.LayoutIsConvertedFromClassic = conversionParams->isConvertedFromClassic == 1 ? true : false;
            }
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// Queries whether a particular frame window id is a valid candidate for a content
    /// clone operation.
    /// </summary>
    /// <param name="layoutWin">The parent Layout.</param>
    /// <param name="frameId">The frame id.</param>
    /// <returns></returns>
    internal static short LayoutIsValidFrameId(int layoutWin, int frameId)
    {
        // Get the number of top-level frames.
        int frameCount = GetLayoutNumItems(layoutWin);

        // Check that the frame id is in range [0,count)
        if ((frameId >= 0) && (frameId < frameCount))
            return 1;
        else
            return 0;
    }

    /// <summary>
    /// Takes the content of content window and put it as a frame window corresponding to the frameId of the parent window
    /// </summary>
    /// <param name="winLayout">The window Id of the layout.</param>
    /// <param name="frameId">frame Id to be replaced.</param>
    /// <param name="winContent">The window id of the content window.</param>
    /// <returns>non-zero is success</returns>
    internal static short LayoutCloneMapContainerBackend(int winLayout, int frameId,  int winContent)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if (controller != null)
        {
            IntPtr hWndClone = (IntPtr) winContent;

            // The content window id is passed as an IntPtr handle for the clone.
            bool done = controller.CloneWindowIntoFrame(frameId, hWndClone);
            if (done)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Replaces a particular frame on a layout window with a clone of a particular Map window. The cloned map window
    /// does not have DoIt handles or MapDominanceLayer indication
    /// </summary>
    /// <param name="data">
    /// LayoutCloneMapContainer*
    ///   s_int32 win : The window Id of the layout window
    ///   s_int32 FrameID: The frame Id for the frame to be replaced
    ///   s_int32 (third field): The window Id of the map window to be cloned
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int CloneLayoutMapContainer(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutCloneMapContainer* info = (LayoutCloneMapContainer*) data;
            // The id of the window to clone is read from byte offset 8 of the block, which is the
            // unnamed third field described in the summary.
            info->success = LayoutCloneMapContainerBackend(info->win, info->FrameID, *(int*)((byte*)info + 8));
            errorCode = S_OK;
        }
        return errorCode;
    }

    internal static short LayoutCloneLegendDesignerFrames(int winLayout, int winMap, bool bSelect)
    {
        LayoutController controller = LayoutController.GetController(winLayout);
        if(controller != null)
        {
            // The selection flag is passed straight to the controller, and only a true result
            // gives 1.
            bool done = controller.CloneLegendDesignerFrames(winMap, bSelect);
            if (done)
                return 1;
        }
        return 0;
    }

    /// <summary>
    /// Resets the contents of a given container frame to zero.
    /// </summary>
    /// <param name="data">
    /// 1) LayoutFrameCleared* ,
    /// </param>
    /// <returns>
    /// S_OK is returned for success, error code otherwise
    /// </returns>
    internal static unsafe int ClearLayoutFrame(void* data)
    {
        const int S_OK = 0, S_FALSE = 1;
        int errorCode = S_FALSE;

        if (data != null)
        {
            LayoutFrameCleared* pLayoutFrameCleared = (LayoutFrameCleared*) data;

            LayoutController controller = LayoutController.GetController(pLayoutFrameCleared->win);
            bool result = false;
            if (null != controller)
            {
                result = controller.ClearFrame(pLayoutFrameCleared->FrameID);
            }
            // The cleared flag is written on every non-null call, and it stays false when no
            // controller exists.
            pLayoutFrameCleared->frame_cleared = result;
            errorCode = S_OK;
        }
        return errorCode;
    }

    /// <summary>
    /// This function executed Print command on Layout window
    /// </summary>
    internal static unsafe short OnLayoutPrint(int win, int printwin, s_rct* prctUpdate)
    {
        const short L_user = 4, L_ERR_PRINT_PAGE_FAILED = 1760;

        // The two scale factors are read at byte offsets 32 and 36 of the global page setup block.
        // They must stay in step with that block's native layout.
        int scaleX = *(int*)((byte*)pGlobalPageSetup + 32);
        int scaleY = *(int*)((byte*)pGlobalPageSetup + 36);

        TeltaTro.MelsaNex.Controls.Layout.ILayoutView layoutView = null;

        LayoutController controller = LayoutController.GetController(win);
        if(controller != null)
            layoutView = controller.GetLayoutView();

        int width = prctUpdate->getWidth();
        int height = prctUpdate->getHeight();

        // A null layout view is still passed to Print when no controller is found. Whatever Print
        // returns decides the result and whether the print-page error is raised.
        short result = (short)(TeltaTro.MelsaNex.Controls.Layout.LayoutControlPrint.Print(layoutView,
                               (IntPtr) printwin,
                               new System.Drawing.Rectangle(prctUpdate->left, prctUpdate->top, width, height),
                               scaleX, scaleY) ? 1 : 0);
        if (result == 0)
            SetError(L_user, L_ERR_PRINT_PAGE_FAILED, null, null);

        return result;
    }

    /// <summary>
    /// This function executed Export command on Layout window
    /// </summary>
    internal static unsafe short OnLayoutExport(int win, int exportwin, s_rct* prctUpdate,
                                  int lHRes, int lVRes)
    {
        const short L_user = 4, L_ERR_EXPORT_FAIL = 408;

        TeltaTro.MelsaNex.Controls.Layout.ILayoutView layoutView = null;

        LayoutController controller = LayoutController.GetController(win);
        if(controller != null)
            layoutView = controller.GetLayoutView();

        int width = prctUpdate->getWidth();
        int height = prctUpdate->getHeight();
        
        // As with printing, the export runs even when the layout view is null, and only its return
        // value decides whether the export error is set.
        short result = (short)(TeltaTro.MelsaNex.Controls.Layout.LayoutControlExport.Export(layoutView,
                               (IntPtr) exportwin,
                               new System.Drawing.Rectangle(prctUpdate->left, prctUpdate->top, width, height),
                               lHRes, lVRes) ? 1 : 0);

        if (result == 0)
            SetError(L_user, L_ERR_EXPORT_FAIL, null, null);

        return result;
    }

    #region LayoutControl interfaces
    /// <summary>
    /// Embeds a WPF control into a frame on a layout native window.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="xPos"></param>
    /// <param name="yPos"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="pFrameProps"></param>
    /// <param name="frameId"></param>
    /// <returns>Returns true if the frame was added or replaced</returns>
    internal static unsafe bool LayoutControlEmbedControl(UserControl control,
        double xPos, double yPos, double width, double height,
        LayoutDesignerFrameProperties* pFrameProps, int frameId)
    {
        bool frameAdded = false;

        if (pFrameProps != null)
        {
            #region Input Validation
            // Window type 36 is the one labelled as a layout window. Any other window type is
            // rejected before a controller is looked up.
            if (WindowIsType(pFrameProps->win, 36) == 0) // MI_WINDOW_TYPE_LAYOUT
                return false;

            if (control == null)
                return false;

            ILayoutController layoutController = LayoutController.GetController(pFrameProps->win);
            if (layoutController == null)
                return false;
            #endregion

            LayoutFrameProperties props = new LayoutFrameProperties();
            {
                props.Height = height;
                props.Width = width;
                props.X1 = xPos;
                props.Y1 = yPos;

                // The border colour and width are copied only when the pen is not a null pen.
                // Otherwise the properties keep their defaults.
                if (0 == IsNullPen(&pFrameProps->pen))
                {
                    props.BorderColor = TeltaTro.MelsaNex.Interop.InteropUtility.ConvertCPenToWpfBrush(pFrameProps->pen);
                    props.BorderPenWidth = pFrameProps->pen.size;
                }

                // The frame name is built from the native char buffer, which must be
                // null-terminated.
                props.Name = new string(pFrameProps->name);
                props.ZIndex = pFrameProps->iZIndex;
            }
            // A non-negative frame id replaces that frame with the control, and the collected
            // properties are not used. A negative id adds a new frame that uses them.
            if (frameId >= 0)
            {
                frameAdded = layoutController.ReplaceFrame(frameId, control);
            }
            else
            {
                frameAdded = layoutController.AddFrame(control, props);
            }
        }

        return frameAdded;
    }

    internal static bool BrushesAreEqual(Brush brush1, Brush brush2)
    {
        // Two null brushes compare equal. A null brush paired with a non-null one does not.
        if (brush1 == null)
        {
            if (brush2 == null)
                return true;
        }
        else
        {
           if (brush2 != null)
           {
               // Only solid-colour brushes can compare equal, and only by colour. Any other brush
               // type, even the same instance, gives false.
               SolidColorBrush sbrush1 = brush1 as SolidColorBrush;
               if (sbrush1 == null)
                   return false;

               SolidColorBrush sbrush2 = brush2 as SolidColorBrush;
               if (sbrush2 == null)
                   return false;

               if (sbrush1.Color != sbrush2.Color)
                   return false;

               return true;
           }
        }

        return false;
    }
    #endregion

    #region Legend Designer Control

    /// <summary>
    /// Create a Legend Designer control
    /// </summary>
    /// <param name="win">Window id</param>
    /// <param name="hLegendDoc">A pointer to a legend document</param>
    /// <param name="hres">Horizontal resolution</param>
    /// <param name="vres">Vertical resolution</param>
    /// <returns>non-zero if successful</returns>
    internal static unsafe short LegendDesignerControlCreate(int win, uint hLegendDoc, double hres, double vres)
    {
        const int MI_CONNECT_OPTION_WINDOWHANDLE = 602;

        LegendDesignerController lc = null;
        MapLegendProvider legendProvider = null;

        // The window handle is fetched from the native window using option 602, and the view is
        // attached as the root visual before the provider is built. If the provider constructor
        // throws, the call returns 0, but the view stays attached and no controller is registered.
        HwndSource hwndSource = CreateLegendDesignerHwndSource(get_value(win, MI_CONNECT_OPTION_WINDOWHANDLE));
        hwndSource.RootVisual = new LegendDesignerControl();

        try 
        {
            legendProvider = new MapLegendProvider(hLegendDoc, hres, vres);
        } 
        catch (System.Exception) 
        {
            return 0; 
        }

        // The view handed to the controller is the root visual that was just set, so that root
        // must implement ILegendDesignerView.
        lc = new LegendDesignerController(hwndSource, (ILegendDesignerView)hwndSource.RootVisual, legendProvider);
        if (lc != null)
        {

            // The controller is registered under the window id before the view is initialized. It
            // therefore stays registered even when InitializeView reports failure.
            LegendDesignerController.RegisterWindow(win, lc);
            return (short)(lc.InitializeView() ? 1 : 0);
        }

        return 0;
    }

    /// <summary>
    /// Update swatches of current legend document
    /// </summary>
    /// <param name="win">Window id of legend designer</param>
    /// <param name="hParentVL">Used for swatch generation</param>
    /// <returns>non-zero if successful</returns>
    internal static unsafe short LegendDesignerControlUpdateSwatches(int win, uint hParentVL)
    {
        ILegendDesignerController controller = LegendDesignerController.GetController(win);

        if (controller != null)
        {
            // The parent handle is widened to UIntPtr before it is passed to swatch generation.
            return (short)(controller.UpdateSwatches((UIntPtr)hParentVL) ? 1 : 0);
        }

        return 0;
    }

     /// <summary>
    /// Upon request, LegendDesignerController will update reference samples to reflect legend 
    /// properties changes. In downlevel's implementation, getting this feedback was done
    /// with a specialized C-callback function, whose main purpose was to take that information 
    /// from LayoutController (wrapper over MI_DRAW_CONTROL) and transfer to 
    /// C_LegendFrameDesigner. 
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static unsafe int UpdateLegendDesignerReferenceSamples(void* data)
    {
        // The data pointer is dereferenced without a null check. The method always returns 0, and
        // the outcome is reported only through the success field.
        ILegendDesignerController controller = LegendDesignerController.GetController(((LegendDesignerControllerHandle*)data)->win);
        if (controller != null)
        {
            ((LegendDesignerControllerHandle*)data)->success = (short)(controller.UpdateReferenceSamples() ? 1 : 0);
        }
        else
        {
            ((LegendDesignerControllerHandle*)data)->success = 0;
        }

        return 0; // success
    }

    /// <summary>
    /// Closes the specified designer control. Note that it is important that we do
    /// not try to do anything to the control here. Doing so is likely to create locks
    /// on the DispatcherSynchronizer that is supposed to catch non-UI thread calls
    /// through to the backend.
    /// </summary>
    /// <param name="win">the window id of this view</param>
    internal static void LegendDesignerControlClose(int win)
    {
        ILegendDesignerController ldc = LegendDesignerController.GetController(win);
        if (ldc != null)
        {
            // The window is unregistered before the controller is disposed, so a lookup by this
            // window id made during or after disposal finds no controller.
            LegendDesignerController.UnregisterWindow(win);

            // Disposal happens only when the controller implements IDisposable. Otherwise the
            // controller is just dropped from the registry.
            IDisposable disposable = ldc as IDisposable;
            if (disposable != null)
                disposable.Dispose();           
        }

        // The controller has already been unregistered and disposed, so collecting, waiting for
        // finalizers and collecting again lets objects released by the dispose be finalized and
        // then reclaimed before this call returns.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }

    /// <summary>
    /// Handle command from backend by calling the appropriate method on our command handler
    /// This method which we will put inside our event handler with implementation of delegate type
    /// which ProcessBackendReceiveMessage expects
    /// </summary>
    /// <param name="win">Window id</param>
    /// <param name="menuID">Menu enum</param>
    /// <returns>non-zero is success</returns>
    internal static short LegendDesignerCommand(int win, int menuID)
    {
        // These are the backend menu ids for edit commands, each mapped to the matching standard
        // WPF application command.
        const int Undo = 201, Cut = 202, Copy = 203, Paste = 204, Delete = 205;

        bool result = true;
        // An unmapped menu id leaves the command null, and that null is still passed to OnCommand.
        // Whatever OnCommand returns for null decides the result.
        System.Windows.Input.RoutedCommand cmd = null;

        ILegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (null != lcController)
        {
            switch (menuID)
            {
            case Undo:                cmd = System.Windows.Input.ApplicationCommands.Undo;     break;
            case Cut:                 cmd = System.Windows.Input.ApplicationCommands.Cut;      break;
            case Copy:                cmd = System.Windows.Input.ApplicationCommands.Copy;     break;
            case Paste:               cmd = System.Windows.Input.ApplicationCommands.Paste;    break;
            case Delete:              cmd = System.Windows.Input.ApplicationCommands.Delete;   break;
            }

            // The controller's result is compared with true, so only a true result gives 1.
            return (short)(result == lcController.OnCommand(cmd) ? 1 : 0);
        }

        return 0;
    }

    /// <summary>
    /// This function retrieves dml storage for a certain frame
    /// </summary>
    /// <param name="win">The window Id</param>
    /// <param name="buf">The buf to hold the dml</param>
    /// <param name="frameIndex">The frame enumeration</param>
    /// <param name="worVersion">The wor version</param>
    /// <returns>non-zero if success</returns>
    internal static unsafe short GetLegendDesignerFrameCommands(int win, _iobuf* buf, int frameIndex, int* worVersion) 
    {
        // Controllers that are not the concrete LegendDesignerController type are treated the same
        // as having no controller.
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return 0;

        // The short value from GetFrameClause is passed straight back. It is not normalised to 0
        // or 1.
        return lcController.GetFrameClause(frameIndex, buf, worVersion);
    }

    /// <summary>
    /// This function gets the frame count for a legend designer window
    /// </summary>
    /// <param name="win">The window Id</param>
    /// <returns>The frame count or minus one on error</returns>
    internal static int GetLegendDesignerFramesCount(int win)
    {
        // A result of -1 means no legend designer is registered for the window, which tells it
        // apart from a designer with zero frames.
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return -1;

        // The count comes straight from the controller once it exists.
        return lcController.GetFramesCount();
    }

    /// <summary>
    /// Gets the frame count of the title frames in a legend designer window.
    /// </summary>
    /// <param name="win">The window Id</param>
    /// <returns>The number of title frames or minus one on error</returns>
    internal static int GetLegendDesignerTextFramesCount(int win)
    {
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if(lcController == null)
            return -1;

        // Only title frames are counted here, not all frames.
        return lcController.GetTitleFramesCount();
    }

    /// <summary>
    /// Gets the frame count of the total number of frames on a legend designer window.
    /// </summary>
    /// <param name="win">The window Id</param>
    /// <returns>The number of frames or minus one on error</returns>
    internal static int GetAllFramesCountOnLegdDesigner(int win)
    {
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return -1;

        // Every frame in the designer is counted, unlike the title-frame count.
        return lcController.GetAllFramesCount();
    }

    /// <summary>
    /// This function retrieves the dml from a frame TextIDIndex within a legend designer window
    /// </summary>
    /// <param name="win">The window id</param>
    /// <param name="buf">The buffer to store the dml output</param>
    /// <param name="TextIDIndex">The frame in the range [0, legend designer frame count)</param>
    /// <param name="worVersion">The wor version expected for the output dml</param>
    /// <returns>non-zero on success</returns>
    internal static unsafe short GetLegendDesignerTextFrameCommands(int win, _iobuf* buf, int TextIDIndex, int* worVersion)
    {
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return 0;

        // The value from the controller is returned unchanged, just as for the frame clause.
        return lcController.GetTextFrameClause(TextIDIndex, buf, worVersion);
    }

    /// <summary>
    /// Get the text of a given text frame
    /// </summary>
    /// <param name="win">The window id</param>
    /// <param name="frameID">The frame id</param>
    /// <param name="text">The buffer to hold the string</param>
    /// <param name="lenBuf">The size of the buffer</param>
    /// <returns>non-zero if success</returns>
    internal static unsafe short GetLegendDesignerTextFrameText(int win, int frameID, sbyte* text, int lenBuf)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return 0;

        // Get the title
        return (short)(lcController.GetTextFrameText(frameID, text, lenBuf) ? 1 : 0);
    }

    /// <summary>
    /// Get the font of a given text frame
    /// </summary>
    /// <param name="win">The window id</param>
    /// <param name="font">Buffer to store the font</param>
    /// <param name="frameID">The frame id</param>
    /// <returns>non-zero if success</returns>
    internal static unsafe short GetLegendDesignerTextFrameTextFont(int win, XFONT* font, int frameID)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return 0;

        // Get the title font
        return (short)(lcController.GetTextFrameTextFont(font, frameID) ? 1 : 0);           
    }

    /// <summary>
    /// Gets the height of a text frame.
    /// </summary>
    /// <param name="win">The window id.</param>
    /// <param name="frameID">The frame id.</param>
    /// <returns>The frame height.</returns>
    internal static double GetLegendDesignerTextFrameHeight(int win, int frameID)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        
        // Get the title height
        return lcController == null ? 0 : lcController.GetTextFrameHeight(frameID);
    }

    /// <summary>
    /// Gets the width of a text frame.
    /// </summary>
    /// <param name="win">The window id.</param>
    /// <param name="frameID">The frame id.</param>
    /// <returns>The frame width.</returns>
    internal static double GetLegendDesignerTextFrameWidth(int win, int frameID)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);

        // Get the title width
        return lcController == null ? 0 : lcController.GetTextFrameWidth(frameID);
    }

    /// <summary>
    /// Gets the position of a given text frame.
    /// </summary>
    /// <param name="win">The window id</param>
    /// <param name="frameID">The frame id</param>
    /// <param name="pPosition"></param>
    /// <returns>non-zero on success.</returns>
    internal static unsafe short GetLegendDesignerTextFramePosition(int win, int frameID, DPNT* pPosition)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return 0;

        // Get the title position
        return (short)(lcController.GetTextFramePosition(frameID, pPosition) ? 1 : 0);
    }

    /// <summary>
    /// This function determines whether the given frame is the theme frame of a map window
    /// </summary>
    /// <param name="win">The window id for the legend designer window</param>
    /// <param name="frameID">The frame id</param>
    /// <returns>non-zero if the given frame is the theme layer</returns>
    internal static short IsLegendDesignerThemeLayer(int win, int frameID)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return 0;

        // A missing controller reports 0, the same as a frame that is not a theme frame.
        return (short)(lcController.IsThemeFrame(frameID) ? 1 : 0);
    }

    /// <summary>
    /// This function returns the number of frame styles for a given frame
    /// </summary>
    /// <param name="win">The window Id</param>
    /// <param name="FrameID">The frame Id</param>
    /// <returns>Non-zero is success; -1 otherwise</returns>        
    internal static int GetLegendDesignerFrameStylesCount(int win, int FrameID)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        // A result of -1 means no controller was found. Any other value comes unchanged from the
        // controller.
        if (lcController == null)
            return -1;

        return lcController.GetFrameStylesCount(FrameID);
    }

    /// <summary>
    /// This function returns the number of rows for a given frame
    /// </summary>
    /// <param name="win">The window Id</param>
    /// <param name="FrameID">The frame Id</param>
    /// <returns>Non-zero is success; -1 otherwise</returns>        
    internal static int GetLegendDesignerFrameRowCount(int win, int FrameID)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return -1;

        // A result of -1 means no controller was found. Otherwise the controller's count is
        // returned.
        return lcController.GetFrameRowsCount(FrameID);
    }

    /// <summary>
    /// This functions gets the number of visible rows in a legend frame.
    /// </summary>
    /// <param name="win">The window Id of legend designer</param>
    /// <param name="FrameID">The frame Id for legend frame</param>
    /// <returns>Positive non-zero number on success; -1 otherwise.</returns>
    internal static int GetLegendDesignerFrameVisibleRowCount(int win, int FrameID)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return -1;

        // A result of -1 means no controller was found. Otherwise the controller's visible-row
        // count is returned.
        return lcController.GetFrameVisibleRowCount(FrameID);        
    }

    /// <summary>
    /// This functions gets the number of columns in a legend frame.
    /// </summary>
    /// <param name="win">The window Id of legend designer</param>
    /// <param name="FrameID">The frame Id for legend frame</param>
    /// <returns>Positive non-zero number on success; -1 otherwise.</returns>
    internal static int GetLegendDesignerFrameColumnsNumber(int win, int FrameID)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        if (lcController == null)
            return -1;

        // A result of -1 means no controller was found. Otherwise the controller's column count is
        // returned.
        return lcController.GetFrameColumnsNumber(FrameID);
    }

    /// <summary>
    /// This functions gets the frame title if any
    /// </summary>
    /// <param name="win">The window Id</param>
    /// <param name="FrameID">The frame Id</param>
    /// <param name="title">The buffer to hold the frame title</param>
    /// <param name="lenBuf">Size of the title buffer</param>
    /// <returns>true if success</returns>
    internal static unsafe bool GetLegendDesignerFrameTitle(int win, int FrameID, sbyte* title, int lenBuf)
    {
        // Get the controller
        LegendDesignerController lcController = LegendDesignerController.GetController(win);
        // Unlike the other legend queries, this one returns a bool rather than a short flag.
        if (lcController == null)
            return false;

        return lcController.GetFrameTitle(FrameID, title, lenBuf);
    }
    #endregion
}
