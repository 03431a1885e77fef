/*
 * Persistent spend line that belongs to one Budget and carries its own description, target and
 * spend amounts, plus a type and Guid pair naming a source record. The Budget property is the many
 * side of "Budget-BudgetSpends", so setting it moves the line into that budget's BudgetSpends
 * collection. Without DefaultClassOptions it gets no navigation item of its own and is shown
 * through the budget's aggregated collection.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace CYNOLOR.Module.BusinessObjects {
    public class BudgetSpend : BaseObject { // Inherit from a different class to provide a custom primary key, concurrency and deletion behavior, etc. (http://documentation.devexpress.com/#Xaf/CustomDocument3146).
        public BudgetSpend(Session session)
            : base(session) {
        }
        public override void AfterConstruction() {
            base.AfterConstruction();
            // Place your initialization code here (http://documentation.devexpress.com/#Xaf/CustomDocument2834).
        }
        Budget _Budget;
        string _Description;
        double _TargetAmount;
        double _SpendAmount;
        Type _SourceType;
        Guid _SourceOid;

        /// <summary>
        /// The association name ties this reference to Budget.BudgetSpends, so both sides stay in
        /// step when either one is changed.
        /// </summary>
        [DevExpress.ExpressApp.DC.XafDisplayNameAttribute("Budget")]
        [Association("Budget-BudgetSpends")]
        public Budget Budget {
            get {
                return _Budget;
            }
            set {
                SetPropertyValue<Budget>("Budget", ref _Budget, value);
            }
        }
        public string Description {
            get {
                return _Description;
            }
            set {
                SetPropertyValue<string>("Description", ref _Description, value);
            }
        }
        /// <summary>
        /// These amounts belong to the single line and are separate from the parent Budget's
        /// amounts; no code here keeps the two in step.
        /// </summary>
        public double TargetAmount {
            get {
                return _TargetAmount;
            }
            set {
                SetPropertyValue<double>("TargetAmount", ref _TargetAmount, value);
            }
        }
        public double SpendAmount {
            get {
                return _SpendAmount;
            }
            set {
                SetPropertyValue<double>("SpendAmount", ref _SpendAmount, value);
            }
        }
        /// <summary>
        /// SourceType and SourceOid are stored side by side; nothing in this class resolves them to
        /// an object or checks that they agree.
        /// </summary>
        public Type SourceType
        {
            get { return _SourceType; }
            set { SetPropertyValue<Type>("SourceType", ref _SourceType, value); }
        }

        public Guid SourceOid
        {
            get { return _SourceOid; }
            set { SetPropertyValue<Guid>("SourceOid", ref _SourceOid, value); }
        }
    }
}
