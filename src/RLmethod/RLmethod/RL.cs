/*
 * Reads RL data back out of AutoCAD drawings: unit IDs and counts from the entities inside a
 * reference's block definition, settings from a "MIBEVO-RL2" Xrecord on that definition, and
 * per-unit overrides from a "MIBEVO-RL_UNIT_OVERRIDE" Xrecord on a unit's symbol reference. Most
 * methods run inside the caller's top transaction and throw NotTopTransaction, after an alert,
 * when none is active. GetRLProperties can instead start its own open-close transaction, which is
 * how GetRLProperties_OCTRX reads settings from a block table record id alone. The public
 * GetRLUnitOverride gathers the line, text, symbol and leader that share one unit id, reads the
 * block's settings, and passes both to the private overload. That overload merges stored override
 * flags with values measured from the geometry. Failures are mostly swallowed and turned into -1,
 * null or a partial list rather than rethrown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace RLmethod
{
    public partial class RL
    {        
        #region GetStuff
        /// <summary>
        /// Returns the int held as the first value of the "MIBEVO-RLSymbol" Xrecord in the symbol
        /// reference's extension dictionary. It returns -1 when the reference has no extension
        /// dictionary or no such entry, and also when reading or casting fails.
        /// </summary>
        private static int GetRLSymbolId(BlockReference symbolReference)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // The caller's top transaction is borrowed, not started, so objects opened here stay
            // owned by it; this method never commits or disposes it.
            Transaction acTrans = db.TransactionManager.TopTransaction;

            // No active top transaction means GetObject has nothing to open through, so the method
            // alerts and throws instead of returning a sentinel.
            if (acTrans == null)
            {
                Application.ShowAlertDialog("No transaction GetRLSymbolId");
                Autodesk.AutoCAD.Runtime.Exception ex = new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
                throw (ex);
            }
            int id = -1;
            try
            {
                {
                    if (symbolReference.ExtensionDictionary != ObjectId.Null)
                    {
                        var extDic = (DBDictionary)acTrans.GetObject(symbolReference.ExtensionDictionary, OpenMode.ForRead);
                        if (extDic.Contains("MIBEVO-RLSymbol"))
                        {
                            var xRec = (Xrecord)acTrans.GetObject(extDic.GetAt("MIBEVO-RLSymbol"), OpenMode.ForRead);
                            // Only the first TypedValue is used. The (int) cast is an exact
                            // unboxing, so a value stored as any other type throws and the catch
                            // turns it into -1.
                            var t = xRec.Data.AsArray()[0];
                            id = (int)t.Value;
                        }
                    }
                }
                return id;
            }
            catch (System.Exception) { return -1; }
        }

        /// <summary>
        /// Returns the highest id among the RL lines in the definition that bref points to, for
        /// example 7 when the lines carry ids 3 and 7. A definition with no RL lines gives 0, and
        /// any failure gives -1.
        /// </summary>
        private static int GetRLlastID( BlockReference bref)
        {
            
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction acTrans = db.TransactionManager.TopTransaction;

            if (acTrans == null)
            {
                Application.ShowAlertDialog("No transaction GetRLlastID");
                Autodesk.AutoCAD.Runtime.Exception ex = new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
                throw (ex);
            }
            List<int> ids = new List<int> { 0 };
            try
            {
                {
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(bref.BlockTableRecord, OpenMode.ForWrite);
                    // Every entity in the definition is opened and checked, but only Line entities
                    // that IsRLLine accepts contribute ids.
                    foreach (ObjectId id in acBlkTblRec)
                    {
                        Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
                        if (ent is Line)
                        {
                         if (IsRLLine((Line)ent))
                            {
                                ids.Add(GetRLLineId((Line)ent));                                          
                            }                        
                        }                        
                    }                    
                }
                return ids.Max();
            }
            catch (System.Exception) { return -1; }

            
        }

        /// <summary>
        /// Collects the id of every RL line in bref's definition, in the order the definition
        /// enumerates them, without removing duplicates.
        /// </summary>
        public static List <int > GetAllRLUnitsIds(BlockReference bref)
        {
            List<int> ids = new List<int>();
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction acTrans = db.TransactionManager.TopTransaction;

            if (acTrans == null)
            {
                Application.ShowAlertDialog("No transaction GetAllRLUnitsIds");
                Autodesk.AutoCAD.Runtime.Exception ex = new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
                throw (ex);
            }
            try
            {
                {
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId id in acBlkTblRec)
                    {
                        Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
                        if (ent is Line)
                        {
                            if (IsRLLine((Line)ent))
                            {
                                ids.Add(GetRLLineId((Line)ent));
                            }
                        }
                    }
                }
                return ids;
            }
            catch (System.Exception) { return ids; }
            
        }

        /// <summary>
        /// Counts the RL lines in bref's definition with the same filter as GetAllRLUnitsIds. A
        /// count of 0 means no units, while -1 means the scan failed.
        /// </summary>
        public static int GetNumberOfRLUnits(BlockReference bref)
        {
            int numberOfUnits = 0;

            Database db = HostApplicationServices.WorkingDatabase;
            Transaction acTrans = db.TransactionManager.TopTransaction;

            if (acTrans == null)
            {
                Application.ShowAlertDialog("No transaction GetNumberOfRLUnits");
                Autodesk.AutoCAD.Runtime.Exception ex = new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
                throw (ex);
            }
            try
            {
                {
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId id in acBlkTblRec)
                    {
                        Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
                        if (ent is Line)
                        {
                            if (IsRLLine((Line)ent))
                            {
                                numberOfUnits += 1;
                            }
                        }
                    }
                }
                return numberOfUnits;
            }
            catch (System.Exception) { return -1; }
            
        }


        /// <summary>
        /// Reads RL settings starting from a block table record id instead of a reference, and
        /// needs no top transaction. It uses the first direct, non-forced reference of that
        /// definition.
        /// </summary>
        public static RLsettings.RLProperties GetRLProperties_OCTRX(ObjectId btrecId)
        {
            RLsettings.RLProperties rlProperties = new RLsettings.RLProperties();

            Database db = HostApplicationServices.WorkingDatabase;

            try
            {
                using (Transaction acTrans = db.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockTableRecord blkTableRec = (BlockTableRecord)acTrans.GetObject(btrecId, OpenMode.ForRead);
                    ObjectIdCollection ids = blkTableRec.GetBlockReferenceIds(true, false);
                    // A definition with no references returns the freshly constructed
                    // RLProperties, not null; null comes only from an exception.
                    if (ids.Count != 0)
                    {
                        BlockReference bref = (BlockReference)acTrans.GetObject(ids[0], OpenMode.ForRead);
                        // OpenCloseTransaction makes GetRLProperties start its own open-close
                        // transaction rather than look for a top transaction, which may not exist
                        // here.
                        rlProperties = GetRLProperties(bref, TransactionType.OpenCloseTransaction);
                    }
                }
                return rlProperties;
            }
            catch (System.Exception) { return null; }

            
        }

        /// <summary>
        /// Builds RLProperties from the positional values of the "MIBEVO-RL2" Xrecord on bref's
        /// block definition. SymbolName and TextStyle are then replaced from the definition's own
        /// block reference and MText, and Name comes from bref's attribute. whatTransaction picks
        /// between the caller's top transaction and a private open-close transaction.
        /// </summary>
        public static RLsettings.RLProperties GetRLProperties(BlockReference bref, TransactionType whatTransaction)
        {
            RLsettings.RLProperties rlProperties = new RLsettings.RLProperties();            

            Database db = HostApplicationServices.WorkingDatabase;                        
            Transaction acTrans = null;

            if (whatTransaction == TransactionType.TopTransaction)
            {
                acTrans = db.TransactionManager.TopTransaction;

                if (acTrans == null)
                {
                    Application.ShowAlertDialog("No transaction GetRLProperties");
                    Autodesk.AutoCAD.Runtime.Exception ex = new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
                    throw (ex);
                }
            }
            else if (whatTransaction == TransactionType.OpenCloseTransaction)
            {
                // For any whatTransaction other than the two handled values, acTrans stays null,
                // the first GetObject throws, and the outer catch returns null.
                acTrans = db.TransactionManager.StartOpenCloseTransaction();
            }

            try
            {
                // A using over null is legal in C#, so only the open-close transaction started
                // above is disposed; the caller's top transaction is left alive.
                using (whatTransaction == TransactionType.OpenCloseTransaction ? acTrans : null)
                {
                    BlockTableRecord btrec = (BlockTableRecord)acTrans.GetObject(bref.BlockTableRecord,
                                         OpenMode.ForRead);

                    if (btrec.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extDic = (DBDictionary)acTrans.GetObject(btrec.ExtensionDictionary, OpenMode.ForRead);

                        // Without this entry the properties keep their constructor defaults, and
                        // only SymbolName, TextStyle and Name are filled in by the scans below.
                        if (extDic.Contains("MIBEVO-RL2"))
                        {
                            Xrecord xrec = (Xrecord)acTrans.GetObject(extDic.GetAt("MIBEVO-RL2"),
                                 OpenMode.ForRead);

                            // Positions 0 to 16 are required. A short record or a value of another
                            // boxed type throws through to the outer catch, which makes the whole
                            // method return null.
                            TypedValue tv = xrec.Data.AsArray()[0];
                            rlProperties.BaseLevel = (double)tv.Value;

                            tv = xrec.Data.AsArray()[1];
                            rlProperties.Scale = (double)tv.Value;

                            tv = xrec.Data.AsArray()[2];
                            rlProperties.TextSize = (double)tv.Value;

                            tv = xrec.Data.AsArray()[3];
                            rlProperties.TextXoffset = (double)tv.Value;

                            tv = xrec.Data.AsArray()[4];
                            rlProperties.TextYoffset = (double)tv.Value;

                            tv = xrec.Data.AsArray()[5];
                            rlProperties.TextPreffix = (string)tv.Value;

                            tv = xrec.Data.AsArray()[6];
                            rlProperties.TextSuffix = (string)tv.Value;

                            tv = xrec.Data.AsArray()[7];
                            rlProperties.TextScaleValueFactor = (double)tv.Value;

                            tv = xrec.Data.AsArray()[8];
                            rlProperties.Precision = (int)tv.Value;

                            tv = xrec.Data.AsArray()[9];
                            rlProperties.TextColor = (short)tv.Value;

                            tv = xrec.Data.AsArray()[10];
                            rlProperties.TextStyle = (string)tv.Value;

                            tv = xrec.Data.AsArray()[11];
                            rlProperties.SymbolForPositive = (string)tv.Value;

                            tv = xrec.Data.AsArray()[12];
                            rlProperties.SymbolForZero = (string)tv.Value;

                            tv = xrec.Data.AsArray()[13];
                            rlProperties.LineExtend = (double)tv.Value;

                            tv = xrec.Data.AsArray()[14];
                            rlProperties.LineColor = (short)tv.Value;

                            tv = xrec.Data.AsArray()[15];
                            // Flags are read through Convert.ToInt32, so any stored numeric type
                            // works; zero means false and any other value means true.
                            if (Convert.ToInt32(tv.Value) == 0)
                            { rlProperties.HasSymbol = false; }
                            else { rlProperties.HasSymbol = true; }

                            tv = xrec.Data.AsArray()[16];                            
                            rlProperties.SymbolName = (string)tv.Value;

                            // Position 17 is optional. A record with only 17 values fails the
                            // index here and falls back to "." as the separator.
                            try
                            {
                                tv = xrec.Data.AsArray()[17];
                                rlProperties.DecimalSeparator = (string)tv.Value;
                            }
                            catch { rlProperties.DecimalSeparator = "."; }

                            try
                            {
                                // Positions 18 to 33 succeed or fail as one group. If any one is
                                // missing or mistyped, the catch overwrites all sixteen with
                                // defaults, including the ones already read. A 25-value record
                                // reads 18 to 24, fails at 25, and ends with UnitFormat reset to
                                // 1.
                                tv = xrec.Data.AsArray()[18];
                                rlProperties.UnitFormat = (int)tv.Value;
                                tv = xrec.Data.AsArray()[19];
                                rlProperties.FractionFormat = (int)tv.Value;
                                tv = xrec.Data.AsArray()[20];
                                if (Convert.ToInt32(tv.Value) == 0)
                                { rlProperties.HasLeader = false; }
                                else { rlProperties.HasLeader = true; }

                                tv = xrec.Data.AsArray()[21];
                                rlProperties.LeaderOffset = (double)tv.Value;

                                tv = xrec.Data.AsArray()[22];
                                if (Convert.ToInt32(tv.Value) == 0)
                                { rlProperties.IsLeaderPerpendicular = false; }
                                else { rlProperties.IsLeaderPerpendicular = true; }

                                tv = xrec.Data.AsArray()[23];
                                if (Convert.ToInt32(tv.Value) == 0)
                                { rlProperties.HasLeaderFixLength = false; }
                                else { rlProperties.HasLeaderFixLength = true; }

                                tv = xrec.Data.AsArray()[24];
                                rlProperties.LeaderLength = (double)tv.Value;

                                tv = xrec.Data.AsArray()[25];
                                rlProperties.SymbolOrientation = (int)tv.Value;

                                tv = xrec.Data.AsArray()[26];
                                if (Convert.ToInt32(tv.Value) == 0)
                                { rlProperties.IsSymbolHorizontallyMirrored = false; }
                                else { rlProperties.IsSymbolHorizontallyMirrored = true; }

                                tv = xrec.Data.AsArray()[27];
                                if (Convert.ToInt32(tv.Value) == 0)
                                { rlProperties.IsSymbolVerticallyMirrored = false; }
                                else { rlProperties.IsSymbolVerticallyMirrored = true; }

                                tv = xrec.Data.AsArray()[28];
                                rlProperties.TextLineSpacingFactor = (double)tv.Value;

                                tv = xrec.Data.AsArray()[29];
                                if (Convert.ToInt32(tv.Value) == 0)
                                { rlProperties.HasTextBackground = false; }
                                else { rlProperties.HasTextBackground = true; }

                                tv = xrec.Data.AsArray()[30];
                                rlProperties.LandingDistance = (double)tv.Value;

                                tv = xrec.Data.AsArray()[31];
                                rlProperties.LeaderAttachement = (int)tv.Value;

                                tv = xrec.Data.AsArray()[32];
                                rlProperties.LandingGap = (double)tv.Value;

                                tv = xrec.Data.AsArray()[33];
                                if (Convert.ToInt32(tv.Value) == 0)
                                { rlProperties.HasTextTTFCorrection = false; }
                                else { rlProperties.HasTextTTFCorrection = true; }
                            }

                            catch 
                            {
                                // Defaults for records that lack the 18–33 group.
                                rlProperties.UnitFormat =1;
                                rlProperties.FractionFormat = 0;
                                rlProperties.HasLeader = false;
                                rlProperties.LeaderOffset = 1;
                                rlProperties.IsLeaderPerpendicular = true;
                                rlProperties.HasLeaderFixLength = false;
                                rlProperties.LeaderLength = 10; ;
                                rlProperties.SymbolOrientation = 0;
                                rlProperties.IsSymbolHorizontallyMirrored = false;
                                rlProperties.IsSymbolVerticallyMirrored = false;
                                rlProperties.TextLineSpacingFactor = 1;
                                rlProperties.HasTextBackground = false;
                                rlProperties.LandingDistance = 5;
                                rlProperties.LeaderAttachement = 1;
                                rlProperties.LandingGap = 1;
                                rlProperties.HasTextTTFCorrection = false;
                            }

                            try
                            {
                                // Position 34 is read on its own, so its absence only resets
                                // LeaderVerticalAttachement to 0 and leaves the earlier groups
                                // intact.
                                tv = xrec.Data.AsArray()[34];
                                rlProperties.LeaderVerticalAttachement = (int)tv.Value;
                            }
                            catch
                            {
                                rlProperties.LeaderVerticalAttachement= 0;
                            }

                            try
                            {
                                // Position 35 defaults to true when absent, so records without it
                                // still count as having a line.
                                tv = xrec.Data.AsArray()[35];
                                if (Convert.ToInt32(tv.Value) == 0)
                                { rlProperties.HasLine = false; }
                                else { rlProperties.HasLine = true; }
                            }
                            catch
                            {
                                rlProperties.HasLine = true;
                            }
                            
                        }
                    }
                    // Get the symbol and text style name
                    bool findSymbolName = false; bool findStyleName = false;

                    // The definition's entities override the stored SymbolName and TextStyle.
                    // Until both kinds have been seen, a later block reference or MText overwrites
                    // an earlier one, and the loop stops as soon as both have been found.
                    foreach (ObjectId id in btrec)
                    {
                        // The third argument false means erased entities are not opened. The cast
                        // to Entity assumes every object in the definition is an entity.
                        var obj = (Entity)acTrans.GetObject(id, OpenMode.ForRead, false);
                        if (obj is BlockReference)
                        {
                            BlockReference br = (BlockReference)obj;
                            rlProperties.SymbolName = br.Name;
                            findSymbolName = true;
                        }
                        else if (obj is MText)
                        {
                            MText mText = (MText)obj;
                            rlProperties.TextStyle = mText.TextStyleName;
                            findStyleName = true;
                        }

                        if (findSymbolName && findStyleName) { break; }
                    }

                    var collection = bref.AttributeCollection;
                    try
                    {
                        // Name ends up as the TextString of the last attribute in bref's
                        // collection. With no attributes it keeps its default, and only a failure
                        // while reading sets "Section1".
                        foreach (ObjectId id in collection)
                        {
                            AttributeReference ar = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                            rlProperties.Name = ar.TextString;
                        }

                    }
                    catch
                    {
                        rlProperties.Name = "Section1";
                    }
                }
                return rlProperties;
            }
            catch (System.Exception) { return null; }

        }
        #endregion

        #region Sakriveno        
        /// <summary>
        /// Finds the line, text, symbol and leader polyline inside bref's definition that carry
        /// RLUnitId, then builds that unit's override from them plus the block's settings. When
        /// several entities of one kind match, the last one enumerated wins.
        /// </summary>
        public static RLsettings.RLUnitOverride GetRLUnitOverride(int RLUnitId, BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction acTrans = db.TransactionManager.TopTransaction;

            if (acTrans == null)
            {
                Application.ShowAlertDialog("No transaction GetRLUnitOverride");
                Autodesk.AutoCAD.Runtime.Exception ex = new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
                throw (ex);
            }

            BlockReference symbolRef = null;
            Line _line = null;
            MText mText = null;
            Polyline _polyline = null;
            RLsettings.RLUnitOverride overRideProperties = null;

            try
            {
                {
                    BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId id in btr)
                    {
                        Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
                        // This Line test stands apart from the else-if chain below. A Line also
                        // runs the MText test, fails it, and then fails the other type tests
                        // without effect.
                        if (ent is Line)
                        {
                            if (IsRLLine((Line)ent))
                            {
                                if (GetRLLineId((Line)ent) == RLUnitId)
                                {
                                    _line = (Line)ent;
                                }
                            }
                        }
                        if (ent is MText)
                        {
                            if (IsRLText((MText)ent))
                            {
                                if (GetRLTextId((MText)ent) == RLUnitId)
                                {
                                    mText = (MText) ent;
                                }
                            }
                        }
                        else if (ent is BlockReference)
                        {
                            if (IsRLSymbol((BlockReference)ent))
                            {
                                if (GetRLSymbolId((BlockReference)ent) == RLUnitId)
                                {
                                    symbolRef = (BlockReference)ent;
                                }
                            }
                        }
                        else if (ent is Polyline)
                        {
                            if (IsRLLeader((Polyline)ent))
                            {
                                if (GetRLLeaderId((Polyline)ent) == RLUnitId)
                                {
                                    _polyline = (Polyline)ent;
                                }
                            }
                        }
                    }
                    // The settings are read through the same top transaction, so they match the
                    // entities just opened.
                    var rlProperties = GetRLProperties(bref, TransactionType.TopTransaction);
                    // If no symbol carries this id, symbolRef is still null here; the overload
                    // then throws and catches internally, so the result is null.
                    overRideProperties = GetRLUnitOverride(_line, mText, symbolRef, _polyline, rlProperties);
                }
                return overRideProperties;
            }
            catch (System.Exception) { return null; }
        }

        /// <summary>
        /// Reads the override flags and last scale from the symbol's "MIBEVO-RL_UNIT_OVERRIDE"
        /// Xrecord and fills derived fields from the current geometry. A symbol without that entry
        /// yields a default RLUnitOverride with no derived values.
        /// </summary>
        private static RLsettings.RLUnitOverride GetRLUnitOverride(Line _line, MText mText,
            BlockReference symbolRef, Polyline _polyline, RLsettings.RLProperties rlProperties)
        {
            RLsettings.RLUnitOverride rlUo = new RLsettings.RLUnitOverride();

            Database db = HostApplicationServices.WorkingDatabase;
            Transaction acTrans = db.TransactionManager.TopTransaction;

            if (acTrans == null)
            {
                Application.ShowAlertDialog("No transaction GetRLUnitOverride");
                Autodesk.AutoCAD.Runtime.Exception ex = new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
                throw (ex);
            }

            try
            {
                {
                    if (symbolRef.ExtensionDictionary != ObjectId.Null)
                    {
                        var extDic = (DBDictionary)acTrans.GetObject(symbolRef.ExtensionDictionary, OpenMode.ForRead);
                        if (extDic.Contains("MIBEVO-RL_UNIT_OVERRIDE"))
                        {
                            var xRec = (Xrecord)acTrans.GetObject(extDic.GetAt("MIBEVO-RL_UNIT_OVERRIDE"), OpenMode.ForRead);

                            // Fixed layout: position 0 is the text, 1 to 6 are the override flags,
                            // and 7 is the scale used last. A shorter record throws and returns
                            // null.
                            var t = xRec.Data.AsArray()[0];
                            rlUo.Text = (string)t.Value;

                            t = xRec.Data.AsArray()[1];
                            if (Convert.ToInt32(t.Value) == 0)
                            { rlUo.IsTextOverride = false; }
                            else { rlUo.IsTextOverride = true; }

                            t = xRec.Data.AsArray()[2];
                            if (Convert.ToInt32(t.Value) == 0)
                            { rlUo.IsTextXPositionOverride = false; }
                            else { rlUo.IsTextXPositionOverride = true; }

                            t = xRec.Data.AsArray()[3];
                            if (Convert.ToInt32(t.Value) == 0)
                            { rlUo.IsTextYPositionOverride = false; }
                            else { rlUo.IsTextYPositionOverride = true; }

                            t = xRec.Data.AsArray()[4];
                            if (Convert.ToInt32(t.Value) == 0)
                            { rlUo.IsSymbolHorizMirredOverride = false; }
                            else { rlUo.IsSymbolHorizMirredOverride = true; }

                            t = xRec.Data.AsArray()[5];
                            if (Convert.ToInt32(t.Value) == 0)
                            { rlUo.IsSymbolVerticMirredOverride = false; }
                            else { rlUo.IsSymbolVerticMirredOverride = true; }

                            t = xRec.Data.AsArray()[6];
                            if (Convert.ToInt32(t.Value) == 0)
                            { rlUo.IsLeaderLengthOverride = false; }
                            else { rlUo.IsLeaderLengthOverride = true; }

                            t = xRec.Data.AsArray()[7];
                            // LastScaleUse is the divisor that turns measured drawing distances
                            // back into scale-independent values. Because this is double division,
                            // a stored 0 gives infinity or NaN rather than an exception.
                            rlUo.LastScaleUse = (double)t.Value;

                            // derived/calculated values

                            double[] t1 = GetRLTextXYOffset(_line, mText, symbolRef, rlProperties);
                            // Text offsets are always measured and divided, whatever the position
                            // override flags say. An X offset of 25 with LastScaleUse 50 gives
                            // TextXPosition 0.5.
                            rlUo.TextXPosition = t1[0] / rlUo.LastScaleUse;
                            rlUo.TextYPosition = t1[1] / rlUo.LastScaleUse;

                            // A scale factor of zero or below counts as mirrored. ScaleFactors
                            // (-1, 1, 1) gives horizontal true and vertical false.
                            rlUo.IsSymbolHorizMirred = (symbolRef.ScaleFactors.X > 0) ? (false) : (true);
                            rlUo.IsSymbolVerticMirred = (symbolRef.ScaleFactors.Y > 0) ? (false) : (true);
                            // Leader length is the signed X distance from vertex 1 to vertex 2,
                            // divided by the last scale. Vertices at x 10 and 40 with scale 2 give
                            // 15, and a polyline with fewer than three vertices throws, which
                            // returns null.
                            if (_polyline != null)
                            { rlUo.LeaderLength = (_polyline.GetPoint2dAt(2).X - _polyline.GetPoint2dAt(1).X) / rlUo.LastScaleUse; }

                            // values that have no override are replaced with values derived from
                            // RL opearting settings

                            if (!rlUo.IsSymbolHorizMirredOverride)
                            { rlUo.IsSymbolHorizMirred = rlProperties.IsSymbolHorizontallyMirrored; }

                            // Mirroring taken from the geometry is kept only when its override
                            // flag is set; otherwise the block-wide setting replaces it, as with
                            // the horizontal flag just above.
                            if (!rlUo.IsSymbolVerticMirredOverride)
                            { rlUo.IsSymbolVerticMirred = rlProperties.IsSymbolVerticallyMirrored; }

                            // Likewise, the measured leader length survives only when
                            // IsLeaderLengthOverride is set, and otherwise becomes the block-wide
                            // LeaderLength.
                            if (!rlUo.IsLeaderLengthOverride)
                            { rlUo.LeaderLength = rlProperties.LeaderLength; }
                        }
                    }
                }
                return rlUo;
            }
            catch (System.Exception) { return null; }
        }

        #endregion
    }
}
