using System;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// A map window as the layer control shows it: its title, its layer list (entry 0 is the map's
    /// own entry, its cosmetic layer), and the commands queued for it until the changes are
    /// applied.
    /// </summary>
    public class MapDefinition : Observable, IDisposable
    {
        public MapDefinition(UIntPtr id)
        {
            Id = id;
            Title = new Property<string>(string.Empty);
            SelectableLabels = new Property<bool>();
            Layers = new PropertyCollection<LayerDefinition>();
            Layers.DirtyChanged += Part_DirtyChanged;
            SetParts(Title, SelectableLabels);
        }

        /// <summary>
        /// The host's id of the map window.
        /// </summary>
        public UIntPtr Id { get; private set; }

        public Property<string> Title { get; private set; }

        public Property<bool> SelectableLabels { get; private set; }

        public PropertyCollection<LayerDefinition> Layers { get; private set; }

        /// <summary>
        /// The layout window the map is a frame of; 0 for none.
        /// </summary>
        public UIntPtr LayoutId { get; set; }

        public string PendingMBStatements { get; set; }

        public override void Reset()
        {
            Layers.Reset();
            base.Reset();
        }

        public void Dispose()
        {
            Layers.Clear();
        }
    }
}
