// Stand-in for AutoCAD's database (part of the AutoCAD stand-in in stubs/): an in-memory drawing of
// objects addressed by ObjectId, nested transactions that roll back, dictionaries and Xrecords.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public enum DxfCode { Text = 1, Real = 40, Color = 62, Int32 = 90, Bool = 290 }

    /// <summary>Refers to one object of an in-memory drawing (the object itself stands behind it).</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal readonly DBObject Target;
        internal ObjectId(DBObject target) { Target = target; }
        public static ObjectId Null => new ObjectId();
        public bool IsNull => Target == null;
        public bool IsValid => Target != null && Target.Database != null;
        public bool IsErased => Target != null && Target.IsErased;
        public bool IsEffectivelyErased => Target != null && Target.IsEffectivelyErased;
        public Database Database => Target?.Database;
        public long Handle => Target?.Handle ?? 0;
        public RXClass ObjectClass => Target == null ? null : RXObject.GetClass(Target.GetType());
        public DBObject GetObject(OpenMode mode)
        {
            Transaction top = Database?.TransactionManager.TopTransaction;
            if (top == null) throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            return top.GetObject(this, mode);
        }
        public bool Equals(ObjectId other) => ReferenceEquals(Target, other.Target);
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => Target == null ? 0 : Target.Handle.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + Handle.ToString("X", CultureInfo.InvariantCulture) + ")";
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] values) { ids.AddRange(values); }
        public int Count => ids.Count;
        public ObjectId this[int index] => ids[index];
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A database object. Every change goes through Modify(), which lets the innermost transaction and the
    /// host's undo record keep a copy of the object as it was, so that an abort or U can put it back.
    /// </summary>
    public abstract class DBObject : Drawable
    {
        private ObjectId extensionDictionary;
        private bool erased;

        public Database Database { get; internal set; }
        public long Handle { get; internal set; }
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId OwnerId { get; internal set; }
        public ObjectId ExtensionDictionary => extensionDictionary;
        public bool IsErased => erased;
        public bool IsEffectivelyErased => erased || (OwnerId.Target != null && OwnerId.Target.IsEffectivelyErased);
        public bool IsNewObject => Database == null;

        protected internal void Modify() { Database?.RecordChange(this); }

        protected void Set<T>(ref T field, T value) { Modify(); field = value; }

        /// <summary>
        /// UpgradeOpen does nothing here, unlike AutoCAD, where it reopens an object held for read
        /// so that it can be written. In this stub an object can be changed however it was opened.
        /// </summary>
        public void UpgradeOpen() { }
        /// <summary>
        /// DowngradeOpen does nothing here either, whereas AutoCAD reopens the object for read.
        /// </summary>
        public void DowngradeOpen() { }

        public void CreateExtensionDictionary()
        {
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            if (!extensionDictionary.IsNull) return;
            var dict = new DBDictionary();
            Database.AddObject(dict, this);
            Set(ref extensionDictionary, dict.ObjectId);
        }

        public void Erase() => Erase(true);

        internal void MarkErased() { erased = true; }

        public virtual void Erase(bool erasing)
        {
            Set(ref erased, erasing);
            if (!extensionDictionary.IsNull) extensionDictionary.Target.Erase(erasing);
        }

        /// <summary>Asks the host to draw the object again.</summary>
        public void RecordGraphicsModified(bool setModified) { Database?.OnGraphicsModified(this); }

        // ---- snapshots for rollback and undo ----

        internal DBObject Snapshot()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.CopyMutableState();
            return copy;
        }

        internal void RestoreFrom(DBObject snapshot)
        {
            for (Type t = GetType(); t != null && t != typeof(Drawable); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    f.SetValue(this, f.GetValue(snapshot));
            CopyMutableState();
        }

        /// <summary>Gives this object its own copy of every list it holds, so that a copy shares none.</summary>
        internal void CopyMutableState()
        {
            for (Type t = GetType(); t != null && t != typeof(Drawable); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(this);
                    if (value is ICopyable c) f.SetValue(this, c.Copy());
                    else if (value != null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(this, Activator.CreateInstance(f.FieldType, value));
                }
        }

        /// <summary>A copy of this object, with its extension dictionary and owned objects, added to the drawing under owner.</summary>
        internal DBObject DeepCloneTo(DBObject owner, IdMapping map)
        {
            var copy = (DBObject)MemberwiseClone();
            copy.CopyMutableState();
            copy.erased = false;
            copy.extensionDictionary = ObjectId.Null;
            copy.Database = null;
            Database.AddObject(copy, owner);
            map?.Add(ObjectId, copy.ObjectId);
            if (!extensionDictionary.IsNull && !extensionDictionary.IsErased)
                copy.extensionDictionary = extensionDictionary.Target.DeepCloneTo(copy, map).ObjectId;
            copy.CloneOwnedObjects(map);
            return copy;
        }

        /// <summary>Clones the objects this (freshly copied) object owns and points to the clones.</summary>
        internal virtual void CloneOwnedObjects(IdMapping map) { }

        public override string ToString() => GetType().Name + ObjectId;
    }

    internal interface ICopyable { object Copy(); }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    /// <summary>What one undo group or transaction changed: the first copy of each object, and what it created.</summary>
    internal class ChangeRecord
    {
        internal readonly List<KeyValuePair<DBObject, DBObject>> Before = new List<KeyValuePair<DBObject, DBObject>>();
        private readonly HashSet<DBObject> seen = new HashSet<DBObject>();
        internal readonly List<DBObject> Created = new List<DBObject>();

        internal bool IsEmpty => Before.Count == 0 && Created.Count == 0;

        internal void Record(DBObject obj)
        {
            if (seen.Add(obj)) Before.Add(new KeyValuePair<DBObject, DBObject>(obj, obj.Snapshot()));
        }

        internal void RecordCreated(DBObject obj) { seen.Add(obj); Created.Add(obj); }

        internal void MergeInto(ChangeRecord parent)
        {
            foreach (var pair in Before)
                if (parent.seen.Add(pair.Key)) parent.Before.Add(pair);
            foreach (DBObject obj in Created)
                if (!parent.Created.Contains(obj)) { parent.seen.Add(obj); parent.Created.Add(obj); }
        }

        /// <summary>Puts every recorded object back as it was and removes the created ones; returns the restored objects.</summary>
        internal List<DBObject> RollBack(Database db)
        {
            var restored = new List<DBObject>();
            for (int i = Before.Count - 1; i >= 0; i--)
            {
                if (Created.Contains(Before[i].Key)) continue;
                Before[i].Key.RestoreFrom(Before[i].Value);
                restored.Add(Before[i].Key);
            }
            foreach (DBObject obj in Created) db.RemoveObject(obj);
            return restored;
        }
    }

    public class Transaction : DisposableWrapper
    {
        internal readonly ChangeRecord Changes = new ChangeRecord();
        internal readonly TransactionManager Manager;
        internal bool Ended;

        internal Transaction(TransactionManager manager) { Manager = manager; }

        public virtual DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        /// <summary>
        /// The open mode and forceOpenOnLockedLayer are ignored: the stub returns the object itself
        /// for any mode. A change to an object opened ForRead therefore goes through here, where
        /// AutoCAD throws eNotOpenForWrite. An entity on a locked layer also opens for write here,
        /// which AutoCAD refuses unless forced.
        /// </summary>
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull || !id.IsValid) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            if (id.IsErased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            return id.Target;
        }

        /// <summary>
        /// This body is empty, unlike AutoCAD, where this call makes a new object part of the
        /// transaction. In this stub AddObject already records every new object with the innermost
        /// active transaction, so an abort removes it whether or not this is called.
        /// </summary>
        public virtual void AddNewlyCreatedDBObject(DBObject obj, bool add) { }

        public virtual void Commit()
        {
            if (Ended) return;
            Ended = true;
            Manager.End(this, true);
        }

        public virtual void Abort()
        {
            if (Ended) return;
            Ended = true;
            Manager.End(this, false);
        }

        protected override void DisposeCore() { Abort(); }
    }

    public sealed class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager) : base(manager) { }
    }

    /// <summary>TopTransaction as the plug-in gets it: the innermost transaction, whose Dispose does not end it.</summary>
    internal sealed class TopTransactionView : Transaction
    {
        private readonly Transaction inner;
        internal TopTransactionView(Transaction inner) : base(inner.Manager) { this.inner = inner; }
        public override DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) =>
            inner.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
        public override void Commit() => inner.Commit();
        public override void Abort() => inner.Abort();
        protected override void DisposeCore() { }
    }

    public class TransactionManager
    {
        private readonly Database db;
        // every active transaction in start order; open-close ones take part in recording but are never "top"
        private readonly List<Transaction> active = new List<Transaction>();

        internal TransactionManager(Database db) { this.db = db; }

        public Transaction StartTransaction() => Start(new Transaction(this));
        public Transaction StartOpenCloseTransaction() => Start(new OpenCloseTransaction(this));

        private Transaction Start(Transaction tr) { active.Add(tr); return tr; }

        public Transaction TopTransaction
        {
            get
            {
                Transaction top = active.LastOrDefault(t => !(t is OpenCloseTransaction));
                return top == null ? null : new TopTransactionView(top);
            }
        }

        internal ChangeRecord Recorder => active.Count == 0 ? null : active[active.Count - 1].Changes;

        internal void End(Transaction tr, bool commit)
        {
            int index = active.IndexOf(tr);
            if (index < 0) return;
            active.RemoveAt(index);
            if (!commit)
            {
                tr.Changes.RollBack(db);
                return;
            }
            if (index > 0) tr.Changes.MergeInto(active[index - 1].Changes);
            else
                foreach (var pair in tr.Changes.Before)
                    if (!tr.Changes.Created.Contains(pair.Key) && !pair.Key.IsErased) db.OnObjectModified(pair.Key);
        }
    }

    public sealed class IdMapping : DisposableWrapper
    {
        private readonly Dictionary<ObjectId, ObjectId> pairs = new Dictionary<ObjectId, ObjectId>();
        internal void Add(ObjectId key, ObjectId value) { pairs[key] = value; }
        /// <summary>
        /// The indexer returns the clone's id directly, whereas AutoCAD's indexer gives an IdPair
        /// whose Value is the clone.
        /// </summary>
        public ObjectId this[ObjectId key] => pairs[key];
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";
    }

    public sealed class ResultBuffer : DisposableWrapper, IEnumerable<TypedValue>, ICopyable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) { values.Add(value); }
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        object ICopyable.Copy() => new ResultBuffer(values.ToArray());
    }

    public class Xrecord : DBObject
    {
        private ResultBuffer data = new ResultBuffer();
        /// <summary>The values as given (a copy is kept, as AutoCAD does).</summary>
        public ResultBuffer Data
        {
            get => new ResultBuffer(data.AsArray());
            set => Set(ref data, value == null ? new ResultBuffer() : new ResultBuffer(value.AsArray()));
        }
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    /// <summary>A dictionary of named objects, in insertion order; erased entries are left out.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private List<DBDictionaryEntry> entries = new List<DBDictionaryEntry>();

        private int Find(string key) =>
            entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased);

        public bool Contains(string key) => Find(key) >= 0;

        public ObjectId GetAt(string key)
        {
            int i = Find(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
            return entries[i].Value;
        }

        public ObjectId SetAt(string key, DBObject value)
        {
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            if (value.Database == null) Database.AddObject(value, this);
            Modify();
            int i = Find(key);
            if (i >= 0)
            {
                if (entries[i].Value != value.ObjectId) entries[i].Value.Target.Erase();
                entries[i] = new DBDictionaryEntry(entries[i].Key, value.ObjectId);
            }
            else entries.Add(new DBDictionaryEntry(key, value.ObjectId));
            return value.ObjectId;
        }

        public ObjectId Remove(string key)
        {
            int i = Find(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
            Modify();
            ObjectId id = entries[i].Value;
            entries.RemoveAt(i);
            return id;
        }

        public void SetName(string oldName, string newName)
        {
            int i = Find(oldName);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
            if (Find(newName) >= 0) throw new Runtime.Exception(ErrorStatus.DuplicateKey);
            Modify();
            entries[i] = new DBDictionaryEntry(newName, entries[i].Value);
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            entries.Where(e => !e.Value.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override void Erase(bool erasing)
        {
            base.Erase(erasing);
            foreach (var e in entries) e.Value.Target.Erase(erasing);
        }

        internal override void CloneOwnedObjects(IdMapping map)
        {
            for (int i = 0; i < entries.Count; i++)
                if (!entries[i].Value.IsErased)
                    entries[i] = new DBDictionaryEntry(entries[i].Key, entries[i].Value.Target.DeepCloneTo(this, map).ObjectId);
            entries.RemoveAll(e => e.Value.IsErased);
        }
    }

    public static class HostApplicationServices
    {
        /// <summary>The active document's drawing.</summary>
        public static Database WorkingDatabase { get; set; }
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetTextStyleStandardId(Database db) => db.StandardTextStyleId;
    }

    /// <summary>An in-memory drawing: model space, layer "0", text style "Standard", the named objects dictionary.</summary>
    public class Database : DisposableWrapper
    {
        private readonly List<DBObject> objects = new List<DBObject>();
        private long nextHandle = 1;
        private int anonymousCount;
        private ChangeRecord undoGroup;

        public Database()
        {
            TransactionManager = new TransactionManager(this);
            var blocks = new BlockTable();
            AddObject(blocks, null);
            BlockTableId = blocks.ObjectId;
            var layers = new LayerTable();
            AddObject(layers, null);
            LayerTableId = layers.ObjectId;
            var styles = new TextStyleTable();
            AddObject(styles, null);
            TextStyleTableId = styles.ObjectId;
            var nod = new DBDictionary();
            AddObject(nod, null);
            NamedObjectsDictionaryId = nod.ObjectId;
            CurrentSpaceId = blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            blocks.Add(new BlockTableRecord { Name = "*Paper_Space" });
            layers.Add(new LayerTableRecord { Name = "0" });
            StandardTextStyleId = styles.Add(new TextStyleTableRecord { Name = "Standard" });
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId TextStyleTableId { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public ObjectId CurrentSpaceId { get; }
        internal ObjectId StandardTextStyleId { get; }

        /// <summary>Sysvars with AutoCAD's defaults for a new drawing.</summary>
        public int Dimzin { get; set; } = 0;
        public int Luprec { get; set; } = 4;
        public int Lunits { get; set; } = 2;

        public event ObjectEventHandler ObjectModified;

        /// <summary>Stand-in only: raised by RecordGraphicsModified, so that the host can show what is redrawn.</summary>
        public event ObjectEventHandler GraphicsModified;

        internal IEnumerable<DBObject> Objects => objects;

        internal void AddObject(DBObject obj, DBObject owner)
        {
            if (obj.Database != null) return;
            obj.Database = this;
            obj.Handle = nextHandle++;
            obj.OwnerId = owner == null ? ObjectId.Null : owner.ObjectId;
            if (obj is BlockTableRecord btr && btr.Name == "*U") btr.SetNameSilently("*U" + (++anonymousCount));
            objects.Add(obj);
            TransactionManager.Recorder?.RecordCreated(obj);
            undoGroup?.RecordCreated(obj);
        }

        internal void RemoveObject(DBObject obj)
        {
            obj.MarkErased();
            objects.Remove(obj);
        }

        internal void RecordChange(DBObject obj)
        {
            TransactionManager.Recorder?.Record(obj);
            undoGroup?.Record(obj);
        }

        internal void OnObjectModified(DBObject obj) => ObjectModified?.Invoke(this, new ObjectEventArgs(obj));

        internal void OnGraphicsModified(DBObject obj) => GraphicsModified?.Invoke(this, new ObjectEventArgs(obj));

        /// <summary>Stand-in only: the host starts an undo group per command and ends it (null when it changed nothing).</summary>
        public void BeginUndoGroup() { undoGroup = new ChangeRecord(); }

        public object EndUndoGroup()
        {
            ChangeRecord group = undoGroup;
            undoGroup = null;
            return group == null || group.IsEmpty ? null : group;
        }

        /// <summary>Stand-in only: puts back what an undo group changed and raises ObjectModified for each object.</summary>
        public void Undo(object group)
        {
            foreach (DBObject obj in ((ChangeRecord)group).RollBack(this))
                if (!obj.IsErased) OnObjectModified(obj);
        }

        /// <summary>
        /// deferXlation is ignored here; in AutoCAD it puts off translating the ids held by the
        /// clones until a later step.
        /// </summary>
        public void DeepCloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping mapping, bool deferXlation)
        {
            var owner = (BlockTableRecord)ownerId.Target;
            foreach (ObjectId id in ids)
            {
                if (id.IsErased) continue;
                var copy = (Entity)id.Target.DeepCloneTo(owner, mapping);
                owner.AppendCloned(copy);
            }
        }
    }
}
