/*
 * Customer master record identified by a unique code, with a name and a type picked from Lookup
 * rows. The Index values 1 to 3 make CustomerType, CustomerCode and CustomerName the first, second
 * and third columns that ImportCustomer reads. FindObject lets imports resolve a customer from a
 * code cell.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
namespace CYNOLOR.Module.BusinessObjects {
    [DefaultClassOptions]
    public class Customer : RootObject {
        public Customer(Session session) : base(session) { }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        string _CustomerCode;
        /// <summary>
        /// Uniqueness is enforced twice: by a validation rule when saving and by a unique database
        /// index on the column.
        /// </summary>
        [RuleUniqueValue(DefaultContexts.Save)]
        [Indexed(Unique = true), Index(2), AllowImport(ImportUsageType.Allow)]
        public string CustomerCode {
            get { return _CustomerCode; }
            set { SetPropertyValue<string>("CustomerCode", ref _CustomerCode, value); }
        }

        string _CustomerName;
        [Index(3), AllowImport(ImportUsageType.Allow)]
        public string CustomerName {
            get { return _CustomerName; }
            set { SetPropertyValue<string>("CustomerName", ref _CustomerName, value); }
        }
        Lookup _CustomerType;
        [Index(1)]
        [DataSourceCriteria("Category = 'Customer Type'")]
        [AllowImport(ImportUsageType.Allow)]
        public Lookup CustomerType
        {
            get { return _CustomerType; }
            set { SetPropertyValue<Lookup>("CustomerType", ref _CustomerType, value); }
        }

        public override string ToString()
        {
            // For CustomerName "North" and CustomerCode "C01" this gives "North (C01)"; a null
            // part prints as nothing.
            return String.Format("{0} ({1})", CustomerName, CustomerCode);
        }

        public static Customer FindObject(Session session, string CustomerCode)
        {
            // Matches CustomerCode exactly and returns that customer, or null when no row has the
            // code.
            return session.FindObject<Customer>(new BinaryOperator("CustomerCode", CustomerCode));
        }
    }
}
