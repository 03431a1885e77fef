/*
 * Declares a covariant contract for importing objects: an implementer exposes column information
 * and its target type, turns each array of string field values into a T, and offers ResetFields
 * and CommitChanges, with no call order enforced by the interface itself.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using System.Collections;
using System.Reflection;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using CYNOLOR.Module.DatabaseUpdate;
using DevExpress.Xpo.Exceptions;

namespace CYNOLOR.Module.BusinessObjects {
	public interface IObjectImport<out T> {
		IList<ColumnInfo> ColumnInfo {
			get;
		}
		void ResetFields();
		T CreateObject(string[] fieldValues);
		void CommitChanges();
		Type TargetType { get; }

	}
}
