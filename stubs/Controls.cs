// Stand-in for the framework's Win controls (not the product's code): plain WinForms controls with
// the members this project calls; the checked combo, the grid footer and the pivot do real work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraPivotGrid;

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average }
}

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum FormatType { None, Numeric, DateTime }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }

        /// <summary>
        /// Formats with the invariant culture and applies FormatString whatever FormatType says, so
        /// a FormatType of None still formats; DevExpress formats with the current culture and
        /// applies no format string when FormatType is None.
        /// </summary>
        internal string Format(object value)
        {
            var formattable = value as IFormattable;
            return formattable != null && !string.IsNullOrEmpty(FormatString) ? formattable.ToString(FormatString, CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class TextOptions
    {
        readonly Label owner;
        internal TextOptions(Label owner) { this.owner = owner; }
        /// <summary>
        /// This property can only be set in this stub, unlike DevExpress's TextOptions.HAlignment,
        /// which can also be read.
        /// </summary>
        public HorzAlignment HAlignment
        {
            set { owner.TextAlign = value == HorzAlignment.Center ? ContentAlignment.MiddleCenter : value == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft; }
        }
    }

    public class AppearanceObject
    {
        readonly Label owner;
        internal AppearanceObject(Label owner) { this.owner = owner; TextOptions = new TextOptions(owner); }
        public TextOptions TextOptions { get; private set; }
        public Color ForeColor { get { return owner.ForeColor; } set { owner.ForeColor = value; } }
        public Font Font { get { return owner.Font; } set { owner.Font = value; } }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class CheckedListBoxItem
    {
        CheckState checkState;
        internal CheckedComboBoxEdit Owner;
        internal CheckedListBoxItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; private set; }
        public string Description { get; private set; }

        /// <summary>Setting it in code updates the list but raises no EditValueChanged.</summary>
        public CheckState CheckState
        {
            get { return checkState; }
            set { checkState = value; if (Owner != null) Owner.ShowChecks(); }
        }

        internal void SetByUser(CheckState value) { checkState = value; }
        public override string ToString() { return Description ?? string.Empty; }
    }
}

namespace DevExpress.XtraEditors
{
    public class RepositoryItem
    {
        bool readOnly;
        internal event EventHandler ReadOnlyChanged;
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; if (ReadOnlyChanged != null) ReadOnlyChanged(this, EventArgs.Empty); }
        }
    }

    /// <summary>An editor with an edit value; EditValueChanged is raised when it changes.</summary>
    public class BaseEdit : UserControl
    {
        object editValue;
        readonly System.Windows.Forms.ToolTip tip = new System.Windows.Forms.ToolTip();
        public event EventHandler EditValueChanged;

        public BaseEdit() { Height = 24; Width = 300; }

        public virtual object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                ShowValue();
                RaiseEditValueChanged();
            }
        }

        public string ToolTip
        {
            get { return tip.GetToolTip(this); }
            set { tip.SetToolTip(this, value); }
        }

        protected virtual void ShowValue() { }

        protected void RaiseEditValueChanged()
        {
            if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
        }
    }

    public class TextEdit : BaseEdit
    {
        protected readonly TextBox Box = new TextBox { Dock = DockStyle.Fill };

        public TextEdit()
        {
            Properties = new RepositoryItem();
            Properties.ReadOnlyChanged += (s, e) => Box.ReadOnly = Properties.ReadOnly;
            Controls.Add(Box);
            Box.TextChanged += (s, e) => EditValue = Box.Text;
        }

        public RepositoryItem Properties { get; private set; }

        public override string Text { get { return Box.Text; } set { Box.Text = value; } }

        protected override void ShowValue() { Box.Text = Convert.ToString(EditValue, CultureInfo.InvariantCulture); }
    }

    public class CalcEdit : TextEdit
    {
        public decimal Value
        {
            get
            {
                decimal value;
                return decimal.TryParse(Text, NumberStyles.Any, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
            set { Text = value.ToString(CultureInfo.InvariantCulture); }
        }
    }

    public class DateEdit : BaseEdit
    {
        readonly DateTimePicker picker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short };

        public DateEdit()
        {
            Controls.Add(picker);
            picker.ValueChanged += (s, e) => EditValue = picker.Value.Date;
        }

        public DateTime DateTime
        {
            get { return picker.Value.Date; }
            set { picker.Value = value < picker.MinDate ? picker.MinDate : value; }
        }

        /// <summary>
        /// A null or non-date EditValue leaves the last shown date in the picker in this stub,
        /// unlike DevExpress's DateEdit, which shows an empty editor for null.
        /// </summary>
        protected override void ShowValue()
        {
            if (EditValue is DateTime) DateTime = (DateTime)EditValue;
        }
    }

    public class CheckEdit : BaseEdit
    {
        readonly CheckBox box = new CheckBox { Dock = DockStyle.Fill };

        public CheckEdit()
        {
            Controls.Add(box);
            box.CheckedChanged += (s, e) => EditValue = box.Checked;
        }

        protected override void ShowValue() { box.Checked = EditValue is bool && (bool)EditValue; }
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = false; Height = 24; Width = 600; Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; private set; }
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItem
    {
        readonly CheckedComboBoxEdit owner;
        object dataSource;
        string displayMember, valueMember;

        internal RepositoryItemCheckedComboBoxEdit(CheckedComboBoxEdit owner)
        {
            this.owner = owner;
            Items = new List<CheckedListBoxItem>();
        }

        /// <summary>
        /// DropDownRows is stored and never read, because this stub shows the items as an
        /// always-open checked list instead of DevExpress's drop-down.
        /// </summary>
        public int DropDownRows { get; set; }
        public List<CheckedListBoxItem> Items { get; private set; }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                var old = dataSource as IBindingList;
                if (old != null) old.ListChanged -= OnListChanged;
                dataSource = value;
                var list = value as IBindingList;
                if (list != null) list.ListChanged += OnListChanged;
                Rebuild();
            }
        }

        public string DisplayMember { get { return displayMember; } set { displayMember = value; Rebuild(); } }
        public string ValueMember { get { return valueMember; } set { valueMember = value; Rebuild(); } }

        void OnListChanged(object sender, ListChangedEventArgs e) { Rebuild(); }

        /// <summary>Builds the items anew, all unchecked, from the data source.</summary>
        void Rebuild()
        {
            Items.Clear();
            foreach (var item in (dataSource as IEnumerable ?? new object[0]).Cast<object>().ToList())
            {
                var value = string.IsNullOrEmpty(valueMember) ? item : CriteriaOperator.GetMember(item, valueMember);
                var text = Convert.ToString(string.IsNullOrEmpty(displayMember) ? item : CriteriaOperator.GetMember(item, displayMember), CultureInfo.InvariantCulture);
                Items.Add(new CheckedListBoxItem(value, text) { Owner = owner });
            }
            owner.ShowItems();
        }
    }

    /// <summary>
    /// A list of checkable items built from a data source; EditValue is the checked values joined,
    /// null when none is checked.
    /// </summary>
    public class CheckedComboBoxEdit : BaseEdit
    {
        readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        object lastValue;
        bool showing;

        public CheckedComboBoxEdit()
        {
            Height = 90;
            Properties = new RepositoryItemCheckedComboBoxEdit(this);
            Controls.Add(list);
            list.ItemCheck += (s, e) =>
            {
                if (showing) return;
                Properties.Items[e.Index].SetByUser(e.NewValue);
                RefreshEditValue();
            };
        }

        public RepositoryItemCheckedComboBoxEdit Properties { get; private set; }

        IEnumerable<CheckedListBoxItem> Checked { get { return Properties.Items.Where(i => i.CheckState == CheckState.Checked); } }

        public override object EditValue
        {
            get { return Checked.Any() ? string.Join(", ", Checked.Select(i => Convert.ToString(i.Value, CultureInfo.InvariantCulture))) : null; }
            set { SetEditValue(value); }
        }

        public override string Text { get { return string.Join(", ", Checked.Select(i => i.Description)); } }

        /// <summary>Checks the items whose values the text lists; an empty text unchecks all.</summary>
        public void SetEditValue(object value)
        {
            var values = Convert.ToString(value, CultureInfo.InvariantCulture).Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in Properties.Items)
                item.SetByUser(values.Contains(Convert.ToString(item.Value, CultureInfo.InvariantCulture)) ? CheckState.Checked : CheckState.Unchecked);
            ShowChecks();
            RefreshEditValue();
        }

        public void RefreshEditValue()
        {
            var value = EditValue;
            if (Equals(value, lastValue)) return;
            lastValue = value;
            RaiseEditValueChanged();
        }

        internal void ShowItems()
        {
            showing = true;
            list.Items.Clear();
            foreach (var item in Properties.Items) list.Items.Add(item, item.CheckState == CheckState.Checked);
            showing = false;
        }

        internal void ShowChecks()
        {
            showing = true;
            for (int i = 0; i < Properties.Items.Count && i < list.Items.Count; i++) list.SetItemChecked(i, Properties.Items[i].CheckState == CheckState.Checked);
            showing = false;
        }
    }
}

namespace DevExpress.XtraGrid
{
    public class GridColumnSummaryItem
    {
        internal GridColumnSummaryItem(SummaryItemType summaryType, string fieldName) { SummaryType = summaryType; FieldName = fieldName; }
        public SummaryItemType SummaryType { get; private set; }
        public string FieldName { get; private set; }
        public object SummaryValue { get; internal set; }

        internal void Compute(IEnumerable<object> rows)
        {
            var values = rows.Select(r => CriteriaOperator.GetMember(r, FieldName)).Where(v => v != null).ToList();
            switch (SummaryType)
            {
                case SummaryItemType.Count: SummaryValue = rows.Count(); return;
                case SummaryItemType.Sum: SummaryValue = values.Sum(v => Convert.ToDouble(v)); return;
                case SummaryItemType.Average: SummaryValue = values.Count == 0 ? null : (object)values.Average(v => Convert.ToDouble(v)); return;
                case SummaryItemType.Min: SummaryValue = values.Count == 0 ? null : values.Min(); return;
                case SummaryItemType.Max: SummaryValue = values.Count == 0 ? null : values.Max(); return;
            }
        }
    }

    public class GridColumnSummaryItemCollection : Collection<GridColumnSummaryItem>
    {
        internal Action Changed = delegate { };

        public GridColumnSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            var item = new GridColumnSummaryItem(summaryType, fieldName);
            Add(item);
            return item;
        }

        protected override void InsertItem(int index, GridColumnSummaryItem item) { base.InsertItem(index, item); Changed(); }
        protected override void ClearItems() { base.ClearItems(); Changed(); }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        internal GridColumn(string fieldName, string caption, Type columnType)
        {
            FieldName = fieldName; Caption = caption; ColumnType = columnType;
            Summary = new DevExpress.XtraGrid.GridColumnSummaryItemCollection();
        }
        public string FieldName { get; private set; }
        public string Caption { get; private set; }
        public Type ColumnType { get; private set; }
        public DevExpress.XtraGrid.GridColumnSummaryItemCollection Summary { get; private set; }
    }
}

namespace DevExpress.XtraPivotGrid
{
    public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }
    public enum PivotGroupInterval { Default, DateDay, DateWeekOfYear, DateMonth, DateQuarter }

    public class PivotGridField
    {
        internal DevExpress.ExpressApp.PivotGrid.Win.XafPivotGridControl Owner;

        public PivotGridField(string fieldName, PivotArea area)
        {
            FieldName = fieldName; Area = area; Caption = fieldName;
            CellFormat = new FormatInfo();
        }

        public string FieldName { get; private set; }
        public PivotArea Area { get; private set; }
        public int AreaIndex { get; private set; }
        public string Caption { get; set; }
        public PivotGroupInterval GroupInterval { get; set; }
        public FormatInfo CellFormat { get; private set; }

        public void SetAreaPosition(PivotArea area, int areaIndex)
        {
            Area = area; AreaIndex = areaIndex;
            if (Owner != null) Owner.RefreshData();
        }

        /// <summary>The value a row is grouped by: dates by their interval, objects by their text.</summary>
        internal object GroupValue(object row)
        {
            var value = CriteriaOperator.GetMember(row, FieldName);
            if (value is DateTime)
            {
                var date = (DateTime)value;
                switch (GroupInterval)
                {
                    case PivotGroupInterval.DateWeekOfYear: return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                    case PivotGroupInterval.DateMonth: return date.Month;
                    case PivotGroupInterval.DateQuarter: return (date.Month - 1) / 3 + 1;
                    // Default drops the time part here, so it groups the same way as DateDay,
                    // while DevExpress groups Default by the full value.
                    default: return date.Date;
                }
            }
            return value is IComparable || value == null ? value : DevExpress.ExpressApp.XafApplication.Text(value);
        }
    }

    public class PivotGridFieldCollection : Collection<PivotGridField>
    {
        readonly DevExpress.ExpressApp.PivotGrid.Win.XafPivotGridControl owner;
        internal PivotGridFieldCollection(DevExpress.ExpressApp.PivotGrid.Win.XafPivotGridControl owner) { this.owner = owner; }
        public void AddRange(PivotGridField[] fields) { foreach (var f in fields) Add(f); }
        protected override void InsertItem(int index, PivotGridField item) { item.Owner = owner; base.InsertItem(index, item); }
    }
}

namespace DevExpress.ExpressApp.PivotGrid.Win
{
    /// <summary>
    /// Shows a table: a row per distinct value of the row-area fields, a column per distinct value
    /// of the column-area fields and data field, cells the sums of the data fields.
    /// </summary>
    public class XafPivotGridControl : UserControl
    {
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };

        public XafPivotGridControl()
        {
            Height = 300; Width = 800;
            Fields = new PivotGridFieldCollection(this);
            Controls.Add(grid);
        }

        public PivotGridFieldCollection Fields { get; private set; }
        /// <summary>
        /// Setting DataSource, like adding fields, redraws nothing in this stub; only RefreshData
        /// rebuilds the table, and SetAreaPosition calls it. DevExpress's pivot refreshes itself
        /// when its data source is set.
        /// </summary>
        public object DataSource { get; set; }

        List<PivotGridField> In(PivotArea area) { return Fields.Where(f => f.Area == area).OrderBy(f => f.AreaIndex).ThenBy(f => Fields.IndexOf(f)).ToList(); }

        static readonly IComparer<object[]> order = Comparer<object[]>.Create((a, b) =>
        {
            for (int i = 0; i < a.Length; i++)
            {
                var c = Comparer.Default.Compare(a[i] is IComparable ? a[i] : Convert.ToString(a[i]), b[i] is IComparable ? b[i] : Convert.ToString(b[i]));
                if (c != 0) return c;
            }
            return 0;
        });

        /// <summary>
        /// Unlike DevExpress's pivot, this stub shows no totals and no nested headers. Each
        /// row-area field becomes a plain column, the column-area values and the data field caption
        /// are joined into one header text, and filter-area fields are neither shown nor used.
        /// </summary>
        public void RefreshData()
        {
            var rows = (DataSource as IEnumerable ?? new object[0]).Cast<object>().ToList();
            List<PivotGridField> rowFields = In(PivotArea.RowArea), columnFields = In(PivotArea.ColumnArea), dataFields = In(PivotArea.DataArea);
            Func<object, List<PivotGridField>, object[]> key = (r, fields) => fields.Select(f => f.GroupValue(r)).ToArray();
            var keyed = rows.Select(r => new { Row = r, RowKey = key(r, rowFields), ColumnKey = key(r, columnFields) }).ToList();
            var comparer = new KeyComparer();
            var rowKeys = keyed.Select(x => x.RowKey).Distinct(comparer).OrderBy(k => k, order).ToList();
            var columnKeys = keyed.Select(x => x.ColumnKey).Distinct(comparer).OrderBy(k => k, order).ToList();
            grid.Rows.Clear();
            grid.Columns.Clear();
            foreach (var f in rowFields) grid.Columns.Add(f.Caption, f.Caption);
            foreach (var c in columnKeys)
                foreach (var f in dataFields)
                {
                    var header = string.Join(" | ", c.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).Concat(new[] { f.Caption }));
                    grid.Columns.Add(header, header);
                }
            if (grid.Columns.Count == 0) return;
            foreach (var r in rowKeys)
            {
                var cells = r.Select(v => (object)(v is DateTime ? ((DateTime)v).ToString("d", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture))).ToList();
                var inRow = keyed.Where(x => comparer.Equals(x.RowKey, r)).ToList();
                foreach (var c in columnKeys)
                    foreach (var f in dataFields)
                        cells.Add(f.CellFormat.Format(inRow.Where(x => comparer.Equals(x.ColumnKey, c))
                            .Sum(x => Convert.ToDouble(CriteriaOperator.GetMember(x.Row, f.FieldName) ?? 0.0))));
                grid.Rows.Add(cells.ToArray());
            }
        }

        class KeyComparer : IEqualityComparer<object[]>
        {
            public bool Equals(object[] a, object[] b) { return a.SequenceEqual(b); }
            public int GetHashCode(object[] key) { return key.Aggregate(17, (h, v) => h * 31 + (v == null ? 0 : v.GetHashCode())); }
        }
    }
}
