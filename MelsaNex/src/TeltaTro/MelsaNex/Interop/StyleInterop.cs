/*
 * Runs style picker dialogs and writes style settings into lists of tool-setting wrappers. Each
 * single-style picker passes its dialog type to ShowPickerDialog. OnPreview reads the static
 * fields to apply changed settings to _toolListCopy, merge them into _toolList and call the
 * preview handler. ShowMultiPassDialog edits a clone and merges it back only if the user accepts.
 * ApplyTools and SetTools write native TOOL_SETTINGS structs through pointers, one style part at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Interop
{
    public partial class StyleInterop
    {
        /// <summary>
        /// Static state is shared across calls: OnPreview uses the list, copy and handler, and
        /// UserCanceledStyleDialog reports _userCanceled, which ShowMultiPassDialog sets.
        /// </summary>
        private static ToolSettingsWrapperList _toolList;
        private static ToolSettingsWrapperList _toolListCopy;
        private static OnPreviewHandler _previewHandler;
        private static bool _previewed;
        private static bool _userCanceled;

        #region RegionPicker
        public static bool ShowRegionPicker(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler)
        {
            return ShowPickerDialog(toolList, previewHandler, StyleDialogType.REGIONSTYLEDIALOG, true, true);
        }
        #endregion

        #region LinePicker
        /// <summary>
        /// Only this picker forwards a caller-chosen pen-interleave flag; the other pickers pass
        /// true.
        /// </summary>
        public static bool ShowLinePicker(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler, bool bPenInterleaved)
        {
            return ShowPickerDialog(toolList, previewHandler, StyleDialogType.LINESTYLEDIALOG, bPenInterleaved, true);
        }
        #endregion

        #region SymbolPicker
        public static bool ShowSymbolPicker(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler)
        {
            return ShowPickerDialog(toolList, previewHandler, StyleDialogType.SYMBOLSTYLEDIALOG, true, true);
        }
        #endregion

        #region FontPicker
        public static bool ShowFontPicker(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler, bool bShowFontSize)
        {
            return ShowPickerDialog(toolList, previewHandler, StyleDialogType.FONTSTYLEDIALOG, true, bShowFontSize);
        }

        public static bool ShowFontPicker(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler)
        {
            return ShowPickerDialog(toolList, previewHandler, StyleDialogType.FONTSTYLEDIALOG, true, true);
        }
        #endregion

        #region BrushPicker
        public static bool ShowBrushPicker(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler)
        {
            return ShowPickerDialog(toolList, previewHandler, StyleDialogType.BRUSHSTYLEDIALOG, true, true);
        }
        #endregion
        #region BrushPicker
        public static bool ShowBrushForeGroundColorPicker(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler)
        {
            return ShowPickerDialog(toolList, previewHandler, StyleDialogType.BRUSHFOREGROUNDCOLORDIALOG, true, true);
        }
        #endregion BrushPicker
        public static unsafe bool ShowMultiPassDialog(ToolSettingsWrapperList toolList, int passCount, StyleDialogType styleType)
        {
            // The dialog edits this clone, so toolList is left untouched if the user cancels.
            ToolSettingsWrapperList toolListCopy = (ToolSettingsWrapperList)toolList.Clone();
            // toolList is read as layerCount groups of passCount entries, one layer after another;
            // for example, 6 entries with passCount 3 give 2 layers.
            int layerCount = toolList.Count / passCount;
            MultiPassStyleController controller = new MultiPassStyleController(toolListCopy, passCount, styleType);
            bool result;
            if (controller.InvokeView(Module1.obtain_dialog_owner(e_win_type.WIN_MAPPER)))
            {
                _userCanceled = false;
                // With 6 original entries, 4 left in the copy and 2 layers, removedPasses is 1.
                int removedPasses = (toolList.Count - toolListCopy.Count) / layerCount;
                if (removedPasses > 0)
                {
                    // Layers are walked from last to first, so removing entries never shifts the
                    // indices of layers not yet visited.
                    for (int layer = layerCount - 1; layer >= 0; layer--)
                    {
                        // This index is the layer's last pass; for layer 1 with passCount 3 it is
                        // 5, and removing 2 passes drops index 5 and then index 4.
                        int index = layer * passCount + passCount - 1;
                        for (int n = 0; n < removedPasses; n++)
                        {
                            toolList.Remove(toolList[index - n]);
                        }
                    }
                }
                // After trimming, entries are matched by position: existing entries merge the
                // edited settings, and copy entries past the end of toolList are appended.
                for (int i = 0; i < toolListCopy.Count; i++)
                {
                    if (i > toolList.Count - 1)
                    {
                        // The entry is cloned because the copy is disposed right after this loop.
                        toolList.Add((ToolSettingsWrapper)toolListCopy[i].Clone());
                    }
                    else
                    {
                        toolList[i].Merge(toolListCopy[i]);
                    }
                }
                if (toolListCopy != null)
                {
                    toolListCopy.Dispose();
                }
                result = true;
            }
            else
            {
                _userCanceled = true;
                if (toolListCopy != null)
                {
                    toolListCopy.Dispose();
                }
                result = false;
            }
            // The controller is disposed on both the accept and cancel paths.
            if (controller != null)
            {
                controller.Dispose();
            }
            return result;
        }
        #region CommonProperties
        public static unsafe void OnPreview(TOOL_SETTINGS* pTools, uint ChangedTools)
        {
            // Nothing happens without a handler or when ApplyTools reports no change; otherwise
            // the live list gets the edits, the handler runs and _previewed is set.
            if (StyleInterop._previewHandler != null && StyleInterop.ApplyTools(StyleInterop._toolListCopy, pTools, ChangedTools))
            {
                StyleInterop._toolList.Merge(_toolListCopy);
                StyleInterop._previewHandler();
                StyleInterop._previewed = true;
            }
        }

        public static unsafe bool SetTools(TOOL_SETTINGS* pToolsTarget, TOOL_SETTINGS* pToolsSource, uint ToolName)
        {
            bool bReturn = false;
            // Null pointers or a tool value of zero return false and change nothing.
            if ((pToolsTarget != null) && (pToolsSource != null) && (ToolName != 0))
            {
                // test each style type for given tool
                bReturn = (Module1.ChangePenAttributes((s_cpen*)pToolsTarget, (s_cpen*)pToolsSource, ToolName) != 0) ? true : false;
                // The byte offsets 0, 16, 32, 48 and 112 select the pen, border, brush, font and
                // symbol parts and must match the TOOL_SETTINGS layout. Because |= does not
                // short-circuit, every part is always tried.
                bReturn |= (Module1.ChangeBorderAttributes((s_cpen*)((byte*)pToolsTarget + 16), (s_cpen*)((byte*)pToolsSource + 16), ToolName) != 0) ? true : false;
                bReturn |= (Module1.ChangeBrushAttributes((XBRUSH*)((byte*)pToolsTarget + 32), (XBRUSH*)((byte*)pToolsSource + 32), ToolName) != 0) ? true : false;
                bReturn |= (Module1.ChangeSymbolAttributes((SYMBOL*)((byte*)pToolsTarget + 112), (SYMBOL*)((byte*)pToolsSource + 112), ToolName) != 0) ? true : false;
                bReturn |= (Module1.ChangeFontAttributes((XFONT*)((byte*)pToolsTarget + 48), (XFONT*)((byte*)pToolsSource + 48), ToolName) != 0) ? true : false;
            }

            return bReturn;
        }

        public static bool UserCanceledStyleDialog()
        {
            return StyleInterop._userCanceled;
        }
        public static unsafe bool SetSymbolRotation(ToolSettingsWrapperList toolList, int degrees)
        {
            bool bRet = false;
            // Rotation applies only when every non-null tool has symbol type 1; otherwise nothing
            // is written and false is returned.
            if (CanRotateSymbols(toolList))
            {
                for (int i = 0; i < toolList.Count; i++)
                {
                    TOOL_SETTINGS* pToolSetting = (TOOL_SETTINGS*)toolList[i].FHandle.ToPointer();
                    if (pToolSetting != null)
                    {
                        // The angle is stored as degrees times ten, so 45 becomes 450.
                        pToolSetting->Symbol.Angle = (short)(degrees * 10);
                        toolList[i].SetDirty(true);
                        bRet = true;
                    }
                }
            }
            return bRet;
        }
        public static unsafe bool CanRotateSymbols(ToolSettingsWrapperList toolList)
        {
            // An empty list, or one whose handles are all null, returns true.
            bool bRet = true;
            for (int i = 0; i < toolList.Count; i++)
            {
                TOOL_SETTINGS* pToolSetting = (TOOL_SETTINGS*)toolList[i].FHandle.ToPointer();
                if (null != pToolSetting && pToolSetting->Symbol.SymbolType != 1)
                {
                    bRet = false;
                    break;
                }
            }
            return bRet;
        }

        public unsafe static bool ApplyTools(ToolSettingsWrapperList toolList, TOOL_SETTINGS* pTools, uint CheckTools)
        {
            // Each wrapper whose native settings changed is marked dirty, and the method returns
            // true if any wrapper changed.
            bool bRet = false;
            for (int i = 0; i < toolList.Count; i++)
            {
                TOOL_SETTINGS* pToolSetting = (TOOL_SETTINGS*)toolList[i].FHandle.ToPointer();
                if (null != pToolSetting && SetTools(pToolSetting, pTools, CheckTools))
                {
                    toolList[i].SetDirty(true);
                    bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// This four-argument overload forwards with true as the fifth argument.
        /// </summary>
        private static bool ShowPickerDialog(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler, StyleDialogType styleType, bool bPenInterleaved)
        {
            return ShowPickerDialog(toolList, previewHandler, styleType, bPenInterleaved, true);
        }
        #endregion
    }
}
