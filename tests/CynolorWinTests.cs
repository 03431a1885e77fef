/*
 * Drives the Windows Forms application through its screens: the startup navigation,
 * create-edit-delete on list views, the volume planner on a new promotion and its validation
 * message. Each test takes a fresh application from Ui.Start and checks grid rows, stored business
 * objects and label text. CYNOLOR types are named with the Ns prefix, and TPS8 types by their full
 * names.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CYNOLOR.Module.BusinessObjects;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraPivotGrid;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    public class CynolorWinTests
    {
        const string Ns = "CYNOLOR.Module.BusinessObjects.";

        [Fact]
        public void StartOpensTheNavigationWithBothPartsSeeded()
        {
            var application = Ui.Start();
            // The timer tick fills groups. It stays null if the tick never runs before the
            // assertions.
            string[] groups = null;
            // A Windows Forms timer ticks on the UI thread once its message loop runs. The tick
            // stops the timer so it fires once, reads the tree and closes the main window.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                var main = Application.OpenForms.OfType<MainWindow>().Single();
                groups = main.Controls.OfType<TreeView>().Single().Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                main.Close();
            };
            timer.Start();
            application.Start();
            // The navigation tree must show these three root groups in this order.
            Assert.Equal(new[] { "CYNOLOR", "TPS8", "DataImport" }, groups);
            // These row counts match the seed counts checked in CynolorTests.
            Assert.Equal(3, Ui.Grid(Ui.Navigate(application, Ns + "Sku")).Rows.Count);
            Assert.Equal(80, Ui.Grid(Ui.Navigate(application, Ns + "Trade")).Rows.Count);
            Assert.Equal(2, Ui.Grid(Ui.Navigate(application, Ns + "PriceList")).Rows.Count);
            Assert.Equal(3, Ui.Grid(Ui.Navigate(application, Ns + "Customer")).Rows.Count);
            // The TPS8 seed has 8 brands with 2 to 9 skus each, hence 16 to 72 rows.
            Assert.InRange(Ui.Grid(Ui.Navigate(application, "TPS8.Module.BusinessObjects.Sku")).Rows.Count, 16, 72);
            Assert.Single(Ui.Grid(Ui.Navigate(application, "TPS8.Module.BusinessObjects.Promo")).Rows);
        }

        /// <summary>
        /// Parameters: the type name, the string property used as its key, and an optional
        /// collection property for detail lines (null when the type has none).
        /// </summary>
        [Theory]
        [InlineData("Customer", "CustomerCode", null)]
        [InlineData("Lookup", "Value", null)]
        [InlineData("Sku", "SkuCode", null)]
        [InlineData("Trade", "TradeType", null)]
        [InlineData("Promo", "PromoCode", null)]
        [InlineData("PriceList", "ListName", "PriceListSkus")]
        [InlineData("Budget", "BudgetName", "BudgetSpends")]
        public void ListNewEditSaveAndDelete(string type, string property, string lines)
        {
            var application = Ui.Start();
            var detail = Ui.Click(Ui.Navigate(application, Ns + type).View, "New");
            Ui.Item<StringEdit>(detail.View, property).Text = "NEW-1";
            // For master–detail types, one line is added through the nested toolbar's New button
            // and confirmed with OK before the save.
            if (lines != null)
            {
                var nested = Ui.Item<Control>(detail.View, lines);
                var toolbar = nested.Controls.OfType<FlowLayoutPanel>().Single();
                toolbar.Controls.OfType<Button>().Single(b => b.Text == "New").PerformClick();
                Ui.Click(Ui.Last.View, "OK");
            }
            Ui.Click(detail.View, "Save");
            Ui.Click(detail.View, "Close");

            var list = Ui.Navigate(application, Ns + type);
            Ui.Select(list.View, r => Ui.Cell(r, property) == "NEW-1");
            var edit = Ui.Click(list.View, "Open");
            Ui.Item<StringEdit>(edit.View, property).Text = "NEW-2";
            Ui.Click(edit.View, "Save");
            // The list reached before editing must show NEW-2 without navigating again.
            Assert.Contains(Ui.Grid(list.View.Control).Rows.Cast<DataGridViewRow>(), r => Ui.Cell(r, property) == "NEW-2");
            // Reflection finds the saved object by its key value. The line type is the first
            // generic argument of the collection property's type.
            var saved = Ui.Objects(application, edit.View.ObjectType).Cast<object>().Single(o => (string)o.GetType().GetProperty(property).GetValue(o) == "NEW-2");
            var lineType = lines == null ? null : saved.GetType().GetProperty(lines).PropertyType.GetGenericArguments()[0];
            // Exactly the one line added earlier was saved with the master.
            if (lines != null) Assert.Single((System.Collections.IList)saved.GetType().GetProperty(lines).GetValue(saved));

            list = Ui.Navigate(application, Ns + type);
            var before = Ui.Grid(list.View.Control).Rows.Count;
            // Both counts are taken before the delete, so the checks below can expect exactly one
            // fewer row and one fewer line.
            var linesBefore = lines == null ? 0 : Ui.Objects(application, lineType).Count;
            Ui.Select(list.View, r => Ui.Cell(r, property) == "NEW-2");
            Ui.Click(list.View, "Delete");
            Assert.Equal(before - 1, Ui.Grid(Ui.Navigate(application, Ns + type).View.Control).Rows.Count);
            // Deleting the master must remove its single line as well.
            if (lines != null) Assert.Equal(linesBefore - 1, Ui.Objects(application, lineType).Count);
        }

        /// <summary>
        /// Each entry holds a layout button caption, then the expected row-area fields and the
        /// expected column-area fields, comma-joined. An empty string means no fields.
        /// </summary>
        static readonly string[][] Layouts =
        {
            new[] { "Month vs Sku", "Month", "Sku" }, new[] { "Sku Month", "Sku,Month", "" }, new[] { "Brand Total", "Brand", "" },
            new[] { "Customer Total", "Customer", "" }, new[] { "Date vs Sku", "Date", "Sku" }, new[] { "Week vs Sku", "Week of Year", "Sku" },
            new[] { "Quarter vs Sku", "Quarter", "Sku" }, new[] { "Sku Total", "Sku", "" }, new[] { "Sku Date", "Sku,Date", "" },
            new[] { "Sku Quarter", "Sku,Quarter", "" }, new[] { "Sku Week", "Sku,Week of Year", "" }, new[] { "Customer Sku", "Customer,Sku", "" },
            new[] { "Brand Sku", "Brand,Sku", "" }, new[] { "Customer Sku Date", "Customer,Sku,Date", "" },
        };

        [Fact]
        public void VolumePlannerOnThePromotionScreen()
        {
            var application = Ui.Start();
            var view = Ui.Click(Ui.Navigate(application, Ns + "Promo").View, "New").View;
            var promo = (Promo)view.CurrentObject;
            Ui.Item<StringEdit>(view, "PromoCode").Text = "P2015";
            Ui.Item<DateTimeEdit>(view, "StartDate").DateTime = new DateTime(2015, 1, 1);
            Ui.Item<DateTimeEdit>(view, "EndDate").DateTime = new DateTime(2015, 1, 10);
            Ui.Item<LookupEdit>(view, "PriceList").EditValue = view.ObjectSpace.FindObject<PriceList>(DevExpress.Data.Filtering.CriteriaOperator.Parse("ListName = 'PL2015'"));

            // The test expects three sku choices after these filter selections. Two of them are
            // checked below.
            Ui.Check(Ui.Item<CheckedComboBoxEdit>(view, "SelectedCustomerTypes"), "WholeSales");
            Ui.Check(Ui.Item<CheckedComboBoxEdit>(view, "SelectedCustomers"), "Wing Hing Distributor", "7-Eleven");
            Ui.Check(Ui.Item<CheckedComboBoxEdit>(view, "SelectedBrands"), "Yoplait");
            var skus = Ui.Item<CheckedComboBoxEdit>(view, "SelectedSkus");
            Assert.Equal(3, skus.Properties.Items.Count);
            Ui.Check(skus, "Yoplat Original - 6 Packs", "Yoplat Original - XL");
            Ui.Check(Ui.Item<CheckedComboBoxEdit>(view, "SelectedVolumeTypes"), "Uplift");
            Ui.Item<DateEdit>(view, "SelectedFromDate").DateTime = new DateTime(2015, 1, 1);
            Ui.Item<DateEdit>(view, "SelectedToDate").DateTime = new DateTime(2015, 1, 10);
            var volume = Ui.Item<CalcEdit>(view, "SelectedVolume");
            var message = Ui.Item<LabelControl>(view, "msg");

            // An empty volume only sets the message; no volume lines are made.
            volume.Text = "";
            Ui.Click(view, "Set Volume");
            Assert.Equal("Volume Value should not be empty. ", message.Text);
            Assert.Empty(promo.PromoVols);

            volume.Text = "10";
            Ui.Click(view, "Set Volume");
            Assert.Equal(string.Empty, message.Text);
            // Two customers × two skus × ten days make 40 lines of 10, so 400 in all. Each sku has
            // 200 units priced at 15.01 or 15.02. The sales volume is expected as 4 × 10 × 1055.
            Assert.Equal(40, promo.PromoVols.Count);
            Assert.Equal(400, promo.PromotionVolume);
            Assert.Equal(200 * 15.01 + 200 * 15.02, promo.PromotionRevenue.Value, 6);
            Assert.Equal(4 * 10 * 1055, promo.SalesVolume);
            volume.Text = "5";
            // Adding 5 to each of the 40 lines gives 400 + 200 = 600.
            Ui.Click(view, "Add Volume");
            Assert.Equal(600, promo.PromotionVolume);
            volume.Text = "100";
            Ui.Click(view, "Distribute Volume Total");
            Assert.Equal(400, promo.PromotionVolume);
            volume.Text = "50";
            // A 50% increase on 400 gives 600.
            Ui.Click(view, "Add Volume Percentage");
            Assert.Equal(600, promo.PromotionVolume);

            var pivot = Ui.Item<XafPivotGridControl>(view, "VolumePivotGrid");
            Ui.Click(view, "Customer Total");
            var grid = Ui.Grid(pivot);
            Assert.Equal(new[] { "Customer", "Uplift", "CANN", "PPD" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            // The 600 splits evenly, 300 per customer.
            Assert.Equal(new[] { "300.00", "300.00" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value));
            foreach (var layout in Layouts)
            {
                Ui.Click(view, layout[0]);
                Assert.Equal(layout[1], Ui.Area(pivot, PivotArea.RowArea));
                Assert.Equal(layout[2], Ui.Area(pivot, PivotArea.ColumnArea));
            }

            // Clear Volume zeroes the volumes but keeps the lines. Remove All then drops them.
            Ui.Click(view, "Clear Volume");
            Assert.Equal(0, promo.PromotionVolume);
            Ui.Click(view, "Remove All");
            Assert.Empty(promo.PromoVols);
            Assert.Equal(0, promo.PromotionVolume);
            Ui.Click(view, "Save");
            // The CYNOLOR seed has no promotion, so the saved one is the only one.
            Assert.Single(Ui.Objects(application, typeof(Promo)));
        }

        [Fact]
        public void ValidationNamesEveryEmptyField()
        {
            var application = Ui.Start();
            var view = Ui.Click(Ui.Navigate(application, Ns + "Promo").View, "New").View;
            Ui.Item<DateEdit>(view, "SelectedFromDate").DateTime = new DateTime(2015, 2, 1);
            Ui.Item<DateEdit>(view, "SelectedToDate").DateTime = new DateTime(2015, 1, 1);
            Ui.Click(view, "Add Volume");
            // Each empty input is named in a fixed order, and the reversed date range is reported
            // last. Each message ends with a space.
            Assert.Equal("Volume Types should not be empty. Volume Value should not be empty. Skus should not be empty. Customers should not be empty. From Date should not greater than To Date. ",
                Ui.Item<LabelControl>(view, "msg").Text);
            // Failed validation leaves the promotion without lines.
            Assert.Empty(((Promo)view.CurrentObject).PromoVols);
        }
    }
}
