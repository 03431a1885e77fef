/*
 * Common persistent base of Customer, Lookup and PriceList; it adds no members to BaseObject.
 */
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;

namespace CYNOLOR.Module.BusinessObjects
{
    public class RootObject : BaseObject
    {
        public RootObject(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }
}
