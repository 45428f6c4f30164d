using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The raster styles of the selected image layers.
    /// </summary>
    public class ImageStylesWrapperList : List<ImageStylesWrapper>
    {
    }
}
