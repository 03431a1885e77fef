/*
 * Holds the display texts of promotion condition types as constants and groups them into arrays by
 * kind: three fixed amounts, four sales-based discounts and four rebates. All lists each of the
 * eleven constants exactly once, in an order different from the groups. Code that needs a
 * condition's kind should test membership in a group array, not a position in All.
 */
namespace CYNOLOR.Module.BusinessObjects
{
    public class ConditionTypes
    {
        public const string FixPerPromotion = "Fix Amount per Promotion";
        public const string FixPerCustomer = "Fix Amount per Customer";
        public const string FixPerDay = "Fix Amount per Promotion Day";
        public static string[] FixTypes = new string[] { FixPerDay,FixPerCustomer,FixPerPromotion };

        public const string PerPromoVol = "Discount per Promotion Volume";
        public const string PercentPerPromoRevenue = "Percent per Promotion Revenue";
        public const string PerSales = "Discount Amount Per Sales Volume";
        public const string PercentPerSales = "Discount Percent Per Sales Revenue";
        public static string[] SalesTypes = new string[] { PerSales, PercentPerSales, PerPromoVol, PercentPerPromoRevenue };
        
        public const string RebatePercentPerRetail = "Rebate Percent Per Retail Revenue";
        public const string RebatePercentPerSales = "Rebate Percent Per Sales Revenue";
        public const string RebatePerSales = "Rebate Amount per Sales Volume";
        public const string RebatePerRetail = "Rebate Amount per Retail Volume";
        /// <summary>
        /// RetailTypes also holds RebatePercentPerSales, so membership in this array marks a rebate
        /// type, not a retail basis.
        /// </summary>
        public static string[] RetailTypes = new string[] { RebatePercentPerRetail, RebatePercentPerSales, RebatePerSales, RebatePerRetail};

        /// <summary>
        /// Nothing builds All from the group arrays. A new constant must be added both to its group
        /// and here.
        /// </summary>
        public static string[] All = new string[] { FixPerDay, FixPerCustomer, FixPerPromotion, PerSales, 
                                                    PercentPerSales, RebatePercentPerRetail, RebatePercentPerSales, 
                                                    RebatePerSales, RebatePerRetail, PerPromoVol, PercentPerPromoRevenue };

    }
}
