/*
 * Persistent budget record with a name, three stored amounts and an owned list of spend lines.
 * Every setter goes through SetPropertyValue, which stores the value and raises a change
 * notification, so the session tracks the edit and bound views refresh. The spend lines hang off
 * the "Budget-BudgetSpends" association, whose other end is BudgetSpend.Budget.
 */
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Utils;
namespace CYNOLOR.Module.BusinessObjects {
    /// <summary>
    /// DefaultClassOptions gives Budget a navigation item with default list and detail views.
    /// </summary>
    [DefaultClassOptions()]
    public class Budget : BaseObject { // Inherit from a different class to provide a custom primary key, concurrency and deletion behavior, etc. (http://documentation.devexpress.com/#Xaf/CustomDocument3146).
        public Budget(Session session)
            : base(session) {
        }
        public override void AfterConstruction() {
            base.AfterConstruction();
            // Place your initialization code here (http://documentation.devexpress.com/#Xaf/CustomDocument2834).
        }
        string _BudgetName;
        /// <summary>
        /// The three amounts are plain stored values; nothing in this class sums or derives them
        /// from BudgetSpends.
        /// </summary>
        double _TargetAmount;
        double _SpendAmount;
        double _SpendTargetAmount;
        public string BudgetName {
            get {
                return _BudgetName;
            }
            set {
                SetPropertyValue<string>("BudgetName", ref _BudgetName, value);
            }
        }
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
        public double SpendTargetAmount {
            get {
                return _SpendTargetAmount;
            }
            set {
                SetPropertyValue<double>("SpendTargetAmount", ref _SpendTargetAmount, value);
            }
        }
        /// <summary>
        /// Aggregated makes each BudgetSpend part of its Budget: deleting the budget deletes its
        /// spends, and they are edited inside the budget's detail view.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Budget Spends"), Aggregated, Association("Budget-BudgetSpends"), VisibleInDetailView(true)]
        public XPCollection<BudgetSpend> BudgetSpends {
            // Adding an item to this collection sets that item's Budget to this object; the
            // association name must match the one on BudgetSpend.Budget or the two sides are not
            // linked.
            get { return GetCollection<BudgetSpend>("BudgetSpends"); }
        }
    }
}
