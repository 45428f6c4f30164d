using System;
using System.Drawing;
using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// How a layer (or a style override of it) is drawn: display mode, zoom range, the drawing
    /// options, its styles and, for an override, which of them it sets.
    /// </summary>
    public class LcDisplayPropsInfo : Observable
    {
        public LcDisplayPropsInfo()
            : this(new ToolSettingsWrapper(UIntPtr.Zero), new ImageStylesWrapper(UIntPtr.Zero))
        {
        }

        public LcDisplayPropsInfo(ToolSettingsWrapper defToolSettings, ImageStylesWrapper rasterStyles)
        {
            Display_Mode = new Property<DisplayMode>();
            DisplayZoomRange = new Property<bool>();
            DisplayMinZoom = new Property<double>();
            DisplayMaxZoom = new Property<double>();
            ZoomUnit = new Property<string>(string.Empty);
            ShowNodes = new Property<bool>();
            ShowCentroids = new Property<bool>();
            ShowLineDirection = new Property<bool>();
            TranslucencyFactor = new Property<int>();
            IsSetShowNodes = new Property<bool>();
            IsSetShowCentroids = new Property<bool>();
            IsSetShowLineDirection = new Property<bool>();
            IsSetAlpha = new Property<bool>();
            IsSetStyleOverride = new Property<bool>();
            DefToolSettings = defToolSettings;
            RasterStyles = rasterStyles;
            ToolSettingsList = new ToolSettingsWrapperList();
            ToolSettingsList.DirtyChanged += Part_DirtyChanged;
            SetParts(Display_Mode, DisplayZoomRange, DisplayMinZoom, DisplayMaxZoom, ZoomUnit, ShowNodes, ShowCentroids,
                ShowLineDirection, TranslucencyFactor, IsSetShowNodes, IsSetShowCentroids, IsSetShowLineDirection, IsSetAlpha,
                IsSetStyleOverride, DefToolSettings, RasterStyles);
        }

        public Property<DisplayMode> Display_Mode { get; private set; }

        public Property<bool> DisplayZoomRange { get; private set; }

        public Property<double> DisplayMinZoom { get; private set; }

        public Property<double> DisplayMaxZoom { get; private set; }

        public Property<string> ZoomUnit { get; private set; }

        public Property<bool> ShowNodes { get; private set; }

        public Property<bool> ShowCentroids { get; private set; }

        public Property<bool> ShowLineDirection { get; private set; }

        /// <summary>
        /// The layer's alpha (0 transparent to 255 opaque).
        /// </summary>
        public Property<int> TranslucencyFactor { get; private set; }

        public Property<bool> IsSetShowNodes { get; private set; }

        public Property<bool> IsSetShowCentroids { get; private set; }

        public Property<bool> IsSetShowLineDirection { get; private set; }

        public Property<bool> IsSetAlpha { get; private set; }

        public Property<bool> IsSetStyleOverride { get; private set; }

        /// <summary>
        /// The styles of the layer's style override, one per pass.
        /// </summary>
        public ToolSettingsWrapperList ToolSettingsList { get; private set; }

        /// <summary>
        /// The default styles of the layer's table.
        /// </summary>
        public ToolSettingsWrapper DefToolSettings { get; private set; }

        public ImageStylesWrapper RasterStyles { get; private set; }

        public bool HasRegionObj { get; set; }

        public bool HasLineObj { get; set; }

        public bool HasPointObj { get; set; }

        public bool HasMiscObj { get; set; }

        /// <summary>
        /// The host's kind of the layer's table (3 image, 5 and 6 grid, 8 extended grid, 9 extended
        /// image).
        /// </summary>
        public int Layer_Type { get; set; }

        /// <summary>
        /// The host's letter for the kind of style the table's metadata holds.
        /// </summary>
        public char SpecifiedStyleChar { get; set; }

        public Bitmap RegionAndLabelSample { get; set; }

        public Bitmap LineAndLabelSample { get; set; }

        public Bitmap SymbolAndLabelSample { get; set; }

        public override void Reset()
        {
            ToolSettingsList.Reset();
            base.Reset();
        }

        public override void Merge(Observable source)
        {
            base.Merge(source);
            ToolSettingsList.Merge(((LcDisplayPropsInfo)source).ToolSettingsList);
        }

        /// <summary>
        /// The same settings over copies of the styles.
        /// </summary>
        public LcDisplayPropsInfo Clone()
        {
            LcDisplayPropsInfo copy = new LcDisplayPropsInfo((ToolSettingsWrapper)DefToolSettings.Clone(), (ImageStylesWrapper)RasterStyles.Clone());
            copy.Merge(this);
            copy.HasRegionObj = HasRegionObj;
            copy.HasLineObj = HasLineObj;
            copy.HasPointObj = HasPointObj;
            copy.HasMiscObj = HasMiscObj;
            copy.Layer_Type = Layer_Type;
            copy.SpecifiedStyleChar = SpecifiedStyleChar;
            return copy;
        }

        /// <summary>
        /// Frees the copies of styles this holds.
        /// </summary>
        public void Dispose()
        {
            ToolSettingsList.Dispose();
            DefToolSettings.Dispose();
            RasterStyles.Dispose();
        }
    }
}
