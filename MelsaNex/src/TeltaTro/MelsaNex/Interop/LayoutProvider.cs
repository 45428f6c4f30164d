/*
 * Converts between the host's native layout frames and managed LayoutItem objects, and turns a
 * layout back into command-language text. The three Read methods cast a host handle straight to a
 * frame structure and copy its fields into a new LayoutItem, keeping the handle in Spec.
 * GetWorText writes a header and a page line, then one statement per item through GetWorStatement.
 * That method uses Number, Quoted, FontClause and Rgb to format values. The class holds no
 * instance state, so calls can come in any order.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Controls.Layout;

namespace TeltaTro.MelsaNex.Interop
{
    public class LayoutProvider 
    {        
        public LayoutProvider()
        {
        }

        /// <summary>
        /// Returns false and leaves the text unchanged when either argument is null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public virtual bool SetTextFrameString(TextFrameControl textFrame,  sbyte* pString)
        {
            bool bRet = false;
            if (textFrame != null && pString != null)
            {
                // Reads a null-terminated byte string using the system default code page.
                String str = new String(pString);
                textFrame.Text = str;
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// The shape frame the host's spec describes.
        /// </summary>
        public virtual unsafe LayoutItem ReadShapeFrame(UIntPtr hSpec)
        {
            // No null or type check is made, so hSpec must point to a live shape frame structure
            // for as long as this runs.
            LayoutShapeFrameSpec* spec = (LayoutShapeFrameSpec*)hSpec.ToPointer();
            LayoutItem item = new LayoutItem();
            item.Type = LayoutItemType.Shape;
            item.Spec = hSpec;
            item.Shape = (LayoutShapeKind)spec->shape;
            item.X = spec->x;
            item.Y = spec->y;
            item.Width = spec->width;
            item.Height = spec->height;
            // A pen pattern of PatternNone leaves BorderColor null. GetWorStatement then writes
            // pattern 1 with colour 0 for it.
            item.BorderColor = spec->pen.pattern == PatternNone ? null : spec->pen.color;
            item.BorderWidth = spec->pen.penwidth;
            // Lines never get a fill colour, which matches GetWorStatement leaving out the Brush
            // clause for lines.
            item.FillColor = spec->brush.pattern == PatternNone || item.Shape == LayoutShapeKind.Line ? null : spec->brush.forecolor;
            return item;
        }

        /// <summary>
        /// The text frame the host's spec describes.
        /// </summary>
        public virtual unsafe LayoutItem ReadTextFrame(UIntPtr hSpec)
        {
            LayoutTextFrameSpec* spec = (LayoutTextFrameSpec*)hSpec.ToPointer();
            LayoutItem item = new LayoutItem();
            item.Type = LayoutItemType.Text;
            item.Spec = hSpec;
            item.X = spec->x;
            item.Y = spec->y;
            item.Width = spec->width;
            item.Height = spec->height;
            item.Angle = spec->angle;
            item.Font = spec->font;
            // A null text pointer becomes an empty string, while ReadImageFrame keeps a null path
            // as null. Quoted later writes both as "".
            item.Text = spec->text != null ? new String(spec->text) : "";
            return item;
        }

        /// <summary>
        /// The image frame the host's spec describes.
        /// </summary>
        public virtual unsafe LayoutItem ReadImageFrame(uint hSpec)
        {
            // The handle arrives as a 32-bit uint and is cast directly to the structure pointer.
            LayoutImageFrameSpec* spec = (LayoutImageFrameSpec*)hSpec;
            LayoutItem item = new LayoutItem();
            item.Type = LayoutItemType.Image;
            item.Spec = (UIntPtr)hSpec;
            item.X = spec->x;
            item.Y = spec->y;
            item.Width = spec->width;
            item.Height = spec->height;
            item.Angle = spec->angle;
            item.ImagePath = spec->path != null ? new String(spec->path) : null;
            item.FlipX = spec->bFlippedX != 0;
            return item;
        }

        /// <summary>
        /// The statements that make the layout again in a workspace: its window (maximized or
        /// minimized as the window style says), its page, then its frames from the back; a legend
        /// designer's title and text frames (legend frame -1) as texts.
        /// </summary>
        public virtual string GetWorText(LayoutDocument document, int windowStyle)
        {
            // Maximize is tested first, so a style with both bits set is written as Max.
            const int WS_MAXIMIZE = 0x01000000, WS_MINIMIZE = 0x20000000;
            StringBuilder text = new StringBuilder("Layout Designer");
            if ((windowStyle & WS_MAXIMIZE) != 0)
            {
                text.Append(" Max");
            }
            else if ((windowStyle & WS_MINIMIZE) != 0)
            {
                text.Append(" Min");
            }
            text.Append("\n");
            // Page size and margins are passed through Number as stored, and the statement
            // declares them in inches.
            text.AppendFormat("Set Window FrontWindow() Page Size ({0}, {1}) Margins ({2}, {3}, {4}, {5}) Units \"in\"\n",
                Number(document.PageWidth), Number(document.PageHeight), Number(document.LeftMargin), Number(document.TopMargin),
                Number(document.RightMargin), Number(document.BottomMargin));
            foreach (LayoutItem item in document.Items)
            {
                text.Append(GetWorStatement(item)).Append("\n");
            }
            return text.ToString();
        }

        /// <summary>
        /// These pattern values are compared against when reading pens and brushes, and written
        /// back in the Pen and Brush clauses.
        /// </summary>
        private const int PatternNone = 1, PatternSolid = 2;

        private static string GetWorStatement(LayoutItem item)
        {
            // Corners are the top-left and bottom-right points. For example, X 1, Y 2, Width 3 and
            // Height 0.5 give (1, 2) and (4, 2.5) before formatting.
            string corners = string.Format("({0}, {1}) ({2}, {3})", Number(item.X), Number(item.Y), Number(item.X + item.Width), Number(item.Y + item.Height));
            StringBuilder statement = new StringBuilder();
            // A legend with a negative frame id is written as text. Any other legend, and any type
            // other than shape, text or image, falls to the frame statement.
            switch (item.Type == LayoutItemType.Legend && item.LegendFrameId < 0 ? LayoutItemType.Text : item.Type)
            {
                case LayoutItemType.Shape:
                    string[] shapes = { "Rect", "RoundRect", "Ellipse", "Line" };
                    // The shape kind indexes this array from 1, so it must be 1 to 4: kind 1
                    // writes Rect and kind 4 writes Line.
                    statement.AppendFormat("Create {0} Into Window FrontWindow() {1}", shapes[(int)item.Shape - 1], corners);
                    break;
                case LayoutItemType.Text:
                    statement.AppendFormat("Create Text Into Window FrontWindow() {0} {1} {2}", Quoted(item.Text), corners, FontClause(item.Font));
                    break;
                case LayoutItemType.Image:
                    statement.AppendFormat("Add Image Frame Into Window FrontWindow() {0} {1}{2}", Quoted(item.ImagePath), corners, item.FlipX ? " Flipped" : "");
                    break;
                default:
                    statement.AppendFormat("Create Frame Into Window FrontWindow() {0}", corners);
                    if (item.Type == LayoutItemType.Legend)
                    {
                        // Legend frames name the designer window and the frame id inside it.
                        statement.AppendFormat(" From Window {0} Legend Frame {1}", InteropUtility.MapBasicWindowIDFromWindow(item.LegendDesignerWin), item.LegendFrameId);
                    }
                    else if (item.Window != IntPtr.Zero)
                    {
                        // A frame with no window handle gets no From clause.
                        statement.AppendFormat(" From Window {0}", InteropUtility.MapBasicWindowIDFromWindow(item.Window.ToInt32()));
                    }
                    break;
            }
            // The width is raised to at least 1; for example, 0.5 is written as 1. A missing
            // border colour writes PatternNone with colour 0.
            statement.AppendFormat(" Pen ({0}, {1}, {2})", Number(Math.Max(item.BorderWidth, 1)), item.BorderColor.HasValue ? PatternSolid : PatternNone, Rgb(item.BorderColor));
            // Only line shapes skip the Brush clause. The third brush value is always the same
            // constant.
            if (item.Type != LayoutItemType.Shape || item.Shape != LayoutShapeKind.Line)
            {
                statement.AppendFormat(" Brush ({0}, {1}, 16777215)", item.FillColor.HasValue ? PatternSolid : PatternNone, Rgb(item.FillColor));
            }
            // The Angle and Title clauses are added only when they carry a value.
            if (item.Angle != 0)
            {
                statement.AppendFormat(" Angle {0}", Number(item.Angle));
            }
            if (!string.IsNullOrEmpty(item.Name))
            {
                statement.AppendFormat(" Title {0}", Quoted(item.Name));
            }
            return statement.ToString();
        }

        private static unsafe string FontClause(XFONT font)
        {
            // Only the two lowest bits of b1s.bits are written, and the colour goes through Rgb
            // like the pen and brush colours.
            return string.Format("Font ({0}, {1}, {2}, {3})", Quoted(new String(font.szFontName)), font.b1s.bits & 3, font.itsPointsHigh, Rgb(font.col));
        }

        private static string Number(double value)
        {
            return InteropUtility.DoubleToMBString(value, true);
        }

        private static string Quoted(string text)
        {
            // Embedded quotes are doubled and null becomes empty. For example, say "a" is written
            // as "say ""a""".
            return "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// A host colour (0x00BBGGRR) as the command language writes it (red * 65536 + green * 256
        /// + blue); 0 for none.
        /// </summary>
        private static uint Rgb(uint? color)
        {
            uint c = color ?? 0;
            // The low and high bytes swap places. For example, host 0x000000FF becomes 0xFF0000,
            // which is 16711680.
            return ((c & 0xff) << 16) | (c & 0xff00) | ((c >> 16) & 0xff);
        }
    }
}
