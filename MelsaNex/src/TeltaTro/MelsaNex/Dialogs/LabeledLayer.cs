namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// A labelled layer of a map in the label priority dialog.
    /// </summary>
    public class LabeledLayer
    {
        public LabeledLayer(int layerId, string name)
        {
            LayerID = layerId;
            Name = name;
        }

        public int LayerID { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
