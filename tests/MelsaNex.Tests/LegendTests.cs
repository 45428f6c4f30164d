/*
 * Checks LegendDesignerInterop's conversions between LegendOrder and Order in both directions,
 * written through output pointers, and how it counts a ranged theme's all-others entry.
 */
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The legend parts that run without WPF: the legend provider and the frame dialogs' controllers
    /// can't load under Mono (their legend entries and frame properties hold WPF types).
    /// </summary>
    public class LegendTests
    {
        [Fact]
        public unsafe void LegendOrdersConvertBothWaysAndUnknownOnesLeaveTheOutput()
        {
            Order order = Order.LD_SORT_NONE;
            Assert.True(LegendDesignerInterop.ConvertLegendOrderToLDOrder(LegendOrder.NumericDescending, &order));
            Assert.Equal(Order.LD_SORT_NUMERIC_DESCEND, order);
            LegendOrder legendOrder = LegendOrder.Individual;
            Assert.True(LegendDesignerInterop.ConvertLDOrderToLegendOrder(Order.LD_SORT_CUSTOM, &legendOrder));
            Assert.Equal(LegendOrder.Custom, legendOrder);

            // Unknown values return false and leave the output as it was.
            Assert.False(LegendDesignerInterop.ConvertLegendOrderToLDOrder((LegendOrder)99, &order));
            Assert.Equal(Order.LD_SORT_NUMERIC_DESCEND, order);
            Assert.False(LegendDesignerInterop.ConvertLDOrderToLegendOrder((Order)99, &legendOrder));
            Assert.Equal(LegendOrder.Custom, legendOrder);
            // A null output pointer also gives false.
            Assert.False(LegendDesignerInterop.ConvertLegendOrderToLDOrder(LegendOrder.Custom, null));
        }

        [Fact]
        public void RangedThemesCountTheirAllOthersEntry()
        {
            // With 4 rows, 2 and 4 give 5, one more than the rows, while 7 gives 4; with 0 rows, 3
            // gives 1.
            Assert.Equal(5, LegendDesignerInterop.InRangeFromInRow(2, 4));
            Assert.Equal(1, LegendDesignerInterop.InRangeFromInRow(3, 0));
            Assert.Equal(5, LegendDesignerInterop.InRangeFromInRow(4, 4));
            Assert.Equal(4, LegendDesignerInterop.InRangeFromInRow(7, 4));
            // 1 and 4 report an all-others entry; 5 does not.
            Assert.True(LegendDesignerInterop.ThemeHasAllOthers(1));
            Assert.True(LegendDesignerInterop.ThemeHasAllOthers(4));
            Assert.False(LegendDesignerInterop.ThemeHasAllOthers(5));
        }
    }
}
