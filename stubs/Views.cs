// Stand-in for the framework's views, view items, controllers and actions (not the product's
// code): plain WinForms views of business objects, with the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.ExpressApp
{
    public enum ViewType { Any, ListView, DetailView }
    public enum Nesting { Any, Root, Nested }

    public abstract class View
    {
        internal XafApplication Application;
        internal readonly FlowLayoutPanel Toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        internal readonly List<Controller> Controllers = new List<Controller>();

        protected View(string id, IObjectSpace objectSpace, Type objectType, bool isRoot)
        {
            Id = id; ObjectSpace = objectSpace; ObjectType = objectType; IsRoot = isRoot;
        }

        public string Id { get; private set; }
        public IObjectSpace ObjectSpace { get; private set; }
        public Type ObjectType { get; private set; }
        public bool IsRoot { get; private set; }
        public virtual object CurrentObject { get; set; }
        public Control Control { get; private set; }

        /// <summary>Activates the fitting controllers, creates the controls, then raises ViewControlsCreated.</summary>
        internal Control Show()
        {
            Controllers.AddRange(Application.CreateControllers(this));
            var panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            var content = CreateContent();
            panel.Controls.Add(content);
            panel.Controls.Add(Toolbar);
            foreach (var action in Controllers.SelectMany(c => c.Actions)) Toolbar.Controls.Add(action.CreateButton());
            Control = panel;
            foreach (var controller in Controllers.OfType<ViewController>()) controller.RaiseViewControlsCreated();
            return panel;
        }

        protected abstract Control CreateContent();

        internal void AddButton(string caption, Action click)
        {
            var button = new Button { Text = caption, AutoSize = true };
            button.Click += (s, e) => click();
            Toolbar.Controls.Add(button);
        }
    }

    public class DetailView : View
    {
        readonly List<ViewItem> items = new List<ViewItem>();

        public DetailView(string id, IObjectSpace objectSpace, object obj, bool isRoot) : base(id, objectSpace, obj.GetType(), isRoot)
        {
            CurrentObject = obj;
        }

        public ViewItem FindItem(string id) { return items.FirstOrDefault(i => i.Id == id); }
        public IEnumerable<T> GetItems<T>() { return items.OfType<T>(); }

        internal void AddItem(ViewItem item) { item.View = this; items.Add(item); }

        protected override Control CreateContent()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            foreach (var item in items)
            {
                var control = item.CreateControl();
                control.Dock = DockStyle.Fill;
                table.Controls.Add(new Label { Text = item.Caption, AutoSize = true });
                table.Controls.Add(control);
            }
            return table;
        }
    }

    public class ListView : View
    {
        public ListView(string id, IObjectSpace objectSpace, Type objectType, CollectionSourceBase collectionSource, bool isRoot) : base(id, objectSpace, objectType, isRoot)
        {
            CollectionSource = collectionSource;
            Editor = new GridListEditor(this);
        }

        public CollectionSourceBase CollectionSource { get; private set; }
        public ListEditor Editor { get; private set; }
        /// <summary>
        /// Setting CurrentObject does nothing in this stub, whereas the framework's list view
        /// focuses the object that is set. Reading it gives the grid's focused row object, or null
        /// when no row is current.
        /// </summary>
        public override object CurrentObject { get { return ((GridListEditor)Editor).GridView.FocusedObject; } set { } }

        protected override Control CreateContent()
        {
            var control = ((GridListEditor)Editor).GridView;
            control.Dock = DockStyle.Top;
            control.RefreshData();
            return control;
        }
    }

    public abstract class CollectionSourceBase
    {
        internal abstract IList Objects { get; }
    }

    /// <summary>The committed objects of a class in the view's object space.</summary>
    public class CollectionSource : CollectionSourceBase
    {
        readonly IObjectSpace objectSpace;
        readonly Type type;
        public CollectionSource(IObjectSpace objectSpace, Type type) { this.objectSpace = objectSpace; this.type = type; }
        internal override IList Objects { get { return ((Xpo.XPObjectSpace)objectSpace).Session.Query(type, null).ToList(); } }
    }

    /// <summary>The collection property of a master object, shown as a nested list.</summary>
    public class PropertyCollectionSource : CollectionSourceBase
    {
        public PropertyCollectionSource(object masterObject, string memberName) { MasterObject = masterObject; MemberName = memberName; }
        public object MasterObject { get; private set; }
        public string MemberName { get; private set; }
        /// <summary>
        /// Nothing in this class raises this event, and MasterObject is set only by the
        /// constructor; the framework's collection source raises it when its master object is
        /// replaced.
        /// </summary>
        public event EventHandler MasterObjectChanged;
        internal override IList Objects { get { return (IList)CriteriaOperator.GetMember(MasterObject, MemberName); } }
    }

    public class Controller : Component
    {
        public Controller() { Actions = new List<ActionBase>(); }
        public XafApplication Application { get; internal set; }
        public List<ActionBase> Actions { get; private set; }

        protected void RegisterActions(IContainer components)
        {
            if (components == null) return;
            foreach (var action in components.Components.OfType<ActionBase>()) { action.Controller = this; Actions.Add(action); }
        }

        protected virtual void OnActivated() { }
        /// <summary>
        /// No member in these classes calls OnDeactivated, and Activate calls only OnActivated; the
        /// framework runs OnDeactivated when it deactivates a controller, for example when its view
        /// closes.
        /// </summary>
        protected virtual void OnDeactivated() { }
        internal void Activate() { OnActivated(); }
    }

    public class ViewController : Controller
    {
        public ViewController() { TypeOfView = typeof(View); }
        public View View { get; private set; }
        public IObjectSpace ObjectSpace { get { return View.ObjectSpace; } }
        public string TargetViewId { get; set; }
        public Type TargetObjectType { get; set; }
        public ViewType TargetViewType { get; set; }
        public Nesting TargetViewNesting { get; set; }
        public Type TypeOfView { get; set; }
        public event EventHandler ViewControlsCreated;

        protected virtual void OnViewControlsCreated() { }

        internal bool Fits(View view)
        {
            return (string.IsNullOrEmpty(TargetViewId) || TargetViewId == view.Id)
                && (TargetObjectType == null || TargetObjectType.IsAssignableFrom(view.ObjectType))
                && (TargetViewType == ViewType.Any || (TargetViewType == ViewType.ListView) == (view is ListView))
                && (TargetViewNesting == Nesting.Any || (TargetViewNesting == Nesting.Root) == view.IsRoot)
                && (TypeOfView == null || TypeOfView.IsInstanceOfType(view));
        }

        internal void SetView(View view) { View = view; }

        internal void RaiseViewControlsCreated()
        {
            OnViewControlsCreated();
            if (ViewControlsCreated != null) ViewControlsCreated(this, EventArgs.Empty);
        }
    }

    public class ViewController<TView> : ViewController where TView : View
    {
        public ViewController() { TypeOfView = typeof(TView); }
        public new TView View { get { return (TView)base.View; } }
    }
}

namespace DevExpress.ExpressApp.Editors
{
    public abstract class ViewItem
    {
        protected ViewItem(string id, string caption) { Id = id; Caption = caption; }
        public string Id { get; private set; }
        public string Caption { get; private set; }
        public DetailView View { get; internal set; }
        public Control Control { get; private set; }
        public event EventHandler<EventArgs> ControlCreated;

        internal Control CreateControl()
        {
            Control = CreateControlCore();
            if (ControlCreated != null) ControlCreated(this, EventArgs.Empty);
            return Control;
        }

        protected abstract Control CreateControlCore();
    }

    /// <summary>A model item that is a control of the given type, not a property.</summary>
    public class ControlDetailItem : ViewItem
    {
        readonly Type controlType;
        public ControlDetailItem(string id, string caption, Type controlType) : base(id, caption) { this.controlType = controlType; }
        protected override Control CreateControlCore() { return (Control)Activator.CreateInstance(controlType); }
    }

    /// <summary>Edits one property: the control shows its value and writes edits back.</summary>
    public class PropertyEditor : ViewItem
    {
        readonly PropertyInfo property;
        readonly Type controlType;

        public PropertyEditor(PropertyInfo property, string caption, Type controlType) : base(property.Name, caption)
        {
            this.property = property;
            this.controlType = controlType;
        }

        public string PropertyName { get { return property.Name; } }
        object Value { get { return property.GetValue(View.CurrentObject, null); } }

        protected override Control CreateControlCore()
        {
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(XPCollection<>))
            {
                var nested = View.Application.CreateListView(View.ObjectSpace, type.GetGenericArguments()[0], new PropertyCollectionSource(View.CurrentObject, property.Name), false);
                var control = nested.Show();
                var grid = ((GridListEditor)nested.Editor).GridView;
                ((INotifyPropertyChanged)View.CurrentObject).PropertyChanged += (s, e) => grid.RefreshData();
                control.Height = 260;
                nested.AddButton("New", () => View.Application.NewNestedObject(nested));
                nested.AddButton("Delete", () => View.Application.DeleteNestedObject(nested));
                return control;
            }
            BaseEdit edit;
            if (controlType != null) edit = (BaseEdit)Activator.CreateInstance(controlType);
            else if (property.GetSetMethod() == null) edit = new StringEdit();
            else if (type == typeof(DateTime)) edit = new DateTimeEdit();
            else if (type == typeof(bool)) edit = new CheckEdit();
            else if (type == typeof(double) || type == typeof(int) || type == typeof(decimal) || type == typeof(float) || type == typeof(long)) edit = new DoubleEdit();
            else if (type.IsEnum) edit = new LookupEdit(Enum.GetValues(type).Cast<object>());
            else if (typeof(XPBaseObject).IsAssignableFrom(type))
                edit = new LookupEdit(new object[] { null }.Concat(((Xpo.XPObjectSpace)View.ObjectSpace).Session.Query(type, null)));
            else edit = new StringEdit();
            if (property.GetSetMethod() == null)
            {
                ((StringEdit)edit).Properties.ReadOnly = true;
                ShowReadOnly(edit);
                ((INotifyPropertyChanged)View.CurrentObject).PropertyChanged += (s, e) => ShowReadOnly(edit);
                return edit;
            }
            if (!(edit is CheckedComboBoxEdit)) edit.EditValue = Value;
            edit.EditValueChanged += (s, e) => Write(edit);
            return edit;
        }

        void ShowReadOnly(BaseEdit edit)
        {
            var value = Value;
            edit.EditValue = value is IEnumerable && !(value is string) ? string.Join(", ", ((IEnumerable)value).Cast<object>().Select(XafApplication.Text)) : XafApplication.Text(value);
        }

        void Write(BaseEdit edit)
        {
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object value = edit.EditValue;
            try
            {
                if (edit is CalcEdit) value = Convert.ChangeType(((CalcEdit)edit).Value, type, CultureInfo.InvariantCulture);
                else if (value != null && !type.IsInstanceOfType(value)) value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                property.SetValue(View.CurrentObject, value, null);
            }
            catch (FormatException) { }
            catch (InvalidCastException) { }
        }
    }

    public abstract class ListEditor
    {
    }
}

namespace DevExpress.ExpressApp.Win.Editors
{
    public class StringEdit : TextEdit { }
    public class DoubleEdit : CalcEdit { }
    public class DateTimeEdit : DateEdit { }

    /// <summary>Picks one of the given objects; EditValue is the picked object.</summary>
    public class LookupEdit : BaseEdit
    {
        readonly ComboBox box = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        readonly List<object> choices;

        public LookupEdit() : this(new object[0]) { }

        internal LookupEdit(IEnumerable<object> choices)
        {
            this.choices = choices.ToList();
            Properties = new RepositoryItem();
            Properties.ReadOnlyChanged += (s, e) => box.Enabled = !Properties.ReadOnly;
            foreach (var c in this.choices) box.Items.Add(XafApplication.Text(c));
            Controls.Add(box);
            box.SelectedIndexChanged += (s, e) => EditValue = box.SelectedIndex < 0 ? null : this.choices[box.SelectedIndex];
        }

        public RepositoryItem Properties { get; private set; }

        protected override void ShowValue()
        {
            if (!choices.Contains(EditValue))
            {
                choices.Add(EditValue);
                box.Items.Add(XafApplication.Text(EditValue));
            }
            box.SelectedIndex = choices.IndexOf(EditValue);
        }
    }

    public class GridListEditor : ListEditor
    {
        internal GridListEditor(ListView view) { GridView = new XafGridView(view); }
        public XafGridView GridView { get; private set; }
    }

    public class GridOptionsView
    {
        readonly XafGridView owner;
        bool showFooter;
        internal GridOptionsView(XafGridView owner) { this.owner = owner; }
        public bool ShowFooter { get { return showFooter; } set { showFooter = value; owner.UpdateFooter(); } }
    }

    /// <summary>A grid of the list's objects, a column per visible property, with an optional footer.</summary>
    public class XafGridView : UserControl
    {
        readonly ListView view;
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false };
        readonly Label footer = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 40, Visible = false };
        List<object> rows = new List<object>();

        internal XafGridView(ListView view)
        {
            this.view = view;
            Height = 220;
            OptionsView = new GridOptionsView(this);
            Columns = new List<GridColumn>();
            foreach (var p in XafApplication.VisibleProperties(view.ObjectType, false).Where(p => !typeof(IList).IsAssignableFrom(p.PropertyType)))
            {
                var column = new GridColumn(p.Name, XafApplication.Caption(p), p.PropertyType);
                column.Summary.Changed = UpdateFooter;
                Columns.Add(column);
                grid.Columns.Add(p.Name, column.Caption);
            }
            Controls.Add(grid);
            Controls.Add(footer);
            grid.CellDoubleClick += (s, e) => { if (view.IsRoot && e.RowIndex >= 0) view.Application.OpenObject(view, rows[e.RowIndex]); };
        }

        public List<GridColumn> Columns { get; private set; }
        public GridOptionsView OptionsView { get; private set; }
        internal object FocusedObject { get { return grid.CurrentRow == null || grid.CurrentRow.Index >= rows.Count ? null : rows[grid.CurrentRow.Index]; } }

        public void RefreshData()
        {
            rows = view.CollectionSource.Objects.Cast<object>().Where(o => !((XPBaseObject)o).IsDeleted).ToList();
            grid.Rows.Clear();
            foreach (var row in rows)
                grid.Rows.Add(Columns.Select(c => (object)XafApplication.Text(CriteriaOperator.GetMember(row, c.FieldName))).ToArray());
            UpdateFooter();
        }

        internal void UpdateFooter()
        {
            footer.Visible = OptionsView.ShowFooter;
            foreach (var item in Columns.SelectMany(c => c.Summary)) item.Compute(rows);
            footer.Text = string.Join("   ", Columns.Where(c => c.Summary.Count > 0)
                .Select(c => c.Caption + ": " + string.Join(", ", c.Summary.Select(s => s.SummaryType + " " + Convert.ToString(s.SummaryValue, CultureInfo.InvariantCulture)))));
        }
    }
}

namespace DevExpress.ExpressApp.Actions
{
    public abstract class ActionBase : Component
    {
        protected ActionBase(IContainer container) { container.Add(this); }
        public Controller Controller { get; internal set; }
        public string Id { get; set; }
        public string Caption { get; set; }
        public string Category { get; set; }
        public string ConfirmationMessage { get; set; }
        public string ToolTip { get; set; }
        public string ImageName { get; set; }
        public bool IsExecuting { get; set; }
        public Type TargetObjectType { get; set; }
        public ViewType TargetViewType { get; set; }
        public Nesting TargetViewNesting { get; set; }
        public Type TypeOfView { get; set; }

        public abstract void DoExecute();

        /// <summary>
        /// The button shows only the caption and runs the action at once. The confirmation message,
        /// tooltip, image and target settings are not used in this stub, while the framework asks
        /// for confirmation, shows the tooltip and image, and hides an action whose target does not
        /// fit the view.
        /// </summary>
        internal Button CreateButton()
        {
            var button = new Button { Text = Caption, AutoSize = true };
            button.Click += (s, e) => DoExecute();
            return button;
        }
    }

    public class SimpleActionExecuteEventArgs : EventArgs { }
    public delegate void SimpleActionExecuteEventHandler(object sender, SimpleActionExecuteEventArgs e);

    public class SimpleAction : ActionBase
    {
        public SimpleAction(IContainer container) : base(container) { }
        public event SimpleActionExecuteEventHandler Execute;
        public override void DoExecute() { if (Execute != null) Execute(this, new SimpleActionExecuteEventArgs()); }
    }

    public class DialogController
    {
        public DialogController() { SaveOnAccept = true; }
        public bool SaveOnAccept { get; set; }
    }

    public class CustomizePopupWindowParamsEventArgs : EventArgs
    {
        public CustomizePopupWindowParamsEventArgs() { DialogController = new DialogController(); }
        public View View { get; set; }
        public DialogController DialogController { get; private set; }
    }

    public delegate void CustomizePopupWindowParamsEventHandler(object sender, CustomizePopupWindowParamsEventArgs e);

    /// <summary>Raises CustomizePopupWindowParams, then shows the given view in a dialog with OK and Cancel.</summary>
    public class PopupWindowShowAction : ActionBase
    {
        public PopupWindowShowAction(IContainer container) : base(container) { }
        /// <summary>
        /// These captions are stored but never passed to ShowDialog in this stub, unlike the
        /// framework, whose dialog puts them on its accept and cancel buttons.
        /// </summary>
        public string AcceptButtonCaption { get; set; }
        public string CancelButtonCaption { get; set; }
        public event CustomizePopupWindowParamsEventHandler CustomizePopupWindowParams;

        /// <summary>
        /// Only the popup parameters are handled here: accepting goes through ShowDialog with
        /// SaveOnAccept, and the class has no Execute event, whereas the framework's action also
        /// raises Execute when the dialog is accepted.
        /// </summary>
        public override void DoExecute()
        {
            var args = new CustomizePopupWindowParamsEventArgs();
            if (CustomizePopupWindowParams != null) CustomizePopupWindowParams(this, args);
            if (args.View != null) Controller.Application.ShowDialog(args.View, args.DialogController.SaveOnAccept);
        }
    }

    public class BoolList
    {
        public BoolList() { ResultValue = true; }
        /// <summary>
        /// ResultValue is fixed at true here with no way to change it, so every choice item reads
        /// as enabled; the framework's list combines named boolean entries and is false when any
        /// entry is false.
        /// </summary>
        public bool ResultValue { get; private set; }
    }

    public class ChoiceActionItem
    {
        public ChoiceActionItem(string id, string caption, Type objectType) { Id = id; Caption = caption; ObjectType = objectType; Enabled = new BoolList(); }
        public string Id { get; private set; }
        public string Caption { get; private set; }
        public Type ObjectType { get; private set; }
        public BoolList Enabled { get; private set; }
    }

    public class SingleChoiceActionExecuteEventArgs : EventArgs
    {
        public SingleChoiceActionExecuteEventArgs(ChoiceActionItem item) { SelectedChoiceActionItem = item; }
        public ChoiceActionItem SelectedChoiceActionItem { get; private set; }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    using DevExpress.ExpressApp.Actions;

    /// <summary>Runs a navigation item; the base opens the list view of the item's class.</summary>
    public class ShowNavigationItemController : Controller
    {
        protected virtual void ShowNavigationItem(SingleChoiceActionExecuteEventArgs args)
        {
            Application.ShowListView(args.SelectedChoiceActionItem.ObjectType);
        }

        internal void Show(ChoiceActionItem item) { ShowNavigationItem(new SingleChoiceActionExecuteEventArgs(item)); }
    }
}
