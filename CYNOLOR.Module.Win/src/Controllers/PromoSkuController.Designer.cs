namespace CYNOLOR.Module.Win.Controllers
{
	partial class PromoSkuController
	{
		private System.ComponentModel.IContainer components;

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
			this.components = new System.ComponentModel.Container();
			this.Month_Sku = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.SetVolume = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.AddVolume = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.AddPercentage = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.DistributeVolume = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.SkuMonth = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.BrandTotal = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.CustomerTotal = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.Date_Sku = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.Week_Sku = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.QuarterSku = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.SkuTotal = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.SkuDate = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.SkuQuarter = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.SkuWeek = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.CustomerSku = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.BrandSku = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.ClearVolume = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.CustomerSkuDate = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.RemoveAll = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			// 
			// Month_Sku
			// 
			this.Month_Sku.Caption = "Month vs Sku";
			this.Month_Sku.Category = "PivotGridView";
			this.Month_Sku.ConfirmationMessage = null;
			this.Month_Sku.Id = "Month_Sku";
			this.Month_Sku.ToolTip = null;
			this.Month_Sku.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// SetVolume
			// 
			this.SetVolume.Caption = "Set Volume";
			this.SetVolume.Category = "SetValueActions";
			this.SetVolume.ConfirmationMessage = null;
			this.SetVolume.Id = "SetVolume";
			this.SetVolume.ToolTip = null;
			this.SetVolume.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.SetVolume_Execute);
			// 
			// AddVolume
			// 
			this.AddVolume.Caption = "Add Volume";
			this.AddVolume.Category = "SetValueActions";
			this.AddVolume.ConfirmationMessage = null;
			this.AddVolume.Id = "AddVolume";
			this.AddVolume.ToolTip = null;
			this.AddVolume.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.AddVolume_Execute);
			// 
			// AddPercentage
			// 
			this.AddPercentage.Caption = "Add Volume Percentage";
			this.AddPercentage.Category = "SetValueActions";
			this.AddPercentage.ConfirmationMessage = null;
			this.AddPercentage.Id = "AddPercentage";
			this.AddPercentage.ToolTip = null;
			this.AddPercentage.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.AddPercentage_Execute);
			// 
			// DistributeVolume
			// 
			this.DistributeVolume.Caption = "Distribute Volume Total";
			this.DistributeVolume.Category = "SetValueActions";
			this.DistributeVolume.ConfirmationMessage = null;
			this.DistributeVolume.Id = "DistributeVolume";
			this.DistributeVolume.ToolTip = null;
			this.DistributeVolume.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.DistributeVolume_Execute);
			// 
			// SkuMonth
			// 
			this.SkuMonth.Caption = "Sku Month";
			this.SkuMonth.Category = "PivotGridView";
			this.SkuMonth.ConfirmationMessage = null;
			this.SkuMonth.Id = "SkuMonth";
			this.SkuMonth.ToolTip = null;
			this.SkuMonth.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// BrandTotal
			// 
			this.BrandTotal.Caption = "Brand Total";
			this.BrandTotal.Category = "PivotGridView";
			this.BrandTotal.ConfirmationMessage = null;
			this.BrandTotal.Id = "BrandTotal";
			this.BrandTotal.ToolTip = null;
			this.BrandTotal.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// CustomerTotal
			// 
			this.CustomerTotal.Caption = "Customer Total";
			this.CustomerTotal.Category = "PivotGridView";
			this.CustomerTotal.ConfirmationMessage = null;
			this.CustomerTotal.Id = "CustomerTotal";
			this.CustomerTotal.ToolTip = null;
			this.CustomerTotal.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// Date_Sku
			// 
			this.Date_Sku.Caption = "Date vs Sku";
			this.Date_Sku.Category = "PivotGridView";
			this.Date_Sku.ConfirmationMessage = null;
			this.Date_Sku.Id = "Date_Sku";
			this.Date_Sku.ToolTip = null;
			this.Date_Sku.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// Week_Sku
			// 
			this.Week_Sku.Caption = "Week vs Sku";
			this.Week_Sku.Category = "PivotGridView";
			this.Week_Sku.ConfirmationMessage = null;
			this.Week_Sku.Id = "Week_Sku";
			this.Week_Sku.ToolTip = null;
			this.Week_Sku.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// QuarterSku
			// 
			this.QuarterSku.Caption = "Quarter vs Sku";
			this.QuarterSku.Category = "PivotGridView";
			this.QuarterSku.ConfirmationMessage = null;
			this.QuarterSku.Id = "Quarter_Sku";
			this.QuarterSku.ToolTip = null;
			this.QuarterSku.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// SkuTotal
			// 
			this.SkuTotal.Caption = "Sku Total";
			this.SkuTotal.Category = "PivotGridView";
			this.SkuTotal.ConfirmationMessage = null;
			this.SkuTotal.Id = "SkuTotal";
			this.SkuTotal.ToolTip = null;
			this.SkuTotal.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// SkuDate
			// 
			this.SkuDate.Caption = "Sku Date";
			this.SkuDate.Category = "PivotGridView";
			this.SkuDate.ConfirmationMessage = null;
			this.SkuDate.Id = "SkuDate";
			this.SkuDate.ToolTip = null;
			this.SkuDate.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// SkuQuarter
			// 
			this.SkuQuarter.Caption = "Sku Quarter";
			this.SkuQuarter.Category = "PivotGridView";
			this.SkuQuarter.ConfirmationMessage = null;
			this.SkuQuarter.Id = "SkuQuarter";
			this.SkuQuarter.ToolTip = null;
			this.SkuQuarter.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// SkuWeek
			// 
			this.SkuWeek.Caption = "Sku Week";
			this.SkuWeek.Category = "PivotGridView";
			this.SkuWeek.ConfirmationMessage = null;
			this.SkuWeek.Id = "SkuWeek";
			this.SkuWeek.ToolTip = null;
			this.SkuWeek.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// CustomerSku
			// 
			this.CustomerSku.Caption = "Customer Sku";
			this.CustomerSku.Category = "PivotGridView";
			this.CustomerSku.ConfirmationMessage = null;
			this.CustomerSku.Id = "CustomerSku";
			this.CustomerSku.ToolTip = null;
			this.CustomerSku.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// BrandSku
			// 
			this.BrandSku.Caption = "Brand Sku";
			this.BrandSku.Category = "PivotGridView";
			this.BrandSku.ConfirmationMessage = null;
			this.BrandSku.Id = "BrandSku";
			this.BrandSku.ToolTip = null;
			this.BrandSku.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// ClearVolume
			// 
			this.ClearVolume.Caption = "Clear Volume";
			this.ClearVolume.Category = "SetValueActions";
			this.ClearVolume.ConfirmationMessage = null;
			this.ClearVolume.Id = "ClearVolume";
			this.ClearVolume.ToolTip = null;
			this.ClearVolume.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.ClearVolume_Execute);
			// 
			// CustomerSkuDate
			// 
			this.CustomerSkuDate.Caption = "Customer Sku Date";
			this.CustomerSkuDate.Category = "PivotGridView";
			this.CustomerSkuDate.ConfirmationMessage = null;
			this.CustomerSkuDate.Id = "CustomerSkuDate";
			this.CustomerSkuDate.ToolTip = null;
			this.CustomerSkuDate.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.Refresh_GridView);
			// 
			// RemoveAll
			// 
			this.RemoveAll.Caption = "Remove All";
			this.RemoveAll.Category = "SetValueActions";
			this.RemoveAll.ConfirmationMessage = null;
			this.RemoveAll.Id = "RemoveAll";
			this.RemoveAll.ToolTip = null;
			this.RemoveAll.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.RemoveAll_Execute);
		}

		private DevExpress.ExpressApp.Actions.SimpleAction Month_Sku;
		private DevExpress.ExpressApp.Actions.SimpleAction SetVolume;
		private DevExpress.ExpressApp.Actions.SimpleAction AddVolume;
		private DevExpress.ExpressApp.Actions.SimpleAction AddPercentage;
		private DevExpress.ExpressApp.Actions.SimpleAction DistributeVolume;
		private DevExpress.ExpressApp.Actions.SimpleAction SkuMonth;
		private DevExpress.ExpressApp.Actions.SimpleAction BrandTotal;
		private DevExpress.ExpressApp.Actions.SimpleAction CustomerTotal;
		private DevExpress.ExpressApp.Actions.SimpleAction Date_Sku;
		private DevExpress.ExpressApp.Actions.SimpleAction Week_Sku;
		private DevExpress.ExpressApp.Actions.SimpleAction QuarterSku;
		private DevExpress.ExpressApp.Actions.SimpleAction SkuTotal;
		private DevExpress.ExpressApp.Actions.SimpleAction SkuDate;
		private DevExpress.ExpressApp.Actions.SimpleAction SkuQuarter;
		private DevExpress.ExpressApp.Actions.SimpleAction SkuWeek;
		private DevExpress.ExpressApp.Actions.SimpleAction CustomerSku;
		private DevExpress.ExpressApp.Actions.SimpleAction BrandSku;
		private DevExpress.ExpressApp.Actions.SimpleAction ClearVolume;
		private DevExpress.ExpressApp.Actions.SimpleAction CustomerSkuDate;
		private DevExpress.ExpressApp.Actions.SimpleAction RemoveAll;
	}
}
