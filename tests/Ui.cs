/*
 * Gives the tests a user-level driver for the WinForms application: start it, navigate, click
 * toolbar or form buttons, set editors, and read grids and stored objects. Controls are found by
 * walking child controls, and windows through Application.OpenForms. Modal dialogs are handled by
 * timers that WhenShown starts and Rethrow stops. These share the static waiting list and failure
 * field, so WhenShown must be called before the action that opens the dialog, and Rethrow after
 * it. Test parallelization is turned off because this static state and the open forms are shared.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.XtraEditors;
using TradePromotion.Win;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using View = DevExpress.ExpressApp.View;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Drives the program's windows as a user would: navigation, buttons, editors.</summary>
    static class Ui
    {
        public static TradePromotionApplication Start()
        {
            // Forms left open by an earlier test are disposed so that Last and WhenShown cannot
            // find them.
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            var application = new TradePromotionApplication();
            application.Setup();
            return application;
        }

        /// <summary>
        /// Application.OpenForms holds the forms in the order they opened, so the last WinWindow is
        /// the newest.
        /// </summary>
        public static WinWindow Last { get { return Application.OpenForms.OfType<WinWindow>().Last(); } }

        public static WinWindow Navigate(XafApplication application, string id)
        {
            application.ShowNavigationItem(application.NavigationItems.Single(i => i.Item2.Id == id).Item2);
            return Last;
        }

        /// <summary>Clicks a button of the view's own toolbar and returns the newest window.</summary>
        public static WinWindow Click(View view, string caption)
        {
            // Single throws unless the view's control has exactly one FlowLayoutPanel toolbar and
            // exactly one button with that caption.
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
            // Items are checked through the first child control, taken to be the dropdown's
            // CheckedListBox. An unknown text gives index −1, so SetItemChecked throws. Items are
            // only ever checked, never unchecked.
            var list = (CheckedListBox)edit.Controls[0];
            var shown = list.Items.Cast<object>().Select(i => i.ToString()).ToList();
            foreach (var text in texts) list.SetItemChecked(shown.IndexOf(text), true);
        }

        public static DataGridView Grid(Control owner) { return Find<DataGridView>(owner); }

        public static T Find<T>(Control owner) where T : Control
        {
            // Depth-first search that returns the owner itself when it already has the requested
            // type.
            return owner as T ?? owner.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        public static void Press(Control owner, string caption)
        {
            // Searches only the owner's children and their direct children, not deeper levels.
            owner.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).OfType<Button>().First(b => b.Text == caption).PerformClick();
        }

        static Exception failure;
        /// <summary>
        /// Each entry pairs a wait's timer with whether the dialog is optional; Rethrow reads both.
        /// </summary>
        static readonly System.Collections.Generic.List<Tuple<Timer, bool>> waiting = new System.Collections.Generic.List<Tuple<Timer, bool>>();

        /// <summary>Acts on the next modal form that fits, from inside its own message loop.</summary>
        public static void WhenShown(Func<Form, bool> fits, Action<Form> act, bool optional = false)
        {
            // The WinForms timer ticks on the UI thread, and a modal dialog's own message loop
            // keeps running those ticks while ShowDialog blocks the caller.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && fits(f));
                if (form == null) return;
                // The timer is stopped before act runs, so the action fires once even when it
                // opens nested dialogs.
                timer.Stop();
                try { act(form); }
                catch (Exception ex) { failure = failure ?? ex; form.Close(); }
            };
            waiting.Add(Tuple.Create(timer, optional));
            timer.Start();
        }

        /// <summary>Stops the waits; throws what failed in a dialog, or that a dialog never showed.</summary>
        public static void Rethrow()
        {
            // A required wait whose timer is still enabled never found its form.
            var missed = waiting.Any(w => w.Item1.Enabled && !w.Item2);
            waiting.ForEach(w => w.Item1.Dispose());
            waiting.Clear();
            var ex = failure;
            failure = null;
            if (ex != null) throw new Exception("In a dialog", ex);
            if (missed) throw new Exception("A dialog did not show");
        }

        public static void Select(View view, Func<DataGridViewRow, bool> row)
        {
            var grid = Grid(view.Control);
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(row).Cells[0];
        }

        public static System.Collections.IList Objects(XafApplication application, Type type)
        {
            // The generic GetObjects<T> is called by reflection with the runtime type, on a new
            // object space each call.
            return (System.Collections.IList)typeof(IObjectSpace).GetMethod("GetObjects").MakeGenericMethod(type).Invoke(application.CreateObjectSpace(), null);
        }

        /// <summary>
        /// Convert.ToString turns a null cell value into an empty string.
        /// </summary>
        public static string Cell(DataGridViewRow row, string column) { return Convert.ToString(row.Cells[column].Value); }

        /// <summary>The captions of the pivot's fields in the area, in their order.</summary>
        public static string Area(DevExpress.ExpressApp.PivotGrid.Win.XafPivotGridControl pivot, DevExpress.XtraPivotGrid.PivotArea area)
        {
            return string.Join(",", pivot.Fields.Where(f => f.Area == area).OrderBy(f => f.AreaIndex).Select(f => f.Caption));
        }
    }
}
