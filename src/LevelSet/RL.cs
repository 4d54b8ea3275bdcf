/*
 * Supplies AutoCAD helpers for level-set annotations: giving a shared block reference its own
 * anonymous definition copy, building a triangle symbol block, turning a fraction in a level
 * string into an MText stack code, computing a three-vertex leader polyline from MText extents,
 * orienting a symbol reference by rotation and signed scale, and saving settings as an Xrecord
 * under the named objects dictionary. The database methods use the caller's top transaction, never
 * start or commit one, and alert and then throw NoActiveTransactions when none exists.
 * CreateLeader and SetLeader compute the same leader; the first returns a new polyline and the
 * second moves an existing one's vertices. SetRLSymbolOrientation reads the leader's first segment
 * when orientation is 2, so the polyline needs at least two vertices by then.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using FilterFunc = System.Func<int, object>;
using System.Runtime.CompilerServices;

namespace RLmethod
{
    public partial class RL
    {


        /// <summary>
        /// Berlaku Document.LockDocument - document mana pun harus di-lock sebelum boleh di write
        /// </summary>
        /// <param name="blockRef"></param>
        public static bool BTRDeepClone(BlockReference blockRef)
        {
            // Nothing is committed here, so every change made below persists only if the caller
            // commits its transaction.
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.TopTransaction;
            if (tr == null)
            {
                // The throw sits outside the try block, so it reaches the caller instead of being
                // turned into a false return.
                Application.ShowAlertDialog("No transaction BTRDeepClone");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus
                            .NoActiveTransactions);
            }

            // Collects the entity ids of the source definition, which are then copied into the new
            // definition.
            ObjectIdCollection ids = new ObjectIdCollection();
            bool BTRDeepClone = false;
            try
            {
                {
                    // The block table is opened for write because a new record is added to it.
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead);
                    
                    // directOnly is true, so only direct inserts of this definition are counted. A
                    // count above one means the definition is shared: with three inserts, this
                    // reference gets its own copy and the other two keep the original. With a
                    // single insert nothing is cloned and the method returns false.
                    ObjectIdCollection ids2 = btr.GetBlockReferenceIds(true, false);
                    if (ids2.Count > 1)
                    {
                        //Make new BlockTableRecord for clone
                        BlockTableRecord clonedBtr = new BlockTableRecord();
                        // The "*U" name makes AutoCAD create an anonymous block and give it a
                        // numbered name of its own.
                        clonedBtr.Name = "*U";
                        ObjectId clonedBtrID = bt.Add(clonedBtr);
                        // The new record is registered with the transaction before any entities
                        // are cloned into it.
                        tr.AddNewlyCreatedDBObject(clonedBtr, true);

                        // A null result returns false, but the empty anonymous record added above
                        // stays in the transaction unless the caller aborts.
                        RLsettings.RLProperties blockRLProperties = GetRLProperties(blockRef, RL.TransactionType.TopTransaction);
                        if (blockRLProperties == null) { return false; }
                        // Hands the properties and the new record to WrightXRecordToBTR before the
                        // geometry is copied.
                        WrightXRecordToBTR(clonedBtr, blockRLProperties);                       
                        
                        // Enumerating a BlockTableRecord yields the ids of every entity it owns.
                        foreach (ObjectId id in btr)
                        {
                            ids.Add(id);
                        }
                         IdMapping map = new IdMapping();
                        // Clones each collected entity into the new record as owner. The IdMapping
                        // pairs original ids with copy ids, and deferTranslation is false, so
                        // references between the copies are translated right away.
                        db.DeepCloneObjects(ids, clonedBtrID, map, false);
                        // Repoints only this insert. If the reference is not open for write, this
                        // assignment throws and the catch returns false.
                        blockRef.BlockTableRecord = clonedBtrID;
                        map.Dispose();

                        BTRDeepClone = true;
                    }                    
                }
                // True only when the clone and repoint both ran. Any exception inside the try
                // returns false, and changes already made stay in the transaction.
                return BTRDeepClone;
            }
            catch { return false; }

        }


        /// <summary>
        /// Don't use! Not tested!
        /// </summary>
        static void CreateTriaSymbol()
        {
            // Uses the same top-transaction pattern as BTRDeepClone.
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Application.ShowAlertDialog("No transaction CreateTriaSymbol");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus
                           .NoActiveTransactions);
            }

            try
            {
                {
                    // Opened for write because the "_RLTRIA" record is added to it.
                    BlockTable symbolTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);

                    BlockTableRecord triaBlock = new BlockTableRecord();
                    
                    triaBlock.Name = "_RLTRIA";
                    // Add throws if a block of this name already exists; the empty catch then ends
                    // the method with nothing created.
                    ObjectId acBlkTblRecId = symbolTable.Add(triaBlock);

                    tr.AddNewlyCreatedDBObject(triaBlock, true);

                    // The three lines form a triangle with its apex at the block origin and its
                    // top edge at y = 3, running from x = 3 to x = -3.
                    Line line1 = new
                    Line(new Point3d(0, 0, 0), new Point3d(3, 3, 0));

                    Line line2 = new Line(new Point3d(3, 3, 0), new Point3d(-3, 3, 0));

                    Line line3 = new Line(new Point3d(-3, 3, 0), new Point3d(0, 0, 0));



                    // Entities are appended to the record first; their properties are set and they
                    // are registered with the transaction after that.
                    triaBlock.AppendEntity(line1);
                    triaBlock.AppendEntity(line2);
                    triaBlock.AppendEntity(line3);

                    // Layer 0, ColorIndex 0 (ByBlock) and ByBlock lineweight let each insert take
                    // its layer, color and lineweight from the block reference.
                    line1.Layer = "0";
                    line2.Layer = "0";
                    line3.Layer = "0";
                    line1.Linetype = "CONTINUOUS";
                    line2.Linetype = "CONTINUOUS";
                    line3.Linetype = "CONTINUOUS";
                    line1.LineWeight = LineWeight.ByBlock;
                    line2.LineWeight = LineWeight.ByBlock;
                    line3.LineWeight = LineWeight.ByBlock;
                    line1.ColorIndex = 0;
                    line2.ColorIndex = 0;
                    line3.ColorIndex = 0;

                    // Registers each appended line with the transaction.
                    tr.AddNewlyCreatedDBObject(line1, true);
                    tr.AddNewlyCreatedDBObject(line2, true);
                    tr.AddNewlyCreatedDBObject(line3, true);
                }
            }
            catch { ;}
        }

        /// <summary>
        /// Old, simple method for stacking levels
        /// </summary>
        /// <param name="levelValue"></param>
        /// <returns></returns>
        static string StackFraction(string levelValue, int formatting)
        {
            // The input comes back unchanged when it holds no "/" token, when formatting is 2, or
            // when any step throws.
            string result = "";
            string fraction = "";
            string fraction2 = "";

            try
            {
                // Splits on single spaces, and the last token that contains "/" wins. For example,
                // 12 3/4" gives the tokens 12 and 3/4", so fraction becomes 3/4".
                string[] split = levelValue.Split(' ');

                foreach (string i in split)
                {
                    if (i.Contains("/"))
                    {
                        fraction = i;
                    }
                }
                if (fraction == "")
                {
                    return levelValue;
                }
                else
                {
                    // Strips inch marks, so 3/4" becomes 3/4.
                    fraction2 = fraction.Replace("\"", string.Empty);

                    if (formatting == 0)
                    {
                        // Builds the MText stack code \S with a height factor of 1. The verbatim
                        // tail adds ;" so one inch mark follows the stack: {\H1.000000x;\S3/4;".
                        fraction2 = @"{\H1.000000x;\S" + fraction2 + @";""";

                    }
                    else if (formatting == 1)
                    {
                        // Formatting 1 swaps "/" for "#", which gives a diagonal stack instead of
                        // a horizontal-bar stack.
                        fraction2 = fraction2.Replace("/", "#");
                        fraction2 = @"{\H1.000000x;\S" + fraction2 + @";""";
                    }
                    else if (formatting == 2)
                    {
                        return levelValue;
                    }

                    // Replaces every occurrence of the original token and then drops all spaces.
                    // For formatting values other than 0, 1 and 2 only the quote removal applies,
                    // so 12 3/4" becomes 123/4.
                    result = levelValue.Replace(fraction, fraction2);
                    result = result.Replace(" ", string.Empty);
                    return result;
                }

            }
            catch { return levelValue; }

        }

        /// <summary>
        /// Currently not in use
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="mText"></param>
        /// <param name="textOffset"></param>
        /// <param name="isPerpendicular"></param>
        /// <param name="hasFixLength"></param>
        /// <param name="_leaderLength"></param>
        /// <param name="landingDistance"></param>
        /// <param name="textAttachement"></param>
        /// <param name="landingGap"></param>
        /// <param name="textVerticalAttachement"></param>
        /// <returns></returns>
        static Polyline CreateLeader(Point3d startPoint, MText mText, double textOffset, bool isPerpendicular, bool hasFixLength, double _leaderLength, 
            double landingDistance, int textAttachement, double landingGap, double textVerticalAttachement)
        {

            // p1 is the leader start, with Z discarded; the polyline is built in 2D.
            Point2d p1 = new Point2d(startPoint.X, startPoint.Y);
            Autodesk.AutoCAD.DatabaseServices.Extents3d extents = mText.GeometricExtents;
            // Width and height come from the text's geometric extents, and Location.X + w is
            // treated as the text's far edge.
            double w = Math.Abs(extents.MaxPoint.X - extents.MinPoint.X);
            double h = Math.Abs(extents.MaxPoint.Y - extents.MinPoint.Y);
            double p2x;

            // A perpendicular leader puts the bend directly above or below the start point.
            // Otherwise the bend sits beside the text on the side facing the start. Example: text
            // at x = 10, landingDistance 2, landingGap 0.5 to the right of the start gives p2x =
            // 7.5.
            if (isPerpendicular)
            {
                p2x = startPoint.X;
            }
            else
            {
                if (mText.Location.X >= startPoint.X)
                {
                    p2x = mText.Location.X - landingDistance - landingGap;
                }
                else
                {
                    p2x = mText.Location.X + w + landingDistance + landingGap;
                }
            }

            double p2y = 0;

            // Option 0 places the landing textOffset below the insertion Y. Any other value
            // removes the \P paragraph breaks, measures the height again, and raises the landing
            // by the difference. For example, two lines of height 5 joined into one of height 2.5
            // give dh = 2.5. The original contents are then put back.
            if (textVerticalAttachement == 0)
            {
                p2y = mText.Location.Y - textOffset;
            }
            else
            {
                var temp = mText.Contents;
                var newContents = temp.Replace(@"\P", "");
                mText.Contents = newContents;
                Autodesk.AutoCAD.DatabaseServices.Extents3d extentsNew = mText.GeometricExtents;
                double hNew = Math.Abs(extentsNew.MaxPoint.Y - extentsNew.MinPoint.Y);
                double dh = Math.Abs(h - hNew);
                
                p2y = mText.Location.Y - textOffset + dh;
                mText.Contents = temp;
            }

            Point2d p2 = new Point2d(p2x, p2y);
            Point2d p3 = new Point2d();

            // A fixed length always runs _leaderLength to the right of p2, whichever side the text
            // is on.
            if (hasFixLength)
            {
                p3 = new Point2d(p2.X + _leaderLength, p2.Y);
            }
            else
            {
                // Without a fixed length, attachment 0 stops landingGap short of the text's near
                // edge. Other values run to the far edge: Location.X + w when the text is right of
                // the start, and Location.X when it is left.
                if (mText.Location.X >= startPoint.X)
                {
                    if (textAttachement == 0)
                    {
                        p3 = new Point2d(mText.Location.X - landingGap, p2.Y);
                    }
                    else
                    {
                        p3 = new Point2d(mText.Location.X + w, p2.Y);
                    }
                }
                else
                {
                    if (textAttachement == 0)
                    {
                        p3 = new Point2d(mText.Location.X + w + landingGap, p2.Y);
                    }
                    else
                    {
                        p3 = new Point2d(mText.Location.X, p2.Y);
                    }
                }
            }


            // Each vertex has zero bulge and zero width. The polyline is returned without being
            // added to any database.
            Polyline _polyline = new Polyline();
            _polyline.AddVertexAt(0, p1, 0, 0, 0);
            _polyline.AddVertexAt(1, p2, 0, 0, 0);
            _polyline.AddVertexAt(2, p3, 0, 0, 0);
            return _polyline;
        }

        /// <summary>
        /// Dynamically updates landing line and it's position based on text geometric extents, accounting for MText attachment and text offset.
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="mText"></param>
        /// <param name="textOffset"></param>
        /// <param name="isPerpendicular"></param>
        /// <param name="hasFixLength"></param>
        /// <param name="_leaderLength"></param>
        /// <param name="landingDistance"></param>
        /// <param name="textAttachement"></param>
        /// <param name="landingGap"></param>
        /// <param name="textVerticalAttachement"></param>
        private static void SetLeader(Polyline _polyline, Point3d startPoint, MText mText, double textOffset, bool isPerpendicular, bool hasFixLength, double _leaderLength,
            double landingDistance, int textAttachement, double landingGap, int textVerticalAttachement)
        {
            // Repeats CreateLeader's computation but writes into an existing polyline, which must
            // already have at least three vertices for SetPointAt. The vertical attachment arrives
            // here as an int.
            Point2d p1 = new Point2d(startPoint.X, startPoint.Y);
            Autodesk.AutoCAD.DatabaseServices.Extents3d extents = mText.GeometricExtents;
            double w = Math.Abs(extents.MaxPoint.X - extents.MinPoint.X);
            double h = Math.Abs(extents.MaxPoint.Y - extents.MinPoint.Y);

            double p2x;

            if (isPerpendicular)
            {
                p2x = startPoint.X;
            }
            else
            {
                if (mText.Location.X >= startPoint.X)
                {
                    p2x = mText.Location.X - landingDistance - landingGap;
                }
                else
                {
                    p2x = mText.Location.X + w + landingDistance + landingGap;
                }
            }

            double p2y = 0;

            if (textVerticalAttachement == 0)
            {
                p2y = mText.Location.Y - textOffset;
            }
            else
            {
                // The Contents change is temporary. If mText is database-resident it must be open
                // for write, because its contents are set and then restored.
                var temp = mText.Contents;
                var newContents = temp.Replace(@"\P", "");
                mText.Contents = newContents;
                Autodesk.AutoCAD.DatabaseServices.Extents3d extentsNew = mText.GeometricExtents;
                double hNew = Math.Abs(extentsNew.MaxPoint.Y - extentsNew.MinPoint.Y);
                double dh = Math.Abs(h - hNew);
                p2y = mText.Location.Y - textOffset + dh;
                mText.Contents = temp;
            }

            Point2d p2 = new Point2d(p2x, p2y);
            Point2d p3 = new Point2d();

            if (hasFixLength)
            {
                p3 = new Point2d(p2.X + _leaderLength, p2.Y);
            }
            else
            {
                if (mText.Location.X >= startPoint.X)
                {
                    if (textAttachement == 0)
                    {
                        p3 = new Point2d(mText.Location.X - landingGap, p2.Y);
                    }
                    else
                    {
                        p3 = new Point2d(mText.Location.X + w, p2.Y);
                    }
                }
                else
                {
                    if (textAttachement == 0)
                    {
                        p3 = new Point2d(mText.Location.X + w + landingGap, p2.Y);
                    }
                    else
                    {
                        p3 = new Point2d(mText.Location.X, p2.Y);
                    }
                }
            }

            // Only the first three vertices are moved; any later vertices are left as they are.
            _polyline.SetPointAt(0, p1);
            _polyline.SetPointAt(1, p2);
            _polyline.SetPointAt(2, p3);
        }

        /// <summary>
        /// Assumes Y as forward axis, Z up axis direction.
        /// (X rotation and Y rotation are not supported in AutoCAD).
        /// Orientation number must be in accordece with lisp dialog:
        /// 0 - Automatic, 1 - Left or Right, 2 - According to Landing.
        /// </summary>
        /// <param name="mText"></param>
        /// <param name="_polyline"></param>
        private static void SetRLSymbolOrientation(RLsettings.RLProperties rlProperties, RLsettings.RLUnitOverride rlUnitOverride,  BlockReference symbolRef, MText mText, Polyline _polyline)
        {
            // The override flags are written into the shared rlProperties object, so the originals
            // are saved here and restored at the end, leaving the caller's properties unchanged.
            bool IsSymbolHorizontallyMirredTemp = rlProperties.IsSymbolHorizontallyMirrored;
            bool IsSymbolVerticallyMirredTemp = rlProperties.IsSymbolVerticallyMirrored;
            if (rlUnitOverride.IsSymbolHorizMirredOverride)
            {
                rlProperties.IsSymbolHorizontallyMirrored = rlUnitOverride.IsSymbolHorizMirred;
            }
            if (rlUnitOverride.IsSymbolVerticMirredOverride)
            {
                rlProperties.IsSymbolVerticallyMirrored = rlUnitOverride.IsSymbolVerticMirred;
            }

            // Orientation 0 resets rotation and takes the mirroring only from the flags: a
            // negative X for horizontal, a negative Y for vertical. Magnitudes and Z are kept, so
            // (-2, 2, 1) with no flags becomes (2, 2, 1). The four conditions are mutually
            // exclusive, so exactly one applies.
            if (rlProperties.SymbolOrientation == 0)
            {
                symbolRef.Rotation = 0;
                Scale3d scale = symbolRef.ScaleFactors;

                if (!rlProperties.IsSymbolHorizontallyMirrored && !rlProperties.IsSymbolVerticallyMirrored)
                {
                    scale = new Scale3d(Math.Abs(scale.X), Math.Abs(scale.Y), scale.Z);
                }
                if (rlProperties.IsSymbolHorizontallyMirrored && !rlProperties.IsSymbolVerticallyMirrored)
                {
                    scale = new Scale3d((Math.Abs(scale.X)*-1),  Math.Abs(scale.Y), scale.Z);
                }
                if (!rlProperties.IsSymbolHorizontallyMirrored && rlProperties.IsSymbolVerticallyMirrored)
                {
                    scale = new Scale3d(Math.Abs(scale.X), (Math.Abs(scale.Y ) * -1), scale.Z);
                }
                if (rlProperties.IsSymbolHorizontallyMirrored && rlProperties.IsSymbolVerticallyMirrored)
                {
                    scale = new Scale3d((Math.Abs(scale.X) * -1), (Math.Abs(scale.Y) * -1), scale.Z);
                }

                symbolRef.ScaleFactors = scale;
            }
            else if (rlProperties.SymbolOrientation == 1)
            {

                symbolRef.Rotation = 0;           
                Scale3d scale = symbolRef.ScaleFactors;

                // Orientation 1 ignores the vertical flag. Text at or above the insertion point
                // keeps Y positive, text below flips Y negative, and the horizontal flag still
                // sets the sign of X.
                if (mText.Location.Y >= symbolRef.Position.Y)
                {
                    if (!rlProperties.IsSymbolHorizontallyMirrored)
                    {
                        scale = new Scale3d(Math.Abs(scale.X), Math.Abs(scale.Y), scale.Z);
                    }
                    else
                    {
                        scale = new Scale3d((Math.Abs(scale.X) * -1), (Math.Abs(scale.Y)), scale.Z);
                    }
                }
                else
                {
                    if (!rlProperties.IsSymbolHorizontallyMirrored)
                    {
                        scale = new Scale3d(Math.Abs(scale.X), (Math.Abs(scale.Y) * -1), scale.Z);
                    }
                    else
                    {
                        scale = new Scale3d((Math.Abs(scale.X) * -1), (Math.Abs(scale.Y) * -1), scale.Z);
                    }
                }

                symbolRef.ScaleFactors = scale;
            }
            else if (rlProperties.SymbolOrientation == 2)
            {
                // Orientation 2 clears any mirroring and turns the symbol's local +Y axis along
                // the leader's first segment, from p1 to p2. A leader pointing straight up (angle
                // π/2) gives rotation 0; one pointing right (angle 0) gives -π/2. Other
                // orientation values leave the symbol untouched.
                Scale3d scale = symbolRef.ScaleFactors;
                scale = new Scale3d(Math.Abs(scale.X), Math.Abs(scale.Y), scale.Z);
                symbolRef.ScaleFactors = scale;

                Point2d lineStart = _polyline.GetPoint2dAt(0);
                Vector2d vect = lineStart.GetVectorTo(_polyline.GetPoint2dAt(1));
                symbolRef.Rotation = vect.Angle - (Math.PI * 0.5);
            }

            rlProperties.IsSymbolHorizontallyMirrored = IsSymbolHorizontallyMirredTemp;
            rlProperties.IsSymbolVerticallyMirrored = IsSymbolVerticallyMirredTemp;
        }

        public static void WrightRLSettingsToNOD(RLsettings.RLProperties rlProperties, string TEMPLATE_NAME)
        {
            // Works on the active document's database, while the other methods here use the
            // working database.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application
                     .DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Application.ShowAlertDialog("No transaction  WrightRLSettingsToNOD");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus
                            .NoActiveTransactions);
            }


            {
                // Opened for write because the templates dictionary may have to be added.
                DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                DBDictionary lsettings;

                // GetAt throws when the key is missing; the catch then creates the
                // LEVELSET_TEMPLATES dictionary and registers it.
                try
                {
                    lsettings = (DBDictionary)tr.GetObject(nod.GetAt("LEVELSET_TEMPLATES"), OpenMode.ForWrite);
                }
                catch
                {
                    lsettings = new DBDictionary();
                    nod.SetAt("LEVELSET_TEMPLATES", lsettings);
                    tr.AddNewlyCreatedDBObject(lsettings, true);
                }


                // The record is positional, holding 36 values whose order must match whatever
                // reads them back. The DXF group codes give the types: 40 real, 1 string, 90
                // 32-bit integer, 62 color index, 290 boolean.
                Xrecord xrec = new Xrecord();
                ResultBuffer resultBuf = new ResultBuffer();
                resultBuf.Add(new TypedValue(40, rlProperties.BaseLevel));
                resultBuf.Add(new TypedValue(40, rlProperties.Scale));
                resultBuf.Add(new TypedValue(40, rlProperties.TextSize));
                resultBuf.Add(new TypedValue(40, rlProperties.TextXoffset));
                resultBuf.Add(new TypedValue(40, rlProperties.TextYoffset));
                resultBuf.Add(new TypedValue(1, rlProperties.TextPreffix));
                resultBuf.Add(new TypedValue(1, rlProperties.TextSuffix));
                resultBuf.Add(new TypedValue(40, rlProperties.TextScaleValueFactor));
                resultBuf.Add(new TypedValue(90, rlProperties.Precision));
                resultBuf.Add(new TypedValue(62, rlProperties.TextColor));
                resultBuf.Add(new TypedValue(1, rlProperties.TextStyle));
                resultBuf.Add(new TypedValue(1, rlProperties.SymbolForPositive));
                resultBuf.Add(new TypedValue(1, rlProperties.SymbolForZero));
                resultBuf.Add(new TypedValue(40, rlProperties.LineExtend));
                resultBuf.Add(new TypedValue(62, rlProperties.LineColor));
                resultBuf.Add(new TypedValue(290, rlProperties.HasSymbol));
                resultBuf.Add(new TypedValue(1, rlProperties.SymbolName));
                resultBuf.Add(new TypedValue(1, rlProperties.DecimalSeparator));
                resultBuf.Add(new TypedValue(90, rlProperties.UnitFormat));
                resultBuf.Add(new TypedValue(90, rlProperties.FractionFormat));
                resultBuf.Add(new TypedValue(290, rlProperties.HasLeader));
                resultBuf.Add(new TypedValue(40, rlProperties.LeaderOffset));
                resultBuf.Add(new TypedValue(290, rlProperties.IsLeaderPerpendicular));
                resultBuf.Add(new TypedValue(290, rlProperties.HasLeaderFixLength));
                resultBuf.Add(new TypedValue(40, rlProperties.LeaderLength));
                resultBuf.Add(new TypedValue(90, rlProperties.SymbolOrientation));
                resultBuf.Add(new TypedValue(290, rlProperties.IsSymbolHorizontallyMirrored));
                resultBuf.Add(new TypedValue(290, rlProperties.IsSymbolVerticallyMirrored));
                resultBuf.Add(new TypedValue(40, rlProperties.TextLineSpacingFactor));
                resultBuf.Add(new TypedValue(290, rlProperties.HasTextBackground));
                resultBuf.Add(new TypedValue(40, rlProperties.LandingDistance));
                resultBuf.Add(new TypedValue(90, rlProperties.LeaderAttachement));
                resultBuf.Add(new TypedValue(40, rlProperties.LandingGap));
                resultBuf.Add(new TypedValue(40, rlProperties.HasTextTTFCorrection));
                resultBuf.Add(new TypedValue(90, rlProperties.LeaderVerticalAttachement));
                resultBuf.Add(new TypedValue(40, rlProperties.HasLine));

                xrec.Data = resultBuf;
                // An existing entry with the same template name is replaced. The new Xrecord is
                // registered only after it has been given an owner.
                lsettings.SetAt(TEMPLATE_NAME, xrec);
                tr.AddNewlyCreatedDBObject(xrec, true);
            }
        }

    }
}
