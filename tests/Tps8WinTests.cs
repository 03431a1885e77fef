/*
 * Drives the trade-promotion Windows app end to end through its real forms, then checks the stored
 * objects and the controls. One set of tests pastes tab-separated rows into the import dialogs and
 * counts the saved SKUs, brands, companies and trades. The other tests open the first promotion
 * and check its nested SKU grid and the SKU selector dialog. Every modal dialog is handled by a
 * callback registered with Ui.WhenShown before the call that opens it. Ui.Rethrow then reports any
 * failure raised inside a dialog on the test's own stack.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraPivotGrid;
using TPS8.Module.BusinessObjects;
using TPS8.Module.Win.Editors;
using Xunit;
using Trade = CYNOLOR.Module.BusinessObjects.Trade;
using View = DevExpress.ExpressApp.View;

namespace Tests
{
    public class Tps8WinTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test starts its own application
        /// after Ui.Start has disposed the forms left by the last test.
        /// </summary>
        readonly XafApplication application = Ui.Start();

        /// <summary>Runs an import item from the navigation, pasting the rows; returns any message shown.</summary>
        string Import(string id, params string[] rows)
        {
            // Stays null unless a second dialog shows after OK is pressed, so a successful import
            // returns null.
            string message = null;
            // Registered before ShowNavigationItem because opening the item shows the import form
            // modally and blocks until that form closes.
            Ui.WhenShown(f => f is frmImport, form =>
            {
                // Checks that the navigation item opened its own import form, whose title is the
                // item's caption.
                Assert.Equal(application.NavigationItems.Single(i => i.Item2.Id == id).Item2.Caption, form.Text);
                Ui.Find<TextBox>(form).Text = string.Join(Environment.NewLine, rows);
                // Registered inside the import form's callback, before OK is pressed, and marked
                // optional because a clean import may show no further dialog. Any non-import modal
                // form counts, which is how the failure message box is caught.
                Ui.WhenShown(f => !(f is frmImport), box =>
                {
                    // The dialog's message is read from a non-public instance field named
                    // msgbox_text when its type has one, otherwise from the form's caption;
                    // closing the box lets the import finish.
                    var text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    message = text == null ? box.Text : (string)text.GetValue(box);
                    box.Close();
                }, true);
                Ui.Press(form, "OK");
            });
            application.ShowNavigationItem(application.NavigationItems.Single(i => i.Item2.Id == id).Item2);
            // Runs after the blocking call has returned, so any assertion that failed inside
            // either dialog surfaces here.
            Ui.Rethrow();
            return message;
        }

        [Fact]
        public void ImportsFromTheNavigation()
        {
            var skus = Ui.Objects(application, typeof(Sku)).Count;
            Assert.Null(Import("SkuImport", "NEW-1\tFirst\tMars", "NEW-2\tSecond\tKraft", "Mars - Sku001\tRenamed\tKraft"));
            Assert.Null(Import("BrandImport", "Brand X", "Brand Y", "Mars"));
            Assert.Null(Import("CompanyImport", "Company X", "Company Y"));
            Assert.Null(Import("POSImport", "WHD\tYop-Original XL\t2015-03-01\t12\t2.5", "7-11\tYop-Original XL\t2015-03-02\t4\t2"));
            Assert.Null(Import("SalesImport", "WHD\tYop-Original XL\t2015-03-01\t6\t3", "7-11\tYop-Original 6 Packs\t2015-03-01\t1\t1"));

            Assert.Equal(skus + 2, Ui.Objects(application, typeof(Sku)).Count);
            var renamed = Ui.Objects(application, typeof(Sku)).Cast<Sku>().Single(s => s.SkuCode == "Mars - Sku001");
            Assert.Equal("Renamed", renamed.Description);
            Assert.Equal("Kraft", renamed.Brand.BrandName);
            Assert.Equal("Mars", Ui.Objects(application, typeof(Sku)).Cast<Sku>().Single(s => s.SkuCode == "NEW-1").Brand.BrandName);
            // Two brand rows are new and one repeats an existing name, so the expected total
            // depends on the number of brands already stored.
            Assert.Equal(10, Ui.Objects(application, typeof(Brand)).Count);
            Assert.Equal(2, Ui.Objects(application, typeof(Company)).Cast<Company>().Count(c => c.Name.StartsWith("Company ")));
            // Only March trades are kept, which isolates the two retail rows from POSImport and
            // the two sales rows from SalesImport.
            var trades = Ui.Objects(application, typeof(Trade)).Cast<Trade>().Where(t => t.Date.Month == 3).ToList();
            Assert.Equal(new[] { "Retail", "Retail", "Sales", "Sales" }, trades.Select(t => t.TradeType).OrderBy(t => t));
            Assert.Equal(30, trades.Single(t => t.TradeType == "Retail" && t.Customer.CustomerCode == "WHD").Volume * 2.5);
            // The sales row with volume 1 named the 6-pack SKU, so this checks that each row
            // resolves its own SKU code.
            Assert.Equal("Yop-Original 6 Packs", trades.Single(t => t.TradeType == "Sales" && t.Volume == 1).Sku.SkuCode);
        }

        [Fact]
        public void ABadCellSavesNothingOfThatImport()
        {
            var trades = Ui.Objects(application, typeof(Trade)).Count;
            // The second row's volume is the word "six", so parsing fails even though the first
            // row is valid.
            var message = Import("SalesImport", "WHD\tYop-Original XL\t2015-03-01\t6\t3", "WHD\tYop-Original XL\t2015-03-02\tsix\t3");
            Assert.StartsWith("Import Failed.", message);
            // An unchanged trade count proves the valid first row was not saved either, so the
            // import is all or nothing.
            Assert.Equal(trades, Ui.Objects(application, typeof(Trade)).Count);
        }

        DetailView OpenDemoPromotion()
        {
            // Selects the first row of the promotion list and opens it with the toolbar's Open
            // button, giving that promotion's detail view.
            var list = Ui.Navigate(application, "TPS8.Module.BusinessObjects.Promo");
            Ui.Select(list.View, r => true);
            return (DetailView)Ui.Click(list.View, "Open").View;
        }

        [Fact]
        public void TheNestedSkuListShowsFooterSummaries()
        {
            var skus = (Control)OpenDemoPromotion().FindItem("PromoSkus").Control;
            var grid = Ui.Find<XafGridView>(skus);
            Assert.True(grid.OptionsView.ShowFooter);
            var baseVol = grid.Columns.Single(c => c.FieldName == "BaseVol").Summary;
            Assert.Equal(new[] { SummaryItemType.Sum, SummaryItemType.Average }, baseVol.Select(s => s.SummaryType).ToArray());
            // The sum over the three SKU rows is 3 × 12,400 = 37,200 and their average is 12,400,
            // both taken from the grid's live footer values.
            Assert.Equal(new object[] { 3 * 62 * 200.0, 62 * 200.0 }, baseVol.Select(s => s.SummaryValue).ToArray());
            var sku = grid.Columns.Single(c => c.FieldName == "Sku").Summary.Single();
            Assert.Equal(SummaryItemType.Count, sku.SummaryType);
            // The count footer on the Sku column matches the three rows counted in the BaseVol
            // sum.
            Assert.Equal(3, sku.SummaryValue);
        }

        /// <summary>Opens the SKU selector from the nested SKU list and acts in it.</summary>
        Promo InSelector(Action<View, Promo> act)
        {
            var view = OpenDemoPromotion();
            var promo = (Promo)view.CurrentObject;
            // The selector is a separate WinWindow shown modally. Its callback runs the test's
            // actions and then presses OK, so the selector's changes are applied to the promotion
            // before Rethrow.
            Ui.WhenShown(f => f is WinWindow, form =>
            {
                act(((WinWindow)form).View, promo);
                Ui.Click(((WinWindow)form).View, "OK");
            });
            // Pressing the nested grid's Sku button opens the selector; this blocks until the
            // callback above closes it.
            Ui.Press((Control)view.FindItem("PromoSkus").Control, "Sku");
            Ui.Rethrow();
            // The promotion object is returned so callers can check its state after the dialog has
            // closed.
            return promo;
        }

        [Fact]
        public void TheSkuSelectorOpensForThePromotion()
        {
            InSelector((view, promo) =>
            {
                Assert.Equal("SkuSelector_DetailView", view.Id);
                var promoEdit = Ui.Item<LookupEdit>(view, "Promo");
                // The selector is bound to the same promotion instance, shown read-only beside its
                // description.
                Assert.Same(promo, promoEdit.EditValue);
                Assert.True(promoEdit.Properties.ReadOnly);
                Assert.Equal("annual promotion", Ui.Item<StringEdit>(view, "PromoDescription").Text);
                Assert.True(Ui.Item<StringEdit>(view, "PromoDescription").Properties.ReadOnly);
                // The Companies list offers exactly the promotion's companies, in the same order.
                Assert.Equal(promo.Companies, Ui.Item<CheckedComboBoxEdit>(view, "Companies").Properties.Items.Select(i => i.Value));
            });
        }

        /// <summary>
        /// Each entry holds a layout button caption, the fields expected in the pivot's row area
        /// and those expected in its column area, joined by commas as Ui.Area builds them; an empty
        /// string means the area has no fields.
        /// </summary>
        static readonly string[][] Layouts =
        {
            new[] { "Sku Total", "Sku", "" }, new[] { "Company Total", "Company", "" }, new[] { "Sku Date", "Sku,Date", "" },
            new[] { "Sku Company", "Sku,Company", "" }, new[] { "Month Date Sku", "Month,Date,Sku", "" }, new[] { "Sku Month Date", "Sku,Month,Date", "" },
            new[] { "MonthDate vs Sku", "Month,Date", "Sku" }, new[] { "Company vs Sku", "Company", "Sku" }, new[] { "Brand Total", "Brand", "" },
            new[] { "Brand Date", "Brand,Date", "" }, new[] { "Brand Month Date", "Brand,Month,Date", "" },
            new[] { "Brand Sku Month Date", "Brand,Sku,Month,Date", "" }, new[] { "Month Date vs Brand", "Month,Date", "Brand" },
        };

        [Fact]
        public void SelectorPlansVolumes()
        {
            var promo = InSelector((view, p) =>
            {
                var first = p.PromoSkus.First().Sku;
                var brands = Ui.Item<CheckedComboBoxEdit>(view, "Brands");
                var skus = Ui.Item<CheckedComboBoxEdit>(view, "Skus");
                Ui.Check(brands, first.Brand.BrandName);
                // Checking a brand limits the SKU list to that brand's SKUs, sorted by code.
                Assert.Equal(first.Brand.Skus.OrderBy(s => s.SkuCode), skus.Properties.Items.Select(i => i.Value));
                Ui.Check(skus, first.SkuCode);
                var held = p.PromoSkus.Select(x => x.Sku.SkuCode).ToList();
                // Picks a second brand that has at least one SKU not yet on the promotion, so a
                // new promotion SKU can be created.
                var other = Ui.Objects(application, typeof(Brand)).Cast<Brand>().First(b => b.BrandName != first.Brand.BrandName && b.Skus.Any(s => !held.Contains(s.SkuCode))).BrandName;
                Ui.Check(brands, other);
                var newSku = skus.Properties.Items.Select(i => (Sku)i.Value).First(s => s.Brand.BrandName == other && !held.Contains(s.SkuCode));
                // Checking a second brand keeps the earlier SKU choice, with only the first SKU
                // still checked.
                Assert.Equal(new[] { first }, skus.Properties.Items.Where(i => i.CheckState == CheckState.Checked).Select(i => i.Value));
                Ui.Check(skus, newSku.SkuCode);
                Ui.Check(Ui.Item<CheckedComboBoxEdit>(view, "Companies"), p.Companies.Select(c => c.Name).ToArray());
                Ui.Check(Ui.Item<CheckedComboBoxEdit>(view, "VolTypes"), "Base");
                Ui.Item<DateTimeEdit>(view, "FromDate").DateTime = p.StartDate;
                Ui.Item<DateTimeEdit>(view, "ToDate").DateTime = p.StartDate.AddDays(1);
                var value = Ui.Item<DoubleEdit>(view, "Value");
                // Totals one SKU's base volume over its vols dated on or before the day after the
                // start, which is the two-day window set above.
                Func<Sku, double> baseOf = s => p.PromoSkus.Single(x => x.Sku == s).Vols.Where(v => v.Date <= p.StartDate.AddDays(1)).Sum(v => v.BaseVol);

                value.Text = "10";
                Ui.Click(view, "Set Value");
                // Set Value adds the new SKU to the promotion's three, and gives it four vol rows
                // in the window.
                Assert.Equal(4, p.PromoSkus.Count);
                Assert.Equal(4, p.PromoSkus.Single(x => x.Sku == newSku).Vols.Count);
                Assert.Equal(40, baseOf(first));
                Assert.Equal(40, baseOf(newSku));
                value.Text = "5";
                Ui.Click(view, "Add Value");
                // Add Value 5 raises the window total from 40 to 60, which is 40 + 4 × 5.
                Assert.Equal(60, baseOf(newSku));
                value.Text = "20";
                Ui.Click(view, "Distribute Value");
                Assert.Equal(40, baseOf(newSku));
                value.Text = "50";
                Ui.Click(view, "Add Percentage");
                // Add Percentage 50 raises the total from 40 to 60, which is 40 × 1.5.
                Assert.Equal(60, baseOf(newSku));

                var pivot = Ui.Item<XafPivotGridControl>(view, "PivotGrid");
                Ui.Click(view, "Sku Total");
                // Maps each pivot row's first cell (the SKU code) to its second (the formatted
                // total); ToDictionary throws if a code appears twice.
                var rows = Ui.Grid(pivot).Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value, r => (string)r.Cells[1].Value);
                Assert.Equal("60.00", rows[newSku.SkuCode]);
                // The first SKU's total reads as 12,400 − 4 × 200 + 60 = 11,660, shown as
                // "11,660.00".
                Assert.Equal((62 * 200 - 4 * 200 + 60).ToString("0,0.00"), rows[first.SkuCode]);
                foreach (var layout in Layouts)
                {
                    Ui.Click(view, layout[0]);
                    Assert.Equal(layout[1], Ui.Area(pivot, PivotArea.RowArea));
                    Assert.Equal(layout[2], Ui.Area(pivot, PivotArea.ColumnArea));
                }
            });
            // Checked after OK has closed the selector, so the four SKUs remain on the promotion.
            Assert.Equal(4, promo.PromoSkus.Count);
        }
    }
}
