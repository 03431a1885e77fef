/*
 * Stored daily volume row that ties one PromoSku and one Company to a Date and six volume figures.
 * Nothing here derives one figure from another: each double is set and read as it stands and
 * starts at 0 on a new row. Only PromoSku is an association.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// One day's volumes of a promoted SKU for one company.
    /// </summary>
    public class PromoSkuVol : BaseObject
    {
        public PromoSkuVol(Session session) : base(session) { }

        private PromoSku _PromoSku;
        private Company _Company;
        private DateTime _Date;
        private double _BaseVol;
        private double _UpliftVol;
        private double _PPDVol;
        private double _CannVol;
        private double _ProjectVol;
        private double _ActualVol;

        /// <summary>
        /// Association links the row into its PromoSku. Company has no association, so a company
        /// keeps no collection of its volume rows.
        /// </summary>
        [Association]
        public PromoSku PromoSku
        {
            get { return _PromoSku; }
            set { SetPropertyValue<PromoSku>("PromoSku", ref _PromoSku, value); }
        }

        public Company Company
        {
            get { return _Company; }
            set { SetPropertyValue<Company>("Company", ref _Company, value); }
        }

        /// <summary>
        /// Date is a full DateTime and nothing here strips the time part, so two rows for one day
        /// compare equal only if both carry the same time.
        /// </summary>
        public DateTime Date
        {
            get { return _Date; }
            set { SetPropertyValue<DateTime>("Date", ref _Date, value); }
        }

        /// <summary>
        /// All six volume figures are independent and stored as entered; none is checked for sign
        /// or range.
        /// </summary>
        public double BaseVol
        {
            get { return _BaseVol; }
            set { SetPropertyValue<double>("BaseVol", ref _BaseVol, value); }
        }

        public double UpliftVol
        {
            get { return _UpliftVol; }
            set { SetPropertyValue<double>("UpliftVol", ref _UpliftVol, value); }
        }

        public double PPDVol
        {
            get { return _PPDVol; }
            set { SetPropertyValue<double>("PPDVol", ref _PPDVol, value); }
        }

        public double CannVol
        {
            get { return _CannVol; }
            set { SetPropertyValue<double>("CannVol", ref _CannVol, value); }
        }

        public double ProjectVol
        {
            get { return _ProjectVol; }
            set { SetPropertyValue<double>("ProjectVol", ref _ProjectVol, value); }
        }

        public double ActualVol
        {
            get { return _ActualVol; }
            set { SetPropertyValue<double>("ActualVol", ref _ActualVol, value); }
        }
    }
}
