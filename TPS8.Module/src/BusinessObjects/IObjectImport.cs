/*
 * Describes an importer: its columns, its target type, a field reset and creation of T objects.
 */
using System;
using System.Collections.Generic;
using ImportColumn = CYNOLOR.Module.BusinessObjects.ColumnInfo;

namespace TPS8.Module.BusinessObjects {
    public interface IObjectImport<T> {
        IList<ImportColumn> ColumnInfo { get; }
        void ResetFields();
        T CreateObject();
        Type ObjectType {get;}
    }
}
