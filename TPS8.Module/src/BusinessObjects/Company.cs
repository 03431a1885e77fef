/*
 * Stored customer company named by Name. Its Channel reference and its Promos collection are ends
 * of XPO associations, which keep both sides in step.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// A customer company of one channel; promotions and companies are many-to-many.
    /// </summary>
    [DefaultClassOptions]
    public class Company : BaseObject
    {
        public Company(Session session) : base(session) { }

        private string _Name;
        private Channel _Channel;

        public string Name
        {
            get { return _Name; }
            set { SetPropertyValue<string>("Name", ref _Name, value); }
        }

        /// <summary>
        /// Setting Channel also puts the company into that channel's Companies collection, because
        /// both ends share the Channel-Companies name.
        /// </summary>
        [Association("Channel-Companies")]
        public Channel Channel
        {
            get { return _Channel; }
            set { SetPropertyValue<Channel>("Channel", ref _Channel, value); }
        }

        [Association("Promo-Companies")]
        public XPCollection<Promo> Promos
        {
            get { return GetCollection<Promo>("Promos"); }
        }

        /// <summary>
        /// The company's text is its Name, so a company with no name shows no text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
