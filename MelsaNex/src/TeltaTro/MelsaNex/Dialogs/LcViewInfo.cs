using System;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The maps the layer control shows. It becomes dirty when something of a map is changed.
    /// </summary>
    public class LcViewInfo : Observable, IDisposable
    {
        public LcViewInfo()
        {
            Maps = new PropertyCollection<MapDefinition>();
            Maps.DirtyChanged += Part_DirtyChanged;
        }

        public PropertyCollection<MapDefinition> Maps { get; private set; }

        public override void Reset()
        {
            Maps.Reset();
            base.Reset();
        }

        public void Dispose()
        {
            foreach (MapDefinition map in Maps)
            {
                map.Dispose();
            }
            Maps.Clear();
        }
    }
}
