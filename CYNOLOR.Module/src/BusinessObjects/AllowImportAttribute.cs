/*
 * Defines an attribute that tags a property or field with an integer index, plus a named constant
 * for its default value.
 */
namespace CYNOLOR.Module.BusinessObjects {
    using System;
    // developer express
    using DevExpress.Xpo;
    using DevExpress.Data.Filtering;
	using DevExpress.Persistent.Validation;
	using DevExpress.ExpressApp;
	using DevExpress.Persistent.Base;
	using DevExpress.ExpressApp.Model;


    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AllowImportAttribute : Attribute {
        /// <summary>
        /// Omitting the argument gives Index 1, the same value as ImportUsageType.Allow.
        /// </summary>
        public AllowImportAttribute(int index = 1) {
            Index = index;
        }

        public int Index { get; set; }
    }

    /// <summary>
    /// Named index values for AllowImport marks.
    /// </summary>
    public static class ImportUsageType {
        /// <summary>
        /// Matches the constructor's default index.
        /// </summary>
        public const int Allow = 1;
    }
}
