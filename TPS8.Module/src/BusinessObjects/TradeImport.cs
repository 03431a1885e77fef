/*
 * Maps pasted trade rows to new CYNOLOR Trade objects. ColumnImport sets the five column
 * properties for each row, then CreateObject builds a Trade with the subclass's TradeType and
 * finds customer and SKU by code. It never looks for an existing trade, so every row adds one.
 */
using System;
using DevExpress.Xpo;
using CYNOLOR.Module.BusinessObjects;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Imports trade rows as CYNOLOR trades of the importer's TradeType; customer and SKU are found
    /// by code, and an unknown code leaves the reference empty.
    /// </summary>
    public abstract class TradeImport : ColumnImport<Trade>
    {
        protected TradeImport(Session session) : base(session) { }

        /// <summary>
        /// Fixed for each subclass: SalesImport gives "Sales" and POSImport gives "Retail".
        /// </summary>
        protected abstract string TradeType { get; }

        [Column(0)]
        public string CustomerCode { get; set; }
        [Column(1)]
        public string SkuCode { get; set; }
        [Column(2)]
        public DateTime Date { get; set; }
        [Column(3)]
        public double Volume { get; set; }
        [Column(4)]
        public double Price { get; set; }

        public override Trade CreateObject()
        {
            // Always a new trade, so importing the same rows twice gives duplicate trades.
            Trade trade = new Trade(Session);
            trade.TradeType = TradeType;
            trade.Customer = Customer.FindObject(Session, CustomerCode);
            // The full name is needed because this namespace has its own Sku class.
            trade.Sku = CYNOLOR.Module.BusinessObjects.Sku.FindObject(Session, SkuCode);
            trade.Date = Date;
            trade.Volume = Volume;
            trade.Price = Price;
            return trade;
        }
    }

    public class SalesImport : TradeImport
    {
        public SalesImport(Session session) : base(session) { }
        protected override string TradeType { get { return "Sales"; } }
    }

    public class POSImport : TradeImport
    {
        public POSImport(Session session) : base(session) { }
        protected override string TradeType { get { return "Retail"; } }
    }
}
