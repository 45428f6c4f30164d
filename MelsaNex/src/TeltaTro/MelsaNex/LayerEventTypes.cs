namespace TeltaTro.MelsaNex
{
    /// <summary>
    /// The kind of layer or group event a LayerEventArgs carries.
    /// </summary>
    public enum LayerEventTypes
    {
        Changed,
        Added,
        Removed,
        LayerCollectionUnGrouped,
        WindowSelectableLayersChanged,

        eRemoved = Removed
    }
}
