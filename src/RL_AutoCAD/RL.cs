/*
 * Builds, deletes and re-lays out a level-marker unit inside the definition of a given block
 * reference, working only in the caller's top transaction and throwing when none is open. A unit
 * is four entities: a line, a multiline text, a symbol block reference and a polyline leader. Each
 * one carries an extension-dictionary Xrecord with the same integer unit id, under a key that
 * names its role. RemoveRLUnit and SetRLTextHome use those tags to find the parts again by
 * scanning the block definition. AddRLUnit places the line first, then the symbol, then moves the
 * text and draws the leader from the symbol, and finally stores the unit's override record on the
 * symbol. SetRLTextHome repeats the text-and-leader part of that order with the current settings.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

namespace RLmethod
{
	public partial class RL
    {
        
        //AutoCAD stuff
        //******************* ************************
        
        public static RLsettings.RLUnitComponents AddRLUnit(BlockReference bref, Point3d basePoint, double lenght)
        {
            // Default line object that is replaced once the end point is known; it is disposed on
            // the early return when no properties can be read.
            Line rlLine = new Line();
            RLsettings.RLUnitComponents rlUnit = null;
            
            Database db = HostApplicationServices.WorkingDatabase;
            // Uses the caller's top transaction instead of starting one, so every object created
            // here is committed or rolled back together with the caller's work.
            Transaction tr = db.TransactionManager.TopTransaction;
            
            if (tr == null)
            {
                Application.ShowAlertDialog("No transaction AddRLUnit");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
            }
            
            try
            {
                //ABBIAMO CREATO LA TRANSAZIONE
                BlockTableRecord blkRec = tr.GetObject(bref.BlockTableRecord,OpenMode.ForWrite)as BlockTableRecord;
                // The pick point arrives in world coordinates, but the entities are appended to
                // the block definition, so the inverse block transform maps it into definition
                // space and Z is then flattened. E.g. with the block inserted unscaled and
                // unrotated at (100,50,0), a pick at (110,60,5) becomes (10,10,5) and then
                // (10,10,0).
                Matrix3d mat = bref.BlockTransform;
                basePoint=basePoint.TransformBy(mat.Inverse());
                basePoint = new Point3d(basePoint.X,basePoint.Y,0);

                RLsettings.RLProperties pr = GetRLProperties(bref,RL.TransactionType.TopTransaction);
                if(pr == null)
                {
                    rlLine.Dispose();
                    return null;          
                }
                // The extension is scaled like every other size in the unit; e.g. LineExtend 2 at
                // Scale 50 adds 100 drawing units beyond the requested end.
                double lineExtension = pr.LineExtend * pr.Scale;
                // The sign of the length chooses the direction and the extension always goes past
                // the requested end. E.g. base X 10 with length -30 and extension 5 ends at X -25,
                // while a length of 0 falls to the left branch and ends at X 5.
                if(lenght>0)
                    {rlLine = new Line(basePoint, new Point3d(basePoint.X + lenght + lineExtension,basePoint.Y, basePoint.Z));
                    }
                 else
                    {rlLine = new Line(basePoint, new Point3d(basePoint.X + lenght - lineExtension, basePoint.Y, basePoint.Z));
                    } 
                rlLine.Layer = "0";
                rlLine.Linetype = "CONTINUOUS";
                rlLine.LineWeight = Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLayer;
                rlLine.ColorIndex = (int)pr.LineColor;
                // A line the settings turn off is still appended and tagged, only made invisible,
                // so the unit keeps its line.
                if (!pr.HasLine)
                {
                    rlLine.Visible = false;
                }
                blkRec.AppendEntity(rlLine);
                tr.AddNewlyCreatedDBObject(rlLine, true);
                //ABBIAMO AGGIUNTO LA LINEA PRIMA DI AGGIUNGERE L'XRECORD CON IL lastId presente nel top Transaction alla linea
                int lastId = GetRLlastID(bref);
                // A last id of -1 is treated as failure, and the method returns null before any
                // text, symbol or leader is created.
                if (lastId == -1)
                {
                    rlLine.Dispose();
                    return null;
                }
                // The unit id is one past the last id, e.g. last id 7 gives unit 8; the same value
                // is tagged on all four entities and returned in the components.
                Xrecord xrecord = new Xrecord();
                xrecord.Data = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Int32, lastId + 1) });
                // The extension dictionary has to exist before it can be opened; the key marks
                // this entity's role within the unit, and the text, symbol and leader use their
                // own keys.
                rlLine.CreateExtensionDictionary();
                DBDictionary ExtDic = tr.GetObject(rlLine.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;
                ExtDic.SetAt("MIBEVO-RLLine", xrecord);
                // The Xrecord is registered with the transaction only after it has been placed in
                // the dictionary.
                tr.AddNewlyCreatedDBObject(xrecord, true);
                MText rlText = new MText();
                rlText.TextHeight = pr.TextSize * pr.Scale;
                // A fresh override with default values formats the first label; its fields are
                // filled in only after the symbol has been oriented.
                RLsettings.RLUnitOverride rlUnitOverride = new RLsettings.RLUnitOverride();
                rlText.Contents = RL.GetRLLineFormatedValue(pr,rlUnitOverride,rlLine);
                rlText.Attachment = AttachmentPoint.BottomLeft;
                rlText.Layer = "0";
                rlText.Linetype = "CONTINUOUS";
                rlText.LineWeight = Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLayer;
                rlText.ColorIndex = (int)pr.TextColor;
                TextStyleTable textTable = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead, false) as TextStyleTable;
                ObjectId textStyleId;
                double styleWith;
                double styleAngle;
                // Falls back to the STANDARD text style when the configured style name is not in
                // the drawing's text style table.
                if (textTable.Has(pr.TextStyle))
                {
                    TextStyleTableRecord textRecord = tr.GetObject(textTable[pr.TextStyle], OpenMode.ForRead, false) as TextStyleTableRecord;
                    textStyleId = textRecord.Id;
                    styleWith = textRecord.XScale;
                    styleAngle = textRecord.ObliquingAngle;
                }

                else
                {
                    TextStyleTableRecord textRecord = tr.GetObject(textTable["STANDARD"], OpenMode.ForRead, false) as TextStyleTableRecord;
                    textStyleId = textRecord.Id;
                    styleWith = textRecord.XScale;
                    styleAngle = textRecord.ObliquingAngle;
                }
                rlText.TextStyleId = textStyleId;
                rlText.LineSpacingFactor = pr.TextLineSpacingFactor;
                rlText.BackgroundFill = pr.HasTextBackground;
                // With a background enabled the fill margin is fixed at 1.1 times the text height,
                // and settings have no say in it.
                if (pr.HasTextBackground)
                {
                    rlText.BackgroundScaleFactor = 1.1;
                }
                blkRec.AppendEntity(rlText);
                tr.AddNewlyCreatedDBObject(rlText, true);
                Xrecord xrText = new Xrecord();
                ResultBuffer rbText = new ResultBuffer();
                rbText.Add(new TypedValue((int)DxfCode.Int32, lastId + 1));
                xrText.Data = rbText;
                rlText.CreateExtensionDictionary();
                DBDictionary textExtDic = tr.GetObject(rlText.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;
                textExtDic.SetAt("MIBEVO-RLText", xrText);
                tr.AddNewlyCreatedDBObject(xrText, true);
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                BlockTableRecord symbBTRec = null;
                // The symbol uses the configured block definition when the drawing has it, and
                // otherwise uses _RLTRIA, which CreateTriaSymbol is called to provide when that
                // name is missing too.
                if (bt.Has(pr.SymbolName))
                {
                    symbBTRec = tr.GetObject(bt[pr.SymbolName], OpenMode.ForRead) as BlockTableRecord;
                }
                else
                {
                    if (!bt.Has("_RLTRIA"))
                    {
                        RL.CreateTriaSymbol();
                    }
                    symbBTRec = tr.GetObject(bt["_RLTRIA"], OpenMode.ForRead) as BlockTableRecord;

                }
                // The reference starts at the origin, and SetRLSymbolHome then places it relative
                // to the line before it is scaled and appended.
                Point3d posSimb = new Point3d(0, 0, 0);
                BlockReference symbBref = new BlockReference(posSimb, symbBTRec.Id);
                RL.SetRLSymbolHome(pr, rlLine, symbBref);
                // The symbol is scaled uniformly by the drawing scale, so one value serves X, Y
                // and Z.
                Scale3d scale = new Scale3d(pr.Scale);
                symbBref.ScaleFactors = scale;
                symbBref.Layer = "0";
                symbBref.ColorIndex = (int)pr.LineColor;
                if (!pr.HasSymbol)
                {
                    // we should hide this object
                    // but in order to keep the association with the dim line, we haven't to delete the symbol
                    symbBref.Visible = false;
                }
                blkRec.AppendEntity(symbBref);
                tr.AddNewlyCreatedDBObject(symbBref, true);
                Xrecord symbXrecord = new Xrecord();
                symbXrecord.Data = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Int32, lastId + 1) });
                symbBref.CreateExtensionDictionary();
                DBDictionary symbExtDic = tr.GetObject(symbBref.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;
                symbExtDic.SetAt("MIBEVO-RLSymbol", symbXrecord);
                tr.AddNewlyCreatedDBObject(symbXrecord, true);
                // stage 2: set the text position accounting the symbol orientation
                RL.SetRLTextHome_OnlyText(pr, rlLine, rlText, symbBref, true, true);
                //LEADER 
                //*********
                double leaderOffset = pr.Scale * pr.LeaderOffset;
                // Leader sizes in the settings are multiplied by Scale; e.g. LeaderLength 10 at
                // Scale 50 gives 500 drawing units.
                double leaderLength = pr.Scale * pr.LeaderLength;
                double landingDistance = pr.Scale * pr.LandingDistance;
                double landingGap = pr.Scale * pr.LandingGap;
                // stage 3: generate the leader
                Polyline leader = RL.CreateLeader(symbBref.Position, rlText, leaderOffset, pr.IsLeaderPerpendicular, pr.HasLeaderFixLength, leaderLength, landingDistance,pr.LeaderAttachement , landingGap, pr.LeaderVerticalAttachement);
                // The leader starts at the symbol's position and depends on where the text now
                // sits, so both have to be placed before this point.
                blkRec.AppendEntity(leader);
                tr.AddNewlyCreatedDBObject(leader, true);
                leader.Layer = "0";
                leader.Linetype = "CONTINUOUS";
                leader.LineWeight = Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLayer;
                leader.ColorIndex = (int)pr.LineColor;
                if (!pr.HasLeader)
                {
                    leader.Visible = false;
                }
                // stage 4: associate XRecord to leader
                Xrecord leaderXrecord = new Xrecord();
                leaderXrecord.Data = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Int32, lastId + 1) });
                leader.CreateExtensionDictionary();
                DBDictionary leaderExtDic = tr.GetObject(leader.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;
                leaderExtDic.SetAt("MIBEVO-RLLeader", leaderXrecord);
                tr.AddNewlyCreatedDBObject(leaderXrecord, true);
                // Orientation works on the text and leader as already placed, before the override
                // fields below are filled in.
                RL.SetRLSymbolOrientation(pr, rlUnitOverride, symbBref, rlText, leader);
                // The first override record copies the settings with every Is...Override flag
                // false and Text set to "<>". The positions and leader length are stored unscaled,
                // and LastScaleUse keeps the scale they were made under.
                rlUnitOverride.LastScaleUse = pr.Scale;
                rlUnitOverride.Text = "<>";
                rlUnitOverride.TextXPosition = pr.TextXoffset;
                rlUnitOverride.IsTextXPositionOverride = false;
                rlUnitOverride.TextYPosition = pr.TextYoffset;
                rlUnitOverride.IsTextYPositionOverride = false;
                rlUnitOverride.IsSymbolHorizMirred = pr.IsSymbolHorizontallyMirrored;
                rlUnitOverride.IsSymbolHorizMirredOverride = false;
                rlUnitOverride.IsSymbolVerticMirred = pr.IsSymbolVerticallyMirrored;
                rlUnitOverride.IsSymbolVerticMirredOverride = false;
                rlUnitOverride.LeaderLength = pr.LeaderLength;
                rlUnitOverride.IsLeaderLengthOverride = false;
                // The override state is persisted on the symbol reference of the unit.
                RL.WrightXRecordRLUnit(symbBref, rlUnitOverride);
                rlUnit = new RLsettings.RLUnitComponents(rlLine, rlText, symbBref, leader ,lastId+1);
            }

            catch
            {
                // Any exception while building returns null to the caller instead of propagating.
                return null;
            }
            
            return rlUnit;
        }
        
        /// <summary>
        /// Scans every entity in the definition of bref and erases each line, text, symbol or
        /// leader whose tag holds RLUnitId, so parts that share an id are all erased.
        /// </summary>
        public static void RemoveRLUnit(int RLUnitId, BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Application.ShowAlertDialog("No transaction RemoveRLUnit");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
            }
            
            try
            {
                BlockTableRecord blkRec = tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                // Each entity is opened for write because a match is erased in place; its runtime
                // type selects which Is/Get tag helper pair checks it.
                foreach(ObjectId id in blkRec)
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForWrite)as Entity;
                    if (ent is Line)
                    {
                        if(RL.IsRLLine(ent as Line))
                        {
                            if(RL.GetRLLineId(ent as Line) == RLUnitId)
                            {
                                ent.Erase();
                            }
                        }
                    }
                    else if (ent is MText)
                    {
                        if(RL.IsRLText(ent as MText))
                        {
                            if(RL.GetRLTextId(ent as MText) == RLUnitId)
                            {
                                ent.Erase();
                            }
                        }
                    }
                    else if (ent is BlockReference)
                    {
                        if(RL.IsRLSymbol(ent as BlockReference))
                        {
                            if(RL.GetRLSymbolId(ent as BlockReference) ==RLUnitId)
                            {
                                ent.Erase();
                            }
                        }
                    }
                    else if (ent is Polyline)
                    {
                        if(RL.IsRLLeader(ent as Polyline))
                        {
                            if(RL.GetRLLeaderId(ent as Polyline) == RLUnitId)
                            {
                                ent.Erase();
                            }
                        }
                    }
                    
                }
            }

            catch
            {
            }

        }
        
        //here we only shift the text and we adapt the leader
        //we don't care the symbol but the association to the line
        public static void SetRLTextHome(int RLUnitId, BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Application.ShowAlertDialog("No transaction SetRLTextHome");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
            }
            
            try
            {
                // The four parts are found by the same tagged scan as RemoveRLUnit; when an id
                // appears more than once, the last match in the definition wins.
                Line rlLine = null;
                MText rlText = null;
                BlockReference rlSymbol = null;
                Polyline rlLeader = null;
                
                {
                    BlockTableRecord blkRec = tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                    foreach(ObjectId id in blkRec)
                    {
                        // The entities are opened for write so the matched text, symbol and leader
                        // can be changed later in this transaction.
                        Entity ent = tr.GetObject(id, OpenMode.ForWrite)as Entity;
                        if (ent is Line)
                        {
                            if(RL.IsRLLine(ent as Line))
                            {
                                if(RL.GetRLLineId(ent as Line) == RLUnitId)
                                {
                                    rlLine = ent as Line;
                                }
                            }
                        }
                        else if (ent is MText)
                        {
                            if(RL.IsRLText(ent as MText))
                            {
                                if(RL.GetRLTextId(ent as MText) == RLUnitId)
                                {
                                    rlText = ent as MText;
                                }
                            }
                        }
                        else if (ent is BlockReference)
                        {
                            if(RL.IsRLSymbol(ent as BlockReference))
                            {
                                if(RL.GetRLSymbolId(ent as BlockReference) ==RLUnitId)
                                {
                                    rlSymbol = ent as BlockReference;;
                                }
                            }
                        }
                        else if (ent is Polyline)
                        {
                            if(RL.IsRLLeader(ent as Polyline))
                            {
                                if(RL.GetRLLeaderId(ent as Polyline) == RLUnitId)
                                {
                                    rlLeader = ent as Polyline;
                                }
                            }
                        }
                        
                    }
                    
                    //****************
                    //Get RL Property
                    RLsettings.RLProperties pr = GetRLProperties(bref , RL.TransactionType.TopTransaction);
                    if(pr == null)
                    {
                        rlLine.Dispose();
                        rlText.Dispose();
                        rlSymbol.Dispose();
                        rlLeader.Dispose();
                        return;
                    }
                    //here we've the RLproperty from our database
                    //****************    
                    RL.SetRLTextHome_OnlyText(pr,rlLine,rlText,rlSymbol,true,true);
                    // The override is read after the text has moved, and it decides the leader
                    // length. The stored override length is used when flagged, otherwise the
                    // settings length, and both are multiplied by the current Scale; e.g. override
                    // 12 at Scale 20 gives 240.
                    RLsettings.RLUnitOverride rlUnitOverride = RL.GetRLUnitOverride( rlLine, rlText, rlSymbol, rlLeader, pr);
                    //SETTING THE LEADER
                    double leaderOffset = pr.Scale * pr.LeaderOffset;
                    double landingDistance = pr.Scale * pr.LandingDistance;
                    double landingGap = pr.Scale * pr.LandingGap;
                    double LLength = 0;
                    if(!rlUnitOverride.IsLeaderLengthOverride)
                    {
                       LLength = pr.Scale * pr.LeaderLength;
                    }
                    else
                    {
                       LLength = pr.Scale * rlUnitOverride.LeaderLength;
                    }
                    
                    // Reshapes the existing leader polyline instead of creating a new one,
                    // starting from the symbol's current position.
                    RL.SetLeader(rlLeader,rlSymbol.Position,rlText, leaderOffset, pr.IsLeaderPerpendicular,pr.HasLeaderFixLength, LLength,  landingDistance, pr.LeaderAttachement, landingGap, pr.LeaderVerticalAttachement);
                    RL.SetRLSymbolOrientation(pr, rlUnitOverride, rlSymbol, rlText, rlLeader);

                    // all correlated overrides should reset after a text position move
                    rlUnitOverride.IsTextXPositionOverride = false;
                    rlUnitOverride.IsTextYPositionOverride = false;

                    // Writes the override back onto the symbol with both text-position flags
                    // cleared, so later layouts use the settings offsets again.
                    RL.WrightXRecordRLUnit(rlSymbol, rlUnitOverride);
                }
                rlLine.Dispose();
                rlText.Dispose();
                rlSymbol.Dispose();
                rlLeader.Dispose();
            }

            catch
            {
            }
        }
        
    }
}
