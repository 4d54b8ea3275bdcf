/*
 * Reads and edits "RL units" stored inside the block definition behind a given BlockReference. A
 * unit is a line, an MText, a symbol block reference and a polyline leader that share one unit id,
 * matched with the IsRL…/GetRL…Id helpers. Every method uses the working database's top
 * transaction and shows an alert and throws when there is none. Each one scans the definition's
 * entities for the parts it needs. Incoming points are taken into block-local coordinates with the
 * inverse of BlockTransform, and outgoing points are mapped back with BlockTransform. The setters
 * then rebuild the dependent text, leader and symbol through shared helpers, in a fixed order.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace RLmethod
{
    /// <summary>
    /// This class implements the LevelSet API
    /// </summary>
    public partial class RL
    {
        /// <summary>
        /// Sets RL unit's basepoint to a new position
        /// Function moves text and symbol accordingly, do not move other blocks in the RL unit!
        /// </summary>
        /// <param name="RLUnitId">
        /// ID of RL unit
        /// </param>
        /// <param name="bref">
        /// Reference to BlockReference containing RL unit
        /// </param>
        /// <param name="newPoint">
        /// The new position of the basepoint
        /// </param>
        public static void SetRLUnitBasePoint(int RLUnitId, BlockReference bref, Point3d newPoint)
        {
            // The transaction check sits inside this try, so when there is no top transaction the
            // alert appears and the thrown exception is caught by the empty catch. The caller gets
            // no exception, and any later failure also ends silently.
            try
            {
                Database db = HostApplicationServices.WorkingDatabase;
                // The caller's top transaction is reused rather than a new one being started, so
                // every edit below commits or aborts with the caller's transaction.
                Transaction tr = db.TransactionManager.TopTransaction;

                if (tr == null)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction SetRLUnitBasePoint");
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoActiveTransactions);
                }

                // Each part stays null unless the scan finds an entity of that type whose unit id
                // equals RLUnitId; if several match, the last one in iteration order is kept.
                Line bline = null;
                MText btext = null;
                BlockReference bsymbol = null;
                Polyline bleader = null;

                {
                    // These entities belong to the block definition, so editing them changes every
                    // insert that references this definition, not only bref.
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId objId in btr)
                    {
                        // Every entity in the definition is opened for write, including those of
                        // other units, because the matched ones are edited later through these
                        // same references.
                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForWrite);

                        if (ent is Line)
                        {
                            if (IsRLLine((Line)ent))
                            {
                                if (GetRLLineId((Line)ent) == RLUnitId)
                                {
                                    bline = (Line)ent;
                                }
                            }
                        }
                        else if (ent is MText)
                        {
                            if (IsRLText((MText)ent))
                            {
                                if (GetRLTextId((MText)ent) == RLUnitId)
                                {
                                    btext = (MText)ent;
                                }
                            }
                        }
                        else if (ent is BlockReference)
                        {
                            if (IsRLSymbol((BlockReference)ent))
                            {
                                if (GetRLSymbolId((BlockReference)ent) == RLUnitId)
                                {
                                    bsymbol = (BlockReference)ent;
                                }
                            }
                        }
                        else if (ent is Polyline)
                        {
                            if (IsRLLeader((Polyline)ent))
                            {
                                if (GetRLLeaderId((Polyline)ent) == RLUnitId)
                                {
                                    bleader = (Polyline)ent;
                                }
                            }
                        }
                    }

                    Matrix3d matForward = bref.BlockTransform;
                    // Converts the world point into the block's local coordinates, where the line
                    // is stored. Example: bref inserted at (100,50) with no rotation or scale,
                    // newPoint (110,60) becomes (10,10).
                    newPoint = newPoint.TransformBy(matForward.Inverse());
                    //don't want z coordinate to be padded into mathematical calculations...
                    newPoint = new Point3d(newPoint.X, newPoint.Y, 0.0);

                    // Gives the current direction of the line from its start to its end along X;
                    // zero length counts as LEFT.
                    double blineD = (bline).EndPoint.X - (bline).StartPoint.X;
                    string blineDirection = "";
                    if (blineD > 0)
                    {
                        blineDirection = "RIGHT";
                    }
                    else
                    {
                        blineDirection = "LEFT";
                    }


                    // Gives the direction the line would have with the new start and the old end.
                    // Example: start x 0, end x 20 is RIGHT; a new start at x 25 gives 20-25 = -5,
                    // which is LEFT, so the direction flips.
                    double newLineD = (bline).EndPoint.X - newPoint.X;
                    string newLineDirection = "";
                    if (newLineD > 0)
                    {
                        newLineDirection = "RIGHT";
                    }
                    else
                    {
                        newLineDirection = "LEFT";
                    }

                    RLsettings.RLProperties prop = GetRLProperties(bref, TransactionType.TopTransaction);
                    if (prop == null)
                    {
                        bline.Dispose();
                        btext.Dispose();
                        bsymbol.Dispose();
                        bleader.Dispose();
                        return;
                    }


                    // Measured before StartPoint is overwritten; the text and the symbol are later
                    // shifted vertically by this same amount. Example: old start y 2, new y 5
                    // gives yDelta 3.
                    double yDelta = newPoint.Y - (bline).StartPoint.Y;

                    (bline).StartPoint = newPoint;
                    // If the direction is unchanged, the end keeps its X and takes the new Y so
                    // the line stays horizontal. If the direction flips, the end is pushed past
                    // its old X by twice the scaled extension, in the new direction.
                    if (newLineDirection == blineDirection)
                    {
                        (bline).EndPoint = new Point3d((bline).EndPoint.X, (bline).StartPoint.Y, 0.0);
                    }
                    else
                    {

                        // Example: LineExtend 1.5 and Scale 2 give ext 3; with the new direction
                        // RIGHT, an end at x 20 moves to x 26.
                        double ext = prop.LineExtend * prop.Scale;

                        if (newLineDirection == "RIGHT")
                        {
                            (bline).EndPoint = new Point3d((bline).EndPoint.X + ext * 2.0, (bline).StartPoint.Y, 0.0);
                        }
                        else
                        {
                            (bline).EndPoint = new Point3d((bline).EndPoint.X - ext * 2.0, (bline).StartPoint.Y, 0.0);
                        }
                    }

                    // Overrides are read after the line has moved; their X/Y position flags decide
                    // which text axes are recomputed below.
                    RLsettings.RLUnitOverride ovr = GetRLUnitOverride(bline, btext, bsymbol, bleader, prop);

                    // The text contents are regenerated from the moved line, so what is displayed
                    // follows the new base point.
                    btext.Contents = GetRLLineFormatedValue(prop, ovr, bline);
                    //text should keep xy offset all the time!
                    btext.Location = new Point3d(btext.Location.X, btext.Location.Y + yDelta, 0.0);
                    // The text is first shifted by yDelta and then passed with negated override
                    // flags. An axis that has an override keeps the shifted position, and an axis
                    // without one is recomputed from the line and the symbol.
                    SetRLTextHome_OnlyText(prop, bline, btext, bsymbol, !ovr.IsTextXPositionOverride, !ovr.IsTextYPositionOverride);


                    //symbol should keep the same position
                    bsymbol.Position = new Point3d(bsymbol.Position.X, bsymbol.Position.Y + yDelta, 0.0);

                    // The settings distances are multiplied by prop.Scale to get drawing units.
                    // The leader length comes from the unit override when IsLeaderLengthOverride
                    // is set, otherwise from the properties.
                    double lengthDistance = prop.Scale * (prop.LeaderOffset);
                    double landingDistance = prop.Scale * (prop.LandingDistance);
                    double landingGap = prop.Scale * (prop.LandingGap);
                    double leaderLength = 0.0;
                    if (!ovr.IsLeaderLengthOverride)
                    {
                        leaderLength = prop.Scale * (prop.LeaderLength);
                    }
                    else
                    {
                        leaderLength = prop.Scale * (ovr.LeaderLength);
                    }


                    // The leader is rebuilt only after the text and the symbol have reached their
                    // final positions, because it connects the two. The symbol orientation is then
                    // set from the new leader.
                    SetLeader(bleader, bsymbol.Position, btext, lengthDistance, prop.IsLeaderPerpendicular, prop.HasLeaderFixLength, leaderLength, landingDistance, prop.LeaderAttachement, landingGap, prop.LeaderVerticalAttachement);

                    SetRLSymbolOrientation(prop, ovr, bsymbol, btext, bleader);
                }

                // Disposal happens only on this success path; an exception jumps straight to the
                // empty catch.
                bline.Dispose();
                btext.Dispose();
                bsymbol.Dispose();
                bleader.Dispose();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sets RL unit's text position to a new position
        /// Function keeps reference points accordingly, do not move other blocks in the RL unit by calling BlockReference.Position!
        /// </summary>
        /// <param name="RLUnitId">
        /// ID of RL unit
        /// </param>
        /// <param name="bref">
        /// Reference to BlockReference containing RL unit
        /// </param>
        /// <param name="newPoint">
        /// The new position of the RL text
        /// </param>
        public static void SetRLTextPosition(int RLUnitId, BlockReference bref, Point3d newPoint)
        {
            // Unlike SetRLUnitBasePoint, this check is outside the try, so a missing transaction
            // reaches the caller as an exception after the alert.
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction SetRLTextPosition");
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoActiveTransactions);
            }

            // Each part stays null unless a matching entity is found; with duplicate ids, the last
            // match wins.
            Line bline = null;
            MText btext = null;
            BlockReference bsymbol = null;
            Polyline bleader = null;

            try
            {
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId objId in btr)
                    {
                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForWrite);

                        if (ent is Line)
                        {
                            if (IsRLLine((Line)ent))
                            {
                                if (GetRLLineId((Line)ent) == RLUnitId)
                                {
                                    bline = (Line)ent;
                                }
                            }
                        }
                        else if (ent is MText)
                        {
                            if (IsRLText((MText)ent))
                            {
                                if (GetRLTextId((MText)ent) == RLUnitId)
                                {
                                    btext = (MText)ent;
                                }
                            }
                        }
                        else if (ent is BlockReference)
                        {
                            if (IsRLSymbol((BlockReference)ent))
                            {
                                if (GetRLSymbolId((BlockReference)ent) == RLUnitId)
                                {
                                    bsymbol = (BlockReference)ent;
                                }
                            }
                        }
                        // This is a plain if rather than else-if. A Polyline is not a Line, MText
                        // or BlockReference, so the result is the same.
                        if (ent is Polyline)
                        {
                            if (IsRLLeader((Polyline)ent))
                            {
                                if (GetRLLeaderId((Polyline)ent) == RLUnitId)
                                {
                                    bleader = (Polyline)ent;
                                }
                            }
                        }
                    }

                    //remove bref original transform (mirror, scale, rotate, translate) from new point
                    Matrix3d matForward = bref.BlockTransform;
                    // Unlike SetRLUnitBasePoint, Z is not flattened here, so the text takes the
                    // full local point.
                    newPoint = newPoint.TransformBy(matForward.Inverse());

                    // The text moves before the properties are read, so even on the early return
                    // below the text keeps its new location.
                    btext.Location = newPoint;

                    RLsettings.RLProperties prop = GetRLProperties(bref, TransactionType.TopTransaction);
                    if (prop == null)
                    {
                        bline.Dispose();
                        btext.Dispose();
                        bsymbol.Dispose();
                        bleader.Dispose();
                        return;
                    }


                    // The text's offset relative to the unit is computed from its new location. It
                    // is stored as an override on both axes so that later recomputes, such as
                    // SetRLTextHome_OnlyText in SetRLUnitBasePoint, keep the text here.
                    double[] xy = GetRLTextXYOffset(bline, btext, bsymbol, prop);

                    RLsettings.RLUnitOverride ovr = GetRLUnitOverride(bline, btext, bsymbol, bleader, prop);
                    ovr.TextXPosition = xy[0];
                    ovr.IsTextXPositionOverride = true;
                    ovr.TextYPosition = xy[1];
                    ovr.IsTextYPositionOverride = true;

                    // The updated overrides are written to the symbol, so the position persists
                    // beyond this call.
                    WrightXRecordRLUnit(bsymbol, ovr);

                    // Same scaling and leader-length choice as in SetRLUnitBasePoint.
                    double lengthDistance  = prop.Scale * (prop.LeaderOffset);
                    double landingDistance = prop.Scale * (prop.LandingDistance);
                    double landingGap = prop.Scale * (prop.LandingGap);
                    double leaderLength = 0.0;
                    if (!ovr.IsLeaderLengthOverride)
                    {
                        leaderLength = prop.Scale * (prop.LeaderLength);
                    }
                    else
                    {
                        leaderLength = prop.Scale * (ovr.LeaderLength);
                    }



                    // The leader is rebuilt to reach the moved text, and the symbol is then
                    // reoriented from it, in the same order as in SetRLUnitBasePoint.
                    SetLeader(bleader, bsymbol.Position, btext, lengthDistance, prop.IsLeaderPerpendicular, prop.HasLeaderFixLength, leaderLength, landingDistance, prop.LeaderAttachement, landingGap, prop.LeaderVerticalAttachement);

                    SetRLSymbolOrientation(prop, ovr, bsymbol, btext, bleader);
                }

                bline.Dispose();
                btext.Dispose();
                bsymbol.Dispose();
                bleader.Dispose();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Get RL unit's text position.
        /// </summary>
        /// <param name="RLUnitId">
        /// ID of RL unit
        /// </param>
        /// <param name="bref">
        /// Reference to BlockReference containing RL unit
        /// </param>
        /// <returns>
        /// Position of text.
        /// </returns>
        public static Point3d GetRLTextPosition(int RLUnitId, BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction GetRLTextPosition");
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoActiveTransactions);
            }

            // The default Point3d is the origin; it is returned unchanged when no text carries
            // RLUnitId.
            Point3d p;
            p = new Point3d();

            try
            {
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId objId in btr)
                    {
                        // Only reads are needed here, so entities are opened ForRead.
                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);

                        if (ent is MText)
                        {
                            if (IsRLText((MText)ent))
                            {
                                if (GetRLTextId((MText)ent) == RLUnitId)
                                {
                                    MText txt = (MText)ent;
                                    p = txt.Location;
                                    Matrix3d matForward = bref.BlockTransform;
                                    // Mapping back with the forward transform undoes the
                                    // conversion in SetRLTextPosition. Setting a position and then
                                    // getting it returns the same world point.
                                    p = p.TransformBy(matForward);
                                }
                            }
                        }
                    }
                }
                // If several texts share the id, the last one found determines the result.
                return p;
            }
            catch
            {
                // Any failure returns the origin, the same value as "not found", so callers cannot
                // tell the two apart.
                return new Point3d(0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Get RL unit's base point
        /// </summary>
        /// <param name="RLUnitId">
        /// ID of RL unit
        /// </param>
        /// <param name="bref">
        /// Reference to BlockReference containing RL unit
        /// </param>
        /// <returns>
        /// Position of base point.
        /// </returns>
        public static Point3d GetRLUnitBasePoint(int RLUnitId, BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction GetRLUnitBasePoint");
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoActiveTransactions);
            }

            // Stays at the origin when no line carries RLUnitId.
            Point3d p;
            p = new Point3d();

            try
            {
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId objId in btr)
                    {
                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);

                        if (ent is Line)
                        {
                            if (IsRLLine((Line)ent))
                            {
                                if (GetRLLineId((Line)ent) == RLUnitId)
                                {
                                    Line ln = (Line)ent;
                                    // The line's start point is the unit's base point, the same
                                    // point SetRLUnitBasePoint writes to StartPoint.
                                    p = ln.StartPoint;
                                    Matrix3d matForward = bref.BlockTransform;
                                    p = p.TransformBy(matForward);
                                    ln.Dispose();
                                }
                            }
                        }
                    }
                }
                return p;
            }
            catch
            {
                // Failure gives the origin, the same as when no line is found.
                return new Point3d(0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Gets the length of the RL unit's line.
        /// </summary>
        /// <param name="RLUnitId">
        /// RL unit Id
        /// </param>
        /// <param name="bref">
        /// Reference to a BlockReference containing a RL unit.
        /// </param>
        /// <returns></returns>
        public static double GetRLUnitLength(int RLUnitId, BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction GetRLUnitLength");
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoActiveTransactions);
            }

            // p1 comes from the line start and p2 from the symbol position. Both stay in
            // block-local coordinates; no BlockTransform is applied.
            Point3d p1;
            p1 = new Point3d();
            Point3d p2;
            p2 = new Point3d();

            try
            {
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId objId in btr)
                    {
                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);

                        if (ent is Line)
                        {
                            if (IsRLLine((Line)ent))
                            {
                                if (GetRLLineId((Line)ent) == RLUnitId)
                                {
                                    Line ln = (Line)ent;
                                    p1 = ln.StartPoint;
                                    ln.Dispose();
                                }
                            }
                        }
                        else if (ent is BlockReference)
                        {
                            if (IsRLSymbol((BlockReference)ent))
                            {
                                if (GetRLSymbolId((BlockReference)ent) == RLUnitId)
                                {
                                    BlockReference brun = (BlockReference)ent;
                                    p2 = brun.Position;
                                    brun.Dispose();
                                }
                            }
                        }
                    }
                    // The result is the signed X distance in local units, so it is negative when
                    // the symbol lies left of the base point and block scaling is not applied.
                    // Example: start x 10, symbol x 35 gives 25. A missing part leaves its point
                    // at the origin.
                    double l = p2.X - p1.X;
                    return l;
                }
            }
            catch
            {
                // Failure returns 0, which cannot be told apart from a genuinely zero length.
                return 0.0;
            }
        }

        /// <summary>
        /// Returns a collection of RL unit's Ids with corresponding RL Unit base point
        /// </summary>
        /// <param name="bref">
        /// Reference to a BlockReference containging RL units
        /// </param>
        /// <returns>
        /// Dictionary with Int keys(RL Unit Ids) and Point3d values (RL Unit base point)
        /// </returns>
        public static Dictionary<int, Point3d> GetAllRLUnitsIdAndBasePoint(BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            Point3d p;
            p = new Point3d();

            // Keys are the ids read from the RL lines, and values are world-space start points.
            Dictionary<int, Point3d> dict = new Dictionary<int, Point3d>();

            Transaction tr = db.TransactionManager.TopTransaction;

            // The dictionary is created before this check, but a missing transaction still throws
            // rather than returning it.
            if (tr == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction GetAllRLUnitsIdAndBasePoint");
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoActiveTransactions);
            }

            try
            {
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId objId in btr)
                    {
                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);

                        if (ent is Line)
                        {
                            // Every RL line in the definition is included; there is no id filter.
                            if (IsRLLine((Line)ent))
                            {
                                Line ln = (Line)ent;
                                p = ln.StartPoint;
                                Matrix3d matForward = bref.BlockTransform;
                                p = p.TransformBy(matForward);

                                // Dictionary.Add throws on a repeated id. The catch then returns
                                // the dictionary with only the entries added so far, so the result
                                // can be partial.
                                dict.Add(GetRLLineId(ln), p);
                                ln.Dispose();
                            }
                        }
                    }
                }

                return dict;
            }
            catch
            {
                // Returns whatever was collected before the failure.
                return dict;
            }
        }

        /// <summary>
        /// Returns a collection of RL unit's Ids with corresponding RL Unit's text base point
        /// </summary>
        /// <param name="bref">
        /// Reference to a BlockReference containging RL units
        /// </param>
        /// <returns>
        /// Dictionary with Int keys(RL Unit Ids) and Point3d values (RL Unit's text base point)
        /// </returns>
        public static Dictionary<int, Point3d> GetAllRLUnitsIdAndTextBasePoint(BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            Point3d p;
            p = new Point3d();

            Dictionary<int, Point3d> dict = new Dictionary<int, Point3d>();

            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction GetAllRLUnitsIdAndTextBasePoint");
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoActiveTransactions);
            }

            try
            {
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId objId in btr)
                    {
                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);

                        // Every RL text is included, keyed by its own text id rather than by a
                        // line id.
                        if (ent is MText)
                        {
                            if (IsRLText((MText)ent))
                            {
                                MText txt = (MText)ent;
                                p = txt.Location;
                                Matrix3d matForward = bref.BlockTransform;
                                // Converts to world space with BlockTransform, as
                                // GetRLTextPosition does.
                                p = p.TransformBy(matForward);

                                // A repeated text id makes Add throw, ending the scan early with a
                                // partial dictionary.
                                dict.Add(GetRLTextId(txt), p);
                                txt.Dispose();
                            }
                        }
                    }
                }

                return dict;
            }
            catch
            {
                // Returns whatever was collected before the failure.
                return dict;
            }
        }
    }
}
