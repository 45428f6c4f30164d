/*
 * Shows a label-priority dialog for one map window and applies the user's choice as a command. The
 * constructor wraps the window handle in a MapDefinition and refreshes it. GetLabeledLayers gives
 * the dialog its vector layers from that definition. InvokeView shows the dialog modally and, if
 * the user accepts, builds command text from the returned layer order, or from the default keyword
 * when no order comes back, and runs it.
 */
using System;
using System.Windows;

using TeltaTro.MelsaNex.Interop;
using System.Windows.Interop;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Base;
using System.Collections.ObjectModel;
using System.Windows.Forms.Integration;
using TeltaTro.MelsaNex.Controls;
using System.Windows.Forms;

namespace TeltaTro.MelsaNex.Controllers
{
    public class LabelPriorityController : ModalDialogController, ILabelPriorityController, IDisposable
    {
        private bool _bOK = false;
        private MapDefinition _mapDef;

        public LabelPriorityController(int win)
        {
            // The int handle is read as unsigned before it is wrapped, and the refresh on the next
            // line updates the definition that GetLabeledLayers and InvokeView read later.
            _mapDef = new MapDefinition(new UIntPtr((uint)win));
            LcModelOps.UpdateMapDefinition(_mapDef);
        }

        /// <summary>
        /// The map's vector layers, top to bottom, whose labels the priority orders.
        /// </summary>
        public ObservableCollection<LabeledLayer> GetLabeledLayers()
        {
            ObservableCollection<LabeledLayer> layers = new ObservableCollection<LabeledLayer>();
            foreach (LayerDefinition layerDef in _mapDef.Layers)
            {
                // Layers that are not vector layers, and layers whose Id is zero or less, are left
                // out of the list.
                if (layerDef.Type == LayerType.Vector && layerDef.Id > 0)
                {
                    // An empty friendly name falls back to the table name, so a layer with no
                    // friendly name and table Roads is listed as Roads.
                    layers.Add(new LabeledLayer(layerDef.Id, layerDef.FriendlyName.Value.Length > 0 ? layerDef.FriendlyName.Value : layerDef.TableName.Value));
                }
            }
            return layers;
        }

        public override unsafe bool InvokeView()
        {
            string commandText;
            bool res = false;
            LabelPriorityDialog dlg = new LabelPriorityDialog(this);
            IntPtr owner = InteropUtility.ObtainDialogOwner(e_win_type.WIN_MAPPER);

            if (dlg.ShowModalDialog(owner, true) == true)
            {
                ObservableCollection<LabeledLayer> orderCollection = dlg.GetCustomLayerOrder();
                res = true;
                UIntPtr mapWindow = _mapDef.Id;
                // With map window ID 5 and a returned order of layers 3, 1, 2, the text becomes
                // "Set Map Window 5 Label Priority 3, 1, 2"; a null order appends "Default "
                // instead.
                commandText = "Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(mapWindow.ToPointer()) + " Label Priority ";
                if (null != orderCollection)
                {
                    bool first = true;
                    foreach (LabeledLayer ll in orderCollection)
                    {
                        if (!first)
                        {
                            commandText += ", ";
                        }
                        commandText += ll.LayerID;
                        first = false;
                    }
                }
                else
                {
                    commandText += "Default ";
                }
                // The command's outcome is not checked, so the method returns true whenever the
                // dialog was accepted.
                InteropUtility.RunMapBasicCommand(commandText, false, false);
            }
            return res;
        }
        public bool IsCustomLayerOrder()
        {
            // Asks about the window held in Module1._mapwin rather than _mapDef, and any nonzero
            // answer counts as a custom order.
            return (Module1.MapHasCustomLabelOrder(Module1._mapwin) != 0);
        }
        public void ShowHelp()
        {
            InteropUtility.OpenHelpContext(10087u);
        }
        public void OnOK()
        {
            _bOK = true;
        }
        #region IDisposable
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Dispose(bool) does no cleanup, so disposing only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
