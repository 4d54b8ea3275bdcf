/*
 * Keeps composite level-marker blocks up to date: each block definition holds marker units, each
 * made of a line, an MText label, a nested symbol block reference and a polyline leader. Every
 * public method works inside the caller's top transaction and edits the definition the reference
 * points to, so changes appear in every reference to that definition. SetRLProperties and
 * SetRLBasePoint group parts by the order they appear in the definition. SetRLUnitOverride finds
 * the four parts of one unit by their stored marker ids, and RLMirror acts only on marker lines.
 * The label contents come from GetRLLineFormatedValue, which turns the line end's Y into a
 * formatted level. Per-unit overrides are read with GetRLUnitOverride and written back through
 * WrightXRecordRLUnit.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System;
using System.Linq;
using RLsettings;

namespace RLmethod
{
    public partial class RL
    {
        /// <summary>
        /// Flips each marker line in the definition about the block's local Y axis by negating its
        /// start point X, and negates the unit length stored for that line's id. Example: a start
        /// point at (-400, 0, 0) becomes (400, 0, 0), and a stored length of 400 becomes -400. The
        /// end point, text, symbol and leader are not touched. Lines rejected by IsRLLine are
        /// skipped, and non-line entities are opened for write but left unchanged.
        /// </summary>
        public static void RLMirror(BlockReference bref)
        {
            Database _db = HostApplicationServices.WorkingDatabase;
            // The caller's outermost transaction is used instead of a new one, so nothing here is
            // committed by this method; the caller commits or aborts all edits together. Without
            // an open transaction the method shows an alert and throws NoActiveTransactions before
            // changing anything.
            Transaction _trans = _db.TransactionManager.TopTransaction;
            if (_trans == null)
            {
                Application.ShowAlertDialog("No transaction RLMirror");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }

            try
            {
                {
                    BlockTableRecord bTbrecord = (BlockTableRecord)_trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    Line existLine = null;
                    foreach (ObjectId id in bTbrecord)
                    {

                        Entity dbObj = (Entity)_trans.GetObject(id, OpenMode.ForWrite);
                        if (dbObj is Line)
                        {
                            existLine = (Line)dbObj;
                            if (!IsRLLine(existLine))
                            {
                                continue;
                            }

                            int id2 = GetRLLineId(existLine);
                            // Read before the line changes so the old value can be negated just
                            // below.
                            double oldUnitLength = GetRLUnitLength(id2, bref);

                            existLine.StartPoint = new Point3d(existLine.StartPoint.X * -1, existLine.StartPoint.Y, existLine.StartPoint.Z);
                            SetRLUnitLenght(id2, bref, oldUnitLength * -1);

                        }
                    }
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Applies a full RLProperties set to every marker unit in the reference's definition. This
        /// covers line colour, length and visibility; label style, size, contents, background and
        /// position; symbol block, colour and scale; and leader shape. It then refreshes the
        /// reference's attribute and stores the settings on the definition. Per-unit overrides from
        /// GetRLUnitOverride take precedence for text position and leader length. Each override is
        /// written back after its unit is updated, with LastScaleUse set to the new Scale.
        /// </summary>
        public static void SetRLProperties(BlockReference bref, RLProperties rlProperties)
        {
            Database _db = HostApplicationServices.WorkingDatabase;
            Transaction _trans = _db.TransactionManager.TopTransaction;
            if (_trans == null)
            {
                Application.ShowAlertDialog("No transaction SetRLProperties");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }

            try
            {
                {
                    // When SymbolName is not a block in the drawing, symbolRecord stays null and
                    // each unit keeps its current symbol block.
                    BlockTable bt = (BlockTable)_trans.GetObject(_db.BlockTableId, OpenMode.ForWrite);
                    BlockTableRecord symbolRecord = null;
                    if (bt.Has(rlProperties.SymbolName))
                    {
                        symbolRecord = (BlockTableRecord)_trans.GetObject(bt[rlProperties.SymbolName], OpenMode.ForRead);
                    }

                    // When TextStyle names no style in the table, textStyleId stays null and the
                    // labels keep their current style.
                    TextStyleTable tsTable = (TextStyleTable)_trans.GetObject(_db.TextStyleTableId, OpenMode.ForRead, false);
                    ObjectId textStyleId = new ObjectId();

                    double textScaleFactor = 1.0;
                    double textObliquingAngle = 0.0;
                    if (tsTable.Has(rlProperties.TextStyle))
                    {
                        TextStyleTableRecord tsRecord = (TextStyleTableRecord)_trans.GetObject(tsTable[rlProperties.TextStyle], OpenMode.ForRead, false);

                        textStyleId = tsRecord.Id;
                        textScaleFactor = tsRecord.XScale;
                        textObliquingAngle = tsRecord.ObliquingAngle;
                    }


                    // Opened for read to iterate; the entities inside are opened for write one by
                    // one. The record itself is upgraded only when an attribute definition has to
                    // be added.
                    BlockTableRecord bTbrecord = (BlockTableRecord)_trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    Line existLine = null;
                    MText existMText = null;
                    BlockReference existBref = null;
                    Polyline existLeader = null;
                    // Walks the definition in stored order, keeping the latest Line, MText,
                    // BlockReference and Polyline seen. A unit is whatever one-of-each set is held
                    // when the last missing type appears, so entity order in the definition
                    // decides which parts belong together. A type that repeats before the set is
                    // complete replaces the earlier one. Other entity types are opened but
                    // ignored.
                    foreach (ObjectId id in bTbrecord)
                    {
                        Entity dbObj = (Entity)_trans.GetObject(id, OpenMode.ForWrite);
                        if (dbObj is Line)
                        {
                            existLine = (Line)dbObj;
                        }
                        else if (dbObj is MText)
                        {
                            existMText = (MText)dbObj;
                        }
                        else if (dbObj is BlockReference)
                        {
                            existBref = (BlockReference)dbObj;
                        }
                        else if (dbObj is Polyline)
                        {
                            existLeader = (Polyline)dbObj;
                        }

                        // A complete set is processed and then cleared at the end of this block,
                        // so the next unit starts collecting from scratch.
                        if (existLine != null && existMText != null && existBref != null && existLeader != null)
                        {

                            existLine.ColorIndex = rlProperties.LineColor;

                            Point3d existBrefPos = existBref.Position;

                            Point3d oldStartPoint = existLine.StartPoint;
                            Point3d oldEndPoint = existLine.EndPoint;

                            // Keeps the line's direction. If it runs right (end X greater than
                            // start X), the end goes LineExtend*Scale to the right of the symbol;
                            // otherwise the same distance to the left, always at the symbol's Y
                            // and Z. Example: symbol at (100, 50, 0), LineExtend 20, Scale 2,
                            // rightward line gives end (140, 50, 0). The start point does not
                            // move.
                            if (oldEndPoint.X - oldStartPoint.X > 0)
                            {
                                Point3d newEndpoint = new Point3d(existBrefPos.X + (rlProperties.LineExtend * rlProperties.Scale),
                                        existBrefPos.Y,
                                        existBrefPos.Z);
                                existLine.EndPoint = newEndpoint;
                            }
                            else
                            {
                                Point3d newEndpoint = new Point3d(existBrefPos.X - (rlProperties.LineExtend * rlProperties.Scale),
                                        existBrefPos.Y,
                                        existBrefPos.Z);
                                existLine.EndPoint = newEndpoint;
                            }

                            existLine.Visible = rlProperties.HasLine;

                            // initialize local variables to new variables, or use the existing one from XRecords
                            // When Local Variable is updated, it will then updated into XRecord for the new settings
                            // else it is same with previous setting
                            
                            RLUnitOverride rlUnitOverride = GetRLUnitOverride(existLine, existMText, existBref, existLeader, rlProperties);

                            // Set Text
                            existMText.ColorIndex = rlProperties.TextColor;
                            if (!textStyleId.IsNull)
                            {
                                existMText.TextStyleId = textStyleId;
                            }
                            // Height follows the drawing scale, e.g. TextSize 2.5 at Scale 100
                            // gives 250.
                            existMText.TextHeight = rlProperties.TextSize * rlProperties.Scale;
                            // The level is read from the line's end Y, which was just set to the
                            // symbol's Y, so this must come after the end-point update.
                            existMText.Contents = GetRLLineFormatedValue(rlProperties, rlUnitOverride, existLine);
                            existMText.LineSpacingFactor = rlProperties.TextLineSpacingFactor;
                            
                            existMText.BackgroundFill = rlProperties.HasTextBackground;
                            // The factor is set only when the background is on; otherwise the
                            // earlier factor stays as it was.
                            if (rlProperties.HasTextBackground)
                            {
                                existMText.BackgroundScaleFactor = 1.1;
                            }


                            // Only axes without a per-unit override go back to their home
                            // position. The negated flags tell SetRLTextHome_OnlyText which axes
                            // to touch, and the call is skipped when both axes are overridden.
                            if (!rlUnitOverride.IsTextXPositionOverride || !rlUnitOverride.IsTextYPositionOverride)
                            {
                                SetRLTextHome_OnlyText(rlProperties, existLine, existMText, existBref, !rlUnitOverride.IsTextXPositionOverride, !rlUnitOverride.IsTextYPositionOverride);
                            }

                            
                            // Each axis takes its override when one is set, else the default
                            // offset. Example: X overridden to 15 with TextYoffset 3 gives offsets
                            // (15, 3).
                            double finalTextXOffset = rlProperties.TextXoffset;
                            double finalTextYOffset = rlProperties.TextYoffset;

                            if (rlUnitOverride.IsTextXPositionOverride)
                            {
                                finalTextXOffset = rlUnitOverride.TextXPosition;
                            }

                            if (rlUnitOverride.IsTextYPositionOverride)
                            {
                                finalTextYOffset = rlUnitOverride.TextYPosition;
                            }

                            SetRLTextXYOffset(existLine, existMText, existBref, rlProperties, 
                                                finalTextXOffset, finalTextYOffset);

                            // Set Symbol
                            existBref.ColorIndex = rlProperties.LineColor;
                            existBref.Visible = rlProperties.HasSymbol;
                            // The symbol's block definition is swapped only when SymbolName was
                            // found in the block table.
                            if (symbolRecord != null)
                            {
                                existBref.BlockTableRecord = symbolRecord.Id;
                            }

                            // keep mirroring factor
                            Scale3d existBrefScale = existBref.ScaleFactors;
                            // The signs of the current X and Y scale are kept, so a mirrored
                            // symbol stays mirrored while its size follows Scale; Z takes the
                            // plain Scale. Example: an existing (-2, 2, 2) with Scale 3 becomes
                            // (-3, 3, 3).
                            int xMirrorWeight;
                            if (existBrefScale.X < 0)
                            {
                                xMirrorWeight = -1;
                            }
                            else
                            {
                                xMirrorWeight = 1;
                            }

                            int yMirrorWeight;
                            if (existBrefScale.Y < 0)
                            {
                                yMirrorWeight = -1;
                            }
                            else
                            {
                                yMirrorWeight = 1;
                            }
                            Scale3d brefScale = new Scale3d(rlProperties.Scale);
                            brefScale = new Scale3d(brefScale.X * xMirrorWeight, brefScale.Y * yMirrorWeight, brefScale.Z);

                            existBref.ScaleFactors = brefScale;

                            // Set Leader 
                            existLeader.ColorIndex = rlProperties.LineColor;
                            existLeader.Visible = rlProperties.HasLeader;
                            
                            // Leader distances are stored unscaled and multiplied by Scale here.
                            // The length comes from the unit override when one is set, otherwise
                            // from the defaults.
                            double leaderOffset = rlProperties.Scale * rlProperties.LeaderOffset;
                            double landingDistance = rlProperties.Scale * rlProperties.LandingDistance;
                            double landingGap = rlProperties.Scale * rlProperties.LandingGap;
                            double leaderLength = 0.0;
                            if (!rlUnitOverride.IsLeaderLengthOverride)
                            {
                                leaderLength = rlProperties.Scale * rlProperties.LeaderLength;
                            }
                            else
                            {
                                leaderLength = rlProperties.Scale * rlUnitOverride.LeaderLength;
                            }

                            // The leader is rebuilt from the symbol position and the label's
                            // current placement, so it has to run after the text has been
                            // positioned above.
                            SetLeader(existLeader, existBref.Position, 
										existMText, leaderOffset, rlProperties.IsLeaderPerpendicular,
										rlProperties.HasLeaderFixLength, leaderLength, 
										landingDistance, rlProperties.LeaderAttachement,
										landingGap, rlProperties.LeaderVerticalAttachement);
                            
                            // Orientation runs after text and leader have been placed, so it works
                            // on their final positions.
                            SetRLSymbolOrientation(rlProperties,rlUnitOverride, existBref, existMText, existLeader);

                            // Records the scale these settings were applied with, before the
                            // override is stored on the symbol reference.
                            rlUnitOverride.LastScaleUse = rlProperties.Scale;

                            WrightXRecordRLUnit(existBref, rlUnitOverride);

                            // Clearing all four starts collection of the next unit.
                            existLine = null;
                            existMText = null;
                            existBref = null;
                            existLeader = null;


                        }

                    }

                    // Update text for dynamic block
                    AttributeCollection coll = bref.AttributeCollection;

                    // A reference that already has attributes is updated in place. Otherwise an
                    // attribute definition is added to the block definition and a matching
                    // attribute reference to this reference.
                    if (coll.Count > 0)
                    {
                        foreach (ObjectId id in coll)
                        {
                            // The last argument opens the attribute even on a locked layer; erased
                            // attributes are not opened.
                            AttributeReference attr_ref = (AttributeReference)_trans.GetObject(id, OpenMode.ForWrite, false, true);

                            // The TextString doesn't change based on the current anchor position & alignment
                            // only change the position and then can see the change
							attr_ref.TextString = rlProperties.Name;
							attr_ref.Height = rlProperties.TextSize * rlProperties.Scale / 10000000;
                            attr_ref.Position = bref.Position;
							
							attr_ref.Dispose();

                        }

                    }
                    else
                    {
                        // The definition was opened for read above; it must be upgraded to write
                        // to take the new attribute definition, and it goes back to read
                        // afterwards.
                        bTbrecord.UpgradeOpen();
                        AttributeDefinition attDef = CreateAttributeDefinition(_trans, _db, bTbrecord, rlProperties);
                        CreateAttributeReference(_trans, attDef, bref);
                        bTbrecord.DowngradeOpen();
                    }

                    // The applied settings are stored on the block definition itself, so they are
                    // shared by every reference to it.
                    WrightXRecordToBTR(bTbrecord, rlProperties);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Applies one per-unit override to the marker unit whose line, label, symbol and leader
        /// carry RLUnitId. It recomputes the label text, text offsets, leader and orientation,
        /// using the block's stored RLProperties for anything not overridden, then saves the
        /// override with WrightXRecordRLUnit. Colours, sizes, the line end point and the symbol
        /// scale are left as they are.
        /// </summary>
        public static void SetRLUnitOverride(int RLUnitId, BlockReference bref, RLUnitOverride rlUnitOverride)
        {
            Database _db = HostApplicationServices.WorkingDatabase;
            Transaction _trans = _db.TransactionManager.TopTransaction;
            if (_trans == null)
            {
                Application.ShowAlertDialog("No transaction SetRLUnitOverride");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }

            Line existLine = null;
            MText existMText = null;
            BlockReference existBref = null;
            Polyline existLeader = null;

            {

                BlockTableRecord bTbrecord = (BlockTableRecord)_trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                // Parts are matched by their own id readers, not by order; if several entities of
                // one type carry the id, the last one found wins. All four parts must be present
                // with this id, because each one is used below without a check.
                foreach (ObjectId id in bTbrecord)
                {

                    Entity dbObj = (Entity)_trans.GetObject(id, OpenMode.ForWrite);
                    if (dbObj is Line)
                    {
                        if (IsRLLine((Line)dbObj))
                        {
                            int temp = GetRLLineId((Line)dbObj);
                            if (temp == RLUnitId)
                            {
                                existLine = (Line)dbObj;
                            }
                        }
                    }
                    else if (dbObj is MText)
                    {
                        if (IsRLText((MText)dbObj))
                        {
                            int temp = GetRLTextId((MText)dbObj);
                            if (temp == RLUnitId)
                            {
                                existMText = (MText)dbObj;
                            }
                        }
                    }
                    else if (dbObj is BlockReference)
                    {
                        if (IsRLSymbol((BlockReference)dbObj))
                        {
                            int temp = GetRLSymbolId((BlockReference)dbObj);
                            if (temp == RLUnitId)
                            {
                                existBref = (BlockReference)dbObj;
                            }
                        }
                    }
                    else if (dbObj is Polyline)
                    {
                        if (IsRLLeader((Polyline)dbObj))
                        {
                            int temp = GetRLLeaderId((Polyline)dbObj);
                            if (temp == RLUnitId)
                            {
                                existLeader = (Polyline)dbObj;
                            }
                        }
                    }

                }

                // Defaults for any value that is not overridden come from the properties stored
                // for this block.
                RLProperties rlProperties = GetRLProperties(bref, TransactionType.TopTransaction);

                existMText.Contents = GetRLLineFormatedValue(rlProperties, rlUnitOverride, existLine);


                // The four branches choose each axis on its own: the override value when set,
                // otherwise the default offset. No axis is reset to a home position first.
                if (rlUnitOverride.IsTextXPositionOverride && rlUnitOverride.IsTextYPositionOverride)
                {
                    SetRLTextXYOffset(existLine, existMText, existBref, rlProperties,
                                        rlUnitOverride.TextXPosition, rlUnitOverride.TextYPosition);
                }
                else if (rlUnitOverride.IsTextXPositionOverride && !rlUnitOverride.IsTextYPositionOverride)
                {
                    SetRLTextXYOffset(existLine, existMText, existBref, rlProperties,
                                        rlUnitOverride.TextXPosition, rlProperties.TextYoffset);
                }
                else if (!rlUnitOverride.IsTextXPositionOverride && rlUnitOverride.IsTextYPositionOverride)
                {
                    SetRLTextXYOffset(existLine, existMText, existBref, rlProperties,
                                        rlProperties.TextXoffset, rlUnitOverride.TextYPosition);
                }
                else if (!rlUnitOverride.IsTextXPositionOverride && !rlUnitOverride.IsTextYPositionOverride)
                {
                    SetRLTextXYOffset(existLine, existMText, existBref, rlProperties,
                                        rlProperties.TextXoffset, rlProperties.TextYoffset);
                }
               
                // Same leader computation as in SetRLProperties: distances are scaled by Scale,
                // and the length comes from the override when one is set.
                double leaderOffset = rlProperties.Scale * rlProperties.LeaderOffset;
                double landingDistance = rlProperties.Scale * rlProperties.LandingDistance;
                double landingGap = rlProperties.Scale * rlProperties.LandingGap;
                double leaderLength = 0.0;
                if (!rlUnitOverride.IsLeaderLengthOverride)
                {
                    leaderLength = rlProperties.Scale * rlProperties.LeaderLength;
                }
                else
                {
                    leaderLength = rlProperties.Scale * rlUnitOverride.LeaderLength;
                }

                SetLeader(existLeader, existBref.Position, 
							existMText, leaderOffset, rlProperties.IsLeaderPerpendicular,
							rlProperties.HasLeaderFixLength, leaderLength, 
							landingDistance, rlProperties.LeaderAttachement,
							landingGap, rlProperties.LeaderVerticalAttachement);
                
                SetRLSymbolOrientation(rlProperties,rlUnitOverride, existBref, existMText, existLeader);

                WrightXRecordRLUnit(existBref, rlUnitOverride);

            }

        }

        /// <summary>
        /// Moves the reference's insertion point to newBasePoint while keeping the marker geometry
        /// where it is in the drawing. Every unit in the definition is shifted by the opposite
        /// offset, measured in block coordinates, and then the reference itself is moved. Because
        /// the definition is shared, other references to it will see their geometry shift. Returns
        /// without changes when the block has no RLProperties.
        /// </summary>
        public static void SetRLBasePoint(BlockReference bref, Point3d newBasePoint)
        {
            Database _db = HostApplicationServices.WorkingDatabase;
            Transaction _trans = _db.TransactionManager.TopTransaction;

            if (_trans == null)
            {
                Application.ShowAlertDialog("No transaction SetRLBasePoint");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }

            try
            {
                {
                    Point3d oldBasePoint = bref.Position;

                    // Both points are mapped back through the inverse block transform, so the
                    // world offset becomes a definition-space offset that accounts for the
                    // reference's scale and rotation. Example: scale 2, no rotation, and a world
                    // move of (10, 0, 0) give center (5, 0, 0). Shifting the contents by (-5, 0,
                    // 0) inside a block scaled 2 cancels the 10-unit move.
                    Matrix3d matrix = bref.BlockTransform;

                    Point3d localNewBasePoint = newBasePoint.TransformBy(matrix.Inverse());
                    Point3d localOldBasePoint = oldBasePoint.TransformBy(matrix.Inverse());

                    Vector3d center = localOldBasePoint.GetVectorTo(localNewBasePoint);

                    RLProperties rlProperties = GetRLProperties(bref, TransactionType.TopTransaction);
                    if (rlProperties == null)
                    {
                        return;
                    }

                    BlockTableRecord bTbrecord = (BlockTableRecord)_trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    Line existLine = null;
                    MText existMText = null;
                    BlockReference existBref = null;
                    Polyline existLeader = null;

                    // Units are grouped by entity order as in SetRLProperties, and each complete
                    // set is shifted by -center.
                    foreach (ObjectId id in bTbrecord)
                    {
                        Entity dbObj = (Entity)_trans.GetObject(id, OpenMode.ForWrite);
                        if (dbObj is Line)
                        {
                            existLine = (Line)dbObj;
                        }
                        else if (dbObj is MText)
                        {
                            existMText = (MText)dbObj;
                        }
                        else if (dbObj is BlockReference)
                        {
                            existBref = (BlockReference)dbObj;
                        }
                        else if (dbObj is Polyline)
                        {
                            existLeader = (Polyline)dbObj;
                        }

                        if (existLine != null && existMText != null && existBref != null && existLeader != null)
                        {

                            // Displacement(center).Inverse() is a move by -center.
                            existLine.TransformBy(Matrix3d.Displacement(center).Inverse());


                            // The override is read after the line has moved but before the label,
                            // symbol and leader do, so its inputs depend on where this call sits
                            // in the sequence.
                            RLUnitOverride rlUnitOverride = GetRLUnitOverride(existLine, existMText, existBref, existLeader, rlProperties);
                            existMText.TransformBy(Matrix3d.Displacement(center).Inverse());

                            // The displayed level comes from the line's end Y, which has just
                            // changed in block space, so the text is rebuilt. Example: a base
                            // point raised 2 block units lowers the end Y by 2 and the level by
                            // 2*TextScaleValueFactor.
                            existMText.Contents = GetRLLineFormatedValue(rlProperties, rlUnitOverride, existLine);

                            existBref.TransformBy(Matrix3d.Displacement(center).Inverse());
                            existLeader.TransformBy(Matrix3d.Displacement(center).Inverse());

                            SetRLSymbolOrientation(rlProperties, rlUnitOverride, existBref, existMText, existLeader);

                           
                            existLine = null;
                            existMText = null;
                            existBref = null;
                            existLeader = null;
                        }

                    }
                    // The reference moves last, after its contents have been shifted. bref must
                    // already be open for write in the caller's transaction.
                    bref.Position = newBasePoint;
                }
            }
            catch
            { 
                throw;
            }

        }


        /// <summary>
        /// Builds the MText contents for one marker label from the level at the line's end point.
        /// The level is BaseLevel plus end Y times TextScaleValueFactor; it is formatted by
        /// UnitFormat and Precision, given prefix, zero or positive symbol and suffix, and
        /// optionally placed into the override text. Example: BaseLevel 10, end Y 2500 and factor
        /// 0.001 give 12.5.
        /// </summary>
        private static string GetRLLineFormatedValue(RLProperties rlProperties, RLUnitOverride rlUnitOverride, Line _line)
        {

            int unittype = rlProperties.UnitFormat;
            int decimalLength = rlProperties.Precision;
            string formatStr = "{0:0.";
            string tempStr = "";
            double projectHeight = _line.EndPoint.Y;
            double calculatedProjectHeight = projectHeight * rlProperties.TextScaleValueFactor;
            double tempDouble = rlProperties.BaseLevel + calculatedProjectHeight;

            Database workingDb = Application.DocumentManager.MdiActiveDocument.Database;
            // The drawing's DIMZIN is changed for the conversions below and restored both on
            // success and in the catch, so the drawing keeps its own setting after the call.
            int originalDigitGroupingsValue = workingDb.Dimzin;
            workingDb.Dimzin = 1; // suppress zero feet or inches portion of each distance



            try
            {

                // UnitFormat codes: 0 scientific, 1 decimal with a custom separator, 2
                // engineering, 3 architectural, 4 fractional. Any other code leaves tempStr empty,
                // and the empty text then counts as zero below.
                if (unittype == 0)  // => Scientific
                {
                    tempStr = Autodesk.AutoCAD.Runtime.Converter.DistanceToString
                    (
                        tempDouble,
                        Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Scientific,
                        (short)decimalLength
                    );


                }
                else if (unittype == 2) // 0'-0.0" => Engineering
                {
                    tempStr = Autodesk.AutoCAD.Runtime.Converter.DistanceToString
                    (
                        tempDouble,
                        Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Engineering,
                        (short)decimalLength
                    );


                }
                else if (unittype == 3) // 0'-0"  => Architectural
                {
                    tempStr = Autodesk.AutoCAD.Runtime.Converter.DistanceToString
                    (
                        tempDouble,
                        Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Architectural,
                        (short)decimalLength
                    );

                    // Architectural and fractional results pass through StackFraction with
                    // FractionFormat; scientific and engineering results do not.
                    tempStr = StackFraction(tempStr, rlProperties.FractionFormat);

                }
                else if (unittype == 4) // 0'-0 1/2"  => Fractional
                {
                    tempStr = Autodesk.AutoCAD.Runtime.Converter.DistanceToString
                    (
                        tempDouble,
                        Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Fractional,
                        (short)decimalLength
                    );

                    tempStr = StackFraction(tempStr, rlProperties.FractionFormat);
                }


                // Decimal output builds a format string with Precision zeros after the point.
                // Example: Precision 2 gives {0:0.00}, so 12.5 becomes 12.50, and a
                // DecimalSeparator of "," turns that into 12,50. Precision 0 gives {0:0}, which
                // rounds to a whole number.
                if (unittype == 1)  // 0.00  => Meters
                {

                    if (rlProperties.Precision == 0)
                    {
                        formatStr = "{0:0}";
                    }
                    else
                    {
                        for (int i = 0; i < rlProperties.Precision; i++)
                        {
                            formatStr += "0";
                        }
                        formatStr += "}";
                    }
                    string formattedResult = "";
                    formattedResult = String.Format(formatStr, tempDouble);

                    tempStr = formattedResult.Replace(".", rlProperties.DecimalSeparator);

                }


                // Prefix, Suffix
                if (!tempStr.Contains("1") && !tempStr.Contains("2") && !tempStr.Contains("3") &&
                        !tempStr.Contains("4") && !tempStr.Contains("5") && !tempStr.Contains("6") &&
                        !tempStr.Contains("7") && !tempStr.Contains("8") && !tempStr.Contains("9"))
                {
                    // the value shows no non-zero digit, so print the symbol for zero
                    tempStr = rlProperties.TextPreffix + rlProperties.SymbolForZero + tempStr + rlProperties.TextSuffix;
                }
                //  if project height is weater than 0, then will write pre fix '+'
                //  Preffix value = SymbolForPositive
                else if (Convert.ToDouble(tempDouble) > 0)
                {
                    // The zero test checks for digits in the formatted text, not the value itself.
                    // So 0.004 at Precision 2 prints as 0.00 and gets SymbolForZero rather than
                    // SymbolForPositive.
                    tempStr = rlProperties.TextPreffix + rlProperties.SymbolForPositive + tempStr + rlProperties.TextSuffix;
                }
                else if (Convert.ToDouble(tempDouble) < 0)
                {
                    // Negative values get no sign symbol; only prefix and suffix are added around
                    // the formatted text, which carries its own sign.
                    tempStr = rlProperties.TextPreffix + tempStr + rlProperties.TextSuffix;
                }

                // Override text acts as a template in which each <> is replaced by the computed
                // value. Example: FFL <> with +12.50 gives FFL +12.50, while text without <>
                // replaces the value entirely.
                if (rlUnitOverride.IsTextOverride)
                {
                    string temp = rlUnitOverride.Text;
                    tempStr = temp.Replace("<>", tempStr);
                }

                workingDb.Dimzin = originalDigitGroupingsValue;

                // Prefixes the MText inline alignment code \A0; (bottom alignment) to the final
                // text.
                tempStr = (@"\A0;" + tempStr);
                return tempStr;
            }
            catch
            {
                // Any failure, including one from the converters or StackFraction, restores DIMZIN
                // and returns the plain string 0, with no prefix, suffix or alignment code.
                workingDb.Dimzin = originalDigitGroupingsValue;

                return "0";

            }

        }

    }

}
