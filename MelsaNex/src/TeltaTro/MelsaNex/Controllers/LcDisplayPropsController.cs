/*
 * Lets a user edit the display and label properties of a set of map layers in a modal dialog, with
 * preview, OK and Cancel. The controller holds three lists: the caller's list, a working copy that
 * the dialog and the style pickers edit, and a snapshot taken at construction. InvokeView shows
 * the dialog, which calls back into the pickers, the raster methods and PreviewChanges. A preview
 * merges the working copy into the caller's list and raises DisplayPropsDirtyChanged. OK merges
 * the edits made since then, and Cancel merges the snapshot back only if a preview happened.
 * Dispose frees the two clones, never the caller's list.
 */
using System;

using System.Collections.Generic;
using System.Windows.Forms;

using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The caller keeps ownership of the list passed to the constructor. This controller owns its
    /// two clones and frees them in Dispose.
    /// </summary>
    public class LcDisplayPropsController : ILcDisplayPropsController, IDisposable
    {
        // swatch types for the display tool lists
        private const int ST_Area = 0;
        private const int ST_Curve = 1;
        private const int ST_Point = 2;
        /// <summary>
        /// PopulateToolList treats ST_Raster apart from the others: it skips the pass-count check,
        /// reports one pass, and collects settings from layers with HasMiscObj.
        /// </summary>
        private const int ST_Raster = 3;

        // swatch types for the label tool lists
        private const int ST_AllLabels = 1;
        /// <summary>
        /// These values overlap with the display swatch values (1 and 3). A swatch number's meaning
        /// therefore depends on which picker method receives it.
        /// </summary>
        private const int ST_Callout = 3;

        // layer types
        private const int LayerTypeImage = 3;
        /// <summary>
        /// Layer types 3, 5 and 6 select the layers whose raster styles
        /// PopulateImageStyleWrapperList collects. Types 8 and 9 only pick the help topic in
        /// ShowHelp.
        /// </summary>
        private const int LayerTypeGridBitfield = 5;
        private const int LayerTypeGridTile = 6;
        private const int LayerTypeGridExtended = 8;
        private const int LayerTypeImageExtended = 9;

        // help contexts
        private const uint ID_GRIDSTYLE = 10080;
        /// <summary>
        /// ShowHelp picks one of the first three topics from the first layer's type. ShowHelpIS
        /// always opens the raster style topic.
        /// </summary>
        private const uint ID_IMAGESTYLE = 10084;
        private const uint ID_LAYERPROP = 10022;
        private const uint ID_RASTER_STYLE = 5045;

        /// <summary>
        /// Raised by RaiseEvent after a preview, after OK with a dirty copy, and after Cancel when
        /// a preview has to be undone.
        /// </summary>
        public event EventHandler DisplayPropsDirtyChanged;
        
        /// <summary>
        /// A new view is created on each InvokeView call and disposed when it closes. The raster
        /// callbacks reach the dialog through this field, so they rely on it still being open.
        /// </summary>
        Dialogs.LcDisplayPropsView _lcDisplayPropsView;
        /// <summary>
        /// The caller's list; it changes only through Merge in PreviewChanges, OnOK and OnCancel.
        /// </summary>
        Dialogs.LayerDefinitionList _layerDefListOrg;
        /// <summary>
        /// The working copy that every picker and helper reads through GetLayerDefinitionList.
        /// </summary>
        Dialogs.LayerDefinitionList _layerDefListCopy;
        /// <summary>
        /// A snapshot of the caller's list as it was before any edits, merged back by OnCancel.
        /// </summary>
        Dialogs.LayerDefinitionList _layerDefListSaved;
        
        /// <summary>
        /// Set by PreviewChanges once the caller's list has really been changed. Only then does
        /// OnCancel have to restore it.
        /// </summary>
        bool _previewed;
        bool _modalContext;

        /// <summary>
        /// Backing fields for DlgOverHideDisplay and DlgOverHideLabel; the controller only stores
        /// them for the view.
        /// </summary>
        bool _dlgOverHideDisplay;
        bool _dlgOverHideLabel;

        /// <summary>
        /// While true, ShowHelp opens no topic.
        /// </summary>
        bool _bIgnoreHelpRequests;

        /// <summary>
        /// Both clones are made from the same list before any edit, so the snapshot and the working
        /// copy start out equal.
        /// </summary>
        public LcDisplayPropsController( TeltaTro.MelsaNex.Dialogs.LayerDefinitionList layerDefList, bool bModalContext )
        {
            _layerDefListOrg = layerDefList;
            _layerDefListCopy = (Dialogs.LayerDefinitionList) layerDefList.Clone();

            // need a saved copy to reset the original list if user selects cancel
            _layerDefListSaved = (Dialogs.LayerDefinitionList) layerDefList.Clone();
            _previewed = false;

            
            _modalContext = bModalContext;

            _dlgOverHideDisplay = false;
            _dlgOverHideLabel = false;
            
            // reset all the new copy bool's to minimize [needless] redraw
            _layerDefListCopy.Reset();
        
            _bIgnoreHelpRequests = false;
            
            return;
        }


        /// <summary>
        /// Shows the dialog on the working copy, at tab nActiveTab (-1: the first); OK merges the
        /// edits into the caller's list, Cancel puts back what a preview changed.
        /// </summary>
        public virtual bool InvokeView(IntPtr hWndParent, int nActiveTab)
        {
            // The view gets this controller so it can call the pickers, PreviewChanges and the
            // help methods while it is shown.
            _lcDisplayPropsView = new Dialogs.LcDisplayPropsView(this, nActiveTab);
            // ShowDialog blocks until the dialog closes. The native parent handle is wrapped so
            // that it can act as the owner window.
            bool bOK = _lcDisplayPropsView.ShowDialog(new WindowWrapper(hWndParent)) == DialogResult.OK;
            if (bOK)
            {
                OnOK();
            }
            else
            {
                OnCancel();
            }
            // Disposed only after OnOK or OnCancel has finished merging, because OnCancel does not
            // touch the view.
            _lcDisplayPropsView.Dispose();
            return bOK;
        }

        /// <summary>
        /// The label font picker (the callout line picker for ST_Callout) over the labels of the
        /// working copy; true when it changed them.
        /// </summary>
        public virtual bool LabelStylePicker(int swatchType)
        {
            // The label tool list holds the working copy's own label settings, so the picker edits
            // them in place.
            TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList toolList = new TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList();
            PopulateLabelToolList(toolList, swatchType);
            // No layers, or a swatch type other than ST_AllLabels or ST_Callout, leaves the list
            // empty and no picker is shown.
            if (toolList.Count == 0)
            {
                return false;
            }
            // ST_Callout opens the line picker on the same label settings; ST_AllLabels opens the
            // font picker.
            if (swatchType == ST_Callout)
            {
                return StyleInterop.ShowLinePicker(toolList, null, true);
            }
            return StyleInterop.ShowFontPicker(toolList, null);
        }

        /// <summary>
        /// The region, line or symbol picker (ST_Area, ST_Curve, ST_Point; the multi-pass dialog
        /// when the layers draw in several passes) over the styles of the working copy's layers
        /// of that kind; on OK those layers take them as their style override. True when it
        /// changed them.
        /// </summary>
        public virtual bool DisplayStylePicker(int swatchType)
        {
            TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList toolList = new TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList();
            // -1 comes back when no layer has objects of the kind or the pass counts differ
            // between layers; 0 comes back when those layers have no tool settings. Either case
            // ends the picker here.
            int iPassCount = PopulateToolList(toolList, swatchType);
            if (iPassCount < 1)
            {
                return false;
            }
            // the picker's list holds one block of passes per layer of the kind, in list order
            int iLayerCount = toolList.Count / iPassCount;
            // Every swatch type other than ST_Area and ST_Curve falls through to the symbol
            // picker.
            StyleDialogType styleType = swatchType == ST_Area ? StyleDialogType.RegionPicker : swatchType == ST_Curve ? StyleDialogType.LinePicker : StyleDialogType.SymbolPicker;
            bool bOK;
            // All the layers share one pass count, checked in PopulateToolList, so this is the
            // multi-pass dialog for all of them or for none.
            if (iPassCount > 1)
            {
                bOK = StyleInterop.ShowMultiPassDialog(toolList, iPassCount, styleType);
            }
            else if (styleType == StyleDialogType.RegionPicker)
            {
                bOK = StyleInterop.ShowRegionPicker(toolList, null);
            }
            else if (styleType == StyleDialogType.LinePicker)
            {
                bOK = StyleInterop.ShowLinePicker(toolList, null, true);
            }
            else
            {
                bOK = StyleInterop.ShowSymbolPicker(toolList, null);
            }
            // a cancel after a preview is reported as a change, the styles put back
            if (!bOK || StyleInterop.UserCanceledStyleDialog())
            {
                return false;
            }

            // Counts only the layers that match the kind. PopulateToolList filled the list with
            // those same layers in the same order, so the count selects each layer's block.
            int iLayerOffset = 0;
            Dialogs.LayerDefinitionList layerDefList = GetLayerDefinitionList();
            for (int i = 0; i < layerDefList.Count; i++)
            {
                Dialogs.LcDisplayPropsInfo displayProps = layerDefList[i].DisplayProps;
                if ((swatchType == ST_Area && displayProps.HasRegionObj) || (swatchType == ST_Curve && displayProps.HasLineObj) || (swatchType == ST_Point && displayProps.HasPointObj))
                {
                    // toolList.Count / iLayerCount is the pass count again; in the example above,
                    // 6 / 3 = 2.
                    UpdateLayerDefToolList(layerDefList[i], toolList.Count / iLayerCount, toolList, iLayerOffset++);
                    // A layer left at Max stays there; any other mode becomes Restored once its
                    // style has been changed.
                    if (displayProps.Display_Mode.Value != Dialogs.DisplayMode.Max)
                    {
                        displayProps.Display_Mode.Value = Dialogs.DisplayMode.Restored;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only the two clones are disposed. Setting the fields to null makes a second call do
        /// nothing.
        /// </summary>
        private void DisposeLists() 
        {
            if ( null != _layerDefListCopy )
            {
                _layerDefListCopy.Dispose();
                _layerDefListCopy = null;
            }
            
            if ( null != _layerDefListSaved )
            {
                _layerDefListSaved.Dispose();
                _layerDefListSaved = null;
            }
            
            return;
        }
        
        
        /// <summary>
        /// Every picker and helper reads the layers through here, so they all work on the copy
        /// rather than the caller's list. After Dispose this returns null.
        /// </summary>
        public virtual Dialogs.LayerDefinitionList GetLayerDefinitionList() 
        {
            return _layerDefListCopy;
        }


        /// <summary>
        /// Nothing happens when the copy has no unmerged change. Reset after the merge makes the
        /// next preview, or OK, merge only the edits made after this one.
        /// </summary>
        public virtual void PreviewChanges() 
        {
            if ( _layerDefListCopy.Dirty ) 
            {
                // merge the change back and raise an event
                // to have the new settings refreshed in the map
                _layerDefListOrg.Merge( _layerDefListCopy );
                RaiseEvent();
                
                _layerDefListCopy.Reset();    // shut off all the hasChanged bools - DON'T merge because we want to keep persistent the changes and don't want to change other members
                _previewed = true;
            }
            return;
        }
        
        
        
        /// <summary>
        /// Makes the layer's tool settings match the picker's block for this layer. It drops extra
        /// entries from the end, merges the picker's settings into the existing entries, and
        /// appends clones when the picker has more passes. The offset block starts at iNewPassCount
        /// * iLayerOffset; with 2 passes and offset 1 it reads toolList[2] and toolList[3].
        /// </summary>
        public virtual void UpdateLayerDefToolList(TeltaTro.MelsaNex.Dialogs.LayerDefinition layerDef, int iNewPassCount, TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList toolList, int iLayerOffset)
        {
            // after this step we will have enough layer def styles to support a click on ok or apply
            // this step updates the layer def styles to be in sync with the new styles.
            // this step is only necessary when we are dealing with a multiPassDisplay
            int ilayDefCnt, iallStylesOffset, i;

            // first we need to see if we have too many layer definitions or too many image settings
            ilayDefCnt = layerDef.DisplayProps.ToolSettingsList.Count - iNewPassCount;
        
            // remove any extra styles
            if ( ilayDefCnt > 0 )
            {
                // Example: 5 entries and 2 new passes give ilayDefCnt 3 and iLast 1. The loop then
                // removes index 4, then 3, then 2, from the end so that the earlier indexes stay
                // valid.
                int iLast = layerDef.DisplayProps.ToolSettingsList.Count -1 - ilayDefCnt;
                for (TeltaTro.MelsaNex.Interop.ToolSettingsWrapper TSW; ilayDefCnt > 0; ilayDefCnt-- )
                {
                    TSW = layerDef.DisplayProps.ToolSettingsList[iLast + ilayDefCnt];
                    layerDef.DisplayProps.ToolSettingsList.Remove(TSW);
                }
            }
            
        
            // calculate the offset
            iallStylesOffset = iNewPassCount * iLayerOffset;
        
            for ( i=0; i < iNewPassCount; i++ )
            {
                // The appended entry is a clone, so the layer does not share the picker list's
                // object.
                if ( i > layerDef.DisplayProps.ToolSettingsList.Count -1 )
                {
                    // need to add a new setting
                    layerDef.DisplayProps.ToolSettingsList.Add( (TeltaTro.MelsaNex.Interop.ToolSettingsWrapper) (toolList[i + iallStylesOffset].Clone() ) );
                }
                else
                {
                    // An existing entry is merged in place rather than replaced, so the layer
                    // keeps its own wrapper.
                    if (layerDef.DisplayProps.ToolSettingsList[i] != toolList[iallStylesOffset + i])
                    {
                        layerDef.DisplayProps.ToolSettingsList[i].Merge( toolList[iallStylesOffset + i] );
                    }
                }
            }
        
            return;
        }

        /// <summary>
        /// Stores metadata for the first layer of the working copy only, using its default style
        /// handle and style type character.
        /// </summary>
        public virtual bool StoreMetaData()
        {
            Dialogs.LayerDefinition layerDef;
            UIntPtr pStyle;
            uint pLayer;
            char pStyleType;

            layerDef = GetLayerDefinitionList()[0];
            
            pLayer = InteropUtility.GetViewLayerHandle((uint)layerDef.MapId, layerDef.Id);
            pStyle = layerDef.DisplayProps.DefToolSettings.FHandle;
            pStyleType = layerDef.DisplayProps.SpecifiedStyleChar;

            return InteropUtility.StoreMetaData(pLayer, (uint)pStyle, pStyleType);
        }
        
                
        /// <summary>
        /// Opens the native adjust-styles dialog for the first layer's view handle. It uses the
        /// first raster style found among the image and grid layers, and throws ArgumentException
        /// when there is none. The two handlers passed in are how the native dialog reports its end
        /// back to the controller.
        /// </summary>
        public virtual unsafe void AdjustImageStylePicker(Int16 sAlpha, IntPtr hWindow)
        {

            TeltaTro.MelsaNex.Dialogs.LayerDefinition layerDef;
            UInt32 pLayer;
            TeltaTro.MelsaNex.Interop.ImageStylesWrapperList imgStyleList;
            
            TeltaTro.MelsaNex.Interop.RasterFinishHandler pRasterFinish;
            TeltaTro.MelsaNex.Interop.RasterBeforeWindowCloseHandler pBeforeWindowClose;
            
            UIntPtr hOwnerWindow;
            UIntPtr hShadowWindow;

            layerDef = GetLayerDefinitionList()[0];
            
            pLayer = TeltaTro.MelsaNex.Interop.InteropUtility.GetViewLayerHandle((uint)layerDef.MapId, layerDef.Id);
            imgStyleList = new TeltaTro.MelsaNex.Interop.ImageStylesWrapperList();

            PopulateImageStyleWrapperList(imgStyleList);
            if (imgStyleList.Count == 0)
            {
                throw new ArgumentException("imgStyleList");
            }
            TeltaTro.MelsaNex.Interop.ImageStylesWrapper imgStyle = imgStyleList[0];



            pRasterFinish = new TeltaTro.MelsaNex.Interop.RasterFinishHandler(this.OnRasterDialogFinish);
            pBeforeWindowClose = new TeltaTro.MelsaNex.Interop.RasterBeforeWindowCloseHandler(this.OnRasterBeforeWindowClose);

            // The layer's map id is passed as the shadow window handle.
            hShadowWindow = layerDef.MapId;
            hOwnerWindow = (UIntPtr)(void*)hWindow;

            if (TeltaTro.MelsaNex.Interop.InteropRaster.ShowAdjustStylesDialog( (UIntPtr)pLayer, imgStyle, sAlpha,   
                    pRasterFinish, pBeforeWindowClose, hOwnerWindow, hShadowWindow, layerDef.Id ))
            {
                // The view stays disabled while the native dialog runs. OnRasterBeforeWindowClose
                // or OnRasterDialogFinish enables it again.
                _lcDisplayPropsView.Enabled = false;
            }
        }

        public virtual void GetTableColumns(string tableName, List<String> columnNames)
        {
            // DenyNone lists columns of every type.
            TeltaTro.MelsaNex.Interop.InteropUtility.GetTableColumns(tableName, columnNames, TeltaTro.MelsaNex.Interop.ColumnTypeFilter.DenyNone);
        }


        public virtual bool ShowExpressionDialog( ref String expName, String tableName )
        {
            // expName is updated through the ref parameter by the interop call; the result is
            // passed on as is.
            if ( !TeltaTro.MelsaNex.Interop.InteropUtility.ShowExpressionDialog( ref expName, tableName ) )
                return false;
            else
                return true;
        }


        
        /// <summary>
        /// Edits already previewed were reset out of the copy, so only the changes made after the
        /// last preview are merged here. No event is raised when there are none.
        /// </summary>
        private void OnOK()
        {
                       
            if (_layerDefListCopy.Dirty) 
            {
                _layerDefListOrg.Merge(_layerDefListCopy);
                RaiseEvent();
            }
            return;
        }

        /// <summary>
        /// Without a preview the caller's list was never changed, so Cancel has nothing to undo.
        /// After a preview, the snapshot is merged back and each layer is marked PreviewCanceled
        /// before the event.
        /// </summary>
        private void OnCancel()
        {
            int i;

            if (_previewed)
            {
                _layerDefListOrg.Merge(_layerDefListSaved);
                for (i = 0; i < _layerDefListOrg.Count; i++)
                {
                    _layerDefListOrg[i].PreviewCanceled = true;
                }
                RaiseEvent();
            }

            return;
        }


        /// <summary>
        /// The first pass finds the smallest and largest tool-settings count among layers of the
        /// kind. The second pass collects those settings in list order. The return value is the
        /// shared pass count, and the caller divides the list by it. Example: two line layers with
        /// 2 and 3 passes give min 2 and max 3, so a note is shown and -1 is returned.
        /// </summary>
        private unsafe int PopulateToolList(TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList toolList, int swatchType)
        {
            int iTSLicnt, i, k;
            TeltaTro.MelsaNex.Interop.ToolSettingsWrapper TSW;
            int iMax = -1, iMin = -1;
            Dialogs.LayerDefinitionList layerDefList;
            
            layerDefList = this.GetLayerDefinitionList();

            for (i = 0; i < layerDefList.Count; i++)
            {
                if (swatchType == ST_Area)
                {
                    if (!layerDefList[i].DisplayProps.HasRegionObj)
                    {
                        continue;
                    }
                }
                else if (swatchType == ST_Curve )
                {
                    if (!layerDefList[i].DisplayProps.HasLineObj)
                    {
                        continue;
                    }
                }
                else if (swatchType == ST_Point )
                {
                    if (!layerDefList[i].DisplayProps.HasPointObj)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }
            
                
                iTSLicnt = layerDefList[i].DisplayProps.ToolSettingsList.Count;
                if (iTSLicnt < iMin || iMin == -1)
                {
                    iMin = iTSLicnt;
                }
            
                if (iTSLicnt > iMax || iMax == -1)
                {
                    iMax = iTSLicnt;
                }
            }
        
            // For ST_Raster the first pass skipped every layer, so the count is set to 1 here.
            if (swatchType == ST_Raster)
            { 
                iMax = 1;
            }
            else if (iMin != iMax)
            {
                // The note text comes from a string resource. The -1 result makes
                // DisplayStylePicker return false without showing a picker.
                global::Module1.xvt_note2(global::Module1.strres(18036));
                return -1;
            }

            for (i = 0; i < layerDefList.Count; i++)
            {


                for (k = 0; k < layerDefList[i].DisplayProps.ToolSettingsList.Count; k++)
                {
                    TSW = layerDefList[i].DisplayProps.ToolSettingsList[k];
                    // The kind test is repeated for each entry, so layers without objects of the
                    // kind add nothing.
                    switch (swatchType)
                    {
                        case ST_Area:
                            if (layerDefList[i].DisplayProps.HasRegionObj)
                            {
                                toolList.Add(TSW);
                            }
                            break;
                        case ST_Curve:
                            if (layerDefList[i].DisplayProps.HasLineObj)
                            {
                                toolList.Add(TSW);
                            }
                            break;
                        case ST_Point:
                            if (layerDefList[i].DisplayProps.HasPointObj)
                            {
                                toolList.Add(TSW);
                            }
                            break;
                        case ST_Raster:
                            if (layerDefList[i].DisplayProps.HasMiscObj)
                            {
                                toolList.Add(TSW);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            return iMax;
        }


        /// <summary>
        /// Collects the default tool settings of the layers of the kind, one per layer, in list
        /// order.
        /// </summary>
        private void PopulateDefToolList(TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList toolList, int swatchType)
        {
            int i;
            TeltaTro.MelsaNex.Dialogs.LayerDefinitionList layerDefList;
            
            layerDefList = this.GetLayerDefinitionList();

            for (i = 0; i < layerDefList.Count; i++)
            {
                switch (swatchType)
                {
                    case ST_Area:
                        if (layerDefList[i].DisplayProps.HasRegionObj)
                        {
                            toolList.Add(layerDefList[i].DisplayProps.DefToolSettings);
                        }
                        break;
                    case ST_Curve:
                        if (layerDefList[i].DisplayProps.HasLineObj)
                        {
                            toolList.Add(layerDefList[i].DisplayProps.DefToolSettings);
                        }
                        break;
                    case ST_Point:
                        if (layerDefList[i].DisplayProps.HasPointObj)
                        {
                            toolList.Add(layerDefList[i].DisplayProps.DefToolSettings);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        
        /// <summary>
        /// Collects one raster style for each image, bitfield grid or tile grid layer, in list
        /// order. The raster methods use only the first.
        /// </summary>
        private void PopulateImageStyleWrapperList(TeltaTro.MelsaNex.Interop.ImageStylesWrapperList imgStyleList)
        {
            for (int i=0; i<GetLayerDefinitionList().Count; i++)
            {
                if (GetLayerDefinitionList()[i].DisplayProps.Layer_Type == LayerTypeImage || 
                    GetLayerDefinitionList()[i].DisplayProps.Layer_Type == LayerTypeGridBitfield ||
                    GetLayerDefinitionList()[i].DisplayProps.Layer_Type == LayerTypeGridTile )
                {
                    imgStyleList.Add( GetLayerDefinitionList()[i].DisplayProps.RasterStyles );
                }
            }
        }

        
        /// <summary>
        /// For both label swatch types, every layer adds its label settings whatever its kind. Any
        /// other value adds nothing.
        /// </summary>
        private void PopulateLabelToolList(TeltaTro.MelsaNex.Interop.ToolSettingsWrapperList toolList, int swatchType)
        {
            int i;
            TeltaTro.MelsaNex.Dialogs.LayerDefinitionList layerDefList;
            
            layerDefList = this.GetLayerDefinitionList();

            for (i = 0; i < layerDefList.Count; i++)
            {
                switch (swatchType)
                {
                    case ST_AllLabels:
                        toolList.Add(layerDefList[i].LabelProps.ToolSettings);
                        break;

                    case ST_Callout:
                        toolList.Add(layerDefList[i].LabelProps.ToolSettings);
                        break;

                    default:
                        break;

                }
            }
        }


        /// <summary>
        /// On OK the view takes the new alpha. Whatever bOK is, the view ends up enabled.
        /// </summary>
        private void OnRasterDialogFinish(bool bOK, short sAlpha)
        {
            if (bOK)
            {
                _lcDisplayPropsView.RasterAlpha = sAlpha;
            }
            _lcDisplayPropsView.Enabled = false;
            _lcDisplayPropsView.Enabled = true;
        }


        /// <summary>
        /// Re-enables the view while the native window is still open.
        /// </summary>
        private void OnRasterBeforeWindowClose()
        {
            _lcDisplayPropsView.Enabled = true;
        }
        

        
        /// <summary>
        /// Chooses the topic from the first layer's type: extended grid, extended image, or the
        /// general layer properties topic.
        /// </summary>
        public virtual void ShowHelp()
        {
            TeltaTro.MelsaNex.Dialogs.LcDisplayPropsInfo displayProps;

            if ( !_bIgnoreHelpRequests )
            {
                displayProps = GetLayerDefinitionList()[0].DisplayProps;
                if (displayProps.Layer_Type == LayerTypeGridExtended)
                {
                    TeltaTro.MelsaNex.Interop.InteropUtility.OpenHelpContext(ID_GRIDSTYLE);
                } 
                else if (displayProps.Layer_Type == LayerTypeImageExtended ) 
                { 
                    TeltaTro.MelsaNex.Interop.InteropUtility.OpenHelpContext(ID_IMAGESTYLE); 
                } 
                else 
                { 
                    TeltaTro.MelsaNex.Interop.InteropUtility.OpenHelpContext(ID_LAYERPROP); 
                }
            }
            return;
        }
        
        
        /// <summary>
        /// Does not check _bIgnoreHelpRequests.
        /// </summary>
        public virtual void ShowHelpIS()
        {
            TeltaTro.MelsaNex.Interop.InteropUtility.OpenHelpContext(ID_RASTER_STYLE);
        }
        

        /// <summary>
        /// Applies the alpha to the first raster style, using the first layer's view handle. Throws
        /// ArgumentException when no image or grid layer exists.
        /// </summary>
        public virtual void SetRasterTranslucency(Int16 sAlpha)
        {
            System.UInt32 uiLayerHandle;
            Dialogs.LayerDefinition layerDef;
            TeltaTro.MelsaNex.Interop.ImageStylesWrapperList imgStyleList;
            
            layerDef = GetLayerDefinitionList()[0];
                        
            
            uiLayerHandle = TeltaTro.MelsaNex.Interop.InteropUtility.GetViewLayerHandle((uint)layerDef.MapId, layerDef.Id);
            imgStyleList = new TeltaTro.MelsaNex.Interop.ImageStylesWrapperList();

            PopulateImageStyleWrapperList(imgStyleList);
            if (imgStyleList.Count == 0)
            {
                throw new ArgumentException("imgStyleList");
            }

            TeltaTro.MelsaNex.Interop.ImageStylesWrapper imgStyle = imgStyleList[0];
            TeltaTro.MelsaNex.Interop.InteropRaster.SetRasterTranslucency((UIntPtr)uiLayerHandle, imgStyle, sAlpha);

        }
        
        
        /// <summary>
        /// Reads the alpha from the first raster style. Throws ArgumentException when no image or
        /// grid layer exists.
        /// </summary>
        public virtual Int16 GetRasterTranslucency()
        {
            System.UInt32 uiLayerHandle;
            Dialogs.LayerDefinition layerDef;
            TeltaTro.MelsaNex.Interop.ImageStylesWrapperList imgStyleList;
            
            layerDef = GetLayerDefinitionList()[0];
                        
            
            uiLayerHandle = TeltaTro.MelsaNex.Interop.InteropUtility.GetViewLayerHandle((uint)layerDef.MapId, layerDef.Id);
            imgStyleList = new TeltaTro.MelsaNex.Interop.ImageStylesWrapperList();

            PopulateImageStyleWrapperList(imgStyleList);
            if (imgStyleList.Count == 0)
            {
                throw new ArgumentException("imgStyleList");
            }
            
            return TeltaTro.MelsaNex.Interop.InteropRaster.GetRasterTranslucency(imgStyleList[0]);
        }
        
        
        /// <summary>
        /// Works on whatever list is passed in, which need not be this controller's working copy.
        /// </summary>
        public virtual void RefreshStyleSamples(Dialogs.LayerDefinitionList layerDefList, bool bSkipObjectFetch)
        {
            TeltaTro.MelsaNex.Interop.LcModelOps.RefreshStyleSamplesForLayers(layerDefList, bSkipObjectFetch);
        }

        public virtual void FreeStyleSamples(Dialogs.LayerDefinitionList layerDefList)
        {
            TeltaTro.MelsaNex.Interop.LcModelOps.FreeStyleSamplesForLayers(layerDefList);
        }
        
        
        /// <summary>
        /// The handler is copied to a local before the null check, so a handler removed in between
        /// cannot be called as null.
        /// </summary>
        public virtual void RaiseEvent()
        {
            EventHandler handler;
            EventArgs e = new EventArgs();
            
            handler = DisplayPropsDirtyChanged;
              
            if (null != handler)
            {
                handler(this, e);
            }
            return;
        }


        /// <summary>
        /// Stored only for the view; the controller itself never reads it.
        /// </summary>
        public virtual bool DlgOverHideDisplay
        {
            get
            {
                return _dlgOverHideDisplay;
            }
            set
            {
                _dlgOverHideDisplay = value;
            }
        }
        
        
        public virtual bool DlgOverHideLabel
        {
            get
            {
                return _dlgOverHideLabel;
            }
            set
            {
                _dlgOverHideLabel = value;
            }
        }


        /// <summary>
        /// Reads the native font height from each layer's label settings, skipping layers whose
        /// handle is null. The shared height is returned, or -1 when the heights differ or no
        /// handle was read. Example: heights 10, 10 and 12 set bDiffers and give -1.
        /// </summary>
        public virtual int GetCurrentLabelFontSize()
        {
            int i;
            Int16 sFontHeight = -1;
            bool bDiffers = false;
            Dialogs.LayerDefinitionList layDefList = _layerDefListCopy;
            


            unsafe
            {
                TOOL_SETTINGS* pLineFill;

                for (i = 0; i < layDefList.Count; i++ )
                {
                    // The label settings handle is read as a pointer to a native TOOL_SETTINGS
                    // structure.
                    pLineFill = (TOOL_SETTINGS*)(void*)layDefList[i].LabelProps.ToolSettings.FHandle;
                    if (pLineFill != null)
                    {


                        if (sFontHeight == -1)
                        {
                            sFontHeight = pLineFill->__FONT.sHeight;
                        }
                        else
                        {
                            // Once a different height is seen, bDiffers stays true for the rest of
                            // the loop.
                            bDiffers = (pLineFill->__FONT.sHeight == sFontHeight) ? bDiffers : true;
                        }
                    }
                }


                if (bDiffers)
                {
                    return -1;
                }

            }
            return sFontHeight;
        }


        /// <summary>
        /// With disposing false nothing is freed; only the two clones are disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeLists();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that no finalizer needs to run for this object once Dispose has
            // completed.
            GC.SuppressFinalize(this);
        }

    }
    
    
}
