using System;
using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// How a layer (or a label override of it) is labelled.
    /// </summary>
    public class LcLabelPropsInfo : Observable
    {
        public LcLabelPropsInfo()
            : this(new ToolSettingsWrapper(UIntPtr.Zero))
        {
        }

        public LcLabelPropsInfo(ToolSettingsWrapper toolSettings)
        {
            ToolSettings = toolSettings;
            Visibility_Mode = new Property<int>();
            LabelMinZoom = new Property<double>();
            LabelMaxZoom = new Property<double>();
            ZoomUnit = new Property<string>(string.Empty);
            IsSetFont = new Property<bool>();
            AutoPosition = new Property<bool>();
            AutoSizes = new Property<int>();
            AutoSizeStep = new Property<int>();
            SuppressIfNoFit = new Property<bool>();
            AllowCallouts = new Property<bool>();
            SetParts(ToolSettings, Visibility_Mode, LabelMinZoom, LabelMaxZoom, ZoomUnit, IsSetFont, AutoPosition, AutoSizes,
                AutoSizeStep, SuppressIfNoFit, AllowCallouts);
        }

        /// <summary>
        /// The label font.
        /// </summary>
        public ToolSettingsWrapper ToolSettings { get; private set; }

        /// <summary>
        /// 0: labels show within the zoom range; 1: always; 2: never.
        /// </summary>
        public Property<int> Visibility_Mode { get; private set; }

        public Property<double> LabelMinZoom { get; private set; }

        public Property<double> LabelMaxZoom { get; private set; }

        public Property<string> ZoomUnit { get; private set; }

        /// <summary>
        /// Whether a label override sets the font.
        /// </summary>
        public Property<bool> IsSetFont { get; private set; }

        public Property<bool> AutoPosition { get; private set; }

        /// <summary>
        /// The number of smaller sizes tried for a region label that doesn't fit; 0 is the
        /// default.
        /// </summary>
        public Property<int> AutoSizes { get; private set; }

        public Property<int> AutoSizeStep { get; private set; }

        public Property<bool> SuppressIfNoFit { get; private set; }

        public Property<bool> AllowCallouts { get; private set; }

        public LcLabelPropsInfo Clone()
        {
            LcLabelPropsInfo copy = new LcLabelPropsInfo((ToolSettingsWrapper)ToolSettings.Clone());
            copy.Merge(this);
            return copy;
        }

        public void Dispose()
        {
            ToolSettings.Dispose();
        }
    }
}
