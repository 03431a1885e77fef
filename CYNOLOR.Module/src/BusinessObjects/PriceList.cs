using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;

namespace CYNOLOR.Module.BusinessObjects
{
    /// <summary>
    /// Dated price list; the save rule rejects a start date after the end date.
    /// </summary>
    [DefaultClassOptions]
    [RuleCriteria("", DefaultContexts.Save, @"StartDate <= EndDate", CustomMessageTemplate = "Start Date cannot be later than End Date.")]
    public class PriceList : RootObject
    { // Inherit from a different class to provide a custom primary key, concurrency and deletion behavior, etc. (http://documentation.devexpress.com/#Xaf/CustomDocument3146).
        public PriceList(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Place your initialization code here (http://documentation.devexpress.com/#Xaf/CustomDocument2834).
        }
        string _ListName;
        DateTime _StartDate;
        DateTime _EndDate;

        /// <summary>
        /// Indexed is non-unique, so uniqueness of ListName is enforced only by the save rule.
        /// </summary>
        [RuleUniqueValue(DefaultContexts.Save), Indexed(Unique = false), Index(1), RuleRequiredField(SkipNullOrEmptyValues = false)]
        public string ListName
        {
            get
            {
                return _ListName;
            }
            set
            {
                SetPropertyValue<string>("ListName", ref _ListName, value);
            }
        }
        [RuleRequiredField(DefaultContexts.Save,SkipNullOrEmptyValues = false), ModelDefault("DisplayFormat", "d")]
        public DateTime StartDate
        {
            get
            {
                return _StartDate;
            }
            set
            {
                SetPropertyValue<DateTime>("StartDate", ref _StartDate, value);
            }
        }
        [RuleRequiredField(DefaultContexts.Save,SkipNullOrEmptyValues = false), ModelDefault("DisplayFormat", "d")]
        public DateTime EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                SetPropertyValue<DateTime>("EndDate", ref _EndDate, value);
            }
        }
        [Association("PriceList-PriceListSku")]
        [Aggregated, XafDisplayName("Price List Skus")]        
        public XPCollection<PriceListSku> PriceListSkus
        {
            get
            {
                return GetCollection<PriceListSku>("PriceListSkus");
            }
        }

        /// <summary>
        /// Returns default(KeyValuePair), with a null Sku, when nothing is found.
        /// </summary>
        public KeyValuePair<Sku, double> FindPrice(Session session, DateTime date, Sku sku)
        {
            return FindPrice(session, date, new Sku[] { sku }).FirstOrDefault();
        }

        public IEnumerable<KeyValuePair<Sku, double>> FindPrice(Session session, DateTime date, IEnumerable<Sku> skus)
        {
            // Empty or null input returns null, not an empty sequence; callers must check.
            if (skus == null || skus.Count()==0){
                return null;
            }
            ICollection<KeyValuePair<Sku, double>> result = null;

            // should not null when static or cached list is used.
            // list price can be more than sku.CustomerPrice
            // when negotiating price down because the static list might not be up to date. Static list should be reviewed regularly and submit offer price as new price list
            if (date.Year > 2000 && date >= this.StartDate && date <= this.EndDate && skus.Count() > 0) {
                // A Sku listed twice in this list, or passed twice in skus, yields one pair per
                // match.
                result = PriceListSkus.Join(skus, item => item.Sku, s => s, (item, s) => new KeyValuePair<Sku, double>(s, item.ListPrice)).ToList();
            }
            result = result ?? new List<KeyValuePair<Sku, double>>();

            // filter out cost-plus dynamic list, loss-leader static and cached list
            var q = skus.Where(c => !result.Select(r=>r.Key).Contains(c)).Distinct();
            foreach (Sku sku in q)
                result.Add(new KeyValuePair<Sku, double>(sku, sku.CustomerPrice));
            return result;
        }
    }

    [RuleCombinationOfPropertiesIsUnique(DefaultContexts.Save, "Sku, PriceList")]
    public class PriceListSku : BaseObject
    { // Inherit from a different class to provide a custom primary key, concurrency and deletion behavior, etc. (http://documentation.devexpress.com/#Xaf/CustomDocument3146).
        public PriceListSku(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Place your initialization code here (http://documentation.devexpress.com/#Xaf/CustomDocument2834).
        }

        Sku _Sku;
        PriceList _PriceList;
        double _ListPrice;

        /// <summary>
        /// DataSourceCriteria only offers active Skus; the class rule keeps a Sku unique within its
        /// price list, so the next period's list can price it again.
        /// </summary>
        [DataSourceCriteria("IsActive=1"), Index(0)]
        public Sku Sku
        {
            get { return _Sku; }
            set { SetPropertyValue<Sku>("Sku", ref _Sku, value); }
        }

        [Association("PriceList-PriceListSku"), XafDisplayName("Price List"), Index(1)]
        public PriceList PriceList
        {
            get { return _PriceList; }
            set { SetPropertyValue<PriceList>("PriceList", ref _PriceList, value); }
        }

        /// <summary>
        /// Negative prices fail validation on save; zero is allowed.
        /// </summary>
        [RuleValueComparison("", DefaultContexts.Save, ValueComparisonType.GreaterThanOrEqual, 0), Index(2)]
        public double ListPrice
        {
            get { return _ListPrice; }
            set { SetPropertyValue<double>("ListPrice", ref _ListPrice, value); }
        }
    }
}
