using System;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The entries a dialog edits together.
    /// </summary>
    public class LayerDefinitionList : PropertyCollection<LayerDefinition>, ICloneable, IDisposable
    {
        /// <summary>
        /// A list of copies of the entries.
        /// </summary>
        public object Clone()
        {
            LayerDefinitionList copy = new LayerDefinitionList();
            foreach (LayerDefinition layerDef in this)
            {
                copy.Add(layerDef.Clone());
            }
            return copy;
        }

        /// <summary>
        /// Each entry takes the settings of the entry at its place in source.
        /// </summary>
        public void Merge(LayerDefinitionList source)
        {
            for (int i = 0; i < Count && i < source.Count; i++)
            {
                this[i].Merge(source[i]);
            }
        }

        /// <summary>
        /// Frees the copies of styles the entries hold.
        /// </summary>
        public void Dispose()
        {
            foreach (LayerDefinition layerDef in this)
            {
                layerDef.Dispose();
            }
        }
    }
}
