/*
 * Stored user with a name, an e-mail and roles. The password is kept only as a hash, in a private
 * field mapped to the StoredPassword column.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    public class User : BaseObject
    {
        public User(Session session) : base(session) { }

        private string _UserName;
        private string _Email;
        /// <summary>
        /// The Persistent attribute makes XPO store this private field, although no public property
        /// exposes it.
        /// </summary>
        [Persistent("StoredPassword")]
        private string _StoredPassword;

        public string UserName
        {
            get { return _UserName; }
            set { SetPropertyValue<string>("UserName", ref _UserName, value); }
        }

        public string Email
        {
            get { return _Email; }
            set { SetPropertyValue<string>("Email", ref _Email, value); }
        }

        [Association("User-Roles")]
        public XPCollection<Role> Roles
        {
            get { return GetCollection<Role>("Roles"); }
        }

        /// <summary>
        /// Keeps a salted SHA-256 hash of the password, never the password itself.
        /// </summary>
        public void SetPassword(string password)
        {
            using (var sha = SHA256.Create())
            {
                // The salt is the Oid as 32 hex digits with no hyphens, so one password gives a
                // different hash for each user. A check must rebuild the hash the same way: the
                // Oid text followed by the password, in UTF-8.
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Oid.ToString("N") + password));
                // Going through SetPropertyValue marks the object changed, so the hash is saved on
                // the next commit.
                SetPropertyValue<string>("StoredPassword", ref _StoredPassword, Convert.ToBase64String(hash));
            }
        }
    }
}
