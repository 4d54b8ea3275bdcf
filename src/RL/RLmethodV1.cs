/*
 * Builds and edits RL units inside anonymous AutoCAD blocks. A block reference points at an
 * anonymous block table record whose extension dictionary holds one properties Xrecord. Each unit
 * is a Line, a DBText and a symbol BlockReference inside that record, and each of the three
 * carries an Xrecord with the same integer id. Create makes the record, its reference and a hidden
 * name attribute, and AddRLUnit appends tagged triples. The Set and Get methods scan the record,
 * match entities by tag and id through the IsRL and GetRL Id helpers, and recompute positions and
 * label text from the properties GetRLProperties reads back. World points are converted into block
 * space with the inverse of BlockTransform, and block-space points are converted back when they
 * are returned. Nearly every method runs its own transaction on the working database and turns
 * exceptions into a fallback result (null, -1, the origin or a partly filled collection) instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using rlsettings = RLsettingsV1;


namespace RLmethodV1
{
    /// <summary>
    /// Holds only static members and no fields, so all state lives in the drawing itself: the
    /// anonymous record's properties Xrecord, the hidden attribute on the reference, and the
    /// per-entity id Xrecords. Helpers called from inside another method's transaction start
    /// transactions of their own, which nest inside the caller's. Their changes therefore become
    /// final only when the outermost transaction commits.
    /// </summary>
    public class RLv1
    {

        // created new RLUnit (BTR-container) at drawing database
        public static BlockReference Create(Point3d position, rlsettings.RLProperties rlProperties)
        {

            // Stays null if anything fails. The catch below also returns null, so callers must
            // test the result for null rather than catch exceptions.
            BlockReference rlBref = null;

            try
            {
                Database acCurDb = HostApplicationServices.WorkingDatabase;

                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    // The block table is opened for write because a new record is added to it
                    // here, and CreateTriaSymbol may add another one later in this transaction.
                    BlockTable bt = (BlockTable)tr.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite);

                    // CurrentSpaceId is whichever of model space or a paper space layout is
                    // current, so the new reference is placed there.
                    BlockTableRecord space = (BlockTableRecord)tr.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);

                    BlockTableRecord newBtr = new BlockTableRecord();
                    // Giving the name "*U" makes AutoCAD generate a unique anonymous name when the
                    // record is added. Each call therefore produces a separate record, even when
                    // several are created with identical properties.
                    newBtr.Name = "*U";
                    ObjectId newBtrId = bt.Add(newBtr);

                    // Registers the new record with the transaction. If the transaction is
                    // aborted, the record and everything appended to it are discarded together.
                    tr.AddNewlyCreatedDBObject(newBtr, true);

                    // attribute definiton for BTR
                    AttributeDefinition attDefRLname = CreateAttributeDefinition(tr, acCurDb, newBtr, rlProperties);

                    // write extended RL properties
                    WrightXRecordToBTR(newBtr, rlProperties);

                    // The reference is built only after the attribute definition exists, because
                    // CreateAttributeReference copies its settings from that definition.
                    rlBref = new BlockReference(position, newBtrId);

                    // The reference is appended and registered before its attribute is added,
                    // because AttributeCollection.AppendAttribute requires the owning reference to
                    // be database-resident already.
                    space.AppendEntity(rlBref);
                    tr.AddNewlyCreatedDBObject(rlBref, true);

                    // attribute reference for BASE LINE
                    CreateAttributeReference(tr, attDefRLname, rlBref);

                    // The default triangle block is created once per drawing. CreateTriaSymbol
                    // runs in its own transaction, which nests inside this one, so rolling this
                    // one back also removes the triangle.
                    if(!bt.Has("_RLTRIA"))
                    {
                        CreateTriaSymbol();
                    }


                    // The new entity is commited and closed if everything is OK
                    // Something went wrong and the transaction is aborted, nothing added to the database
                    tr.Commit();
                }

                // The reference is returned after its transaction has ended, so it is closed.
                // Callers that need to change it must open it again through its ObjectId.
                return rlBref;

            }
            catch
            {
                return null;
            }






        }


        // created new Attribute Definiton
        private static AttributeDefinition CreateAttributeDefinition(Transaction trans, Database db, BlockTableRecord newBtr, rlsettings.RLProperties rlProperties)
        {

            
            // The attribute always uses the drawing's Standard text style, independent of the
            // TextStyle stored in the properties.
            ObjectId textstyleId = SymbolUtilityServices.GetTextStyleStandardId(db);
            // The AutoCAD constructor takes position, default text, tag and prompt in that order.
            // The tag is therefore LevelSet, the prompt is LevelSet_Name, and the unit name
            // becomes the stored text. Placing it at the block origin makes the attribute
            // reference land on the reference's insertion point.
            AttributeDefinition attDefRLname = new AttributeDefinition(new Point3d(0, 0, 0), rlProperties.Name, "LevelSet", "LevelSet_Name", textstyleId);
            // Worked numbers: TextSize 2.5 at Scale 100 gives 250 / 10000000 = 0.000025.
            // SetRLProperties applies the same formula when it updates an existing attribute
            // reference, so the two must change together.
            attDefRLname.Height = (rlProperties.TextSize * rlProperties.Scale) / 10000000;
            attDefRLname.Layer = "0";

            // The definition becomes the first entity of the record. Because AttributeDefinition
            // derives from DBText, later scans that test for DBText also meet it.
            newBtr.AppendEntity(attDefRLname);

            trans.AddNewlyCreatedDBObject(attDefRLname, true);

            return attDefRLname;

        } // end of CreateAttributeDefinition


        // created new Attribute Reference
        private static void CreateAttributeReference(Transaction trans, AttributeDefinition attDefRLname, BlockReference bref)
        {

            AttributeReference attReferenceRLname = new AttributeReference();
            // SetAttributeFromBlock copies the definition's text, style and height. It also
            // transforms the definition's block-space position by the reference's BlockTransform,
            // so the attribute sits at the reference's insertion point whatever its scale or
            // rotation.
            attReferenceRLname.SetAttributeFromBlock(attDefRLname, bref.BlockTransform);

            // The attribute is appended to the reference before it is registered with the
            // transaction, so the reference owns it when it becomes database-resident.
            bref.AttributeCollection.AppendAttribute(attReferenceRLname);
            trans.AddNewlyCreatedDBObject(attReferenceRLname, true);
            // The name is kept as attribute text but not displayed. GetRLProperties reads it back
            // into Name, and SetRLProperties rewrites it.
            attReferenceRLname.Invisible = true;

        } // end of CreateAttributeReference


        // writing extended properties to BTR record
        private static void WrightXRecordToBTR(BlockTableRecord newBtr, rlsettings.RLProperties rlProperties)
        {
            // Opens its own transaction, which nests inside the caller's when called from Create,
            // SetRLProperties or BTRDeepClone. The Xrecord therefore becomes final only when that
            // outer transaction commits.
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    // The order of the values below fixes the indices that GetRLProperties reads:
                    // 0 BaseLevel, 1 Scale, 2 TextSize, 3 TextXoffset, 4 TextYoffset, 5 prefix, 6
                    // suffix, 7 TextScaleValueFactor, 8 Precision, 9 TextColor, 10 TextStyle, 11
                    // SymbolForPositive, 12 SymbolForZero, 13 LineExtend, 14 LineColor, 15
                    // HasSymbol, 16 SymbolName, 17 DecimalSeparator. Adding or reordering a value
                    // here requires the same change there.
                    Xrecord textInfoXrec = new Xrecord();
                    ResultBuffer Data = new ResultBuffer();
                    Data.Add(new TypedValue((int)DxfCode.Real, rlProperties.BaseLevel));
                    Data.Add(new TypedValue((int)DxfCode.Real, rlProperties.Scale));
                    Data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextSize));
                    Data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextXoffset));
                    Data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextYoffset));
                    Data.Add(new TypedValue((int)DxfCode.Text, rlProperties.TextPreffix));
                    Data.Add(new TypedValue((int)DxfCode.Text, rlProperties.TextSuffix));
                    Data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextScaleValueFactor));
                    Data.Add(new TypedValue((int)DxfCode.Int32, rlProperties.Precision));
                    // Stored under the Color group code and read back at index 9 with a cast to
                    // short, so the value must come back as a short.
                    Data.Add(new TypedValue((int)DxfCode.Color, rlProperties.TextColor));
                    Data.Add(new TypedValue((int)DxfCode.Text, rlProperties.TextStyle));
                    Data.Add(new TypedValue((int)DxfCode.Text, rlProperties.SymbolForPositive));
                    Data.Add(new TypedValue((int)DxfCode.Text, rlProperties.SymbolForZero));
                    Data.Add(new TypedValue((int)DxfCode.Real, rlProperties.LineExtend));
                    Data.Add(new TypedValue((int)DxfCode.Color, rlProperties.LineColor));
                    // Read back at index 15 through Convert.ToInt32, where zero means false and
                    // any other number means true.
                    Data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.HasSymbol));
                    Data.Add(new TypedValue((int)DxfCode.Text, rlProperties.SymbolName));
                    Data.Add(new TypedValue((int) DxfCode.Text, rlProperties.DecimalSeparator));
                    textInfoXrec.Data = Data;

                    // The extension dictionary is created only when absent, which requires the
                    // record to be open for write. Create and BTRDeepClone pass new records, and
                    // SetRLProperties upgrades its record before calling.
                    if (newBtr.ExtensionDictionary == ObjectId.Null)
                        newBtr.CreateExtensionDictionary();

                    DBDictionary extDic = (DBDictionary)trans.GetObject(newBtr.ExtensionDictionary, OpenMode.ForWrite, false);

                    // Removing any earlier entry before SetAt leaves exactly one properties
                    // Xrecord under this key, so repeated calls from SetRLProperties replace the
                    // stored values.
                    if (extDic.Contains("MIBEVO-RL"))
                    {
                        extDic.Remove("MIBEVO-RL");
                    }

                    extDic.SetAt("MIBEVO-RL", textInfoXrec);
                    // Registered after SetAt, once the dictionary owns the Xrecord.
                    trans.AddNewlyCreatedDBObject(textInfoXrec, true);


                    trans.Commit();

                }

            }
            catch
            {

            }



        } // end of WrightXRecordToBTR




        // return RLUnitComponents row (line, text, symbol..) into the 1 dynamic RL block
        public static rlsettings.RLUnitComponents AddRLUnit(BlockReference bref, Point3d basePoint, double lenght)
        {
            Line newRLLine = new Line();
            rlsettings.RLUnitComponents rlUnit = null;
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Opened for write because the line, text and symbol of the new unit are
                    // appended to this record.
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForWrite);

                    // nova definicia bazoveho bodu vztahujuceho sa k bloku (nie k wcs)
                    basePoint = basePoint.TransformBy(bref.BlockTransform.Inverse());

                    // gets RLProperties
                    rlsettings.RLProperties rlProperties = GetRLProperties(bref);
                    // GetRLProperties returns null only when an exception escapes it. A record
                    // without a properties Xrecord still yields an object with default values, and
                    // the unit is then built from those defaults.
                    if(rlProperties == null)
                    {
                        newRLLine.Dispose();
                        return null;
                    }
                    // The extension that the line runs past the symbol point. For example,
                    // LineExtend 1.5 at Scale 100 gives 150 drawing units.
                    double xr1 = rlProperties.LineExtend * rlProperties.Scale;

                    // detection direcion level line
                    if(lenght > 0)
                    {
                        // A right-running unit. With basePoint X 0, lenght 1000 and extension 150,
                        // the end lands at X 1150, and the symbol is placed back at X 1000 later
                        // in this method.
                        newRLLine = new Line(basePoint, new Point3d(basePoint.X + lenght + xr1, basePoint.Y, basePoint.Z));
                    } else
                    {
                        // Zero or negative lengths take this branch. For example, lenght -1000
                        // gives an end at X -1150, and lenght 0 gives a left-running line of
                        // length 150.
                        newRLLine = new Line(basePoint, new Point3d(basePoint.X + lenght - xr1, basePoint.Y, basePoint.Z));
                    }

                    // definition RL Line properties
                    newRLLine.Layer = "0";
                    // The line is put on layer 0 with a continuous linetype and a ByLayer weight,
                    // so only its color comes from the properties.
                    newRLLine.Linetype = "CONTINUOUS";
                    newRLLine.LineWeight = LineWeight.ByLayer;
                    newRLLine.ColorIndex = rlProperties.LineColor;
                    // The line must be database-resident before CreateExtensionDictionary is
                    // called on it further down.
                    btr.AppendEntity(newRLLine);
                    trans.AddNewlyCreatedDBObject(newRLLine, true);

                    // IDENTIFY RL LINE WITH ID NUMBER
                    int lastRLid = GetRLlastID(bref);
                    // GetRLlastID returns 0 for a record without units and -1 only when its own
                    // lookup fails. The unit is abandoned in that case, and because this
                    // transaction then ends without commit, the appended line is rolled back.
                    if(lastRLid == -1)
                    {
                        newRLLine.Dispose();
                        return null;
                    }

                    Xrecord xlineInfoXrec = new Xrecord();
                    // The new id is the current maximum plus one, so the first unit gets 1. Gaps
                    // left by removed units are not filled, but removing the unit with the highest
                    // id lets that id be handed out again.
                    xlineInfoXrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, lastRLid + 1));
                    // The line has no dictionary yet, so one is created unconditionally. The tag
                    // entry is what IsRLLine and GetRLLineId look for.
                    newRLLine.CreateExtensionDictionary();
                    DBDictionary extDicRLline = (DBDictionary)trans.GetObject(newRLLine.ExtensionDictionary, OpenMode.ForWrite, false);
                    extDicRLline.SetAt("MIBEVO-RLLine", xlineInfoXrec);
                    trans.AddNewlyCreatedDBObject(xlineInfoXrec, true);

                    // create new RL-text
                    DBText RLText = new DBText();
                    // Text height in drawing units, for example TextSize 2.5 at Scale 100 gives
                    // 250. This differs from the attribute height formula used in
                    // CreateAttributeDefinition.
                    RLText.Height = rlProperties.TextSize * rlProperties.Scale;
                    // The label's value depends on the line's end Y, which equals the base point's
                    // Y here.
                    RLText.TextString = GetRLLineFormatedValue(rlProperties, newRLLine);
                    RLText.Layer = "0";
                    RLText.Linetype = "CONTINUOUS";
                    RLText.LineWeight = LineWeight.ByLayer;
                    RLText.ColorIndex = rlProperties.TextColor;
                    // The named style is used when the drawing has it, and STANDARD otherwise. The
                    // style's width factor and obliquing angle are copied onto the text explicitly
                    // so that it matches the chosen style.
                    TextStyleTable table = (TextStyleTable)trans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead, false);
                    if(table.Has(rlProperties.TextStyle))
                    {
                        TextStyleTableRecord textStyleRec = (TextStyleTableRecord)trans.GetObject(table[rlProperties.TextStyle], OpenMode.ForRead, false);
                        RLText.TextStyleId = textStyleRec.Id;
                        RLText.WidthFactor = textStyleRec.XScale;
                        RLText.Oblique = textStyleRec.ObliquingAngle;
                    }
                    else
                    {
                        TextStyleTableRecord textStyleRec = (TextStyleTableRecord)trans.GetObject(table["STANDARD"], OpenMode.ForRead, false);
                        RLText.TextStyleId = textStyleRec.Id;
                        RLText.WidthFactor = textStyleRec.XScale;
                        RLText.Oblique = textStyleRec.ObliquingAngle;
                    }
                    // Positions the text before it is appended. The text has no extension
                    // dictionary yet, so SetRLTextHome only moves it here, and the home flag is
                    // written separately below.
                    SetRLTextHome(rlProperties, newRLLine, RLText);
                    btr.AppendEntity(RLText);
                    trans.AddNewlyCreatedDBObject(RLText, true);
                    // IDENTIFY RL TEXT WITH ID NUMBER
                    Xrecord xTextInfoXrec = new Xrecord();
                    ResultBuffer data = new ResultBuffer();
                    data.Add(new TypedValue((int)DxfCode.Int32, lastRLid + 1));
                    data.Add(new TypedValue((int)DxfCode.Bool, true));
                    xTextInfoXrec.Data = data;
                    RLText.CreateExtensionDictionary();
                    DBDictionary extDicRLtext = (DBDictionary)trans.GetObject(RLText.ExtensionDictionary, OpenMode.ForWrite, false);
                    extDicRLtext.SetAt("MIBEVO-RLText", xTextInfoXrec);
                    trans.AddNewlyCreatedDBObject(xTextInfoXrec, true);


                    //ADD(INSERT) RLSYMBOL (TRIANGLE)

                    BlockTable bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite);
                    BlockTableRecord symbolBTR = null;

                    // Uses the block named in the properties when the drawing has one. Otherwise
                    // it falls back to the triangle block and creates it first if needed, inside a
                    // nested transaction whose result is visible through the same block table.
                    if(bt.Has(rlProperties.SymbolName))
                    {
                         symbolBTR = (BlockTableRecord)trans.GetObject(bt[rlProperties.SymbolName], OpenMode.ForRead);

                    } else
                    {
                        if(!bt.Has("_RLTRIA"))
                        {
                            CreateTriaSymbol();
                        }
                        symbolBTR = (BlockTableRecord)trans.GetObject(bt["_RLTRIA"], OpenMode.ForRead);
                    }

                    // The symbol is built at the origin and then moved by SetRLSymbolHome to the
                    // line end minus the extension. In the 1000/150 example, it ends up at X 1000,
                    // exactly base plus lenght.
                    Point3d newSymbolPoint = new Point3d(0, 0, 0);

                    BlockReference symbolReference = new BlockReference(newSymbolPoint, symbolBTR.Id);
                    // nova pozicia symbolu
                    SetRLSymbolHome(rlProperties, newRLLine, symbolReference);

                    // Uniform scale equal to Scale. The triangle block, 6 units wide and 3 units
                    // tall, then becomes 600 by 300 at Scale 100. The X and Y signs of this scale
                    // later encode mirroring and flipping.
                    Scale3d blockScale = new Scale3d(rlProperties.Scale);
                    symbolReference.ScaleFactors = blockScale;

                    symbolReference.Layer = "0";
                    symbolReference.ColorIndex = rlProperties.LineColor;

                    // A hidden symbol is still appended and tagged, because GetRLUnitLength,
                    // GetAllRLUnitsIdAndLineEnd and the symbol up or mirrored methods read the
                    // symbol's position and scale.
                    if(!rlProperties.HasSymbol)
                        symbolReference.Visible = false;

                    btr.AppendEntity(symbolReference);
                    trans.AddNewlyCreatedDBObject(symbolReference, true);

                    // IDENTIFY RL Symbol WITH ID
                    Xrecord symbolInfoXrec = new Xrecord();
                    symbolInfoXrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, lastRLid + 1));
                    symbolReference.CreateExtensionDictionary();
                    DBDictionary extDicRLSymbol = (DBDictionary)trans.GetObject(symbolReference.ExtensionDictionary, OpenMode.ForWrite, false);
                    extDicRLSymbol.SetAt("MIBEVO-RLSymbol", symbolInfoXrec);
                    trans.AddNewlyCreatedDBObject(symbolInfoXrec, true);


                    // return rlUnitComponent

                    rlUnit = new rlsettings.RLUnitComponents(newRLLine, RLText, symbolReference, lastRLid + 1);
                    
                    trans.Commit();


                }

                return rlUnit;
            }
            catch
            {
                return null;
            }


        }// end of AddRLUnit




        /// <summary>
        /// Erases every line, text and symbol in the record whose tag carries RLUnitId. If several
        /// entities share the id, all of them are erased, and an id that matches nothing leaves the
        /// record unchanged while the transaction still commits.
        /// </summary>
        public static void RemoveRLUnit(int RLUnitId, BlockReference bref)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;


            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        // Each entity is opened for write because any of them may be erased.
                        // IsRLLine and the other helpers each start a nested transaction, so every
                        // entity costs about two extra transactions during the scan.
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                        // identifying Line by ID
                        if(entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                if (GetRLLineId((Line)entity) == RLUnitId)
                                {
                                    entity.Erase();
                                }
                            }
                        } else if (entity is DBText)
                        {
                            // identifying Text by ID
                            if (IsRLText((DBText)entity))
                            {
                                if (GetRLTextId((DBText)entity) == RLUnitId)
                                {
                                    entity.Erase();
                                }
                            }
                        } else if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                                {
                                    entity.Erase();
                                }
                            }
                        }


                    }

                    trans.Commit();
                }
            }
            catch
            {

            }



        } // end of RemoveRLUnit



        /// <summary>
        /// Recomputes the text's home position for one unit and marks it as home. Its placement
        /// formulas are the same as in the private SetRLTextHome(properties, line, text), so a
        /// change to one must be mirrored in the other.
        /// </summary>
        public static void SetRLTextHome(int RLUnitId, BlockReference bref)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;


            try
            {

                Line _line = null;
                DBText dbText = null;

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        // Opened for write because the matching text is moved. If several entities
                        // share the id, the last one matched in record order is used.
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                        // identifying Line by ID
                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                if (GetRLLineId((Line)entity) == RLUnitId)
                                {
                                    _line = (Line)entity;
                                }
                            }
                        }
                        else if (entity is DBText)
                        {
                            // identifying Text by ID
                            if (IsRLText((DBText)entity))
                            {
                                if (GetRLTextId((DBText)entity) == RLUnitId)
                                {
                                    dbText = (DBText)entity;
                                }
                            }
                        }
                    }


                    rlsettings.RLProperties rlProperties = GetRLProperties(bref);
                    if(rlProperties == null)
                    {
                        _line.Dispose();
                        dbText.Dispose();
                        return;
                    }

                    // Only the sign matters here: positive means the line runs right from its
                    // start point, and zero or negative means it runs left.
                    double lineLength = _line.EndPoint.X - _line.StartPoint.X;

                    // The offsets are in drawing units. For example, TextXoffset 0.5, TextYoffset
                    // 0.3 and LineExtend 1.5 at Scale 100 give 50, 30 and 150.
                    double xr1 = rlProperties.TextXoffset * rlProperties.Scale;
                    double xr2 = rlProperties.TextYoffset * rlProperties.Scale;
                    double xr3 = rlProperties.LineExtend * rlProperties.Scale;


                    if(rlProperties.HasSymbol)
                    {
                        if (lineLength > 0)
                        {
                            // With a visible symbol, a right line ending at X 1150 puts the text
                            // at 1150 - 150 - 50 = 950, with Y equal to the line's Y plus 30. A
                            // left line ending at -1150 puts it at -1150 + 150 - 50 = -1050.
                            dbText.Position = new Point3d(_line.EndPoint.X - xr3 - xr1, _line.EndPoint.Y + xr2, 0);
                        }
                        else
                        {
                            dbText.Position = new Point3d(_line.EndPoint.X + xr3 - xr1, _line.EndPoint.Y + xr2, 0);
                        }

                    } else
                    {
                        // calculation text XOffset for right side left alignement
                        Extents3d textExtends = dbText.GeometricExtents;
                        // Without a symbol, the text's measured width is subtracted as well, so
                        // its right edge stops before the line end. For example, a width of 400 on
                        // the right line gives 1150 - 150 - (50 + 400) = 550.
                        double textLength = Math.Abs(textExtends.MaxPoint.X - textExtends.MinPoint.X);

                        // had to add textLength because of left alignement (to hide text under line when is HasSymbol false)
                        if (lineLength > 0)
                        {
                            dbText.Position = new Point3d(_line.EndPoint.X - xr3 - (xr1 + textLength), _line.EndPoint.Y + xr2, 0);
                        }
                        else
                        {
                            // On a left-running line without a symbol, the text starts to the
                            // right of the symbol point: -1150 + 150 + 50 = -950.
                            dbText.Position = new Point3d(_line.EndPoint.X + xr3 + xr1, _line.EndPoint.Y + xr2, 0);
                        }
                    }


                    // set Xrecord -> OCS for text
                    if (dbText.ExtensionDictionary != ObjectId.Null)
                    {
                        // Rebuilds the tag so that the id at index 0 is kept and the home flag at
                        // index 1 becomes true. A text without the tag is still moved, but no flag
                        // is written for it.
                        DBDictionary extDic = (DBDictionary)trans.GetObject(dbText.ExtensionDictionary, OpenMode.ForWrite, false);

                        if (extDic.Contains("MIBEVO-RLText"))
                        {
                            Xrecord newResult = (Xrecord)trans.GetObject(extDic.GetAt("MIBEVO-RLText"), OpenMode.ForWrite, false);

                            ResultBuffer bufRes = newResult.Data;

                            ResultBuffer newValues = new ResultBuffer();

                            newValues.Add(bufRes.AsArray()[0]);

                            newValues.Add(new TypedValue((int)DxfCode.Bool, true));

                            newResult.Data = newValues;

                        }
                    }
                    trans.Commit();
                }


                _line.Dispose();
                dbText.Dispose();

            }
            catch
            {

            }




        } // end of SetRLTextHome



        // base point per block
        public static void SetRLUnitBasePoint(int RLUnitId, BlockReference bref, Point3d newPoint)
        {

            // Moves one unit's start point to a world point, keeping its symbol point, and updates
            // the label. The line, text and symbol of the unit must all exist, because they are
            // used without null checks.
            try
            {

                Database acCurDb = HostApplicationServices.WorkingDatabase;

                Line _line = null;
                DBText dbText = null;
                BlockReference symbolRef = null;

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        // Opened for write because the line, text and symbol of the matching unit
                        // are all changed below.
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                        // identifying Line by ID
                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                if (GetRLLineId((Line)entity) == RLUnitId)
                                {
                                    _line = (Line)entity;
                                }
                            }
                        }
                        else if (entity is DBText)
                        {
                            // identifying Text by ID
                            if (IsRLText((DBText)entity))
                            {
                                if (GetRLTextId((DBText)entity) == RLUnitId)
                                {
                                    dbText = (DBText)entity;
                                }
                            }
                        }
                        else if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                                {
                                    symbolRef = (BlockReference)entity;
                                }
                            }
                        }
                    }


                    // nova definicia bazoveho bodu vztahujuceho sa k bloku (nie k wcs)

                    Matrix3d blockTransformationMatrix = bref.BlockTransform;
                    // Converts the picked world point into block space, so the arithmetic below
                    // matches the coordinates of the entities inside the record.
                    newPoint = newPoint.TransformBy(blockTransformationMatrix.Inverse());


                    double lineLength = _line.EndPoint.X - _line.StartPoint.X;
                    string lineDirection = "";
                    if (lineLength > 0)
                    {
                        lineDirection = "RIGHT";
                    }
                    else
                    {
                        lineDirection = "LEFT";
                    }

                    // The new direction is measured from the unchanged end X. For example, with
                    // the end at X 1150 and a new start at X 1200, the result is -50, which means
                    // LEFT.
                    double newLineLenght = _line.EndPoint.X - newPoint.X;
                    string newLineDirection = "";
                    if (newLineLenght > 0)
                    {
                        newLineDirection = "RIGHT";
                    }
                    else
                    {
                        newLineDirection = "LEFT";
                    }



                    rlsettings.RLProperties rlProperties = GetRLProperties(bref);
                    if(rlProperties == null)
                    {
                        _line.Dispose();
                        dbText.Dispose();
                        symbolRef.Dispose();
                        return;
                    }


                    // tu Y je take iste ako v BasePoint
                    double vertLenghtDifference = newPoint.Y - _line.StartPoint.Y;
                    _line.StartPoint = newPoint;

                    // if line direction not change just EndPoin Y coordinate will be equal to new StartPoint Y coordinate
                    if (newLineDirection == lineDirection)
                    {
                        // When the direction is kept, the end X stays where it is and only its Y
                        // follows the new start, so the line stays horizontal.
                        _line.EndPoint = new Point3d(_line.EndPoint.X, _line.StartPoint.Y, 0);
                    }
                    else
                    {
                        // When the direction flips, the end moves by twice the extension so that
                        // the symbol point stays in place. For example, a right line with its end
                        // at 1150 and symbol at 1000 gets a new start at 1200 and its end at 1150
                        // - 300 = 850, leaving the symbol point at 850 + 150 = 1000.
                        double extend = rlProperties.LineExtend * rlProperties.Scale;

                        if (newLineDirection == "RIGHT")
                        {
                            _line.EndPoint = new Point3d(_line.EndPoint.X + (extend * 2), _line.StartPoint.Y, 0);
                        }
                        else
                        {
                            _line.EndPoint = new Point3d(_line.EndPoint.X - (extend * 2), _line.StartPoint.Y, 0);
                        }
                    }



                    // set new text value when line change
                    dbText.TextString = GetRLLineFormatedValue(rlProperties, _line);

                    // A text in its home position is placed again from the properties. A text the
                    // user placed elsewhere only moves up or down with the line, keeping its X.
                    if (IsRLTextHome(dbText))
                    {
                        SetRLTextHome(rlProperties, _line, dbText);
                    } else
                    {
                        dbText.Position = new Point3d(dbText.Position.X, dbText.Position.Y + vertLenghtDifference, 0);
                    }


                    // The symbol only moves vertically. Its X is already at the symbol point,
                    // which the end-point arithmetic above preserves.
                    symbolRef.Position = new Point3d(symbolRef.Position.X, symbolRef.Position.Y + vertLenghtDifference, 0);

                    trans.Commit();
                }

                _line.Dispose();
                dbText.Dispose();
                symbolRef.Dispose();



            }
            catch
            {

            }



        } // end of setRLBasePoint




        /// <summary>
        /// Encodes the symbol's up or down state only in the sign of its Y scale and resets its
        /// rotation to zero, which is the state IsRLSymbolUp reads. When the symbol was rotated,
        /// its X scale is forced positive as well. For example, scale (100, 100, 100) with isUp
        /// false becomes (100, -100, 100).
        /// </summary>
        public static void SetIsRLSymbolUp(int RLUnitId, BlockReference bref, bool isUp)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            BlockReference symbolRef = null;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        // Opened for write because the matching symbol's scale and rotation are
                        // changed. If no symbol carries the id, symbolRef stays null, the access
                        // below throws, and the catch leaves the drawing unchanged.
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);
                        
                        if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                                {
                                    symbolRef = (BlockReference)entity;
                                }
                            }
                        }
                    }

                    // The Z scale is carried over unchanged, so only the X and Y signs and
                    // magnitudes are touched.
                    Scale3d symbolScale = symbolRef.ScaleFactors;

                    if (isUp)
                    {
                        if (symbolRef.Rotation == 0)
                        {
                            symbolScale = new Scale3d(symbolScale.X, Math.Abs(symbolScale.Y), symbolScale.Z);
                        }
                        else
                        {
                            symbolScale = new Scale3d(Math.Abs(symbolScale.X), Math.Abs(symbolScale.Y), symbolScale.Z);
                        }

                    }
                    else
                    {
                        if (symbolRef.Rotation == 0)
                        {
                            symbolScale = new Scale3d(symbolScale.X, Math.Abs(symbolScale.Y) * -1, symbolScale.Z);
                        }
                        else
                        {
                            symbolScale = new Scale3d(Math.Abs(symbolScale.X), Math.Abs(symbolScale.Y) * -1, symbolScale.Z);
                        }
                    }

                    symbolRef.ScaleFactors = symbolScale;
                    // Rotation is zeroed after the new scale is applied, so a symbol that was
                    // turned 180 degrees is now expressed through negative scale factors instead.
                    symbolRef.Rotation = 0;


                    trans.Commit();
                }

                symbolRef.Dispose();


            }
            catch
            {

            }



        } // end of SetIsRLSymbolUp




        /// <summary>
        /// Encodes horizontal mirroring in the sign of the X scale and resets rotation to zero,
        /// matching what IsRLSymbolNotHorizMirrored reads. For example, (100, -100, 100) with
        /// isNotMirrored false becomes (-100, -100, 100).
        /// </summary>
        public static void SetIsRLSymbolNotHorizMirrored(int RLUnitId, BlockReference bref, bool isNotMirrored)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            BlockReference symbolRef = null;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                        if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                                {
                                    symbolRef = (BlockReference)entity;
                                }
                            }
                        }
                    }

                    Scale3d symbolScale = symbolRef.ScaleFactors;

                    if (isNotMirrored)
                    {
                        if (symbolRef.Rotation == 0)
                        {
                            symbolScale = new Scale3d(Math.Abs(symbolScale.X), symbolScale.Y, symbolScale.Z);
                        }
                        else
                        {
                            // A symbol that had a non-zero rotation also comes out with a negative
                            // Y scale in this branch.
                            symbolScale = new Scale3d(Math.Abs(symbolScale.X), Math.Abs(symbolScale.Y)*-1, symbolScale.Z);
                        }

                    }
                    else
                    {
                        if (symbolRef.Rotation == 0)
                        {
                            symbolScale = new Scale3d(Math.Abs(symbolScale.X) * -1, symbolScale.Y, symbolScale.Z);
                        }
                        else
                        {
                            symbolScale = new Scale3d(Math.Abs(symbolScale.X) * -1, Math.Abs(symbolScale.Y) * -1, symbolScale.Z);
                        }
                    }

                    symbolRef.ScaleFactors = symbolScale;
                    symbolRef.Rotation = 0;

                    trans.Commit();
                }

                symbolRef.Dispose();


            }
            catch
            {

            }



        } // end of SetIsRLSymbolNotHorizMirrored



        /// <summary>
        /// Returns true only when the symbol's rotation is exactly zero and its Y scale is
        /// positive, so any rotated symbol reports false. When no symbol carries the id, symbolRef
        /// stays null, the access below throws, and the catch returns true.
        /// </summary>
        public static bool IsRLSymbolUp(int RLUnitId, BlockReference bref)
        {
            bool result = false;

            Database acCurDb = HostApplicationServices.WorkingDatabase;
            BlockReference symbolRef = null;


            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                        if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                                {
                                    symbolRef = (BlockReference)entity;
                                }
                            }
                        }
                    }


                    Scale3d symbolScale = symbolRef.ScaleFactors;
                    double symbolRotation = symbolRef.Rotation;

                    // The comparison is exact, so even a tiny rotation left by another operation
                    // counts as non-zero.
                    if (symbolRotation != 0)
                    {
                        result = false;
                    }
                    else
                    {
                        if (symbolScale.Y > 0)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }

                    trans.Commit();
                }

                symbolRef.Dispose();

                return result;

            }
            catch
            {
                return true;
            }


        } // end of IsRLSymbolUp




        /// <summary>
        /// Returns true when the rotation is non-zero or the X scale is positive. The catch also
        /// returns true, which covers the case where no symbol carries the id.
        /// </summary>
        public static bool IsRLSymbolNotHorizMirrored(int RLUnitId, BlockReference bref)
        {
            bool result = false;

            Database acCurDb = HostApplicationServices.WorkingDatabase;
            BlockReference symbolRef = null;


            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                        if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                                {
                                    symbolRef = (BlockReference)entity;
                                }
                            }
                        }
                    }


                    Scale3d symbolScale = symbolRef.ScaleFactors;
                    double symbolRotation = symbolRef.Rotation;

                    if (symbolRotation != 0)
                    {
                        result = true;
                    }
                    else
                    {
                        if (symbolScale.X > 0)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }


                    trans.Commit();
                }

                symbolRef.Dispose();

                return result;

            }
            catch
            {
                return true;
            }


        } // end of IsRLSymbolNotHorizMirrored





        /// <summary>
        /// Moves one unit's text to a world point and clears its home flag. Later edits by
        /// SetRLUnitLenght, SetRLUnitBasePoint and SetRLProperties then shift the text or leave it
        /// alone instead of placing it again from the properties.
        /// </summary>
        public static void SetRLTextPosition(int RLUnitId, BlockReference bref, Point3d newPoint)
        {

            Database acCurDb = HostApplicationServices.WorkingDatabase;

            DBText dbText = null;


            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                        if (entity is DBText)
                        {
                            // identifying Text by ID
                            if (IsRLText((DBText)entity))
                            {
                                if (GetRLTextId((DBText)entity) == RLUnitId)
                                {
                                    dbText = (DBText)entity;
                                }
                            }
                        }
                    }

                    // Get transformation matrix for current blockReference (rotaion, scale, and move)
                    Matrix3d blockTransformationMatrix = bref.BlockTransform;
                    // The world point is taken into block space, so the text keeps its place on
                    // screen however the reference is scaled, rotated or moved.
                    newPoint = newPoint.TransformBy(blockTransformationMatrix.Inverse());

                    dbText.Position = newPoint;

                    if (dbText.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(dbText.ExtensionDictionary, OpenMode.ForWrite, false);

                        if (extDic.Contains("MIBEVO-RLText"))
                        {
                            Xrecord newResult = (Xrecord)trans.GetObject(extDic.GetAt("MIBEVO-RLText"), OpenMode.ForWrite, false);

                            ResultBuffer bufRes = newResult.Data;

                            ResultBuffer newValues = new ResultBuffer();
                            newValues.Add(bufRes.AsArray()[0]);
                            // The id at index 0 is copied and the flag at index 1 is set to false.
                            newValues.Add(new TypedValue((int)DxfCode.Bool, false));

                            newResult.Data = newValues;
                        }
                    }

                    trans.Commit();
                }

                dbText.Dispose();

            }
            catch
            {

            }



        } // end of SetTextPosition



        /// <summary>
        /// Returns a unit's text insertion point in world coordinates. If no text matches, the
        /// result is the origin, and the catch returns the origin as well, so callers cannot tell a
        /// text placed at the origin from a failed lookup.
        /// </summary>
        public static Point3d GetRLTextPosition(int RLUnitId, BlockReference bref)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            Point3d textPos = new Point3d();


            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);

                        if (entity is DBText)
                        {
                            // identifying Text by ID
                            if (IsRLText((DBText)entity))
                            {
                                if (GetRLTextId((DBText)entity) == RLUnitId)
                                {
                                    DBText dbText = (DBText)entity;

                                    textPos = dbText.Position;

                                    Matrix3d blockTransformationMatrix = bref.BlockTransform;
                                    // The block-space position is transformed by BlockTransform to
                                    // give the world position. GetRLUnitBasePoint and the GetAll
                                    // methods return points the same way.
                                    textPos = textPos.TransformBy(blockTransformationMatrix);
                                }
                            }
                        }
                    }


                    trans.Commit();
                }




                return textPos;

            }
            catch
            {
                return new Point3d(0.0, 0.0, 0.0);
            }



        } // end of GetRLTextPosition



        /// <summary>
        /// Returns the unit's line start point in world coordinates, or the origin when no line
        /// matches or the lookup throws.
        /// </summary>
        public static Point3d GetRLUnitBasePoint(int RLUnitId, BlockReference bref)
        {

            Database acCurDb = HostApplicationServices.WorkingDatabase;


            Point3d basePoint = new Point3d();


            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);

                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                if (GetRLLineId((Line)entity) == RLUnitId)
                                {
                                    Line _line = (Line)entity;

                                    basePoint = _line.StartPoint;
                                    
                                    Matrix3d blockTransformationMatrix = bref.BlockTransform;
                                    basePoint = basePoint.TransformBy(blockTransformationMatrix);

                                    _line.Dispose();
                                }
                            }
                        }
                    }


                    trans.Commit();
                }




                return basePoint;

            }
            catch
            {
                return new Point3d(0.0, 0.0, 0.0);
            }



        } // end of GetRLUnitBasePoint



        /// <summary>
        /// Returns the symbol X minus the line start X, measured in block space, signed and without
        /// the extension. For a right unit starting at 0 with its symbol at 1000, the result is
        /// 1000; for the mirrored left unit, it is -1000. A component that is not found leaves its
        /// point at the origin, and the result is not scaled by the reference's transform.
        /// </summary>
        public static double GetRLUnitLength(int RLUnitId, BlockReference bref)
        {

            Database acCurDb = HostApplicationServices.WorkingDatabase;


            Point3d basePoint = new Point3d();
            Point3d symbolPosition = new Point3d();


            try
            {
                double length = 0;

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);

                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                if (GetRLLineId((Line)entity) == RLUnitId)
                                {
                                    Line _line = (Line)entity;

                                    basePoint = _line.StartPoint;

                                    _line.Dispose();
                                }
                            }
                        } else if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                                {
                                    BlockReference _blockRef = (BlockReference)entity;

                                    symbolPosition = _blockRef.Position;

                                    _blockRef.Dispose();

                                }
                            }
                        }
                    }


                    length = symbolPosition.X - basePoint.X;

                    trans.Commit();
                }




                return length;

            }
            catch
            {
                return 0.0;
            }



        } // end of GetRLUnitLength



        /// <summary>
        /// Maps the id of each tagged line to its world start point. A repeated id makes
        /// Dictionary.Add throw, and the catch then returns the entries collected up to that point.
        /// </summary>
        public static Dictionary<int, Point3d> GetAllRLUnitsIdAndBasePoint(BlockReference bref)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            Point3d basePoint = new Point3d();
            Dictionary<int, Point3d> dicPoint = new Dictionary<int, Point3d>();

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);

                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                Line _line = (Line)entity;

                                basePoint = _line.StartPoint;

                                Matrix3d blockTransformationMatrix = bref.BlockTransform;
                                basePoint = basePoint.TransformBy(blockTransformationMatrix);

                                // GetRLLineId returns -1 when the tag's value cannot be read, so a
                                // line with an unreadable tag is stored under key -1.
                                dicPoint.Add(GetRLLineId(_line), basePoint);

                                _line.Dispose();
                            }
                        }
                    }


                    trans.Commit();
                }

                return dicPoint;

            }
            catch
            {
                return dicPoint;
            }



        } // end of GetAllRLUnitsIdAndBasePoint



        /// <summary>
        /// Maps the id of each tagged text to its world insertion point, with the same partial
        /// result on a repeated id as the line version.
        /// </summary>
        public static Dictionary<int, Point3d> GetAllRLUnitsIdAndTextBasePoint(BlockReference bref)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            Point3d basePoint = new Point3d();
            Dictionary<int, Point3d> dicPoint = new Dictionary<int, Point3d>();

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);

                        if (entity is DBText)
                        {
                            // identifying Text by ID
                            if (IsRLText((DBText)entity))
                            {
                                DBText _text = (DBText)entity;

                                basePoint = _text.Position;

                                Matrix3d blockTransformationMatrix = bref.BlockTransform;
                                basePoint = basePoint.TransformBy(blockTransformationMatrix);

                                dicPoint.Add(GetRLTextId(_text), basePoint);

                                _text.Dispose();
                            }
                        }
                    }


                    trans.Commit();
                }




                return dicPoint;

            }
            catch
            {
                return dicPoint;
            }



        } // end of GetAllRLUnitsIdAndTextBasePoint


        /// <summary>
        /// Maps the id of each tagged symbol to the symbol's world insertion point. That point lies
        /// LineExtend times Scale short of the line's actual end.
        /// </summary>
        public static Dictionary<int, Point3d> GetAllRLUnitsIdAndLineEnd(BlockReference bref)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            Point3d basePoint = new Point3d();
            Dictionary<int, Point3d> dicPoint = new Dictionary<int, Point3d>();

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);

                        if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                BlockReference _blockRef = (BlockReference)entity;

                                basePoint = _blockRef.Position;

                                Matrix3d blockTransformationMatrix = bref.BlockTransform;
                                basePoint = basePoint.TransformBy(blockTransformationMatrix);

                                dicPoint.Add(GetRLSymbolId(_blockRef), basePoint);

                                _blockRef.Dispose();
                            }
                        }
                    }


                    trans.Commit();
                }




                return dicPoint;

            }
            catch
            {
                return dicPoint;
            }



        }




        /// <summary>
        /// Sets a unit's length measured from the start point to the symbol point, and rebuilds the
        /// line end with the extension added in the direction given by the sign of newLenght. The
        /// line, text and symbol of the unit must all exist, because they are used without null
        /// checks.
        /// </summary>
        public static void SetRLUnitLenght(int RLUnitId, BlockReference bref, double newLenght)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;


            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    Line _line = null;
                    DBText dbText = null;
                    BlockReference symbolRef = null;

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                        // identifying Line by ID
                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                if (GetRLLineId((Line)entity) == RLUnitId)
                                {
                                    _line = (Line)entity;
                                }
                            }
                        }
                        else if (entity is DBText)
                        {
                            // identifying Text by ID
                            if (IsRLText((DBText)entity))
                            {
                                if (GetRLTextId((DBText)entity) == RLUnitId)
                                {
                                    dbText = (DBText)entity;
                                }
                            }
                        }
                        else if (entity is BlockReference)
                        {
                            // identifying Symbol by ID
                            if (IsRLSymbol((BlockReference)entity))
                            {
                                if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                                {
                                    symbolRef = (BlockReference)entity;
                                }
                            }
                        }
                    }




                    rlsettings.RLProperties rlProperties = GetRLProperties(bref);
                    if (rlProperties == null)
                    {
                        _line.Dispose();
                        dbText.Dispose();
                        symbolRef.Dispose();
                        return;
                    }


                    // need for set new line properties
                    double rlExtend = rlProperties.LineExtend * rlProperties.Scale;

                    // need for set new text properties
                    double lineLength = _line.EndPoint.X - _line.StartPoint.X;
                    // The old length without the extension. For example, a right line from 0 to
                    // 1150 with extension 150 gives 1000, and a left line from 0 to -1150 gives
                    // -1000.
                    double offsetFactor;

                    if (lineLength > 0)
                    {
                        offsetFactor = lineLength - rlExtend;
                    }
                    else
                    {
                        offsetFactor = lineLength + rlExtend;   // length is < 0 - thats why (+rlExtend) !
                    }

                    // The change in length, used to shift a text that is not in its home position.
                    // For example, going from 1000 to 1500 gives +500, and going from 1000 to
                    // -1000 gives -2000, which carries the text across the start point.
                    double xOffset = newLenght - offsetFactor;


                    _line.EndPoint = new Point3d(_line.StartPoint.X + newLenght, _line.EndPoint.Y, 0);

                    // Zero or negative values take the left branch. For example, newLenght 1500
                    // with extension 150 ends the line at start + 1650, and -1500 ends it at start
                    // - 1650.
                    if (newLenght > 0)
                    {
                        _line.EndPoint = new Point3d(_line.StartPoint.X + newLenght + rlExtend, _line.EndPoint.Y, 0);
                    }
                    else
                    {
                        _line.EndPoint = new Point3d(_line.StartPoint.X + newLenght - rlExtend, _line.EndPoint.Y, 0);
                    }



                        // Update RLSymbol
                        SetRLSymbolHome(rlProperties, _line, symbolRef);


                        // set new position for text (update position)
                        // this function will be used by shift-strech
                        if (IsRLTextHome(dbText))
                        {
                            // A text in its home position is placed again from the new line end.
                            SetRLTextHome(rlProperties, _line, dbText);
                        }
                        else
                        {
                            // A text the user placed elsewhere is moved horizontally by the change
                            // in length, keeping its offset relative to the symbol.
                            dbText.Position = new Point3d(dbText.Position.X + xOffset, dbText.Position.Y, 0);
                        }

                    // The commit comes before the Dispose calls, and all changes above happen
                    // within this single transaction.
                    trans.Commit();
                    _line.Dispose();
                    dbText.Dispose();
                    symbolRef.Dispose();

                }

            }
            catch
            {

            }



        } // end of setRLLenght



        // returns TRUE if line is identify as RL Line
        private static bool IsRLLine(Line _line)
        {
            // A line counts as an RL line only when its owning record carries the properties entry
            // and the line itself carries the line tag. A tagged line copied into an ordinary
            // block is therefore rejected.
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            bool resultBool = false;

            try
            {
                
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    // BlockId is the record that owns the entity, which for units is the anonymous
                    // record built by Create.
                    ObjectId btrId = _line.BlockId;
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForRead, false);   // value: false = Open when ReadEnabled


                    // CHECK IF RL BTR FOR LINE
                    if (btr.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(btr.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RL"))
                        {

                            
                        // CHECK IF SYMBOL LINE IS RL LINE
                        if (_line.ExtensionDictionary != ObjectId.Null)
                        {
                            DBDictionary extDicRLline = (DBDictionary)trans.GetObject(_line.ExtensionDictionary, OpenMode.ForRead, false);
                            if (extDicRLline.Contains("MIBEVO-RLLine"))
                            {
                                resultBool = true;
                            }
                            
                        }
                        }
                    }

                    trans.Commit();
                }

                return resultBool;
            }
            catch
            {
                return false;
            }




        } // end of IsRLLine






        // returns TRUE if dbText is identify as RL Text
        public static bool IsRLText(DBText dbText)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            bool resultBool = false;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

            
                    // The same two-level check as IsRLLine: the owning record needs the properties
                    // entry, and the text needs the text tag. An attribute definition, which is
                    // also a DBText, has no such tag and fails the second check.
                    ObjectId btrId = dbText.BlockId;
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForRead, false);   // value: false = Open when ReadEnabled


                    // CHECK IF RL BTR FOR TEXT
                    if (btr.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(btr.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RL"))
                        {

                            // CHECK IF TEXT IS RL TEXT
                            if (dbText.ExtensionDictionary != ObjectId.Null)
                            {
                                DBDictionary extDicRLtext = (DBDictionary)trans.GetObject(dbText.ExtensionDictionary, OpenMode.ForRead, false);
                                if (extDicRLtext.Contains("MIBEVO-RLText"))
                                {
                                    resultBool = true;
                                }

                            }
                        }
                    }


                    trans.Commit();
                }

                return resultBool;
            }
            catch
            {
                return false;
            }




        } // end of IsRLText






        // returns TRUE if symbolReference is identify as RL Symbol
        private static bool IsRLSymbol(BlockReference symbolReference)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            bool resultBool = false;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {


                    // The same two-level check for symbols. A nested reference inside a record
                    // that has the properties entry qualifies only if it carries the symbol tag.
                    ObjectId btrId = symbolReference.BlockId;
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForRead, false);   // value: false = Open when ReadEnabled


                    // CHECK IF RL BTR FOR SYMBOL
                    if (btr.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(btr.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RL"))
                        {

                            // CHECK IF SYMBOL IS RL SYMBOL
                            if (symbolReference.ExtensionDictionary != ObjectId.Null)
                            {
                                DBDictionary extDicRLSymbol = (DBDictionary)trans.GetObject(symbolReference.ExtensionDictionary, OpenMode.ForRead, false);
                                if (extDicRLSymbol.Contains("MIBEVO-RLSymbol"))
                                {
                                    resultBool = true;
                                }

                            }
                        }
                    }


                    trans.Commit();
                }

                return resultBool;
            }
            catch
            {
                return false;
            }




        } // end of IsRLSymbol





        // returns RLID from Xrecord if is founded
        private static int GetRLLineId(Line _line)
        {

            // Returns the first value of the line's tag, or -1 when the tag is not present or
            // reading it throws.
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            int resultInt = -1;

            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    if (_line.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(_line.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RLLine"))
                        {
                            Xrecord xRecIdent = (Xrecord)trans.GetObject(extDic.GetAt("MIBEVO-RLLine"), OpenMode.ForRead, false);
                            ResultBuffer dataX = xRecIdent.Data;
                            TypedValue tv = dataX.AsArray()[0];
                            // The unboxing cast needs a boxed Int32, which AddRLUnit writes with
                            // DxfCode.Int32. Any other type throws, and the catch then returns -1.
                            resultInt = (int)tv.Value;
                        }
                    }


                    trans.Commit();
                }

                return resultInt;

            }
            catch
            {

                return -1;
            }


        } // end of GetRLID




        // returns RLID from Xrecord if is founded
        private static int GetRLTextId(DBText dbText)
        {

            // Returns only index 0 of the text's tag, which is the id. Index 1 holds the home flag
            // read by IsRLTextHome.
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            int resultInt = -1;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    if (dbText.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(dbText.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RLText"))
                        {
                            Xrecord xRecIdent = (Xrecord)trans.GetObject(extDic.GetAt("MIBEVO-RLText"), OpenMode.ForRead, false);
                            ResultBuffer dataX = xRecIdent.Data;
                            TypedValue tv = dataX.AsArray()[0];
                            resultInt = (int)tv.Value;
                        }
                    }


                    trans.Commit();
                }

                return resultInt;

            }
            catch
            {

                return -1;
            }


        } // end of GetRLID




        // returns TRUE if RL text has marked AS HOME
        public static bool IsRLTextHome(DBText dbText)
        {

            // Defaults to true. A text without a dictionary, without the text tag, or with a tag
            // too short to hold index 1 is therefore treated as home, which means it gets placed
            // again by SetRLTextHome.
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            bool resultBool = true;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    if (dbText.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(dbText.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RLText"))
                        {
                            Xrecord xRecIdent = (Xrecord)trans.GetObject(extDic.GetAt("MIBEVO-RLText"), OpenMode.ForRead, false);
                            ResultBuffer dataX = xRecIdent.Data;
                            // Convert.ToInt32 accepts the flag whether it is returned as a bool or
                            // as a number. Zero means not home, and any other value means home.
                            TypedValue tv = dataX.AsArray()[1];
                            if(Convert.ToInt32(tv.Value) == 0)
                            {
                                resultBool = false;
                            } else
                            {
                                resultBool = true;
                            }
                        }
                    }


                    trans.Commit();
                }

                return resultBool;


            }
            catch
            {

                return true;
            }


        } // end of IsRLTextHome





        // returns TRUE if RL text has marked AS HOME
        public static bool IsRLTextHome(int RLUnitId, BlockReference bref)
        {

            // Looks up a unit's text by id and reads its flag. When no text matches, or the scan
            // throws, the result stays true.
            Database acCurDb = HostApplicationServices.WorkingDatabase;


            bool result = true;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);

                        if (entity is DBText)
                        {
                            // identifying Text by ID
                            if (IsRLText((DBText)entity))
                            {
                                if (GetRLTextId((DBText)entity) == RLUnitId)
                                {
                                    DBText dbText = (DBText)entity;

                                    result = IsRLTextHome(dbText);

                                }
                            }
                        }
                    }


                    trans.Commit();
                }




                return result;

            }
            catch
            {
                return result;
            }



        } // end of IsRLTextHome





        // returns RLID from Xrecord if is founded
        private static int GetRLSymbolId(BlockReference symbolReference)
        {

            // Returns the symbol tag's id, or -1 when the tag is not present or its value is not
            // an Int32.
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            int resultInt = -1;

            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    if (symbolReference.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(symbolReference.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RLSymbol"))
                        {
                            Xrecord xRecIdent = (Xrecord)trans.GetObject(extDic.GetAt("MIBEVO-RLSymbol"), OpenMode.ForRead, false);
                            ResultBuffer dataX = xRecIdent.Data;
                            TypedValue tv = dataX.AsArray()[0];
                            resultInt = (int)tv.Value;
                        }
                    }


                    trans.Commit();
                }

                return resultInt;

            }
            catch
            {

                return -1;
            }


        } // end of GetRLSymbolId()







        /// <summary>
        /// Returns the largest line id in the record. The list is seeded with 0, so Max has a value
        /// even in an empty record, and ids 1, 2 and 5 give 5. Only lines are inspected, so ids
        /// carried only by a text or a symbol are ignored, and -1 comes only from the catch.
        /// </summary>
        private static int GetRLlastID(BlockReference bref)
        {

            Database acCurDb = HostApplicationServices.WorkingDatabase;


            List<int> rlUnitIdsList = new List<int>() { 0 };


            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForWrite);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);
                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                rlUnitIdsList.Add(GetRLLineId((Line)entity));
                            }
                        }
                    }


                    trans.Commit();
                }




                // AddRLUnit adds 1 to this value to number the next unit.
                return rlUnitIdsList.Max();

            }
            catch
            {

                return -1;
            }




        } // end of getRLCounter





        // returns how many RL units are in the block
        public static int GetNumberOfRLUnits(BlockReference bref)
        {

            // Counts tagged lines. Because removed ids leave gaps, this count can be smaller than
            // GetRLlastID. The result is -1 when the scan throws.
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            int result = 0;


            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);
                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                result += 1;
                            }
                        }
                    }


                    trans.Commit();
                }




                return result;

            }
            catch
            {

                return -1;
            }




        } // end of GetNumberOfRLUnits






        // returns all RLID
        // used in TSP and STRETCH
        public static List<int> GetAllRLUnitsIds(BlockReference bref)
        {


            // Collects the ids of tagged lines in record order, unsorted and with duplicates kept.
            // The ids gathered so far are returned if the scan throws.
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            List<int> result = new List<int>();


            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    foreach (ObjectId objID in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForRead);
                        if (entity is Line)
                        {
                            if (IsRLLine((Line)entity))
                            {
                                result.Add(GetRLLineId((Line)entity));
                            }
                        }
                    }


                    trans.Commit();
                }




                return result;

            }
            catch
            {

                return result;
            }





        } // end of GetAllRLUnitsIds




        // returns RLProperties of picked RL symbol (block)
        public static rlsettings.RLProperties GetRLProperties(BlockReference bref)
        {

            // Reads a unit's properties from the record's Xrecord, then lets the drawn text and
            // symbol override TextStyle and SymbolName, and takes Name from the reference's
            // attribute.
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            try
            {

                // Keeps its default values when the record has no properties entry, so the method
                // still returns an object rather than null in that case.
                rlsettings.RLProperties rlProperties = new rlsettings.RLProperties();


                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    if (btr.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(btr.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RL"))
                        {
                            Xrecord xRecResult = (Xrecord)trans.GetObject(extDic.GetAt("MIBEVO-RL"), OpenMode.ForRead, false);
                            TypedValue tv;

                            // The indices mirror the write order in WrightXRecordToBTR. A value
                            // whose type does not match its cast throws out of the inner code, and
                            // the outer catch then returns null for the whole call.
                            tv = xRecResult.Data.AsArray()[0];
                            rlProperties.BaseLevel = (double)tv.Value;
                            tv = xRecResult.Data.AsArray()[1];
                            rlProperties.Scale = (double)tv.Value;
                            tv = xRecResult.Data.AsArray()[2];
                            rlProperties.TextSize = (double)tv.Value;
                            tv = xRecResult.Data.AsArray()[3];
                            rlProperties.TextXoffset = (double)tv.Value;
                            tv = xRecResult.Data.AsArray()[4];
                            rlProperties.TextYoffset = (double)tv.Value;
                            tv = xRecResult.Data.AsArray()[5];
                            rlProperties.TextPreffix = (string)tv.Value;
                            tv = xRecResult.Data.AsArray()[6];
                            rlProperties.TextSuffix = (string)tv.Value;
                            tv = xRecResult.Data.AsArray()[7];
                            rlProperties.TextScaleValueFactor = (double)tv.Value;
                            tv = xRecResult.Data.AsArray()[8];
                            rlProperties.Precision = (int)tv.Value;
                            tv = xRecResult.Data.AsArray()[9];
                            rlProperties.TextColor = (short)tv.Value;
                            tv = xRecResult.Data.AsArray()[10];
                            rlProperties.TextStyle = (string)tv.Value;
                            tv = xRecResult.Data.AsArray()[11];
                            rlProperties.SymbolForPositive = (string)tv.Value;
                            tv = xRecResult.Data.AsArray()[12];
                            rlProperties.SymbolForZero = (string)tv.Value;
                            tv = xRecResult.Data.AsArray()[13];
                            rlProperties.LineExtend = (double)tv.Value;
                            tv = xRecResult.Data.AsArray()[14];
                            rlProperties.LineColor = (short)tv.Value;
                            tv = xRecResult.Data.AsArray()[15];
                            if (Convert.ToInt32(tv.Value) == 0)
                            {
                                rlProperties.HasSymbol = false;
                            }
                            else
                            {
                                rlProperties.HasSymbol = true;
                            }
                            tv = xRecResult.Data.AsArray()[16];
                            rlProperties.SymbolName = (string)tv.Value;

                            // decimal separator can be a little bit tricky with old RLs -> need try-catch
                            try
                            {
                                // Index 17 is read in its own try, so a record holding only 17
                                // values still loads and uses "." as its separator.
                                tv = xRecResult.Data.AsArray()[17];
                                rlProperties.DecimalSeparator = (string)tv.Value;
                            } catch
                            {
                                rlProperties.DecimalSeparator = ".";
                            }




                        }
                    }


                    // looking for properties in entities LINE and DBTEXT
                    bool findBlockRef = false;
                    // The loop stops once at least one text and one symbol have been seen. Each
                    // text met before the first symbol overwrites TextStyle, and each symbol met
                    // before the first text overwrites SymbolName. With Create's attribute
                    // definition first and AddRLUnit's line, text, symbol order, both values come
                    // from the first unit.
                    bool findDBText = false;

                    foreach (ObjectId entid in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(entid, OpenMode.ForRead, false);

                        if (entity is BlockReference)
                        {
                            BlockReference blockRef = (BlockReference)entity;

                            // Name gives the referenced block's name, so the stored SymbolName is
                            // replaced by whatever block the first symbol actually uses.
                            rlProperties.SymbolName = blockRef.Name;

                            findBlockRef = true;

                            blockRef.Dispose();
                        }
                        else if (entity is DBText)
                        {
                            DBText textRef = (DBText)entity;

                            rlProperties.TextStyle = textRef.TextStyleName;

                            findDBText = true;

                            textRef.Dispose();
                        }

                        if(findBlockRef == true && findDBText == true)
                        {
                            break;
                        }
                    }

                    // get RL name
                    AttributeCollection attCol = bref.AttributeCollection;

                    try
                    {
                        // With several attributes, the last one's text wins. A reference without
                        // attributes leaves Name at its default, and "Section1" is used only when
                        // reading the attributes throws.
                        foreach (ObjectId attId in attCol)
                        {
                            AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);

                            rlProperties.Name = attRef.TextString;
                        }
                    }
                    catch
                    {
                        rlProperties.Name = "Section1";
                    }


                    trans.Commit();
                }


                return rlProperties;

            }
            catch
            {

                return null;
            }




        } // end of GetRLProperties





        // Set new RLProperties to the selected BlockRef (symbol in DRW)
        public static void SetRLProperties(BlockReference bref, rlsettings.RLProperties rlProperties)
        {

            // Applies new properties to an RL reference: it restyles every line, text and symbol
            // triple, updates or creates the name attribute, and finally rewrites the properties
            // Xrecord.
            Database acCurDb = HostApplicationServices.WorkingDatabase;


            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {


                    // get bref's attributes
                    BlockTable bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite);
                    AttributeCollection attCol = bref.AttributeCollection;
                    BlockTableRecord btrRecord = null;
                    // btrRecord stays null when the drawing has no block with the requested name,
                    // and the existing symbols then keep their current block.
                    if (bt.Has(rlProperties.SymbolName))
                    {
                        btrRecord = (BlockTableRecord)trans.GetObject(bt[rlProperties.SymbolName], OpenMode.ForRead);
                    }

                    TextStyleTable table = (TextStyleTable)trans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead, false);

                    // If the requested style is not in the table, textStyleId stays null, and the
                    // texts keep their current style, width factor and oblique angle.
                    ObjectId textStyleId = new ObjectId();
                    textStyleId = ObjectId.Null;
                    double WidthFactor = 1;
                    double Oblique = 0;
                    if(table.Has(rlProperties.TextStyle))
                    {
                        TextStyleTableRecord textStyleRec = (TextStyleTableRecord)trans.GetObject(table[rlProperties.TextStyle], OpenMode.ForRead, false);
                        textStyleId = textStyleRec.Id;
                        WidthFactor = textStyleRec.XScale;
                        Oblique = textStyleRec.ObliquingAngle;
                    }

                    // define reference to the block and all entities within it
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);



                    Line newRLLine = null;
                    DBText newRLText = null;
                    BlockReference newRLSymbol = null;


                    // nacitanie RL Line, Text a Symbol z btr
                    foreach (ObjectId objID in btr)
                    {

                        // Every entity is opened for write, including the attribute definition and
                        // any entity that is not part of a unit.
                        Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite, false);

                        // NEW RL Line properties - because of CHECK symbolRef directions

                        if(entity is Line)
                        {
                            // Triples are formed by type and order, not by id: the latest line,
                            // text and symbol seen are processed together once all three are set.
                            // Because AttributeDefinition derives from DBText, Create's definition
                            // lands here first, but the first unit's own text replaces it before
                            // the triple completes. The grouping relies on AddRLUnit's line, text,
                            // symbol append order.
                            newRLLine = (Line)entity;
                        }
                        else if (entity is DBText)
                        {
                            newRLText = (DBText)entity;
                        }
                        else if(entity is BlockReference)
                        {
                            newRLSymbol = (BlockReference)entity;
                        }

                        if(newRLLine != null && newRLText != null && newRLSymbol != null)
                        {
                            newRLLine.ColorIndex = rlProperties.LineColor;

                            // update new line extend
                            Point3d symbolPosition = newRLSymbol.Position;
                            Point3d lineStartPoint = newRLLine.StartPoint;
                            Point3d lineEndPoint = newRLLine.EndPoint;
                            Point3d newLineEndPoint;

                            // The line end is rebuilt from the symbol point plus the new
                            // extension, and its Y is taken from the symbol. For example, symbol X
                            // 1000 with LineExtend 2 at Scale 100 gives an end at X 1200 on a
                            // right line and 800 on a left line.
                            if(lineEndPoint.X - lineStartPoint.X > 0)
                            {
                                newLineEndPoint = new Point3d(symbolPosition.X + (rlProperties.LineExtend * rlProperties.Scale), symbolPosition.Y, symbolPosition.Z);
                                newRLLine.EndPoint = newLineEndPoint;
                            } else
                            {
                                newLineEndPoint = new Point3d(symbolPosition.X - (rlProperties.LineExtend * rlProperties.Scale), symbolPosition.Y, symbolPosition.Z);
                                newRLLine.EndPoint = newLineEndPoint;
                            }



                            // update RL Text properties
                            newRLText.ColorIndex = rlProperties.TextColor;

                            if (!textStyleId.IsNull)
                            {
                                newRLText.TextStyleId = textStyleId;
                                newRLText.WidthFactor = WidthFactor;
                                newRLText.Oblique = Oblique;
                            }

                            // The text is resized and relabeled before IsRLTextHome and
                            // SetRLTextHome run, because SetRLTextHome measures the text's extents
                            // when HasSymbol is false.
                            newRLText.Height = rlProperties.TextSize * rlProperties.Scale;
                            newRLText.TextString = GetRLLineFormatedValue(rlProperties, newRLLine);

                            // set text on new Position only if is HOME - text marked as home will be not reset new position
                            if(IsRLTextHome(newRLText))
                            {
                                SetRLTextHome(rlProperties, newRLLine, newRLText);
                            }



                            // update RL Symbol name
                            newRLSymbol.ColorIndex = rlProperties.LineColor;
                            // The symbol is hidden or shown rather than erased, so its position
                            // stays available for length queries and later line rebuilds.
                            newRLSymbol.Visible = rlProperties.HasSymbol;


                            // Block changed - write reference new thing in symbol ExtDictionary
                            if(btrRecord != null)
                            {
                                newRLSymbol.BlockTableRecord = btrRecord.Id;
                            }


                            // Symbol has new scale if is mirrored
                            Scale3d symbolScale = newRLSymbol.ScaleFactors;
                            // The signs of the old scale are kept while the magnitude changes. For
                            // example, (-50, 50, 50) at a new Scale of 100 becomes (-100, 100,
                            // 100), so mirroring and flipping survive a scale change.
                            int xMultiplyer;
                            int yMultiplyer;
                            if (symbolScale.X < 0)
                            {
                                xMultiplyer = -1;
                            } else
                            {
                                xMultiplyer = 1;
                            }

                            if (symbolScale.Y < 0)
                            {
                                yMultiplyer = -1;
                            }
                            else
                            {
                                yMultiplyer = 1;
                            }


                            Scale3d blockScale = new Scale3d(rlProperties.Scale);
                            blockScale = new Scale3d(blockScale.X * xMultiplyer, blockScale.Y * yMultiplyer, blockScale.Z);
                            newRLSymbol.ScaleFactors = blockScale;

                            
                            // Clearing all three locals starts collecting the next triple.
                            newRLLine = null;
                            newRLText = null;
                            newRLSymbol = null;

                        }


                    }





                    if (attCol.Count > 0)
                    {
                        // update attribute with new RL name
                        foreach (ObjectId attId in attCol)
                        {
                            // Opened with forceOpenOnLockedLayer true, so the attribute is updated
                            // even when its layer is locked.
                            AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForWrite, false, true);
                            attRef.TextString = rlProperties.Name;
                            attRef.Height = (rlProperties.TextSize * rlProperties.Scale) / 10000000;
                            // The attribute is moved back to the reference's insertion point,
                            // matching the placement CreateAttributeReference gives a new
                            // attribute.
                            attRef.Position = bref.Position;

                            attRef.Dispose();
                        }
                    }
                        // if block not have any attribute, e.g. is availabel block reference which is not generated by RLCommand :-(
                    else
                    {
                        // A reference that has no attributes gets a new definition in its record
                        // and a matching attribute, which needs the record open for write only
                        // during these calls.
                        btr.UpgradeOpen();
                        AttributeDefinition attDefRLname = CreateAttributeDefinition(trans, acCurDb, btr, rlProperties);
                        CreateAttributeReference(trans, attDefRLname, bref);
                        btr.DowngradeOpen();
                    }

                        // create Extended Properties of block
                        
                        btr.UpgradeOpen();
                        // Writes the new properties through a nested transaction. It runs after
                        // the geometry above, which uses the passed-in rlProperties rather than
                        // reading back the stored record.
                        WrightXRecordToBTR(btr, rlProperties);
                    

                    trans.Commit();
                }





            }
            catch
            {

            }




        } // end of setRLProperties




        // base point of RLUnit is set by base point of block
        public static void SetRLBasePoint(BlockReference bref, Point3d newBasePoint)
        {

            // Moves the reference's insertion point to a world point while keeping the unit
            // entities where they are in the world: they are shifted inside the block by the
            // opposite of the move.
            Database acCurDb = HostApplicationServices.WorkingDatabase;


            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    // Both points are taken into block space, so the vector is the move as seen
                    // from inside the block. For example, with no rotation or scale, a move from
                    // (100, 100) to (150, 120) gives (50, 20).
                    Point3d oldBasePoint = bref.Position;

                    Matrix3d blockTransformationMatrix = bref.BlockTransform;

                    Point3d newPoint = newBasePoint.TransformBy(blockTransformationMatrix.Inverse());
                    Point3d oldPt = oldBasePoint.TransformBy(blockTransformationMatrix.Inverse());

                    Vector3d vecTransf = oldPt.GetVectorTo(newPoint);

                    rlsettings.RLProperties rlProperties = GetRLProperties(bref);
                    // The method returns before any change, so the transaction is disposed without
                    // commit.
                    if (rlProperties == null)
                    {
                        return;
                    }

                    // move RL entities back inside the block, so they keep their place after the block is moved
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    Line rlLine = null;
                    DBText rlText = null;
                    BlockReference rlSymbol = null;

                    foreach (ObjectId entid in btr)
                    {
                        Entity entity = (Entity)trans.GetObject(entid, OpenMode.ForWrite);

                        if (entity is Line)
                        {
                            rlLine = (Line)entity;
                        }
                        else if (entity is DBText)
                        {
                            rlText = (DBText)entity;
                        }
                        else if (entity is BlockReference)
                        {
                            rlSymbol = (BlockReference)entity;
                        }

                        // Triples are grouped the same way as in SetRLProperties. Each entity
                        // moves by the inverse displacement, in the example by (-50, -20), which
                        // cancels the reference's move of (+50, +20).
                        if (rlLine != null && rlText != null && rlSymbol != null)
                        {
                            rlLine.TransformBy(Matrix3d.Displacement(vecTransf).Inverse());
                            rlText.TransformBy(Matrix3d.Displacement(vecTransf).Inverse());
                            // The label changes because the line's block-space Y has shifted. In
                            // the example, a Y shift of -20 with TextScaleValueFactor 0.001 lowers
                            // the value by 0.02.
                            rlText.TextString = GetRLLineFormatedValue(rlProperties, rlLine);
                            rlSymbol.TransformBy(Matrix3d.Displacement(vecTransf).Inverse());

                            rlLine = null;
                            rlText = null;
                            rlSymbol = null;
                        }
                    }

                    // set actual block's position
                    bref.Position = newBasePoint;


                    trans.Commit();
                }
            }
            catch
            {

            }


        } // end of SetRLBasePoint




        // set formated string in to the dbText
        private static string GetRLLineFormatedValue(rlsettings.RLProperties rlProperties, Line _line)
        {
            // Produces the label text from the line's end Y. The catch returns "0" when any step
            // throws.
            try
            {

                // Builds the numeric format from Precision. For example, 0 gives "{0:0}" and 3
                // gives "{0:0.000}". A negative Precision skips the loop and gives "{0:0.}".
                string outputFormat = "{0:0.";
                int i = 0;
                if (rlProperties.Precision == 0)
                {
                    outputFormat = "{0:0}";
                }
                else
                {
                    for (; i < rlProperties.Precision; i++)
                    {
                        outputFormat = outputFormat + "0";
                    }
                    outputFormat = outputFormat + "}";
                }



                // The value is BaseLevel plus the end Y times the factor. For example, 100 + 2500
                // times 0.001 = 102.5, which formats as "102.500" at precision 3.
                double valueInY = _line.EndPoint.Y;
                double tmpValue = valueInY * rlProperties.TextScaleValueFactor;
                double resValueBP = rlProperties.BaseLevel + tmpValue;
                string valueToString = string.Format(outputFormat, resValueBP);
                // Only "." is replaced, so the formatted number must use a dot for the chosen
                // DecimalSeparator to appear.
                string valueWithSeparator = valueToString.Replace(".", rlProperties.DecimalSeparator);

                string valueToTextBox = null;

                // The sign is tested on the rounded text parsed back to a number. For example,
                // 0.0004 at precision 3 becomes "0.000" and is labeled with SymbolForZero.
                if (Convert.ToDouble(valueToString) > 0)
                {

                    // Positive values get SymbolForPositive between the prefix and the number.
                    // Negative values get no extra symbol, since the formatted number carries its
                    // own minus sign, and zero gets SymbolForZero.
                    valueToTextBox = rlProperties.TextPreffix + rlProperties.SymbolForPositive + valueWithSeparator + rlProperties.TextSuffix;

                }
                else if (Convert.ToDouble(valueToString) < 0)
                {

                    valueToTextBox = rlProperties.TextPreffix + valueWithSeparator + rlProperties.TextSuffix;
                }
                else
                {
                    valueToTextBox = rlProperties.TextPreffix + rlProperties.SymbolForZero + valueWithSeparator + rlProperties.TextSuffix;
                }

                return valueToTextBox;


            }
            catch
            {
                return "0";
            }



        } // end of SetRLLinefFormatedValue





        // set dbText properties
        private static void SetRLTextHome(rlsettings.RLProperties rlProperties, Line _line, DBText dbText)
        {
            // The sign of the difference picks the branch below: positive means the line runs
            // right, and zero or negative means it runs left.
            double lineLength = _line.EndPoint.X - _line.StartPoint.X;

            double xr1 = rlProperties.TextXoffset * rlProperties.Scale;
            double xr2 = rlProperties.TextYoffset * rlProperties.Scale;
            double xr3 = rlProperties.LineExtend * rlProperties.Scale;   // posunutie pretoze z LINE nechceme aby presahovala




            try
            {

                // Uses the same formulas as the public SetRLTextHome(int, bref). For a right line
                // ending at 1150, with extension 150 and X offset 50, the text goes to X 950.
                if (rlProperties.HasSymbol)
                {
                if (lineLength > 0)
                {
                    dbText.Position = new Point3d(_line.EndPoint.X - xr3 - xr1, _line.EndPoint.Y + xr2, 0);
                }
                else
                {
                    dbText.Position = new Point3d(_line.EndPoint.X + xr3 - xr1, _line.EndPoint.Y + xr2, 0);
                }
                }
                else
                {
                    // calculation text XOffset for right side left alignement
                    Extents3d textExtends = dbText.GeometricExtents;
                    // The width comes from the text's current string and style, so callers set
                    // TextString, height and style before calling this method.
                    double textLength = Math.Abs(textExtends.MaxPoint.X - textExtends.MinPoint.X);

                    // had to add textLength because of left alignement (to hide text under line when is HasSymbol false)
                    if (lineLength > 0)
                    {
                        dbText.Position = new Point3d(_line.EndPoint.X - xr3 - (xr1 + textLength), _line.EndPoint.Y + xr2, 0);
                    }
                    else
                    {
                        dbText.Position = new Point3d(_line.EndPoint.X + xr3 + xr1, _line.EndPoint.Y + xr2, 0);
                    }
                }



                // set Xrecord -> OCS for text
                Database acCurDb = HostApplicationServices.WorkingDatabase;

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {


                    // Sets the home flag. A text without an extension dictionary, such as the new
                    // text in AddRLUnit, is only moved, and its flag is written by its caller.
                    if (dbText.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(dbText.ExtensionDictionary, OpenMode.ForWrite, false);

                        if (extDic.Contains("MIBEVO-RLText"))
                        {
                            Xrecord newResult = (Xrecord)trans.GetObject(extDic.GetAt("MIBEVO-RLText"), OpenMode.ForWrite, false);

                            ResultBuffer bufRes = newResult.Data;

                            ResultBuffer newValues = new ResultBuffer();

                            newValues.Add(bufRes.AsArray()[0]);

                            newValues.Add(new TypedValue((int)DxfCode.Bool, true));

                            newResult.Data = newValues;
                        }
                    }


                    trans.Commit();
                }
            }
            catch
            {

            }



        } // end of SetRLTextHome




        // set rl symbol
        private static void SetRLSymbolHome(rlsettings.RLProperties rlProperties, Line _line, BlockReference symbolRef)
        {




            try
            {
                // Places the symbol at the line end minus the extension, toward the start. For
                // example, a right line ending at 1650 with extension 150 puts the symbol at 1500,
                // and a left line ending at -1650 puts it at -1500, with Z set to 0.
                double rlExtend = rlProperties.LineExtend * rlProperties.Scale;
                double lineDir = _line.EndPoint.X - _line.StartPoint.X;

                if (lineDir > 0)
                {
                    symbolRef.Position = new Point3d(_line.EndPoint.X - rlExtend, _line.EndPoint.Y, 0);
                }
                else
                {
                    symbolRef.Position = new Point3d(_line.EndPoint.X + rlExtend, _line.EndPoint.Y, 0);
                }
            }
            catch
            {

            }




        } // end of SetRLSymbolHome







        // Check if BlockReference is RL block - must contain extDict with Xrecord called "MIBEVO-RL"
        public static bool IsRL(BlockReference bref)
        {
            // Tests only whether the referenced record carries the properties entry. A record that
            // has it but contains no units still counts as RL.
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            bool result = false;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);

                    if (btr.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(btr.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RL"))
                        {
                            result = true;
                        }
                    }


                    trans.Commit();
                }

                return result;

            }
            catch
            {
                return false;
            }




        } // end of IsRL




        /// <summary>
        /// The same test given a record instead of a reference. The record only needs to be
        /// readable, since just its dictionary is opened here.
        /// </summary>
        public static bool IsRL(BlockTableRecord btrec)
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            bool result = false;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    if (btrec.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)trans.GetObject(btrec.ExtensionDictionary, OpenMode.ForRead, false);
                        if (extDic.Contains("MIBEVO-RL"))
                        {
                            result = true;
                        }
                    }


                    trans.Commit();
                }

                return result;

            }
            catch
            {
                return false;
            }




        } // end of IsRL (BTR)






        // Return RLID of RL Symbol if is picked
        public static int GetSelectedRLUnitId(Point3d pickPoint, BlockReference bref)
        {

            // Unlike the rest of the class, uses the active document's database and editor,
            // because the pick runs through that document's editor.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;
            Editor ed = doc.Editor;

            // picking nested block
            PromptNestedEntityOptions nesOptsLine = new PromptNestedEntityOptions("");
            // With a non-interactive pick point, GetNestedEntity selects at the given point
            // without prompting the user.
            nesOptsLine.NonInteractivePickPoint = pickPoint;
            nesOptsLine.UseNonInteractivePickPoint = true;
            PromptNestedEntityResult nesResLine = ed.GetNestedEntity(nesOptsLine);

            ObjectId pickedObjectID = nesResLine.ObjectId;

            // for checkIsSymbol marked block
            int selectedRLId = -1;
            // error status means that nothing was picked at the point
            if (nesResLine.Status != PromptStatus.Error)
            {

                try
                {

                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {


                        // GetContainers lists the references enclosing the picked entity,
                        // innermost first. Two containers means the pick hit geometry inside a
                        // symbol nested in the RL reference, and index 0 is that symbol.
                        ObjectId[] listOfNestedEntities = nesResLine.GetContainers();

                        // for symbols
                        if (listOfNestedEntities.Length == 2)
                        {

                            DBObject dbO = trans.GetObject(listOfNestedEntities[0], OpenMode.ForRead);

                            if (!(dbO is BlockReference))
                            {
                                dbO.Dispose();
                                // Returning inside the using block disposes the transaction
                                // without commit, which only discards read access here.
                                return selectedRLId;
                            }

                            BlockReference blockRef = (BlockReference)dbO;

                            if (IsRLSymbol(blockRef))
                            {
                                selectedRLId = GetRLSymbolId(blockRef);
                                dbO.Dispose();
                                blockRef.Dispose();
                            }

                        }
                        else
                        {
                            // With any other container count, the picked entity itself is tested.
                            // A unit's line or text gives its id, and anything else leaves -1.
                            Entity entRLLine = (Entity)trans.GetObject(pickedObjectID, OpenMode.ForRead);
                            if (entRLLine is Line)
                            {
                                if (IsRLLine((Line)entRLLine))
                                {
                                    selectedRLId = GetRLLineId((Line)entRLLine);
                                }

                            } else if (entRLLine is DBText)
                            {
                                if (IsRLText((DBText)entRLLine))
                                {
                                    selectedRLId = GetRLTextId((DBText)entRLLine);
                                }
                            }
                        }








                        trans.Commit();

                    }

                    return selectedRLId;
                }
                catch
                {

                    return -1;

                }
            } else
            {
                return -1;
            }
        } // end of GetSelectedRLUnitId



        /// <summary>
        /// Returns the line, text and symbol carrying RLUnitId, with null for any that is not
        /// found. There is no try here, so exceptions reach the caller, and the returned entities
        /// are closed once the transaction ends.
        /// </summary>
        public static rlsettings.RLUnitComponents GetRLUnitComponents(int RLUnitId, BlockReference bref)
        {

            Database acCurDb = HostApplicationServices.WorkingDatabase;


            rlsettings.RLUnitComponents newUnit = null;

            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {

                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);


                Line rl_Line = null;
                DBText rl_Text = null;
                BlockReference rl_Symbol = null;

                foreach (ObjectId objID in btr)
                {
                    Entity entity = (Entity)trans.GetObject(objID, OpenMode.ForWrite);

                    // select components by selected ID
                    if (entity is Line)
                    {
                        if (IsRLLine((Line)entity))
                        {
                            if (GetRLLineId((Line)entity) == RLUnitId)
                            {
                                rl_Line = (Line)entity;
                            }
                        }
                    }
                    else if (entity is DBText)
                    {
                        // identifying Text by ID
                        if (IsRLText((DBText)entity))
                        {
                            if (GetRLTextId((DBText)entity) == RLUnitId)
                            {
                                rl_Text = (DBText)entity;
                            }
                        }
                    }
                    else if (entity is BlockReference)
                    {
                        // identifying Symbol by ID
                        if (IsRLSymbol((BlockReference)entity))
                        {
                            if (GetRLSymbolId((BlockReference)entity) == RLUnitId)
                            {
                                rl_Symbol = (BlockReference)entity;
                            }
                        }
                    }
                }

                // return components as a class (contraint to return multiple values)
                newUnit = new rlsettings.RLUnitComponents(rl_Line, rl_Text, rl_Symbol, RLUnitId);


                trans.Commit();
            }


            return newUnit;



        } // end of GetRLUnitComponents




        // po natahani bloku sa RL zachova ako kategoria polilinia atd, co by mala byt blocka
        // tato metoda - resize RL je riesenie kedy sa blockreferencia znova vykresli s nasledne stlaceni
        // tlacitka RL SET
        public static void RedrawRL(BlockReference bref)
        {


            Database acCurDb = HostApplicationServices.WorkingDatabase;

            try
            {

                using (Transaction transRes = acCurDb.TransactionManager.StartTransaction())
                {
                    // The reference is opened for write in a committed transaction, which flags it
                    // as modified so that its display is updated. Assigning the same position to
                    // bref leaves the geometry unchanged.
                    Entity _entityRef = (Entity)transRes.GetObject(((Autodesk.AutoCAD.GraphicsInterface.Drawable)bref).Id, OpenMode.ForWrite);

                    

                    bref.Position = bref.Position;  // does not change anything

                    transRes.Commit();
                }
            }
            catch
            {

            }
        } // end of RedrawRL






        /// <summary>
        /// When the record is shared by more than one reference, gives blockRef its own anonymous
        /// copy, so that later edits to its units leave the other references alone. Returns true
        /// only when a copy was made; a record used by one reference is left as it is.
        /// </summary>
        public static bool BTRDeepClone(BlockReference blockRef)
        {



            Database acCurDb = HostApplicationServices.WorkingDatabase;


            ObjectIdCollection ids = new ObjectIdCollection();

            bool result = false;

            try
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite);

                    // select ACTUAL btr
                    BlockTableRecord actualBtr = (BlockTableRecord)trans.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead);

                    // Asks for direct references only, without forcing validity, so the count
                    // reflects references that point straight at this record.
                    ObjectIdCollection btrCol = actualBtr.GetBlockReferenceIds(true, false);

                    if (btrCol.Count > 1)
                    {

                        // create new BTR and add to block table
                        // right-generate name of new created BTR
                        BlockTableRecord newBtr = new BlockTableRecord();
                        newBtr.Name = "*U";
                        ObjectId newBtrId = bt.Add(newBtr);

                        trans.AddNewlyCreatedDBObject(newBtr, true);

                        // rewrite properties from ext dictionary to the new BTR
                        // get properties from selected (actual block reference)
                        rlsettings.RLProperties rlProp = GetRLProperties(blockRef);
                        if(rlProp == null)
                        {
                            // Returning here disposes the transaction without commit, so the new
                            // record added above is discarded.
                            return false;
                        }

                        // Writes the copied properties to the new record in a nested transaction,
                        // before its entities are cloned.
                        WrightXRecordToBTR(newBtr, rlProp);

                        // clone RL entities inside BTR
                        foreach (ObjectId entId in actualBtr)
                        {
                            ids.Add(entId);
                        }

                        IdMapping mapping = new IdMapping();
                        // The deep clone copies every entity into the new record, including the
                        // attribute definition and each entity's extension dictionary. Unit tags
                        // and ids therefore carry over unchanged.
                        acCurDb.DeepCloneObjects(ids, newBtrId, mapping, false);

                        // The reference now uses the copy. Assigning BlockTableRecord needs
                        // blockRef open for write in the caller's context, and its existing
                        // attribute references stay attached.
                        blockRef.BlockTableRecord = newBtrId;

                        mapping.Dispose();

                        result = true;

                    }

                    trans.Commit();
                }

                return result;
            }
            catch
            {
                return false;
            }


        }  // end of BTRDeepClone



        private static void CreateTriaSymbol()
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;

            try
            {

                // creating new block definiton
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite);
                    BlockTableRecord newBtr = new BlockTableRecord();
                    // Uses a fixed name, so callers check bt.Has first. Adding a second record
                    // with this name would throw, and the catch would then leave the drawing
                    // unchanged.
                    newBtr.Name = "_RLTRIA";
                    ObjectId newBtrId = bt.Add(newBtr);

                    trans.AddNewlyCreatedDBObject(newBtr, true);

                    // The three lines form a triangle with its apex at the origin and its base 3
                    // units above, from X -3 to 3. The insertion point therefore sits on the level
                    // line, and the triangle points down to it, spanning 600 by 300 at Scale 100.
                    Line newline1 = new Line(new Point3d(0, 0, 0), new Point3d(3, 3, 0));
                    Line newline2 = new Line(new Point3d(3, 3, 0), new Point3d(-3, 3, 0));
                    Line newline3 = new Line(new Point3d(-3, 3, 0), new Point3d(0, 0, 0));

                    newBtr.AppendEntity(newline1);
                    newBtr.AppendEntity(newline2);
                    newBtr.AppendEntity(newline3);

                    // definition triagonale properties
                    newline1.Layer = "0";
                    newline2.Layer = "0";
                    newline3.Layer = "0";
                    newline1.Linetype = "CONTINUOUS";
                    newline2.Linetype = "CONTINUOUS";
                    newline3.Linetype = "CONTINUOUS";
                    newline1.LineWeight = LineWeight.ByLayer;
                    newline2.LineWeight = LineWeight.ByLayer;
                    newline3.LineWeight = LineWeight.ByLayer;
                    // A color index of 0 makes the triangle take the color set on each symbol
                    // reference by AddRLUnit and SetRLProperties.
                    newline1.ColorIndex = 0; // mark as ByBlock
                    newline2.ColorIndex = 0;
                    newline3.ColorIndex = 0;

                    trans.AddNewlyCreatedDBObject(newline1, true);
                    trans.AddNewlyCreatedDBObject(newline2, true);
                    trans.AddNewlyCreatedDBObject(newline3, true);



                    trans.Commit();


                }
            }
            catch
            {

            }
        }


    } // end of class RLv1
} // end of namespace
