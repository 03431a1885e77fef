/*
 * Builds and drives the volume pivot grid on the promotion detail view, and bulk-edits the
 * promotion's volume lines from a set of filter editors. OnActivated binds the promotion's
 * PromoVols to a BindingSource and waits for the pivot control; VolumePivotGrid_ControlCreated
 * then creates the fields and attaches that source. OnViewControlsCreated fills the customer type,
 * brand and volume type pickers and the dates, and choosing brands or customer types reloads the
 * sku or customer list. Every value action passes a calculator lambda to UpdateValue, which
 * validates the selection and applies it to each day, customer and sku through RefreshValue. Every
 * layout action shares Refresh_GridView, which picks the layout from the action Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using CYNOLOR.Module.BusinessObjects;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.Xpo;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPivotGrid.Localization;
using DevExpress.Utils.Localization;
using DevExpress.XtraGrid.Columns;

namespace CYNOLOR.Module.Win.Controllers
{
	public partial class PromoSkuController : ViewController<DetailView>
	{
		/// <summary>
		/// Holds the promotion's PromoVols, assigned in OnActivated, and is the pivot grid's data
		/// source, so the grid and the edits here work on the same collection.
		/// </summary>
		BindingSource dsPromoSkuVols = new BindingSource();
		// Pivot Grid Control Object and Fields
		PivotGridField CustomerField, PromoField, BrandField, SkuField, DateField, WeekOfYearField, MonthField, QuarterField, UpliftVolField, CannVolField, PPDVolField;
		/// <summary>
		/// Grouping fields that Refresh_GridView moves between the filter, row and column areas.
		/// </summary>
		List<PivotGridField> PivotGridFieldGroupingList = new List<PivotGridField>();
		/// <summary>
		/// Value fields; no layout action moves these, so they stay in the data area.
		/// </summary>
		List<PivotGridField> PivotGridFieldValueList = new List<PivotGridField>();
		/// <summary>
		/// The view's current promotion, captured at activation and used by every handler below.
		/// </summary>
		Promo Promo;
		IObjectSpace objectSpace;
		Session session;
		LabelControl lblMsg;
		XafPivotGridControl pivotGrid;

		public PromoSkuController()
		{
			// The designer creates the actions inside components, so it must run before
			// RegisterActions hands them to the controller.
			InitializeComponent();  
            RegisterActions(components);
			// Limits the controller to the promotion detail view of type Promo.
			this.TargetViewId = "Promo_DetailView";
			this.TargetObjectType = typeof(Promo);
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			// Subscribes before the pivot control exists; the fields are built only once the
			// control is created.
			View.FindItem("VolumePivotGrid").ControlCreated += new EventHandler<EventArgs>(VolumePivotGrid_ControlCreated);
			Promo = View.CurrentObject as Promo;
			Promo.KPIChanged += new PromoKPI_ChangedEventHandler(Promo_KPIChanged);
			objectSpace = View.ObjectSpace;
			// Requires an XPO object space; its session backs the XPCollection queries for
			// lookups, skus and customers.
			session = (objectSpace as XPObjectSpace).Session;
			dsPromoSkuVols.DataSource = Promo.PromoVols;
		}

		/// <summary>
		/// Takes the pivot control, builds its fields over the promotion's volume lines and binds
		/// them. The four date fields share the "Date" column and differ only in group interval.
		/// </summary>
		private void VolumePivotGrid_ControlCreated(object sender, EventArgs e)
		{
			pivotGrid = View.FindItem("VolumePivotGrid").Control as XafPivotGridControl;
			MonthField = new PivotGridField("Date", PivotArea.RowArea);
			MonthField.GroupInterval = PivotGroupInterval.DateMonth;
			MonthField.Caption = "Month";
			WeekOfYearField = new PivotGridField("Date", PivotArea.RowArea);
			WeekOfYearField.GroupInterval = PivotGroupInterval.DateWeekOfYear;
			WeekOfYearField.Caption = "Week of Year";
			QuarterField = new PivotGridField("Date", PivotArea.RowArea);
			QuarterField.GroupInterval = PivotGroupInterval.DateQuarter;
			QuarterField.Caption = "Quarter";
			DateField = new PivotGridField("Date", PivotArea.RowArea);
			DateField.GroupInterval = PivotGroupInterval.DateDay;
			DateField.Caption = "Date";
			CustomerField = new PivotGridField("Customer", PivotArea.RowArea);
			CustomerField.Caption = "Customer";
			PromoField = new PivotGridField("Promo", PivotArea.ColumnArea);
			PromoField.Caption = "Promo";
			// The property path groups lines by the brand of each line's sku.
			BrandField = new PivotGridField("Sku.Brand", PivotArea.ColumnArea);
			BrandField.Caption = "Brand";
			SkuField = new PivotGridField("Sku", PivotArea.ColumnArea);
			SkuField.Caption = "Sku";
			UpliftVolField = new PivotGridField("Uplift", PivotArea.DataArea);
			// The format uses a thousands separator and two decimals, so 12345.6 shows as
			// 12,345.60.
			SetFieldFormat("Uplift", UpliftVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");
			CannVolField = new PivotGridField("CANN", PivotArea.DataArea);
			SetFieldFormat("CANN", CannVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");
			PPDVolField = new PivotGridField("PPD", PivotArea.DataArea);
			SetFieldFormat("PPD", PPDVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");

			// Only the grouping fields are moved by the layout actions; the value fields stay in
			// the data area.
			PivotGridFieldGroupingList.AddRange(new PivotGridField[] { QuarterField, MonthField, WeekOfYearField, DateField, PromoField, BrandField, SkuField, CustomerField });
			PivotGridFieldValueList.AddRange(new PivotGridField[] { UpliftVolField, CannVolField, PPDVolField });
			pivotGrid.Fields.AddRange(PivotGridFieldGroupingList.ToArray());
			pivotGrid.Fields.AddRange(PivotGridFieldValueList.ToArray());
			// Assigned after all fields are added, so binding sees the complete field set.
			pivotGrid.DataSource = dsPromoSkuVols;
		}

		private void Promo_KPIChanged(object sender, EventArgs e)
		{
			// KPIChanged can fire before the pivot control is created, when pivotGrid is still
			// null.
			if (pivotGrid != null)
				pivotGrid.RefreshData();
		}

		protected override void OnViewControlsCreated()
		{
			base.OnViewControlsCreated();
			// One query loads both Brand and Customer Type lookups; the two pickers below split
			// them in memory by Category.
			IList<Lookup> lookups = new XPCollection<Lookup>(session, new InOperator("Category", new string[]{"Brand", "Customer Type"}));
			//Label message
			lblMsg = View.FindItem("msg").Control as LabelControl;
			if (lblMsg != null)
			{
				lblMsg.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
				lblMsg.Appearance.ForeColor = Color.Red;
				lblMsg.Appearance.Font = new Font(lblMsg.Font, FontStyle.Bold);
			}

			CheckedComboBoxEdit CustomerType = View.FindItem("SelectedCustomerTypes").Control as CheckedComboBoxEdit;
			if (CustomerType != null)
			{	CustomerType.Properties.DropDownRows = 20;
				// ValueMember is Oid, so checked values are Guids; CustomerType_EditValueChanged
				// casts them to Guid.
				CustomerType.Properties.DataSource = lookups.Where(c=>c.Category == "Customer Type").OrderBy(c => c.Value);
				CustomerType.Properties.DisplayMember = "Value";
				CustomerType.Properties.ValueMember = "Oid";
				// Runs before the list reload handler and shows the checked text as tooltip, or an
				// empty tooltip when nothing is picked.
				CustomerType.EditValueChanged += (s, arg) => { CustomerType.ToolTip = CustomerType.EditValue == null ? string.Empty : CustomerType.Text;};
				CustomerType.EditValueChanged += new EventHandler(CustomerType_EditValueChanged);
			}

			CheckedComboBoxEdit CustomerControl = View.FindItem("SelectedCustomers").Control as CheckedComboBoxEdit;
			if (CustomerControl != null)
			{
				CustomerControl.Properties.DisplayMember = "CustomerName";
				// No data source is set here; CustomerType_EditValueChanged supplies objects whose
				// Customer member holds the Customer that UpdateValue casts back.
				CustomerControl.Properties.ValueMember = "Customer";
				CustomerControl.EditValueChanged += (s, arg) => { CustomerControl.ToolTip = CustomerControl.EditValue == null ? string.Empty : CustomerControl.Text;};
			}

			CheckedComboBoxEdit BrandControl = View.FindItem("SelectedBrands").Control as CheckedComboBoxEdit;
			if (BrandControl != null)
			{
				BrandControl.Properties.DropDownRows = 20;
				BrandControl.Properties.DataSource = lookups.Where(c=>c.Category == "Brand").OrderBy(c => c.Value);
				BrandControl.Properties.DisplayMember = "Value";
				BrandControl.Properties.ValueMember = "Oid";
				BrandControl.EditValueChanged += (s, arg) => { BrandControl.ToolTip = BrandControl.EditValue == null ? string.Empty : BrandControl.Text;};
				BrandControl.EditValueChanged += new EventHandler(BrandControl_EditValueChanged);
			}

			CheckedComboBoxEdit skuControl = View.FindItem("SelectedSkus").Control as CheckedComboBoxEdit;
			if (skuControl != null)
			{
				skuControl.Properties.DisplayMember = "Description";
				// Item values are Sku objects, filled by BrandControl_EditValueChanged and cast
				// back in UpdateValue.
				skuControl.Properties.ValueMember = "Sku";
				skuControl.EditValueChanged += (s, arg) => { skuControl.ToolTip = skuControl.EditValue == null ? string.Empty : skuControl.Text;};
			}

			CheckedComboBoxEdit VolumeTypeControl = View.FindItem("SelectedVolumeTypes").Control as CheckedComboBoxEdit;
			if (VolumeTypeControl != null)
			{
				VolumeTypeControl.Properties.DropDownRows = 20;
				// Checked values are strings; RefreshValue acts only on "Uplift", "CANN" and "PPD"
				// and skips any other.
				VolumeTypeControl.Properties.DataSource = VolumeTypes.PromotionTypes;
				VolumeTypeControl.EditValueChanged += (s, arg) => { VolumeTypeControl.ToolTip = VolumeTypeControl.EditValue == null ? string.Empty : VolumeTypeControl.Text;};
			}

			DateEdit fromDate = View.FindItem("SelectedFromDate").Control as DateEdit;
			if (fromDate != null)
			{
				// An unset start date, DateTime.MinValue, falls back to today.
				fromDate.DateTime = Promo.StartDate == DateTime.MinValue ? DateTime.Today : Promo.StartDate;
			}

			DateEdit toDate = View.FindItem("SelectedToDate").Control as DateEdit;
			if (toDate != null)
			{
				// Defaults to 14 days after the from date, so it reads the fromDate control set
				// just above.
				toDate.DateTime = fromDate.DateTime.AddDays(14);
			}
		}

		private void BrandControl_EditValueChanged(object sender, EventArgs e)
		{
			CheckedComboBoxEdit Brand = View.FindItem("SelectedBrands").Control as CheckedComboBoxEdit;
			Guid[] brands = Brand.Properties.Items.Cast<CheckedListBoxItem>().Where(item => item.CheckState == CheckState.Checked)
                    .Select(item => (Guid)item.Value).ToArray();

			CheckedComboBoxEdit skuControl = View.FindItem("SelectedSkus").Control as CheckedComboBoxEdit;
			// Clears the checked skus before the list is swapped, so no sku stays selected from
			// the previous brand set.
			skuControl.SetEditValue(string.Empty);
			// Anonymous items carry Sku and Description, matching the ValueMember and
			// DisplayMember set in OnViewControlsCreated.
			skuControl.Properties.DataSource = new XPCollection<Sku>(session, new InOperator("Brand", brands)).Select(c => new { Sku = c, Description = c.Description }).OrderBy(c => c.Description);
			skuControl.Properties.DropDownRows = 20;
		}

		private void CustomerType_EditValueChanged(object sender, EventArgs e)
		{

			CheckedComboBoxEdit CustomerType = View.FindItem("SelectedCustomerTypes").Control as CheckedComboBoxEdit;
			Guid[] ct = CustomerType.Properties.Items.Cast<CheckedListBoxItem>().Where(item => item.CheckState == CheckState.Checked)
					.Select(item => (Guid)item.Value).ToArray();

			CheckedComboBoxEdit CustomerList = View.FindItem("SelectedCustomers").Control as CheckedComboBoxEdit;

			// Same pattern as the sku list: the checked customers are cleared before the list is
			// rebuilt for the chosen customer types.
			CustomerList.SetEditValue(string.Empty);
			CustomerList.Properties.DataSource = new XPCollection<Customer>(session, new InOperator("CustomerType", ct)).Select(c => new { Customer = c, c.CustomerName }).OrderBy(c => c.CustomerName);
			CustomerList.Properties.DropDownRows = 20;
		}
		
		private void SetFieldFormat(string caption, PivotGridField field, DevExpress.Utils.FormatType formatType, string formatString)
		{
			// Also overwrites the caption, which is why the value fields get no separate caption
			// line.
			field.Caption = caption;
			field.CellFormat.FormatType = formatType;
			field.CellFormat.FormatString = formatString;
		}

		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			// A new delegate over the same target and method compares equal, so this removes the
			// handler added in OnActivated.
			View.FindItem("VolumePivotGrid").ControlCreated -= new EventHandler<EventArgs>(VolumePivotGrid_ControlCreated);
			Promo.KPIChanged -= new PromoKPI_ChangedEventHandler(Promo_KPIChanged);
		}

		private bool IsValidData(IList<Customer> Customers, IList<Sku> Skus, IList<string> VolumeTypes, DateTime FromDate, DateTime ToDate, string value)
		{
			// Collects every failing rule, not just the first; with no skus and the from date
			// after the to date the label reads "Skus should not be empty. From Date should not
			// greater than To Date. ".
			string msg = string.Empty;
			msg += (VolumeTypes.Count > 0 ? string.Empty : "Volume Types should not be empty. ");
			msg += (value.Trim().Length > 0 ? string.Empty : "Volume Value should not be empty. ");
			msg += (Skus.Count > 0 ? string.Empty : "Skus should not be empty. ");
			msg += (Customers.Count > 0 ? string.Empty : "Customers should not be empty. ");
			msg += (FromDate <= ToDate ? string.Empty : "From Date should not greater than To Date. ");
			// On success the label is set to an empty string, which clears any earlier message.
			lblMsg.Text = msg;
			return msg.Length == 0;
		}

		/// <summary>
		/// The calculator receives the day count, the field's current value and the entered value,
		/// and returns the field's new value.
		/// </summary>
		private void UpdateValue(Func<int, double, double, double> calculator)
		{
			CheckedComboBoxEdit CustomerList = View.FindItem("SelectedCustomers").Control as CheckedComboBoxEdit;
			CheckedComboBoxEdit brands = View.FindItem("SelectedBrands").Control as CheckedComboBoxEdit;
			CheckedComboBoxEdit skus = View.FindItem("SelectedSkus").Control as CheckedComboBoxEdit;
			DateEdit fromDate = View.FindItem("SelectedFromDate").Control as DateEdit;
			DateEdit toDate = View.FindItem("SelectedToDate").Control as DateEdit;
			CheckedComboBoxEdit volumeTypes = View.FindItem("SelectedVolumeTypes").Control as CheckedComboBoxEdit;
			CalcEdit value = View.FindItem("SelectedVolume").Control as CalcEdit;
			DateTime fd = fromDate.DateTime;
			DateTime td = toDate.DateTime;
			// Inclusive day count: the 1st through the 14th gives 14, equal dates give 1; the cast
			// drops any fractional part of the span.
			int days = (int)(td - fd).TotalDays + 1;

			IList<Customer> selectedCustomers = CustomerList.Properties.Items.Cast<CheckedListBoxItem>().Where(item => item.CheckState == CheckState.Checked)
				.Select(item => (Customer)item.Value).ToList();
			IList<Sku> selectedSkus = skus.Properties.Items.Cast<CheckedListBoxItem>().Where(item => item.CheckState == CheckState.Checked)
				.Select(item => (Sku)item.Value).ToList();

			IList<string> selectedVolumeTypes = volumeTypes.Properties.Items.Cast<CheckedListBoxItem>().Where(item => item.CheckState == CheckState.Checked)
				.Select(item => (string)item.Value).ToList();

			// On failed validation nothing is written; only the message label changes.
			if (IsValidData(selectedCustomers, selectedSkus, selectedVolumeTypes, fd, td, value.Text))
			{
				// FreezeKPI is raised before the bulk edit and RefreshKPI runs once after it.
				Promo.FreezeKPI = true;
				// Every day, customer and sku combination is visited once: 3 days, 2 customers and
				// 4 skus make 24 RefreshValue calls.
				while (fd <= td)
				{
					foreach (Customer c in selectedCustomers)
					{
						foreach (Sku s in selectedSkus)
						{
							RefreshValue(c, fd, s, selectedVolumeTypes, days, calculator);
						}
					}
					fd = fd.AddDays(1);
				}
				Promo.RefreshKPI();
				if (pivotGrid != null)
					pivotGrid.RefreshData();
			}
		}

		/// <summary>
		/// Finds the line for this customer, sku and exact date, or creates one in the object
		/// space, then applies the calculator to each checked volume type.
		/// </summary>
		private void RefreshValue(Customer customer, DateTime date, Sku sku, IEnumerable<string> volumeTypes, int days, Func<int, double, double, double> calculator)
		{
			CalcEdit value = View.FindItem("SelectedVolume").Control as CalcEdit;
			// The calculator's entered value is read from the editor again on each call.
			double v = (double)value.Value;
			// Matches on exact Date equality, so a line whose date has a time part is not matched
			// and a new one is created.
			PromoVol pv = Promo.PromoVols.Where(c => c.Customer == customer && c.Sku == sku && c.Date == date).FirstOrDefault();
			if (pv == null)
			{
                pv = objectSpace.CreateObject<PromoVol>();
				pv.Sku = sku;
				pv.Customer = customer;
				pv.Date = date;
				pv.Promo = Promo;
			}

            // Each checked type updates only its own field on the line; the others keep their
            // values.
            foreach (string vt in volumeTypes)
            {
                switch (vt)
                {
                   
                    case "Uplift":
                        pv.Uplift = calculator(days, pv.Uplift, v);
                        break;
                    case "CANN":
                        pv.CANN = calculator(days, pv.CANN, v);
                        break;
                    case "PPD":
                        pv.PPD = calculator(days, pv.PPD, v);
                        break;
                }
            }
        }

        private void SetVolume_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			UpdateValue((int days, double original, double delta) =>
			{
				// Overwrites every selected field with the entered value.
				return delta;
			});
		}

		private void AddVolume_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			UpdateValue((int days, double original, double delta) =>
			{
				// Adds the entered value to the current field value.
				return original + delta;
			});
		}

		private void DistributeVolume_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			UpdateValue((int days, double original, double delta) =>
			{
				// Spreads the entered value over the days of the range: 700 over 7 days gives 100
				// per day, and each customer and sku pair gets that full per-day amount.
				return delta / days;
			});
		}

		private void AddPercentage_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			UpdateValue((int days, double original, double delta) =>
			{
				// Treats the entered value as a percent: 10 turns 200 into 220, and -50 halves it.
				return original * (1 + delta / 100);
			});
		}

		private void ClearVolume_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			UpdateValue((int days, double original, double delta) =>
			{
				// Ignores the entered value, yet IsValidData still requires the value text to be
				// non-empty.
				return 0;
			});
		}

		private void Refresh_GridView(object sender, SimpleActionExecuteEventArgs e)
		{
			// Chooses the layout by action Id, not field name; the QuarterSku action's Id is
			// "Quarter_Sku".
			SimpleAction actionRefreshGridView = sender as SimpleAction;
			// Every grouping field is first sent to the filter area, so only the fields placed
			// below show as rows or columns.
			foreach (PivotGridField field in PivotGridFieldGroupingList)
				field.SetAreaPosition(PivotArea.FilterArea, 0);
			switch (actionRefreshGridView.Id)
			{
				case "Date_Sku":
					DateField.SetAreaPosition(PivotArea.RowArea, 0);
					SkuField.SetAreaPosition(PivotArea.ColumnArea, 0);
					break;
				case "Week_Sku":
					WeekOfYearField.SetAreaPosition(PivotArea.RowArea, 0);
					SkuField.SetAreaPosition(PivotArea.ColumnArea, 0);
					break;
				case "Month_Sku":
					MonthField.SetAreaPosition(PivotArea.RowArea, 0);
					SkuField.SetAreaPosition(PivotArea.ColumnArea, 0);
					break;
				case "Quarter_Sku":
					QuarterField.SetAreaPosition(PivotArea.RowArea, 0);
					SkuField.SetAreaPosition(PivotArea.ColumnArea, 0);
					break;
				case "SkuTotal":
					SkuField.SetAreaPosition(PivotArea.RowArea, 0);
					break;
				case "CustomerTotal":
					CustomerField.SetAreaPosition(PivotArea.RowArea, 0);
					break;
				case "BrandTotal":
					BrandField.SetAreaPosition(PivotArea.RowArea, 0);
					break;
				// The position index sets nesting: 0 is the outer row field and 1 the inner one,
				// here dates within each sku.
				case "SkuDate":
					SkuField.SetAreaPosition(PivotArea.RowArea, 0);
					DateField.SetAreaPosition(PivotArea.RowArea, 1);
					break;
				case "SkuWeek":
					SkuField.SetAreaPosition(PivotArea.RowArea, 0);
					WeekOfYearField.SetAreaPosition(PivotArea.RowArea, 1);
					break;
				case "SkuMonth":
					SkuField.SetAreaPosition(PivotArea.RowArea, 0);
					MonthField.SetAreaPosition(PivotArea.RowArea, 1);
					break;
				case "SkuQuarter":
					SkuField.SetAreaPosition(PivotArea.RowArea, 0);
					QuarterField.SetAreaPosition(PivotArea.RowArea, 1);
					break;
				case "CustomerSku":
					CustomerField.SetAreaPosition(PivotArea.RowArea, 0);
					SkuField.SetAreaPosition(PivotArea.RowArea, 1);
					break;
				case "CustomerSkuDate":
					CustomerField.SetAreaPosition(PivotArea.RowArea, 0);
					SkuField.SetAreaPosition(PivotArea.RowArea, 1);
					DateField.SetAreaPosition(PivotArea.RowArea, 2);
					break;
				case "BrandSku":
					BrandField.SetAreaPosition(PivotArea.RowArea, 0);
					SkuField.SetAreaPosition(PivotArea.RowArea, 1);
					break;
				// Any action routed here whose Id is not listed above throws.
				default:
					throw new Exception("Unknow pivot format " + actionRefreshGridView.Id);
			}
		}

		private void RemoveAll_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			Promo.FreezeKPI = true;
			// Copies the lines first because the loop removes them from the collection it would
			// otherwise enumerate.
			List<PromoVol> promoVols = Promo.PromoVols.ToList();
			foreach(PromoVol pv in promoVols)
			{
				// Each line is deleted in the object space and also removed from the promotion's
				// collection.
				objectSpace.Delete(pv);
				Promo.PromoVols.Remove(pv);
			}
			if (pivotGrid != null)
				pivotGrid.RefreshData();
			// Clears any leftover validation message; this action runs without IsValidData.
			lblMsg.Text = string.Empty;
			Promo.RefreshKPI();
		}
	}
}
