/*
 * Drives the modal dialog that edits a multi-pass style, kept as one flat list in which each layer
 * holds the same number of passes back to back, so pass p of layer L sits at L * passCount + p.
 * The view edits a clone of the caller's list, reached through GetToolSettings and changed by the
 * move, add and remove handlers, and each edit is applied to every layer at once to keep that
 * stride. OnOK marks acceptance during the modal loop. InvokeView copies the clone back into the
 * caller's list only when that mark is set, and Dispose then releases the clone.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    using TeltaTro.MelsaNex.Collections;
    using TeltaTro.MelsaNex.Dialogs;
    using TeltaTro.MelsaNex.Interop;
    using System;

    public partial class MultiPassStyleController : ModalDialogController, IMultiPassStyleController, IDisposable
    {
        private TeltaTro.MelsaNex.Dialogs.MultiPassStyleView _multiPassStyleView;
        /// <summary>
        /// Caller's list; InvokeView writes to it only after OK, and it is never disposed here.
        /// </summary>
        private TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList _toolListOrg;
        /// <summary>
        /// Working clone that the dialog edits and GetToolSettings hands out.
        /// </summary>
        private TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList _toolListCopy;
        private TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList _toolListSaved;
        /// <summary>
        /// Set by OnOK during the modal loop and read by InvokeView once the loop returns.
        /// </summary>
        private bool _bOK;
        /// <summary>
        /// Passes per layer in the working clone; add and remove change it, while the layer count
        /// stays fixed.
        /// </summary>
        private int _passCount;
        private int _layerCount;
        private TeltaTro.MelsaNex.Interop.StyleDialogType _styleType;

        /// <summary>
        /// toolList holds passCount passes of each layer, layer by layer; the dialog edits a copy.
        /// </summary>
        public MultiPassStyleController(ToolSettingsWrapperList toolList, int passCount, TeltaTro.MelsaNex.Interop.StyleDialogType styleType)
        {
            this._toolListOrg = toolList;
            this._toolListCopy = (ToolSettingsWrapperList) toolList.Clone();
            this._passCount = passCount;
            // Integer division, so passCount must be nonzero and is expected to divide the count
            // evenly; 6 entries with 3 passes give 2 layers.
            this._layerCount = toolList.Count / passCount;
            this._styleType = styleType;
        }

        /// <summary>
        /// Swaps two passes in every layer; nothing happens when either is not a pass.
        /// </summary>
        private void SwapStyles(int firstPass, int secondPass)
        {
            if (firstPass < 0 || secondPass < 0 || firstPass >= this._passCount || secondPass >= this._passCount)
            {
                return;
            }
            for (int layer = 0; layer < this._layerCount; layer++)
            {
                // Example: with 3 passes, layer 1 and passes 0 and 1 give indexes 3 and 4.
                int first = layer * this._passCount + firstPass;
                int second = layer * this._passCount + secondPass;
                ToolSettingsWrapper wrapper = this._toolListCopy[first];
                this._toolListCopy[first] = this._toolListCopy[second];
                this._toolListCopy[second] = wrapper;
            }
        }

        /// <summary>
        /// Disposes the clone and the saved list, then clears the fields so that a second call does
        /// nothing; the caller's list is left alone.
        /// </summary>
        private void ReleaseToolLists()
        {
            TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList toolListSaved;
            TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList toolListCopy = this._toolListCopy;
            if (toolListCopy != null)
            {
                toolListCopy.Dispose();
                this._toolListCopy = null;
            }
            toolListSaved = this._toolListSaved;
            if (toolListSaved != null)
            {
                toolListSaved.Dispose();
                this._toolListSaved = null;
            }
        }

        public unsafe bool InvokeView(HWND__* hParent)
        {
            // Kept because the add and remove handlers change _passCount during the dialog, while
            // the trimming below must step through the caller's list with its old stride.
            int originalPassCount = this._passCount;
            this._multiPassStyleView = new TeltaTro.MelsaNex.Dialogs.MultiPassStyleView(this);
            _multiPassStyleView.ShowModalDialog(new IntPtr(hParent), true);
            if (this._bOK)
            {
                int layerCount = this._layerCount;
                // Positive only when passes were removed; adding passes makes this negative, and
                // the trimming is skipped.
                int removedPerLayer = (this._toolListOrg.Count - this._toolListCopy.Count) / layerCount;
                if (removedPerLayer > 0)
                {
                    // Trims removedPerLayer entries from the end of each layer, last layer first,
                    // so the indexes of earlier layers are not shifted. Example: 2 layers of 3
                    // with one pass removed: index 5 goes, then index 2, leaving 4 entries.
                    int layerLastIndex = (layerCount * originalPassCount) - 1;
                    for (int layer = layerCount; layer > 0; layer--)
                    {
                        int index = layerLastIndex;
                        for (int removed = 0; removed < removedPerLayer; removed++)
                        {
                            ToolSettingsWrapper wrapper = this._toolListOrg[index];
                            this._toolListOrg.Remove(wrapper);
                            index--;
                        }
                        layerLastIndex -= originalPassCount;
                    }
                }
                // Copies the clone back by position: each clone entry is merged into the original
                // entry at the same index, and entries past the original's end, such as added
                // passes, are appended as clones.
                for (int index = 0; index < this._toolListCopy.Count; index++)
                {
                    if (index > (this._toolListOrg.Count - 1))
                    {
                        this._toolListOrg.Add((ToolSettingsWrapper) this._toolListCopy[index].Clone());
                    }
                    else
                    {
                        this._toolListOrg[index].Merge(this._toolListCopy[index]);
                    }
                }
            }
            return this._bOK;
        }

        public virtual ToolSettingsWrapperList GetToolSettings() => 
            this._toolListCopy;

        public virtual void ShowHelp()
        {
            InteropUtility.OpenHelpContext(0x2766);
        }

        public virtual void OnOK()
        {
            this._bOK = true;
        }

        /// <summary>
        /// Exchanges the selected pass with the next one in every layer; when the selection is the
        /// last pass, SwapStyles does nothing.
        /// </summary>
        public virtual void OnMoveUpClicked()
        {
            int selectedPassIndex = this._multiPassStyleView.SelectedPassIndex;
            this.SwapStyles(selectedPassIndex, selectedPassIndex + 1);
        }

        /// <summary>
        /// Exchanges the selected pass with the previous one in every layer; when the selection is
        /// the first pass, SwapStyles does nothing.
        /// </summary>
        public virtual void OnMoveDownClicked()
        {
            int selectedPassIndex = this._multiPassStyleView.SelectedPassIndex;
            this.SwapStyles(selectedPassIndex, selectedPassIndex - 1);
        }

        /// <summary>
        /// Clones the last pass of each layer and inserts the copy right after that pass. Both
        /// indexes advance by passCount + 1 because each insertion shifts later layers one place.
        /// Example: [a0 a1 b0 b1] becomes [a0 a1 a1' b0 b1 b1'], with inserts at 2 and then at 5.
        /// </summary>
        public virtual void OnAddClicked()
        {
            int layer;
            int passCount = this._passCount;
            int sourceIndex = passCount - 1;
            int insertIndex = passCount;
            for (layer = 0; layer < this._layerCount; layer++)
            {
                ToolSettingsWrapper item = (ToolSettingsWrapper) this._toolListCopy[sourceIndex].Clone();
                this._toolListCopy.Insert(insertIndex, item);
                insertIndex = (this._passCount + insertIndex) + 1;
                sourceIndex = (this._passCount + sourceIndex) + 1;
            }
            this._passCount++;
        }

        /// <summary>
        /// Removes the selected pass from every layer. It starts in the last layer and steps back
        /// by passCount, so a removal never shifts an index still to be visited. Example: 2 layers
        /// of 3 with selection 1: index 4 goes, then index 1, and the loop stops when the index
        /// reaches -2.
        /// </summary>
        public virtual void OnRemoveClicked()
        {
            int index;
            int selectedPassIndex = this._multiPassStyleView.SelectedPassIndex;
            index = ((this._layerCount - 1) * this._passCount) + selectedPassIndex;
            if (index < this._toolListCopy.Count)
            {
                while (index >= 0)
                {
                    ToolSettingsWrapper wrapper = this._toolListCopy[index];
                    this._toolListCopy.Remove(wrapper);
                    index -= this._passCount;
                    if (index >= this._toolListCopy.Count)
                    {
                        break;
                    }
                }
            }
            this._passCount--;
        }

        /// <summary>
        /// Gathers the chosen pass from each layer and opens the picker for the dialog's style
        /// type; any other type returns false without showing a picker.
        /// </summary>
        public virtual bool OnStyleButtonClicked(int styleIndex)
        {
            ToolSettingsWrapperList toolList = new ToolSettingsWrapperList();
            this.PopulateToolList(toolList, styleIndex);
            TeltaTro.MelsaNex.Interop.StyleDialogType styleType = this._styleType;
            if (styleType == TeltaTro.MelsaNex.Interop.StyleDialogType.Region)
            {
                return StyleInterop.ShowRegionPicker(toolList, null);
            }
            if (styleType == TeltaTro.MelsaNex.Interop.StyleDialogType.Line)
            {
                return StyleInterop.ShowLinePicker(toolList, null, true);
            }
            if (styleType != TeltaTro.MelsaNex.Interop.StyleDialogType.Symbol)
            {
                return false;
            }
            return StyleInterop.ShowSymbolPicker(toolList, null);
        }

        public virtual bool IsSymbolStyle() => 
            (this._styleType == TeltaTro.MelsaNex.Interop.StyleDialogType.Symbol);

        public virtual bool IsLineStyle() => 
            (this._styleType == TeltaTro.MelsaNex.Interop.StyleDialogType.Line);

        public virtual bool IsRegionStyle() => 
            (this._styleType == TeltaTro.MelsaNex.Interop.StyleDialogType.Region);

        public virtual int GetPassCount() => 
            this._passCount;

        /// <summary>
        /// Walks the clone from styleIndex with stride _passCount; with 3 passes and 6 entries,
        /// styleIndex 1 adds entries 1 and 4. A styleIndex past the end adds nothing.
        /// </summary>
        private void PopulateToolList(ToolSettingsWrapperList toolList, int styleIndex)
        {
            int index = styleIndex;
            if (styleIndex < this._toolListCopy.Count)
            {
                do
                {
                    toolList.Add(this._toolListCopy[index]);
                    index = this._passCount + index;
                }
                while (index < this._toolListCopy.Count);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseToolLists();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
