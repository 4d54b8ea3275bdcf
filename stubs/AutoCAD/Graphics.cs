// Stand-in for AutoCAD's Autodesk.AutoCAD.GraphicsInterface and overrules (part of the AutoCAD stand-in
// in stubs/). There is no renderer: drawing records primitives (lines, polylines, texts, circles) in
// world coordinates, which the host prints and uses for picking.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum DrawType { Normal = 0, Hover = 1, Selected = 2, HotGrip = 3 }

    public abstract class Drawable : RXObject
    {
        public ObjectId Id => (this as DBObject)?.ObjectId ?? ObjectId.Null;

        /// <summary>Draws through the applicable DrawableOverrule, else by default; invisible or erased entities draw nothing.</summary>
        public bool WorldDraw(WorldDraw wd)
        {
            if (this is DBObject obj && obj.IsErased) return true;
            if (this is Entity ent && !ent.Visible) return true;
            wd.Geometry.Path.Add(this);
            try
            {
                DrawableOverrule overrule = wd.IgnoreOverrules ? null : Overrule.Find<DrawableOverrule>(this);
                return overrule != null ? overrule.WorldDraw(this, wd) : SubWorldDraw(wd);
            }
            finally { wd.Geometry.Path.RemoveAt(wd.Geometry.Path.Count - 1); }
        }

        protected internal virtual bool SubWorldDraw(WorldDraw wd) => true;
    }

    public class DrawableOverrule : Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd) => drawable.SubWorldDraw(wd);
    }

    /// <summary>One drawn primitive in world coordinates, with the chain of objects that drew it (outermost first).</summary>
    public sealed class Primitive
    {
        internal Primitive(string kind, Point3d[] points, IEnumerable<Drawable> path)
        {
            Kind = kind; Points = points; Path = path.ToArray();
        }
        public string Kind { get; }
        public Point3d[] Points { get; }
        public Drawable[] Path { get; }
        public string Text { get; internal set; }
        public double Size { get; internal set; }
        public Vector3d Direction { get; internal set; }

        /// <summary>For a text: its estimated box, 4 corners in world coordinates.</summary>
        public Point3d[] Box { get; internal set; }

        /// <summary>Distance from a point to the primitive in the XY plane (0 inside a text box).</summary>
        public double DistanceTo(Point3d p)
        {
            if (Kind == "circle") return Math.Abs(Math.Sqrt(Sq(p.X - Points[0].X) + Sq(p.Y - Points[0].Y)) - Size);
            Point3d[] pts = Kind == "text" ? Box : Points;
            if (Kind == "text" && Inside(pts, p)) return 0;
            if (pts.Length == 1) return Math.Sqrt(Sq(p.X - pts[0].X) + Sq(p.Y - pts[0].Y));
            double best = double.MaxValue;
            int segments = Kind == "text" ? pts.Length : pts.Length - 1;
            for (int i = 0; i < segments; i++) best = Math.Min(best, SegmentDistance(p, pts[i], pts[(i + 1) % pts.Length]));
            return best;
        }

        private static bool Inside(Point3d[] poly, Point3d p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) &&
                    p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            return inside;
        }

        private static double Sq(double v) => v * v;

        private static double SegmentDistance(Point3d p, Point3d a, Point3d b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
            double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len));
            return Math.Sqrt(Sq(p.X - a.X - t * dx) + Sq(p.Y - a.Y - t * dy));
        }

        public override string ToString()
        {
            string pts = string.Join("-", Points.Select(q => q.ToString()));
            switch (Kind)
            {
                case "text": return string.Format(CultureInfo.InvariantCulture, "text \"{0}\" at {1} dir {2} h {3:0.####}", Text, Points[0], Direction, Size);
                case "circle": return string.Format(CultureInfo.InvariantCulture, "circle {0} r {1:0.####}", Points[0], Size);
                default: return Kind + " " + pts;
            }
        }
    }

    public class Geometry
    {
        private readonly Stack<Matrix3d> transforms = new Stack<Matrix3d>();
        internal readonly List<Drawable> Path = new List<Drawable>();
        public List<Primitive> Primitives { get; } = new List<Primitive>();

        internal Matrix3d Current => transforms.Count == 0 ? Matrix3d.Identity : transforms.Peek();

        public bool PushModelTransform(Matrix3d m) { transforms.Push(Current * m); return true; }
        public bool PopModelTransform() { transforms.Pop(); return true; }

        private Primitive Add(string kind, params Point3d[] points)
        {
            var p = new Primitive(kind, points.Select(q => q.TransformBy(Current)).ToArray(), Path);
            Primitives.Add(p);
            return p;
        }

        public bool WorldLine(Point3d start, Point3d end) { Add("line", start, end); return true; }

        public bool Polyline(Point3d[] points) { Add("polyline", points); return true; }

        /// <summary>
        /// The normal argument is ignored here: the circle is kept as its transformed center and a
        /// radius scaled by how far the current transform stretches the X axis, whereas AutoCAD
        /// draws the circle in the plane that the normal gives.
        /// </summary>
        public bool Circle(Point3d center, double radius, Vector3d normal)
        {
            Add("circle", center).Size = radius * (Vector3d.XAxis.TransformBy(Current)).Length;
            return true;
        }

        /// <summary>A text at its insertion point, with its estimated box (4 corners, in the current coordinates).</summary>
        internal void Text(string text, Point3d position, Vector3d direction, double height, Point3d[] box)
        {
            Primitive p = Add("text", position);
            p.Text = text;
            p.Size = height * direction.GetNormal().TransformBy(Current).Length;
            p.Direction = direction.TransformBy(Current).GetNormal();
            p.Box = box.Select(q => q.TransformBy(Current)).ToArray();
        }
    }

    public sealed class WorldGeometry : Geometry { }

    public sealed class ViewportGeometry : Geometry { }

    public class WorldDraw
    {
        public WorldDraw() : this(false) { }
        internal WorldDraw(bool ignoreOverrules) { IgnoreOverrules = ignoreOverrules; }
        internal bool IgnoreOverrules { get; }
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }

    public sealed class Viewport
    {
        /// <summary>The stand-in's view shows 10 pixels per drawing unit, looking down the Z axis.</summary>
        public Point2d GetNumPixelsInUnitSquare(Point3d point) => new Point2d(10, 10);
        /// <summary>
        /// This is fixed at identity whatever the view, whereas in AutoCAD this transform follows
        /// the viewport's current view.
        /// </summary>
        public Matrix3d EyeToWorldTransform => Matrix3d.Identity;
        public Vector3d ViewDirection => Vector3d.ZAxis;
    }

    public class ViewportDraw
    {
        public ViewportGeometry Geometry { get; } = new ViewportGeometry();
        public Viewport Viewport { get; } = new Viewport();
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Overrules registered per RXClass; with a custom filter IsApplicable decides per object.</summary>
    public abstract class Overrule : RXObject
    {
        private static readonly Dictionary<RXClass, List<Overrule>> registry = new Dictionary<RXClass, List<Overrule>>();
        private bool customFilter;

        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtHead)
        {
            if (!registry.TryGetValue(targetClass, out List<Overrule> list)) registry[targetClass] = list = new List<Overrule>();
            list.Remove(overrule);
            if (addAtHead) list.Insert(0, overrule); else list.Add(overrule);
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule)
        {
            if (registry.TryGetValue(targetClass, out List<Overrule> list)) list.Remove(overrule);
        }

        /// <summary>Stand-in only: the overrules registered for a class.</summary>
        public static IList<Overrule> GetOverrules(RXClass targetClass) =>
            registry.TryGetValue(targetClass, out List<Overrule> list) ? list.AsReadOnly() : (IList<Overrule>)new Overrule[0];

        public void SetCustomFilter() { customFilter = true; }

        public virtual bool IsApplicable(RXObject overruledSubject) => true;

        /// <summary>The first overrule of kind T that applies to the subject (its class and base classes), or null.</summary>
        internal static T Find<T>(RXObject subject) where T : Overrule
        {
            if (!Overruling) return null;
            for (Type t = subject.GetType(); t != null; t = t.BaseType)
                if (registry.TryGetValue(RXClass.Of(t), out List<Overrule> list))
                    foreach (Overrule o in list.ToArray())
                        if (o is T match && (!o.customFilter || o.IsApplicable(subject))) return match;
            return null;
        }
    }
}
