// Stand-in for AutoCAD's entities (part of the AutoCAD stand-in in stubs/): lines, polylines, texts,
// block references and attributes, with real transforms, drawing into primitives, extents and grips.
//
// Text extents are a plain, deterministic estimate, not font metrics: format codes (\A0; \P {\H..;\S..;}
// and the like) are left out, each character is 0.7 x height x the style's width factor wide, a line is
// one height tall and lines are 1.6667 x height x LineSpacingFactor apart; the box is then placed by
// the Attachment point and turned along Direction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByBlock = 0xC0, ByLayer = 0xC1, ByAci = 0xC3, None = 0xC8 }

    public sealed class Color
    {
        private Color(short index) { ColorIndex = index; }
        /// <summary>
        /// Only the resulting index is kept and the method itself is dropped, while AutoCAD's Color
        /// reports it through its ColorMethod property.
        /// </summary>
        public static Color FromColorIndex(ColorMethod method, short index) =>
            new Color(method == ColorMethod.ByLayer ? (short)256 : method == ColorMethod.ByBlock ? (short)0 : index);
        public short ColorIndex { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight { ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0 }

    public enum AttachmentPoint { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }

    public enum SubentityType { Null = 0, Face = 1, Edge = 2, Vertex = 3 }

    public struct SubentityId
    {
        /// <summary>
        /// Both arguments are dropped here; AutoCAD's SubentityId keeps them and gives them back as
        /// Type and IndexPtr.
        /// </summary>
        public SubentityId(SubentityType type, IntPtr index) { }
    }

    /// <summary>A path to a nested entity, only highlighted (there is no display to highlight it on).</summary>
    public struct FullSubentityPath
    {
        /// <summary>
        /// Neither argument is kept, while AutoCAD's path gives them back through GetObjectIds and
        /// SubentId.
        /// </summary>
        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentId) { }
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
    }

    public abstract class Entity : DBObject
    {
        private string layer = "0", linetype = "ByLayer";
        private LineWeight lineWeight = LineWeight.ByLayer;
        private int colorIndex = 256;
        private bool visible = true;

        public string Layer { get => layer; set => Set(ref layer, value); }
        public ObjectId LayerId
        {
            get
            {
                if (Database == null) return ObjectId.Null;
                var table = (LayerTable)Database.LayerTableId.Target;
                return table.Has(layer) ? table[layer] : table["0"];
            }
            set => Layer = ((SymbolTableRecord)value.Target).Name;
        }
        public string Linetype { get => linetype; set => Set(ref linetype, value); }
        public LineWeight LineWeight { get => lineWeight; set => Set(ref lineWeight, value); }
        public int ColorIndex { get => colorIndex; set => Set(ref colorIndex, value); }
        public Color Color { get => Color.FromColorIndex(ColorMethod.ByAci, (short)colorIndex); set => ColorIndex = value.ColorIndex; }
        public bool Visible { get => visible; set => Set(ref visible, value); }
        public ObjectId BlockId => OwnerId;
        public string BlockName => (OwnerId.Target as BlockTableRecord)?.Name ?? "";
        /// <summary>Highlighting is a display effect; the stand-in has no display.</summary>
        public void Highlight() { }
        public void Highlight(FullSubentityPath path, bool highlightAll) { }
        public void Unhighlight() { }

        /// <summary>Called when the entity is appended to a block.</summary>
        internal virtual void OnAppended() { }

        /// <summary>Transforms through the applicable TransformOverrule, else by default.</summary>
        public void TransformBy(Matrix3d transform)
        {
            TransformOverrule overrule = Overrule.Find<TransformOverrule>(this);
            if (overrule != null) overrule.TransformBy(this, transform);
            else DefaultTransformBy(transform);
        }

        protected internal abstract void DefaultTransformBy(Matrix3d transform);

        /// <summary>The entity's own drawing (no overrules), in world coordinates.</summary>
        public List<Primitive> GetPrimitives()
        {
            var wd = new WorldDraw(true);
            WorldDraw(wd);
            return wd.Geometry.Primitives;
        }

        public Extents3d GeometricExtents
        {
            get
            {
                var points = GetPrimitives().SelectMany(p => p.Kind == "text" ? p.Box :
                    p.Kind == "circle" ? new[] { p.Points[0] - new Vector3d(p.Size, p.Size, 0), p.Points[0] + new Vector3d(p.Size, p.Size, 0) } : p.Points).ToList();
                if (points.Count == 0) throw new Runtime.Exception(ErrorStatus.NullExtents);
                return new Extents3d(new Point3d(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                                     new Point3d(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
            }
        }

        // ---- grips: the GripOverrule that applies, else the default grips ----

        public void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            GripOverrule overrule = Overrule.Find<GripOverrule>(this);
            if (overrule != null) overrule.GetGripPoints(this, grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
            else DefaultGetGripPoints(grips);
        }

        public void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            GripOverrule overrule = Overrule.Find<GripOverrule>(this);
            if (overrule != null) overrule.MoveGripPointsAt(this, grips, offset, bitFlags);
            else DefaultMoveGripPointsAt(grips, offset);
        }

        /// <summary>Stand-in only: tells the grip overrule that the entity's grips changed status.</summary>
        public void OnGripStatusChanged(GripStatus status) => Overrule.Find<GripOverrule>(this)?.OnGripStatusChanged(this, status);

        protected internal virtual IEnumerable<Point3d> DefaultGripPoints() => Enumerable.Empty<Point3d>();

        internal void DefaultGetGripPoints(GripDataCollection grips)
        {
            foreach (Point3d p in DefaultGripPoints()) grips.Add(new GripData { GripPoint = p });
        }

        internal void DefaultMoveGripPointsAt(GripDataCollection grips, Vector3d offset)
        {
            // Any non-empty grip collection moves the whole entity by the offset; AutoCAD's
            // default moves only the given grips, so dragging a line's end grip moves that end
            // alone.
            if (grips.Count > 0) DefaultTransformBy(Matrix3d.Displacement(offset));
        }
    }

    public class Line : Entity
    {
        private Point3d start, end;
        public Line() { }
        public Line(Point3d start, Point3d end) { this.start = start; this.end = end; }
        public Point3d StartPoint { get => start; set => Set(ref start, value); }
        public Point3d EndPoint { get => end; set => Set(ref end, value); }
        protected internal override void DefaultTransformBy(Matrix3d m) { Modify(); start = start.TransformBy(m); end = end.TransformBy(m); }
        protected internal override bool SubWorldDraw(WorldDraw wd) => wd.Geometry.WorldLine(start, end);
        /// <summary>
        /// Two grips here; AutoCAD also gives a line a grip at its midpoint.
        /// </summary>
        protected internal override IEnumerable<Point3d> DefaultGripPoints() => new[] { start, end };
    }

    public class Polyline : Entity
    {
        private List<Point2d> vertices = new List<Point2d>();
        public int NumberOfVertices => vertices.Count;
        /// <summary>
        /// The bulge, startWidth and endWidth arguments are ignored, so every segment is a straight
        /// line of no width; AutoCAD stores them per vertex and draws bulged segments as arcs.
        /// </summary>
        public void AddVertexAt(int index, Point2d point, double bulge, double startWidth, double endWidth)
        {
            Modify();
            vertices.Insert(index, point);
        }
        public void SetPointAt(int index, Point2d point) { Modify(); vertices[index] = point; }
        public Point2d GetPoint2dAt(int index) => vertices[index];
        protected internal override void DefaultTransformBy(Matrix3d m)
        {
            Modify();
            vertices = vertices.Select(v => new Point3d(v.X, v.Y, 0).TransformBy(m).Convert2d()).ToList();
        }
        protected internal override bool SubWorldDraw(WorldDraw wd) =>
            wd.Geometry.Polyline(vertices.Select(v => new Point3d(v.X, v.Y, 0)).ToArray());
        protected internal override IEnumerable<Point3d> DefaultGripPoints() => vertices.Select(v => new Point3d(v.X, v.Y, 0));
    }

    internal static class TextEstimate
    {
        /// <summary>The text as shown: MText format codes left out, \P splits lines.</summary>
        internal static string[] PlainLines(string contents)
        {
            string s = contents ?? "";
            s = s.Replace("\\P", "\n");
            s = Regex.Replace(s, @"\\S([^;]*);", m => m.Groups[1].Value.Replace('#', '/').Replace('^', '/'));
            s = Regex.Replace(s, @"\\[ACcFfHhQqTtWwp][^;]*;", "");
            s = Regex.Replace(s, @"\\[LlOoKk]", "");
            s = s.Replace("{", "").Replace("}", "");
            return s.Split('\n');
        }

        internal static double WidthFactor(ObjectId style) => (style.Target as TextStyleTableRecord)?.XScale ?? 1.0;

        /// <summary>Box corners (counter-clockwise from the lower left) in the text's own plane.</summary>
        internal static Point3d[] Box(Point3d anchor, Vector3d direction, Vector3d normal, double width, double height, double fx, double fy)
        {
            Vector3d x = direction.GetNormal(), y = normal.GetNormal().CrossProduct(x).GetNormal();
            Point3d lowerLeft = anchor - x * (width * fx) - y * (height * fy);
            return new[] { lowerLeft, lowerLeft + x * width, lowerLeft + x * width + y * height, lowerLeft + y * height };
        }
    }

    public class MText : Entity
    {
        private string contents = "";
        private Point3d location;
        private double textHeight = 2.5, lineSpacingFactor = 1.0, backgroundScaleFactor = 1.5;
        private AttachmentPoint attachment = AttachmentPoint.TopLeft;
        private Vector3d direction = Vector3d.XAxis, normal = Vector3d.ZAxis;
        private ObjectId textStyleId;
        private bool backgroundFill;

        public string Contents { get => contents; set => Set(ref contents, value ?? ""); }
        public Point3d Location { get => location; set => Set(ref location, value); }
        public double TextHeight { get => textHeight; set => Set(ref textHeight, value); }
        public double LineSpacingFactor { get => lineSpacingFactor; set => Set(ref lineSpacingFactor, value); }
        public AttachmentPoint Attachment { get => attachment; set => Set(ref attachment, value); }
        public Vector3d Direction { get => direction; set => Set(ref direction, value.GetNormal()); }
        public Vector3d Normal { get => normal; set => Set(ref normal, value.GetNormal()); }
        public ObjectId TextStyleId { get => textStyleId; set => Set(ref textStyleId, value); }
        public string TextStyleName => (textStyleId.Target as TextStyleTableRecord)?.Name ?? "Standard";
        public bool BackgroundFill { get => backgroundFill; set => Set(ref backgroundFill, value); }
        public double BackgroundScaleFactor { get => backgroundScaleFactor; set => Set(ref backgroundScaleFactor, value); }

        internal override void OnAppended() { if (textStyleId.IsNull) textStyleId = SymbolUtilityServices.GetTextStyleStandardId(Database); }

        private Point2d EstimatedSize()
        {
            string[] lines = TextEstimate.PlainLines(contents);
            double w = lines.Max(l => l.Length) * 0.7 * textHeight * TextEstimate.WidthFactor(textStyleId);
            double h = textHeight * (1 + (lines.Length - 1) * 1.6667 * lineSpacingFactor);
            return new Point2d(w, h);
        }

        private Point3d[] Box()
        {
            Point2d size = EstimatedSize();
            int a = (int)attachment - 1;
            double fx = (a % 3) * 0.5, fy = 1 - (a / 3) * 0.5;
            return TextEstimate.Box(location, direction, normal, size.X, size.Y, fx, fy);
        }

        protected internal override void DefaultTransformBy(Matrix3d m)
        {
            Modify();
            Vector3d d = direction.TransformBy(m);
            textHeight *= d.Length;
            location = location.TransformBy(m);
            direction = d.GetNormal();
            normal = normal.TransformBy(m).GetNormal();
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.Text(string.Join("\\P", TextEstimate.PlainLines(contents)), location, direction, textHeight, Box());
            return true;
        }

        protected internal override IEnumerable<Point3d> DefaultGripPoints() => new[] { location };
    }

    public class DBText : Entity
    {
        private string textString = "";
        private Point3d position;
        private double height = 2.5, widthFactor = 1.0, oblique, rotation;
        private ObjectId textStyleId;

        public string TextString { get => textString; set => Set(ref textString, value ?? ""); }
        public Point3d Position { get => position; set => Set(ref position, value); }
        public double Height { get => height; set => Set(ref height, value); }
        public double WidthFactor { get => widthFactor; set => Set(ref widthFactor, value); }
        /// <summary>
        /// Stored only: drawing and extents never slant the text, while AutoCAD slants it by this
        /// angle.
        /// </summary>
        public double Oblique { get => oblique; set => Set(ref oblique, value); }
        public double Rotation { get => rotation; set => Set(ref rotation, value); }
        public ObjectId TextStyleId { get => textStyleId; set => Set(ref textStyleId, value); }
        public string TextStyleName => (textStyleId.Target as TextStyleTableRecord)?.Name ?? "Standard";

        internal override void OnAppended() { if (textStyleId.IsNull) textStyleId = SymbolUtilityServices.GetTextStyleStandardId(Database); }

        private Vector3d Direction => new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);

        protected internal override void DefaultTransformBy(Matrix3d m)
        {
            Modify();
            Vector3d d = Direction.TransformBy(m);
            height *= d.Length;
            position = position.TransformBy(m);
            rotation = Math.Atan2(d.Y, d.X);
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            double w = textString.Length * 0.7 * height * widthFactor;
            wd.Geometry.Text(textString, position, Direction, height, TextEstimate.Box(position, Direction, Vector3d.ZAxis, w, height, 0, 0));
            return true;
        }

        protected internal override IEnumerable<Point3d> DefaultGripPoints() => new[] { position };
    }

    public class AttributeDefinition : DBText
    {
        private string tag = "";
        /// <summary>
        /// The prompt argument is ignored here; AutoCAD's definition keeps it as its Prompt.
        /// </summary>
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        {
            Position = position; TextString = text; this.tag = tag; TextStyleId = style;
        }
        public string Tag { get => tag; set => Set(ref tag, value); }
        /// <summary>A definition is not drawn inside a block reference: its attribute references are.</summary>
        protected internal override bool SubWorldDraw(WorldDraw wd) => OwnerId.Target is BlockTableRecord b && !b.IsLayout || base.SubWorldDraw(wd);
    }

    public class AttributeReference : DBText
    {
        private string tag = "";
        private bool invisible;
        public string Tag { get => tag; set => Set(ref tag, value); }
        public bool Invisible { get => invisible; set => Set(ref invisible, value); }
        /// <summary>
        /// Copies only the tag, text, height, style, layer and transformed position, so rotation,
        /// width factor and invisibility are not taken over and the height is not scaled; AutoCAD's
        /// sets the reference from all of the definition's properties, transformed by the matrix.
        /// </summary>
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            Tag = definition.Tag;
            TextString = definition.TextString;
            Height = definition.Height;
            TextStyleId = definition.TextStyleId;
            Layer = definition.Layer;
            Position = definition.Position.TransformBy(blockTransform);
        }
        protected internal override bool SubWorldDraw(WorldDraw wd) => invisible || base.SubWorldDraw(wd);
    }

    /// <summary>The attribute references of one block reference.</summary>
    public sealed class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public int Count => owner.Attributes.Count(id => !id.IsErased);
        public ObjectId this[int index] => owner.Attributes.Where(id => !id.IsErased).ElementAt(index);
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            if (owner.Database == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            owner.Database.AddObject(attribute, owner);
            owner.AddAttribute(attribute.ObjectId);
            return attribute.ObjectId;
        }
        public IEnumerator<ObjectId> GetEnumerator() => owner.Attributes.Where(id => !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockReference : Entity
    {
        private Point3d position;
        private double rotation;
        private Scale3d scale = new Scale3d(1);
        private Vector3d normal = Vector3d.ZAxis;
        private ObjectId blockTableRecord;
        private List<ObjectId> attributes = new List<ObjectId>();

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.position = position; this.blockTableRecord = blockTableRecord;
        }

        public Point3d Position { get => position; set => Set(ref position, value); }
        public double Rotation { get => rotation; set => Set(ref rotation, value); }
        public Scale3d ScaleFactors { get => scale; set => Set(ref scale, value); }
        public Vector3d Normal { get => normal; set => Set(ref normal, value.GetNormal()); }
        public ObjectId BlockTableRecord { get => blockTableRecord; set => Set(ref blockTableRecord, value); }
        public string Name => (blockTableRecord.Target as BlockTableRecord)?.Name ?? "";
        /// <summary>
        /// Always false in this stub; AutoCAD's is true for references to dynamic blocks.
        /// </summary>
        public bool IsDynamicBlock => false;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        internal List<ObjectId> Attributes => attributes;
        internal void AddAttribute(ObjectId id) { Modify(); attributes.Add(id); }

        public Matrix3d BlockTransform =>
            Matrix3d.Displacement(position - Point3d.Origin) * Matrix3d.PlaneToWorld(normal)
            * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin) * Matrix3d.ScalingXyz(scale.X, scale.Y, scale.Z);

        protected internal override void DefaultTransformBy(Matrix3d m)
        {
            Matrix3d t = m * BlockTransform;
            CoordinateSystem3d cs = t.CoordinateSystem3d;
            Vector3d z = normal.TransformBy(m).GetNormal();
            Matrix3d toPlane = Matrix3d.PlaneToWorld(z).Inverse();
            Vector3d x = cs.Xaxis.TransformBy(toPlane), y = cs.Yaxis.TransformBy(toPlane);
            double sy = y.Length * Math.Sign(x.X * y.Y - x.Y * y.X);
            Modify();
            position = cs.Origin;
            normal = z;
            rotation = Math.Atan2(x.Y, x.X);
            if (rotation < 0) rotation += 2 * Math.PI;
            scale = new Scale3d(x.Length, sy, cs.Zaxis.Length * Math.Sign(scale.Z));
            foreach (ObjectId id in attributes) ((Entity)id.Target).DefaultTransformBy(m);
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            if (blockTableRecord.Target is BlockTableRecord btr)
            {
                wd.Geometry.PushModelTransform(BlockTransform);
                foreach (ObjectId id in btr) ((Entity)id.Target).WorldDraw(wd);
                wd.Geometry.PopModelTransform();
            }
            foreach (ObjectId id in AttributeCollection) ((Entity)id.Target).WorldDraw(wd);
            return true;
        }

        protected internal override IEnumerable<Point3d> DefaultGripPoints() => new[] { position };

        internal override void CloneOwnedObjects(IdMapping map)
        {
            attributes = attributes.Where(id => !id.IsErased).Select(id => id.Target.DeepCloneTo(this, map).ObjectId).ToList();
        }
    }

    // ---- overrules of database objects ----

    public class TransformOverrule : Overrule
    {
        public virtual void TransformBy(Entity entity, Matrix3d transform) => entity.DefaultTransformBy(transform);
    }

    public enum GetGripPointsFlags { GripPointsOnly = 1, CyclableGripsOnly = 2, DynamicDimMode = 4 }

    public enum MoveGripPointsFlags { Osnapped = 1, Polar = 2, Otrack = 4, Zdir = 8, Keyboard = 16, DragModeObject = 32 }

    public enum GripStatus { GripsDone = 0, GripsToBeDeleted = 1, DimFocusChanged = 2 }

    public class GripOverrule : Overrule
    {
        public virtual void GetGripPoints(Entity entity, GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags) =>
            entity.DefaultGetGripPoints(grips);
        public virtual void MoveGripPointsAt(Entity entity, GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags) =>
            entity.DefaultMoveGripPointsAt(grips, offset);
        public virtual void OnGripStatusChanged(Entity entity, GripStatus status) { }
    }

    public class GripData : RXObject
    {
        public enum Status { GripStart = 0, GripEnd = 1, GripAbort = 2, Stretch = 3, Move = 4, Rotate = 5, Scale = 6, Mirror = 7, DimFocusChanged = 8, PopupMenu = 9 }
        public Point3d GripPoint { get; set; }
        public bool GizmosEnabled { get; set; }
        public bool RubberBandLineDisabled { get; set; }
        public virtual string GetTooltip() => null;
        public virtual void OnGripStatusChanged(ObjectId entityId, Status newStatus) { }
        public virtual bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels) => false;
    }

    public class GripDataCollection : System.Collections.ObjectModel.Collection<GripData> { }
}
