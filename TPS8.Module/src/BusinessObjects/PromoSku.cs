/*
 * Keeps a promoted product line's volume totals in step with its period volume rows by summing the
 * non-deleted rows of the Vols collection. OnLoaded wipes the stored totals, so each getter or
 * OnSaving calls UpdateVol for any total still null, and the values come from the rows rather than
 * from the database. UpdateVol refreshes one total chosen by VolType and always refreshes the
 * project total too, raising change events only when asked. Promo and Sku are plain persistent
 * references, and validation requires Sku.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using TPS8.Module.BusinessObjects;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Promoted product line whose volume totals are sums over its non-deleted period volume rows.
    /// Totals are stored, but they are cleared on load and worked out again when first read or saved.
    /// </summary>
    public class PromoSku : BaseObject
    {
        public PromoSku(Session session): base(session) { }

        private Promo _Promo;
        private Sku _Sku;
        /// <summary>
        /// These backing fields map to columns of the same name. Null means the total has not been
        /// summed since the object was loaded.
        /// </summary>
        [Persistent("BaseVol")]
        private double? _BaseVol;
        [Persistent("UpliftVol")]
        private double? _UpliftVol;
        [Persistent("PPDVol")]
        private double? _PPDVol;
        [Persistent("CannVol")]
        private double? _CannVol;
        [Persistent("ProjectVol")]
        private double? _ProjectVol;
        [Persistent("ActualVol")]
        private double? _ActualVol;

        [PersistentAlias("_BaseVol"), DisplayName("Base Vol"), Index(2)]
        public double? BaseVol
        {
            get 
            {
                // While XPO is loading or saving the object, the getter returns the field without
                // summing. Otherwise a null total is summed once and then cached. Sum over double?
                // never gives null, and no rows gives 0.
                if (!IsLoading && !IsSaving && !_BaseVol.HasValue)
                    UpdateVol(false, VolType.Base);
                return _BaseVol;
            }
        }

        [PersistentAlias("_UpliftVol"), DisplayName("Uplift Vol"), Index(3)]
        public double? UpliftVol
        {
            get {
                if (!IsLoading && !IsSaving && !_UpliftVol.HasValue)
                    UpdateVol(false, VolType.Uplift);
                return _UpliftVol; 
            }
        }

        [PersistentAlias("_PPDVol"), DisplayName("PPD Vol"), Index(4)]
        public double? PPDVol
        {
            get {
                if (!IsLoading && !IsSaving && !_PPDVol.HasValue)
                    UpdateVol(false, VolType.PPD);
                return _PPDVol; 
            }
        }
        [PersistentAlias("_CannVol"), Index(5)]
        public double? CannVol
        {
            get {
                if (!IsLoading && !IsSaving && !_CannVol.HasValue)
                    UpdateVol(false, VolType.Cann);
                return _CannVol;
            }
        }
        [PersistentAlias("_ProjectVol"), Index(6)]
        public double? ProjectVol
        {
            get {
                if (!IsLoading && !IsSaving && !_ProjectVol.HasValue)
                    UpdateVol(false, VolType.Project);
                return _ProjectVol;
            }
        }
        [PersistentAlias("_ActualVol"), Index(7)]
        public double? ActualVol
        {
            get {
                if (!IsLoading && !IsSaving && !_ActualVol.HasValue)
                    UpdateVol(false, VolType.Actual);
                return _ActualVol; 
            }
        }
        
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        protected override void OnLoaded()
        {
             // Clearing after the load means stored totals are never used as read. The first read
             // or the save sums the current rows instead.
             _BaseVol = null;
             _PPDVol = null;
             _UpliftVol = null;
             _ActualVol = null;
             _CannVol = null;
             _ProjectVol = null;
            base.OnLoaded();
        }

        protected override void OnSaving()
        {
            // Totals cleared on load and not read since are summed again, so the save keeps them.
            if (!_BaseVol.HasValue) UpdateVol(false, VolType.Base);
            if (!_UpliftVol.HasValue) UpdateVol(false, VolType.Uplift);
            if (!_PPDVol.HasValue) UpdateVol(false, VolType.PPD);
            if (!_CannVol.HasValue) UpdateVol(false, VolType.Cann);
            if (!_ActualVol.HasValue) UpdateVol(false, VolType.Actual);
            // Any UpdateVol call above has already refreshed _ProjectVol, so this runs only when
            // no other total was null.
            if (!_ProjectVol.HasValue) UpdateVol(false, VolType.Project);
            base.OnSaving();
        }
      
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Association("Promo-PromoSkus")]
        public Promo Promo
        {
            get { return _Promo; }
            set { SetPropertyValue<Promo>("Promo", ref _Promo, value); }
        }

        /// <summary>
        /// Validation fails while no Sku is set.
        /// </summary>
        [RuleRequiredField(SkipNullOrEmptyValues = false)]
        [Index(19)]
        public Sku Sku
        {
            get { return _Sku; }
            set { SetPropertyValue<Sku>("Sku", ref _Sku, value); }
        }      


        /// <summary>
        /// Aggregated rows belong to this object and are deleted with it. UpdateVol sums every
        /// total from them.
        /// </summary>
        [Association, Aggregated, DisplayName("Volumes")]
        public XPCollection<PromoSkuVol> Vols
        {
            get
            {
                return GetCollection<PromoSkuVol>("Vols");
            }
        }

        #region retail volume grid
        /// <summary>
        /// Reads the chosen total's old value, replaces it with the sum over non-deleted rows, then
        /// does the same for the project total. With forceChangedEvents true it notifies both
        /// changes; otherwise it only updates the fields.
        /// </summary>
        public void UpdateVol(bool forceChangedEvents, VolType volType)
        {
            double? oldValue = 0;
            double? newValue = 0;
            string propertyName = string.Empty;
            switch (volType)
            {
                case VolType.Base:
                    oldValue = this._BaseVol;
                    // Rows marked deleted are skipped and null row values are ignored. For
                    // example, non-deleted BaseVol values of 10, null and 5 plus a deleted 7 give
                    // 15.
                    newValue = Vols.Where(c => c.IsDeleted == false).Sum(c => c.BaseVol);
                    _BaseVol = newValue; propertyName = nameof(BaseVol);
                    break;
                case VolType.Uplift:
                    oldValue = this._UpliftVol;
                    newValue = Vols.Where(c => c.IsDeleted == false).Sum(c => c.UpliftVol);
                    _UpliftVol = newValue; propertyName = nameof(UpliftVol);
                    break;
                case VolType.PPD:
                    oldValue = this._PPDVol;
                    newValue = Vols.Where(c => c.IsDeleted == false).Sum(c => c.PPDVol);
                    _PPDVol = newValue; propertyName = nameof(PPDVol);

                    break;
                case VolType.Cann:
                    oldValue = this._CannVol;
                    newValue = Vols.Where(c => c.IsDeleted == false).Sum(c => c.CannVol);
                    _CannVol = newValue; propertyName = nameof(CannVol);
                    break;
                case VolType.Actual:
                    oldValue = this._ActualVol;
                    newValue = Vols.Where(c => c.IsDeleted == false).Sum(c => c.ActualVol);
                    _ActualVol = newValue; propertyName = nameof(ActualVol);
                    break;
                // VolType.Project, or any other unmatched value, leaves oldValue and newValue at 0
                // and propertyName empty. Only the project total below is refreshed.
                default:
                    break;
            }
            // The project total is recomputed on every call, whichever volType is passed.
            double? oldProjectVol = this._ProjectVol;
            double? newProjectVol = Vols.Where(c => c.IsDeleted == false).Sum(c => c.ProjectVol);
            _ProjectVol = newProjectVol; 

            // The getters and OnSaving pass false, so their refreshes raise no change
            // notification. A caller passing true gets one event for the chosen total and one for
            // ProjectVol.
            if (forceChangedEvents)
            {
                OnChanged(propertyName, oldValue, newValue);
                OnChanged("ProjectVol", oldProjectVol, newProjectVol);
            }
        }
        #endregion
    }
}
