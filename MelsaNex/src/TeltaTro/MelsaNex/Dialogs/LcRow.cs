using System.Windows;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// One line of the layer control's list: a map, a group, a layer or an override.
    /// </summary>
    public class LcRow
    {
        public LcRow(ItemId itemId, MapDefinition map, LayerDefinition layer, int depth, string text, bool canExpand, bool isExpanded)
        {
            ItemId = itemId;
            Map = map;
            Layer = layer;
            Depth = depth;
            Text = text;
            CanExpand = canExpand;
            IsExpanded = isExpanded;
        }

        public ItemId ItemId { get; private set; }

        public MapDefinition Map { get; private set; }

        /// <summary>
        /// The group, layer or override; null on a map's line.
        /// </summary>
        public LayerDefinition Layer { get; private set; }

        public int Depth { get; private set; }

        public string Text { get; private set; }

        public string ToolTip { get; set; }

        public bool CanExpand { get; private set; }

        public bool IsExpanded { get; private set; }

        public Thickness Indent
        {
            get { return new Thickness(Depth * 16, 0, 0, 0); }
        }

        public string ExpandText
        {
            get { return IsExpanded ? "-" : "+"; }
        }

        public Visibility ExpandVisibility
        {
            get { return CanExpand ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// Whether the map shows the group, layer or override; its check box sets it.
        /// </summary>
        public Property<bool> Visible
        {
            get { return Layer != null ? Layer.Visible : null; }
        }

        public Visibility CheckVisibility
        {
            get { return Layer != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool Is(ItemId itemId)
        {
            return ItemId.MapId == itemId.MapId && ItemId.LayerId == itemId.LayerId && ItemId.GroupId == itemId.GroupId
                && ItemId.OverrideId == itemId.OverrideId && ItemId.IsLabelOverride == itemId.IsLabelOverride;
        }
    }
}
