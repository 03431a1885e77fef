using DevExpress.Xpo;
using DevExpress.Data.Filtering;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Imports brands by name; a name that exists already adds nothing.
    /// </summary>
    public class BrandImport : ColumnImport<Brand>
    {
        public BrandImport(Session session) : base(session) { }

        [Column(0)]
        public string BrandName { get; set; }

        public override Brand CreateObject()
        {
            Brand brand = Session.FindObject<Brand>(new BinaryOperator("BrandName", BrandName)) ?? new Brand(Session);
            brand.BrandName = BrandName;
            return brand;
        }
    }
}
