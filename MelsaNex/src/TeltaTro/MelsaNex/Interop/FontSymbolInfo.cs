/*
 * Plain data holder for a font symbol's look, filled field by field from a native symbol; it holds
 * no logic of its own.
 */
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Interop
{
   public class FontSymbolInfo
   {
      //font symbol attributes  
      public string fontFamily;
      public double size;      
      public bool italic;
      public bool bold;
      public Color fillColor;
      public double angle;           
      public bool halo;      
      public Color haloColor;
      public bool shadow;      
      public Color shadowColor;
   }
}
