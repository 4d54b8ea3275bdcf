/*
 * Builds a preview of a level-marker annotation as a block definition named "$RLPREVIEW$" in the
 * working drawing, inside the caller's open top transaction. GeneratePreviewBTR replaces any
 * existing preview definition with an empty one, and AddLevelSample then fills it with an optional
 * horizontal line, an MText label built from a fixed sample value, an optional symbol reference
 * and an optional leader polyline. The text is placed from the line end, the leader is derived
 * from the symbol position and the text extents, and the symbol is then mirrored or rotated
 * against the text and leader, so these steps must run in that order. DeletePreviewBTR erases the
 * preview definition. Most steps swallow exceptions, so a failure usually leaves a partial or
 * empty preview rather than an error.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Timers;


/// <summary>
/// Holds no fields; every member is static and reads the drawing it needs on each call, mostly the
/// working database, though the label formatting uses the active document's database.
/// </summary>
public class RL_SettingsPreview
{
    #region Setting Preview Via Block Table End
    /// <summary>
    /// Never starts or commits a transaction itself, so whether the preview survives depends on the
    /// caller committing the top transaction. If CreateEmptyBTR returns null, AddLevelSample fails
    /// inside its own try and nothing is added.
    /// </summary>
    public static void GeneratePreviewBTR(RLsettings.RLProperties rlProperties)
    {
        Database db = HostApplicationServices.WorkingDatabase;
        Transaction trans = db.TransactionManager.TopTransaction;

        // Shows an alert before throwing, so the user sees the message even if the caller swallows
        // the exception.
        if (trans == null)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction GeneratePreviewBTR");
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
        }

        {
            BlockTableRecord btrec = CreateEmptyBTR(trans);
            AddLevelSample(trans,btrec, rlProperties);
            
        }
    }

    /// <summary>
    /// Any existing definition with the preview name is opened for write and erased before the new,
    /// empty record is added under that name. Any exception returns null instead of a record.
    /// </summary>
    private static BlockTableRecord CreateEmptyBTR(Transaction trans)
    {
        try
        {
            Database db = HostApplicationServices.WorkingDatabase;
            BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);
            BlockTableRecord blockRecordPreview = new BlockTableRecord();

            BlockTableRecord existingPreview;
            if (blockTable.Has("$RLPREVIEW$"))
            {
                 existingPreview = (BlockTableRecord)trans.GetObject(blockTable["$RLPREVIEW$"], OpenMode.ForWrite);
                 existingPreview.Erase();
            }
            blockRecordPreview.Name = "$RLPREVIEW$";

            
            
            // The record must be added to the block table before the transaction is told about it.
            ObjectId ID = blockTable.Add(blockRecordPreview);
            trans.AddNewlyCreatedDBObject(blockRecordPreview, true);

            return blockRecordPreview;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The symbol sits at the origin and the line starts two scaled text heights to its left.
    /// Example: TextSize 2.5, Scale 1 and LineExtend 1 give extendAmount 5, a start at x -5 and an
    /// end at x 1, so the line crosses the symbol and runs one unit past it.
    /// </summary>
    private static void AddLevelSample(Transaction trans,BlockTableRecord btrec, RLsettings.RLProperties rlProperties)
    {
        double extendAmount = 2 * rlProperties.TextSize * rlProperties.Scale;
        Point3d startPoint = new Point3d(-extendAmount, 0, 0);
        Line lineH = new Line();
        Database db =HostApplicationServices. WorkingDatabase;
        try
        {
            double lineExtend = rlProperties.LineExtend * rlProperties.Scale;

            // extendAmount is zero or negative only when TextSize or Scale is zero or negative;
            // the else branch then subtracts lineExtend instead of adding it.
            if (extendAmount > 0)
            {
                lineH = new Line(startPoint, new Point3d(startPoint.X + (extendAmount + lineExtend), startPoint.Y, startPoint.Z));
            }
            else
            {
                lineH = new Line(startPoint, new Point3d(startPoint.X + (extendAmount - lineExtend), startPoint.Y, startPoint.Z));
            }
            lineH.Layer = "0";
            lineH.Linetype = "CONTINUOUS";
            lineH.LineWeight = LineWeight.ByLayer;
            lineH.ColorIndex = (int)(rlProperties.LineColor);
            // The line is always built because SetTextPosition measures from its end point, but it
            // only enters the block when HasLine is set.
            if ( rlProperties.HasLine)
            {
                btrec.AppendEntity(lineH);
                trans.AddNewlyCreatedDBObject(lineH, true);
            }


            MText mText = new MText();
            mText.TextHeight = rlProperties.TextSize * rlProperties.Scale;
            mText.Contents = GetFormatedText(rlProperties);
            // With bottom-right attachment, Location is the text's bottom-right corner, which
            // SetTextPosition and CreateLeader read later.
            mText.Attachment = AttachmentPoint.BottomRight;
            mText.Layer = "0";
            mText.Linetype = "CONTINUOUS";
            mText.LineWeight = LineWeight.ByLayer;
            mText.ColorIndex = (int)rlProperties.TextColor;
            TextStyleTable tt = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead);

            ObjectId tsObjId;
            double tsXScale, tsObliquing;

            // A missing style name falls back to the STANDARD text style.
            if (tt.Has(rlProperties.TextStyle))
            {
                TextStyleTableRecord ts = (TextStyleTableRecord)trans.GetObject(tt[rlProperties.TextStyle], OpenMode.ForRead);
                tsObjId = ts.Id;
                tsXScale = ts.XScale;
                tsObliquing = ts.ObliquingAngle;
            }
            else
            {
                TextStyleTableRecord ts = (TextStyleTableRecord)trans.GetObject(tt["STANDARD"], OpenMode.ForRead);
                tsObjId = ts.Id;
                tsXScale = ts.XScale;
                tsObliquing = ts.ObliquingAngle;
            }
            mText.TextStyleId = tsObjId;


            //New option to set MText Line Spacing
            mText.LineSpacingFactor = rlProperties.TextLineSpacingFactor;

            //New option to set MText background
            mText.BackgroundFill = rlProperties.HasTextBackground;
            if (rlProperties.HasTextBackground)
            {
                // A factor of 1.1 makes the background mask slightly larger than the text.
                mText.BackgroundScaleFactor = 1.1;
            }


            btrec.AppendEntity(mText);
            trans.AddNewlyCreatedDBObject(mText, true);


            //*** Symbol creation

            BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);
            BlockTableRecord blockArrow = null;
            // A named block from the settings is used when the drawing has it; otherwise the
            // built-in "_RLTRIA" triangle is created once and reused on later calls.
            if (bt.Has(rlProperties.SymbolName))
            {
                blockArrow = (BlockTableRecord)trans.GetObject(bt[rlProperties.SymbolName], OpenMode.ForRead);
            }
            else
            {
                if (!bt.Has("_RLTRIA"))
                    CreateTriaSymbol(trans);

                blockArrow = (BlockTableRecord)trans.GetObject(bt["_RLTRIA"], OpenMode.ForRead);
            }


            Point3d ptInserSymbol = new Point3d(0, 0, 0);
            // The reference is built even when HasSymbol is false, because the leader starts at
            // its Position and SetSymbolOrientation still sets its scale and rotation.
            BlockReference ArrowRef = new BlockReference(ptInserSymbol, blockArrow.Id);

            // The scale is uniform and positive here; SetSymbolOrientation later sets the signs
            // for mirroring.
            Scale3d ScaleArr = new Scale3d(rlProperties.Scale);
            ArrowRef.ScaleFactors = ScaleArr;
            ArrowRef.Layer = "0";
            ArrowRef.ColorIndex =(int)(rlProperties.LineColor);
            if (rlProperties.HasSymbol)
            {
                btrec.AppendEntity(ArrowRef);
                trans.AddNewlyCreatedDBObject(ArrowRef, true);
            }

            // Must run after the MText is in the block and before CreateLeader, which reads the
            // text's Location and extents.
            SetTextPosition(rlProperties,lineH, mText);

            // Distances are multiplied by Scale; the vertical attachment is not, because
            // CreateLeader only tests it against zero.
            double _leaderOffset = rlProperties.Scale * rlProperties.LeaderOffset;
            double _leaderLength = rlProperties.Scale * rlProperties.LeaderLength;
            double _landingDistance = rlProperties.Scale * rlProperties.LandingDistance;
            double _landingGap = rlProperties.Scale * rlProperties.LandingGap;
            double _leaderVerticalAttachement = rlProperties.LeaderVerticalAttachement;



            // The leader is always computed because the Align orientation reads its first segment,
            // but it is only added to the block when HasLeader is set.
            Polyline _polyline = CreateLeader(ArrowRef.Position, mText, _leaderOffset,rlProperties.IsLeaderPerpendicular,rlProperties.HasLeaderFixLength, _leaderLength, _landingDistance,
                                              rlProperties.LeaderAttachement,_landingGap,_leaderVerticalAttachement);
            if (rlProperties.HasLeader)
            {
                btrec.AppendEntity(_polyline);
                trans.AddNewlyCreatedDBObject(_polyline, true);
                // The properties are set after the polyline joins the transaction; it is still
                // open for write there, so the changes are kept.
                _polyline.Layer = "0";
                _polyline.Linetype = "CONTINUOUS";
                _polyline.LineWeight = LineWeight.ByLayer;
                _polyline.ColorIndex = (int)(rlProperties.LineColor);
            }


            SetSymbolOrientation(rlProperties, ArrowRef, mText, _polyline);

            // When the text ends up left of the symbol, the line start is pulled to two scaled
            // text heights left of the text location. Example: Location.X -8 with TextSize 2.5 and
            // Scale 1 gives a start at x -13.
            if (mText.Location.X < 0)
            {
                lineH.StartPoint = new Point3d(mText.Location.X - 2*rlProperties.TextSize*rlProperties.Scale, 0, 0);
            }
            
        }
        catch
        {
        }
    }

    /// <summary>
    /// Uses the caller's top transaction like GeneratePreviewBTR. The exception thrown below is
    /// inside the try, so it is caught here and callers see only the alert.
    /// </summary>
    public static void DeletePreviewBTR()
    {
        try
        {
        Database db = HostApplicationServices.WorkingDatabase;
        Transaction trans = db.TransactionManager.TopTransaction;

        if (trans == null)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No transaction DeletePreviewBTR");
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
        }

        {
            BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);
            if (blockTable.Has("$RLPREVIEW$"))
            {
                BlockTableRecord blockRecordPreview = (BlockTableRecord)trans.GetObject(blockTable["$RLPREVIEW$"], OpenMode.ForWrite);
                blockRecordPreview.Erase();
            }
        }
        }
        catch
        {
        }

    }

    #endregion


    #region Level Formating
    /// <summary>
    /// Formats a sample level of 123.123456789 times TextScaleValueFactor plus BaseLevel, so the
    /// preview shows the chosen unit, precision, separator, prefix and suffix without a real
    /// elevation. UnitFormat 0, 2, 3 and 4 go through Converter as architectural, engineering,
    /// fractional and imperial, the last two also stacked. 1 uses a .NET format string. Any other
    /// value leaves the text empty, which the no-digit test then treats as zero.
    /// </summary>
    private static string GetFormatedText(RLsettings.RLProperties rlProperties)
    {
        int unitFormat = rlProperties.UnitFormat;
        int precision = rlProperties.Precision;

        // formats the value into {0:0.000} with precision 3. 
        //With precision 0 formats the value into {0:0}
        string formater = "{0:0.";

        string strLevelValue = "";

        //Fake level text first for formating purpose only
        double fakeLvl = 123.123456789;
        double levelTextValue = fakeLvl * rlProperties.TextScaleValueFactor;
        double offsetAppliedLevel = rlProperties.BaseLevel + levelTextValue;

        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        int dimZin = db.Dimzin;
        // DIMZIN is changed on the active document's database while formatting and restored on
        // both the success and the failure path.
        db.Dimzin = 1;

        try
        {

            if (unitFormat == 0)
            {
                strLevelValue = Converter.DistanceToString((double)offsetAppliedLevel, DistanceUnitFormat.Architectural, precision);
            }
            else if (unitFormat == 2)
            {
                strLevelValue = Converter.DistanceToString((double)offsetAppliedLevel, DistanceUnitFormat.Engineering, precision);
            }
            else if (unitFormat == 3)
            {
                strLevelValue = Converter.DistanceToString((double)offsetAppliedLevel, DistanceUnitFormat.Fractional, precision);
                strLevelValue = StackFraction(strLevelValue, rlProperties.FractionFormat);
            }
            else if (unitFormat == 4)
            {
                strLevelValue = Converter.DistanceToString((double)offsetAppliedLevel, DistanceUnitFormat.Imperial, precision);
                strLevelValue = StackFraction(strLevelValue, rlProperties.FractionFormat);
            }

            if (unitFormat == 1)
            {
                if (rlProperties.Precision == 0)
                {
                    formater = "{0:0}";
                }
                else
                {
                    // Builds one '0' per digit of precision. Example: precision 3 gives
                    // "{0:0.000}", so a base of 0 and a factor of 1 produce "123.123", which
                    // becomes "123,123" when DecimalSeparator is ",".
                    for (int px = 0; px < rlProperties.Precision; px++)
                    {
                        formater = formater + "0";
                    }
                    formater = formater + "}";
                }

                string leveltext = "";
                leveltext = String.Format(formater, offsetAppliedLevel);
                strLevelValue = leveltext.Replace(".", rlProperties.DecimalSeparator);

            }

            
            // A string with no digit from 1 to 9 counts as zero even if the value is not exactly
            // zero. Example: -0.0001 at precision 3 formats as "-0.000" and gets SymbolForZero.
            // Negative values get no sign symbol because the formatted text already carries the
            // minus.
            if (!strLevelValue.Contains("1") && !strLevelValue.Contains("2") && !strLevelValue.Contains("3") && !strLevelValue.Contains("4") && !strLevelValue.Contains("5") 
                && !strLevelValue.Contains("6")&& !strLevelValue.Contains("7")&& !strLevelValue.Contains("8")&& !strLevelValue.Contains("9"))
            {
                strLevelValue = rlProperties.TextPreffix + rlProperties.SymbolForZero + strLevelValue + rlProperties.TextSuffix;
            }
            else if (System.Convert.ToDouble(offsetAppliedLevel) > 0)
            {
                strLevelValue = rlProperties.TextPreffix + rlProperties.SymbolForPositive + strLevelValue + rlProperties.TextSuffix;
            }
            else if (System.Convert.ToDouble(offsetAppliedLevel) < 0)
            {
                strLevelValue = rlProperties.TextPreffix + strLevelValue + rlProperties.TextSuffix;
            }


            db.Dimzin = dimZin;
            //added to force single line formating in MText
            strLevelValue = "\\A0;" + strLevelValue;
            return strLevelValue;


        }
        catch
        {
            // On any failure the label is a plain "0" with no prefix, suffix or alignment code.
            db.Dimzin = dimZin;
            return "0";
        }

    }

    //0 = Stacked/ diagonal /
    //1 = Stacked #
    //2 = Not stacked
    private static string StackFraction(string levelValue, int formatting)
    {
        // Takes the last space-separated token containing "/", strips its inch marks, wraps it in
        // an MText stack code with height factor 1 followed by an inch mark, replaces every
        // occurrence of that token and then removes all spaces. Example: 1'-2 3/8" becomes 1'-2
        // directly followed by the stacked 3/8 and the inch mark.
        string newLevelValue = "";
        string fraction = "";
        string fraction2 = "";


        try
        {
            foreach (string textSplit in levelValue.Split(' '))
            {
                if (textSplit.Contains("/"))
                {
                    fraction = textSplit;
                }
            }
            // Values without a fraction, such as whole inches, are returned unchanged.
            if (fraction == "")
            {
                return levelValue;
            }
            fraction2 = fraction.Replace("\"", String.Empty);


            if (formatting == 0)
            {
                fraction2 = "{\\H1.000000x;\\S" + fraction2 + ";\"";
            }
            else if (formatting == 1)
            {
                fraction2 = fraction2.Replace("/", "#");
                fraction2 = "{\\H1.000000x;\\S" + fraction2 + ";\"";
            } 
            else if(formatting == 2)
            {
                // The not-stacked option keeps Converter's original text, spaces and inch mark
                // included.
                return levelValue;
            }

            newLevelValue = levelValue.Replace(fraction, fraction2);
            newLevelValue = newLevelValue.Replace(" ", string.Empty);
            return newLevelValue;

        }
        catch
        {
            return levelValue;
        }
    }


    /// <summary>
    /// Places the text's Location relative to the line end, pulled back by the scaled LineExtend
    /// and TextXoffset and raised by TextYoffset. Example: line end x 1, LineExtend 1 and Xoffset
    /// 0.5 give Location.X -0.5. Exceptions leave the text where it was.
    /// </summary>
    private static void SetTextPosition(RLsettings.RLProperties rlProperties, Line _line, MText mText)
    {
        double lineLenght = _line.EndPoint.X - _line.StartPoint.X;

        double textX_Offset = rlProperties.TextXoffset * rlProperties.Scale;
        double textY_Offset = rlProperties.TextYoffset * rlProperties.Scale;
        double lineExtend = rlProperties.LineExtend * rlProperties.Scale;

        try
        {

            if (rlProperties.HasSymbol)
            {
                mText.Location = new Point3d(_line.EndPoint.X - lineExtend - textX_Offset, _line.EndPoint.Y + textY_Offset, 0);
            }
            else
            {
                // Without a symbol the text is moved left by its full measured width as well.
                Extents3d ext = mText.GeometricExtents;
                double _width = System.Math.Abs(ext.MaxPoint.X - ext.MinPoint.X); // abs() because could be different sign

                mText.Location = new Point3d(_line.EndPoint.X - lineExtend - (textX_Offset + _width), _line.EndPoint.Y + textY_Offset, 0);
            }
        }
        catch
        {
        }
    }



    #endregion


    #region Polyline and Symbol Creation
    /// <summary>
    /// Draws a triangle with its tip at the origin and its base from (-3,3) to (3,3), so the
    /// insertion point is the tip that touches the level line. Color index 0 is ByBlock, so the
    /// triangle takes the reference's color, which AddLevelSample sets from LineColor.
    /// </summary>
    private static void CreateTriaSymbol(Transaction trans)
    {
        Database db = HostApplicationServices.WorkingDatabase;
        try
        {
            BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);
            BlockTableRecord symUps = new BlockTableRecord();
            symUps.Name = "_RLTRIA";
            // The record joins the block table and the transaction before its lines are appended.
            ObjectId ID = bt.Add(symUps);
            trans.AddNewlyCreatedDBObject(symUps, true);

            Line line1 = new Line(new Point3d(0, 0, 0), new Point3d(3, 3, 0));
            Line line2 = new Line(new Point3d(3, 3, 0), new Point3d(-3, 3, 0));
            Line line3 = new Line(new Point3d(-3, 3, 0), new Point3d(0, 0, 0));
            symUps.AppendEntity(line1);
            symUps.AppendEntity(line2);
            symUps.AppendEntity(line3);

            line1.Layer = "0";
            line2.Layer = "0";
            line3.Layer = "0";

            line1.Linetype = "CONTINUOUS";
            line2.Linetype = "CONTINUOUS";
            line3.Linetype = "CONTINUOUS";


            line1.LineWeight = LineWeight.ByLayer;
            line2.LineWeight = LineWeight.ByLayer;
            line3.LineWeight = LineWeight.ByLayer;

            line1.ColorIndex = (int)(0);
            line2.ColorIndex = (int)(0);
            line3.ColorIndex = (int)(0);

            trans.AddNewlyCreatedDBObject(line1, true);
            trans.AddNewlyCreatedDBObject(line2, true);
            trans.AddNewlyCreatedDBObject(line3, true);
        }
        catch
        {
        }
    }


    /// <summary>
    /// Returns an unsaved three-vertex polyline: pt1 at the symbol, pt2 as the knee next to the
    /// text and pt3 as the end of the landing. When not perpendicular, the knee sits
    /// landingDistance plus landingGap before Location.X if the text is right of the symbol, or
    /// that far beyond Location.X plus the text width if it is left.
    /// </summary>
    private static Polyline CreateLeader(Point3d startPoint, MText mText, double textOffset,bool isPerpendicular,bool hasFixLength, double _leaderLength,double landingDistance,
                                          int textAttachement, double landingGap, double textVerticalAttachement)
    {

        Point2d pt1 = new Point2d(startPoint.X, startPoint.Y);
        
        Extents3d ext = mText.GeometricExtents;
        double _width = System.Math.Abs(ext.MaxPoint.X - ext.MinPoint.X);
        double _height = System.Math.Abs(ext.MaxPoint.Y - ext.MinPoint.Y);
        
        double pt2_X;

        if (isPerpendicular)
        {
            // A perpendicular leader puts the knee directly above or below the symbol.
            pt2_X = startPoint.X;
        }
        else
        {
            if (mText.Location.X >= startPoint.X)
            {
                pt2_X = mText.Location.X - landingDistance - landingGap;
            }
            else
            {
                pt2_X = mText.Location.X + _width + landingDistance + landingGap; ;
            }
        }

        double pt2_Y = 0;

        // Zero attaches the knee textOffset below the text location; any other value raises it by
        // how much taller the text is than its single-line form.
        if (textVerticalAttachement == 0)
        {
            pt2_Y = mText.Location.Y - textOffset;
        }
        else
        {
            // The paragraph breaks are removed only to measure the single-line height and then
            // restored. Example: a two-line height of 7 against a single-line height of 3 gives a
            // shift of 4.
            string oldText = mText.Contents;
            string newText1 = oldText.Replace("\\P","");

            mText.Contents = newText1;

            Extents3d ext2 = mText.GeometricExtents;
            double _height2 = System.Math.Abs(ext2.MaxPoint.Y - ext2.MinPoint.Y);

            double vert_shift = System.Math.Abs(_height - _height2);

            pt2_Y = mText.Location.Y - textOffset + vert_shift;

            mText.Contents = oldText;
        }


        Point2d pt2 = new Point2d(pt2_X, pt2_Y);



        Point2d pt3 = new Point2d();

        
        // A fixed length always extends the landing toward +X from the knee, whichever side the
        // text is on.
        if (hasFixLength)
        {
            pt3 = new Point2d(pt2.X + _leaderLength, pt2.Y);
        }
        else
        {
            if (mText.Location.X >= startPoint.X)
            {
                // Attachment 0 ends the landing at the gap before the near text edge; any other
                // value runs it to the far edge of the text.
                if (textAttachement == 0)
                {
                    pt3 = new Point2d(mText.Location.X - landingGap, pt2.Y);
                }
                else
                {
                    pt3 = new Point2d(mText.Location.X + _width, pt2.Y);
                }
            }
            else
            {
                if (textAttachement == 0)
                {
                    pt3 = new Point2d(mText.Location.X + _width + landingGap, pt2.Y);
                }
                else
                {
                    pt3 = new Point2d(mText.Location.X, pt2.Y);
                }
            }
        }


        // Vertex order matters: SetSymbolOrientation aims the symbol along the segment from vertex
        // 0 to vertex 1.
        Polyline pl = new Polyline();
        pl.AddVertexAt(0, pt1, 0, 0, 0);
        pl.AddVertexAt(1, pt2, 0, 0, 0);
        pl.AddVertexAt(2, pt3, 0, 0, 0);
        return pl;
    }


    /// <summary>
    /// Mode 0 fixes rotation at zero and sets the scale signs from both mirror flags. Mode 1 flips
    /// vertically when the text sits below the symbol, keeping horizontal mirroring. Mode 2 clears
    /// mirroring and rotates the symbol along the leader's first segment. Any other mode leaves the
    /// symbol as created.
    /// </summary>
    private static void SetSymbolOrientation(RLsettings.RLProperties rlProperties, BlockReference symbolRef, MText mText, Polyline _polyline)
    {
        Scale3d scale;

        //EXTERNAL up direction 'Fixed Up'
        if (rlProperties.SymbolOrientation == 0)
        {
            symbolRef.Rotation = 0;
            scale = symbolRef.ScaleFactors;

            // The four flag combinations are mutually exclusive, so exactly one of these blocks
            // sets the scale.
            if (!rlProperties.IsSymbolHorizontallyMirrored && !rlProperties.IsSymbolVerticallyMirrored)
            {
                scale = new Scale3d(System.Math.Abs(scale.X), System.Math.Abs(scale.Y), scale.Z);
            }

            if (rlProperties.IsSymbolHorizontallyMirrored && !rlProperties.IsSymbolVerticallyMirrored)
            {
                scale = new Scale3d(System.Math.Abs(scale.X) * -1, System.Math.Abs(scale.Y), scale.Z);
            }

            if (!rlProperties.IsSymbolHorizontallyMirrored && rlProperties.IsSymbolVerticallyMirrored)
            {
                scale = new Scale3d(System.Math.Abs(scale.X), System.Math.Abs(scale.Y) * -1, scale.Z);
            }

            if (rlProperties.IsSymbolHorizontallyMirrored && rlProperties.IsSymbolVerticallyMirrored)
            {
                scale = new Scale3d(System.Math.Abs(scale.X) * -1, System.Math.Abs(scale.Y) * -1, scale.Z);
            }
            symbolRef.ScaleFactors = scale;

        }

        //SMART
        else if (rlProperties.SymbolOrientation == 1)
        {
            symbolRef.Rotation = 0;
            scale = symbolRef.ScaleFactors;

            // Text at or above the symbol keeps a positive Y scale; text below flips it so the
            // symbol faces the text.
            if (mText.Location.Y >= symbolRef.Position.Y)
            {
                if (!rlProperties.IsSymbolHorizontallyMirrored)
                {
                    scale = new Scale3d(System.Math.Abs(scale.X), System.Math.Abs(scale.Y), scale.Z);
                }
                else
                {
                    scale = new Scale3d(System.Math.Abs(scale.X) * -1, System.Math.Abs(scale.Y), scale.Z);
                }
            }
            else
            {
                if (!rlProperties.IsSymbolHorizontallyMirrored)
                {
                    scale = new Scale3d(System.Math.Abs(scale.X), System.Math.Abs(scale.Y) * -1, scale.Z);
                }
                else
                {
                    scale = new Scale3d(System.Math.Abs(scale.X) * -1, System.Math.Abs(scale.Y) * -1, scale.Z);
                }
            }
            symbolRef.ScaleFactors = scale;

        }

        //Align
        else if (rlProperties.SymbolOrientation == 2)
        {
            scale = symbolRef.ScaleFactors;
            scale = new Scale3d(System.Math.Abs(scale.X), System.Math.Abs(scale.Y), scale.Z);
            symbolRef.ScaleFactors = scale;


            Point2d pointRef = _polyline.GetPoint2dAt(0);
            Vector2d vecOrient = pointRef.GetVectorTo(_polyline.GetPoint2dAt(1));

            // Turns the block's +Y axis along the first leader segment. Example: a segment
            // pointing straight up has angle π/2, so the rotation is 0.
            symbolRef.Rotation = vecOrient.Angle - (0.5 * System.Math.PI);
        }
    }

    #endregion
}
