/*
 * Adds footer summaries to the grid of nested PromoSku list views. Once the grid controls exist,
 * each column's existing summaries are cleared and new ones are chosen by the column's data type.
 * Numeric columns get a sum and an average, DateTime columns a minimum and a maximum, and all
 * other columns a count.
 */
using System;
using DevExpress.Data;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using System.Security.AccessControl;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using TPS8.Module.BusinessObjects;
namespace TPS8.Module.Win.Controllers
{
    // Summary for GridView footer
    public partial class ListSummaryController : ViewController
    {
        private System.ComponentModel.IContainer components = null;
        public ListSummaryController()
        {
            InitializeComponent();
            RegisterActions(components);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            // Only grid-based list editors are handled; the ListView cast relies on the TypeOfView
            // set in InitializeComponent.
            if (((DevExpress.ExpressApp.ListView)View).Editor is GridListEditor)
            {
                XafGridView gridView = ((GridListEditor)((DevExpress.ExpressApp.ListView)View).Editor).GridView;
                gridView.OptionsView.ShowFooter = true;
                for (int index = 0; index < gridView.Columns.Count; index++)
                {
                    // Removes any summary the column already carries before the type-based choice
                    // below.
                    gridView.Columns[index].Summary.Clear();
                    // The five numeric types are matched both plain and nullable; types such as
                    // short or byte are not listed and fall through to the count.
                    if (gridView.Columns[index].ColumnType == typeof(double) ||
                        gridView.Columns[index].ColumnType == typeof(decimal) ||
                        gridView.Columns[index].ColumnType == typeof(float) ||
                        gridView.Columns[index].ColumnType == typeof(int) ||
                        gridView.Columns[index].ColumnType == typeof(long) ||
                        gridView.Columns[index].ColumnType == typeof(double?) ||
                        gridView.Columns[index].ColumnType == typeof(decimal?) ||
                        gridView.Columns[index].ColumnType == typeof(float?) ||
                        gridView.Columns[index].ColumnType == typeof(int?) ||
                        gridView.Columns[index].ColumnType == typeof(long?))
                    {
                        UpdateSummary(gridView, index, SummaryItemType.Sum, SummaryItemType.Average);
                    }
                    else if (gridView.Columns[index].ColumnType == typeof(DateTime))
                    {
                        UpdateSummary(gridView, index, SummaryItemType.Min, SummaryItemType.Max);
                    }
                    else
                    {
                        UpdateSummary(gridView, index, SummaryItemType.Count);
                    }
                }
            }
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Restricts the controller to nested list views of PromoSku. No container is created here,
        /// so components stays null and Dispose skips it.
        /// </summary>
        private void InitializeComponent()
        {
            this.TargetObjectType = typeof(PromoSku);
            this.TargetViewNesting = Nesting.Nested;
            this.TargetViewType = ViewType.ListView;
            this.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
        }
    }
}
