// Stand-in for AutoCAD's symbol tables (part of the AutoCAD stand-in in stubs/): block, layer and text
// style tables whose name look-ups are case-insensitive, as in AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTableRecord : DBObject
    {
        private string name = "";
        public string Name { get => name; set => Set(ref name, value); }
        internal void SetNameSilently(string value) { name = value; }
        public bool IsDependent => name.Contains("|");
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private List<ObjectId> records = new List<ObjectId>();

        private ObjectId Find(string key) =>
            records.FirstOrDefault(id => !id.IsErased && string.Equals(((SymbolTableRecord)id.Target).Name, key, StringComparison.OrdinalIgnoreCase));

        public bool Has(string key) => key != null && !Find(key).IsNull;

        public ObjectId this[string key]
        {
            get
            {
                ObjectId id = key == null ? ObjectId.Null : Find(key);
                if (id.IsNull) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
                return id;
            }
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            Database.AddObject(record, this);
            Modify();
            records.Add(record.ObjectId);
            return record.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => records.Where(id => !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class BlockTable : SymbolTable { }

    public sealed class LayerTable : SymbolTable { }

    public sealed class TextStyleTable : SymbolTable { }

    public sealed class LayerTableRecord : SymbolTableRecord
    {
        private bool locked;
        public bool IsLocked { get => locked; set => Set(ref locked, value); }
    }

    public sealed class TextStyleTableRecord : SymbolTableRecord
    {
        private double xScale = 1.0, obliquingAngle;
        public double XScale { get => xScale; set => Set(ref xScale, value); }
        public double ObliquingAngle { get => obliquingAngle; set => Set(ref obliquingAngle, value); }
        /// <summary>
        /// This is always false here, whereas in AutoCAD it is true for a style that holds shapes
        /// rather than a text font.
        /// </summary>
        public bool IsShapeFile => false;
    }

    /// <summary>A block definition: its entities in insertion order (erased ones left out).</summary>
    public sealed class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        internal const string ModelSpace = "*Model_Space";
        private List<ObjectId> entities = new List<ObjectId>();

        public bool IsLayout => Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => Name.StartsWith("*");
        /// <summary>
        /// This is always false here, whereas in AutoCAD it is true for a block that comes from an
        /// attached external reference.
        /// </summary>
        public bool IsFromExternalReference => false;

        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            Database.AddObject(entity, this);
            AppendCloned(entity);
            return entity.ObjectId;
        }

        internal void AppendCloned(Entity entity)
        {
            Modify();
            entities.Add(entity.ObjectId);
            entity.OnAppended();
        }

        /// <summary>
        /// Both arguments are ignored here, whereas AutoCAD uses directOnly to choose whether
        /// references nested through other blocks are also returned.
        /// </summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var ids = new ObjectIdCollection();
            if (Database == null) return ids;
            foreach (DBObject obj in Database.Objects)
                if (obj is BlockReference br && !br.IsEffectivelyErased && br.BlockTableRecord == ObjectId
                    && br.OwnerId.Target is BlockTableRecord) ids.Add(br.ObjectId);
            return ids;
        }

        public override void Erase(bool erasing)
        {
            base.Erase(erasing);
            foreach (ObjectId id in entities) id.Target.Erase(erasing);
        }

        public IEnumerator<ObjectId> GetEnumerator() => entities.Where(id => !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
