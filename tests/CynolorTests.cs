/*
 * Exercises the CYNOLOR module against an in-memory XPO store that its updaters seed: reference
 * data, promotion figures, cost types, price lookup, trade queries, finders, importers and
 * promotion query lists. Db wraps the store in new object spaces, so reads through Db.Count or a
 * new space see only committed changes. xUnit builds a new CynolorTests instance per test, so each
 * test starts from its own seeded store. Objects created in os stay uncommitted until a test calls
 * os.CommitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYNOLOR.Module;
using CYNOLOR.Module.BusinessObjects;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Xunit;

namespace Tests
{
    static class Db
    {
        /// <summary>
        /// Each call builds its own UnitOfWork, so two spaces never share objects or uncommitted
        /// changes.
        /// </summary>
        public static XPObjectSpace Space(InMemoryDataStore store) { return new XPObjectSpace(new UnitOfWork(store)); }

        /// <summary>Runs a module's updaters on a new object space, as the application does.</summary>
        public static void Update(ModuleBase module, InMemoryDataStore store)
        {
            var os = Space(store);
            // Each updater runs its before-schema step and then its after-schema step. The single
            // commit at the end means that an exception from any updater leaves nothing committed.
            foreach (var updater in module.GetModuleUpdaters(os, new Version(0, 0)))
            {
                updater.UpdateDatabaseBeforeUpdateSchema();
                updater.UpdateDatabaseAfterUpdateSchema();
            }
            os.CommitChanges();
        }

        /// <summary>
        /// Returns a new store seeded by TPS12Module. Each call gives a separate store.
        /// </summary>
        public static InMemoryDataStore Cynolor()
        {
            var store = new InMemoryDataStore();
            Update(new TPS12Module(), store);
            return store;
        }

        /// <summary>
        /// Counts through a new space, so objects still pending in another space are not included.
        /// </summary>
        public static int Count<T>(InMemoryDataStore store) { return Space(store).GetObjects<T>().Count; }
    }

    public class CynolorTests
    {
        /// <summary>
        /// This runs once per test instance, so tests never share seeded data.
        /// </summary>
        readonly InMemoryDataStore store = Db.Cynolor();
        readonly XPObjectSpace os;
        readonly Customer whd, seven;
        readonly Sku sku5, sku1;

        /// <summary>
        /// The finders look up seeded rows by code. They return null for codes that were not
        /// seeded.
        /// </summary>
        public CynolorTests()
        {
            os = Db.Space(store);
            whd = Customer.FindObject(os.Session, "WHD");
            seven = Customer.FindObject(os.Session, "7-11");
            sku5 = Sku.FindObject(os.Session, "Yop-Original 6 Packs");
            sku1 = Sku.FindObject(os.Session, "Yop-Original XL");
        }

        /// <summary>
        /// Every promotion made here has code P1 and price list PL2015. Each tuple becomes one
        /// PromoVol dated on the start date, with Item3 as its uplift. Nothing is committed.
        /// </summary>
        Promo NewPromo(DateTime start, DateTime end, params Tuple<Customer, Sku, double>[] lines)
        {
            var promo = os.CreateObject<Promo>();
            promo.PromoCode = "P1";
            promo.PriceList = os.FindObject<PriceList>(CriteriaOperator.Parse("ListName = ?", "PL2015"));
            promo.StartDate = start;
            promo.EndDate = end;
            foreach (var line in lines)
            {
                var vol = os.CreateObject<PromoVol>();
                vol.Customer = line.Item1;
                vol.Sku = line.Item2;
                vol.Date = start;
                vol.Uplift = line.Item3;
                promo.PromoVols.Add(vol);
            }
            return promo;
        }

        /// <summary>
        /// Both ends count, so Jan1 to Jan10 is ten promotion days.
        /// </summary>
        static readonly DateTime Jan1 = new DateTime(2015, 1, 1), Jan10 = new DateTime(2015, 1, 10);
        IEnumerable<Tuple<Customer, Sku>> Pairs { get { return new[] { Tuple.Create(whd, sku5) }; } }

        [Fact]
        public void SeedingCreatesReferenceDataOnce()
        {
            // The first group of counts pins down the seed. The second update below must add no
            // rows.
            Assert.Equal(3, Db.Count<Sku>(store));
            Assert.Equal(3, Db.Count<Customer>(store));
            Assert.Equal(80, Db.Count<Trade>(store));
            Assert.Equal(2, Db.Count<PriceList>(store));
            Assert.Equal(4, Db.Count<PriceListSku>(store));
            Assert.Equal(11, Lookup.FindObjects(os.Session, Scope.sys, "Promotion Cost Type").Count);
            Assert.Equal(new[] { "Beer", "Dairy" }, Lookup.FindObjects(os.Session, Scope.pub, "Sku Category").Select(l => l.Value).OrderBy(v => v));
            var lookups = Db.Count<Lookup>(store);
            Db.Update(new TPS12Module(), store);
            Assert.Equal(lookups, Db.Count<Lookup>(store));
            Assert.Equal(3, Db.Count<Sku>(store));
            Assert.Equal(3, Db.Count<Customer>(store));
            Assert.Equal(80, Db.Count<Trade>(store));
            Assert.Equal(2, Db.Count<PriceList>(store));
        }

        [Fact]
        public void PromotionFiguresFollowLinesAndDates()
        {
            // Lines: WHD/6 Packs 100, 7-11/6 Packs 50, WHD/XL 10. That gives two distinct
            // customers and two distinct skus.
            var promo = NewPromo(Jan1, Jan10, Tuple.Create(whd, sku5, 100.0), Tuple.Create(seven, sku5, 50.0), Tuple.Create(whd, sku1, 10.0));
            var kpiChanges = 0;
            promo.KPIChanged += (s, e) => kpiChanges++;
            promo.RefreshKPI();
            Assert.True(kpiChanges > 0);
            Assert.Equal(2, promo.CustomerCount);
            Assert.Equal(2, promo.SkuCount);
            Assert.Equal(10, promo.PromotionDays);
            // Volume is 100 + 50 + 10 = 160. Revenue prices 150 units at the PL2015 price of 15.01
            // and 10 units at 15.02.
            Assert.Equal(160, promo.PromotionVolume);
            Assert.Equal(150 * 15.01 + 10 * 15.02, promo.PromotionRevenue.Value, 6);
            // Sales trades of Jan 1-10: volume i + 100 at price i for each of the three pairs.
            Assert.Equal(3 * 1055, promo.SalesVolume);
            // Per pair, volume is 101 + … + 110 = 1055 and revenue is the sum of i(i + 100) = 385
            // + 5500 = 5885.
            Assert.Equal(3 * 5885, promo.SalesRevenue);
            // Changing EndDate alone, without another RefreshKPI call, updates both the days and
            // the sales figures.
            promo.EndDate = new DateTime(2015, 1, 5);
            Assert.Equal(5, promo.PromotionDays);
            Assert.Equal(3 * (101 + 102 + 103 + 104 + 105), promo.SalesVolume);
            // The cost is attached before its type is set. A fixed per-promotion value of 300
            // becomes the whole cost total.
            var cost = os.CreateObject<PromoCost>();
            promo.PromoCosts.Add(cost);
            cost.Value = 300;
            cost.CostType = Lookup.FindObject(os.Session, Scope.sys, "Promotion Cost Type", ConditionTypes.FixPerPromotion);
            Assert.Equal(300, promo.CostTotal);
            Assert.Equal(promo.PromotionRevenue - 300, promo.PL);
            // The uplift becomes 200 + 50 + 10 = 260.
            promo.PromoVols[0].Uplift = 200;
            Assert.Equal(260, promo.PromotionVolume);
            // Moving the third line to 6 Packs leaves one distinct sku. All 260 units are then
            // priced at 15.01.
            promo.PromoVols[2].Sku = sku5;
            Assert.Equal(1, promo.SkuCount);
            Assert.Equal(260 * 15.01, promo.PromotionRevenue.Value, 6);
        }

        [Fact]
        public void FiguresAreRecomputedWhenACommittedPromotionIsLoaded()
        {
            NewPromo(Jan1, Jan10, Tuple.Create(whd, sku5, 100.0));
            // The committed promotion is later read back through a space that never held it in
            // memory.
            os.CommitChanges();
            // A trade added later counts when the promotion is loaded again.
            var other = Db.Space(store);
            var trade = other.CreateObject<Trade>();
            trade.TradeType = "Sales";
            trade.Customer = Customer.FindObject(other.Session, "WHD");
            trade.Sku = Sku.FindObject(other.Session, "Yop-Original 6 Packs");
            trade.Date = new DateTime(2015, 1, 3);
            trade.Volume = 45;
            trade.Price = 2;
            other.CommitChanges();
            // Sales volume is 1055 + 45 = 1100 and revenue is 5885 + 45 × 2. Both are recomputed
            // from the trades on load.
            var loaded = Db.Space(store).FindObject<Promo>(CriteriaOperator.Parse("PromoCode = 'P1'"));
            Assert.False(loaded.FreezeKPI);
            Assert.Equal(1100, loaded.SalesVolume);
            Assert.Equal(5885 + 90, loaded.SalesRevenue);
            Assert.Equal(1, loaded.CustomerCount);
            Assert.Equal(100 * 15.01, loaded.PromotionRevenue.Value, 6);
        }

        /// <summary>
        /// The promotion has two lines on 6 Packs (100 + 50 = 150 uplift, two customers, ten days).
        /// Sales per pair are 1055 units and 5885 revenue. For example, PercentPerSales 10 gives
        /// 10% of 2 × 5885, which is 2 × 588.5.
        /// </summary>
        [Theory]
        [InlineData(ConditionTypes.FixPerPromotion, 10, 10)]
        [InlineData(ConditionTypes.FixPerCustomer, 10, 20)]
        [InlineData(ConditionTypes.FixPerDay, 10, 100)]
        [InlineData(ConditionTypes.PerPromoVol, 0.5, 75)]
        [InlineData(ConditionTypes.PercentPerPromoRevenue, 10, 15.01 * 15)]
        [InlineData(ConditionTypes.PerSales, 2, 2 * 2 * 1055)]
        [InlineData(ConditionTypes.PercentPerSales, 10, 2 * 588.5)]
        [InlineData(ConditionTypes.RebatePerRetail, 2, 2 * 2 * 1055)]
        [InlineData(ConditionTypes.RebatePerSales, 2, 2 * 2 * 1055 / 6.0)]
        [InlineData(ConditionTypes.RebatePercentPerRetail, 10, 2 * 588.5)]
        [InlineData(ConditionTypes.RebatePercentPerSales, 10, 2 * 588.5)]
        public void CostLineTotalForEachConditionType(string costType, double value, double total)
        {
            var promo = NewPromo(Jan1, Jan10, Tuple.Create(whd, sku5, 100.0), Tuple.Create(seven, sku5, 50.0));
            var cost = os.CreateObject<PromoCost>();
            cost.Value = value;
            promo.PromoCosts.Add(cost);
            // The cost type is set last, after Value and the parent link. The total is then
            // checked on both the line and the promotion.
            cost.CostType = Lookup.FindObject(os.Session, Scope.sys, "Promotion Cost Type", costType);
            Assert.Equal(total, cost.Total.Value, 6);
            Assert.NotEqual(string.Empty, cost.Remark);
            Assert.Equal(total, promo.CostTotal.Value, 6);
        }

        [Fact]
        public void UnknownCostTypeGivesZero()
        {
            var promo = NewPromo(Jan1, Jan10);
            var cost = os.CreateObject<PromoCost>();
            promo.PromoCosts.Add(cost);
            cost.Value = 5;
            // With no cost type the line totals 0 and leaves Remark empty.
            Assert.Equal(0, cost.UpdateCostTotal(false));
            Assert.Equal(string.Empty, cost.Remark);
        }

        [Fact]
        public void FindPriceUsesTheListInsideItsDatesOnly()
        {
            var pl = os.FindObject<PriceList>(CriteriaOperator.Parse("ListName = ?", "PL2015"));
            // The last day in PL2015 still gets its 15.01. A date past it returns 18.0 instead.
            Assert.Equal(15.01, pl.FindPrice(os.Session, new DateTime(2015, 12, 31), sku5).Value);
            Assert.Equal(18.0, pl.FindPrice(os.Session, new DateTime(2016, 1, 1), sku5).Value);
            var sku2 = Sku.FindObject(os.Session, "Yop-Original 360ml");
            // The list overload returns prices in the order of the given skus. An empty sku array
            // gives null rather than an empty sequence.
            var prices = pl.FindPrice(os.Session, Jan1, new[] { sku1, sku2 }).ToList();
            Assert.Equal(new[] { 15.02, 7.0 }, prices.Select(p => p.Value));
            Assert.Null(pl.FindPrice(os.Session, Jan1, new Sku[0]));
        }

        [Fact]
        public void TradeFiguresFromStoreAndCache()
        {
            var sales = new[] { "Sales" };
            // The date range includes both ends, so Jan 2 to Jan 4 returns the three daily sales
            // trades.
            var trades = Trade.FindTrade(os.Session, sales, new DateTime(2015, 1, 2), new DateTime(2015, 1, 4), Pairs);
            Assert.Equal(new[] { 2, 3, 4 }, trades.Select(t => t.Date.Day).OrderBy(d => d));
            Assert.Equal(1055, Trade.FindVolumeTotal<double>(os.Session, sales, Jan1, Jan10, Pairs));
            Assert.Equal(5885, Trade.FindRevenueTotal<double>(os.Session, sales, Jan1, Jan10, Pairs));
            // The average price is (1 + … + 10) / 10 = 5.5. Max volume is 110, from Jan 10. An
            // empty pair list yields 0 rather than an exception.
            Assert.Equal(5.5, Trade.FindPriceAvg<double>(os.Session, sales, Jan1, Jan10, Pairs));
            Assert.Equal(110, Trade.FindValue<double>(os.Session, "Max(Volume)", sales, Jan1, Jan10, Pairs));
            Assert.Equal(0, Trade.FindValue<double>(os.Session, "Sum(Volume)", sales, Jan1, Jan10, new Tuple<Customer, Sku>[0]));
            // The cache holds both trade types for the pair over ten days: 20 trades. Calls given
            // the cache still filter it by type and date and reach the same totals as the store.
            var cache = Trade.FindTrade(os.Session, new[] { "Sales", "Retail" }, Jan1, Jan10, Pairs);
            Assert.Equal(20, cache.Count);
            Assert.Equal(1055, Trade.FindVolumeTotal<double>(os.Session, sales, Jan1, Jan10, Pairs, cache));
            Assert.Equal(5885, Trade.FindRevenueTotal<double>(os.Session, sales, Jan1, Jan10, Pairs, cache));
            Assert.Equal(3, Trade.FindTrade(os.Session, sales, Jan1, Jan10, Pairs, cache).Count(t => t.Date <= new DateTime(2015, 1, 3)));
            Assert.Single(Trade.FindTradeOnDate(os.Session, sales, new DateTime(2015, 1, 7), Pairs));
            // With no trade types, nothing matches.
            Assert.Empty(Trade.FindTrade(os.Session, new string[0], Jan1, Jan10, Pairs));
        }

        [Fact]
        public void FindTradeSinceDateTakesTheLatestTradeOnOrBeforeTheDate()
        {
            // Two pairs × two types give four trades. Each is the latest on or before Jan 6, and
            // all fall on Jan 6.
            var since = Trade.FindTradeSinceDate(os.Session, new[] { "Sales", "Retail" }, new DateTime(2015, 1, 6), new[] { Tuple.Create(whd, sku5), Tuple.Create(seven, sku1) });
            Assert.Equal(4, since.Count);
            Assert.All(since, t => Assert.Equal(6, t.Date.Day));
            // Any date past the data falls back to the last trade, on Jan 10. A date before the
            // first trade returns none.
            Assert.Equal(10, Trade.FindTradeSinceDate(os.Session, new[] { "Sales" }, new DateTime(2020, 1, 1), Pairs).Single().Date.Day);
            Assert.Empty(Trade.FindTradeSinceDate(os.Session, new[] { "Sales" }, new DateTime(2014, 12, 31), Pairs));
        }

        [Fact]
        public void Finders()
        {
            // ToString renders as "Name (Code)".
            Assert.Equal("Wing Hing Distributor (WHD)", whd.ToString());
            Assert.Null(Customer.FindObject(os.Session, "NONE"));
            Assert.Equal("Yoplat Original - XL (Yop-Original XL)", sku1.ToString());
            Assert.Null(Sku.FindObject(os.Session, "NONE"));
            // Brand values are public-scope lookups. Scope.any finds one by value and Scope.sys
            // does not, yet FindObjects with Scope.any returns none.
            Assert.Equal("Yoplait", Lookup.FindObject(os.Session, Scope.any, "Brand", "Yoplait").Value);
            Assert.Null(Lookup.FindObject(os.Session, Scope.sys, "Brand", "Yoplait"));
            // Ordinal ordering keeps the expected order independent of the current culture.
            Assert.Equal(new[] { "Budweiser", "Heineken", "Müller", "Yoplait" }, Lookup.FindObjects(os.Session, Scope.pub, "Brand").Select(l => l.Value).OrderBy(v => v, StringComparer.Ordinal));
            Assert.Empty(Lookup.FindObjects(os.Session, Scope.any, "Brand"));
        }

        /// <summary>
        /// pairs alternates property name and value. Each value lands at the Column index of the
        /// matching ColumnInfo. A missing or duplicated name makes Single throw, and an odd count
        /// overruns the array.
        /// </summary>
        string[] Row<T>(IObjectImport<T> import, params string[] pairs)
        {
            var row = new string[import.ColumnInfo.Count];
            for (int i = 0; i < pairs.Length; i += 2) row[import.ColumnInfo.Single(c => c.PropName == pairs[i]).Column] = pairs[i + 1];
            return row;
        }

        [Fact]
        public void ImportersCreateAndUpdate()
        {
            var customers = os.CreateObject<ImportCustomer>();
            // ColumnPosition is 1-based, while Row indexes by Column.
            Assert.Equal(new[] { "CustomerType", "CustomerCode", "CustomerName" }, customers.ColumnInfo.Select(c => c.PropName));
            Assert.Equal(new[] { 1, 2, 3 }, customers.ColumnInfo.Select(c => c.ColumnPosition));
            customers.CreateObject(new[] { "Retail", "NEW", "New Store" });
            customers.CommitChanges();

            var skus = os.CreateObject<ImportSku>();
            Assert.False(skus.ColumnInfo.Single(c => c.PropName == "SkuCode").IsOptional);
            // An existing SkuCode updates that sku in place; no second sku is added.
            skus.CreateObject(Row(skus, "SkuCode", "Yop-Original XL", "Description", "Re-imported", "Brand", "Heineken", "CustomerPrice", "8.5", "IsActive", "True"));
            // The price "x" does not parse and ends up as 0.
            skus.CreateObject(Row(skus, "SkuCode", "NEW-SKU", "Description", "New", "Brand", "Yoplait", "CustomerPrice", "x", "IsActive", "False"));
            skus.CommitChanges();

            var brands = Lookup.FindObjects(os.Session, Scope.pub, "Brand").Count;
            var lookups = os.CreateObject<ImportLookup>();
            // A new category is added. Yoplait already exists as a Brand, so the brand count stays
            // the same.
            lookups.CreateObject(Row(lookups, "Category", "Tag", "Value", "Imported"));
            lookups.CreateObject(Row(lookups, "Category", "Brand", "Value", "Yoplait"));
            lookups.CommitChanges();

            // The same row feeds the three trade importers. Each creates one trade of volume 7 at
            // price 3, so volume × price is 21.
            var row = new[] { "WHD", "Yop-Original XL", "2015-02-01", "7", "3" };
            os.CreateObject<ImportSales>().CreateObject(row);
            os.CreateObject<ImportRetail>().CreateObject(row);
            os.CreateObject<ImportForecast>().CreateObject(row);
            os.CommitChanges();

            // A new session reads only what the commits above stored.
            var check = Db.Space(store).Session;
            var customer = Customer.FindObject(check, "NEW");
            Assert.Equal("Retail", customer.CustomerType.Value);
            Assert.Equal("New Store", customer.CustomerName);
            // Three seeded skus plus NEW-SKU make 4.
            Assert.Equal(4, Db.Count<Sku>(store));
            var updated = Sku.FindObject(check, "Yop-Original XL");
            Assert.Equal("Re-imported", updated.Description);
            Assert.Equal("Heineken", updated.Brand.Value);
            Assert.Equal(8.5, updated.CustomerPrice);
            Assert.Equal(0, Sku.FindObject(check, "NEW-SKU").CustomerPrice);
            Assert.False(Sku.FindObject(check, "NEW-SKU").IsActive);
            Assert.NotNull(Lookup.FindObject(check, Scope.any, "Tag", "Imported"));
            Assert.Equal(brands, Lookup.FindObjects(check, Scope.pub, "Brand").Count);
            var imported = Trade.FindTrade(check, new[] { "Sales", "Retail", "Forecast" }, new DateTime(2015, 2, 1), new DateTime(2015, 2, 1), new[] { Tuple.Create(Customer.FindObject(check, "WHD"), updated) });
            Assert.Equal(new[] { "Forecast", "Retail", "Sales" }, imported.Select(t => t.TradeType).OrderBy(t => t));
            Assert.All(imported, t => Assert.Equal(21, t.Volume * t.Price));
        }

        [Fact]
        public void PromoQueryLists()
        {
            // P1 has two lines on WHD/6 Packs (100 and 20). NOW starts today.
            var promo = NewPromo(Jan1, Jan10, Tuple.Create(whd, sku5, 100.0), Tuple.Create(whd, sku5, 20.0), Tuple.Create(seven, sku1, 5.0));
            var current = NewPromo(DateTime.Today, DateTime.Today.AddDays(3), Tuple.Create(whd, sku1, 7.0));
            current.PromoCode = "NOW";
            os.CommitChanges();
            // Three rows: the two P1 lines on the same pair come back as one row with uplift 120,
            // plus P1 7-11/XL and NOW WHD/XL.
            var all = PromoQuery.PromoListAll(Db.Space(store).Session).Cast<PromoQuery>().ToList();
            Assert.Equal(3, all.Count);
            var first = all.Single(q => q.PromotionCode == "P1" && q.CustomerCode == "WHD");
            Assert.Equal(120, first.Uplift);
            // Only the promotion starting today is expected in the current-month list.
            var month = PromoQuery.PromoListCurrentMonth(Db.Space(store).Session).Cast<PromoQuery>().ToList();
            Assert.Equal("NOW", month.Single().PromotionCode);
        }
    }
}
