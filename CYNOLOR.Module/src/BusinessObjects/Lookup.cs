/*
 * Generic category and value entry used wherever a field picks from a fixed set, such as 'Customer
 * Type' or 'Brand'. Rows are grouped by Category and carry a Scope. FindObject fetches one row by
 * category and value, optionally restricted to a scope. FindObjects returns the rows of one scope
 * and category.
 */
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

namespace CYNOLOR.Module.BusinessObjects
{
    [DefaultClassOptions]
    [DevExpress.ExpressApp.DC.XafDefaultProperty("Value")]
    public class Lookup : RootObject
    {
        public Lookup(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        Scope _Scope;
        string _Category;
        string _Value;

        /// <summary>
        /// Scope is hidden from lookup pick lists, as is Category, so only Value appears there.
        /// </summary>
        [VisibleInLookupListView(false)]
        public Scope Scope
        {
            get { return _Scope; }
            set { SetPropertyValue<Scope>("Scope", ref _Scope, value); }
        }

        /// <summary>
        /// category of the lookup
        /// </summary>
        [VisibleInLookupListView(false), AllowImport(ImportUsageType.Allow)]
        public string Category
        {
            get { return _Category; }
            set { SetPropertyValue<string>("Category", ref _Category, value); }
        }
        /// <summary>
        /// value of the lookup
        /// </summary>
        [AllowImport(ImportUsageType.Allow)]
        public string Value
        {
            get { return _Value; }
            set { SetPropertyValue<string>("Value", ref _Value, value); }
        }

        public static Lookup FindObject(Session session, Scope scope, string category, string value)
        {
            Lookup lookup = null;
            // Scope.any drops the Scope test, so a value stored under any scope matches; any other
            // scope must match exactly. When several rows match, only one is returned.
            switch (scope){
                case Scope.any:
                    lookup = session.FindObject<Lookup>(CriteriaOperator.Parse("Category = ? and Value = ?", category, value));
                    break;
                default:
                    lookup = session.FindObject<Lookup>(CriteriaOperator.Parse("Category = ? and Value = ? and Scope = ?", category, value, scope));
                    break;
            }
            return lookup;
        }

        public static XPCollection<Lookup> FindObjects(Session session, Scope scope, string category)
        {
            XPCollection<Lookup> result = new XPCollection<Lookup>(session);
            // Here Scope is always compared, so passing Scope.any returns only rows stored with
            // that scope, unlike FindObject. The collection loads from the database when it is
            // first read.
            result.Criteria = CriteriaOperator.Parse("Scope = ? and Category = ?", scope, category);
            return result;
        }


    }
}
