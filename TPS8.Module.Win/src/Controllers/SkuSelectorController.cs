/*
 * Drives a detail view that edits the daily volumes of one promo: it fills a pivot grid from the
 * promo's PromoSkuVol rows and lets the user pick companies, brands, skus, volume types, a date
 * range and a number. When the view's controls exist, OnViewControlsCreated builds the pivot
 * fields, binds dsPromoSkuVols to the grid and wires the checked combo boxes, and checking brands
 * narrows the sku list through Brand_EditValueChanged. The four value actions pass a formula to
 * UpdateValue, which walks every chosen date, company, sku and volume type and lets RefreshValue
 * find or create the matching row and apply the formula. The layout actions call Refresh_GridView,
 * which moves the field objects built in OnViewControlsCreated, so those must exist before a
 * layout action runs.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Actions;
using System.Linq;
using System.Collections.Generic;
using TPS8.Module.BusinessObjects;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraPivotGrid;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.XtraEditors;
using DevExpress.ExpressApp.Layout;
using DevExpress.Xpo;

namespace TPS8.Module.Win.Controllers
{
    public class SkuSelectorController : ViewController
    {
        /// <summary>
        /// Backs the Skus combo box. OnViewControlsCreated replaces it once, and
        /// Brand_EditValueChanged then clears and refills that same instance, so the combo box
        /// keeps pointing at the list it was given.
        /// </summary>
        BindingList<Sku> dsSkus = new BindingList<Sku>();
        /// <summary>
        /// Data source of the pivot grid: every existing volume row of the promo, plus each row
        /// RefreshValue creates, so new rows show up after RefreshData.
        /// </summary>
        BindingList<PromoSkuVol> dsPromoSkuVols = new BindingList<PromoSkuVol>();

        PivotGridField CompanyField;
        PivotGridField PromoField;
        PivotGridField BrandField;
        PivotGridField SkuField;
        PivotGridField DateField;
        PivotGridField WeekOfYearField;
        PivotGridField MonthField;
        PivotGridField QuarterField;
        PivotGridField BaseVolField;
        PivotGridField UpliftVolField;
        PivotGridField CannVolField;
        PivotGridField PPDVolField;
        PivotGridField ProjectVolField;
        PivotGridField ActualVolField;
        /// <summary>
        /// Every row and column field. Refresh_GridView first sends all of these to the filter
        /// area, so a field left out of this list would stay wherever an earlier layout put it.
        /// </summary>
        List<PivotGridField> PivotGridFieldGroupingList = new List<PivotGridField>();
        /// <summary>
        /// Measure fields that stay in the data area, since no layout moves them.
        /// </summary>
        List<PivotGridField> PivotGridFieldValueList = new List<PivotGridField>();

        private SimpleAction SetValue;
        private SimpleAction SkuTotal;
        private SimpleAction AddValue;
        private SimpleAction DistributeValue;
        private SimpleAction AddPercentage;
        private SimpleAction SkuMonthDate;
        private SimpleAction BrandTotal;
        private SimpleAction MonthDateSku;
        private SimpleAction MonthDate_Sku;
        private SimpleAction BrandSkuMonthDate;
        private SimpleAction BrandMonthDate;
        private SimpleAction MonthDate_Brand;
        private SimpleAction SkuDate;
        private SimpleAction BrandDate;
        private SimpleAction Company_Sku;
        private SimpleAction CompanyTotal;
        private SimpleAction SkuCompany;
        /// <summary>
        /// Owns every action created in InitializeComponent and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public SkuSelectorController()
        {
            InitializeComponent();
            // InitializeComponent must run first, since it creates both the actions and the
            // container that RegisterActions hands to the framework.
            RegisterActions(components);
        }

        /// <summary>
        /// Holds the combo boxes whose tooltips mirror their checked text. OnViewControlsCreated
        /// makes a new instance for each property editor and sets only one field, so each handler
        /// only touches the control it was subscribed for.
        /// </summary>
        class CheckedEditTooltips
        {
            public CheckedComboBoxEdit BrandControl;
            public CheckedComboBoxEdit CompanyControl;
            public CheckedComboBoxEdit SkuControl;
            public CheckedComboBoxEdit VolTypeControl;

            public void UpdateBrandTooltip(object sender, EventArgs arg)
            {
                // A null EditValue, as when nothing is checked, gives an empty tooltip instead of
                // calling ToString on null.
                BrandControl.ToolTip = BrandControl.EditValue == null ? string.Empty : BrandControl.EditValue.ToString();
            }

            public void UpdateCompanyTooltip(object sender, EventArgs arg)
            {
                CompanyControl.ToolTip = CompanyControl.EditValue == null ? string.Empty : CompanyControl.EditValue.ToString();
            }

            public void UpdateSkuTooltip(object sender, EventArgs arg)
            {
                SkuControl.ToolTip = SkuControl.EditValue == null ? string.Empty : SkuControl.EditValue.ToString();
            }

            public void UpdateVolTypeTooltip(object sender, EventArgs arg)
            {
                VolTypeControl.ToolTip = VolTypeControl.EditValue == null ? string.Empty : VolTypeControl.EditValue.ToString();
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The grid and editors need their controls, so setup waits for ViewControlsCreated
            // instead of running here.
            this.ViewControlsCreated += new System.EventHandler(this.OnViewControlsCreated);
        }

        protected void OnViewControlsCreated(object sender, EventArgs e)
        {
            // Access and customize the target View control.
            var skuSelector = (View.CurrentObject as SkuSelector);
            // With no promo the method stops here, leaving the pivot grid without fields or data
            // and the combo boxes without lists or handlers.
            var promo = skuSelector.Promo;
            if (promo == null)
                return;
            // Copies every volume row of every PromoSku of the promo into the grid's list; ToList
            // takes a snapshot of each collection before it is walked.
            foreach (var promoSku in promo.PromoSkus.ToList())
                foreach (var d in promoSku.Vols.ToList())
                    dsPromoSkuVols.Add(d);

            // First throws if the layout has no control item with Id PivotGrid.
            XafPivotGridControl xafPivotGridControl = (View as DetailView).GetItems<ControlDetailItem>().Where(c => c.Id == "PivotGrid").First().Control as XafPivotGridControl;
            // Month, week, quarter and day fields all read the same Date property and differ only
            // in GroupInterval; a row dated 15 March falls under month 3 and quarter 1.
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
            CompanyField = new PivotGridField("Company", PivotArea.RowArea);
            CompanyField.Caption = "Company";
            // Promo, brand and sku are reached through the PromoSku reference path of each volume
            // row.
            PromoField = new PivotGridField("PromoSku.Promo", PivotArea.ColumnArea);
            PromoField.Caption = "Promo";
            BrandField = new PivotGridField("PromoSku.Sku.Brand", PivotArea.ColumnArea);
            BrandField.Caption = "Brand";
            SkuField = new PivotGridField("PromoSku.Sku", PivotArea.ColumnArea);
            SkuField.Caption = "Sku";
            BaseVolField = new PivotGridField("BaseVol", PivotArea.DataArea);
            // Each measure gets its caption and a numeric cell format with thousands separators
            // and two decimals, so 12345.6 shows as 12,345.60.
            SetFieldFormat("Base", BaseVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");
            UpliftVolField = new PivotGridField("UpliftVol", PivotArea.DataArea);
            SetFieldFormat("Uplift", UpliftVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");
            CannVolField = new PivotGridField("CannVol", PivotArea.DataArea);
            SetFieldFormat("Cann", CannVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");
            PPDVolField = new PivotGridField("PPDVol", PivotArea.DataArea);
            SetFieldFormat("PPD", PPDVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");
            ProjectVolField = new PivotGridField("ProjectVol", PivotArea.DataArea);
            SetFieldFormat("Project", ProjectVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");
            ActualVolField = new PivotGridField("ActualVol", PivotArea.DataArea);
            SetFieldFormat("Actual", ActualVolField, DevExpress.Utils.FormatType.Numeric, "0,0.00");

            // This order is the order in which Refresh_GridView sends the fields to the filter
            // area.
            PivotGridFieldGroupingList.AddRange(new PivotGridField[] { 
                QuarterField,
                MonthField, 
                WeekOfYearField,
                DateField,
                PromoField,
                BrandField, 
                SkuField, 
                CompanyField, 
            });
            PivotGridFieldValueList.AddRange(new PivotGridField[] { 
             BaseVolField, 
              UpliftVolField, 
              CannVolField, 
              PPDVolField, 
              ProjectVolField, 
              ActualVolField 
            });
            xafPivotGridControl.Fields.AddRange(PivotGridFieldGroupingList.ToArray());
            xafPivotGridControl.Fields.AddRange(PivotGridFieldValueList.ToArray());
            xafPivotGridControl.DataSource = dsPromoSkuVols;
            // Property editors whose control has not been created yet are skipped.
            foreach (var item in (this.View as DetailView).GetItems<PropertyEditor>())
            {
                if (item.Control != null)
                {

                    // A fresh holder for each editor; only the field matching this editor is
                    // filled below.
                    var tooltips = new CheckedEditTooltips();
                    switch (item.PropertyName)
                    {
                        case "Promo":
                            var promoLookupEdit = item.Control as LookupEdit;
                            promoLookupEdit.EditValue = promo;
                            promoLookupEdit.Properties.ReadOnly = true;
                            // The promo is shown read-only; continue moves on to the next editor.
                            continue;
                        case "PromoDescription":
                            var promoDescriptionStringEdit = item.Control as StringEdit;
                            promoDescriptionStringEdit.Text = promo.Description;
                            promoDescriptionStringEdit.Properties.ReadOnly = true;
                            continue;
                        case "Brands":
                            tooltips.BrandControl = item.Control as CheckedComboBoxEdit;
                            // Offers every Brand in the object space, ordered by name; a change of
                            // check marks rebuilds the sku list and then refreshes the tooltip, in
                            // the order the handlers are added.
                            tooltips.BrandControl.Properties.DataSource = ObjectSpace.GetObjects<Brand>().OrderBy(c => c.BrandName);
                            tooltips.BrandControl.Properties.DropDownRows = 20;
                            tooltips.BrandControl.EditValueChanged += new EventHandler(Brand_EditValueChanged);
                            tooltips.BrandControl.EditValueChanged += new EventHandler(tooltips.UpdateBrandTooltip);
                            continue;
                        case "Companies":
                            tooltips.CompanyControl = item.Control as CheckedComboBoxEdit;
                            // Only the promo's own companies can be picked, so UpdateValue only
                            // creates rows for those companies.
                            tooltips.CompanyControl.Properties.DataSource = promo.Companies.ToList();
                            tooltips.CompanyControl.Properties.DropDownRows = 20;
                            tooltips.CompanyControl.EditValueChanged += new EventHandler(tooltips.UpdateCompanyTooltip);
                            continue;
                        case "Skus":
                            tooltips.SkuControl = item.Control as CheckedComboBoxEdit;
                            // Until a brand is checked, every Sku is offered, ordered by the text
                            // formed from its Brand followed by its Description.
                            dsSkus = new BindingList<Sku>(ObjectSpace.GetObjects<Sku>().OrderBy(c => c.Brand + c.Description).ToList());
                            tooltips.SkuControl.Properties.DataSource = dsSkus;
                            tooltips.SkuControl.Properties.DropDownRows = 20;
                            tooltips.SkuControl.EditValueChanged += new EventHandler(tooltips.UpdateSkuTooltip);
                            continue;
                        case "VolTypes":
                            tooltips.VolTypeControl = item.Control as CheckedComboBoxEdit;
                            // Every VolType value, ordered by name rather than by numeric value;
                            // UpdateValue later casts each checked item back to VolType.
                            tooltips.VolTypeControl.Properties.DataSource = ((VolType[])Enum.GetValues(typeof(VolType))).OrderBy(c => c.ToString());
                            tooltips.VolTypeControl.Properties.DropDownRows = 20;
                            tooltips.VolTypeControl.EditValueChanged += new EventHandler(tooltips.UpdateVolTypeTooltip);
                            continue;
                    }
                }
            }
        }

        private void Brand_EditValueChanged(object sender, EventArgs e)
        {
            // Both lookups use First, which throws if the view has no Skus or Brands editor.
            var skusCc = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "Skus").First().Control as CheckedComboBoxEdit;
            var brandsCc = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "Brands").First().Control as CheckedComboBoxEdit;
            // Remembers which skus were checked before dsSkus is emptied.
            var LastCheckedSkus = new List<Sku>();
            foreach (CheckedListBoxItem item in skusCc.Properties.Items)
                if (item.CheckState == CheckState.Checked)
                    LastCheckedSkus.Add(item.Value as Sku);
            dsSkus.Clear();
            // Refills the list with the skus of each checked brand, by SkuCode within a brand,
            // with brands in the order of the combo box.
            foreach (CheckedListBoxItem item in brandsCc.Properties.Items)
            {
                if (item.CheckState == CheckState.Checked)
                {
                    var brand = item.Value as Brand;
                    foreach (var sku in brand.Skus.OrderBy(c => c.SkuCode))
                        dsSkus.Add(sku);
                }
            }
            // Re-checks items whose Sku has the same Oid as one remembered. A sku whose brand was
            // unchecked is no longer listed and stays unchecked: with A1 and B1 checked and brand
            // B then unchecked, only A1 remains checked.
            foreach (var checkedSku in LastCheckedSkus)
            {
                foreach (CheckedListBoxItem item in skusCc.Properties.Items)
                {
                    if ((item.Value as Sku).Oid == checkedSku.Oid)
                    {
                        item.CheckState = CheckState.Checked;
                        break;
                    }
                }
            }
            // Alternates the drop-down height on each call: 20 becomes 21 and 21 becomes 20.
            skusCc.Properties.DropDownRows = 41 - skusCc.Properties.DropDownRows;
            // Rebuilds the edit value text from the new check marks.
            skusCc.RefreshEditValue();
        }

        /// <summary>
        /// Applies the formula to one volume field of one row keyed by sku, date and company,
        /// creating the PromoSku and PromoSkuVol if absent. The entered number is read from the
        /// Value editor here, and calculator receives days, the field's current amount and that
        /// number.
        /// </summary>
        private void RefreshValue(Company company, DateTime date, Sku sku, VolType voltype, int days, Func<int, double, double, double> calculator)
        {
            var promo = (View.CurrentObject as SkuSelector).Promo;
            var ValueDoubleEdit = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "Value").First().Control as DoubleEdit;
            var value = (double)ValueDoubleEdit.Value;

            var os = View.ObjectSpace;
            PromoSkuVol promoSkuVol = null;
            // Skus are matched by Oid rather than by reference.
            var promoSku = promo.PromoSkus.Where(c => c.Sku.Oid == sku.Oid).FirstOrDefault();
            if (promoSku == null)
            {
                // A new PromoSku has no rows yet, so the row lookup is skipped and a row is always
                // created below.
                promoSku = os.CreateObject<PromoSku>();
                promoSku.Promo = promo;
                promoSku.Sku = sku;
                promo.PromoSkus.Add(promoSku);
                promoSkuVol = null;
            }
            else
            {
                // The date must match exactly, including time of day, and the company must match
                // by Oid.
                promoSkuVol = promoSku.Vols.Where(c => c.Date == date && c.Company.Oid == company.Oid).FirstOrDefault();
            }

            if (promoSkuVol == null)
            {
                promoSkuVol = os.CreateObject<PromoSkuVol>();
                promoSkuVol.PromoSku = promoSku;
                promoSkuVol.Date = date;
                promoSkuVol.Company = company;
                promoSku.Vols.Add(promoSkuVol);
                // Adding the row to dsPromoSkuVols puts it in the pivot grid's data; the object
                // space tracks it as a new object.
                dsPromoSkuVols.Add(promoSkuVol);
            }

            // VolType values without a case here leave the row untouched. VolType.Project falls
            // into that group, since it has no case.
            switch (voltype)
            {
                case VolType.Actual:
                    promoSkuVol.ActualVol = calculator(days, promoSkuVol.ActualVol, value);
                    break;
                case VolType.Base:
                    promoSkuVol.BaseVol = calculator(days, promoSkuVol.BaseVol, value);
                    break;
                case VolType.Cann:
                    promoSkuVol.CannVol = calculator(days, promoSkuVol.CannVol, value);
                    break;
                case VolType.PPD:
                    promoSkuVol.PPDVol = calculator(days, promoSkuVol.PPDVol, value);
                    break;
                case VolType.Uplift:
                    promoSkuVol.UpliftVol = calculator(days, promoSkuVol.UpliftVol, value);
                    break;
            }
        }

        /// <summary>
        /// Reads all selections from the view's editors and calls RefreshValue once per date,
        /// company, sku and volume type, then refreshes the pivot grid. From 1 to 3 March with two
        /// companies, one sku and two types that is 3 × 2 × 1 × 2 = 12 calls.
        /// </summary>
        private void UpdateValue(Func<int, double, double, double> calculator, bool IsRemove = false)
        {
            var skuCc = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "Skus").First().Control as CheckedComboBoxEdit;
            var brandCc = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "Brands").First().Control as CheckedComboBoxEdit;
            var volTypeCc = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "VolTypes").First().Control as CheckedComboBoxEdit;
            var ValueDoubleEdit = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "Value").First().Control as DoubleEdit;
            var dateFromEdit = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "FromDate").First().Control as DateTimeEdit;
            var dateToEdit = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "ToDate").First().Control as DateTimeEdit;
            var companyCc = (View as DetailView).GetItems<PropertyEditor>().Where(c => c.PropertyName == "Companies").First().Control as CheckedComboBoxEdit;

            var dateFrom = dateFromEdit.DateTime;
            var dateTo = dateToEdit.DateTime;
            var value = (double)ValueDoubleEdit.Value;
            // Inclusive day count: 1 March to 3 March gives 2 + 1 = 3. The int cast drops any part
            // day left by differing times of day.
            var days = (int)(dateTo - dateFrom).TotalDays + 1;
            // An empty selection in any of these three lists means RefreshValue is never called,
            // though the grid is still refreshed.
            var companies = companyCc.Properties.Items.Cast<CheckedListBoxItem>().Where(item => item.CheckState == CheckState.Checked).Select(item => item.Value as Company).ToList();
            var skus = skuCc.Properties.Items.Cast<CheckedListBoxItem>().Where(item => item.CheckState == CheckState.Checked).Select(item => item.Value as Sku).ToList();
            var volTypes = volTypeCc.Properties.Items.Cast<CheckedListBoxItem>().Where(item => item.CheckState == CheckState.Checked).Select(item => (VolType)item.Value).ToList();
            // If ToDate is before FromDate the loop does not run at all.
            while (dateFrom <= dateTo)
            {
                foreach (var company in companies)
                {
                    foreach (var sku in skus)
                    {
                        foreach (var volType in volTypes)
                        {
                            RefreshValue(company, dateFrom, sku, volType, days, calculator);
                        }
                    }
                }
                dateFrom = dateFrom.AddDays(1);
            }
            // Refreshing makes the grid recompute its totals from the changed and added rows.
            var xafPivotGridControl = (View as DetailView).GetItems<ControlDetailItem>().Where(c => c.Id == "PivotGrid").First().Control as XafPivotGridControl;
            xafPivotGridControl.RefreshData();
        }

        void SetFieldFormat(string caption, PivotGridField field, DevExpress.Utils.FormatType formatType, string formatString)
        {
            field.Caption = caption;
            field.CellFormat.FormatType = formatType;
            field.CellFormat.FormatString = formatString;
        }

        private void Refresh_GridView(object sender, SimpleActionExecuteEventArgs e)
        {
            var action = sender as SimpleAction;

            // Sends every grouping field to the filter area first, so each layout starts from the
            // same base and only the fields named below show as rows or columns; measure fields
            // stay in the data area.
            foreach (var item in PivotGridFieldGroupingList)
                item.SetAreaPosition(PivotArea.FilterArea, 0);
            // Cases match on action Id, so a new layout action needs its Id added here, or the
            // default throws.
            switch (action.Id)
            {
                case "SkuTotal":
                    SkuField.SetAreaPosition(PivotArea.RowArea, 0);
                    break;
                case "CompanyTotal":
                    CompanyField.SetAreaPosition(PivotArea.RowArea, 0);
                    break;
                case "SkuDate":
                    SkuField.SetAreaPosition(PivotArea.RowArea, 0);
                    DateField.SetAreaPosition(PivotArea.RowArea, 1);
                    break;
                case "SkuCompany":
                    SkuField.SetAreaPosition(PivotArea.RowArea, 0);
                    CompanyField.SetAreaPosition(PivotArea.RowArea, 1);
                    break;
                case "MonthDateSku":
                    MonthField.SetAreaPosition(PivotArea.RowArea, 0);
                    DateField.SetAreaPosition(PivotArea.RowArea, 1);
                    SkuField.SetAreaPosition(PivotArea.RowArea, 2);
                    break;
                case "SkuMonthDate":
                    SkuField.SetAreaPosition(PivotArea.RowArea, 0);
                    MonthField.SetAreaPosition(PivotArea.RowArea, 1);
                    DateField.SetAreaPosition(PivotArea.RowArea, 2);
                    break;
                case "MonthDate_Sku":
                    MonthField.SetAreaPosition(PivotArea.RowArea, 0);
                    DateField.SetAreaPosition(PivotArea.RowArea, 1);
                    // Layout Ids with an underscore put the last field in the column area, giving
                    // a cross table instead of nested rows.
                    SkuField.SetAreaPosition(PivotArea.ColumnArea, 0);
                    break;
                case "Company_Sku":
                    CompanyField.SetAreaPosition(PivotArea.RowArea, 0);
                    SkuField.SetAreaPosition(PivotArea.ColumnArea, 0);
                    break;
                case "BrandTotal":
                    BrandField.SetAreaPosition(PivotArea.RowArea, 0);
                    break;
                case "BrandDate":
                    BrandField.SetAreaPosition(PivotArea.RowArea, 0);
                    DateField.SetAreaPosition(PivotArea.RowArea, 1);
                    break;
                case "BrandMonthDate":
                    BrandField.SetAreaPosition(PivotArea.RowArea, 0);
                    MonthField.SetAreaPosition(PivotArea.RowArea, 1);
                    DateField.SetAreaPosition(PivotArea.RowArea, 2);
                    break;
                case "BrandSkuMonthDate":
                    BrandField.SetAreaPosition(PivotArea.RowArea, 0);
                    SkuField.SetAreaPosition(PivotArea.RowArea, 1);
                    MonthField.SetAreaPosition(PivotArea.RowArea, 2);
                    DateField.SetAreaPosition(PivotArea.RowArea, 3);
                    break;
                case "MonthDate_Brand":
                    MonthField.SetAreaPosition(PivotArea.RowArea, 0);
                    DateField.SetAreaPosition(PivotArea.RowArea, 1);
                    BrandField.SetAreaPosition(PivotArea.ColumnArea, 0);
                    break;
                default:
                    throw new Exception("Unknow pivot format " + action.Id);
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Removes the handler added in OnActivated and empties the lists it filled, so a
            // reactivated controller subscribes once and configures its new view afresh.
            this.ViewControlsCreated -= new System.EventHandler(this.OnViewControlsCreated);
            dsPromoSkuVols.Clear();
            PivotGridFieldGroupingList.Clear();
            PivotGridFieldValueList.Clear();
            // Unsubscribe from previously subscribed events and release other references and resources.
        }

        private void DistributeValue_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // Each row gets an equal share of Value whatever it held before: 300 over 3 days gives
            // 100 per day, for each company, sku and volume type separately.
            UpdateValue((days, original, delta) => delta / days);
        }

        private void AddValue_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // Adds Value to the current amount: 50 plus 20 gives 70.
            UpdateValue((days, original, delta) => original + delta);
        }

        private void AddPercentage_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // Raises the amount by Value percent: 50 with 10 gives 50 × 1.1 = 55, and a negative
            // Value lowers it.
            UpdateValue((days, original, delta) => original * (1 + delta / 100));
        }

        private void SetValue_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // Overwrites the amount with Value, ignoring the old one.
            UpdateValue((days, original, delta) => delta);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the container disposes every action created in it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the actions in one container. Actions in category SkuSelectorActions each call
        /// their own value handler, while those in PivotGridView all share Refresh_GridView, which
        /// tells them apart by Id; TargetViewId ties the controller to the SkuSelector detail view.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SetValue = new SimpleAction(this.components);
            this.SkuTotal = new SimpleAction(this.components);
            this.AddValue = new SimpleAction(this.components);
            this.DistributeValue = new SimpleAction(this.components);
            this.AddPercentage = new SimpleAction(this.components);
            this.SkuMonthDate = new SimpleAction(this.components);
            this.BrandTotal = new SimpleAction(this.components);
            this.MonthDateSku = new SimpleAction(this.components);
            this.MonthDate_Sku = new SimpleAction(this.components);
            this.BrandSkuMonthDate = new SimpleAction(this.components);
            this.BrandMonthDate = new SimpleAction(this.components);
            this.MonthDate_Brand = new SimpleAction(this.components);
            this.SkuDate = new SimpleAction(this.components);
            this.BrandDate = new SimpleAction(this.components);
            this.Company_Sku = new SimpleAction(this.components);
            this.CompanyTotal = new SimpleAction(this.components);
            this.SkuCompany = new SimpleAction(this.components);

            this.SetValue.Caption = "Set Value";
            this.SetValue.Category = "SkuSelectorActions";
            this.SetValue.ConfirmationMessage = null;
            this.SetValue.Id = "SetValue";
            this.SetValue.IsExecuting = false;
            this.SetValue.ToolTip = null;
            this.SetValue.Execute += new SimpleActionExecuteEventHandler(this.SetValue_Execute);

            this.SkuTotal.Caption = "Sku Total";
            this.SkuTotal.Category = "PivotGridView";
            this.SkuTotal.ConfirmationMessage = null;
            this.SkuTotal.Id = "SkuTotal";
            this.SkuTotal.IsExecuting = false;
            this.SkuTotal.ToolTip = null;
            this.SkuTotal.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.AddValue.Caption = "Add Value";
            this.AddValue.Category = "SkuSelectorActions";
            this.AddValue.ConfirmationMessage = null;
            this.AddValue.Id = "AddValue";
            this.AddValue.IsExecuting = false;
            this.AddValue.ToolTip = null;
            this.AddValue.Execute += new SimpleActionExecuteEventHandler(this.AddValue_Execute);

            this.DistributeValue.Caption = "Distribute Value";
            this.DistributeValue.Category = "SkuSelectorActions";
            this.DistributeValue.ConfirmationMessage = null;
            this.DistributeValue.Id = "DistributeValue";
            this.DistributeValue.IsExecuting = false;
            this.DistributeValue.ToolTip = null;
            this.DistributeValue.Execute += new SimpleActionExecuteEventHandler(this.DistributeValue_Execute);

            this.AddPercentage.Caption = "Add Percentage";
            this.AddPercentage.Category = "SkuSelectorActions";
            this.AddPercentage.ConfirmationMessage = null;
            this.AddPercentage.Id = "AddPercentage";
            this.AddPercentage.IsExecuting = false;
            this.AddPercentage.ToolTip = null;
            this.AddPercentage.Execute += new SimpleActionExecuteEventHandler(this.AddPercentage_Execute);

            this.SkuMonthDate.Caption = "Sku Month Date";
            this.SkuMonthDate.Category = "PivotGridView";
            this.SkuMonthDate.ConfirmationMessage = null;
            this.SkuMonthDate.Id = "SkuMonthDate";
            this.SkuMonthDate.IsExecuting = false;
            this.SkuMonthDate.ToolTip = null;
            this.SkuMonthDate.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.BrandTotal.Caption = "Brand Total";
            this.BrandTotal.Category = "PivotGridView";
            this.BrandTotal.ConfirmationMessage = null;
            this.BrandTotal.Id = "BrandTotal";
            this.BrandTotal.IsExecuting = false;
            this.BrandTotal.ToolTip = null;
            this.BrandTotal.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.MonthDateSku.Caption = "Month Date Sku";
            this.MonthDateSku.Category = "PivotGridView";
            this.MonthDateSku.ConfirmationMessage = null;
            this.MonthDateSku.Id = "MonthDateSku";
            this.MonthDateSku.IsExecuting = false;
            this.MonthDateSku.ToolTip = null;
            this.MonthDateSku.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.MonthDate_Sku.Caption = "MonthDate vs Sku";
            this.MonthDate_Sku.Category = "PivotGridView";
            this.MonthDate_Sku.ConfirmationMessage = null;
            this.MonthDate_Sku.Id = "MonthDate_Sku";
            this.MonthDate_Sku.IsExecuting = false;
            this.MonthDate_Sku.ToolTip = null;
            this.MonthDate_Sku.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.BrandSkuMonthDate.Caption = "Brand Sku Month Date";
            this.BrandSkuMonthDate.Category = "PivotGridView";
            this.BrandSkuMonthDate.ConfirmationMessage = null;
            this.BrandSkuMonthDate.Id = "BrandSkuMonthDate";
            this.BrandSkuMonthDate.IsExecuting = false;
            this.BrandSkuMonthDate.ToolTip = null;
            this.BrandSkuMonthDate.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.BrandMonthDate.Caption = "Brand Month Date";
            this.BrandMonthDate.Category = "PivotGridView";
            this.BrandMonthDate.ConfirmationMessage = null;
            this.BrandMonthDate.Id = "BrandMonthDate";
            this.BrandMonthDate.IsExecuting = false;
            this.BrandMonthDate.ToolTip = null;
            this.BrandMonthDate.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.MonthDate_Brand.Caption = "Month Date vs Brand";
            this.MonthDate_Brand.Category = "PivotGridView";
            this.MonthDate_Brand.ConfirmationMessage = null;
            this.MonthDate_Brand.Id = "MonthDate_Brand";
            this.MonthDate_Brand.IsExecuting = false;
            this.MonthDate_Brand.ToolTip = null;
            this.MonthDate_Brand.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.SkuDate.Caption = "Sku Date";
            this.SkuDate.Category = "PivotGridView";
            this.SkuDate.ConfirmationMessage = null;
            this.SkuDate.Id = "SkuDate";
            this.SkuDate.IsExecuting = false;
            this.SkuDate.ToolTip = null;
            this.SkuDate.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.BrandDate.Caption = "Brand Date";
            this.BrandDate.Category = "PivotGridView";
            this.BrandDate.ConfirmationMessage = null;
            this.BrandDate.Id = "BrandDate";
            this.BrandDate.IsExecuting = false;
            this.BrandDate.ToolTip = null;
            this.BrandDate.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.Company_Sku.Caption = "Company vs Sku";
            this.Company_Sku.Category = "PivotGridView";
            this.Company_Sku.ConfirmationMessage = null;
            this.Company_Sku.Id = "Company_Sku";
            this.Company_Sku.IsExecuting = false;
            this.Company_Sku.ToolTip = null;
            this.Company_Sku.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.CompanyTotal.Caption = "Company Total";
            this.CompanyTotal.Category = "PivotGridView";
            this.CompanyTotal.ConfirmationMessage = null;
            this.CompanyTotal.Id = "CompanyTotal";
            this.CompanyTotal.IsExecuting = false;
            this.CompanyTotal.ToolTip = null;
            this.CompanyTotal.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.SkuCompany.Caption = "Sku Company";
            this.SkuCompany.Category = "PivotGridView";
            this.SkuCompany.ConfirmationMessage = null;
            this.SkuCompany.Id = "SkuCompany";
            this.SkuCompany.IsExecuting = false;
            this.SkuCompany.ToolTip = null;
            this.SkuCompany.Execute += new SimpleActionExecuteEventHandler(this.Refresh_GridView);

            this.TargetViewId = "SkuSelector_DetailView";
            this.TypeOfView = typeof(DevExpress.ExpressApp.View);
        }
    }
}
