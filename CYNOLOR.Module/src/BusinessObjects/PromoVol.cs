/*
 * Holds one planned volume line of a promotion for a single customer and Sku, and derives four
 * figures from it. Promotion volume is Uplift − PPD − CANN. Promotion revenue is that volume times
 * the Sku's price from the promotion's price list at its start date. Sales volume and revenue come
 * from Sales trades of this pair over the promotion's dates. The figures are cleared on load
 * unless the promotion freezes KPIs, and the getters recompute them without raising change events.
 * Setters for the inputs ask the owning promotion to refresh its totals, counts, costs and P&L.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base.General;
namespace CYNOLOR.Module.BusinessObjects {
    public class PromoVol : BaseObject {
        Promo _Promo;
        Customer _Customer;
        Sku _Sku;
        DateTime _Date;
        double _Uplift;
        double _PPD;
        double _CANN;
        double? _PromotionVolume;
        /// <summary>
        /// Stored in the PromotionRevenue column and exposed read-only through the PromotionRevenue
        /// alias.
        /// </summary>
        [Persistent("PromotionRevenue")]
        double? _PromotionRevenue;
        double? _SalesVolume;
        double? _SalesRevenue;
        
        /// <summary>
        /// Hidden from every view. It yields one customer/Sku pair, or an empty list when either is
        /// missing, and is handed to the trade lookups as their filter.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public IEnumerable<Tuple<Customer,Sku>> CustomerSku
        {
            get
            {
                var q = new List<Tuple<Customer,Sku>>();
                if (this.Customer!=null && this.Sku!=null)
                    q.Add(new Tuple<Customer, Sku>(this.Customer, this.Sku));

                return q;
            }
        }

        
        public PromoVol(Session session)
            : base(session) {
        }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        protected override void OnLoaded()
        {
            // While KPIs are frozen the stored revenue is kept.
            if (_Promo == null || !_Promo.FreezeKPI)
                Reset();
            base.OnLoaded();
        }
        /// <summary>
        /// Clears all four cached figures, including the non-persistent volume, so that each is
        /// recomputed on first read.
        /// </summary>
        private void Reset()
        {
            _SalesVolume = null;
            _SalesRevenue = null;
            _PromotionRevenue = null;
            _PromotionVolume = null;
            
        }
        

        [RuleRequiredField(SkipNullOrEmptyValues=false)]
        [Index(2)]
        public Sku Sku {
            get { return _Sku; }
            set
            {
                SetPropertyValue<Sku>("Sku", ref _Sku, value);
                // Changing the Sku changes the price, the trade matched and the Sku count, so the
                // promotion's revenue, sales, counts, costs and P&L are all refreshed.
                if (!IsLoading && !IsSaving && this._Promo!=null && !_Promo.FreezeKPI)
                {
                    _Promo.UpdatePromotionRevenue(true);
                    _Promo.UpdateSalesVolume(true);
                    _Promo.UpdateSalesRevenue(true);
                    _Promo.UpdateSkuCount(true);
                    _Promo.UpdateCostTotal(true);
                    _Promo.UpdatePL(true);
                }
            }
        }
        /// <summary>
        /// A new customer changes which trades match and the customer and Sku counts. Promotion
        /// revenue is not refreshed, because its price lookup uses only the Sku and the start date.
        /// </summary>
        [RuleRequiredField( SkipNullOrEmptyValues=false)]
        [Index(1)]
        public Customer Customer {
            get { return _Customer; }
            set
            {
                SetPropertyValue<Customer>("Customer", ref _Customer, value);
                if (!IsLoading && !IsSaving && this._Promo!=null && !_Promo.FreezeKPI)
                {
                    _Promo.UpdateSalesVolume(true);
                    _Promo.UpdateSalesRevenue(true);
                    _Promo.UpdateCustomerCount(true);
                    _Promo.UpdateSkuCount(true);
                    _Promo.UpdateCostTotal(true);
                    _Promo.UpdatePL(true);
                }
            }
        }
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Association("Promo-PromoVol")]
        [RuleRequiredField(SkipNullOrEmptyValues = false)]
        public Promo Promo {
            get { return _Promo; }
            set {
                Promo old = this._Promo;
                SetPropertyValue<Promo>("Promo", ref _Promo, value);
                if (!IsLoading && !IsSaving && old != _Promo)
                {
                    // When the line moves between promotions, the previous promotion and the new
                    // one are both refreshed, or only the new one if there was none.
                    old = old ?? _Promo;
                    if (!old.FreezeKPI)
                    { 
                         old.UpdatePromotionVolume(true);
                        old.UpdatePromotionRevenue(true);
                        old.UpdateSalesVolume(true);
                        old.UpdateSalesRevenue(true);
                        old.UpdateCustomerCount(true);
                        old.UpdateSkuCount(true);
                        old.UpdateCostTotal(true);
                        old.UpdatePL(true);
                    }
                    // A promotion that receives the line from another one gets a full RefreshKPI
                    // instead of the step-by-step updates.
                    if (old != _Promo && _Promo != null && !_Promo.FreezeKPI)
                        _Promo.RefreshKPI();
                }
            }
        }
        /// <summary>
        /// A date change refreshes only the promotion's volume and revenue totals.
        /// </summary>
        [ImmediatePostData]
        [Index(0)]
        public DateTime Date {
            get { return _Date; }
            set { 
                SetPropertyValue<DateTime>("Date", ref _Date, value);
                if (!IsLoading && !IsSaving && _Promo != null && !_Promo.FreezeKPI)
                {
                    _Promo.UpdatePromotionVolume(true);
                    _Promo.UpdatePromotionRevenue(true);
                }
            }
        }
        /// <summary>
        /// Uplift, PPD and CANN feed PromotionVolume. Each change refreshes the promotion's volume,
        /// then revenue, cost total and P&amp;L, since volume- and revenue-based cost types depend
        /// on them.
        /// </summary>
        [ImmediatePostData]
       public double Uplift {
            get { return _Uplift; }
            set
            {
                SetPropertyValue<double>("Uplift", ref _Uplift, value);
                if (!IsLoading && !IsSaving && this._Promo!=null)
                {
                    this._Promo.UpdatePromotionVolume(true);
                    this._Promo.UpdatePromotionRevenue(true);
                    this._Promo.UpdateCostTotal(true);
                    _Promo.UpdatePL(true);
                }
            }
        }
        [ImmediatePostData,XafDisplayName("Post Promotion Dip")]
        public double PPD {
            get { return _PPD; }
            set
            {
                SetPropertyValue<double>("PPD", ref _PPD, value);
                if (!IsLoading && !IsSaving && this._Promo != null)
                {
                    this._Promo.UpdatePromotionVolume(true);
                    this._Promo.UpdatePromotionRevenue(true);
                    this._Promo.UpdateCostTotal(true);
                    _Promo.UpdatePL(true);
                }
            }
        }
        [ImmediatePostData,XafDisplayName("CANN")]
        public double CANN {
            get { return _CANN; }
            set
            {
                SetPropertyValue<double>("CANN", ref _CANN, value);
                if (!IsLoading && !IsSaving && this._Promo!=null)
                {
                    this._Promo.UpdatePromotionVolume(true);
                    this._Promo.UpdatePromotionRevenue(true);
                    this._Promo.UpdateCostTotal(true);
                    _Promo.UpdatePL(true);
                }
            }
        }
        /// <summary>
        /// Not stored; it is computed on first read after load or reset, except while loading or
        /// saving, without a promotion, or with KPIs frozen.
        /// </summary>
        [ToolTip("Volume = Uplift - PPD - CANN")]
        [XafDisplayName("Volume"),NonPersistent]
        public double? PromotionVolume
        {
            get
            {
                if (!IsLoading && !IsSaving && !_PromotionVolume.HasValue && _Promo!=null && !_Promo.FreezeKPI)
                    UpdatePromotionVolume(false);
                return _PromotionVolume;
            }
        }
        [PersistentAlias("_PromotionRevenue")]
        [ToolTip("= Promotion Volume * (Standard Price or Listed Price) ")]
        public double? PromotionRevenue
        {
            get
            {
                // Unlike the other getters, this recomputes on every read once a Sku and an
                // unfrozen promotion are set, so it always reflects the current price lookup.
                if (!IsLoading && !IsSaving && _Promo!=null && this.Sku != null && _Promo!=null && !_Promo.FreezeKPI)
                    UpdatePromotionRevenue(false);
                return _PromotionRevenue;
            }
        }
        [PersistentAlias("_SalesVolume")]
        [ToolTip("Sales Volume of this Customer/Sku during Promotion Period.")]
        public double? SalesVolume
        {
            get
            {
                // Fetched from trade data on first read after load or reset, then cached until the
                // next reset or update.
                if (!IsLoading && !IsSaving && !_SalesVolume.HasValue && _Promo!=null && !_Promo.FreezeKPI)
                    UpdateSalesVolume(false);
                return _SalesVolume;
            }
        }
        [PersistentAlias("_SalesRevenue")]
        [ToolTip("= Sales Volume * (Standard Price or Listed Price) of this Customer/Sku during Promotion Period.")]
        public double? SalesRevenue
        {
            get
            {
                if (!IsLoading && !IsSaving && !_SalesRevenue.HasValue && _Promo!=null && !_Promo.FreezeKPI)
                    UpdateSalesRevenue(false);
                return _SalesRevenue;
            }
        }
        /// <summary>
        /// Does nothing while loading or saving; otherwise it sets the difference and, when asked,
        /// raises a change event with the old and new values. Example: Uplift 1000, PPD 150 and
        /// CANN 50 give 800.
        /// </summary>
        public double UpdatePromotionVolume(bool forceChangeEvents)
        {
            if (!IsLoading && !IsSaving)
            {
                double? oldValue = _PromotionVolume;
                _PromotionVolume = _Uplift - _PPD - _CANN;
                if (forceChangeEvents)
                    OnChanged("PromotionVolume", oldValue, _PromotionVolume);
            }
            return _PromotionVolume.Value;
        }
        public double UpdatePromotionRevenue(bool forceChangeEvents)
        {
            if (!IsLoading && !IsSaving && this._Promo!=null && this.Sku != null)
            {
                double? oldValue = _PromotionRevenue;
                if (this.Sku != null)
                {
                     // Reading PromotionVolume through its getter computes a missing volume first.
                     // Example: price 2.5 × volume 800 gives 2000; without a volume, the previous
                     // revenue is kept.
                     var pair =this._Promo.PriceList.FindPrice(Session, this._Promo.StartDate, this.Sku);
                    if (PromotionVolume.HasValue)
                        _PromotionRevenue = pair.Value * _PromotionVolume.Value;
                }
                if (forceChangeEvents)
                    OnChanged("PromotionRevenue", oldValue, _PromotionRevenue);
            }
            // A revenue that was never set is reported as 0.
            return _PromotionRevenue.HasValue?_PromotionRevenue.Value:0;
        }
        public double UpdateSalesVolume(bool forceChangeEvents)
        {
            if (!IsLoading && !IsSaving && _Promo != null)
            {
                double? oldValue = _SalesVolume;
                // Sums Sales trade volume for this line's customer/Sku pair between the
                // promotion's start and end dates, through the promotion's trade cache.
                _SalesVolume = Trade.FindVolumeTotal<double>(this.Session,
             new string[] { "Sales" },
             _Promo.StartDate,
             _Promo.EndDate,
             this.CustomerSku,
             _Promo.TradeCache);
                if (forceChangeEvents)
                    OnChanged("SalesVolume", oldValue, _SalesVolume);
            }
            // A null or never-computed total is reported as 0.
            return _SalesVolume.HasValue ? _SalesVolume.Value : 0;
        }
        public double UpdateSalesRevenue(bool forceChangeEvents)
        {
            if (!IsLoading && !IsSaving && _Promo != null)
            {
                double? oldValue = _SalesRevenue;
                // Same lookup as UpdateSalesVolume, totalled as revenue instead of volume.
                _SalesRevenue = Trade.FindRevenueTotal<double>(this.Session,
             new string[] { "Sales" },
             _Promo.StartDate,
             _Promo.EndDate,
             this.CustomerSku,
             _Promo.TradeCache);
                if (forceChangeEvents)
                    OnChanged("SalesRevenue", oldValue, _SalesRevenue);
            }
            return _SalesRevenue.HasValue ? _SalesRevenue.Value : 0;
        }
    }
}
