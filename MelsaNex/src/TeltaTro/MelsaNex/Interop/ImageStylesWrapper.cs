using System;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The host's ImageStyles (contrast, brightness, alpha, transparency, grayscale) of a raster
    /// layer.
    /// </summary>
    public class ImageStylesWrapper : FHandleWrapper
    {
        public ImageStylesWrapper(UIntPtr handle)
            : base(handle)
        {
        }

        protected override FHandleWrapper Create(UIntPtr handle)
        {
            return new ImageStylesWrapper(handle);
        }

        protected override unsafe int Size
        {
            get { return sizeof(ImageStyles); }
        }
    }
}
