using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// A state's marker points at one of these; Promo.Status and Sku.Status hold it.
    /// </summary>
    [DefaultClassOptions]
    public class WorkflowStatus : BaseObject
    {
        public WorkflowStatus(Session session) : base(session) { }

        private string _Status;
        private string _Description;

        public string Status
        {
            get { return _Status; }
            set { SetPropertyValue<string>("Status", ref _Status, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetPropertyValue<string>("Description", ref _Description, value); }
        }
    }
}
