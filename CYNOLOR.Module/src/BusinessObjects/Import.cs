/*
 * Maps rows of string cells onto persistent objects for the data import screens. ObjectImport<T>
 * reflects over T and over the import class for properties marked AllowImport, and orders them by
 * their Index attribute into numbered columns. CreateObject copies each cell into the matching
 * property by type conversion. Subclasses fill reference properties such as Lookup, Customer or
 * Sku by looking them up from the cell text. Some override FindObject so that an existing record
 * is updated instead of created. Nothing is saved until CommitChanges pushes the object space's
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Data;
using DevExpress.Xpo.Metadata;

namespace CYNOLOR.Module.BusinessObjects
{
    public class ColumnInfo
    {
        // ActualInfo
        public int Column { get; set; } // 0 based
        /// <summary>
        /// Column 0 is shown to the user as 1.
        /// </summary>
        public int ColumnPosition { get { return Column + 1; }  } // for user's display purposes
        public string Name { get; set; }
        public string DataType { get; set; }
        // ExpectedInfo
        public bool IsOptional { get; set; }
        public string PropName { get; set; }
    }

    public class ObjectImport<T> : BaseObject, IObjectImport<T> where T : BaseObject
    {
        /// <summary>
        /// The object space is captured once here; CreateObject creates objects in it and
        /// CommitChanges saves it.
        /// </summary>
        public ObjectImport(Session session) : base(session) { objectSpace = DevExpress.ExpressApp.Xpo.XPObjectSpace.FindObjectSpaceByObject(this); }

        DevExpress.ExpressApp.IObjectSpace objectSpace;

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        public Type TargetType { get { return typeof(T); } }

        /// <summary>
        /// Returning null makes the base CreateObject always create a new object; subclasses
        /// override it to reuse a record matched on key cells.
        /// </summary>
        public virtual T FindObject(string[] fieldValues) { return null; }

        public virtual T CreateObject(string[] fieldValues)
        {
            T obj = FindObject(fieldValues);
            if(obj == null)
                obj = objectSpace.CreateObject<T>();
            // Each cell is written to the property its column names. A failure for any column is
            // caught and leaves that property unchanged: a property T lacks (including ones
            // declared only on the import class), a cell the type cannot be converted from, or a
            // row shorter than the column list.
            foreach (ColumnInfo column in ColumnInfo)
            {
                PropertyInfo pi = typeof(T).GetProperty(column.PropName, _BindingFlags);
                try
                {
                    // Convert.ChangeType parses with the current culture, so "12.5" becomes 12.5
                    // for a double property. A string cannot convert to a persistent reference
                    // such as Lookup, so those columns throw here and are set by the subclasses.
                    object value = Convert.ChangeType(fieldValues[column.Column], pi.PropertyType);
                    pi.SetValue(obj, value);
                }
                catch (Exception) { }
            }
            return obj;
        }

        public virtual void CommitChanges()
        {
            // Saves every object created or changed through this object space in one call, so rows
            // imported before it are only pending.
            objectSpace.CommitChanges();
        }

        /// <summary>
        /// NonPublic is included, so non-public instance properties marked AllowImport also become
        /// columns.
        /// </summary>
        BindingFlags _BindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        List<ColumnInfo> _ColumnInfo;

        public IList<ColumnInfo> ColumnInfo
        {
            get
            {
                // Built once per import object and cached; later calls reuse the same ColumnInfo
                // instances.
                if (_ColumnInfo == null)
                {
                    _ColumnInfo = new List<ColumnInfo>();
                    var query = from p in typeof(T).GetProperties(_BindingFlags)
                                where p.GetCustomAttribute<AllowImportAttribute>() != null
                                select p;
                    // Importable properties declared on the import class itself are merged into
                    // the same column list and sorted with T's properties.
                    query = query.Union(from p in GetType().GetProperties(_BindingFlags)
                                        where p.GetCustomAttribute<AllowImportAttribute>() != null
                                        select p);
                    // A property without an Index attribute sorts as 0, which puts it first.
                    // OrderBy is stable, so ties keep the order in which reflection returned them.
                    // The display name comes from XafDisplayName when present. For Customer,
                    // CustomerType (1), CustomerCode (2) and CustomerName (3) become columns 0, 1
                    // and 2.
                    var list = query.Select(prop => new
                    {
                        Name = (prop.GetCustomAttribute<XafDisplayNameAttribute>() != null) ? prop.GetCustomAttribute<XafDisplayNameAttribute>().DisplayName : prop.Name,
                        DataType = prop.PropertyType.Name,
                        PropName = prop.Name,
                        IsOptional = prop.GetCustomAttribute<RuleRequiredFieldAttribute>() == null,
                        Index = prop.GetCustomAttribute<IndexAttribute>() == null ? 0 : prop.GetCustomAttribute<IndexAttribute>().Value,
                    })
                        .OrderBy(c => c.Index).ToList();
                    // Column is the position after sorting, not the Index value, so gaps in the
                    // Index values leave no empty columns.
                    for (int i = 0; i < list.Count(); i++)
                    {
                        var item = list[i];
                        _ColumnInfo.Add(new ColumnInfo()
                        {
                            Column = i, // 0 based
                            Name = item.Name,
                            DataType = item.DataType,
                            PropName = item.PropName,
                            IsOptional = item.IsOptional,
                        });
                    }
                }
                // Returns a new sorted list on each call, so callers can reorder or trim it
                // without touching the cache, though the ColumnInfo items are shared.
                return _ColumnInfo.OrderBy(c=> c.Column).ToList();
            }
        }

        public virtual void ResetFields()
        {
        }
    }

    [NavigationItem("DataImport")]
    [ModelDefault("ObjectKey", "ImportCustomer")]
    [ModelDefault("ImageName", "BO_Customer")]
    public class ImportCustomer : ObjectImport<Customer>
    {
        public ImportCustomer(Session session) : base(session) { }

        /// <summary>
        /// FindObject is not overridden, so every row creates a new Customer. The base pass cannot
        /// convert a string to Lookup and leaves CustomerType untouched, so it is filled here.
        /// </summary>
        public override Customer CreateObject(string[] fieldValues)
        {
            Customer item = base.CreateObject(fieldValues);
            // First throws InvalidOperationException if no column has this PropName; for Customer
            // the CustomerType cell is at position 0.
            var position = ColumnInfo.Where(c => c.PropName == "CustomerType").First().Column;
            // Matches the cell against Values in the 'Customer Type' category in any scope; when
            // none matches, CustomerType becomes null.
            var customerType = Lookup.FindObject(Session, Scope.any, "Customer Type", fieldValues[position]);
            item.CustomerType = customerType;
            return item;
        }
    }

    [NavigationItem("DataImport")]
    [ModelDefault("ImageName", "BO_Product")]
    [ModelDefault("ObjectKey", "ImportSku")]
    public class ImportSku : ObjectImport<Sku>
    {
        public ImportSku(Session session) : base(session) { }

        public override Sku CreateObject(string[] fieldValues)
        {
            Sku item = base.CreateObject(fieldValues);
            var position = ColumnInfo.Where(c => c.PropName == "Brand").First().Column;
            // Brand cells are matched against Lookup values in the 'Brand' category; no match sets
            // Brand to null.
            var brand = Lookup.FindObject(Session, Scope.any, "Brand", fieldValues[position]);
            item.Brand = brand;
            return item;
        }

        /// <summary>
        /// Matching on the SkuCode cell lets a row whose code already exists update that Sku
        /// instead of adding another.
        /// </summary>
        public override Sku FindObject(string[] fieldValues)
        {
            var position = ColumnInfo.Where(c => c.PropName == "SkuCode").First().Column;
            return Sku.FindObject(Session, fieldValues[position]);
        }
    }

    public class ImportLookup : ObjectImport<Lookup>
    {
        public ImportLookup(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Category and Value carry no Index, so their column order is the order reflection returns
        /// them. A row whose category and value already exist returns that Lookup, and the base
        /// then rewrites it with the same two values.
        /// </summary>
        public override Lookup FindObject(string[] fieldValues)
        {
            
            int positionCategory = ColumnInfo.Where(c => c.PropName == "Category").First().Column, 
                positionValue = ColumnInfo.Where(c => c.PropName == "Value").First().Column;
            // Scope.any ignores each Lookup's Scope when matching.
            var lookup = Lookup.FindObject(Session, Scope.any, fieldValues[positionCategory], fieldValues[positionValue]);
            return lookup;
        }
    }

    public class ImportTrade : ObjectImport<Trade>
    {
        public ImportTrade(Session session) : base(session) { }

        public override Trade CreateObject(string[] fieldValues)
        {
            Trade item = base.CreateObject(fieldValues);
            // Customer and Sku cells hold codes. The base pass cannot convert them to references,
            // so each is resolved by code here and is null when no match exists.
            var position = ColumnInfo.Where(c => c.PropName == "Customer").First().Column;
            item.Customer = Customer.FindObject(Session, fieldValues[position]);
            position = ColumnInfo.Where(c => c.PropName == "Sku").First().Column;
            item.Sku = Sku.FindObject(Session, fieldValues[position]);
            return item;
        }
    }

    /// <summary>
    /// The sales, retail and forecast screens differ only in the TradeType string written after
    /// ImportTrade's mapping.
    /// </summary>
    [NavigationItem("DataImport")]
    [ModelDefault("ObjectKey", "ImportSales")]
    [ModelDefault("ImageName", "BO_Sale_Item")]
    public class ImportSales : ImportTrade
    {
        public ImportSales(Session session)
            : base(session)
        {
        }

        public override Trade CreateObject(string[] fieldValues)
        {
            var item = base.CreateObject(fieldValues);
            // Written after the base mapping, so it replaces any TradeType value that mapping set.
            item.TradeType = "Sales";
            return item;
        }
    }

    [NavigationItem("DataImport")]
    [ModelDefault("ObjectKey", "ImportRetail")]
    [ModelDefault("ImageName", "BO_Sale")]
    public class ImportRetail : ImportTrade
    {
        public ImportRetail(Session session)
            : base(session)
        {
        }
        public override Trade CreateObject(string[] fieldValues)
        {
            var item = base.CreateObject(fieldValues);
            item.TradeType = "Retail";
            return item;
        }
    }

    [NavigationItem("DataImport")]
    [ModelDefault("ObjectKey", "ImportForecast")]
    [ModelDefault("ImageName", "Action_NavigationBar")]
    public class ImportForecast : ImportTrade
    {
        public ImportForecast(Session session)
            : base(session)
        {
        }

        public override Trade CreateObject(string[] fieldValues)
        {
            var item = base.CreateObject(fieldValues);
            item.TradeType = "Forecast";
            return item;
        }
    }
}
