using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.XtraEditors;
using TradePromotion.Win;
using Xunit;
using View = DevExpress.ExpressApp.View;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Drives the program's windows as a user would: navigation, buttons, editors.</summary>
    static class Ui
    {
        public static TradePromotionApplication Start()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            var application = new TradePromotionApplication();
            application.Setup();
            return application;
        }

        public static WinWindow Last { get { return Application.OpenForms.OfType<WinWindow>().Last(); } }

        public static WinWindow Navigate(XafApplication application, string id)
        {
            application.ShowNavigationItem(application.NavigationItems.Single(i => i.Item2.Id == id).Item2);
            return Last;
        }

        /// <summary>Clicks a button of the view's own toolbar and returns the newest window.</summary>
        public static WinWindow Click(View view, string caption)
        {
            var toolbar = view.Control.Controls.OfType<FlowLayoutPanel>().Single();
            toolbar.Controls.OfType<Button>().Single(b => b.Text == caption).PerformClick();
            return Last;
        }

        public static T Item<T>(View view, string id) where T : Control
        {
            return (T)((DetailView)view).FindItem(id).Control;
        }

        public static void Check(CheckedComboBoxEdit edit, params string[] texts)
        {
            var list = (CheckedListBox)edit.Controls[0];
            var shown = list.Items.Cast<object>().Select(i => i.ToString()).ToList();
            foreach (var text in texts) list.SetItemChecked(shown.IndexOf(text), true);
        }

        public static DataGridView Grid(Control owner)
        {
            return owner as DataGridView ?? owner.Controls.Cast<Control>().Select(Grid).FirstOrDefault(g => g != null);
        }

        public static void Select(View view, Func<DataGridViewRow, bool> row)
        {
            var grid = Grid(view.Control);
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(row).Cells[0];
        }

        public static System.Collections.IList Objects(XafApplication application, Type type)
        {
            return (System.Collections.IList)typeof(IObjectSpace).GetMethod("GetObjects").MakeGenericMethod(type).Invoke(application.CreateObjectSpace(), null);
        }

        public static string Cell(DataGridViewRow row, string column) { return Convert.ToString(row.Cells[column].Value); }
    }
}
