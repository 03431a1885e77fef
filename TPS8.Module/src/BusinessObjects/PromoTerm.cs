/*
 * Stored term line of one promotion. It names a Term and a TermScope, carries its own Value and
 * Description, and belongs to its Promo through Promo-PromoTerms.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    public class PromoTerm : BaseObject
    {
        public PromoTerm(Session session) : base(session) { }

        private Promo _Promo;
        private TermScope _Scope;
        private Term _Term;
        private double _Value;
        private string _Description;

        [Association("Promo-PromoTerms")]
        public Promo Promo
        {
            get { return _Promo; }
            set { SetPropertyValue<Promo>("Promo", ref _Promo, value); }
        }

        /// <summary>
        /// Scope is stored apart from Term.Scope, and nothing here keeps the two equal.
        /// </summary>
        public TermScope Scope
        {
            get { return _Scope; }
            set { SetPropertyValue<TermScope>("Scope", ref _Scope, value); }
        }

        public Term Term
        {
            get { return _Term; }
            set { SetPropertyValue<Term>("Term", ref _Term, value); }
        }

        /// <summary>
        /// Value starts at 0 and is not taken from Term.DefaultValue here; whatever creates the
        /// line must copy it.
        /// </summary>
        public double Value
        {
            get { return _Value; }
            set { SetPropertyValue<double>("Value", ref _Value, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetPropertyValue<string>("Description", ref _Description, value); }
        }
    }
}
