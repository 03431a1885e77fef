/*
 * Stores a file attached to a promotion together with a description. File content handling comes
 * from FileAttachmentBase, and the Promo property is this file's end of the Promo-PromoFiles
 * association.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using DevExpress.Persistent.Validation;

namespace CYNOLOR.Module.BusinessObjects {
    public class PromoFile : FileAttachmentBase {
        public PromoFile(Session session)
            : base(session) {
        }
        /// <summary>
        /// Marked persistent so the link to the owning promotion is stored with the file.
        /// </summary>
        [PersistentAttribute]
        [Association("Promo-PromoFiles")]
        public Promo Promo {
            get { return _Promo; }
            set { SetPropertyValue<Promo>("Promo", ref _Promo, value); }
        }
        protected Promo _Promo;
        
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        /// <summary>
        /// The index sets where the description appears among the view's fields.
        /// </summary>
        [Index(1)]
        public string Description {
            get { return _Description; }
            set { SetPropertyValue<string>("Description", ref _Description, value); }
        }
        string _Description;
    }
}
