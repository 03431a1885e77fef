/*
 * Holds the inputs of the SKU selector popup in memory only: a promotion with its description,
 * four strings for the checked lists, a value and a date range. SetPropertyValue raises change
 * notices, so bound editors refresh. No property checks another: FromDate may lie after ToDate,
 * and PromoDescription is not filled from Promo.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Not stored: the choices of the SKU selector popup. Brands, Companies, Skus and VolTypes are
    /// edited as checked lists; the planner reads the checked items from their editors.
    /// </summary>
    [NonPersistent]
    public class SkuSelector : BaseObject
    {
        /// <summary>
        /// The Session is still needed to build the object, but NonPersistent means it is never
        /// written to the database.
        /// </summary>
        public SkuSelector(Session session) : base(session) { }

        private Promo _Promo;
        private string _PromoDescription;
        private string _Brands;
        private string _Companies;
        private string _Skus;
        private string _VolTypes;
        private double _Value;
        private DateTime _FromDate;
        private DateTime _ToDate;

        /// <summary>
        /// Promo refers to a stored promotion, but the link lives only as long as this selector.
        /// </summary>
        public Promo Promo
        {
            get { return _Promo; }
            set { SetPropertyValue<Promo>("Promo", ref _Promo, value); }
        }

        public string PromoDescription
        {
            get { return _PromoDescription; }
            set { SetPropertyValue<string>("PromoDescription", ref _PromoDescription, value); }
        }

        /// <summary>
        /// The four list strings are only what their editors hold; the code here neither splits nor
        /// checks them.
        /// </summary>
        public string Brands
        {
            get { return _Brands; }
            set { SetPropertyValue<string>("Brands", ref _Brands, value); }
        }

        public string Companies
        {
            get { return _Companies; }
            set { SetPropertyValue<string>("Companies", ref _Companies, value); }
        }

        public string Skus
        {
            get { return _Skus; }
            set { SetPropertyValue<string>("Skus", ref _Skus, value); }
        }

        public string VolTypes
        {
            get { return _VolTypes; }
            set { SetPropertyValue<string>("VolTypes", ref _VolTypes, value); }
        }

        /// <summary>
        /// Value starts at 0 and both dates start at DateTime.MinValue until the popup sets them.
        /// </summary>
        public double Value
        {
            get { return _Value; }
            set { SetPropertyValue<double>("Value", ref _Value, value); }
        }

        public DateTime FromDate
        {
            get { return _FromDate; }
            set { SetPropertyValue<DateTime>("FromDate", ref _FromDate, value); }
        }

        public DateTime ToDate
        {
            get { return _ToDate; }
            set { SetPropertyValue<DateTime>("ToDate", ref _ToDate, value); }
        }
    }
}
