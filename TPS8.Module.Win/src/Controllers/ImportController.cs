/*
 * Runs tabular imports from the navigation bar. Choosing one of five known import items creates a
 * helper object of the matching import type, reads its column layout by reflection, and shows an
 * import dialog with that layout. When the user confirms, each row of the dialog's two-dimensional
 * result is copied into the helper's column-mapped properties, the helper's CreateObject method is
 * invoked once per row, and all changes are committed once at the end. Any other navigation item
 * goes to the standard navigation handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.SystemModule;
using TPS8.Module.Win.Editors;
using TPS8.Module.BusinessObjects;
using ImportColumn = CYNOLOR.Module.BusinessObjects.ColumnInfo;

namespace TPS8.Module.Win.Controllers
{
    public class ImportController : ShowNavigationItemController
    {
        /// <summary>
        /// Includes non-public instance properties, so a property marked with ColumnAttribute is
        /// mapped even when it is not public.
        /// </summary>
        System.Reflection.BindingFlags _BindingFlags =
            System.Reflection.BindingFlags.Public |
            System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.NonPublic;
        private System.ComponentModel.IContainer components = null;
        public ImportController()
        {
            InitializeComponent();
            RegisterActions(components);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }
        /// <summary>
        /// Only an enabled, non-null selection is handled; otherwise neither the import nor the
        /// base navigation runs.
        /// </summary>
        protected override void ShowNavigationItem(SingleChoiceActionExecuteEventArgs args)
        {
            // info and targetType are read from a throwaway object of the import type, which
            // exposes ColumnInfo and ObjectType as instance properties.
            IList<ImportColumn> info = null;
            var found = true;
            Type targetType = null;
            Type objectType = null;
            if (args.SelectedChoiceActionItem != null && args.SelectedChoiceActionItem.Enabled.ResultValue)
            {
                switch (args.SelectedChoiceActionItem.Id)
                {
                    case "SkuImport":
                        objectType = typeof(SkuImport);
                        break;
                    case "BrandImport":
                        objectType = typeof(BrandImport);
                        break;
                    case "CompanyImport":
                        objectType = typeof(CompanyImport);
                        break;
                    case "POSImport":
                        objectType = typeof(POSImport);
                        break;
                    case "SalesImport":
                        objectType = typeof(SalesImport);
                        break;
                    // Ids outside the five import cases fall back to base.ShowNavigationItem
                    // below.
                    default:
                        {
                            found = false;
                            break;
                        }
                }
                if (found)
                {
                    // One object space holds the helper object and every row processed through it;
                    // it is committed only after all rows, so an exception in any row skips the
                    // commit.
                    var os = Application.CreateObjectSpace();
                    var item = os.CreateObject(objectType);
                    var createObjectMethod = objectType.GetMethod("CreateObject");
                    var infoProp = objectType.GetProperty("ColumnInfo");
                    // The import type must expose ColumnInfo and ObjectType as instance
                    // properties, read here from the freshly created helper; ColumnInfo is then
                    // handed to the dialog.
                    info = infoProp.GetValue(item) as IList<ImportColumn>;
                    var objectTypeProp = objectType.GetProperty("ObjectType");
                    targetType = objectTypeProp.GetValue(item) as System.Type;
                    var frm = new frmImport(args.SelectedChoiceActionItem.Caption,info);
                    if (DialogResult.OK == frm.ShowDialog())
                    {
                        var result = frm.result;
                        // Column-mapped properties are collected once, before the row loop.
                        var columnProperties = objectType.GetProperties(this._BindingFlags).Where(c => c.GetCustomAttribute<TPS8.Module.BusinessObjects.ColumnAttribute>() != null).ToList();
                        try
                        {
                            for (int i = 0; i < result.GetLength(0); i++)
                            {
                                for (int j = 0; j < result.GetLength(1); j++)
                                {
                                    // Every mapped property whose ColNo equals the current column
                                    // index receives that cell. For example, a cell at result[3,
                                    // 2] holding "5" is converted by Convert.ChangeType to 5 for
                                    // an int property with ColNo 2. A property whose ColNo has no
                                    // column in the result keeps whatever value it already had.
                                    foreach (var p in columnProperties)
                                    {
                                        if (p.GetCustomAttribute<TPS8.Module.BusinessObjects.ColumnAttribute>().ColNo == j)
                                        {
                                            var type = p.PropertyType;
                                            var val = Convert.ChangeType(result[i, j], type);
                                            p.SetValue(item, val);
                                        }
                                    }
                                }
                                // The same helper instance is reused for every row, so
                                // CreateObject runs after each row's cells have been written into
                                // it.
                                createObjectMethod.Invoke(item, null);
                            }
                            os.CommitChanges();
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the row loop or the commit stops the import and is
                            // shown in a message box.
                            System.Windows.Forms.MessageBox.Show("Import Failed." + Environment.NewLine + ex.Message);
                        }
                    }
                    // Runs whether the dialog was confirmed or cancelled, and also after a failed
                    // import.
                    frm.Dispose();
                    os.Dispose();
                }
                else
                    base.ShowNavigationItem(args);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
