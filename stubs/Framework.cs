// Stand-in for the application framework's core (not the product's code): plain attributes, base
// classes, modules, updaters, object spaces and type info, as far as this project uses them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Updating;
using DevExpress.Xpo;

namespace DevExpress.Persistent.BaseImpl
{
    public class BaseObject : PersistentBase
    {
        public BaseObject(Session session) : base(session) { }
        public Guid Oid { get { return Key; } }
    }

    public class FileAttachmentBase : BaseObject { public FileAttachmentBase(Session session) : base(session) { } }
    public class FileData : BaseObject { public FileData(Session session) : base(session) { } }
    public class AuditDataItemPersistent : BaseObject { public AuditDataItemPersistent(Session session) : base(session) { } }
    public class AuditedObjectWeakReference : BaseObject { public AuditedObjectWeakReference(Session session) : base(session) { } }
    public class Analysis : BaseObject { public Analysis(Session session) : base(session) { } }
    public class Event : BaseObject { public Event(Session session) : base(session) { } }
    public class Resource : BaseObject { public Resource(Session session) : base(session) { } }
    public class HCategory : BaseObject { public HCategory(Session session) : base(session) { } }
}

namespace DevExpress.Persistent.Base
{
    public class DefaultClassOptionsAttribute : Attribute { }
    public class ImmediatePostDataAttribute : Attribute { }

    /// <summary>
    /// The group is dropped in this stub, unlike the framework's attribute, which keeps it as the
    /// navigation group the class is listed under.
    /// </summary>
    public class NavigationItemAttribute : Attribute
    {
        public NavigationItemAttribute(string group) { }
    }

    public class ToolTipAttribute : Attribute
    {
        public ToolTipAttribute(string toolTip) { }
    }

    /// <summary>
    /// The criteria is dropped here, so a reference lookup lists every object of its type; the
    /// framework's attribute filters the lookup's choices by it.
    /// </summary>
    public class DataSourceCriteriaAttribute : Attribute
    {
        public DataSourceCriteriaAttribute(string criteria) { }
    }

    public class VisibleInListViewAttribute : Attribute
    {
        public VisibleInListViewAttribute(bool visible) { Value = visible; }
        public bool Value { get; private set; }
    }

    public class VisibleInDetailViewAttribute : Attribute
    {
        public VisibleInDetailViewAttribute(bool visible) { Value = visible; }
        public bool Value { get; private set; }
    }

    public class VisibleInLookupListViewAttribute : Attribute
    {
        public VisibleInLookupListViewAttribute(bool visible) { Value = visible; }
        public bool Value { get; private set; }
    }

    public class IndexAttribute : Attribute
    {
        public IndexAttribute(int index) { Value = index; }
        public int Value { get; private set; }
    }
}

namespace DevExpress.Persistent.Validation
{
    public enum DefaultContexts { Save }
    public enum ValueComparisonType { GreaterThanOrEqual }

    /// <summary>
    /// This and the other rule attributes below only mark members in this stub and keep none of
    /// their arguments, so nothing checks them; the framework's validation module tests such rules
    /// in their context, such as on save.
    /// </summary>
    public class RuleRequiredFieldAttribute : Attribute
    {
        public RuleRequiredFieldAttribute() { }
        public RuleRequiredFieldAttribute(DefaultContexts context) { }
        public RuleRequiredFieldAttribute(string id, DefaultContexts context) { }
        public bool SkipNullOrEmptyValues { get; set; }
    }

    public class RuleUniqueValueAttribute : Attribute
    {
        public RuleUniqueValueAttribute(DefaultContexts context) { }
        public RuleUniqueValueAttribute(string id, DefaultContexts context) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RuleCombinationOfPropertiesIsUniqueAttribute : Attribute
    {
        public RuleCombinationOfPropertiesIsUniqueAttribute(DefaultContexts context, string targetProperties) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RuleCriteriaAttribute : Attribute
    {
        public RuleCriteriaAttribute(string id, DefaultContexts context, string criteria) { }
        public string CustomMessageTemplate { get; set; }
    }

    public class RuleValueComparisonAttribute : Attribute
    {
        public RuleValueComparisonAttribute(string id, DefaultContexts context, ValueComparisonType type, object value) { }
    }
}

namespace DevExpress.ExpressApp.Model
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ModelDefaultAttribute : Attribute
    {
        public ModelDefaultAttribute(string propertyName, string propertyValue) { }
    }
}

namespace DevExpress.ExpressApp.DC
{
    public class XafDisplayNameAttribute : Attribute
    {
        public XafDisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; private set; }
    }

    public class XafDefaultPropertyAttribute : Attribute
    {
        public XafDefaultPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class DomainComponentAttribute : Attribute { }

    public interface IMemberInfo
    {
        string Name { get; }
    }

    public interface ITypeInfo
    {
        IMemberInfo KeyMember { get; }
        IMemberInfo FindMember(string name);
    }

    public interface ITypesInfo
    {
        ITypeInfo FindTypeInfo(Type type);
    }

    public class XafMemberInfo : IMemberInfo
    {
        public string Name { get; set; }
    }

    public class TypeInfo : ITypeInfo
    {
        readonly Type type;
        public TypeInfo(Type type)
        {
            this.type = type;
            // Here the key member is the public property named Oid, or null when the type has
            // none; the framework takes the key from the persistent class's metadata instead.
            KeyMember = FindMember("Oid");
        }
        public IMemberInfo KeyMember { get; set; }
        public IMemberInfo FindMember(string name)
        {
            return type.GetProperty(name) == null ? null : new XafMemberInfo { Name = name };
        }
    }

    public class TypesInfo : ITypesInfo
    {
        readonly Dictionary<Type, TypeInfo> infos = new Dictionary<Type, TypeInfo>();
        public ITypeInfo FindTypeInfo(Type type)
        {
            TypeInfo info;
            if (!infos.TryGetValue(type, out info)) infos[type] = info = new TypeInfo(type);
            return info;
        }
    }
}

namespace DevExpress.ExpressApp
{
    public interface IObjectSpace : IDisposable
    {
        T CreateObject<T>();
        object CreateObject(Type type);
        T FindObject<T>(CriteriaOperator criteria);
        IList<T> GetObjects<T>();
        void Delete(object obj);
        void CommitChanges();
    }

    public class ModuleBase : Component
    {
        public List<Type> RequiredModuleTypes { get; } = new List<Type>();
        public List<Type> AdditionalExportedTypes { get; } = new List<Type>();
        public XafApplication Application { get; private set; }

        public virtual IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB)
        {
            return new ModuleUpdater[0];
        }

        public virtual void Setup(XafApplication application) { Application = application; }

        public virtual void CustomizeTypesInfo(ITypesInfo typesInfo) { }
    }
}

namespace DevExpress.ExpressApp.Updating
{
    public abstract class ModuleUpdater
    {
        /// <summary>
        /// The version is dropped in this stub; the framework's updater keeps it as
        /// CurrentDBVersion for subclasses to compare.
        /// </summary>
        protected ModuleUpdater(IObjectSpace objectSpace, Version currentDBVersion)
        {
            ObjectSpace = objectSpace;
        }
        protected IObjectSpace ObjectSpace { get; private set; }
        public virtual void UpdateDatabaseBeforeUpdateSchema() { }
        public virtual void UpdateDatabaseAfterUpdateSchema() { }
    }
}

namespace DevExpress.ExpressApp.Xpo
{
    public class XPObjectSpace : IObjectSpace
    {
        public XPObjectSpace(UnitOfWork session)
        {
            Session = session;
            session.ObjectSpace = this;
        }

        public Session Session { get; private set; }

        public T CreateObject<T>() { return (T)CreateObject(typeof(T)); }
        public object CreateObject(Type type) { return Activator.CreateInstance(type, Session); }
        public T FindObject<T>(CriteriaOperator criteria) { return Session.FindObject<T>(criteria); }
        public IList<T> GetObjects<T>() { return Session.Query(typeof(T), null).Cast<T>().ToList(); }
        public void Delete(object obj) { ((XPBaseObject)obj).Delete(); }
        public void CommitChanges() { Session.CommitChanges(); }
        /// <summary>Drops the session's cached objects.</summary>
        public void Dispose() { Session.Identity.Clear(); }

        public static IObjectSpace FindObjectSpaceByObject(object obj)
        {
            var persistent = obj as XPBaseObject;
            return persistent == null ? null : persistent.Session.ObjectSpace as IObjectSpace;
        }
    }
}

namespace DevExpress.ExpressApp.Security
{
    public static class SecurityStrategy
    {
        public const string AdministratorRoleName = "Administrators";
    }
}
