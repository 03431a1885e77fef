using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;
using ImportColumn = CYNOLOR.Module.BusinessObjects.ColumnInfo;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Base of the TPS8 importers, which are not stored: the [Column] properties are the import
    /// columns, set for each row before CreateObject makes or updates the target from them.
    /// </summary>
    [NonPersistent]
    public abstract class ColumnImport<T> : BaseObject, IObjectImport<T>
    {
        protected ColumnImport(Session session) : base(session) { }

        public Type ObjectType { get { return typeof(T); } }

        IEnumerable<PropertyInfo> Columns
        {
            get { return GetType().GetProperties().Where(p => p.GetCustomAttribute<ColumnAttribute>() != null).OrderBy(p => p.GetCustomAttribute<ColumnAttribute>().ColNo); }
        }

        public IList<ImportColumn> ColumnInfo
        {
            get
            {
                return Columns.Select(p => new ImportColumn()
                {
                    Column = p.GetCustomAttribute<ColumnAttribute>().ColNo,
                    Name = p.Name,
                    DataType = p.PropertyType.Name,
                    PropName = p.Name,
                }).ToList();
            }
        }

        /// <summary>
        /// Sets every column back to its type's default.
        /// </summary>
        public void ResetFields()
        {
            foreach (var p in Columns)
                p.SetValue(this, p.PropertyType.IsValueType ? Activator.CreateInstance(p.PropertyType) : null);
        }

        public abstract T CreateObject();
    }
}
