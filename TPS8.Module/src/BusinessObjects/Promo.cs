/*
 * Stores a promotion whose scalar properties go through SetPropertyValue, so XPO tracks each
 * change; the name passed there must match the property's own name. Its three collections come
 * from GetCollection by association. SKU lines and terms are aggregated and so are owned by the
 * promo, while companies are only linked and can belong to other promos too.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Promotion with its SKU lines, companies and terms; Status is driven by the "Promo Status"
    /// state machine.
    /// </summary>
    [DefaultClassOptions]
    public class Promo : BaseObject
    {
        public Promo(Session session) : base(session) { }

        private string _PromoCode;
        private string _Description;
        private DateTime _StartDate;
        private DateTime _EndDate;
        private WorkflowStatus _Status;

        public string PromoCode
        {
            get { return _PromoCode; }
            set { SetPropertyValue<string>("PromoCode", ref _PromoCode, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetPropertyValue<string>("Description", ref _Description, value); }
        }

        public DateTime StartDate
        {
            get { return _StartDate; }
            set { SetPropertyValue<DateTime>("StartDate", ref _StartDate, value); }
        }

        public DateTime EndDate
        {
            get { return _EndDate; }
            set { SetPropertyValue<DateTime>("EndDate", ref _EndDate, value); }
        }

        /// <summary>
        /// The Promo Status state machine in the updater drives this property by the name Status,
        /// so renaming it breaks that machine.
        /// </summary>
        public WorkflowStatus Status
        {
            get { return _Status; }
            set { SetPropertyValue<WorkflowStatus>("Status", ref _Status, value); }
        }

        [Association("Promo-PromoSkus"), Aggregated]
        public XPCollection<PromoSku> PromoSkus
        {
            get { return GetCollection<PromoSku>("PromoSkus"); }
        }

        /// <summary>
        /// This association is not aggregated, so removing a company here only unlinks it from the
        /// promo.
        /// </summary>
        [Association("Promo-Companies")]
        public XPCollection<Company> Companies
        {
            get { return GetCollection<Company>("Companies"); }
        }

        [Association("Promo-PromoTerms"), Aggregated]
        public XPCollection<PromoTerm> PromoTerms
        {
            get { return GetCollection<PromoTerm>("PromoTerms"); }
        }
    }
}
