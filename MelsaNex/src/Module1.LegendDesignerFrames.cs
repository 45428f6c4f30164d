/*
 * Exposes the legend designer to callers that identify a designer only by a window number, using
 * static entry points that mostly take and return plain numbers, handles and native pointers. Each
 * entry point looks up the `LegendDesignerController` for `win` afresh on every call and forwards
 * its remaining arguments to that controller. When no controller is found, query methods return a
 * fixed fallback value and action methods do nothing. Controller results are passed through as
 * they are, or folded to a `short` of 1 or 0. No state is kept here between calls, so the calls
 * have no required order.
 */
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Controllers;

internal partial class Module1
{
    #region Legend Designer

    /// <summary>
    /// Resolves the controller for `win`; without one it returns false and never forwards the
    /// buffer. Otherwise the frame id, the caller's `title` buffer and its size `lenBuf` are handed
    /// on unchanged, so the controller fills the buffer and decides the result. The `U1` attribute
    /// marshals the bool return as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerFrameSubtitle(int win, int FrameID, sbyte* title, int lenBuf)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetFrameSubtitle(FrameID, title, lenBuf);
    }

    /// <summary>
    /// The controller method takes the font pointer first and the frame id second, the reverse of
    /// this wrapper's parameter order. Keep that order when editing the forwarding call.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerFrameTitleFont(int win, int frameID, XFONT* font)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetFrameTitleFont(font, frameID);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerFrameSubtitleFont(int win, int frameID, XFONT* font)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetFrameSubtitleFont(font, frameID);
    }

    /// <summary>
    /// Returns -1 when no controller exists for `win`. Callers must read that -1 as "no designer
    /// for this window", not as a width.
    /// </summary>
    internal static double GetLegendDesignerFrameWidth(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return -1;
        return controller.GetFrameWidth(frameID);
    }

    /// <summary>
    /// Uses the same -1 fallback as the width query when the window has no controller.
    /// </summary>
    internal static double GetLegendDesignerFrameHeight(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return -1;
        return controller.GetFrameHeight(frameID);
    }

    /// <summary>
    /// Folds the controller's bool into a `short`: true gives 1, false gives 0. A missing
    /// controller also yields 0, so the caller cannot tell a missing designer from a failed
    /// position lookup, and `pPosition` is then left untouched by this method.
    /// </summary>
    internal static unsafe short GetLegendDesignerFramePosition(int win, int frameID, DPNT* pPosition)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.GetFramePosition(frameID, pPosition) ? (short)1 : (short)0;
    }

    /// <summary>
    /// A handle of 0 is returned when the window has no controller.
    /// </summary>
    internal static uint GetLegendDesignerFrameMapLayerHandle(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.GetFrameMapLayerHandle(frameID);
    }

    /// <summary>
    /// Returns false when no designer exists for `win`. A frame in an unknown window therefore
    /// reads as not visible.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLegendDesignerFrameVisible(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.IsFrameVisible(frameID);
    }

    /// <summary>
    /// Returns false when no controller is found; otherwise the controller's answer is returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLegendDesignerFrameRefreshable(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.IsFrameRefreshable(frameID);
    }

    /// <summary>
    /// Follows the same buffer contract as the subtitle query: the `column` buffer and `lenBuf` go
    /// to the controller untouched, and false means either no controller or the controller's own
    /// false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerFrameColumn(int win, int frameID, sbyte* column, int lenBuf)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetFrameColumn(frameID, column, lenBuf);
    }

    /// <summary>
    /// Forwards to the controller's label-expression getter, so the buffer receives whatever that
    /// method writes for the frame.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerFrameLabel(int win, int frameID, sbyte* label, int lenBuf)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetFrameLabelExpression(frameID, label, lenBuf);
    }

    /// <summary>
    /// The style queries in this file take `styleID` (or `styleIndex`) together with
    /// `useDefaultOrdering` and pass both through. The flag is given to the controller unchanged,
    /// so which style a given id selects is decided there.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerStyleText(int win, int frameID, int styleID, [MarshalAs(UnmanagedType.U1)] bool useDefaultOrdering, sbyte* text, int lenBuf)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetFrameStyleText(frameID, styleID, useDefaultOrdering, text, lenBuf);
    }

    /// <summary>
    /// Unlike the other style queries, this one takes no style id or ordering flag, only the frame.
    /// The font pointer is again passed before the frame id.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerStyleFont(int win, int frameID, XFONT* font)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetFrameStyleFont(font, frameID);
    }

    /// <summary>
    /// Returns a handle value, with 0 when there is no controller.
    /// </summary>
    internal static uint GetLegendDesignerStyleDefs(int win, int frameID, int styleID, [MarshalAs(UnmanagedType.U1)] bool useDefaultOrdering)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.GetFrameStyleDefsHandle(frameID, styleID, useDefaultOrdering);
    }

    /// <summary>
    /// Returns -1 when the window has no controller. Otherwise the controller's style type for the
    /// selected row is returned as it is.
    /// </summary>
    internal static int GetLegendDesignerStyleType(int win, int frameID, int styleID, [MarshalAs(UnmanagedType.U1)] bool useDefaultOrdering)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return -1;
        return controller.GetFrameStyleType(frameID, styleID, useDefaultOrdering);
    }

    /// <summary>
    /// Converts the controller's map-window pointer with `ToPointer` and casts it to `int`. The
    /// result is 0 when no controller exists.
    /// </summary>
    internal static unsafe int GetLegendDesignerMapWindow(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return (int)controller.GetLegendMapWindow().ToPointer();
    }

    /// <summary>
    /// The fallback is -1 rather than 0, so a missing designer can be told apart from a frame with
    /// zero overrides.
    /// </summary>
    internal static int GetLegendDesignerOverrideCount(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return -1;
        return controller.GetFrameStyleOverrideCount(frameID);
    }

    /// <summary>
    /// `index` is forwarded as given. A missing controller yields handle 0.
    /// </summary>
    internal static uint GetLegendDesignerOverrideHandle(int win, int frameID, int index)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.GetFrameStyleOverrideHandle(frameID, index);
    }

    /// <summary>
    /// Writes through `obj` only by way of the controller. It returns false and leaves `obj`
    /// untouched when `win` has no designer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerStyleObj(int win, int frameID, int styleIndex, [MarshalAs(UnmanagedType.U1)] bool useDefaultOrdering, OBJECT* obj)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetFrameStyleObj(frameID, styleIndex, useDefaultOrdering, obj);
    }

    /// <summary>
    /// Reads a row's visibility by style index and ordering flag. A missing controller reports the
    /// row as hidden.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetLegendDesignerRowVisible(int win, int frameID, int styleIndex, [MarshalAs(UnmanagedType.U1)] bool useDefaultOrdering)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.IsFrameRowVisible(frameID, styleIndex, useDefaultOrdering);
    }

    /// <summary>
    /// Fills the caller's `MultiPassStyle` through the controller. It returns false without
    /// touching the pointer when the window has no controller.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetLegendDesignerMultiPassStyle(int win, int frameID, MultiPassStyle* pMultiPassStyle)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.GetMultiPassStyle(frameID, pMultiPassStyle);
    }

    /// <summary>
    /// Alone among the queries here, this one falls back to true: with no controller, the toolbar
    /// is reported as visible.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetLegendDesignerToolBarVisibility(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return true;
        return controller.IsToolBarVisible();
    }

    /// <summary>
    /// Setters return the controller's `short` result as it is, and 0 when the window has no
    /// controller.
    /// </summary>
    internal static unsafe short SetLegendDesignerFrameTitle(int win, int frameID, sbyte* title)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameTitle(frameID, title);
    }

    /// <summary>
    /// Forwards the text handle to the controller's string check and folds its bool to 1 or 0. 0 is
    /// also returned when no controller exists, so 0 does not by itself mean the check failed.
    /// </summary>
    internal static short CheckStringForNULLandSpaces(int win, uint hText)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.CheckStringForamt(hText) ? (short)1 : (short)0;
    }

    /// <summary>
    /// Although named for a title frame, this calls the controller's text-frame setter,
    /// `SetTextFrameText`.
    /// </summary>
    internal static unsafe short SetLegendDesignerTitleFrameTitle(int win, int frameID, sbyte* title)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetTextFrameText(frameID, title);
    }

    /// <summary>
    /// Sets the subtitle of a frame through the controller. It returns 0 when the window has no
    /// controller.
    /// </summary>
    internal static unsafe short SetLegendDesignerFrameSubtitle(int win, int frameID, sbyte* subtitle)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameSubtitle(frameID, subtitle);
    }

    /// <summary>
    /// Here the frame id comes first, matching the controller's setter. This differs from the font
    /// getters above.
    /// </summary>
    internal static unsafe short SetLegendDesignerFrameTitleFont(int win, int frameID, XFONT* pFont)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameTitleFont(frameID, pFont);
    }

    /// <summary>
    /// The title-frame font goes to the controller's text-frame font setter.
    /// </summary>
    internal static unsafe short SetLegendDesignerTitleFrameTitleFont(int win, int frameID, XFONT* pFont)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetTextFrameTextFont(frameID, pFont);
    }

    internal static unsafe short SetLegendDesignerFrameSubtitleFont(int win, int frameID, XFONT* pFont)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameSubtitleFont(frameID, pFont);
    }

    /// <summary>
    /// Applies `pFont` to the frame's rows. It returns 0 when no controller exists.
    /// </summary>
    internal static unsafe short SetLegendDesignerFrameRowsFont(int win, int frameID, XFONT* pFont)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameRowsFont(frameID, pFont);
    }

    /// <summary>
    /// Identifies the frame by map-layer handle, not by frame id. It does nothing when the window
    /// has no controller.
    /// </summary>
    internal static void RemoveLegendDesignerFrame(int win, uint hMapLayer)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return;
        controller.RemoveLegendFrame(hMapLayer);
    }

    /// <summary>
    /// Removes whichever frames the controller currently has selected.
    /// </summary>
    internal static void RemoveLegendDesignerSelectedFrames(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return;
        controller.RemoveSelectedLegendFrames();
    }

    /// <summary>
    /// The text-frame removal goes to `RemoveSelectedTitlesFrames`, and `useRemoveFlag` is passed
    /// through unchanged.
    /// </summary>
    internal static void RemoveLegendDesignerSelectedTextFrames(int win, [MarshalAs(UnmanagedType.U1)] bool useRemoveFlag)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return;
        controller.RemoveSelectedTitlesFrames(useRemoveFlag);
    }

    /// <summary>
    /// Like removal, visibility is set by map-layer handle. It returns false when there is no
    /// controller.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SetLegendDesignerFrameVisibility(int win, uint hMapLayer, [MarshalAs(UnmanagedType.U1)] bool bVisible)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.SetLegendFrameVisibility(hMapLayer, bVisible);
    }

    /// <summary>
    /// The null-conditional call makes this a no-op for a window with no designer.
    /// </summary>
    internal static void LegendDesignerShowHideGuidelines(int win, [MarshalAs(UnmanagedType.U1)] bool show)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.ShowHideGuidelines(show);
    }

    /// <summary>
    /// Reads the current guideline visibility and passes its negation to `ShowHideGuidelines`. For
    /// example, if the guidelines are visible (true), `bVisible` becomes false and they are hidden.
    /// Nothing happens without a controller.
    /// </summary>
    internal static void LegendDesignerToggleGuidelines(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller != null)
        {
            bool bVisible = !controller.GetGuidelineVisibility();
            controller.ShowHideGuidelines(bVisible);
        }
    }

    /// <summary>
    /// Shows or hides the toolbar, and does nothing if no controller is found.
    /// </summary>
    internal static void LegendDesignerShowHideToolBar(int win, [MarshalAs(UnmanagedType.U1)] bool show)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.ShowHideToolBar(show);
    }

    internal static void LegendDesignerRemoveAllGuidelines(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.RemoveAllGuidelines();
    }

    /// <summary>
    /// Forwards to `FrameProperties`. Pair it with `LegendDesignerCanEditProperties` to check first
    /// whether editing is allowed.
    /// </summary>
    internal static void LegendDesignerFrameProperties(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.FrameProperties();
    }

    /// <summary>
    /// Forwards to `ModifyTheme`. `LegendDesignerCanModifyTheme` below reports whether this is
    /// currently allowed.
    /// </summary>
    internal static void LegendDesignerModifyTheme(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.ModifyTheme();
    }

    /// <summary>
    /// Toggling is left to the controller, so this wrapper needs no current state, unlike the
    /// guideline toggle above.
    /// </summary>
    internal static void LegendDesignerToggleGrid(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.ToggleGrid();
    }

    internal static void LegendDesignerToggleGridSnap(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.ToggleGridSnap();
    }

    /// <summary>
    /// Adds a horizontal guideline through the controller; the vertical variant below follows the
    /// same pattern.
    /// </summary>
    internal static void LegendDesignerAddHorizontalGuideline(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.AddHorizontalGuideline();
    }

    internal static void LegendDesignerAddVerticalGuideline(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.AddVerticalGuideline();
    }

    /// <summary>
    /// Folds the guideline visibility bool to 1 or 0, and gives 0 with no controller. A missing
    /// designer therefore reads as hidden guidelines.
    /// </summary>
    internal static short LegendDesignerGetGuidelineVisibility(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.GetGuidelineVisibility() ? (short)1 : (short)0;
    }

    /// <summary>
    /// `bHorizontal` chooses the direction passed to `CanSnapToGuideline`, and the answer is folded
    /// to 1 or 0.
    /// </summary>
    internal static short LegendDesignerCanSnapToGuideline(int win, [MarshalAs(UnmanagedType.U1)] bool bHorizontal)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.CanSnapToGuideline(bHorizontal) ? (short)1 : (short)0;
    }

    /// <summary>
    /// The four snap calls each forward to their own controller method and silently do nothing
    /// without a controller.
    /// </summary>
    internal static void LegendDesignerSnapToTopGuideline(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.SnapToTopGuideline();
    }

    internal static void LegendDesignerSnapToBottomGuideline(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.SnapToBottomGuideline();
    }

    internal static void LegendDesignerSnapToLeftGuideline(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.SnapToLeftGuideline();
    }

    internal static void LegendDesignerSnapToRightGuideline(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.SnapToRightGuideline();
    }

    /// <summary>
    /// Asks the controller for a quick refresh. It is skipped when `win` has no designer.
    /// </summary>
    internal static void LegendDesignerQuickRefresh(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.QuickRefresh();
    }

    /// <summary>
    /// Passes the window-contents-changed notice on to the controller, if one exists.
    /// </summary>
    internal static void LegendDesignerNotifyWinContentsChanged(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.NotifyWinContentsChanged();
    }

    /// <summary>
    /// `text` is forwarded as a raw pointer. The controller's `short` result is returned, or 0
    /// without a controller.
    /// </summary>
    internal static unsafe short SetLegendDesignerStyleText(int win, int frameID, int styleID, sbyte* text)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameStyleText(frameID, styleID, text);
    }

    /// <summary>
    /// All swatch dimensions and the auto font size setting are passed through unchanged, including
    /// the parameter named `lnLenght`.
    /// </summary>
    internal static short SetLegendDesignerStyleSwatchSize(int win, int frameID, int rgnWidth, int rgnHeight, int lnLenght, FontAutoSizeSetting autoFontSizeSetting)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameStyleSwatchSize(frameID, rgnWidth, rgnHeight, lnLenght, autoFontSizeSetting);
    }

    /// <summary>
    /// `units` is forwarded as a plain int.
    /// </summary>
    internal static short SetLegendDesignerPrefUnits(int win, int frameID, int units)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFramePrefUnits(frameID, units);
    }

    /// <summary>
    /// Hands the tool settings pointer to the controller for one style of the frame.
    /// </summary>
    internal static unsafe short SetLegendDesignerSwatchStyle(int win, int frameID, int styleID, TOOL_SETTINGS* pToolSettings)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameSwatchStyle(frameID, styleID, pToolSettings);
    }

    /// <summary>
    /// This setter takes only `styleID` and no ordering flag. The matching getter also takes
    /// `useDefaultOrdering`.
    /// </summary>
    internal static short SetLegendDesignerRowVisible(int win, int frameID, int styleID, [MarshalAs(UnmanagedType.U1)] bool bVisible)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameRowVisible(frameID, styleID, bVisible);
    }

    /// <summary>
    /// Each of the three font-edited calls below returns the controller's `short`, or 0 with no
    /// controller.
    /// </summary>
    internal static short LegendDesignerTitleFontEdited(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.TitleFontEdited(frameID);
    }

    /// <summary>
    /// Forwards to the controller's text-frame font-edited handler.
    /// </summary>
    internal static short LegendDesigneTextFrameTextFontEdited(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.TextFrameTextFontEdited(frameID);
    }

    internal static short LegendDesignerSubtitleFontEdited(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SubtitleFontEdited(frameID);
    }

    /// <summary>
    /// The frame and title-frame position setters go to separate controller methods.
    /// </summary>
    internal static unsafe short SetLegendDesignerFramePosition(int win, int frameID, DPNT* pPosition)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFramePosition(frameID, pPosition);
    }

    internal static unsafe short SetLegendDesignerTitleFramePosition(int win, int frameID, DPNT* pPosition)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetTitleFramePosition(frameID, pPosition);
    }

    /// <summary>
    /// Any nonzero result from `UpdateThemeLegend` becomes 1. For example, 3 gives 1 and 0 gives 0,
    /// and a missing controller also gives 0.
    /// </summary>
    internal static short LegendDesignerUpdateThemeLegend(int win, uint hMapLayer)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.UpdateThemeLegend(hMapLayer) == 0 ? (short)0 : (short)1;
    }

    /// <summary>
    /// Reapplies automatic arrangement through the controller, if one exists.
    /// </summary>
    internal static void LegendDesignerRefreshAutoArrange(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.RefreshAutoArrange();
    }

    /// <summary>
    /// `orientation` goes to `ArrangeLegendWindowLayout` as a plain int.
    /// </summary>
    internal static void LegendDesignerArrangeLayout(int win, int orientation)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.ArrangeLegendWindowLayout(orientation);
    }

    /// <summary>
    /// Uses -2 as its fallback, unlike the -1 used elsewhere. Callers that compare the layout value
    /// should keep -2 in mind as "no designer".
    /// </summary>
    internal static int GetLegendDesignerLayout(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return -2;
        return controller.GetLayout();
    }

    /// <summary>
    /// Forwards the requested column count unchanged.
    /// </summary>
    internal static short SetLegendDesignerFrameColumnsNum(int win, int frameID, int columnsNumber)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameColumnsNumber(frameID, columnsNumber);
    }

    /// <summary>
    /// Forwards the new height unchanged. It returns 0 when no controller exists.
    /// </summary>
    internal static short SetLegendDesignerFrameHeight(int win, int frameID, double height)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameHeight(frameID, height);
    }

    /// <summary>
    /// Passes the `LegendOrder` value through to the controller.
    /// </summary>
    internal static short SetLegendDesignerFrameOrder(int win, int frameID, LegendOrder orderType)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameOrder(frameID, orderType);
    }

    /// <summary>
    /// Moves row `RowID` of the frame to `DisplayIndex`. Both values are forwarded without checks
    /// here.
    /// </summary>
    internal static short SetLegendDesignerFrameRowDisplayIndex(int win, int frameID, int RowID, int DisplayIndex)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SetFrameRowDisplayIndex(frameID, RowID, DisplayIndex);
    }

    /// <summary>
    /// The `Can...` queries fold any nonzero controller answer to 1 and zero to 0. They return 0
    /// when the window has no designer, so menu or toolbar state based on them reads as disabled.
    /// </summary>
    internal static short LegendDesignerCanRemoveAllGuideLines(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.CanRemoveAllGuideLines() == 0 ? (short)0 : (short)1;
    }

    /// <summary>
    /// Reports 1 when the controller allows frame removal and 0 otherwise, including when no
    /// controller exists.
    /// </summary>
    internal static short LegendDesignerCanRemoveFrames(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.CanRemoveFrames() == 0 ? (short)0 : (short)1;
    }

    /// <summary>
    /// Selects a title frame by id and returns the controller's result as it is.
    /// </summary>
    internal static short SelectLegendDeisgnerTitleFrame(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.SelectTitleFrame(frameID);
    }

    internal static short LegendDesignerCanEditProperties(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.CanEditProperties() == 0 ? (short)0 : (short)1;
    }

    /// <summary>
    /// Folds the theme-modification answer to 1 or 0.
    /// </summary>
    internal static short LegendDesignerCanModifyTheme(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.CanModifyTheme() == 0 ? (short)0 : (short)1;
    }

    /// <summary>
    /// Asks the controller to add frames; with no controller nothing is added.
    /// </summary>
    internal static void LegendDesignerControlAddFrames(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.AddFrames();
    }

    /// <summary>
    /// The single text-frame command forwards to `AddTitleFrame`, and the plural one below to
    /// `AddTitleFrames`.
    /// </summary>
    internal static void LegendDesignerControlAddTextFrame(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.AddTitleFrame();
    }

    internal static void LegendDesignerControlAddTextFrames(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.AddTitleFrames();
    }

    /// <summary>
    /// Tests membership by map-layer handle. An unknown window answers false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsMapLayerInLegendDesigner(int win, uint hMapLayer)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return false;
        return controller.IsMapLayerInLegend(hMapLayer);
    }

    /// <summary>
    /// Maps a map-layer handle to a frame id, giving -1 when the window has no designer.
    /// </summary>
    internal static int GetLegendDesignerFrameId(int win, uint hMapLayer)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return -1;
        return controller.GetLegendFrameId(hMapLayer);
    }

    /// <summary>
    /// Returns the default frame spec handle, or 0 when there is no controller.
    /// </summary>
    internal static uint GetLegendDesignerDefFrameSpec(int win)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        if (controller == null)
            return 0;
        return controller.GetDefFrameSpec();
    }

    /// <summary>
    /// The spec pointer is handed to `SetLgndSpec` unchanged. Without a controller the call is
    /// skipped.
    /// </summary>
    internal static unsafe void SetLegendDesignerLgndSpec(int win, LegendSpec* pLgndSpec)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.SetLgndSpec(pLgndSpec);
    }

    /// <summary>
    /// `bInvalidateRowDisplay` is forwarded with the frame id, so the controller decides how much
    /// of the legend to redraw.
    /// </summary>
    internal static void LegendDesignerInvalidateLegend(int win, int frameID, [MarshalAs(UnmanagedType.U1)] bool bInvalidateRowDisplay)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.InvalidateLegend(frameID, bInvalidateRowDisplay);
    }

    /// <summary>
    /// Invalidates a single text frame by id, if the window has a controller.
    /// </summary>
    internal static void LegendDesignerInvalidateTextFrame(int win, int frameID)
    {
        LegendDesignerController controller = LegendDesignerController.GetController(win);
        controller?.InvalidateTextFrame(frameID);
    }

    #endregion
}
