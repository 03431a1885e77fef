/*
 * Works out one cost line of a promotion. The Value text of the CostType lookup picks a formula,
 * which applies the entered Value to a base taken from the promotion: its customer count, day
 * count, planned volume, price list or trade totals. The result is stored as Total, with a Remark
 * that shows the base used. Total is cleared on load unless the promotion freezes KPIs, and it is
 * rebuilt the first time it is read. The CostType, Value and Promo setters recompute the line,
 * then the promotion's cost total and P&L.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using System.Linq;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
namespace CYNOLOR.Module.BusinessObjects {
    public class PromoCost : BaseObject {
        Promo _Promo;
        Lookup _CostType;
        string _Description;
        double _Value;
        /// <summary>
        /// Read-only; only UpdateCostTotal sets the value, and the alias maps it onto the stored
        /// _Total field.
        /// </summary>
        [PersistentAlias("_Total")]
        public double? Total
        {
            get
            {
                // A null cache means nothing has been calculated since load or reset. While KPIs
                // are frozen, the stored value is returned as it is.
                if (!_Total.HasValue && !_Promo.FreezeKPI)
                    UpdateCostTotal(false);    
                return _Total;
            }
        }
        [PersistentAlias("_Remark")]
        public string Remark
        {
            get
            {
                return _Remark;
            }
        }
        
        public PromoCost(Session session)
            : base(session) {
        }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        protected override void OnLoaded()
        {
            // Dropping the loaded total forces a fresh calculation against current trade and price
            // data on first access; while KPIs are frozen the stored total is kept.
            if (_Promo == null || !_Promo.FreezeKPI)
                Reset();
            base.OnLoaded();
        }
        /// <summary>
        /// Only the total is cleared; Remark keeps its loaded text until the next calculation
        /// rewrites it.
        /// </summary>
        private void Reset()
        {
            this._Total = null;
        }
        /// <summary>
        /// The data source criteria offer only lookups of category 'Promotion Cost Type', whose
        /// Value strings are the labels matched by the switch in UpdateCostTotal.
        /// </summary>
        [ImmediatePostData]
        [RuleRequiredField(DefaultContexts.Save, SkipNullOrEmptyValues=false)]
        [DataSourceCriteria("Category = 'Promotion Cost Type'")]
        [Index(0)]
        public Lookup CostType {
            get { return _CostType; }
            set
            {
                SetPropertyValue<Lookup>("CostType", ref _CostType, value);
                // Skipped while XPO fills or writes the object, when no promotion is attached, or
                // when KPIs are frozen.
                if (!IsLoading && !IsSaving && this._Promo != null && !this.Promo.FreezeKPI)
                {
                    this.UpdateCostTotal(true);
                    this._Promo.UpdateCostTotal(true);
                    this._Promo.UpdatePL(true);
                }
            }
        }
         [Association("Promo-PromoCosts")]
        [XafDisplayName("Promotion")]
        public Promo Promo {
            get { return _Promo; }
            set
            {
                Promo old = this._Promo;
                SetPropertyValue<Promo>("Promo", ref _Promo, value);
                // When the line moves between promotions, the previous promotion and the new one
                // are both refreshed; if there was none, only the new one.
                if (!IsLoading && !IsSaving && old!=_Promo)
                {
                    // With no previous promotion, old takes the new one, so the first block
                    // refreshes it and the second is skipped because old now equals _Promo. When
                    // the line is taken off a promotion, _Promo is null and only the old one is
                    // refreshed.
                    old = old ?? _Promo;
                    if (!old.FreezeKPI)
                    {
                        old.UpdateCostTotal(true);
                        old.UpdatePL(true);
                    }
                    if (old != _Promo && _Promo != null && !_Promo.FreezeKPI)
                    {
                        _Promo.UpdateCostTotal(true);
                        _Promo.UpdatePL(true);
                    }
                }
            }
        }
        public string Description {
            get { return _Description; }
            set { SetPropertyValue<string>("Description", ref _Description, value); }
        }
        /// <summary>
        /// Its unit depends on the cost type: an amount for the fixed and per-volume types, and a
        /// percentage, divided by 100, for the percent types.
        /// </summary>
        [ImmediatePostData]
        public double Value {
            get { return _Value; }
            set
            {
                SetPropertyValue<double>("Value", ref _Value, value);
                if (!IsLoading && !IsSaving && this._Promo != null && !_Promo.FreezeKPI)
                {
                    this.UpdateCostTotal(true);
                    this._Promo.UpdateCostTotal(true);
                    this._Promo.UpdatePL(true);
                }
            }
        }

        [Persistent("Total")]
        private double? _Total;
        [Persistent("Remark")]
        private string _Remark;
        /// <summary>
        /// Both Total and Remark are reset first, so a null or unrecognised cost type leaves Total
        /// at 0 and Remark empty.
        /// </summary>
        public double UpdateCostTotal(bool forceChangeEvents)
        {

            double? retail;
            double? sales;
            _Total = 0;
            _Remark = string.Empty;
            if (CostType != null)
            {
                switch (CostType.Value)
                {
                    case "Fix Amount per Promotion":
                        this._Total = this._Value;
                        this._Remark = string.Format("Amount per Promotion: {0}",this._Total);
                        break;
                    // Example: Value 50 with a customer count of 4 gives Total 200 and Remark
                    // 'Customer Count: 4'. The per-day case below works the same way with the day
                    // count.
                    case "Fix Amount per Customer":
                        _Total = _Value * _Promo.CustomerCount.Value;
                        _Remark = string.Format("Customer Count: {0}", _Promo.CustomerCount.Value);
                        break;
                    case "Fix Amount per Promotion Day":
                        _Total = _Value * _Promo.PromotionDays.Value;
                        _Remark = string.Format("Promotion Days: {0}", _Promo.PromotionDays.Value);
                        break;
                    // Example: 0.2 per unit on a planned volume of 5000 gives 1000.
                    case "Discount per Promotion Volume":
                        _Total = this._Value * _Promo.PromotionVolume;
                        this._Remark = string.Format("Promotion Volume: {0}", _Promo.PromotionVolume);
                        break;
                    case "Percent per Promotion Revenue":
                        // Prices each distinct Sku among the promotion's volume lines that have
                        // both a Sku and a Customer, using the promotion's price list at its start
                        // date.
                        var pairs = this._Promo.PriceList.FindPrice(Session,
                                          this._Promo.StartDate,
                                          this._Promo.PromoVols.Where(c => c.Sku!=null && c.Customer!=null)
                                                                         .GroupBy(c => c.Sku)
                                                                         .Select(c => c.First().Sku)
                                                              );
                        // Each volume line whose Sku got a price adds volume × price; a null
                        // volume gives null, which the nullable Sum skips. Example: price 2 on
                        // lines of 100 and 50 gives revenue 300, and Value 10 gives Total 30.
                        retail = pairs.Join(this._Promo.PromoVols,
                                            p => p.Key,
                                            v => v.Sku,
                                            (p, v) => new { UnitPrice = p.Value, Vol = v.PromotionVolume })
                                      .Sum(s => s.Vol == null ? null : s.Vol * s.UnitPrice);
                        _Total = this._Value / 100 * retail;
                        this._Remark = string.Format("Promotion Revenue: {0}", retail);
                        break;
                    case "Discount Amount Per Sales Volume":
                        // Sales trades for the promotion's customer/Sku pairs between its start
                        // and end dates, read through its trade cache. The next case sums the same
                        // trades as revenue, where Value 3 on 20000 gives 600.
                        sales = Trade.FindVolumeTotal<double>(this.Session,
                                                               new string[] { "Sales" },
                                                               this._Promo.StartDate,
                                                               this._Promo.EndDate,
                                                               this._Promo.CustomerSku,
                                                          this._Promo.TradeCache);

                        this._Total = this._Value*sales;
                        this._Remark = string.Format("Sales Volume: {0}", sales);
                        break;
                   
                    case "Discount Percent Per Sales Revenue":
                        sales = Trade.FindRevenueTotal<double>(this.Session,
                                                                new string[] { "Sales" },
                                                                this._Promo.StartDate,
                                                                this._Promo.EndDate,
                                                                this._Promo.CustomerSku,
                                                           this._Promo.TradeCache);

                        this._Total = this._Value / 100 * sales;
                        this._Remark = string.Format("Sales Revenue: {0}", sales);
                        break;
                    case "Rebate Amount per Retail Volume":
                        // The rebate cases read Retail trades instead of Sales.
                        retail = Trade.FindVolumeTotal<double>(this.Session,
                                                               new string[] { "Retail" },
                                                               this._Promo.StartDate,
                                                               this._Promo.EndDate,
                                                               this._Promo.CustomerSku,
                                                               this._Promo.TradeCache);
                        
                        this._Total = this._Value * retail;
                        this._Remark = string.Format("Retail Volume: {0}", retail);
                        break;
                    case "Rebate Amount per Sales Volume":
                        var trades = Trade.FindTrade(this.Session,
                                                               new string[] { "Retail" },
                                                               this._Promo.StartDate,
                                                               this._Promo.EndDate,
                                                               this._Promo.CustomerSku,
                                                               this._Promo.TradeCache);
                        // Each trade's volume is divided by its Sku's RetailUOM_Per_CustomerUOM.
                        // Example: 120 with a ratio of 12 counts as 10, and Value 3 then gives 30.
                        retail = trades.Sum(p => p.Volume / p.Sku.RetailUOM_Per_CustomerUOM);
                        this._Total = this._Value * retail;
                        this._Remark = string.Format("Sales Volume: {0}", retail);
                        break;
                    case "Rebate Percent Per Retail Revenue":
                    case "Rebate Percent Per Sales Revenue":
                        // The two labels share this formula, with null passed in place of the
                        // trade cache.
                        retail = Trade.FindRevenueTotal<double>(this.Session,
                                                                new string[] { "Retail" },
                                                                this._Promo.StartDate,
                                                                this._Promo.EndDate,
                                                                this._Promo.CustomerSku,
                                                                null); 
                        // _Total was set to 0 at the top, so the sum equals Value / 100 × revenue.
                        this._Total = this._Total + this._Value / 100 * retail;
                        this._Remark = string.Format("Retail Revenue: {0}", retail);
                        break;

                    // An unrecognised cost type keeps the zero total and empty remark.
                    default:
                       
                        break;
                }
            }
            // Total and Remark have no setters, so their change notifications are raised here for
            // bound views.
            this.RaisePropertyChangedEvent("Remark");
            this.RaisePropertyChangedEvent("Total");
            return _Total.Value;
        }

        

    }
}
