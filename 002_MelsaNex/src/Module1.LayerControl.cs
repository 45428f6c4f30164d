using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

internal partial class Module1
{
    /// <summary>
    /// The last layer and group ids AddViewLayers gave; UpdateLayerList sets them to 0 first.
    /// </summary>
    internal static int CurrentLayerId;
    internal static int CurrentGroupId;

    /// <summary>
    /// Adds the layers and groups of a host layer list to the map's list, top to bottom and
    /// depth first; layers and groups are numbered apart, each in the order they come.
    /// </summary>
    internal static unsafe void AddViewLayers(PropertyCollection<LayerDefinition> layerList, MapDefinition mapDef, LayerList* viewLayers, int parentGroup)
    {
        if (viewLayers == null)
        {
            return;
        }
        for (int i = 0; i < viewLayers->count; i++)
        {
            LayerListEntry* entry = viewLayers->entries + i;
            if (entry->group != null)
            {
                int groupId = ++CurrentGroupId;
                LayerDefinition groupDef = new LayerDefinition(LayerType.Group, new LcDisplayPropsInfo(), new LcLabelPropsInfo());
                groupDef.Id = groupId;
                groupDef.ParentGroup = parentGroup;
                groupDef.MapId = mapDef.Id;
                groupDef.mapDef = mapDef;
                groupDef.Title.Value = new string(entry->name);
                groupDef.Visible.Value = entry->visible != 0;
                groupDef.Reset();
                layerList.Add(groupDef);
                AddViewLayers(layerList, mapDef, entry->group, groupId);
            }
            else if (entry->layer != null)
            {
                layerList.Add(LcModelOps.GetViewLayerDefinition(entry->layer, mapDef, ++CurrentLayerId, parentGroup));
            }
        }
    }
}
