using System;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// One entry of a map's layer list: a layer, a group or a theme, or one of a layer's style or
    /// label overrides. Layers and groups are numbered apart (a layer and a group can share an
    /// Id); an override's Id is its 1-based number among its layer's overrides of that kind.
    /// </summary>
    public class LayerDefinition : Observable, IDisposable
    {
        /// <summary>
        /// The map the entry belongs to.
        /// </summary>
        public MapDefinition mapDef;

        public LayerDefinition(LayerType type, LcDisplayPropsInfo displayProps, LcLabelPropsInfo labelProps)
        {
            Type = type;
            TableName = new Property<string>(string.Empty);
            FriendlyName = new Property<string>(string.Empty);
            Title = new Property<string>(string.Empty);
            Visible = new Property<bool>(true);
            DisplayProps = displayProps;
            LabelProps = labelProps;
            HotlinkProps = new LcHotlinkPropsInfo();
            StyleOverrides = new PropertyCollection<LayerDefinition>();
            LabelOverrides = new PropertyCollection<LayerDefinition>();
            StyleOverrides.DirtyChanged += Part_DirtyChanged;
            LabelOverrides.DirtyChanged += Part_DirtyChanged;
            SetParts(TableName, FriendlyName, Title, Visible, DisplayProps, LabelProps, HotlinkProps);
        }

        public int Id { get; set; }

        public LayerType Type { get; private set; }

        /// <summary>
        /// The Id of the group holding the entry; 0 at the map's top level.
        /// </summary>
        public int ParentGroup { get; set; }

        /// <summary>
        /// For an override, the Id of its layer.
        /// </summary>
        public int ParentLayer { get; set; }

        public UIntPtr MapId { get; set; }

        /// <summary>
        /// The alias of the layer's table.
        /// </summary>
        public Property<string> TableName { get; private set; }

        public string Name
        {
            get { return TableName.Value; }
        }

        public Property<string> FriendlyName { get; private set; }

        /// <summary>
        /// The name of a group.
        /// </summary>
        public Property<string> Title { get; private set; }

        public Property<bool> Visible { get; private set; }

        public LcDisplayPropsInfo DisplayProps { get; private set; }

        public LcLabelPropsInfo LabelProps { get; private set; }

        public LcHotlinkPropsInfo HotlinkProps { get; private set; }

        /// <summary>
        /// The theme of a thematic layer; null for other entries.
        /// </summary>
        public ThemeDefinition ThemeDefinition { get; set; }

        public PropertyCollection<LayerDefinition> StyleOverrides { get; private set; }

        public PropertyCollection<LayerDefinition> LabelOverrides { get; private set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// An override not in force at the map's present zoom.
        /// </summary>
        public bool ZoomLayerHidden { get; set; }

        /// <summary>
        /// Set when the friendly name was removed, so the next update sends its default back.
        /// </summary>
        public bool DeleteFriendlyName { get; set; }

        /// <summary>
        /// Set when a dialog's preview was cancelled and the values were put back.
        /// </summary>
        public bool PreviewCanceled { get; set; }

        /// <summary>
        /// A layer of a seamless table, whose hotlinks can refer to the seamless table's own.
        /// </summary>
        public bool IsSeamless { get; set; }

        public string SeamlessTableName { get; set; }

        /// <summary>
        /// The alias of the base table of the layer, as the library service knows it.
        /// </summary>
        public string GIDBaseTableName { get; set; }

        public override void Reset()
        {
            StyleOverrides.Reset();
            LabelOverrides.Reset();
            base.Reset();
        }

        /// <summary>
        /// The same entry over copies of its styles; its overrides are not copied.
        /// </summary>
        public LayerDefinition Clone()
        {
            LayerDefinition copy = new LayerDefinition(Type, DisplayProps.Clone(), LabelProps.Clone());
            copy.mapDef = mapDef;
            copy.Id = Id;
            copy.ParentGroup = ParentGroup;
            copy.ParentLayer = ParentLayer;
            copy.MapId = MapId;
            copy.ThemeDefinition = ThemeDefinition;
            copy.IsExpanded = IsExpanded;
            copy.IsSeamless = IsSeamless;
            copy.SeamlessTableName = SeamlessTableName;
            copy.GIDBaseTableName = GIDBaseTableName;
            copy.Merge(this);
            return copy;
        }

        /// <summary>
        /// Takes the settings of another entry.
        /// </summary>
        public void Merge(LayerDefinition source)
        {
            base.Merge(source);
            DeleteFriendlyName = source.DeleteFriendlyName;
        }

        /// <summary>
        /// Frees the copies of styles a clone holds.
        /// </summary>
        public void Dispose()
        {
            DisplayProps.Dispose();
            LabelProps.Dispose();
        }
    }
}
