/*
 * Models a promotion as an XPO persistent object whose KPI figures (counts, days, volumes,
 * revenues, costs and profit/loss) are stored in nullable fields and recomputed from its
 * aggregated PromoVol and PromoCost lines. On load, OnLoading freezes KPI updates. OnLoaded then
 * clears the stored figures and calls RefreshKPI, which lifts the freeze, fetches Sales and Retail
 * trades for the dates and customer/sku pairs into TradeCache, runs UpdateKPI and drops the cache.
 * UpdateKPI recomputes every figure in a fixed order, raises change notifications and fires
 * KPIChanged. A KPI getter fills a null figure lazily, and changing StartDate, EndDate or
 * PriceList reruns UpdateKPI.
 */
using System.Linq; 
using System.Collections.Generic;

using System;
using System.Collections.ObjectModel;

using DevExpress.Xpo;
using DevExpress.Xpo.DB;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;

using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;

namespace CYNOLOR.Module.BusinessObjects
{
    /// <summary>
    /// Saving fails when StartDate is after EndDate, which also keeps PromotionDays at one or more
    /// for saved records.
    /// </summary>
    [DefaultClassOptions]
    [RuleCriteria("", DefaultContexts.Save, "StartDate <= EndDate", CustomMessageTemplate = "Start Date cannot be later than End Date.")]
    [XafDefaultProperty("PromoCode")]
    [XafDisplayName("Promotion")]
    public class Promo : RootObject
    {
        public Promo(Session session) : base(session) { }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        /// <summary>
        /// Sets FreezeKPI before the base loading runs, so any Update method reached while fields
        /// are filled returns early and leaves the stored figures as read.
        /// </summary>
        protected override void OnLoading() {
            FreezeKPI = true;
            base.OnLoading();
        }
        /// <summary>
        /// Clears the stored figures before RefreshKPI, so any figure it does not recompute is
        /// refilled lazily by its getter rather than showing the persisted value; RefreshKPI also
        /// lifts the freeze set in OnLoading.
        /// </summary>
        protected override void OnLoaded() {
            Reset();
            RefreshKPI();
            base.OnLoaded();
        }
        /// <summary>
        /// Null is the not-computed marker every KPI getter checks, so setting all nine fields back
        /// to null forces the next read of each to recompute.
        /// </summary>
        private void Reset() {
            _CustomerCount   = null;
            _SkuCount        = null;
            _PromoDays       = null;
            _PromotionVolume = null;
            _PromotionRevenue = null;
            _SalesVolume     = null;
            _SalesRevenue    = null;
            _CostTotal       = null;
            _PL              = null;
        }

        #region VirtualProperties
        /// <summary>
        /// The index is non-unique, so uniqueness rests on the save-time validation rule alone.
        /// </summary>
        [XafDisplayName("Promotion Code")]
        [Indexed(Unique = false)]
        [RuleUniqueValue(DefaultContexts.Save)]
        [RuleRequiredField(DefaultContexts.Save, SkipNullOrEmptyValues = false)]
        public string PromoCode {
            get { return _PromoCode; }
            set { SetPropertyValue("PromoCode", ref _PromoCode, value); }
        }
        public string Description {
            get { return _Description; }
            set { SetPropertyValue("Description", ref _Description, value); }
        }

        /// <summary>
        /// Either date setter calls UpdateKPI only when SetPropertyValue reports a real change;
        /// this recomputes PromotionDays and the other figures but makes no trade lookup, which in
        /// this class only RefreshKPI does.
        /// </summary>
        [RuleRequiredField(DefaultContexts.Save, SkipNullOrEmptyValues = false)]
        public DateTime StartDate {
            get { return _StartDate; }
            set {
                if(SetPropertyValue("StartDate", ref _StartDate, value)) {
                    UpdateKPI(true);
                }
            }
        }
        [RuleRequiredField(DefaultContexts.Save, SkipNullOrEmptyValues = false)]
        public DateTime EndDate {
            get { return _EndDate; }
            set {
                if(SetPropertyValue("EndDate", ref _EndDate, value)) {
                    UpdateKPI(true);
                }
            }
        }
        /// <summary>
        /// Store dates are kept as entered and take no part in PromotionDays or the trade lookup.
        /// </summary>
        public DateTime StoreStartDate {
            get { return _StoreStartDate; }
            set { SetPropertyValue("StoreStartDate", ref _StoreStartDate, value); }
        }
        public DateTime StoreEndDate {
            get { return _StoreEndDate; }
            set { SetPropertyValue("StoreEndDate", ref _StoreEndDate, value); }
        }

        public string Tag {
            get { return _Tag; }
            set { SetPropertyValue("Tag", ref _Tag, value); }
        }
        /// <summary>
        /// A changed price list reruns UpdateKPI, as the date setters do.
        /// </summary>
        public PriceList PriceList {
            get { return _PriceList; }
            set {
                if(SetPropertyValue("PriceList", ref _PriceList, value)) {
                    UpdateKPI(true);
                }
            }
        }

        /// <summary>
        /// Aggregated, so the lines are owned by and deleted with this promotion; every count,
        /// volume and revenue figure is derived from this collection.
        /// </summary>
        [Aggregated]
        [Association("Promo-PromoVol")]
        [DisplayName("Promotion Volumes")]
        [VisibleInDetailView(true)]
        public XPCollection<PromoVol> PromoVols { get { return GetCollection<PromoVol>("PromoVols"); } }

        [Aggregated]
        [Association("Promo-PromoFiles")]
        public XPCollection<PromoFile> Files { get { return GetCollection<PromoFile>("Files"); } }

        /// <summary>
        /// Source of CostTotal, which sums each line's own UpdateCostTotal result.
        /// </summary>
        [Aggregated]
        [Association("Promo-PromoCosts")]
        [DisplayName("Promotion Costs")]
        [VisibleInDetailView(true)]
        public XPCollection<PromoCost> PromoCosts { get { return GetCollection<PromoCost>("PromoCosts"); } }

        /// <summary>
        /// While true, every Update method and RaiseAllChangedEvent return at once. It is set in
        /// OnLoading, cleared only in RefreshKPI, and never saved.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public bool FreezeKPI { get; set; }
        #endregion 

        #region ReadOnlyProperties
        /// <summary>
        /// Distinct customers across the lines, built anew on each read; grouping uses the Customer
        /// objects themselves, and unlike CustomerCount a line without a customer contributes a
        /// null entry.
        /// </summary>
        [XafDisplayName("Customer Details")]
        public ReadOnlyCollection<Customer> Customers { get { return new ReadOnlyCollection<Customer>(PromoVols.GroupBy(c => c.Customer, (key, group) => key).ToList()); } }

        /// <summary>
        /// Same pattern as Customers, over each line's Sku.
        /// </summary>
        [XafDisplayName("Sku Details")]
        public ReadOnlyCollection<Sku> Skus { get { return new ReadOnlyCollection<Sku>(PromoVols.GroupBy(c => c.Sku, (key, group) => key).ToList()); } }

        /// <summary>
        /// Each KPI getter computes its figure only when the stored value is null and the object is
        /// neither loading nor saving, passing false so a read raises no change event; otherwise it
        /// returns the stored value, which may still be null.
        /// </summary>
        [PersistentAlias("_CustomerCount")]
        [ToolTip("Number of Customers")]
        public int? CustomerCount { get { if(!IsLoading && !IsSaving && (_CustomerCount == null)) UpdateCustomerCount(false); return _CustomerCount; } }

        [ToolTip("Number of Skus")]
        [PersistentAlias("_SkuCount")]
        public int? SkuCount { get { if(!IsLoading && !IsSaving && (_SkuCount == null)) UpdateSkuCount(false);   return _SkuCount; } }

        [PersistentAlias("_PromoDays")]
        [ToolTip("Number of Promotion Days")]
        public int? PromotionDays { get { if(!IsLoading && !IsSaving && (_PromoDays == null)) UpdatePromoDays(false); return _PromoDays; } }

        [PersistentAlias("_PromotionVolume")]
        [ToolTip("Sum of all Skus Promotion Volumes.")]
        public double? PromotionVolume { get { if(!IsLoading && !IsSaving && (_PromotionVolume == null)) UpdatePromotionVolume(false); return _PromotionVolume; } }

        [PersistentAlias("_SalesVolume")]
        [ToolTip("Trade Volume of all Skus during Promotion Period")]
        public double? SalesVolume { get { if(!IsLoading && !IsSaving && (_SalesVolume == null)) UpdateSalesVolume(false); return _SalesVolume; } }

        [PersistentAlias("_SalesRevenue")]
        [ToolTip("Trade Revenue of all skus during Promotion Period")]
        public double? SalesRevenue { get { if(!IsLoading && !IsSaving && (_SalesRevenue == null)) UpdateSalesRevenue(false); return _SalesRevenue; } }

        [PersistentAlias("_PromotionRevenue")]
        [ToolTip("Sum of (Uplift - CANN - PPD) * (Standard Price or Listed Price)")]
        [XafDisplayName("Promotion Gross Revenue")]
        public double? PromotionRevenue { get { if(!IsLoading && !IsSaving && (_PromotionRevenue == null)) UpdatePromotionRevenue(false); return _PromotionRevenue; } }

        [PersistentAlias("_CostTotal")]
        [ToolTip("Sum of all fixed expenses, discounts and rebates.")]
        public double? CostTotal { get { if(!IsLoading && !IsSaving && (_CostTotal == null)) UpdateCostTotal(false); return _CostTotal; } }

        /// <summary>
        /// Difference of the stored revenue and cost figures, e.g. revenue 1500 and costs 400 give
        /// 1100.
        /// </summary>
        [PersistentAlias("_PL")]
        [XafDisplayName("Profit / Loss")]
        [ToolTip("Profit/Loss = Promotion Revenue - Cost Total")]
        public double? PL { get { if(!IsLoading && !IsSaving && (_PL == null)) UpdatePL(false); return _PL; } }
        #endregion ReadOnlyProperties

        /// <summary>
        /// TradeCache holds the looked-up trades only for the duration of the UpdateKPI call below
        /// and is null again afterwards.
        /// </summary>
        public void RefreshKPI()
        {
            // Lifted first, otherwise every Update method reached through UpdateKPI would return
            // early.
            FreezeKPI = false;

            TradeCache = TradeCache ?? new List<Trade>();
            TradeCache.Clear();
            // The distinct customer/sku pairs from CustomerSku narrow the lookup along with the
            // two trade types and the promotion dates.
            TradeCache = Trade.FindTrade(Session, new[] { "Sales", "Retail" }, StartDate, EndDate, CustomerSku);

            UpdateKPI(true);

            // Later UpdateKPI calls, such as those from the date setters, therefore run with no
            // cache.
            TradeCache = null;
        }

        /// <summary>
        /// Fired at the end of every UpdateKPI, even when loading, saving or FreezeKPI kept the
        /// figures from being recomputed.
        /// </summary>
        public event PromoKPI_ChangedEventHandler KPIChanged;

        /// <summary>
        /// Order matters: PromotionRevenue and CostTotal are recomputed before UpdatePL, which
        /// reuses their stored values and recomputes them only when null, so running it earlier
        /// would subtract stale figures. While loading or saving nothing is recomputed, but
        /// notifications and KPIChanged still go out.
        /// </summary>
        private void UpdateKPI(bool forceChangeEvents)
        {
            if(!IsLoading && !IsSaving)
            {
                UpdateCustomerCount(forceChangeEvents);
                UpdateSkuCount(forceChangeEvents);
                UpdatePromoDays(forceChangeEvents);
                UpdatePromotionVolume(forceChangeEvents);
                UpdatePromotionRevenue(forceChangeEvents);
                UpdateSalesVolume(true);   //CACHE SET, UPDATED KPI REQUIRED
                UpdateSalesRevenue(true);  //CACHE SET, UPDATED KPI REQUIRED
                UpdateCostTotal(forceChangeEvents);
                UpdatePL(forceChangeEvents);
            }
            RaiseAllChangedEvent();
            if (KPIChanged != null)
                this.KPIChanged(this, EventArgs.Empty);
        }

        #region UpdateKPIMethods
        /// <summary>
        /// Counts distinct customer Oids among lines that have a customer, e.g. lines for A, A, B
        /// and one with none give 2. Distinct over the groups changes nothing, since each Oid
        /// yields one group; no lines give 0.
        /// </summary>
        public void UpdateCustomerCount(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _CustomerCount;
            _CustomerCount = PromoVols.Where(c => c.Customer != null).GroupBy(c => c.Customer.Oid).Distinct().Count(); 

            if(forceChangeEvents)
                OnChanged("CustomerCount", oldValue, _CustomerCount);
        }
        /// <summary>
        /// Same counting as UpdateCustomerCount, keyed on the Sku Oid.
        /// </summary>
        public void UpdateSkuCount(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _SkuCount;
            _SkuCount = PromoVols.Where(c => c.Sku != null).GroupBy(c => c.Sku.Oid).Distinct().Count(); 

            if(forceChangeEvents)
                OnChanged("SkuCount", oldValue, _SkuCount);
        }
        /// <summary>
        /// Inclusive day count: fractional TotalDays is truncated, then one added. Start at
        /// midnight and end two days later at midnight give 2 + 1 = 3; ending at noon that day
        /// gives 2.5, truncated to 2, still 3; equal dates give 1.
        /// </summary>
        public void UpdatePromoDays(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _PromoDays;
            _PromoDays = (int)(EndDate - StartDate).TotalDays + 1;

            if(forceChangeEvents)
                OnChanged("PromotionDays", oldValue, _PromoDays);
        }
        /// <summary>
        /// Sums what each line's UpdatePromotionVolume returns, always passing true to the line
        /// whatever this call's flag; no lines give 0.
        /// </summary>
        public void UpdatePromotionVolume(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _PromotionVolume;
            _PromotionVolume = PromoVols.Sum(c => c.UpdatePromotionVolume(true));

            if(forceChangeEvents)
                OnChanged("PromotionVolume", oldValue, _PromotionVolume);
        }
        /// <summary>
        /// Summed from the lines in the same way as PromotionVolume.
        /// </summary>
        public void UpdatePromotionRevenue(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _PromotionRevenue;
            _PromotionRevenue = PromoVols.Sum(c => c.UpdatePromotionRevenue(true));

            if(forceChangeEvents)
                OnChanged("PromotionRevenue", oldValue, _PromotionRevenue);

        }

        /// <summary>
        /// UpdateKPI always calls this and UpdateSalesRevenue with true, so they raise change
        /// events even when the caller passed false.
        /// </summary>
        public void UpdateSalesVolume(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _SalesVolume;
            _SalesVolume = PromoVols.Sum(c => c.UpdateSalesVolume(true));

            if(forceChangeEvents)
                OnChanged("SalesVolume", oldValue, _SalesVolume);
        }
        public void UpdateSalesRevenue(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _SalesRevenue;
            _SalesRevenue = PromoVols.Sum(c => c.UpdateSalesRevenue(true));

            if(forceChangeEvents)
                OnChanged("SalesRevenue", oldValue, _SalesRevenue);
        }

        /// <summary>
        /// Unlike the PromoVol sums, this passes the caller's flag on to each cost line.
        /// </summary>
        public void UpdateCostTotal(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _CostTotal;
            _CostTotal = PromoCosts.Sum(c => c.UpdateCostTotal(forceChangeEvents));

            if(forceChangeEvents)
                OnChanged("CostTotal", oldValue, _CostTotal);
        }

        /// <summary>
        /// A null input is computed first, so a lazy read of PL alone still yields a figure; inputs
        /// already set are used as stored.
        /// </summary>
        public void UpdatePL(bool forceChangeEvents)
        {
            if(FreezeKPI)
                return;

            var oldValue = _PL;
            if(_PromotionRevenue == null)
                UpdatePromotionRevenue(forceChangeEvents);
            if(_CostTotal == null)
                UpdateCostTotal(forceChangeEvents);
            _PL = _PromotionRevenue - _CostTotal;

            if(forceChangeEvents)
                OnChanged("PL", oldValue, _PL);
        }
        #endregion

        /// <summary>
        /// Notifies bound views to re-read Skus and Customers, which are rebuilt on each read, and
        /// PromoCosts.
        /// </summary>
        public void RaiseAllChangedEvent()
        {
            if(FreezeKPI)
                return;

            base.RaisePropertyChangedEvent("Skus");
            base.RaisePropertyChangedEvent("Customers");
            base.RaisePropertyChangedEvent("PromoCosts");
        }

        /// <summary>
        /// Set only inside RefreshKPI in this class; neither saved nor shown.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public IList<Trade> TradeCache { get; set; }

        /// <summary>
        /// One entry per distinct customer/sku pair across the lines, compared through
        /// CustomerSkuKey; the query is deferred, so it runs again each time it is enumerated.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public IEnumerable<Tuple<Customer, Sku>> CustomerSku
        {
            get
            {
                // Lines are grouped by their customer and sku pair, and each pair is then passed
                // once to Trade.FindTrade in RefreshKPI.
                var tuples = from p in PromoVols
                             group p by new CustomerSkuKey<Customer, Sku>(p.Customer, p.Sku) into g select new Tuple<Customer, Sku>(g.Key.Customer, g.Key.Sku);
                return tuples;
            }
        }

#region Fields
        /// <summary>
        /// Stored KPI fields: null means not yet computed. Each maps to its own column, with _PL
        /// stored under Profit/Loss.
        /// </summary>
        [Persistent("CustomerCount")]
        private int? _CustomerCount = null;
        [Persistent("SkuCount")]
        private int? _SkuCount = null;
        [Persistent("CostTotal")]
        private double? _CostTotal = null;

        private string _PromoCode;
        private string _Description;
        private DateTime _StartDate;
        private DateTime _EndDate;
        private DateTime _StoreStartDate;
        private DateTime _StoreEndDate;
        private string _Tag;
        private PriceList _PriceList;

        [Persistent("PromotionDays")]
        private int? _PromoDays;
        [Persistent("PromotionVolume")]
        private double? _PromotionVolume;
        [Persistent("SalesVolume")]
        private double? _SalesVolume;
        [Persistent("SalesRevenue")]
        private double? _SalesRevenue;
        [Persistent("PromotionRevenue")]
        private double? _PromotionRevenue;
        [Persistent("Profit/Loss")]
        private double? _PL;
#endregion

        /// <summary>
        /// Composite grouping key with value equality over its two members, so lines with the same
        /// customer and sku fall into one group.
        /// </summary>
        public class CustomerSkuKey<C, S>
        {
            public C Customer { get; set; }
            public S Sku { get; set; }
            public CustomerSkuKey(C customer, S sku)
            {
                Customer = customer; Sku = sku;
            }
            /// <summary>
            /// The static object.Equals on each member makes two null members equal and otherwise
            /// defers to the members' own Equals.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as CustomerSkuKey<C, S>;
                return other != null && Equals(Customer, other.Customer) && Equals(Sku, other.Sku);
            }
            /// <summary>
            /// XOR of the member hashes with 0 for null, so equal keys always hash alike;
            /// collisions only cost an extra Equals check.
            /// </summary>
            public override int GetHashCode()
            {
                return (Customer == null ? 0 : Customer.GetHashCode()) ^ (Sku == null ? 0 : Sku.GetHashCode());
            }
        }
    }
}
