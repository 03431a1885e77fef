/*
 * Fills the database with sample reference and trade data once the schema has been updated. The
 * after-update method builds lookups first, then SKUs, customers, trades and price lists, and each
 * group refers to objects from the groups before it. Every Create helper searches the inherited
 * ObjectSpace for a matching record and creates one only when the search finds nothing, returning
 * either the found or the new object. New objects stay pending until the caller commits, so the
 * main method commits after each group or item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.AuditTrail;
using CYNOLOR.Module.BusinessObjects;

namespace CYNOLOR.Module.DatabaseUpdate {
	public class Updater : ModuleUpdater {
		private Session session;
		public Updater(IObjectSpace objectSpace, Version currentDBVersion) :
			base(objectSpace, currentDBVersion) {
		}
		public override void UpdateDatabaseAfterUpdateSchema() {
			base.UpdateDatabaseAfterUpdateSchema();
			session = ((XPObjectSpace)ObjectSpace).Session;
            // Each value becomes a Scope.pub Lookup under its category name, and these category
            // and value strings must match the ones searched for further down.
            string[] CustomerUom = { "Case", "Carton" };
            string[] RetailUom = { "pcs", "Bottle", "Can" };

            foreach (string uom in CustomerUom) {
                CreateLookup(Scope.pub, "Customer UOM", uom);
                ObjectSpace.CommitChanges();
            }
            foreach (string uom in RetailUom) {
                CreateLookup(Scope.pub, "Retail UOM", uom);
                ObjectSpace.CommitChanges();
            }
            ObjectSpace.CommitChanges();

            // Create Sku Categories and Brands
            string[,,,] categoryBrandSkus = {
            {{{"Dairy","Yoplait","Yop-Original","Yoplat Original"},
             {"Dairy","Yoplait","Yop-Light","Yoplat Light"},
             {"Dairy","Müller","MU_VONS","Müller VONS"},
             {"Beer","Heineken","HB500","500ml Bottle"},
             {"Beer","Heineken","HC330","330ml Can"},
             {"Beer","Budweiser","B12345-XL","500ml Can"}
            }}
            };
            // The array has dimensions 1 by 1 by 6 by 4, so Length is 24 and Rank is 4, and 24 / 4
            // gives 6 iterations, one per row; only columns 0 and 1 are read here.
            for (int k = 0; k < categoryBrandSkus.Length / categoryBrandSkus.Rank; k++)
            {
                // Each row is committed, so the duplicate check inside CreateLookup sees repeated
                // names such as "Dairy" and "Heineken" from the rows before it.
                CreateLookup(Scope.pub, "Sku Category", categoryBrandSkus[0, 0, k, 0]);
                CreateLookup(Scope.pub, "Brand", categoryBrandSkus[0, 0, k, 1]);
                ObjectSpace.CommitChanges();
            }
            ObjectSpace.CommitChanges();

            // Create Customer Type

            string[] custTypes = { "WholeSales", "Retail", "On Line Sales", "Sales Reps/Agents" };
            foreach (string ct in custTypes) {
                CreateLookup(Scope.pub, "Customer Type", ct);
            }
            ObjectSpace.CommitChanges();


            //TagKeyword
            string[] keywords = { "Year2014", "X'Mas Sales", "National Promotion", "Quarter Promotion" };
            foreach (string tag in keywords) {
                CreateLookup(Scope.pub, "Tag", tag);
            }
            ObjectSpace.CommitChanges();

            // Create Sku
            var br_Yoplait = ObjectSpace.FindObject<Lookup>(CriteriaOperator.Parse(string.Format("Category = '{0}' and Value = '{1}'", "Brand", "Yoplait")));
            var cat_SkuCate_Yop = ObjectSpace.FindObject<Lookup>(CriteriaOperator.Parse(string.Format("Category = '{0}' and Value = '{1}'", "Sku Category", "Dairy")));
            var CustomerUom_Case = ObjectSpace.FindObject<Lookup>(CriteriaOperator.Parse(string.Format("Category = '{0}' and Value = '{1}'", "Customer UOM", "Case")));
            var RetailUom_Bottle = ObjectSpace.FindObject<Lookup>(CriteriaOperator.Parse(string.Format("Category = '{0}' and Value = '{1}'", "Retail UOM", "Bottle")));

            // After the two UOM lookups come the retail units per customer unit, the customer
            // price, the retail price and the active flag: here 6 bottles make one case priced
            // 18.0, and each bottle is 6.9.
            var yopOriginal6Packs = CreateSku(br_Yoplait, cat_SkuCate_Yop, "Yop-Original 6 Packs", "Yoplat Original - 6 Packs", CustomerUom_Case, RetailUom_Bottle, 6.0d, 18.0d, 6.9d, true);
            var yopOriginalXL = CreateSku(br_Yoplait, cat_SkuCate_Yop, "Yop-Original XL", "Yoplat Original - XL", CustomerUom_Case, RetailUom_Bottle, 1.0d, 7.0d, 9.9d, true);
            var yopOriginal360ml = CreateSku(br_Yoplait, cat_SkuCate_Yop, "Yop-Original 360ml", "Yoplat Original - 360ml", CustomerUom_Case, RetailUom_Bottle, 1.0d, 7.0d, 9.9d, false);
            ObjectSpace.CommitChanges();


            // CreateCustomers
            var CtWholeSales = ObjectSpace.FindObject<Lookup>(CriteriaOperator.Parse(string.Format("Category = '{0}' and Value = '{1}'", "Customer Type", "WholeSales")));
            var WHD = CreateCustomer(CtWholeSales, "WHD", "Wing Hing Distributor");
            var cust7_Eleven = CreateCustomer(CtWholeSales, "7-11", "7-Eleven");
            var cusRetail = ObjectSpace.FindObject<Lookup>(CriteriaOperator.Parse(string.Format("Category = '{0}' and Value = '{1}'", "Customer Type", "Retail")));
            var RetailStore = CreateCustomer(cusRetail, "TRS", "Thomas Retail Store");
            ObjectSpace.CommitChanges();

			// These use Scope.sys, and since CreateLookup matches on scope as well as category and
			// value, a Scope.pub lookup with the same text would not be reused.
			foreach( string conType in ConditionTypes.All ) {
				CreateLookup(Scope.sys, "Promotion Cost Type", conType );
			}
			ObjectSpace.CommitChanges();

            // Create Trade 
            for (int i = 1; i <= 10; i++) {
                foreach (string tradeType in new string[] { "Retail", "Sales" }) {
                    foreach (Customer c in new Customer[] { WHD, cust7_Eleven }) {
                        foreach(Sku sku in new Sku[]{ yopOriginal6Packs, yopOriginalXL }){
                            CreateTrade(tradeType, c, sku, new DateTime(2015, 1, i), i + 100, i);
                        }
                    }
                }
            }
            ObjectSpace.CommitChanges();

			// Each list is keyed by its name only; PL2014 prices the six-pack at 14.01 and the XL
			// at 14.02.
			CreatePriceList( "PL2014", DateTime.Parse("2014-01-01"), DateTime.Parse("2014-12-31")
				, new [] {Tuple.Create(yopOriginal6Packs, 14.01),Tuple.Create(yopOriginalXL,14.02)}
				);
			CreatePriceList( "PL2015", DateTime.Parse("2015-01-01"), DateTime.Parse("2015-12-31")
				, new [] { Tuple.Create( yopOriginal6Packs, 15.01 ), Tuple.Create( yopOriginalXL, 15.02 ) }
				);
			ObjectSpace.CommitChanges();
		}
		public override void UpdateDatabaseBeforeUpdateSchema() {
			base.UpdateDatabaseBeforeUpdateSchema();			
		}

		//Helper function
		Lookup CreateLookup(Scope scope, string category, string name) {
			// A lookup matches only when scope, value and category all agree; otherwise a new one
			// is created with those three values and left uncommitted for the caller.
			Lookup l = ObjectSpace.FindObject<Lookup>
				(
				  GroupOperator.Combine (GroupOperatorType.And
					  , new BinaryOperator("Scope", scope)
					  , new BinaryOperator("Value", name)
					  , new BinaryOperator("Category", category)
					  )
				);
			if( l == null ) {
				l = ObjectSpace.CreateObject<Lookup>();
				l.Scope = scope;
				l.Category = category;
				l.Value = name;
			}
			return l;
		}
        // Create Default Sku
        Sku CreateSku(Lookup brand, Lookup category, string skuCode, string description, Lookup customerUOM, Lookup retailUOM, double uomRate, double customerPrice, double retailPrice, bool isActive) {
            // An existing SKU with this code is returned as is, so the other arguments take effect
            // only when the SKU is first created.
            Sku sku = ObjectSpace.FindObject<Sku>(new BinaryOperator("SkuCode", skuCode));
            if (sku == null) {
                sku = ObjectSpace.CreateObject<Sku>();
                sku.SkuCode = skuCode;
                sku.Category = category;
                sku.Brand = brand;
                sku.Description = description;
                sku.CustomerUOM = customerUOM;
                sku.RetailUOM = retailUOM;
                sku.RetailUOM_Per_CustomerUOM = uomRate;
                sku.CustomerPrice = customerPrice;
                sku.RetailPrice = retailPrice;
                sku.IsActive = isActive;
            }
            return sku;
        }
        //Create Default Customer
        Customer CreateCustomer(Lookup CustomerType, string CustomerCode, string CustomerName) {
            // Customers are matched on type and code together, the values filling the two
            // placeholders in order, so the same code under another type yields a separate
            // customer.
            Customer cust = ObjectSpace.FindObject<Customer>(CriteriaOperator.Parse("CustomerType.Oid = ? and CustomerCode = ?", CustomerType.Oid, CustomerCode));
            if (cust == null) {
                cust = ObjectSpace.CreateObject<Customer>();
                cust.CustomerType = CustomerType;
                cust.CustomerCode = CustomerCode;
                cust.CustomerName = CustomerName;
            }
            return cust;
        }
        // Create Default Trade
        Trade CreateTrade(string tradeType, Customer cust, Sku sku, DateTime date, double vol, double price) {
            // A trade is identified by type, customer, SKU and date; volume and price are set only
            // on a newly created trade and never update an existing one.
            Trade trade = ObjectSpace.FindObject<Trade>(CriteriaOperator.Parse("TradeType = ? and Customer = ? and Sku = ? and Date = ?", tradeType, cust, sku, date));
            if (trade == null) {
                trade = ObjectSpace.CreateObject<Trade>();
                trade.TradeType = tradeType;
                trade.Customer = cust;
                trade.Sku = sku;
                trade.Date = date;
                trade.Volume = vol;
                trade.Price = price;
            }
            return trade;
        }

		PriceList CreatePriceList(string listName, DateTime startDate, DateTime endDate, IList<Tuple<Sku, double>> items) {
			// Items are added only when the list is new, so an existing list with this name keeps
			// its current items and dates.
			PriceList list = ObjectSpace.FindObject<PriceList>(CriteriaOperator.Parse("ListName = ?", listName));
			if( list == null ) {
				list = ObjectSpace.CreateObject<PriceList>();
				list.ListName = listName;
				list.StartDate = startDate;
				list.EndDate = endDate;
				foreach( var l in items ) {
					// Each tuple becomes one PriceListSku linked to the list through its PriceList
					// property, with Item1 as the SKU and Item2 as the list price.
					var pls = ObjectSpace.CreateObject<PriceListSku>();
					pls.PriceList = list;
					pls.Sku = l.Item1;
					pls.ListPrice = l.Item2;
				}
			}
			return list;
		}
	}
}
