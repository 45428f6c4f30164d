using System;

namespace TeltaTro.MelsaNex.Interop
{
    public partial class StyleInterop
    {
        /// <summary>
        /// Shows the host's style picker over the first style of the list; on OK the attributes
        /// the user changed go into every style of the list. While the picker is up, its preview
        /// (OnPreview) changes the list and calls previewHandler. True when the list changed: on OK,
        /// or on Cancel after a preview, when the list is put back (UserCanceledStyleDialog tells
        /// the two apart).
        /// </summary>
        private static unsafe bool ShowPickerDialog(ToolSettingsWrapperList toolList, OnPreviewHandler previewHandler, StyleDialogType styleType, bool bPenInterleaved, bool bShowFontSize)
        {
            if (toolList.Count == 0 || toolList[0].FHandle == UIntPtr.Zero)
            {
                return false;
            }
            ToolSettingsWrapperList saved = (ToolSettingsWrapperList)toolList.Clone();
            _toolList = toolList;
            _toolListCopy = (ToolSettingsWrapperList)toolList.Clone();
            _previewHandler = previewHandler;
            _previewed = false;
            TOOL_SETTINGS tools = *(TOOL_SETTINGS*)toolList[0].FHandle.ToPointer();
            uint changedTools = 0;
            bool ok = Module1.StylePickerDialog(Module1.obtain_dialog_owner(e_win_type.WIN_MAPPER), (int)styleType, &tools, &changedTools,
                (short)(bPenInterleaved ? 1 : 0), (short)(bShowFontSize ? 1 : 0)) != 0;
            _userCanceled = !ok;
            bool result;
            if (ok)
            {
                result = ApplyTools(toolList, &tools, changedTools) || _previewed;
            }
            else
            {
                if (_previewed)
                {
                    toolList.Merge(saved);
                }
                result = _previewed;
            }
            _toolListCopy.Dispose();
            saved.Dispose();
            _toolListCopy = null;
            _toolList = null;
            _previewHandler = null;
            return result;
        }
    }
}
