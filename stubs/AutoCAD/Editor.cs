// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput (part of the AutoCAD stand-in in stubs/): prompts
// print their message and read the next command-line line. A point is "x,y" or "x,y,z", a distance a
// number, an empty line is Enter and "*Cancel*" or "ESC" is Esc. Picks find the entity whose drawing
// passes within Editor.PickAperture drawing units of the point.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using StandIn;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    [Flags]
    public enum PointInputHistoryBits { LastPoint = 1, Gravity = 2, PickAperture = 4, OsnapOverride = 8, UcsChanged = 16 }

    public sealed class InputPointContext
    {
        internal InputPointContext(Point3d point) { RawPoint = point; }
        /// <summary>
        /// Always reports Gravity and PickAperture in this stub, whatever the input was; AutoCAD's
        /// History reports which of these actually applied to the point.
        /// </summary>
        public PointInputHistoryBits History => PointInputHistoryBits.Gravity | PointInputHistoryBits.PickAperture;
        public Point3d RawPoint { get; }
    }

    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(Point3d point) { Context = new InputPointContext(point); }
        public InputPointContext Context { get; }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public bool AllowNone { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        /// <summary>
        /// UseBasePoint, BasePoint and UseDashedLine are only stored here, and GetPoint draws
        /// nothing from them; AutoCAD shows a rubber-band line from the base point to the cursor,
        /// dashed if asked.
        /// </summary>
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseDashedLine { get; set; }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public bool AllowNegative { get; set; }
        public bool AllowZero { get; set; } = true;
    }

    public class PromptEntityOptions : PromptOptions
    {
        private readonly List<KeyValuePair<Type, bool>> allowed = new List<KeyValuePair<Type, bool>>();
        public PromptEntityOptions(string message) : base(message) { }
        public string RejectMessage { get; private set; } = "";
        public void SetRejectMessage(string message) { RejectMessage = message; }
        public void AddAllowedClass(Type type, bool exactMatch) { allowed.Add(new KeyValuePair<Type, bool>(type, exactMatch)); }
        internal bool Allows(Entity e) =>
            allowed.Count == 0 || allowed.Any(a => a.Value ? e.GetType() == a.Key : a.Key.IsInstanceOfType(e));
    }

    public class PromptNestedEntityOptions : PromptOptions
    {
        public PromptNestedEntityOptions(string message) : base(message) { }
        public Point3d NonInteractivePickPoint { get; set; }
        public bool UseNonInteractivePickPoint { get; set; }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects:";
        /// <summary>
        /// Only stored in this stub: GetSelection adds entities whatever their layer, while AutoCAD
        /// leaves out objects on locked layers when this is set.
        /// </summary>
        public bool RejectObjectsOnLockedLayers { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status) { Status = status; }
        public PromptStatus Status { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value) : base(status) { Value = value; }
        public double Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id, Point3d picked) : base(status) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public class PromptNestedEntityResult : PromptEntityResult
    {
        private readonly ObjectId[] containers;
        internal PromptNestedEntityResult(PromptStatus status, ObjectId id, Point3d picked, ObjectId[] containers) : base(status, id, picked)
        {
            this.containers = containers;
        }
        /// <summary>The block references holding the entity, innermost first.</summary>
        public ObjectId[] GetContainers() => (ObjectId[])containers.Clone();
    }

    public sealed class SelectionSet
    {
        private readonly ObjectId[] ids;
        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToArray(); }
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) : base(status) { Value = value; }
        public SelectionSet Value { get; }
    }

    public sealed class Editor
    {
        /// <summary>How near (in drawing units) a pick must pass to an entity's drawing.</summary>
        public const double PickAperture = 0.3;

        private readonly Document document;
        private List<ObjectId> pickFirst = new List<ObjectId>();

        internal Editor(Document document) { this.document = document; }

        public Document Document => document;
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public event PointMonitorEventHandler PointMonitor;

        /// <summary>
        /// Does nothing in this stub; in AutoCAD it turns on forced picking of entities under the
        /// cursor during point input.
        /// </summary>
        public void TurnForcedPickOn() { }
        /// <summary>
        /// Does nothing here, as there is no display; AutoCAD's redraws the graphics screen.
        /// </summary>
        public void UpdateScreen() { }

        public void WriteMessage(string message, params object[] parameter) =>
            Session.Out.Write(parameter == null || parameter.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, parameter));

        /// <summary>Prints the prompt, reads a line and echoes it; null means Esc (or the end of input).</summary>
        private string Ask(string message)
        {
            Session.Out.Write(message);
            string line = Session.ReadLine();
            Session.Out.WriteLine(line ?? "*Cancel*");
            if (line == null) return null;
            line = line.Trim();
            return line.Equals("*Cancel*", StringComparison.OrdinalIgnoreCase) || line.Equals("ESC", StringComparison.OrdinalIgnoreCase) ? null : line;
        }

        /// <summary>Parses "x,y" or "x,y,z".</summary>
        public static bool TryParsePoint(string text, out Point3d point)
        {
            point = Point3d.Origin;
            string[] parts = text.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            point = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        /// <summary>Stand-in only: a click at a point, as the PointMonitor sees it.</summary>
        public void OnPick(Point3d point) => PointMonitor?.Invoke(this, new PointMonitorEventArgs(point));

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                string line = Ask(options.Message);
                if (line == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                if (line.Length == 0) return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                if (TryParsePoint(line, out Point3d p))
                {
                    OnPick(p);
                    return new PromptPointResult(PromptStatus.OK, p);
                }
                Session.Out.WriteLine("Invalid point.");
            }
        }

        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            while (true)
            {
                string line = Ask(options.Message);
                if (line == null) return new PromptDoubleResult(PromptStatus.Cancel, 0);
                if (line.Length == 0) return new PromptDoubleResult(PromptStatus.None, 0);
                if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && (d >= 0 || options.AllowNegative) && (d != 0 || options.AllowZero))
                    return new PromptDoubleResult(PromptStatus.OK, d);
                Session.Out.WriteLine(d < 0 ? "Value must be positive." : "Requires numeric distance.");
            }
        }

        /// <summary>The drawn primitive of the current space nearest to the point within the aperture, or null.</summary>
        public Primitive Pick(Point3d point)
        {
            var space = (BlockTableRecord)document.Database.CurrentSpaceId.Target;
            Primitive best = null;
            double bestDistance = PickAperture;
            foreach (ObjectId id in space)
                foreach (Primitive p in ((Entity)id.Target).GetPrimitives())
                {
                    double d = p.DistanceTo(point);
                    if (d <= bestDistance) { best = p; bestDistance = d; }
                }
            return best;
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string line = Ask(options.Message);
                if (line == null) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null, Point3d.Origin);
                if (line.Length == 0)
                    return new PromptEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, ObjectId.Null, Point3d.Origin);
                if (!TryParsePoint(line, out Point3d p)) { Session.Out.WriteLine("Invalid point."); continue; }
                OnPick(p);
                Primitive hit = Pick(p);
                if (hit == null) { Session.Out.WriteLine("Nothing selected."); continue; }
                var top = (Entity)hit.Path[0];
                if (!options.Allows(top)) { Session.Out.WriteLine(options.RejectMessage.TrimStart('\n')); continue; }
                return new PromptEntityResult(PromptStatus.OK, top.ObjectId, p);
            }
        }

        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
        {
            Point3d p = options.NonInteractivePickPoint;
            if (!options.UseNonInteractivePickPoint)
            {
                string line = Ask(options.Message);
                if (line == null) return new PromptNestedEntityResult(PromptStatus.Cancel, ObjectId.Null, p, new ObjectId[0]);
                if (!TryParsePoint(line, out p)) return new PromptNestedEntityResult(PromptStatus.Error, ObjectId.Null, p, new ObjectId[0]);
                OnPick(p);
            }
            Primitive hit = Pick(p);
            if (hit == null) return new PromptNestedEntityResult(PromptStatus.Error, ObjectId.Null, p, new ObjectId[0]);
            var chain = hit.Path.OfType<Entity>().ToList();
            var containers = chain.Take(chain.Count - 1).Reverse().Select(e => e.ObjectId).ToArray();
            return new PromptNestedEntityResult(PromptStatus.OK, chain[chain.Count - 1].ObjectId, p, containers);
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            var ids = new List<ObjectId>();
            while (true)
            {
                string line = Ask(options.MessageForAdding.TrimStart('\n') + " ");
                if (line == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
                if (line.Length == 0) break;
                if (!TryParsePoint(line, out Point3d p)) { Session.Out.WriteLine("Invalid point."); continue; }
                OnPick(p);
                Primitive hit = Pick(p);
                if (hit != null && !ids.Contains(((Entity)hit.Path[0]).ObjectId)) ids.Add(((Entity)hit.Path[0]).ObjectId);
                Session.Out.WriteLine(hit == null ? "0 found" : "1 found, " + ids.Count + " total");
            }
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public PromptSelectionResult SelectImplied()
        {
            pickFirst.RemoveAll(id => id.IsErased || !id.IsValid);
            return pickFirst.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null)
                                        : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(pickFirst));
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            var next = selectedObjects.ToList();
            if (next.SequenceEqual(pickFirst)) return;
            pickFirst = next;
            document.OnImpliedSelectionChanged();
        }

    }
}
