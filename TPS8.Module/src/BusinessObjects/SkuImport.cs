using DevExpress.Xpo;
using DevExpress.Data.Filtering;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Imports SKUs by code: an existing code is updated. The brand is found by name.
    /// </summary>
    public class SkuImport : ColumnImport<Sku>
    {
        public SkuImport(Session session) : base(session) { }

        [Column(0)]
        public string SkuCode { get; set; }
        [Column(1)]
        public string Description { get; set; }
        [Column(2)]
        public string BrandName { get; set; }

        public override Sku CreateObject()
        {
            Sku sku = Session.FindObject<Sku>(new BinaryOperator("SkuCode", SkuCode)) ?? new Sku(Session);
            sku.SkuCode = SkuCode;
            sku.Description = Description;
            sku.Brand = Session.FindObject<Brand>(new BinaryOperator("BrandName", BrandName));
            return sku;
        }
    }
}
