using System;
using System.Windows.Media;
using TeltaTro.MelsaNex.Controls;

namespace TeltaTro.MelsaNex.Interop
{
   public class LegendDesignerInterop
   {
      /// <summary>
      /// The font pointer must be non-null; it is dereferenced without a check. Colour is returned
      /// fully opaque whatever the native colour holds.
      /// </summary>
      public static unsafe void ConvertXFontToFontParams(global::XFONT* font, ref string fontFamily, ref double size, 
         ref bool italic, ref bool bold, ref Color color)
      {
         fontFamily = new string(font->szFontName);         
         size = font->itsPointsHigh;
         italic = font->b1s.fItalic;
         bold = font->b1s.fBold;

         // The native colour carries only red, green and blue, so alpha is forced to 255.
         color.A = 0xff;         
         color.R = Module1.GET_RED(&font->col);
         color.G = Module1.GET_GREEN(&font->col);
         color.B = Module1.GET_BLUE(&font->col);
      }

      /// <summary>
      /// Question mark display
      /// </summary>
      public static unsafe void GetSubtituteSymbol(global::SYMBOL* symSource, global::SYMBOL* symDest)
      {
         // Does nothing when either pointer is null, leaving the destination untouched.
         if (symSource != null && symDest != null)
         {
            Module1.FontSymbolGetSubtituteSymbol(symSource, symDest);
         }               
      }

      /// <summary>
      /// Fills the font symbol attributes from a native symbol: its font, size in points, style,
      /// colours and angle.
      /// </summary>
      public static unsafe void ConvertToFontSymbolInfo(global::SYMBOL* symbol, FontSymbolInfo info)
      {
         info.fontFamily = new string(symbol->fontName);
         info.size = symbol->size;
         info.bold = (symbol->style & (int)SYMBOL_STYLE.SYM_BOLD) != 0;
         info.italic = (symbol->style & (int)SYMBOL_STYLE.SYM_ITALIC) != 0;
         info.fillColor = InteropUtility.NativeToClrColor(symbol->color);
         info.angle = symbol->Angle / 10.0;
         info.halo = (symbol->style & (int)SYMBOL_STYLE.SYM_HALO) != 0;
         info.haloColor = InteropUtility.NativeToClrColor(symbol->haloColor);
         info.shadow = (symbol->style & (int)SYMBOL_STYLE.SYM_SHADOW) != 0;
         info.shadowColor = InteropUtility.NativeToClrColor(symbol->shadowColor);
      }

      /// <summary>
      /// Converts "In Row Value" to "In Range Value" for Themes, SingleValue has no "other" entry,
      /// string/Numeric/Bucket have "other". 
      /// </summary>
      /// <param name="themtype">Theme Type</param>
      /// <param name="inRow">Possible theme entry attached to a list box item</param>
      /// <returns>Proper in range index</returns>
      public static int InRangeFromInRow(Byte themtype, int inRow)
      {
         // Ranged themes keep an "other" entry at range index 0, so list row 0 maps to range 1;
         // for example row 4 of a bucket theme is range 5. Other theme types map unchanged.
         int inRange = inRow;
         switch (themtype)
         {
            case Module1.lbThemeStringIndividuals:       // 4
            case Module1.lbThemeStringRanges:            // 3
            case Module1.BUCKET:                    // 2
            case Module1.NUMERIC_RANGE:             // 1 
               inRange = inRow + 1;
               break;

            default:
               break;
         }
         return inRange;
      }

      /// <summary>
      /// Tells the caller if the theme has an "other" bucket.  Numeric, string and range themes have
      /// an other bucket
      /// </summary>
      /// <param name="themtype">Theme Type</param>
      /// <returns>True if the them has an other bucket</returns>
      public static Boolean ThemeHasAllOthers(Byte themtype)
      {
         // Like InRangeFromInRow, this also counts string individual themes (4) as having an
         // "other" entry, and that function shifts their row.
         switch (themtype)
         {
            case Module1.lbThemeStringIndividuals:       // 4
            case Module1.lbThemeStringRanges:            // 3
            case Module1.BUCKET:                          // 2
            case Module1.NUMERIC_RANGE:             // 1
               return true;

            default:
               return false;
         }
      }

      //------------------------------------------------------------------------
      //Set ordering the data within a legend frame
      //------------------------------------------------------------------------
      public static unsafe Boolean ConvertLegendOrderToLDOrder(LegendOrder inOrder, Order* outOrder)
      {
        /* convert the Legend orders to the LD equivalent orders */
        if (outOrder == null)
           return false;

        // Only these four orders have an LD equivalent; any other value returns false and leaves
        // the output untouched.
        if (inOrder == LegendOrder.NumericAscending)
          *outOrder = Order.LD_SORT_NUMERIC_ASCEND;
        else if (inOrder == LegendOrder.NumericDescending)
          *outOrder = Order.LD_SORT_NUMERIC_DESCEND;
        else if (inOrder == LegendOrder.Individual)
           *outOrder = Order.LD_SORT_NONE;
        else if (inOrder == LegendOrder.Custom)
           *outOrder = Order.LD_SORT_CUSTOM;
        else
           return false;

        return true;
      }

      //------------------------------------------------------------------------
      //Converts LD Order to Legend Order 
      //------------------------------------------------------------------------
      public static unsafe Boolean ConvertLDOrderToLegendOrder(Order inOrder, LegendOrder* outOrder)
      {
        // Inverse of ConvertLegendOrderToLDOrder; unknown orders return false without writing the
        // output.
        if (outOrder == null)
          return false;

        if (inOrder == Order.LD_SORT_NUMERIC_ASCEND)
          *outOrder = LegendOrder.NumericAscending;
        else if (inOrder == Order.LD_SORT_NUMERIC_DESCEND)
          *outOrder = LegendOrder.NumericDescending;
        else if (inOrder == Order.LD_SORT_NONE)
          *outOrder = LegendOrder.Individual;
        else if (inOrder == Order.LD_SORT_CUSTOM)
          *outOrder = LegendOrder.Custom;
        else
          return false;

        return true;

      }
   }
}
