/*
 * Defines a non-persistent row type for promotion volume reports and two static queries that fill
 * it. Both queries read PromoVol records through the given XPO session and order them by promotion
 * start date, then end date. They group the records by promotion, customer and SKU code, and sum
 * each group's Uplift, PPD and CANN into one PromoQuery row. The second query differs only in its
 * date filter.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using System;
using System.Linq;

namespace CYNOLOR.Module.BusinessObjects
{
    [DomainComponent]
    public class PromoQuery
    {
        /// <summary>
        /// Setters are private; values come only from the projections in the two query methods.
        /// </summary>
        public string PromotionCode { get; private set; }
        public string CustomerCode { get; private set; }
        public string SkuCode { get; private set; }
        public double Uplift { get; private set; }
        public double PPD { get; private set; }
        public double CANN { get; private set; }
        /// <summary>
        /// Returns one row for each distinct promotion, customer and SKU combination across all
        /// volumes. Two volume records for the same combination with Uplift 100 and 50 give one row
        /// with Uplift 150.
        /// </summary>
        public static IQueryable PromoListAll(Session s)
        {
            return from p in new XPQuery<PromoVol>(s).OrderBy(p => p.Promo.StartDate).ThenBy(p => p.Promo.EndDate)
                   group p by new
                   {
                       p.Promo.PromoCode,
                       p.Customer.CustomerCode,
                       p.Sku.SkuCode

                   } into g
                   select new PromoQuery()
                   {
                       PromotionCode = g.Key.PromoCode,
                       CustomerCode = g.Key.CustomerCode,
                       SkuCode = g.Key.SkuCode,
                       Uplift = g.Sum(c => c.Uplift),
                       PPD = g.Sum(c => c.PPD),
                       CANN = g.Sum(c => c.CANN)

                   };
        }


        /// <summary>
        /// Keeps a volume only when its promotion starts or ends in today's month and year. A
        /// promotion running from January 20 to March 5 is left out in February, because neither of
        /// its dates falls in that month.
        /// </summary>
        public static IQueryable PromoListCurrentMonth(Session s)
        {
            return from p in new XPQuery<PromoVol>(s).Where(p =>
                (p.Promo.StartDate.Month == DateTime.Today.Month && p.Promo.StartDate.Year == DateTime.Today.Year)
                || (p.Promo.EndDate.Month == DateTime.Today.Month && p.Promo.EndDate.Year == DateTime.Today.Year)).
                   OrderBy(p => p.Promo.StartDate).ThenBy(p => p.Promo.EndDate)
                   group p by new
                   {
                       p.Promo.PromoCode,
                       p.Customer.CustomerCode,
                       p.Sku.SkuCode

                   } into g
                   select new PromoQuery()
                   {
                       PromotionCode = g.Key.PromoCode,
                       CustomerCode = g.Key.CustomerCode,
                       SkuCode = g.Key.SkuCode,
                       Uplift = g.Sum(c => c.Uplift),
                       PPD = g.Sum(c => c.PPD),
                       CANN = g.Sum(c => c.CANN)

                   };
        }





    }
}
