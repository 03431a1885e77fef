/*
 * Stores one product. Each setter goes through SetPropertyValue with the property's own name so
 * XPO tracks the change, and Brand is the single end of the Brand-Skus association.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Product of a brand; Status is driven by the "Sku Status" state machine.
    /// </summary>
    [DefaultClassOptions]
    public class Sku : BaseObject
    {
        public Sku(Session session) : base(session) { }

        private string _SkuCode;
        private string _Description;
        private Brand _Brand;
        private WorkflowStatus _Status;

        public string SkuCode
        {
            get { return _SkuCode; }
            set { SetPropertyValue<string>("SkuCode", ref _SkuCode, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetPropertyValue<string>("Description", ref _Description, value); }
        }

        [Association("Brand-Skus")]
        public Brand Brand
        {
            get { return _Brand; }
            set { SetPropertyValue<Brand>("Brand", ref _Brand, value); }
        }

        /// <summary>
        /// The Sku Status state machine writes this property, and it finds it by the name Status.
        /// </summary>
        public WorkflowStatus Status
        {
            get { return _Status; }
            set { SetPropertyValue<WorkflowStatus>("Status", ref _Status, value); }
        }

        /// <summary>
        /// The code is shown wherever a SKU is listed, and it is null until SkuCode is set.
        /// </summary>
        public override string ToString()
        {
            return SkuCode;
        }
    }
}
