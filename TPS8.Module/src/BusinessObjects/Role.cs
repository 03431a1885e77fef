/*
 * Stored role with a name, an e-mail and an administrative flag. It is linked many-to-many to User
 * through User-Roles, whose other end is User.Roles.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    public class Role : BaseObject
    {
        public Role(Session session) : base(session) { }

        private string _Name;
        private string _Email;
        private bool _IsAdministrative;

        public string Name
        {
            get { return _Name; }
            set { SetPropertyValue<string>("Name", ref _Name, value); }
        }

        public string Email
        {
            get { return _Email; }
            set { SetPropertyValue<string>("Email", ref _Email, value); }
        }

        /// <summary>
        /// Only stored here; nothing in this class acts on the flag.
        /// </summary>
        public bool IsAdministrative
        {
            get { return _IsAdministrative; }
            set { SetPropertyValue<bool>("IsAdministrative", ref _IsAdministrative, value); }
        }

        [Association("User-Roles")]
        public XPCollection<User> Users
        {
            get { return GetCollection<User>("Users"); }
        }
    }
}
