/*
 * Stores one trade (type, customer, SKU, date, volume and optional unit price) as a persistent XPO
 * object and provides static queries over trades. The query builders start from the never-true
 * criterion "1=0" and OR on one clause per trade type and customer/SKU pair, so missing or empty
 * inputs match no trades. The result is passed to FindTrade(session, criteria). FindValue instead
 * evaluates an aggregate formula in the database. The volume and revenue totals can also be
 * computed in memory over a trade list the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;

namespace CYNOLOR.Module.BusinessObjects {
    [DefaultClassOptions]
    public class Trade : RootObject {
        string _TradeType;
        Customer _Customer;
        Sku _Sku;
        DateTime _Date;
        double _Volume;
        double _Price;
        public Trade(Session session)
            : base(session) {
        }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        public string TradeType
        {
            get { return _TradeType; }
            // SetPropertyValue stores the value and raises XPO change notification, so the string
            // name must match the property name exactly.
            set { SetPropertyValue<string>("TradeType", ref _TradeType, value); }
        }

        [XafDisplayName("Customer Code")]
        [AllowImport]
        [Index(2)]
        public Customer Customer
        {
            get { return _Customer; }
            set { SetPropertyValue<Customer>("Customer", ref _Customer, value); }
        }

        [Index(3)]
        [AllowImport]
        [XafDisplayName("Sku Code")]
        public Sku Sku
        {
            get { return _Sku; }
            set { SetPropertyValue<Sku>("Sku", ref _Sku, value); }
        }

        [AllowImport]
        [Index(4)]
        public DateTime Date
        {
            get { return _Date; }
            set { SetPropertyValue<DateTime>("Date", ref _Date, value); }
        }

        [ToolTip("Mandatory, trade quantity")]
        [AllowImport]
        [Index(5)]
        public double Volume
        {
            get { return _Volume; }
            set { SetPropertyValue<double>("Volume", ref _Volume, value); }
        }

        [Index(6)]
        [AllowImport]
        [ToolTip("Optional, unit price")]
        public double Price
        {
            get { return _Price; }
            set { SetPropertyValue<double>("Price", ref _Price, value); }
        }

        /// <summary>
        /// Wraps the criteria in a session-bound XPCollection of Trade; the other queries in this
        /// class end here.
        /// </summary>
        public static IList<Trade> FindTrade(Session session, CriteriaOperator criteria)
        {
            return new XPCollection<Trade>(session, criteria);
        }

        public static IList<Trade> FindTradeSinceDate(Session session, IEnumerable<string> tradeTypes, DateTime date, IEnumerable<System.Tuple<Customer, Sku>> items)
        {
            // Seeding with "1=0" lets each clause be OR-ed on with |=. If no clause is added, the
            // query returns an empty collection rather than every trade.
            CriteriaOperator criteria = CriteriaOperator.Parse("1=0");
            if (tradeTypes != null && tradeTypes.Count() > 0 && items != null && items.Count() > 0)
            {
                foreach (var tradeType in tradeTypes)
                {
                    foreach (var item in items)
                    {
                        // The subquery finds the latest Date on or before the given date for the
                        // same type, customer and SKU. Only trades on that date are kept, and
                        // every trade sharing that date is returned. For 2 types and 3 pairs, 6
                        // such clauses are OR-ed.
                        criteria |= CriteriaOperator.Parse("TradeType = ? and Customer = ? and Sku = ? and Date = [<Trade>][TradeType=? and Customer=? and Sku=? and Date <=?].Max(Date)", tradeType, item.Item1, item.Item2, tradeType, item.Item1, item.Item2, date);
                    }
                }
            }
            return FindTrade(session, criteria);
        }

        public static IList<Trade> FindTradeOnDate(Session session, IEnumerable<string> tradeTypes, DateTime date, IEnumerable<System.Tuple<Customer, Sku>> items)
        {
            CriteriaOperator criteria = CriteriaOperator.Parse("1=0");
            if (tradeTypes != null && tradeTypes.Count() > 0 && items != null && items.Count() > 0)
            {
                foreach (var tradeType in tradeTypes)
                {
                    foreach (var item in items)
                    {
                        // Uses exact equality on Date, so a stored time of day must match the
                        // given date's time for a trade to be found.
                        criteria |= CriteriaOperator.Parse("TradeType = ? and Customer = ? and Sku = ? and Date = ?", tradeType, item.Item1, item.Item2, date);
                    }
                }
            }
            return FindTrade(session, criteria);
        }

        public static IList<Trade> FindTrade(Session session, IEnumerable<string> tradeTypes, DateTime fromDate, DateTime toDate, IEnumerable<System.Tuple<Customer, Sku>> items, IList<Trade> trades = null)
        {
            if (trades != null)
            {
                // When a list is given, the session is not queried. The list is filtered in memory
                // with the same inclusive date range, and customer and SKU are matched against
                // each pair by reference equality.
                return trades.Where(c => tradeTypes.Contains(c.TradeType) && c.Date >= fromDate && c.Date <= toDate && items.Any(k => k.Item1 == c.Customer && k.Item2 == c.Sku)).ToList();
            }

            CriteriaOperator criteria = CriteriaOperator.Parse("1=0");
            if (tradeTypes != null && tradeTypes.Count() > 0 && items != null && items.Count() > 0)
            {
                foreach (var tradeType in tradeTypes)
                {
                    foreach (var item in items)
                    {
                        criteria |= CriteriaOperator.Parse("TradeType = ? and Customer = ? and Sku = ? and Date >= ? and Date <= ?", tradeType, item.Item1, item.Item2, fromDate, toDate);
                    }
                }
            }
            return FindTrade(session, criteria);
        }

        public static T FindValue<T>(Session session, string formula, IEnumerable<string> tradeTypes, DateTime fromDate, DateTime toDate, IEnumerable<System.Tuple<Customer, Sku>> items)
        {
            // With no types or pairs there is nothing to match, so the result is default(T), for
            // example 0 for numeric T.
            if (tradeTypes == null || tradeTypes.Count() == 0 || items == null || items.Count() == 0)
            {
                return default(T);
            }

            CriteriaOperator c = CriteriaOperator.Parse("Date >= ? and Date <= ?", fromDate, toDate);
            // Unlike the Find methods, this builds one criterion: an IN list over the distinct
            // trade types, AND-ed with the OR of the distinct customer/SKU pairs.
            c = GroupOperator.Combine(GroupOperatorType.And, c, new InOperator("TradeType", tradeTypes.Distinct()));
            CriteriaOperator skuCondition = CriteriaOperator.Parse("1=0");
            foreach (var item in items.Distinct())
            {
                skuCondition |= CriteriaOperator.Parse("Customer = ? and Sku = ? ", item.Item1, item.Item2);
            }
            c = GroupOperator.Combine(GroupOperatorType.And, c, skuCondition);

            // The formula is evaluated as an aggregate over the matching trades. It yields null
            // when nothing matches, which is why null is checked next.
            object o = session.Evaluate<Trade>(CriteriaOperator.Parse(formula), c);

            if (o == null)
            {
                return default(T);
            }
            // Convert.ChangeType turns the aggregate, for example a double sum, into the requested
            // type.
            return (T)Convert.ChangeType(o, typeof(T));
        }

        public static T FindVolumeTotal<T>(Session session, IEnumerable<string> tradeTypes, DateTime fromDate, DateTime toDate, IEnumerable<System.Tuple<Customer, Sku>> items, IList<Trade> trades = null)
        {
            object value;
            if (trades == null)
            {
                value = FindValue<T>(session, "Sum(Volume)", tradeTypes, fromDate, toDate, items);
            }
            else
            {
                // The in-memory sum is a double and is 0 for an empty match. Converting 2.5 + 4 =
                // 6.5 to int gives 6, because Convert rounds half to even.
                value = trades.Where(c => tradeTypes.Contains(c.TradeType) && c.Date >= fromDate && c.Date <= toDate && items.Any(k => k.Item1 == c.Customer && k.Item2 == c.Sku)).Sum(c => c.Volume);
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public static T FindPriceAvg<T>(Session session, IEnumerable<string> tradeTypes, DateTime fromDate, DateTime toDate, IEnumerable<System.Tuple<Customer, Sku>> items)
        {
            // The average is always taken from the database; unlike the totals, this method takes
            // no in-memory trade list.
            return FindValue<T>(session, "Avg(Price)", tradeTypes, fromDate, toDate, items);
        }

        public static T FindRevenueTotal<T>(Session session, IEnumerable<string> tradeTypes, DateTime fromDate, DateTime toDate, IEnumerable<System.Tuple<Customer, Sku>> items, IList<Trade> trades = null)
        {
            object value;
            if (trades == null)
            {
                value = FindValue<T>(session, "Sum(Volume * Price)", tradeTypes, fromDate, toDate, items);
            }
            else
            {
                // Revenue is volume times price per trade, so 10 at 2.5 plus 5 at 4 gives 45. A
                // trade whose price was never set holds 0 and adds nothing.
                value = trades.Where(c => tradeTypes.Contains(c.TradeType) && c.Date >= fromDate && c.Date <= toDate && items.Any(k => k.Item1 == c.Customer && k.Item2 == c.Sku)).Sum(c => c.Volume * c.Price);
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
