/*
 * String constants for the three trade kinds: sales, retail and forecast.
 */
namespace CYNOLOR.Module.BusinessObjects
{
    public class TradeTypes
    {
        public const string Sales = "Sales";
        public const string Retail = "Retail";
        public const string Forecast = "Forecast";
    }
}
