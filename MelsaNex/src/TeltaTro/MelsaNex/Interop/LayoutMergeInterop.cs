/*
 * Plain data holders passed between layout and legend code. LegendInfo bundles a legend's layer
 * handle, rendering and smoothing settings, style overrides, position, swatch and line sizes, font
 * sizing and frame colors. TextFrameInfo bundles a text frame's position, width and title control.
 * Neither class has behavior or validation.
 */
using System.Windows.Interop;
using System.Collections.Generic;
using System;

namespace TeltaTro.MelsaNex.Interop
{
    public class LegendInfo
    {
        public UInt32 hMapLayer;
        public bool bThemeLegend;
        public Int16 alpha;
        public bool bEnhancedRendering;
        public Int16 nTextSmoothing;
        public Int16 nImageSmoothing;
        public Int16 nVectorSmoothing;
        public UInt32 hCacheSpec;
        public TeltaTro.MelsaNex.Controls.LegendControl pLegendControl;
        /// <summary>
        /// This list has no initializer, so it stays null until a caller assigns one.
        /// </summary>
        public List<UInt32> pStyleOverride;
        public bool bRefreshable;
        public bool bVisible;

        // mgr_Layout object info
        public double posX;
        public double posY;
        public Int32 ptsMinSwatchWidth;
        public Int32 ptsMinSwatchHeight;
        public Int32 ptsMinLineLength;
        public Int32 iFontHeight;
        public FontAutoSizeSetting LgdInfoFontAutoSize;
        public Int16 prefUnits;
        public double labelMaxWidth;
        public Int32 zIndex;
        public System.Windows.Media.SolidColorBrush frameBackground;
        public System.Windows.Media.SolidColorBrush frameForeground;
        public System.Windows.Media.SolidColorBrush frameBorder;
        public double frameBorderPenWidth;
        public string frameName;
    }

    public class TextFrameInfo
    {
        public bool bRefreshable;
        public bool bVisible;

        // mgr_Layout object info
        public double posX;
        public double posY;
        public double frameWidth;
        /// <summary>
        /// This field is also null until assigned, and bTitleFrame is set independently of it.
        /// </summary>
        public TeltaTro.MelsaNex.Controls.LegendTextFrame pLegendTitle;
        public bool bTitleFrame;

    }
}
