using DevExpress.Data;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Columns;

namespace TPS8.Module.Win.Controllers
{
    public partial class ListSummaryController
    {
        /// <summary>
        /// Adds one footer summary item for each given type to the column at index.
        /// </summary>
        private void UpdateSummary(XafGridView gridView, int index, params SummaryItemType[] summaryTypes)
        {
            GridColumn column = gridView.Columns[index];
            foreach (SummaryItemType summaryType in summaryTypes)
                column.Summary.Add(summaryType, column.FieldName);
        }
    }
}
