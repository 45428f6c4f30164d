using System;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The host's raster style window of a raster layer: opened over the layer's image styles, it
    /// tells the handlers given when it is about to close and when it closed.
    /// </summary>
    public static class InteropRaster
    {
        private static RasterFinishHandler _finishHandler;
        private static RasterBeforeWindowCloseHandler _beforeCloseHandler;
        private static ImageStylesWrapper _imageStyles;

        /// <summary>
        /// Opens the window over the layer's image styles with the alpha given; false when the
        /// host didn't open it.
        /// </summary>
        public static unsafe bool ShowAdjustStylesDialog(UIntPtr hLayer, ImageStylesWrapper imageStyles, short sAlpha, RasterFinishHandler finishHandler,
            RasterBeforeWindowCloseHandler beforeCloseHandler, UIntPtr hOwnerWindow, UIntPtr hShadowWindow, int layerId)
        {
            ImageStyles* pStyles = (ImageStyles*)imageStyles.FHandle.ToPointer();
            pStyles->alpha = sAlpha;
            if (Module1.ShowRasterStyleWindow((uint)hLayer, pStyles, (int)(uint)hOwnerWindow, (int)(uint)hShadowWindow, layerId) == 0)
            {
                return false;
            }
            _finishHandler = finishHandler;
            _beforeCloseHandler = beforeCloseHandler;
            _imageStyles = imageStyles;
            return true;
        }

        public static void OnBeforeRasterWindowClose()
        {
            if (_beforeCloseHandler != null)
            {
                _beforeCloseHandler();
            }
        }

        /// <summary>
        /// The window closed: on OK its styles were changed and the layer takes them.
        /// </summary>
        public static unsafe void OnRasterWindowClose(bool bOK)
        {
            RasterFinishHandler finishHandler = _finishHandler;
            ImageStylesWrapper imageStyles = _imageStyles;
            _finishHandler = null;
            _beforeCloseHandler = null;
            _imageStyles = null;
            if (finishHandler == null)
            {
                return;
            }
            short alpha = ((ImageStyles*)imageStyles.FHandle.ToPointer())->alpha;
            if (bOK)
            {
                imageStyles.SetDirty(true);
            }
            finishHandler(bOK, alpha);
        }

        public static unsafe void SetRasterTranslucency(UIntPtr hLayer, ImageStylesWrapper imageStyles, short sAlpha)
        {
            ImageStyles* pStyles = (ImageStyles*)imageStyles.FHandle.ToPointer();
            if (pStyles->alpha != sAlpha)
            {
                pStyles->alpha = sAlpha;
                imageStyles.SetDirty(true);
            }
        }

        public static unsafe short GetRasterTranslucency(ImageStylesWrapper imageStyles)
        {
            return ((ImageStyles*)imageStyles.FHandle.ToPointer())->alpha;
        }
    }
}
