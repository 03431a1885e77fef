/*
 * Stored default trade term with a scope, a description, a default value and a unit of measure. A
 * PromoTerm refers to it and keeps its own Value, so a later change to DefaultValue does not reach
 * existing promotion terms.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Default trade term of one scope; a promotion copies it into a PromoTerm with its own value.
    /// </summary>
    [DefaultClassOptions]
    public class Term : BaseObject
    {
        public Term(Session session) : base(session) { }

        private TermScope _Scope;
        private string _Description;
        private double _DefaultValue;
        private TermUOM _UOM;

        public TermScope Scope
        {
            get { return _Scope; }
            set { SetPropertyValue<TermScope>("Scope", ref _Scope, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetPropertyValue<string>("Description", ref _Description, value); }
        }

        /// <summary>
        /// Starts at 0 on a new term; nothing here limits its range.
        /// </summary>
        public double DefaultValue
        {
            get { return _DefaultValue; }
            set { SetPropertyValue<double>("DefaultValue", ref _DefaultValue, value); }
        }

        public TermUOM UOM
        {
            get { return _UOM; }
            set { SetPropertyValue<TermUOM>("UOM", ref _UOM, value); }
        }
    }
}
