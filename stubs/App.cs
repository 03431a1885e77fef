// Stand-in for the framework's application (not the product's code): collects the modules, reads
// their Model.xafml, runs their updaters on a fresh in-memory database, and shows plain WinForms
// windows for the main navigation, list views, detail views and dialogs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace DevExpress.ExpressApp
{
    public class XafApplication
    {
        readonly List<Type> controllerTypes = new List<Type>();
        readonly List<XElement> viewModels = new List<XElement>();
        ShowNavigationItemController navigation;

        public XafApplication()
        {
            Modules = new List<ModuleBase>();
            TypesInfo = new TypesInfo();
            NavigationItems = new List<Tuple<string, ChoiceActionItem>>();
        }

        public List<ModuleBase> Modules { get; private set; }
        public ITypesInfo TypesInfo { get; private set; }
        public InMemoryDataStore DataStore { get; private set; }
        /// <summary>Navigation items with their group.</summary>
        public List<Tuple<string, ChoiceActionItem>> NavigationItems { get; private set; }

        public void Setup()
        {
            var all = new List<ModuleBase>();
            Action<ModuleBase> collect = null;
            collect = module =>
            {
                foreach (var type in module.RequiredModuleTypes)
                    if (!all.Any(m => m.GetType() == type)) collect((ModuleBase)Activator.CreateInstance(type));
                if (!all.Any(m => m.GetType() == module.GetType())) all.Add(module);
            };
            Modules.ToList().ForEach(collect);
            Modules.Clear();
            Modules.AddRange(all);
            foreach (var module in Modules)
            {
                module.Setup(this);
                module.CustomizeTypesInfo(TypesInfo);
            }
            foreach (var assembly in Modules.Select(m => m.GetType().Assembly).Distinct())
            {
                var types = assembly.GetExportedTypes();
                controllerTypes.AddRange(types.Where(t => typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                    && t != typeof(Controller) && t != typeof(ViewController)));
                foreach (var type in types.Where(t => t.IsDefined(typeof(DefaultClassOptionsAttribute), false)))
                    NavigationItems.Add(Tuple.Create(type.Namespace.Split('.')[0], new ChoiceActionItem(type.FullName, Caption(type), type)));
                foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith("Model.xafml")))
                {
                    var model = XDocument.Load(assembly.GetManifestResourceStream(name)).Root;
                    foreach (var item in model.Descendants("NavigationItem"))
                        NavigationItems.Add(Tuple.Create((string)item.Attribute("Group"), new ChoiceActionItem((string)item.Attribute("Id"), (string)item.Attribute("Caption"), FindType((string)item.Attribute("ObjectClass")))));
                    viewModels.AddRange(model.Descendants("DetailView"));
                }
            }
            // Each Setup starts a new in-memory store, so no data outlives the process, unlike an
            // XAF application, which works against the database in its connection string.
            DataStore = new InMemoryDataStore();
            var objectSpace = CreateObjectSpace();
            // Every updater gets version 0.0 and runs both steps in one object space, which is
            // committed once at the end. XAF passes the module version it read from the database
            // instead.
            foreach (var module in Modules)
                foreach (var updater in module.GetModuleUpdaters(objectSpace, new Version(0, 0)))
                {
                    updater.UpdateDatabaseBeforeUpdateSchema();
                    updater.UpdateDatabaseAfterUpdateSchema();
                }
            objectSpace.CommitChanges();
        }

        /// <summary>Opens the main window and runs the message loop until it closes.</summary>
        public void Start()
        {
            System.Windows.Forms.Application.Run(new MainWindow(this));
        }

        public IObjectSpace CreateObjectSpace()
        {
            // Each call wraps a new UnitOfWork over the shared in-memory store. XAF instead gets
            // object spaces from its registered object space providers.
            return new XPObjectSpace(new UnitOfWork(DataStore));
        }

        static Type FindType(string name)
        {
            return name == null ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        }

        internal static string Caption(MemberInfo member)
        {
            var display = member.GetCustomAttribute<XafDisplayNameAttribute>();
            var xpoDisplay = member.GetCustomAttribute<DevExpress.Xpo.DisplayNameAttribute>();
            return display != null ? display.DisplayName : xpoDisplay != null ? xpoDisplay.DisplayName : member.Name;
        }

        /// <summary>An object's text: its own ToString, else its default property, else its first string property.</summary>
        internal static string Text(object value)
        {
            if (value == null || value.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object)) return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            var defaultProperty = value.GetType().GetCustomAttribute<XafDefaultPropertyAttribute>();
            var property = defaultProperty != null ? value.GetType().GetProperty(defaultProperty.Name) : value.GetType().GetProperties().FirstOrDefault(p => p.PropertyType == typeof(string));
            return property == null ? value.ToString() : Convert.ToString(property.GetValue(value, null));
        }

        internal static IEnumerable<PropertyInfo> VisibleProperties(Type type, bool detail)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.DeclaringType.Assembly != typeof(XafApplication).Assembly
                && p.GetIndexParameters().Length == 0
                && !(detail ? p.GetCustomAttributes<VisibleInDetailViewAttribute>().Any(a => !a.Value) : p.GetCustomAttributes<VisibleInListViewAttribute>().Any(a => !a.Value)));
        }

        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj, bool isRoot = true)
        {
            var type = obj.GetType();
            var view = new DetailView(type.Name + "_DetailView", objectSpace, obj, isRoot) { Application = this };
            var model = viewModels.Where(v => (string)v.Attribute("Id") == view.Id && (string)v.Attribute("ClassName") == type.FullName).ToList();
            foreach (var p in VisibleProperties(type, true))
            {
                var editor = model.Elements("PropertyEditor").FirstOrDefault(e => (string)e.Attribute("PropertyName") == p.Name);
                view.AddItem(new PropertyEditor(p, Caption(p), editor == null ? null : FindType((string)editor.Attribute("ControlType"))));
            }
            foreach (var item in model.Elements("Item"))
                view.AddItem(new ControlDetailItem((string)item.Attribute("Id"), (string)item.Attribute("Caption") ?? string.Empty, FindType((string)item.Attribute("ControlType"))));
            return view;
        }

        public ListView CreateListView(IObjectSpace objectSpace, Type type, CollectionSourceBase collectionSource, bool isRoot)
        {
            return new ListView(type.Name + "_ListView", objectSpace, type, collectionSource, isRoot) { Application = this };
        }

        /// <summary>Creates and activates every controller that fits the view.</summary>
        internal List<Controller> CreateControllers(View view)
        {
            var result = new List<Controller>();
            foreach (var type in controllerTypes.Where(t => typeof(ViewController).IsAssignableFrom(t)))
            {
                var controller = (ViewController)Activator.CreateInstance(type);
                if (!controller.Fits(view)) continue;
                controller.Application = this;
                controller.SetView(view);
                result.Add(controller);
            }
            result.ForEach(c => c.Activate());
            return result;
        }

        /// <summary>Runs a navigation item through the most derived navigation controller.</summary>
        public void ShowNavigationItem(ChoiceActionItem item)
        {
            if (navigation == null)
            {
                var type = controllerTypes.Where(t => typeof(ShowNavigationItemController).IsAssignableFrom(t))
                    .OrderByDescending(t => { int depth = 0; for (var b = t; b != null; b = b.BaseType) depth++; return depth; }).First();
                navigation = (ShowNavigationItemController)Activator.CreateInstance(type);
                navigation.Application = this;
                navigation.Activate();
            }
            navigation.Show(item);
        }

        internal void ShowListView(Type type)
        {
            var objectSpace = CreateObjectSpace();
            var view = CreateListView(objectSpace, type, new CollectionSource(objectSpace, type), true);
            var window = new WinWindow(view, Caption(type));
            var grid = ((GridListEditor)view.Editor).GridView;
            view.AddButton("New", () => ShowDetailView(CreateObjectSpace().CreateObject(type), view));
            view.AddButton("Open", () => OpenObject(view, view.CurrentObject));
            view.AddButton("Delete", () =>
            {
                if (view.CurrentObject == null) return;
                objectSpace.Delete(view.CurrentObject);
                objectSpace.CommitChanges();
                grid.RefreshData();
            });
            window.Show();
        }

        internal void OpenObject(ListView list, object obj)
        {
            if (obj == null) return;
            var objectSpace = (XPObjectSpace)CreateObjectSpace();
            ShowDetailView(objectSpace.Session.Query(obj.GetType(), new DevExpress.Data.Filtering.BinaryOperator("Oid", ((BaseObject)obj).Oid)).Single(), list);
        }

        void ShowDetailView(object obj, ListView list)
        {
            var objectSpace = XPObjectSpace.FindObjectSpaceByObject(obj);
            var view = CreateDetailView(objectSpace, obj, true);
            var window = new WinWindow(view, Caption(obj.GetType()));
            view.AddButton("Save", () =>
            {
                objectSpace.CommitChanges();
                ((XPObjectSpace)list.ObjectSpace).Session.Identity.Clear(); // the list reads the saved values anew
                ((GridListEditor)list.Editor).GridView.RefreshData();
            });
            view.AddButton("Close", window.Close);
            window.Show();
        }

        internal void NewNestedObject(ListView nested)
        {
            var obj = nested.ObjectSpace.CreateObject(nested.ObjectType);
            nested.CollectionSource.Objects.Add(obj);
            var grid = ((GridListEditor)nested.Editor).GridView;
            grid.RefreshData();
            var view = CreateDetailView(nested.ObjectSpace, obj, false);
            var window = new WinWindow(view, Caption(obj.GetType()));
            view.AddButton("OK", () => { grid.RefreshData(); window.Close(); });
            window.Show();
        }

        internal void DeleteNestedObject(ListView nested)
        {
            var obj = nested.CurrentObject;
            if (obj == null) return;
            nested.ObjectSpace.Delete(obj);
            nested.CollectionSource.Objects.Remove(obj);
            ((GridListEditor)nested.Editor).GridView.RefreshData();
        }

        internal void ShowDialog(View view, bool saveOnAccept)
        {
            using (var window = new WinWindow(view, view.Id))
            {
                view.AddButton("OK", () => { if (saveOnAccept) view.ObjectSpace.CommitChanges(); window.DialogResult = DialogResult.OK; });
                view.AddButton("Cancel", () => window.DialogResult = DialogResult.Cancel);
                window.ShowDialog();
            }
        }
    }
}

namespace DevExpress.ExpressApp.Win
{
    public class WinApplication : XafApplication { }

    /// <summary>A window showing one view; its buttons are the view's actions.</summary>
    public class WinWindow : Form
    {
        internal WinWindow(View view, string caption)
        {
            Text = caption;
            Width = 1100; Height = 760;
            View = view;
            Controls.Add(view.Show());
        }

        public View View { get; private set; }
    }

    /// <summary>The navigation: a tree of groups and items; opening an item runs it.</summary>
    public class MainWindow : Form
    {
        public MainWindow(XafApplication application)
        {
            Text = "Trade Promotion Planning";
            Width = 420; Height = 700;
            var tree = new TreeView { Dock = DockStyle.Fill };
            foreach (var group in application.NavigationItems.GroupBy(i => i.Item1))
            {
                var node = tree.Nodes.Add(group.Key);
                foreach (var item in group) node.Nodes.Add(new TreeNode(item.Item2.Caption) { Tag = item.Item2 });
                node.Expand();
            }
            tree.NodeMouseDoubleClick += (s, e) => { if (e.Node.Tag != null) application.ShowNavigationItem((ChoiceActionItem)e.Node.Tag); };
            Controls.Add(tree);
        }
    }
}
