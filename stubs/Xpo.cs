// Stand-in for the framework's object store (not the product's code): an in-memory store,
// sessions with their own instances, associations and queries, as far as this project uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo.DB
{
    /// <summary>Committed values of every stored object, and the links of many-to-many associations.</summary>
    public class InMemoryDataStore
    {
        internal readonly Dictionary<Guid, Record> Records = new Dictionary<Guid, Record>();
        internal readonly Dictionary<string, HashSet<Tuple<Guid, Guid>>> Links = new Dictionary<string, HashSet<Tuple<Guid, Guid>>>();
        internal long Sequence;

        internal IEnumerable<Record> RecordsOf(Type type)
        {
            return Records.Values.Where(r => type.IsAssignableFrom(r.Type)).OrderBy(r => r.Sequence).ToList();
        }

        internal IEnumerable<object> RecordsNamed(string typeName)
        {
            return Records.Values.Where(r => r.Type.Name == typeName || r.Type.FullName == typeName).OrderBy(r => r.Sequence).ToList();
        }

        internal HashSet<Tuple<Guid, Guid>> LinksOf(string association)
        {
            HashSet<Tuple<Guid, Guid>> links;
            if (!Links.TryGetValue(association, out links)) Links[association] = links = new HashSet<Tuple<Guid, Guid>>();
            return links;
        }
    }
}

namespace DevExpress.Xpo
{
    internal class RecordRef
    {
        public Guid Key;
    }

    internal class Record
    {
        public Type Type;
        public Guid Key;
        public long Sequence;
        public InMemoryDataStore Store;
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public object Get(string member)
        {
            if (member == "Oid") return Key;
            object value;
            if (!Values.TryGetValue(member, out value)) return null;
            var reference = value as RecordRef;
            if (reference == null) return value;
            Record target;
            return Store.Records.TryGetValue(reference.Key, out target) ? target : null;
        }
    }

    internal class PersistentMember
    {
        public string Name;
        public Func<object, object> Get;
        public Action<object, object> Set;

        static readonly Dictionary<Type, List<PersistentMember>> cache = new Dictionary<Type, List<PersistentMember>>();

        /// <summary>Public properties with a setter and fields marked Persistent, less NonPersistent ones.</summary>
        public static List<PersistentMember> Of(Type type)
        {
            List<PersistentMember> members;
            if (cache.TryGetValue(type, out members)) return members;
            members = new List<PersistentMember>();
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetSetMethod() == null || p.GetIndexParameters().Length > 0 || p.IsDefined(typeof(NonPersistentAttribute), true)) continue;
                var property = p;
                members.Add(new PersistentMember { Name = p.Name, Get = o => property.GetValue(o, null), Set = (o, v) => property.SetValue(o, v, null) });
            }
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(PersistentAttribute), false)) continue;
                    var field = f;
                    members.Add(new PersistentMember { Name = f.Name, Get = field.GetValue, Set = field.SetValue });
                }
            return cache[type] = members;
        }

        public static bool IsStored(Type type)
        {
            return !type.IsDefined(typeof(NonPersistentAttribute), true);
        }
    }

    public class Session
    {
        internal readonly InMemoryDataStore Store;
        internal readonly Dictionary<Guid, XPBaseObject> Identity = new Dictionary<Guid, XPBaseObject>();
        internal object ObjectSpace;
        internal Guid? LoadingKey;
        int loadDepth;
        List<XPBaseObject> loaded = new List<XPBaseObject>();

        public Session(InMemoryDataStore store)
        {
            Store = store;
        }

        public T FindObject<T>(CriteriaOperator criteria)
        {
            return Query(typeof(T), criteria).Cast<T>().FirstOrDefault();
        }

        /// <summary>Evaluates an aggregate expression over the committed objects that fit the criteria.</summary>
        public object Evaluate<T>(CriteriaOperator expression, CriteriaOperator criteria)
        {
            var rows = Store.RecordsOf(typeof(T)).Where(r => ReferenceEquals(criteria, null) || criteria.Fit(Context(r))).ToList();
            var context = Context(null);
            context.Rows = rows;
            return expression.Eval(context);
        }

        internal EvalContext Context(object target)
        {
            return new EvalContext { Target = target, Join = Store.RecordsNamed };
        }

        /// <summary>Committed objects of the type that fit the criteria, as this session's instances.</summary>
        internal IList<XPBaseObject> Query(Type type, CriteriaOperator criteria)
        {
            var records = Store.RecordsOf(type).Where(r => ReferenceEquals(criteria, null) || criteria.Fit(Context(r)));
            return Load(records).Where(o => !o.IsDeleted).ToList();
        }

        internal IList<XPBaseObject> Load(IEnumerable<Record> records)
        {
            var result = new List<XPBaseObject>();
            loadDepth++;
            try
            {
                foreach (var record in records) result.Add(Load(record));
            }
            finally
            {
                loadDepth--;
            }
            FinishLoading();
            return result;
        }

        XPBaseObject Load(Record record)
        {
            XPBaseObject instance;
            if (Identity.TryGetValue(record.Key, out instance)) return instance;
            loadDepth++;
            try
            {
                LoadingKey = record.Key;
                instance = (XPBaseObject)Activator.CreateInstance(record.Type, this);
                instance.Sequence = record.Sequence;
                instance.CallOnLoading();
                foreach (var member in PersistentMember.Of(record.Type))
                {
                    object value;
                    if (!record.Values.TryGetValue(member.Name, out value)) continue;
                    var reference = value as RecordRef;
                    if (reference != null)
                    {
                        Record target;
                        value = Store.Records.TryGetValue(reference.Key, out target) ? Load(target) : null;
                    }
                    member.Set(instance, value);
                }
                instance.IsLoading = false;
                loaded.Add(instance);
            }
            finally
            {
                loadDepth--;
            }
            return instance;
        }

        /// <summary>OnLoaded runs once every object of the outermost load request is filled.</summary>
        void FinishLoading()
        {
            if (loadDepth > 0) return;
            while (loaded.Count > 0)
            {
                var batch = loaded;
                loaded = new List<XPBaseObject>();
                foreach (var o in batch) o.CallOnLoaded();
            }
        }

        internal List<XPBaseObject> Associated(Type type, string referenceName, XPBaseObject owner)
        {
            var records = Store.RecordsOf(type).Where(r => Identity.ContainsKey(r.Key)
                || (r.Values.ContainsKey(referenceName) && r.Values[referenceName] is RecordRef && ((RecordRef)r.Values[referenceName]).Key == owner.Key));
            var candidates = Load(records).Union(Identity.Values.Where(o => o.IsNew && type.IsInstanceOfType(o)));
            return candidates.Where(o => !o.IsDeleted && CriteriaOperator.Normalize(CriteriaOperator.GetMember(o, referenceName)) as Guid? == owner.Key)
                .OrderBy(o => o.Sequence).ToList();
        }

        internal List<XPBaseObject> Linked(string association, bool ownerFirst, XPBaseObject owner)
        {
            var keys = Store.LinksOf(association).Where(l => (ownerFirst ? l.Item1 : l.Item2) == owner.Key).Select(l => ownerFirst ? l.Item2 : l.Item1);
            return Load(keys.Where(Store.Records.ContainsKey).Select(k => Store.Records[k]).OrderBy(r => r.Sequence)).Where(o => !o.IsDeleted).ToList();
        }

        /// <summary>Stores new and changed objects, removes deleted ones with their aggregated parts.</summary>
        public virtual void CommitChanges()
        {
            var deleted = Identity.Values.Where(o => o.IsDeleted).ToList();
            for (int i = 0; i < deleted.Count; i++)
                foreach (var part in deleted[i].AggregatedParts())
                    if (!part.IsDeleted)
                    {
                        part.Delete();
                        deleted.Add(part);
                    }
            var saving = Identity.Values.Where(o => !o.IsDeleted && PersistentMember.IsStored(o.GetType())).ToList();
            saving.ForEach(o => o.IsSaving = true);
            try
            {
                saving.ForEach(o => o.CallOnSaving());
                foreach (var o in saving)
                {
                    Record record;
                    if (!Store.Records.TryGetValue(o.Key, out record))
                        Store.Records[o.Key] = record = new Record { Type = o.GetType(), Key = o.Key, Sequence = o.Sequence, Store = Store };
                    foreach (var member in PersistentMember.Of(record.Type))
                    {
                        var value = member.Get(o);
                        var reference = value as XPBaseObject;
                        record.Values[member.Name] = reference != null ? new RecordRef { Key = reference.Key } : value;
                    }
                }
                foreach (var o in saving)
                    foreach (var collection in o.Collections.Values) collection.SaveLinks();
            }
            finally
            {
                saving.ForEach(o => o.IsSaving = false);
            }
            foreach (var o in deleted)
            {
                Store.Records.Remove(o.Key);
                foreach (var links in Store.Links.Values) links.RemoveWhere(l => l.Item1 == o.Key || l.Item2 == o.Key);
                Identity.Remove(o.Key);
            }
            saving.ForEach(o => o.IsNew = false);
        }
    }

    public class UnitOfWork : Session
    {
        public UnitOfWork(InMemoryDataStore store) : base(store) { }
    }

    public abstract class XPBaseObject : INotifyPropertyChanged
    {
        internal Guid Key;
        internal long Sequence;
        internal bool IsNew;
        internal readonly Dictionary<string, IAssociationList> Collections = new Dictionary<string, IAssociationList>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected XPBaseObject(Session session)
        {
            Session = session;
            if (session.LoadingKey.HasValue)
            {
                Key = session.LoadingKey.Value;
                session.LoadingKey = null;
                IsLoading = true;
                session.Identity[Key] = this;
                return;
            }
            Key = Guid.NewGuid();
            Sequence = ++session.Store.Sequence;
            IsNew = true;
            session.Identity[Key] = this;
            AfterConstruction();
        }

        public Session Session { get; private set; }
        public bool IsLoading { get; internal set; }
        public bool IsSaving { get; internal set; }
        public bool IsDeleted { get; private set; }

        public virtual void AfterConstruction() { }
        protected virtual void OnLoading() { }
        protected virtual void OnLoaded() { }
        internal void CallOnLoading() { OnLoading(); }
        internal void CallOnLoaded() { OnLoaded(); }
        protected virtual void OnSaving() { }
        internal void CallOnSaving() { OnSaving(); }

        public void Delete()
        {
            // Only sets the flag. XPO's XPBaseObject runs its OnDeleting and OnDeleted hooks
            // around a delete, but those hooks do not exist in this stub. The record stays in the
            // store until CommitChanges removes it.
            IsDeleted = true;
        }

        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue)) return false;
            T oldValue = propertyValueHolder;
            propertyValueHolder = newValue;
            if (oldValue is XPBaseObject || newValue is XPBaseObject)
                ReferenceChanged(propertyName, oldValue as XPBaseObject, newValue as XPBaseObject);
            OnChanged(propertyName, oldValue, newValue);
            return true;
        }

        protected virtual void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (!IsLoading) RaisePropertyChangedEvent(propertyName);
        }

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected object EvaluateAlias(string propertyName)
        {
            var alias = GetType().GetProperty(propertyName).GetCustomAttribute<PersistentAliasAttribute>();
            return CriteriaOperator.Parse(alias.AliasExpression).Eval(Session.Context(this));
        }

        protected XPCollection<T> GetCollection<T>(string propertyName)
        {
            IAssociationList collection;
            if (!Collections.TryGetValue(propertyName, out collection))
                Collections[propertyName] = collection = new XPCollection<T>(this, GetType().GetProperty(propertyName));
            return (XPCollection<T>)collection;
        }

        /// <summary>Moves this object between the loaded collections paired with the reference.</summary>
        void ReferenceChanged(string propertyName, XPBaseObject oldOwner, XPBaseObject newOwner)
        {
            var property = GetType().GetProperty(propertyName);
            var association = property == null ? null : property.GetCustomAttribute<AssociationAttribute>();
            if (association == null) return;
            if (oldOwner != null) foreach (var c in oldOwner.Collections.Values) c.Detach(this, property);
            if (newOwner != null) foreach (var c in newOwner.Collections.Values) c.Attach(this, property);
        }

        internal IEnumerable<XPBaseObject> AggregatedParts()
        {
            return GetType().GetProperties().Where(p => p.IsDefined(typeof(AggregatedAttribute), true) && typeof(IAssociationList).IsAssignableFrom(p.PropertyType))
                .SelectMany(p => ((IEnumerable)p.GetValue(this, null)).Cast<XPBaseObject>()).ToList();
        }

        internal static bool Pairs(AssociationAttribute a, AssociationAttribute b)
        {
            return string.IsNullOrEmpty(a.Name) || string.IsNullOrEmpty(b.Name) || a.Name == b.Name;
        }
    }

    public abstract class PersistentBase : XPBaseObject
    {
        protected PersistentBase(Session session) : base(session) { }
    }

    internal interface IAssociationList
    {
        void Attach(XPBaseObject item, PropertyInfo reference);
        void Detach(XPBaseObject item, PropertyInfo reference);
        void SaveLinks();
    }

    /// <summary>A list that is filled on first use.</summary>
    internal class LazyList<T> : IList<T>
    {
        List<T> items;
        public Func<IEnumerable<T>> Loader;
        public bool IsLoaded { get { return items != null; } }
        public List<T> Items { get { return items ?? (items = Loader().ToList()); } }
        public void Reset() { items = null; }

        public T this[int index] { get { return Items[index]; } set { Items[index] = value; } }
        public int Count { get { return Items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(T item) { Items.Add(item); }
        public void Clear() { Items.Clear(); }
        public bool Contains(T item) { return Items.Contains(item); }
        public void CopyTo(T[] array, int arrayIndex) { Items.CopyTo(array, arrayIndex); }
        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        public int IndexOf(T item) { return Items.IndexOf(item); }
        public void Insert(int index, T item) { Items.Insert(index, item); }
        public bool Remove(T item) { return Items.Remove(item); }
        public void RemoveAt(int index) { Items.RemoveAt(index); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Either a query (session and criteria) or one end of an association: the objects whose
    /// reference points at the owner, or the linked objects of a many-to-many association.
    /// </summary>
    public class XPCollection<T> : Collection<T>, IAssociationList
    {
        readonly LazyList<T> list;
        readonly XPBaseObject owner;
        readonly PropertyInfo reference, otherCollection;
        readonly string association;
        readonly bool ownerFirst;
        CriteriaOperator criteria;

        public XPCollection(Session session) : this(session, null) { }

        public XPCollection(Session session, CriteriaOperator criteria) : this(new LazyList<T>())
        {
            this.criteria = criteria;
            list.Loader = () => session.Query(typeof(T), Criteria).Cast<T>();
        }

        XPCollection(LazyList<T> list) : base(list)
        {
            this.list = list;
        }

        internal XPCollection(XPBaseObject owner, PropertyInfo property) : this(new LazyList<T>())
        {
            this.owner = owner;
            var mine = property.GetCustomAttribute<AssociationAttribute>();
            reference = typeof(T).GetProperties().FirstOrDefault(p => p.PropertyType.IsAssignableFrom(owner.GetType())
                && p.GetCustomAttribute<AssociationAttribute>() != null && XPBaseObject.Pairs(mine, p.GetCustomAttribute<AssociationAttribute>()));
            if (reference != null)
            {
                list.Loader = () => owner.Session.Associated(typeof(T), reference.Name, owner).Cast<T>();
                return;
            }
            otherCollection = typeof(T).GetProperties().First(p => p.GetCustomAttribute<AssociationAttribute>() != null
                && p.GetCustomAttribute<AssociationAttribute>().Name == mine.Name && p.PropertyType.IsGenericType
                && p.PropertyType.GetGenericArguments()[0].IsAssignableFrom(owner.GetType()));
            association = mine.Name;
            ownerFirst = string.CompareOrdinal(property.DeclaringType.FullName + "." + property.Name,
                otherCollection.DeclaringType.FullName + "." + otherCollection.Name) < 0;
            list.Loader = () => owner.Session.Linked(association, ownerFirst, owner).Cast<T>();
        }

        public CriteriaOperator Criteria
        {
            get { return criteria; }
            set { criteria = value; list.Reset(); }
        }

        protected override void InsertItem(int index, T item)
        {
            if (list.Contains(item)) return;
            base.InsertItem(index, item);
            if (reference != null) reference.SetValue(item, owner, null);
            if (otherCollection != null) ((IList)otherCollection.GetValue(item, null)).Add(owner);
        }

        protected override void RemoveItem(int index)
        {
            T item = list[index];
            base.RemoveItem(index);
            if (reference != null && reference.GetValue(item, null) == owner) reference.SetValue(item, null, null);
            if (otherCollection != null) ((IList)otherCollection.GetValue(item, null)).Remove(owner);
        }

        void IAssociationList.Attach(XPBaseObject item, PropertyInfo changed)
        {
            if (Pairs(changed, item) && !list.Contains((T)(object)item)) list.Add((T)(object)item);
        }

        void IAssociationList.Detach(XPBaseObject item, PropertyInfo changed)
        {
            if (Pairs(changed, item)) list.Remove((T)(object)item);
        }

        bool Pairs(PropertyInfo changed, XPBaseObject item)
        {
            return reference != null && changed.Name == reference.Name && item is T && list.IsLoaded;
        }

        void IAssociationList.SaveLinks()
        {
            if (association == null || !list.IsLoaded) return;
            var links = owner.Session.Store.LinksOf(association);
            links.RemoveWhere(l => (ownerFirst ? l.Item1 : l.Item2) == owner.Key);
            foreach (XPBaseObject item in list.Items.Cast<XPBaseObject>().Where(o => !o.IsDeleted))
                links.Add(ownerFirst ? Tuple.Create(owner.Key, item.Key) : Tuple.Create(item.Key, owner.Key));
        }
    }

    /// <summary>The committed objects of a class, queried with LINQ.</summary>
    public class XPQuery<T> : EnumerableQuery<T>
    {
        /// <summary>
        /// Runs the query once, in the constructor, and keeps that list. XPO's XPQuery instead
        /// translates the LINQ expression and queries the store each time it is enumerated, so
        /// objects committed after construction are missed only here.
        /// </summary>
        public XPQuery(Session session) : base(session.Query(typeof(T), null).Cast<T>().ToList()) { }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PersistentAttribute : Attribute
    {
        public PersistentAttribute() { }
        /// <summary>
        /// The mapTo argument is ignored. In XPO it names the column the member is stored under,
        /// but records here are always keyed by the member's own name.
        /// </summary>
        public PersistentAttribute(string mapTo) { }
    }

    public class NonPersistentAttribute : Attribute { }

    public class PersistentAliasAttribute : Attribute
    {
        public PersistentAliasAttribute(string aliasExpression) { AliasExpression = aliasExpression; }
        public string AliasExpression { get; private set; }
    }

    public class AssociationAttribute : Attribute
    {
        public AssociationAttribute() { }
        public AssociationAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class AggregatedAttribute : Attribute { }

    public class IndexedAttribute : Attribute
    {
        public bool Unique { get; set; }
    }

    /// <summary>
    /// Nothing reads this attribute here, so such members are filled when the object loads. In XPO
    /// a delayed member is fetched from the store only on first access.
    /// </summary>
    public class DelayedAttribute : Attribute { }

    public class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; private set; }
    }
}
