/*
 * Reads and edits the parts of tagged RL blocks: a Line, an MText, a symbol BlockReference and a
 * Polyline leader, all inside one block definition and linked by an integer unit id. Each part
 * carries its id in an Xrecord under its own key in its extension dictionary, and the owning block
 * record carries the "MIBEVO-RL2" key. The Is* helpers test those tags and the Get*Id helpers read
 * the id. GetAllRLUnitsIdAndLineEnd and SetRLUnitLenght use both to find parts. Every method
 * except IsRLText_OCTRX uses the caller's top transaction and throws NoActiveTransactions after an
 * alert when none is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acad = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
namespace RLmethod
{
	public partial class RL
	{
        #region GET

        #region Public
        /// <summary>
        /// Gets a dictionary consisting of RLSymbol ids and positions in drawing coords, for a RL block
        /// </summary>
        /// <param name="bref"></param>
        /// <returns></returns>
        public static Dictionary<int, Point3d> GetAllRLUnitsIdAndLineEnd(BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Point3d lineEndInDrawingCoords = new Point3d();
            Dictionary<int, Point3d> idAndLineEndDrawingCoords = new Dictionary<int, Point3d>();
            // Objects opened here belong to the caller's top transaction, so they stay valid and
            // any changes commit or roll back with the caller's work.
            Transaction tr = db.TransactionManager.TopTransaction;

            // The check sits before the try, so a missing transaction always reaches the caller as
            // an AutoCAD exception after the alert.
            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction GetAllRLUnitsIdAndLineEnd");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            try
            {
                {
                    // The loop walks the block definition, so positions are in block-local
                    // coordinates and are the same for every reference to that definition.
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId id in btr)
                    {
                        Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        // Only block references can be symbols; lines, texts and other entities in
                        // the definition are skipped.
                        if (ent is BlockReference)
                        {
                            if (IsRLSymbol((BlockReference)ent))
                            {
                                BlockReference rlsRef = (BlockReference)ent;
                                lineEndInDrawingCoords = rlsRef.Position;
                                // BlockTransform maps definition coordinates into the space
                                // holding bref. For example, a symbol at (5,0,0) in a reference
                                // inserted at (100,200,0) with scale 1 and no rotation comes out
                                // at (105,200,0).
                                Matrix3d transformToExternalCoords = bref.BlockTransform;
                                lineEndInDrawingCoords = lineEndInDrawingCoords.TransformBy(transformToExternalCoords);
                                // Add throws ArgumentException when two symbols carry the same id,
                                // and the catch passes that exception to the caller.
                                idAndLineEndDrawingCoords.Add(GetRLSymbolId(rlsRef), lineEndInDrawingCoords);
                                rlsRef.Dispose();
                            }
                        }
                    }

                }
                // An empty dictionary comes back when the definition holds no tagged symbol.
                return idAndLineEndDrawingCoords;
            }
            catch
            {
                // The catch only rethrows, so the original exception and stack trace reach the
                // caller unchanged.
                throw;
            }
        }

        #endregion

        #endregion

        #region SET

        #region Public
        /// <summary>
        /// Sets the RL unit length using the RL unit id
        /// </summary>
        /// <param name="RLUnitId"></param>
        /// <param name="bref"></param>
        /// <param name="newLenght"></param>
        public static void SetRLUnitLenght(int RLUnitId, BlockReference bref, double newLenght)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // Edits go into the caller's top transaction and are committed only when the caller
            // commits.
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction SetRLUnitLenght");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            try
            {
                {
                    // The parts are found in the shared block definition, so the new length
                    // applies to every reference of that definition.
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    // Each of the four parts stays null until the loop meets one whose id matches
                    // RLUnitId. When several parts of one kind share the id, the last one in
                    // definition order is kept.
                    Line rLLine = null;
                    MText rlText = null;
                    BlockReference rlSymbol = null;
                    Polyline rlLeader = null;

                    foreach (ObjectId id in btr)
                    {
                        // Every entity in the definition is opened for write, not only the
                        // matches. This lets the matched parts be edited later without reopening
                        // them.
                        Entity ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                        if (ent is Line)
                        {
                            if (IsRLLine((Line)ent))
                            {
                                if (GetRLLineId((Line)ent) == RLUnitId)
                                {
                                    rLLine = (Line)ent;
                                }
                            }
                        }
                        else if (ent is MText)
                        {
                            if (IsRLText((MText)ent))
                            {
                                if (GetRLTextId((MText)ent) == RLUnitId)
                                {
                                    rlText = (MText)ent;
                                }
                            }
                        }
                        else if (ent is BlockReference)
                        {
                            if (IsRLSymbol((BlockReference)ent))
                            {
                                if (GetRLSymbolId((BlockReference)ent) == RLUnitId)
                                {
                                    rlSymbol = (BlockReference)ent;
                                }
                            }
                        }
                        else if (ent is Polyline)
                        {
                            if (IsRLLeader((Polyline)ent))
                            {
                                if (GetRLLeaderId((Polyline)ent) == RLUnitId)
                                {
                                    rlLeader = (Polyline)ent;
                                }
                            }
                        }
                    }

                    // A null result ends the method after disposing the parts, leaving geometry
                    // untouched.
                    RLsettings.RLProperties rlProperties = GetRLProperties(bref, TransactionType.TopTransaction);

                    if (rlProperties == null)
                    {
                        rLLine.Dispose();
                        rlText.Dispose();
                        rlSymbol.Dispose();
                        rlLeader.Dispose();
                        return;
                    }

                    // The line runs past the measured span by LineExtend times Scale, in block
                    // units. For example, LineExtend 1 at Scale 2 gives an extension of 2.
                    double lineExtendProduct = rlProperties.LineExtend * rlProperties.Scale;
                    // The length is signed along X and is positive when the line runs rightward
                    // from its start. The extension is removed in the direction of travel. With
                    // start X 0, end X 12 and an extension of 2, oldLineLenght is 10. With end X
                    // -12, it is -10.
                    double oldLenght = rLLine.EndPoint.X - rLLine.StartPoint.X;
                    double oldLineLenght;
                   

                    if (oldLenght > 0) 
                    {
                        oldLineLenght = oldLenght - lineExtendProduct;
                    }
                    else 
                    {
                        oldLineLenght = oldLenght + lineExtendProduct;
                    }

                    // This is how far the text must shift. Going from an old span of 10 to a new
                    // length of 15 moves the text 5 units right.
                    double lineLenghtDifference = newLenght - oldLineLenght;
          
                    rLLine.EndPoint = new Point3d(rLLine.StartPoint.X + newLenght, rLLine.EndPoint.Y, 0);
                    
                    // The extension is added in the sign of newLenght, so the line keeps its
                    // overshoot on whichever side it points. With an extension of 2, a newLenght
                    // of 15 puts the end at start+17 and -15 puts it at start-17. The end keeps
                    // its Y and gets Z 0.
                    if (newLenght > 0)
                    {
                        rLLine.EndPoint = new Point3d(rLLine.StartPoint.X + newLenght + lineExtendProduct, rLLine.EndPoint.Y, 0);
                    }
                    else
                    {
                        rLLine.EndPoint = new Point3d(rLLine.StartPoint.X + newLenght - lineExtendProduct, rLLine.EndPoint.Y, 0);
                    }

                    // The symbol is placed only after the line end is final, because it is handed
                    // the updated line.
                    SetRLSymbolHome(rlProperties, rLLine, rlSymbol);
                    // The text moves by the span difference on X only, so its vertical place is
                    // unchanged before the re-homing call below.
                    rlText.Location = new Point3d(rlText.Location.X + lineLenghtDifference, rlText.Location.Y, 0);

                    // Overrides are read from the parts as they stand after the moves above. The
                    // text, leader-length and orientation steps below depend on them.
                    RLsettings.RLUnitOverride rlUnitOverride = GetRLUnitOverride(rLLine, rlText, rlSymbol, rlLeader, rlProperties);

                    //MText just needs moving explicitly
                    //Use offsets for both X & Y if position fields have override data saved
                    //Offsets args thus set as true = inverse of the override booleans because of word phrasings
                    SetRLTextHome_OnlyText(rlProperties, rLLine, rlText, rlSymbol, !rlUnitOverride.IsTextXPositionOverride, !rlUnitOverride.IsTextYPositionOverride);

                    // Leader distances are style values in drawing units multiplied by Scale. For
                    // example, LeaderOffset 1.5 at Scale 2 gives 3.
                    double leaderOffset = rlProperties.Scale * rlProperties.LeaderOffset;

                    double landingDistance = rlProperties.Scale * rlProperties.LandingDistance;

                    double landingGap = rlProperties.Scale * rlProperties.LandingGap;

                    double leaderLength = 0;

                    // A per-unit leader length override replaces the style length but is still
                    // multiplied by Scale.
                    if (!rlUnitOverride.IsLeaderLengthOverride)
                    {
                        leaderLength = rlProperties.Scale * rlProperties.LeaderLength;
                    }
                    else
                    {
                        leaderLength = rlProperties.Scale * rlUnitOverride.LeaderLength;
                    }

                    // The leader is built from the symbol's current Position and the text as just
                    // placed. It must therefore follow the symbol and text steps, or it would
                    // attach to the old locations.
                    SetLeader(rlLeader, rlSymbol.Position, rlText, leaderOffset, rlProperties.IsLeaderPerpendicular, rlProperties.HasLeaderFixLength, leaderLength, landingDistance, rlProperties.LeaderAttachement, landingGap, rlProperties.LeaderVerticalAttachement);
                    // Orientation comes last so it sees the symbol, text and leader in their final
                    // places.
                    SetRLSymbolOrientation(rlProperties, rlUnitOverride, rlSymbol, rlText, rlLeader);

                    // Disposal happens only here and on the early return above. An exception
                    // before this point goes to the rethrow without it.
                    rLLine.Dispose();
                    rlText.Dispose();
                    rlSymbol.Dispose();
                    rlLeader.Dispose();
                }
            }
            catch
            {
                // The catch only rethrows, so any failure in the edit reaches the caller and the
                // caller decides whether to abort the transaction.
                throw;
            }
        }


        #endregion

        #endregion


        #region Query

        #region Public
        /// <summary>
        /// Checks if the argument is extension dictionary tagged as the MibeVo2 RL graphic, Line
        /// </summary>
        /// <param name="_line"></param>
        /// <returns></returns>
        private static bool IsRLLine(Line _line)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            bool isRLLine = false;
            // The tag check reads the owner block record and extension dictionaries through the
            // caller's top transaction.
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction IsRLLine");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            try
            {
                {
                    // A line counts only when both its owning block record has the "MIBEVO-RL2"
                    // key and the line itself has the "MIBEVO-RLLine" key. A tagged line inside an
                    // untagged block is rejected.
                    ObjectId ownerBlockId = _line.BlockId;
                    // With openErased false, an erased owner makes GetObject throw, and the catch
                    // turns that into false.
                    BlockTableRecord ownerBlockTableRecord = (BlockTableRecord)tr.GetObject(ownerBlockId, OpenMode.ForRead, false);

                    // An owner without an extension dictionary cannot be an RL block, so the
                    // result stays false.
                    if (ownerBlockTableRecord.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary ownerRLXRecordDict =
                            tr.GetObject(ownerBlockTableRecord.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;


                        if (ownerRLXRecordDict.Contains("MIBEVO-RL2"))
                        {
                            // The entity's own dictionary is checked only after the owner passes,
                            // so untagged blocks never open their entities' dictionaries.
                            if (_line.ExtensionDictionary != ObjectId.Null)
                            {
                                DBDictionary rlLineRXRecordDict =
                                    tr.GetObject(_line.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
                                if (rlLineRXRecordDict.Contains("MIBEVO-RLLine"))
                                {
                                    isRLLine = true;
                                }
                            }
                        }
                    }
                }
                return isRLLine;
            }
            catch
            {
                // Any failure inside the try, such as a failed cast or a null dictionary from the
                // as cast, gives false instead of an exception. Only the missing-transaction case
                // throws.
                return false;
            }
        }

        /// <summary>
        /// Checks if the argument is extension dictionary tagged as the MibeVo2 RL graphic, Leader
        /// </summary>
        /// <param name="_polyline"></param>
        /// <returns></returns>
        private static bool IsRLLeader(Polyline _polyline)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            bool isRLLeader = false;
            // Same two-level test as IsRLLine, with the leader key on the polyline's own
            // dictionary.
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction IsRLLeader");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            try
            {
                {
                    // The polyline's BlockId gives the block record that owns it, which must carry
                    // the "MIBEVO-RL2" key.
                    ObjectId ownerBlockId = _polyline.BlockId;
                    BlockTableRecord ownerBlockTableRecord = (BlockTableRecord)tr.GetObject(ownerBlockId, OpenMode.ForRead, false);

                    if (ownerBlockTableRecord.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary ownerRLXRecordDict =
                            tr.GetObject(ownerBlockTableRecord.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;


                        if (ownerRLXRecordDict.Contains("MIBEVO-RL2"))
                        {
                            if (_polyline.ExtensionDictionary != ObjectId.Null)
                            {
                                DBDictionary rlLeaderRXRecordDict =
                                    tr.GetObject(_polyline.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
                                // The polyline must hold the "MIBEVO-RLLeader" key. Polylines in
                                // the block without it, such as plain linework, return false.
                                if (rlLeaderRXRecordDict.Contains("MIBEVO-RLLeader"))
                                {
                                    isRLLeader = true;
                                }
                            }
                        }
                    }
                }
                return isRLLeader;
            }
            catch
            {
                // Errors while opening the owner or the dictionaries give false, so the lookup
                // loop treats the polyline as an ordinary entity.
                return false;
            }
        }

        /// <summary>
        /// Checks if the argument is extension dictionary tagged as the MibeVo2 RL graphic, Text
        /// </summary>
        /// <param name="mText"></param>
        /// <returns></returns>
        public static bool IsRLText(MText mText)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            bool isRLText = false;
            // Same two-level test as IsRLLine, applied to MText with the "MIBEVO-RLText" key.
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction IsRLText");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            try
            {
                {
                    ObjectId ownerBlockId = mText.BlockId;
                    BlockTableRecord ownerBlockTableRecord = (BlockTableRecord)tr.GetObject(ownerBlockId, OpenMode.ForRead, false);

                    if (ownerBlockTableRecord.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary ownerRLXRecordDict =
                            tr.GetObject(ownerBlockTableRecord.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;


                        // An MText inside a block without the "MIBEVO-RL2" key is rejected even
                        // when it carries its own text tag.
                        if (ownerRLXRecordDict.Contains("MIBEVO-RL2"))
                        {
                            if (mText.ExtensionDictionary != ObjectId.Null)
                            {
                                DBDictionary rlTextRXRecordDict =
                                    tr.GetObject(mText.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
                                if (rlTextRXRecordDict.Contains("MIBEVO-RLText"))
                                {
                                    isRLText = true;
                                }
                            }
                        }
                    }
                }
                return isRLText;
            }
            catch
            {
                // Any failure gives false, so the caller cannot tell a broken tag from an untagged
                // text.
                return false;
            }
        }

        /// <summary>
        /// Updated version for running in many document / transaction cases
        /// </summary>
        /// <param name="mText"></param>
        /// <returns></returns>
        public static bool IsRLText_OCTRX(MText mText)
        {
            // Unlike IsRLText, this version needs no top transaction. It opens its own open-close
            // transaction, which does not join the transaction stack, so there is no alert and no
            // NoActiveTransactions exception.
            Database db = HostApplicationServices.WorkingDatabase;
            bool isRLText = false;
            try
            {
                // The using block disposes the transaction without committing it. Nothing here is
                // written, so only reads happen.
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    ObjectId ownerBlockId = mText.BlockId;
                    BlockTableRecord ownerBlockTableRecord = (BlockTableRecord)tr.GetObject(ownerBlockId, OpenMode.ForRead, false);

                    if (ownerBlockTableRecord.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary ownerRLXRecordDict =
                            tr.GetObject(ownerBlockTableRecord.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;


                        if (ownerRLXRecordDict.Contains("MIBEVO-RL2"))
                        {
                            if (mText.ExtensionDictionary != ObjectId.Null)
                            {
                                DBDictionary rlTextRXRecordDict =
                                    tr.GetObject(mText.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
                                if (rlTextRXRecordDict.Contains("MIBEVO-RLText"))
                                {
                                    isRLText = true;
                                }
                            }
                        }
                    }
                }
                // The result is returned after the transaction is disposed, so no object opened
                // here is used afterwards.
                return isRLText;
            }
            catch
            {
                // Any failure, including one from starting the transaction, gives false.
                return false;
            }
        }

        /// <summary>
        /// Checks if the argument is extension dictionary tagged as the MibeVo2 RL graphic, Symbol
        /// </summary>
        /// <param name="symbolReference"></param>
        /// <returns></returns>
        private static bool IsRLSymbol(BlockReference symbolReference)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            bool isRLSymbol = false;
            // Same two-level test as IsRLLine, applied to block references with the
            // "MIBEVO-RLSymbol" key.
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction IsRLSymbol");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            try
            {
                {
                    ObjectId ownerBlockId = symbolReference.BlockId;
                    BlockTableRecord ownerBlockTableRecord = (BlockTableRecord)tr.GetObject(ownerBlockId, OpenMode.ForRead, false);

                    if (ownerBlockTableRecord.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary ownerRLXRecordDict =
                            tr.GetObject(ownerBlockTableRecord.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;


                        // Requiring the owner tag keeps symbol references in untagged blocks out
                        // of GetAllRLUnitsIdAndLineEnd and SetRLUnitLenght.
                        if (ownerRLXRecordDict.Contains("MIBEVO-RL2"))
                        {
                            if (symbolReference.ExtensionDictionary != ObjectId.Null)
                            {
                                DBDictionary rlSymbolRXRecordDict =
                                    tr.GetObject(symbolReference.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
                                if (rlSymbolRXRecordDict.Contains("MIBEVO-RLSymbol"))
                                {
                                    isRLSymbol = true;
                                }
                            }
                        }
                    }
                }
                return isRLSymbol;
            }
            catch
            {
                // Any failure gives false, so GetAllRLUnitsIdAndLineEnd skips that reference
                // instead of stopping.
                return false;
            }
        }

        /// <summary>
        /// Gets the RL unit's id from the line
        /// </summary>
        /// <param name="_line"></param>
        /// <returns></returns>
        private static int GetRLLineId(Line _line)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // Unlike the Is* checks, the id readers do not test the owner block tag. Callers pair
            // them with IsRLLine and its siblings.
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction GetRLLineId");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            // -1 is the not-found value. It is returned when there is no extension dictionary or
            // no key, or when reading the record fails.
            int id = -1;
            try
            {
                {
                    if (_line.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary rlLineDict =
                            tr.GetObject(_line.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
                        if (rlLineDict.Contains("MIBEVO-RLLine"))
                        {
                            Xrecord rlLineXrec =
                                tr.GetObject(rlLineDict.GetAt("MIBEVO-RLLine"), OpenMode.ForRead, false) as Xrecord;
                            // The id is the first TypedValue of the Xrecord. The unboxing cast
                            // works only when that value is a boxed Int32. Any other stored type,
                            // or an empty record, throws, and the catch returns -1.
                            TypedValue data = rlLineXrec.Data.AsArray()[0];
                            id = (int)data.Value;
                        }
                    }
                }
                return id;
            }
            catch
            {
                // Because failures give -1, a part whose record cannot be read matches no
                // non-negative RLUnitId in SetRLUnitLenght.
                return -1;
            }
        }
        /// <summary>
        /// Gets the RL unit's id from the polyline
        /// </summary>
        /// <param name="_polyline"></param>
        /// <returns></returns>
        private static int GetRLLeaderId(Polyline _polyline)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // Reads through the caller's top transaction, like the other id readers.
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction GetRLLeaderId");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            // -1 stays the result when the polyline has no dictionary or lacks the
            // "MIBEVO-RLLeader" key.
            int id = -1;
            try
            {
                {
                    if (_polyline.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary rlLeaderDict =
                            tr.GetObject(_polyline.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
                        if (rlLeaderDict.Contains("MIBEVO-RLLeader"))
                        {
                            Xrecord rlLeaderXrec =
                                tr.GetObject(rlLeaderDict.GetAt("MIBEVO-RLLeader"), OpenMode.ForRead, false) as Xrecord;
                            // The leader id is the first value of its Xrecord and must be stored
                            // as an Int32 to unbox.
                            TypedValue data = rlLeaderXrec.Data.AsArray()[0];
                            id = (int)data.Value;
                        }
                    }
                }
                return id;
            }
            catch
            {
                // Failures give -1, so a broken leader record never matches a requested unit id.
                return -1;
            }
        }
        /// <summary>
        /// Gets the RL unit's id from the mtext
        /// </summary>
        /// <param name="mText"></param>
        /// <returns></returns>
        private static int GetRLTextId(MText mText)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // Reads through the caller's top transaction, like the other id readers.
            Transaction tr = db.TransactionManager.TopTransaction;

            if (tr == null)
            {
                Acad.Application.ShowAlertDialog("No transaction GetRLTextId");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            // -1 stays the result when the MText has no dictionary or lacks the "MIBEVO-RLText"
            // key.
            int id = -1;
            try
            {
                {
                    if (mText.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary rlLineDict =
                            tr.GetObject(mText.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
                        if (rlLineDict.Contains("MIBEVO-RLText"))
                        {
                            Xrecord rlLineXrec =
                                tr.GetObject(rlLineDict.GetAt("MIBEVO-RLText"), OpenMode.ForRead, false) as Xrecord;
                            // The text id is the first value of its Xrecord. As in the other
                            // readers, it must be a boxed Int32, or the cast throws and -1 is
                            // returned.
                            TypedValue data = rlLineXrec.Data.AsArray()[0];
                            id = (int)data.Value;
                        }
                    }
                }
                return id;
            }
            catch
            {
                // Returning -1 on failure lets the lookup loop in SetRLUnitLenght pass over the
                // text without an exception.
                return -1;
            }
        }

        #endregion

        #endregion 
	}
}
