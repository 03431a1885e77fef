/*
 * Stored sales channel with a name and description. Companies is the collection end of the
 * Channel-Companies association, and Company.Channel is its reference end.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// DefaultClassOptions lets XAF list the class in navigation and reports.
    /// </summary>
    [DefaultClassOptions]
    public class Channel : BaseObject
    {
        public Channel(Session session) : base(session) { }

        private string _Name;
        private string _Description;

        public string Name
        {
            get { return _Name; }
            set { SetPropertyValue<string>("Name", ref _Name, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetPropertyValue<string>("Description", ref _Description, value); }
        }

        [Association("Channel-Companies")]
        public XPCollection<Company> Companies
        {
            get { return GetCollection<Company>("Companies"); }
        }
    }
}
