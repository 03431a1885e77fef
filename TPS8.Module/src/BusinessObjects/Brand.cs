/*
 * Stored brand with a name and the SKUs linked to it through the Brand-Skus association. ToString
 * gives the name, so a brand's text is null while no name is set.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    [DefaultClassOptions]
    public class Brand : BaseObject
    {
        public Brand(Session session) : base(session) { }

        private string _BrandName;

        public string BrandName
        {
            get { return _BrandName; }
            set { SetPropertyValue<string>("BrandName", ref _BrandName, value); }
        }

        [Association("Brand-Skus")]
        public XPCollection<Sku> Skus
        {
            get { return GetCollection<Sku>("Skus"); }
        }

        public override string ToString()
        {
            return BrandName;
        }
    }
}
