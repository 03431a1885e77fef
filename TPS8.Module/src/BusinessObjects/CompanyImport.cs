using DevExpress.Xpo;
using DevExpress.Data.Filtering;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Imports companies by name; a name that exists already adds nothing.
    /// </summary>
    public class CompanyImport : ColumnImport<Company>
    {
        public CompanyImport(Session session) : base(session) { }

        [Column(0)]
        public string Name { get; set; }

        public override Company CreateObject()
        {
            Company company = Session.FindObject<Company>(new BinaryOperator("Name", Name)) ?? new Company(Session);
            company.Name = Name;
            return company;
        }
    }
}
