// An example add-in: the host calls its static methods through ProAppDomainManager.CallMethod, or
// through AddInManager in the add-in's own AppDomain.
namespace ExampleAddIn
{
    public static class Calculator
    {
        /// <summary>
        /// Prices an order line and adds its cost to the running total the caller passes by reference.
        /// </summary>
        public static string PriceLine(string item, int count, double price, ref double total)
        {
            double cost = count * price;
            total += cost;
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} x {1} = {2}", count, item, cost);
        }
    }
}
