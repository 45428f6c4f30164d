using System;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// Names one entry of the layer control: a map (layer 0, no group), a group (its group id), a
    /// layer (its layer id) or an override of a layer (its 1-based override number).
    /// </summary>
    public class ItemId
    {
        public ItemId(UIntPtr mapId, int layerId, int groupId)
        {
            MapId = mapId;
            LayerId = layerId;
            GroupId = groupId;
        }

        public ItemId(UIntPtr mapId, int layerId, int overrideId, bool isLabelOverride)
            : this(mapId, layerId, 0)
        {
            OverrideId = overrideId;
            IsLabelOverride = isLabelOverride;
        }

        public UIntPtr MapId { get; private set; }

        public int LayerId { get; private set; }

        public int GroupId { get; private set; }

        public int OverrideId { get; private set; }

        public bool IsLabelOverride { get; private set; }

        public bool IsGroup
        {
            get { return GroupId > 0; }
        }

        public bool IsMap
        {
            get { return LayerId == 0 && !IsGroup; }
        }

        public bool IsOverride
        {
            get { return OverrideId > 0; }
        }
    }
}
