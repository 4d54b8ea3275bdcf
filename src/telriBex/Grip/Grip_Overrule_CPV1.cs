/*
 * Replaces the normal grips of RL block references with grips for each unit base point, each text
 * base point and each line end, plus one base-point grip at the block position, and routes drags
 * of those grips to the CommandsGrips move routines. GetGripPoints stores each grip collection in
 * a static dictionary keyed by ObjectId, and MoveGripPointsAt uses that dictionary to update the
 * stored copies. When the implied selection becomes empty, ResetAllGrips moves those ids into
 * brefUndo. Per-document handlers watch UNDO and U: the start sets a flag, ObjectModified notes
 * whether RL text in an anonymous block changed, and the command end forces a graphics refresh of
 * the recorded block references before clearing the flags.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using DB = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Color = Autodesk.AutoCAD.Colors.Color;
using Exception = System.Exception;
using telriBex;
using GripCommands;
using RLmethod;

namespace telriBex
{

    /// <summary>
    /// Grip overrule whose static state is shared by every instance and every open document.
    /// Constructing an instance also attaches the document event handlers.
    /// </summary>
    public class GripVectorOverrule : DB.GripOverrule
    {
        // Singleton instance of this overrule
        public static GripVectorOverrule theOverrule = new GripVectorOverrule();
        public static bool overruling = false;
        /// <summary>
        /// Set when an UNDO or U command starts, and cleared when that command ends.
        /// MinitorUNDOforRL only does its check while this is set.
        /// </summary>
        public static bool undoWillStart = false;
        /// <summary>
        /// Set during an undo once a modified MText is found to be RL text. Document_CommandEnded
        /// redraws the recorded blocks only when this is set.
        /// </summary>
        public static bool undoHadRL = false;
        /// <summary>
        /// Maps a block reference id to the grips built for it by the last GetGripPoints call. The
        /// entries are stored in the same order as their m_index values, followed by the base-point
        /// grip, so m_index can be used as a position in the collection.
        /// </summary>
        private static Dictionary<DB.ObjectId, DB.GripDataCollection>
            _ents_handled = new Dictionary<
                              DB.ObjectId, DB.GripDataCollection>();
        /// <summary>
        /// Ids of block references whose grip bookkeeping was cleared, which are redrawn after an
        /// undo. In this file, entries are removed only when their document is destroyed, and may
        /// belong to any open database.
        /// </summary>
        public static List<DB.ObjectId> brefUndo = new List<DB.ObjectId>();


        /// <summary>
        /// Hooks the same four handlers on every document already open. dm_DocumentCreated covers
        /// documents opened later, so every document ends up with one set of handlers per instance.
        /// </summary>
        public GripVectorOverrule()
            : base()
        {
            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            dm.DocumentCreated += new DocumentCollectionEventHandler(dm_DocumentCreated);
            dm.DocumentToBeDestroyed += new DocumentCollectionEventHandler(dm_DocumentToBeDestroyed);
            foreach (Document doc in dm)
            {
                doc.ImpliedSelectionChanged += new EventHandler(doc_ImpliedSelectionChanged);
                doc.CommandEnded += new CommandEventHandler(Document_CommandEnded);
                doc.CommandWillStart += new CommandEventHandler(Document_CommandWillStart);
                doc.Database.ObjectModified += new DB.ObjectEventHandler(MinitorUNDOforRL);
            }
        }

        /// <summary>
        /// Acts only inside an undo and only until the first RL text is seen. After undoHadRL is
        /// set, later modifications during the same undo are skipped.
        /// </summary>
        public void MinitorUNDOforRL(Object sender, DB.ObjectEventArgs e)
        {
            try
            {
                if (undoWillStart && !undoHadRL)
                {

                    if (e.DBObject is DB.MText)
                    {

                        DB.Entity entity = (DB.Entity)e.DBObject;
                        // A block name starting with "*U" marks an anonymous block. Only MText in
                        // such a block that also has an extension dictionary reaches the RL text
                        // test.
                        if (entity.BlockName.StartsWith("*U") && entity.ExtensionDictionary != DB.ObjectId.Null)
                        {
                            DB.Database database = DB.HostApplicationServices.WorkingDatabase;
                            if (RL.IsRLText_OCTRX((DB.MText)e.DBObject))
                            {
                                undoHadRL = true;
                            }
                        }
                    }


                }
            }
            catch { }
        }

        public void Document_CommandWillStart(System.Object sender, CommandEventArgs e)
        {
            try
            {
                // GlobalCommandName is compared exactly, so only the UNDO and U commands set the
                // flag.
                if (e.GlobalCommandName == "UNDO" || e.GlobalCommandName == "U")
                {
                    undoWillStart = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Closes the undo cycle opened by Document_CommandWillStart. When RL text changed during
        /// the undo and block references were recorded, each one is opened for write and marked
        /// graphics-modified so it is redrawn. Both flags are reset at the end of every UNDO or U
        /// command, whether or not a redraw happened.
        /// </summary>
        public void Document_CommandEnded(System.Object sender, CommandEventArgs e)
        {
            try
            {
                if (e.GlobalCommandName == "UNDO" || e.GlobalCommandName == "U")
                {
                    if (undoHadRL)
                    {
                        if (brefUndo.Count != 0)//prevent tooltip info from appearing again  even though nothing has changed. 
                        {
                            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            DB.Database db = doc.Database;
                            Editor ed = doc.Editor;

                            // An open-close transaction is enough here, because each block is only
                            // opened to set a flag.
                            using (DB.Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                            {
                                for (int i = 0; i < brefUndo.Count; i++)
                                {
                                    // Each id has its own try block, so a failure on one id does
                                    // not skip the remaining ids or the commit.
                                    try
                                    {
                                        if (brefUndo[i].IsValid || !brefUndo[i].IsErased || !brefUndo[i].IsEffectivelyErased || !brefUndo[i].IsNull)
                                        {
                                            // brefUndo can hold ids from other open drawings; only
                                            // ids from the active document's database are opened.
                                            if (brefUndo[i].Database == db)
                                            {
                                                DB.BlockReference br = (DB.BlockReference)tr.GetObject(brefUndo[i], DB.OpenMode.ForWrite);
                                                br.RecordGraphicsModified(true);
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }

                                }

                                // Committing the transaction applies the graphics-modified marks.
                                tr.Commit();
                            }
                        }
                    }
                    undoWillStart = false;
                    undoHadRL = false;
                }
            }
            catch
            {
            }

        }


        /// <summary>
        /// Gives a newly created document the same four handlers that the constructor attaches to
        /// documents already open.
        /// </summary>
        private void dm_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;
            e.Document.ImpliedSelectionChanged += new EventHandler(doc_ImpliedSelectionChanged);
            e.Document.CommandEnded += new CommandEventHandler(Document_CommandEnded);
            e.Document.CommandWillStart += new CommandEventHandler(Document_CommandWillStart);
            e.Document.Database.ObjectModified += new DB.ObjectEventHandler(MinitorUNDOforRL);
        }

        /// <summary>
        /// Detaches the handlers before the document goes away. Removing a new delegate works
        /// because delegates compare equal by target and method. Ids from that document's database
        /// are then dropped from brefUndo.
        /// </summary>
        private void dm_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;
            e.Document.ImpliedSelectionChanged -= new EventHandler(doc_ImpliedSelectionChanged);
            e.Document.CommandEnded -= new CommandEventHandler(Document_CommandEnded);
            e.Document.CommandWillStart -= new CommandEventHandler(Document_CommandWillStart);
            e.Document.Database.ObjectModified -= new DB.ObjectEventHandler(MinitorUNDOforRL);
            try
            {
                if (brefUndo != null)
                {
                    // The matching ids are collected first, because removing items from brefUndo
                    // while enumerating it would throw InvalidOperationException.
                    List<DB.ObjectId> objectIdList = new List<DB.ObjectId>();

                    foreach (DB.ObjectId objectid in brefUndo)
                    {
                        DB.ObjectId objectId = (DB.ObjectId)objectid;
                        if (objectId.Database == e.Document.Database)
                        {
                            objectIdList.Add(objectId);
                        }
                    }
                    foreach (DB.ObjectId objectid in objectIdList)
                    {
                        DB.ObjectId objectId = (DB.ObjectId)objectid;
                        brefUndo.Remove(objectId);
                    }
                }

            }
            catch
            {
                Application.ShowAlertDialog("oops");
            }
        }


        /// <summary>
        /// Responds to pickfirst selection changes in the active document. An empty selection
        /// clears the grip bookkeeping through ResetAllGrips. Otherwise, each selected block
        /// reference that RL.IsRL accepts is opened for write and passed to RL.BTRDeepClone.
        /// </summary>
        private void doc_ImpliedSelectionChanged(System.Object sender, EventArgs e)
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptSelectionResult psr = ed.SelectImplied();
            if (psr != null)
            {
                if (psr.Value == null)
                {
                    ResetAllGrips();
                }
                else
                {
                    try
                    {
                        SelectionSet ss = psr.Value;
                        DB.ObjectId[] ids = ss.GetObjectIds();

                        DB.Database db = doc.Database;
                        // The handler can run outside a command, so the document is locked before
                        // the transaction writes to the database.
                        using (doc.LockDocument())
                        {
                            using (DB.Transaction trans = db.TransactionManager.StartTransaction())
                            {
                                foreach (DB.ObjectId id in ids)
                                {
                                    DB.DBObject ent = trans.GetObject(id, DB.OpenMode.ForRead);
                                    if (ent is DB.BlockReference)
                                    {
                                        DB.BlockReference bkref = (DB.BlockReference)ent;
                                        if (RL.IsRL(bkref))
                                        {
                                            bkref.UpgradeOpen();
                                            bool hi = RL.BTRDeepClone(bkref);
                                        }
                                        bkref.Dispose();
                                    }
                                }
                                trans.Commit();
                            }
                        }
                    }
                    catch { }
                }



            }
        }




        /// <summary>
        /// Builds the custom grips only for block references that are both RL and unscaled. Every
        /// other entity gets the default grips. Grips are added in a fixed order: all unit base
        /// points, then all text points, then all line ends, then one base-point grip. m_index is a
        /// running count across the three groups. For example, two units give indices 0-1 for base
        /// points, 2-3 for text and 4-5 for line ends, and the base-point grip comes seventh.
        /// </summary>
        public override void GetGripPoints(DB.Entity entity,
                                                  DB.GripDataCollection grips,
                                                  double curViewUnitSize,
                                                  int gripSize,
                                                  Vector3d curViewDir,
                                                  DB.GetGripPointsFlags bitFlags)
        {
            DB.BlockReference blockRef_chosen = (DB.BlockReference)entity;
            DB.Database db = DB.HostApplicationServices.WorkingDatabase;
            bool isRL = false;

            // IsApplicable does not check scale, so scaled RL blocks reach this method and fall
            // back to the default grips.
            isRL = RL.IsRL_OCTRX(blockRef_chosen) && RL.IsRLUnscaled(blockRef_chosen);

            if (isRL)
            {
                Dictionary<int, Point3d> basePointDic = null;
                Dictionary<int, Point3d> basePointDicMtext = null;
                Dictionary<int, Point3d> endPointDic = null;

                // The transaction only brackets the RL reads. It is disposed without Commit.
                using (DB.Transaction trans = db.TransactionManager.StartTransaction())
                {
                    basePointDic = RL.GetAllRLUnitsIdAndBasePoint(blockRef_chosen);
                    basePointDicMtext = RL.GetAllRLUnitsIdAndTextBasePoint(blockRef_chosen);
                    endPointDic = RL.GetAllRLUnitsIdAndLineEnd(blockRef_chosen);
                }

                DB.GripDataCollection gripdatacollection = new DB.GripDataCollection();
                int count = 0;

                foreach (KeyValuePair<int, Point3d> basepoint in basePointDic)
                {
                    int unitID = basepoint.Key;
                    myGripData grip_ogPoint = new myGripData();
                    grip_ogPoint.m_index = count;
                    grip_ogPoint.m_key = entity.ObjectId;
                    grip_ogPoint.m_original_point = grip_ogPoint.GripPoint = basepoint.Value;
                    grip_ogPoint.m_rlUnitId = unitID;
                    // The m_rlUnitGrip code selects the move routine in MoveGripPointsAt: 0 means
                    // unit, 2 means text and 1 means line end.
                    grip_ogPoint.m_rlUnitGrip = 0;
                    grip_ogPoint.GizmosEnabled = true;

                    // Add the grip data to the specified gripData
                    // collection, and keep track of it

                    grips.Add(grip_ogPoint);
                    gripdatacollection.Add(grip_ogPoint);
                    count++;
                }

                foreach (KeyValuePair<int, Point3d> basepoint in basePointDicMtext)
                {
                    int unitID = basepoint.Key;
                    myGripData grip_text = new myGripData();
                    grip_text.m_index = count;
                    grip_text.m_key = entity.ObjectId;
                    grip_text.m_original_point = grip_text.GripPoint = basepoint.Value;
                    grip_text.m_rlUnitId = unitID;
                    grip_text.m_rlUnitGrip = 2;
                    grip_text.GizmosEnabled = true;

                    grips.Add(grip_text);
                    gripdatacollection.Add(grip_text);

                    count++;
                }

                foreach (KeyValuePair<int, Point3d> endpoint in endPointDic)
                {
                    int unitID = endpoint.Key;
                    myGripData grip_end = new myGripData();
                    grip_end.m_index = count;
                    grip_end.m_key = entity.ObjectId;
                    grip_end.m_original_point = grip_end.GripPoint = endpoint.Value;
                    grip_end.m_rlUnitId = unitID;
                    grip_end.m_rlUnitGrip = 1;
                    grip_end.GizmosEnabled = true;

                    grips.Add(grip_end);
                    gripdatacollection.Add(grip_end);

                    count++;
                }

                myGripDataBasePoint grip_basePoint = new myGripDataBasePoint();
                grip_basePoint.GripPoint = blockRef_chosen.Position;
                // The base-point grip carries the RL BaseLevel and has no m_index, because
                // MoveGripPointsAt stops before it.
                grip_basePoint.basePointValue = RL.GetRLProperties(blockRef_chosen, RL.TransactionType.OpenCloseTransaction).BaseLevel;
                grip_basePoint.GizmosEnabled = true;
                // No rubber-band line is drawn from this grip while it is dragged.
                grip_basePoint.RubberBandLineDisabled = true;

                grips.Add(grip_basePoint);
                gripdatacollection.Add(grip_basePoint);

                // Store this entity in our Dictionary, replacing any
                // earlier entry, with its list of myGripData objects
                _ents_handled.Remove(entity.ObjectId);
                // Each grip object is held both by the caller's collection and by the stored
                // collection.
                _ents_handled.Add(entity.ObjectId, gripdatacollection);
            }
            else
            {
                try
                {
                    // Any exception from the default grip builder is swallowed.
                    base.GetGripPoints(entity, grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
                }
                catch
                {
                }
            }


        }



        // This application's custom grip-moved callback
        public override void MoveGripPointsAt(
          DB.Entity entity,
          DB.GripDataCollection grips,
          Vector3d offset,
          DB.MoveGripPointsFlags bitFlags)
        {

            // With no grips there is nothing to move, and the grips[0] access below would fail.
            if (grips.Count == 0)
                return;

            // Look at the first grip to check
            // whether it's one of ours

            myGripData grip0 = grips[0] as myGripData;
            // Only a myGripData first grip whose block has stored grips is handled here. Any other
            // case, including a base-point grip listed first, falls through to the default
            // handling.
            if (grip0 != null)
            {

                // If it's for one of our objects, let's first make sure
                // our hash table has the correct set of grips

                if (_ents_handled.ContainsKey(grip0.m_key))
                {
                    // The offset is measured from the start of the drag, so each new point is
                    // computed from the unchanged m_original_point and not from the current point.
                    // For example, an original point of (10,5,0) with an offset of (2,-1,0) gives
                    // (12,4,0).
                    DB.GripDataCollection gcoll = _ents_handled[grip0.m_key];
                    // We'll move the handled grip-data

                    for (int i = 0; i < grips.Count; i++)
                    {
                        // The loop stops at the first base-point grip, so that grip and any grips
                        // after it are not moved here.
                        if (grips[i] is myGripDataBasePoint)
                            break;
                        myGripData grip = (myGripData)grips[i];
                        // The stored copy at the same index is kept in step with the dragged grip.
                        myGripData grip_ = gcoll[grip.m_index] as myGripData;
                        grip_.GripPoint = grip_.m_original_point + offset;

                        grip.GripPoint = grip.m_original_point + offset;
                        if (grip.m_rlUnitGrip == 0)
                        {
                            GripCommands.CommandsGrips.RLMoveUnit((DB.BlockReference)entity, grip.m_rlUnitId, grip.GripPoint);
                        }
                        else if (grip.m_rlUnitGrip == 1)
                        {
                            GripCommands.CommandsGrips.RLMoveLineEnd((DB.BlockReference)entity, grip.m_rlUnitId, grip.GripPoint);
                        }
                        else if (grip.m_rlUnitGrip == 2)
                        {
                            GripCommands.CommandsGrips.RLMoveText((DB.BlockReference)entity, grip.m_rlUnitId, grip.GripPoint);
                        }

                    }
                    // Returning here keeps the default block-reference grip move from running for
                    // handled grips.
                    return;
                }
            }

            // Fall through to our "base" if none of the above
            // conditions are met

            base.MoveGripPointsAt(entity, grips, offset, bitFlags);
        }

        /// <summary>
        /// When grip editing of an unscaled RL block reference finishes, the block is opened for
        /// write and its Position is assigned its own value. This marks the entity modified without
        /// changing its geometry. Any failure to upgrade the open is swallowed.
        /// </summary>
        public override void OnGripStatusChanged(DB.Entity entity, DB.GripStatus status)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            DB.Database db = doc.Database;
            Editor ed = doc.Editor;
            if (status == DB.GripStatus.GripsDone)
            {
                if (entity is DB.BlockReference)
                {
                    using (doc.LockDocument())
                    {
                        DB.BlockReference blockRef_ = (DB.BlockReference)entity;
                        bool isRL = false;
                        isRL = RL.IsRL_OCTRX(blockRef_) && RL.IsRLUnscaled(blockRef_);
                        if (isRL)
                        {
                            try
                            {
                                blockRef_.UpgradeOpen();
                                blockRef_.Position = blockRef_.Position;
                            }
                            catch
                            {

                            }
                        }

                    }


                }
            }

        }
        // Helper function to clear our grip-data
        public static void ResetGrips(DB.ObjectId entity_id)
        {
            // We may be able to handle this entity: let's check

            if (_ents_handled.ContainsKey(entity_id))
            {
                // Let's get the list of myGripData objects

                DB.GripDataCollection grips = _ents_handled[entity_id];

                // We'll set the original grip-point
                // values, effectively restoring the grip

                for (int i = 0; i < grips.Count; i++)
                {
                    // Only the point grips before the base-point grip are restored. The dictionary
                    // entry is kept.
                    if (grips[i] is myGripDataBasePoint)
                        break;
                    myGripData gd = (myGripData)grips[i];
                    gd.GripPoint = gd.m_original_point;
                }
            }

        }

        // Helper function to clear all our grip-data
        public static void ResetAllGrips()
        {
            // Every handled id is recorded once in brefUndo so it can be redrawn after a later
            // undo. Clearing the dictionary makes the next GetGripPoints call rebuild the entries.
            foreach (KeyValuePair<DB.ObjectId, DB.GripDataCollection> gc in _ents_handled)
            {
                if (!brefUndo.Contains(gc.Key))
                {
                    brefUndo.Add(gc.Key);//record the blockreferences that have beed closed to grip.
                }
            }
            _ents_handled.Clear();
        }

        /// <summary>
        /// Limits the overrule to block references that RL.IsRL_OCTRX accepts. Any exception from
        /// that test makes the overrule not apply.
        /// </summary>
        public override bool IsApplicable(RXObject overruledSubject)
        {
            DB.BlockReference blockRef_ = overruledSubject as DB.BlockReference;
            DB.Database db = DB.HostApplicationServices.WorkingDatabase;
            if (blockRef_ != null)
            {
                try
                {
                    bool isRL = false;

                    isRL = RL.IsRL_OCTRX(blockRef_);

                    if (isRL)
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }
    }
}
