/*
 * Stores a product as an XPO persistent object with its code, description, lookup-based
 * classification, units, prices and an active flag, and offers a search by code. Four properties
 * point to Lookup records. Each is limited in the UI to one lookup category, named by a LookupType
 * constant. The retail gross margin is not stored; it is computed from the retail price, the
 * retail units per customer unit and the customer price. New SKUs start active.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;



namespace CYNOLOR.Module.BusinessObjects
{

    [DefaultClassOptions]
    [DevExpress.ExpressApp.Model.ModelDefault("ImageName", "BO_Product")]
    public class Sku : RootObject
    {
        private string _SkuCode;
        private string _Description;
        private Lookup _Category;
        private Lookup _Brand;
        private Lookup _CustomerUOM;
        private Lookup _RetailUOM;
        private double _RetailUOM_Per_CustomerUOM;
        private double _CustomerPrice;
        private double _RetailPrice;
        private Boolean _IsActive;
        public Sku(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Runs only for newly created objects, not for ones loaded from the database, so
            // loaded SKUs keep their stored IsActive. Setting the field directly raises no change
            // notification for this default.
            _IsActive = true;
           
        }


        /// <summary>
        /// The code is required and must be unique among SKUs when saving. The database index
        /// itself is not unique, so uniqueness rests on the validation rule.
        /// </summary>
        [XafDisplayName("Sku Code")]
        [RuleRequiredField("", DefaultContexts.Save, SkipNullOrEmptyValues = false)]
        [RuleUniqueValue("", DefaultContexts.Save)]
        [Index(1)]
        [Indexed(Unique = false)]
        [AllowImport(ImportUsageType.Allow)]
        public string SkuCode
        {
            get
            {
                return this._SkuCode;
            }

            set
            {
                 SetPropertyValue("SkuCode", ref this._SkuCode, value);
            }
        }

        /// <summary>
        /// The criteria text evaluates to "Category = 'Sku Category'", so only lookups of that
        /// category are offered. Delayed defers loading the reference until the property is first
        /// read.
        /// </summary>
        [DataSourceCriteria("Category = '" + LookupType.SkuCategory + "'")]
        [Delayed]
        public Lookup Category
        {
            get
            {
                return _Category;
            }
            set
            {
                SetPropertyValue<Lookup>("Category", ref _Category, value);
            }


        }
        
        [XafDisplayName("Description")]
        [Index(2)]
        [AllowImport(ImportUsageType.Allow)]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                SetPropertyValue("Description", ref this._Description, value);
            }
        }
        
        /// <summary>
        /// Unlike the other three lookup properties, Brand is not delayed, so it loads together
        /// with the SKU.
        /// </summary>
        [DataSourceCriteria("Category = '" + LookupType.Brand + "'")]
        [AllowImport(ImportUsageType.Allow)]
        public Lookup Brand
        {
            get
            {
                return _Brand;
            }
            set
            {
                SetPropertyValue<Lookup>("Brand", ref _Brand, value);
            }


        }

        [DataSourceCriteria("Category = '" + LookupType.CustomerUOM + "'")]
        [Delayed]
        [AllowImport(ImportUsageType.Allow)]
        public Lookup CustomerUOM
        {
            get
            {
                return _CustomerUOM;
            }
            set
            {
                SetPropertyValue<Lookup>("CustomerUOM", ref _CustomerUOM, value);
            }


        }

        [DataSourceCriteria("Category = '" + LookupType.RetailUOM + "'")]
        [XafDisplayName("Retail UOM")]
        [Delayed]
        [AllowImport(ImportUsageType.Allow)]
        public Lookup RetailUOM
        {
            get
            {
                return _RetailUOM;
            }
            set
            {
                SetPropertyValue<Lookup>("RetailUOM", ref _RetailUOM, value);
            }


        }
        /// <summary>
        /// Scales RetailPrice up to one customer unit in the RetailGrossMargin formula.
        /// </summary>
        [XafDisplayName("Number of Retail UOM Per Customer UOM")]
        [AllowImport(ImportUsageType.Allow)]
        public double RetailUOM_Per_CustomerUOM
        {
            get
            {
                return _RetailUOM_Per_CustomerUOM;
            }
            set
            {

                SetPropertyValue("RetailUOM_Per_CustomerUOM", ref this._RetailUOM_Per_CustomerUOM, value);
            }
        }
        [AllowImport(ImportUsageType.Allow)]
        [ToolTip("Unit Price per Customer UOM")]
        public double CustomerPrice
        {
            get
            {
                return _CustomerPrice;
            }
            set
            {

                SetPropertyValue("CustomerPrice", ref this._CustomerPrice, value);



            }
        }
        [AllowImport(ImportUsageType.Allow)]
        [ToolTip("Unit Price per Retail UOM")]
        public double RetailPrice
        {
            get
            {
                return _RetailPrice;
            }
            set
            {

                SetPropertyValue("RetailPrice", ref this._RetailPrice, value);



            }
        }
        /// <summary>
        /// Margin of the retail value of one customer unit over its customer price. With
        /// RetailPrice 2, 12 retail units per customer unit and CustomerPrice 20, the result is (2
        /// × 12 − 20) / 20 = 0.2, shown as 20.00% by the P2 format. A retail value below the
        /// customer price gives a negative margin.
        /// </summary>
        [PersistentAlias("(RetailPrice * RetailUOM_Per_CustomerUOM - CustomerPrice) / CustomerPrice")]
        [ModelDefault("DisplayFormat", "{0:P2}")]
        public double RetailGrossMargin
        {
            get
            {
                // EvaluateAlias can return null, for example when a price is missing, and a zero
                // customer price leaves nothing to divide by. Both come back as 0, so a zero margin
                // may also mean the margin could not be computed.
                object margin = EvaluateAlias("RetailGrossMargin");
                if (margin != null && _CustomerPrice != 0)
                {
                    return (double)margin;
                }
                else
                {
                    return 0;
                }
            }
        }
        [AllowImport(ImportUsageType.Allow)]
        [XafDisplayName("Active")]
        public Boolean IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                SetPropertyValue("IsActive", ref _IsActive, value);
            }
        }

        /// <summary>
        /// Produces text such as "Cola 1L (SK001)". A null or empty description still yields "
        /// (SK001)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", Description, SkuCode);
        }
        /// <summary>
        /// Returns the SKU whose code exactly equals the given text, or null when none matches.
        /// </summary>
        public static Sku FindObject(Session session, string SkuCode)
        {
            return session.FindObject<Sku>(new BinaryOperator("SkuCode", SkuCode));
        }


    }
}
