using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The hotlinks of a layer or of a table's metadata.
    /// </summary>
    public class LcHotlinkPropsInfo : Observable
    {
        public LcHotlinkPropsInfo()
        {
            Definitions = new PropertyCollection<HotlinkDefinition>();
            Definitions.DirtyChanged += Part_DirtyChanged;
        }

        public PropertyCollection<HotlinkDefinition> Definitions { get; private set; }

        public override void Reset()
        {
            Definitions.Reset();
            base.Reset();
        }

        /// <summary>
        /// Takes the hotlinks of source; a different number of them makes this dirty.
        /// </summary>
        public override void Merge(Observable source)
        {
            PropertyCollection<HotlinkDefinition> from = ((LcHotlinkPropsInfo)source).Definitions;
            if (from.Count != Definitions.Count)
            {
                Dirty = true;
            }
            while (Definitions.Count > from.Count)
            {
                Definitions.RemoveAt(Definitions.Count - 1);
            }
            for (int i = 0; i < from.Count; i++)
            {
                if (i == Definitions.Count)
                {
                    Definitions.Add(new HotlinkDefinition());
                }
                Definitions[i].Merge(from[i]);
            }
        }
    }
}
