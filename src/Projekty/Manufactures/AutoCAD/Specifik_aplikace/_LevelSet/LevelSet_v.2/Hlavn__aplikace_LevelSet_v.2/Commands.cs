/*
 * Registers the LEVELSET command group in AutoCAD. Most commands have a long name and a short
 * alias, and the long-name handler only calls the short one. A typical editing command runs in
 * this order: it takes a LevelSet block reference from a single preselected object or from an
 * entity prompt, and opens it for write in one transaction. It then checks the reference with
 * RLmethod.RL.IsRL, collects points in the user's UCS and converts them to world or block-local
 * coordinates. Finally it calls an RLmethod.RL helper between BTRDeepClone and RedrawRL while
 * layer 0 is briefly unlocked. Properties and per-level overrides travel through two modal
 * dialogs, copied field by field by the ToolKit methods. Static fields carry dialog values,
 * overrule on/off flags and the point used to choose a level from one call to the next.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices.Core;


namespace RelativeLevel
{
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
    using Document = Autodesk.AutoCAD.ApplicationServices.Document;



    /// <summary>
    /// Holds every command handler of the group. Most handlers are instance methods, while
    /// RLMoveUnit and the overrule methods are static. The public static fields are shared by all
    /// of them for as long as the class is loaded.
    /// </summary>
    public class Commands
    {
        
        /// <summary>
        /// Decides whether GripOverruleOnOff prints its status line; while it is false, toggling
        /// the grip overrule is silent. Commands itself only reads this flag.
        /// </summary>
        public static bool overruleGripDoneInStart = false;

        #region public static variables povsem nutné pro LevelSet

        /// <summary>
        /// These fields receive the properties that SetDialogFromRLProperies does not push into
        /// dialog controls: colours, text style, precision, unit and fraction formats, symbol name
        /// and leader attachments. They are overwritten each time a properties dialog is filled.
        /// </summary>
        public static int lineColor;
        public static int textColor;
        public static string textStyle;
        public static int precision;
        public static string symbolName;
        public static int unitFormat;
        public static int fractionFormat;
        /// <summary>
        /// Receives RLProperties.LeaderAttachement, and the next field receives
        /// LeaderVerticalAttachement. The values are the same combo indices under different names.
        /// </summary>
        public static int landingAttachement;
        public static int landingVerticalAttachement;
        #endregion
        #region RLCREATE

        /// <summary>
        /// Long command name that runs the same code as RL. Modal means it cannot run transparently
        /// inside another command.
        /// </summary>
        [CommandMethod("LEVELSET","RLCREATE",CommandFlags.Modal)]
        public void _RLCreate_FullCommandName()
        {
            RLCreate();
        }
        /// <summary>
        /// Creates a new LevelSet and then keeps adding levels until a point prompt returns
        /// anything but OK. The block and its first level are built in one transaction. Each
        /// further level gets its own transaction, so every completed level is committed before the
        /// next prompt.
        /// </summary>
        [CommandMethod("LEVELSET", "RL", CommandFlags.Modal)]
        public void RLCreate()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            // Declared outside the transactions because the loop for further levels keeps adding
            // to the block created in the first transaction.
            BlockReference acBlkRef = null;
            // One variable serves the creation transaction and every pass of the loop; each using
            // block assigns it again.
            Transaction tr;

            #region LevelSet creation
            using (tr = acCurDb.TransactionManager.StartTransaction())
            {
                #region Get User Level dialog
                RLsettings.RLProperties myProperties = new RLsettings.RLProperties();
                // Defaults are read from the settings stored under the "_DWG" key. The values
                // accepted in the dialog are written back under that same key right after.
                myProperties = RLmethod.RL.GetRLPropertiesFromTemplate("_DWG");
                // The dialog helper returns null when the dialog is not closed with OK. Returning
                // then leaves the transaction uncommitted, so nothing is created.
                myProperties = OpenRLPropertiesDialog(myProperties);
                if (myProperties == null)
                {
                    return;
                }
                RLmethod.RL.WrightRLSettingsToNOD(myProperties, "_DWG");
                #endregion

                // Formats the base level in the current distance units with the drawing's LUPREC
                // precision so it can be shown in the prompt. For example, with decimal units and
                // LUPREC 3, a base level of 1.5 reads 1.500.
                string distToString = (Converter.DistanceToString(myProperties.BaseLevel, DistanceUnitFormat.Current, Application.DocumentManager.MdiActiveDocument.Database.Luprec)).ToString();
                PromptPointOptions pPtOptLevelBasePoint = new PromptPointOptions("\nRLCREATE\nSpecify Base point for LevelSet(" + distToString + "): ");
                PromptPointResult pPtResRLBasePoint = acDocEd.GetPoint(pPtOptLevelBasePoint);

                // Any status other than OK, including Cancel and None, ends the command before the
                // block exists.
                if (pPtResRLBasePoint.Status!=PromptStatus.OK)
                {
                    return;
                }

                # region UCS treatment
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                // mat maps UCS coordinates to world coordinates because it aligns the world axes
                // onto the UCS origin and axes. TransformBy(mat) turns GetPoint results, which are
                // in UCS, into WCS, and mat.Inverse() goes the other way.
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);
                #endregion

                Point3d ptRLBasePoint = pPtResRLBasePoint.Value;
                Point3d ptRLBasePoint_UCStransformed = ptRLBasePoint.TransformBy(mat);

                // The block is built at the raw UCS coordinates of the pick and then moved with
                // mat. That carries the insertion point to its world location and gives the block
                // the UCS orientation in one step.
                acBlkRef = RLmethod.RL.Create(ptRLBasePoint, myProperties);
                acBlkRef.TransformBy(mat);

                #region define 1. level

                PromptPointOptions pPtOptLevelBasePoint1 = new PromptPointOptions("\nSpecify base point of Level:");

                // Points for the first level are requested only after the block exists, because
                // AddRLUnit needs the reference to attach the level to.
                PromptPointResult pPtResBasePointLevel1 = acDocEd.GetPoint(pPtOptLevelBasePoint1);

                if (pPtResBasePointLevel1.Status!=PromptStatus.OK)
                {
                    return;
                }
                Point3d ptBasePoint_Level1 = pPtResBasePointLevel1.Value;
                Point3d ptBasePoint_Level1_UCStransformed = ptBasePoint_Level1.TransformBy(mat);


                PromptPointOptions pPtOptLevelEndPoint1 = new PromptPointOptions("\nSpecify Level end point:");
                // Draws a dashed rubber band from the level's base point while the end point is
                // picked. BasePoint is expected in UCS, which the earlier GetPoint value already
                // is.
                pPtOptLevelEndPoint1.UseBasePoint = true;
                pPtOptLevelEndPoint1.BasePoint = pPtResBasePointLevel1.Value;
                pPtOptLevelEndPoint1.UseDashedLine=true;

                PromptPointResult pPtResEndPointLevel1 = acDocEd.GetPoint(pPtOptLevelEndPoint1);

                // Cancelling here returns inside the using block, so the block created above is
                // discarded together with the rest of the transaction.
                if (pPtResEndPointLevel1.Status!=PromptStatus.OK)
                {
                    return;
                }
                Point3d ptEndPoint_Level1 = pPtResEndPointLevel1.Value;
                Point3d ptEndPoint_Level1_UCStransformed = ptEndPoint_Level1.TransformBy(mat);

                // Only the X difference of the two UCS points is used as the level length, so the
                // end point's Y does not matter. For example, base (10,5) and end (25,8) give 15,
                // and an end left of the base gives a negative length. The base point itself is
                // passed in WCS.
                RLsettings.RLUnitComponents rLUnitComponents = RLmethod.RL.AddRLUnit(acBlkRef, ptBasePoint_Level1_UCStransformed, ptEndPoint_Level1.X - ptBasePoint_Level1.X);


                #endregion




                // Commits the block and its first level; from here on, a cancelled prompt only
                // stops further levels from being added.
                tr.Commit();
            }


            #endregion

            #region add another Levels
            // Exits only through break when one of the two point prompts does not return OK. Each
            // pass opens and commits its own transaction.
            while (true)
            {
                using (tr = acCurDb.TransactionManager.StartTransaction())
                {
                    #region add another level

                    # region UCS treatment
                    Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                    CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                    // The matrix is rebuilt on every pass from the current UCS rather than reused
                    // from the creation step.
                    Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);
                    #endregion

                    #region define level
                    PromptPointOptions pPtOptLevelBasePoint = new PromptPointOptions("\nSpecify base point of Next Level:");

                    PromptPointResult pPtResLevelBasePoint = acDocEd.GetPoint(pPtOptLevelBasePoint);

                    if (pPtResLevelBasePoint.Status != PromptStatus.OK)
                    {
                        // break leaves the loop from inside the using block, so the transaction is
                        // disposed without Commit. Only the unfinished level is dropped, and all
                        // earlier levels stay committed.
                        break;
                    }
                    Point3d ptBasePoint_Level = pPtResLevelBasePoint.Value;
                    Point3d ptBasePoint_Level_UCStransformed = ptBasePoint_Level.TransformBy(mat);


                    PromptPointOptions pPtOptLevelEndPoint = new PromptPointOptions("\nSpecify Level end point:");
                    pPtOptLevelEndPoint.UseBasePoint = true;
                    pPtOptLevelEndPoint.BasePoint = pPtResLevelBasePoint.Value;
                    pPtOptLevelEndPoint.UseDashedLine = true;

                    PromptPointResult pPtResEndPointLevel = acDocEd.GetPoint(pPtOptLevelEndPoint);

                    if (pPtResEndPointLevel.Status != PromptStatus.OK)
                    {
                        break;
                    }

                    Point3d ptEndPoint_Level = pPtResEndPointLevel.Value;
                    Point3d ptEndPoint_Level_UCStransformed = ptEndPoint_Level.TransformBy(mat);

                    // Same length rule as the first level: the UCS X difference of end and base.
                    // The base point goes in as WCS.
                    RLsettings.RLUnitComponents rLUnitComponents = RLmethod.RL.AddRLUnit(acBlkRef, ptBasePoint_Level_UCStransformed, ptEndPoint_Level.X - ptBasePoint_Level.X);

                    // The LevelSet is redrawn after each extra level so the new level appears
                    // before the next prompt.
                    RLmethod.RL.RedrawRL(acBlkRef);

                    #endregion
                    #endregion
                    tr.Commit();
                }
            }
            #endregion

            return;
        }

        #endregion

        #region RLINSERTLEVEL

        /// <summary>
        /// UsePickSet lets the command read objects selected before it started. Redraw keeps that
        /// pickfirst set after it is read, which is why the exit paths clear it explicitly.
        /// </summary>
        [CommandMethod("LEVELSET","RLINSERTLEVEL",CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLInsertUnit_FullCommandName()
        {
            RLInsertUnit();
        }
        /// <summary>
        /// Adds one level to an existing LevelSet from two picked points. The base point decides
        /// where the level sits. Its length is the X distance to the end point, measured in the
        /// block's own coordinates so that a rotated LevelSet still gets the right value.
        /// </summary>
        [CommandMethod("LEVELSET", "RLI", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLInsertUnit()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            // SelectImplied returns Error when nothing is preselected, and that case falls through
            // to the entity prompt. A preselection must be exactly one block reference; otherwise
            // the command clears it and stops.
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                // Two or more preselected objects are refused rather than searched for a LevelSet.
                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        // The empty branch just keeps acID for a block reference. Whether the
                        // reference really is a LevelSet is checked later with IsRL.
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            // Clears the pickfirst set so the rejected selection does not stay
                            // active after the command ends.
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLINSERTLEVEL\nSelect LevelSet insert new Level to: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                // Only block references can be picked. The false argument also accepts classes
                // derived from BlockReference.
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                // Cancel ends the command before any transaction for editing is opened.
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
            }
            #endregion

            using (Transaction tr= acCurDb.TransactionManager.StartTransaction())
            {
                // Opened for write at once because the helpers below edit this reference within
                // the same transaction.
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);

                // Returning inside the using block without Commit aborts the transaction, and
                // nothing has been changed at this point.
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                // A scaled LevelSet only triggers a warning box, and the command continues with
                // it.
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                
                // The block stays highlighted while points are picked, and every later exit path
                // unhighlights it.
                acBlkRef.Highlight();

                #region define new level base point
                PromptPointOptions pPtOptLevelBasePoint = new PromptPointOptions("\nSpecify base point of new Level:");

                PromptPointResult pPtResLevelBasePoint = acDoc.Editor.GetPoint(pPtOptLevelBasePoint);

                // Cancel or any other non-OK status clears the pickfirst set and the highlight
                // before returning.
                if (pPtResLevelBasePoint.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }
                #endregion
                #region define new level endpoint
                PromptPointOptions pPtOptLevelEndPoint = new PromptPointOptions("\nSpecify Level end point:");
                pPtOptLevelEndPoint.UseBasePoint = true;
                pPtOptLevelEndPoint.BasePoint = pPtResLevelBasePoint.Value;
                pPtOptLevelEndPoint.UseDashedLine = true;

                PromptPointResult pPtResEndPointLevel = acDoc.Editor.GetPoint(pPtOptLevelEndPoint);

                if (pPtResEndPointLevel.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }
                #endregion
                #region UCS
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                // Same UCS-to-WCS matrix as in RLCREATE, rebuilt here after both points are known.
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);

                Point3d ptBasePoint_Level = pPtResLevelBasePoint.Value;
                Point3d ptBasePoint_Level_UCStransformed = ptBasePoint_Level.TransformBy(mat);

                Point3d ptEndPoint_Level = pPtResEndPointLevel.Value;
                Point3d ptEndPoint_Level_UCStransformed = ptEndPoint_Level.TransformBy(mat);
                #endregion
                #region create local point object coordinates


                Matrix3d matBlkRefTransform = acBlkRef.BlockTransform;
                // BlockTransform.Inverse() takes world points into the block's local frame, so the
                // length is measured along the block's own X axis. For example, with the block
                // inserted at the origin and rotated 90°, world points (0,0) and (0,20) become
                // local X 0 and 20, a length of 20.
                Point3d ptBasePoint_Level_ForObject = ptBasePoint_Level_UCStransformed.TransformBy(matBlkRefTransform.Inverse());
                Point3d ptEndPoint_Level_ForObject = ptEndPoint_Level_UCStransformed.TransformBy(matBlkRefTransform.Inverse());
                #endregion

                #region BlockDeepClone
                // Called before any change to the LevelSet, as in the other editing commands, with
                // the reference that is about to be edited.
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion
                #region define new level

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                // Layer "0" is looked up by name; every AutoCAD drawing has it.
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                // The lock state of layer 0 is saved and the layer unlocked, so the helper runs
                // with layer 0 unlocked whatever its state was. The saved state is put back right
                // after the helper call.
                acLyrTblrec.IsLocked = false;

                // The base point goes in as WCS while the length is the block-local X difference.
                RLsettings.RLUnitComponents rLUnitComponents = RLmethod.RL.AddRLUnit(acBlkRef, ptBasePoint_Level_UCStransformed, ptEndPoint_Level_ForObject.X - ptBasePoint_Level_ForObject.X);

                acLyrTblrec.IsLocked = isLocked;
                // Redrawn after the lock state is restored, so the layer is unlocked only for the
                // helper call itself.
                RLmethod.RL.RedrawRL(acBlkRef);
                #endregion

                // Finishes in a fixed order: clear the pickfirst set, unhighlight, then commit.
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                acBlkRef.Unhighlight();
                tr.Commit();
            }

            return;
        }

        #endregion

        #region RLINSERTLEVELATVALUE

        /// <summary>
        /// Long name for RLV with the same pickfirst flags.
        /// </summary>
        [CommandMethod("LEVELSET", "RLINSERTLEVELATVALUE", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLInsertUnitToKnownValue_FullCommandName()
        {
            RLInsertUnitToKnownValue();
        }

        /// <summary>
        /// Like RLINSERTLEVEL, but the level's height is typed as a value. That value is converted
        /// into the block's local Y, and only the horizontal position and the length come from
        /// picked points.
        /// </summary>
        [CommandMethod("LEVELSET", "RLV", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLInsertUnitToKnownValue()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLINSERTLEVELATVALUE\nSelect LevelSet insert new Level to: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);

                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }

                acBlkRef.Highlight();
                #region define new value
                PromptDistanceOptions pdoLevel = new PromptDistanceOptions("\nEnter Value of new Level: ");
                // GetDistance accepts a typed number or two picked points. Negative values are
                // accepted, so levels below the base level can be entered, while an empty answer
                // is refused.
                pdoLevel.AllowNegative = true;
                pdoLevel.AllowNone = false;

                PromptDoubleResult pDubResLevelValue = acDoc.Editor.GetDistance(pdoLevel);

                if (pDubResLevelValue.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }
                double newValue = pDubResLevelValue.Value;
                // Base level and factor are read from the LevelSet's own stored properties through
                // the top transaction, not from the drawing defaults.
                double baseLevel = RLmethod.RL.GetRLProperties(acBlkRef, RLmethod.RL.TransactionType.TopTransaction).BaseLevel;
                double globalTextYposition = RLmethod.RL.GetRLProperties(acBlkRef, RLmethod.RL.TransactionType.TopTransaction).TextScaleValueFactor;
                
                double delta = newValue - baseLevel;
                // Converts the typed level into a local Y offset. delta is the height above the
                // base level in displayed units, and dividing by TextScaleValueFactor gives
                // drawing units. For example, base level 100.0, new value 103.5 and factor 0.001
                // give delta 3.5 and v 3500. A factor of 0 makes v infinite, or NaN when delta is
                // also 0.
                double v = delta / globalTextYposition;

                // Only the Y of this point is used below; X and Z come from the picked horizontal
                // position.
                Point3d ptBasePoint_UCSp = new Point3d(0,v,0);

                #endregion
                #region define Base level horizontal position
                PromptPointOptions pPtOptLevelBasePoint = new PromptPointOptions("\nSpecify Horizontal position of base point of new Level:");

                // The picked point contributes only its X in block coordinates, because its height
                // is replaced by v.
                PromptPointResult pPtResLevelBasePoint = acDoc.Editor.GetPoint(pPtOptLevelBasePoint);

                if (pPtResLevelBasePoint.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }
                #endregion
                #region define new level endpoint
                PromptPointOptions pPtOptLevelEndPoint = new PromptPointOptions("\nSpecify Level end point:");
                pPtOptLevelEndPoint.UseBasePoint = true;
                pPtOptLevelEndPoint.BasePoint = pPtResLevelBasePoint.Value;
                pPtOptLevelEndPoint.UseDashedLine = true;

                PromptPointResult pPtResEndPointLevel = acDoc.Editor.GetPoint(pPtOptLevelEndPoint);

                if (pPtResEndPointLevel.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }
                #endregion
                #region UCS
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);

                Point3d ptBasePoint_Level = pPtResLevelBasePoint.Value;
                Point3d ptBasePoint_Level_UCStransformed = ptBasePoint_Level.TransformBy(mat);

                Point3d ptEndPoint_Level = pPtResEndPointLevel.Value;
                Point3d ptEndPoint_Level_UCStransformed = ptEndPoint_Level.TransformBy(mat);
                #endregion
                #region create local point object coordinates


                Matrix3d matBlkRefTransform = acBlkRef.BlockTransform;
                Point3d ptBasePoint_Level_ForObject = ptBasePoint_Level_UCStransformed.TransformBy(matBlkRefTransform.Inverse());
                Point3d ptEndPoint_Level_ForObject = ptEndPoint_Level_UCStransformed.TransformBy(matBlkRefTransform.Inverse());
                // Builds the insertion point in block coordinates from the X and Z of the pick and
                // the Y computed from the typed value. The level's height therefore does not
                // depend on where the user clicked vertically.
                Point3d ptBasePoint_Level_ForObject_insert = new Point3d(ptBasePoint_Level_ForObject.X,ptBasePoint_UCSp.Y,ptBasePoint_Level_ForObject.Z);


                // Back to world coordinates through BlockTransform, which is the form in which
                // AddRLUnit receives its base point.
                Point3d ptBasePoint_Level_WorldTransform_insert = ptBasePoint_Level_ForObject_insert.TransformBy(matBlkRefTransform);

                #endregion

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion
                #region define new level

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                // The length still comes from the picked pair in local X, independent of the typed
                // height. For example, local X values of 40 and 70 give a length of 30.
                RLsettings.RLUnitComponents rLUnitComponents = RLmethod.RL.AddRLUnit(acBlkRef, ptBasePoint_Level_WorldTransform_insert, ptEndPoint_Level_ForObject.X - ptBasePoint_Level_ForObject.X);

                acLyrTblrec.IsLocked = isLocked;
                RLmethod.RL.RedrawRL(acBlkRef);
                #endregion

                acDocEd.SetImpliedSelection(new ObjectId[0]);
                acBlkRef.Unhighlight();
                tr.Commit();
            }

            return;
        }

        #endregion


        #region RLMOVEBASEPOINT
        [CommandMethod("LEVELSET", "RLMOVEBASEPOINT", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLMoveBasePoint_FullCommandName()
        {
            RLMoveBasePoint();
        }
        /// <summary>
        /// Moves the LevelSet's base point to a new picked location. The prompt shows a rubber band
        /// from the current block position.
        /// </summary>
        [CommandMethod("LEVELSET", "RLB", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLMoveBasePoint()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLMOVEBASEPOINT\nSelect LevelSet to relocate its Base point: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);

                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                // Highlighted before the UCS matrix is built and the prompt is shown, so the user
                // sees which LevelSet is being moved.
                acBlkRef.Highlight();
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);

                PromptPointOptions pPtOptBaseLevelPoint = new PromptPointOptions("\nSpecify new LevelSet Base point:");
                pPtOptBaseLevelPoint.UseBasePoint = true;
                // Position is in WCS, and mat.Inverse() turns it into UCS because the prompt's
                // BasePoint is read in UCS.
                pPtOptBaseLevelPoint.BasePoint = acBlkRef.Position.TransformBy(mat.Inverse());

                PromptPointResult pPtResBaseLevelPoint = acDoc.Editor.GetPoint(pPtOptBaseLevelPoint);

                if (pPtResBaseLevelPoint.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }

                #region calculate Point at new UCS
                Point3d ptPromptedNew = pPtResBaseLevelPoint.Value;
                // The prompt returns UCS, and mat takes the point to WCS for SetRLBasePoint.
                Point3d ptPromtedNewWordTransform = ptPromptedNew.TransformBy(mat);
                #endregion

                #region BlockDeepClone
                // Called only after the point prompt succeeded, so a cancelled prompt leaves the
                // block untouched.
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion
                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                RLmethod.RL.SetRLBasePoint(acBlkRef, ptPromtedNewWordTransform);

                #region Finish

                acLyrTblrec.IsLocked = isLocked;
                RLmethod.RL.RedrawRL(acBlkRef);
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                acBlkRef.Unhighlight();
                tr.Commit();
                #endregion
            }

            return;
        }

        #endregion

        #region RLMOVELEVEL

        [CommandMethod("LEVELSET", "RLMOVELEVEL", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public static void _RLMoveUnit_FullCommandName()
        {
            RLMoveUnit();
        }
        /// <summary>
        /// Moves one level to a new base point. The point picked on the block both selects the
        /// LevelSet and chooses which of its levels is changed. Unlike most handlers, this one is
        /// static.
        /// </summary>
        [CommandMethod("LEVELSET", "RLM", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public static void RLMoveUnit()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLMOVELEVEL\nSelect Level to move: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
                // The pick point is stored in world coordinates in a shared static field. With a
                // preselection this assignment is skipped, and the lookup below uses whatever
                // point that field already holds.
                RLContextMenu.InitializationItems.firstPoint = prEntRes.PickedPoint.TransformBy(acDocEd.CurrentUserCoordinateSystem);
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);
                // The UCS matrix is built before the reference is opened here, since the level
                // lookup needs it straight away.
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                // The stored world point is brought back into UCS before the lookup. A result of
                // -1 means the point lies on no level of this LevelSet, and the command returns
                // without changes.
                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(RLContextMenu.InitializationItems.firstPoint.TransformBy(mat.Inverse()), acBlkRef);

                if (rLUnitId == -1)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                #region element Highlight
                // The whole-block highlight is swapped for a highlight of just the chosen level.
                acBlkRef.Unhighlight();
                RLmethod.RL.HighlightRLUnit(rLUnitId, acBlkRef);
                #endregion

                Point3d rLUnitBasePoint = RLmethod.RL.GetRLUnitBasePoint(rLUnitId, acBlkRef);


                PromptPointOptions pPtOptLevelBasePoint = new PromptPointOptions("\nSpecify new base point of Level:");
                // The rubber band starts at the level's current base point, treated as WCS and
                // converted to UCS for the prompt.
                pPtOptLevelBasePoint.BasePoint = rLUnitBasePoint.TransformBy(mat.Inverse());
                pPtOptLevelBasePoint.UseBasePoint=true;
                pPtOptLevelBasePoint.UseDashedLine = true;


                PromptPointResult pPtResPointLevelBasePoint = acDocEd.GetPoint(pPtOptLevelBasePoint);

                if (pPtResPointLevelBasePoint.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }

                Point3d ptBasePoint_Level = pPtResPointLevelBasePoint.Value;
                // The new base point is converted to WCS, the form passed to SetRLUnitBasePoint.
                Point3d ptBasePoint_Level_UCStransformed = ptBasePoint_Level.TransformBy(mat);

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion


                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                RLmethod.RL.SetRLUnitBasePoint(rLUnitId, acBlkRef, ptBasePoint_Level_UCStransformed);


                // The layer lock is restored before the finishing steps, while the transaction is
                // still open.
                acLyrTblrec.IsLocked = isLocked;

                #region Finish
                
                acBlkRef.Unhighlight();
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                RLmethod.RL.RedrawRL(acBlkRef);
                // The level is highlighted again after the redraw, so the moved level stays marked
                // when the command ends.
                RLmethod.RL.HighlightRLUnit(rLUnitId, acBlkRef);
                tr.Commit();
                #endregion

            }

            return;
        }

        #endregion

        #region RLTOGGLESYMBOLVERTICAL
        [CommandMethod("LEVELSET", "RLTOGGLESYMBOLVERTICAL", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLUnitSymbolToggle_FullCommandName()
        {
            RLUnitSymbolToggle();
        }
        /// <summary>
        /// Flips the vertical mirroring of one level's symbol by writing a per-level override,
        /// provided the LevelSet's properties allow it.
        /// </summary>
        [CommandMethod("LEVELSET", "RLSV", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLUnitSymbolToggle()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLTOGGLESYMBOLVERTICAL\nSelect Level to toggle its Symbol direction: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
                RLContextMenu.InitializationItems.firstPoint = prEntRes.PickedPoint.TransformBy(acDocEd.CurrentUserCoordinateSystem);
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                // Same level lookup as in RLMOVELEVEL, from the stored pick point converted back
                // to UCS.
                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(RLContextMenu.InitializationItems.firstPoint.TransformBy(mat.Inverse()), acBlkRef);

                if (rLUnitId == -1)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                //  if symbol is not defined or condition is set to plain symbol, stop
                RLsettings.RLProperties rLProperties = RLmethod.RL.GetRLProperties(acBlkRef, RLmethod.RL.TransactionType.TopTransaction);
                // SymbolOrientation values 1 and 2 are the by-text and by-leader buttons of the
                // properties dialog. With either of them, or with no symbol at all, the vertical
                // flip is refused. After the alert, the remaining steps still run: lock restore,
                // redraw and commit.
                if (!rLProperties.HasSymbol || rLProperties.SymbolOrientation == 2 || rLProperties.SymbolOrientation == 1)
                {
                    Application.ShowAlertDialog("With current LevelSet properties Symbol cannot by changed.");
                    
                }
                else
                {
                    RLsettings.RLUnitOverride rLUnitOverride = RLmethod.RL.GetRLUnitOverride(rLUnitId, acBlkRef);
                    // The per-level value is inverted from its current state, so the first call
                    // turns false into true and a second call turns it back to false.
                    rLUnitOverride.IsSymbolVerticMirred = !rLUnitOverride.IsSymbolVerticMirred;
                    // Marks the per-level value as an override so that SetRLUnitOverride stores it
                    // as set rather than as unused.
                    rLUnitOverride.IsSymbolVerticMirredOverride = true;

                    RLmethod.RL.SetRLUnitOverride(rLUnitId, acBlkRef, rLUnitOverride);

                }



                acLyrTblrec.IsLocked = isLocked;
                acBlkRef.Unhighlight();
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                RLmethod.RL.RedrawRL(acBlkRef);
                tr.Commit();
            }

            return;
        }

        #endregion

        #region RLTOGGLESYMBOLHORIZONTAL
        [CommandMethod("LEVELSET", "RLTOGGLESYMBOLHORIZONTAL", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLUnitSymbolHorizontalToggle_FullCommandName()
        {
            RLUnitSymbolHorizontalToggle();
        }
        /// <summary>
        /// Same as RLTOGGLESYMBOLVERTICAL but for horizontal mirroring. Only a missing symbol or
        /// SymbolOrientation 2 (by leader) refuses it, so the by-text orientation still allows a
        /// horizontal flip.
        /// </summary>
        [CommandMethod("LEVELSET", "RLSH", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLUnitSymbolHorizontalToggle()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLTOGGLESYMBOLHORIZONTAL\nSelect Level to toggle its Symbol direction: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
                RLContextMenu.InitializationItems.firstPoint = prEntRes.PickedPoint.TransformBy(acDocEd.CurrentUserCoordinateSystem);
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(RLContextMenu.InitializationItems.firstPoint.TransformBy(mat.Inverse()), acBlkRef);

                if (rLUnitId == -1)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                //  if symbol is not defined or condition is set to plain symbol, stop
                RLsettings.RLProperties rLProperties = RLmethod.RL.GetRLProperties(acBlkRef, RLmethod.RL.TransactionType.TopTransaction);
                // Horizontal flip is allowed for orientations 0 and 1, matching the options the
                // override dialog enables.
                if (!rLProperties.HasSymbol || rLProperties.SymbolOrientation == 2)
                {
                    Application.ShowAlertDialog("With current LevelSet properties Symbol cannot by changed.");

                }
                else
                {
                    RLsettings.RLUnitOverride rLUnitOverride = RLmethod.RL.GetRLUnitOverride(rLUnitId, acBlkRef);
                    rLUnitOverride.IsSymbolHorizMirred = !rLUnitOverride.IsSymbolHorizMirred;
                    // The override flag is set on every toggle, so once toggled the level keeps an
                    // explicit horizontal value even after two toggles bring it back.
                    rLUnitOverride.IsSymbolHorizMirredOverride = true;
                    RLmethod.RL.SetRLUnitOverride(rLUnitId, acBlkRef, rLUnitOverride);
                }



                acLyrTblrec.IsLocked = isLocked;
                acBlkRef.Unhighlight();
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                RLmethod.RL.RedrawRL(acBlkRef);
                tr.Commit();
            }

            return;
        }

        #endregion

        #region RLMATCHPROP
        [CommandMethod("LEVELSET", "RLMATCHPROP", CommandFlags.Modal)]
        public void _RLMatchProperties_FullCommandName()
        {
            RLMatchProperties();
        }
        /// <summary>
        /// Copies all LevelSet properties from one source onto any number of selected LevelSets,
        /// keeping each destination's own Name. It is registered Modal without UsePickSet, so the
        /// source is always picked at the prompt.
        /// </summary>
        [CommandMethod("LEVELSET", "RLMA", CommandFlags.Modal)]
        public void RLMatchProperties()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet Source
            PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLMATCHPROP\nSelect source LevelSet: ");
            prEntOpt.SetRejectMessage("\nSelect LevelSet");
            prEntOpt.AllowNone = false;
            prEntOpt.AddAllowedClass(typeof(BlockReference), false);

            PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
            if (prEntRes.Status == PromptStatus.Cancel)
            {
                return;
            }
            ObjectId acID = prEntRes.ObjectId;
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                // Counts only the destinations actually updated; the source and objects that are
                // not LevelSets are not counted.
                int count = 0;
                BlockReference acBlkRefNaHledam = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRefNaHledam))
                {
                    // An object that is not a LevelSet ends the command with a message instead of
                    // a silent return.
                    acDocEd.WriteMessage("\nSelect LevelSet only");
                    return;
                }
                acBlkRefNaHledam.Highlight();

                #region get selection of Levels
                // Read once before the destination selection; the same object is reused for each
                // destination with only its Name replaced.
                RLsettings.RLProperties rLProperties = RLmethod.RL.GetRLProperties(acBlkRefNaHledam, RLmethod.RL.TransactionType.TopTransaction);
                PromptSelectionOptions prSelOpt = new PromptSelectionOptions();
                // Objects on locked layers are left out of the selection, so LevelSets there are
                // never updated.
                prSelOpt.RejectObjectsOnLockedLayers = true;
                prSelOpt.MessageForAdding = "\nSelect destination LevelSets";
                PromptSelectionResult prSetRes = acDoc.Editor.GetSelection(prSelOpt);
                // Any status other than OK skips the loop, and the message then reports 0.
                if (prSetRes.Status == PromptStatus.OK)
                {
                    SelectionSet newSelections = prSetRes.Value;
                    foreach (ObjectId selectedObjectId in newSelections.GetObjectIds())
                    {
                        // A window selection may include the source itself, so it is skipped here.
                        if (acID == selectedObjectId)
                        { continue; }

                        Entity selectedEntity = tr.GetObject(selectedObjectId, OpenMode.ForRead) as Entity;
                        if (selectedEntity is BlockReference)
                        {
                            BlockReference acBlkRef = (BlockReference)selectedEntity;
                            if (RLmethod.RL.IsRL(acBlkRef))
                            {
                                // The loop opened the reference for read, so it is upgraded to
                                // write before the edit.
                                acBlkRef.UpgradeOpen();
                                #region BlockDeepClone
                                RLmethod.RL.BTRDeepClone(acBlkRef);
                                #endregion
                                // Layer 0 is fetched and unlocked again for each destination, and
                                // its saved state is restored right after that destination's
                                // update.
                                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                                Boolean isLocked = acLyrTblrec.IsLocked;
                                acLyrTblrec.IsLocked = false;

                                string name = RLmethod.RL.GetRLProperties(acBlkRef, RLmethod.RL.TransactionType.TopTransaction).Name;
                                // Each destination keeps its own Name, which is read from the
                                // destination and written into the shared source copy just before
                                // SetRLProperties. For example, source "A" applied to "B" and "C"
                                // leaves the names B and C.
                                rLProperties.Name = name;
                                RLmethod.RL.SetRLProperties(acBlkRef, rLProperties);


                                acLyrTblrec.IsLocked = isLocked;

                                RLmethod.RL.RedrawRL(acBlkRef);
                                count++;
                            }
                        }
                    }
                }
                #endregion

                // The count covers all destinations in the selection that were updated.
                acDocEd.WriteMessage("\n" + count + " of LevelSet found");
                acBlkRefNaHledam.Unhighlight();
                tr.Commit();
            }
            return;
        }

        #endregion


        #region RLDELETELEVEL

        [CommandMethod("LEVELSET", "RLDELETELEVEL", CommandFlags.Modal)]
        public void _RLDeleteUnit_FullCommandName()
        {
            RLDeleteUnit();
        }
        /// <summary>
        /// Deletes the level under the picked point. When the last level is gone, the LevelSet's
        /// block reference and its block definition are erased as well.
        /// </summary>
        [CommandMethod("LEVELSET", "RLD", CommandFlags.Modal)]
        public void RLDeleteUnit()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet and Level

            PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLDELETELEVEL\nSelect Level to delete: ");
            prEntOpt.SetRejectMessage("\nSelect LevelSet");
            prEntOpt.AllowNone = false;
            prEntOpt.AddAllowedClass(typeof(BlockReference), false);

            PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
            if (prEntRes.Status == PromptStatus.Cancel)
            {
                return;
            }
            ObjectId acId;
            acId = prEntRes.ObjectId;
            
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {

                BlockReference acBlkRef = (BlockReference)tr.GetObject(acId, OpenMode.ForWrite);
                // Objects that are not LevelSets and points that hit no level both return
                // silently, and the transaction is aborted.
                if (!RLmethod.RL.IsRL(acBlkRef))
                { return; }
                // PickedPoint is passed directly here, without the detour through the shared
                // stored point used by the pickfirst-capable commands.
                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(prEntRes.PickedPoint, acBlkRef);
                if (rLUnitId == -1)
                { return; }
                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion
                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                RLmethod.RL.RemoveRLUnit(rLUnitId, acBlkRef);

                acLyrTblrec.IsLocked = isLocked;
                RLmethod.RL.RedrawRL(acBlkRef);

                #region check number of levels
                // The count is checked after the removal, so deleting the only remaining level
                // removes the whole LevelSet.
                if (RLmethod.RL.GetNumberOfRLUnits(acBlkRef) == 0)
                {
                    //  uz neni ani jedna uroven, tak ji smazu i s blokem
                    acBlkRef.Erase();
                    // The block definition is opened through the reference's BlockTableRecord id
                    // and erased after the reference, so no definition remains for the empty
                    // LevelSet.
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)tr.GetObject(acBlkRef.BlockTableRecord, OpenMode.ForWrite);
                    acBlkTblRec.Erase();
                }
                #endregion

                #region Finish
                tr.Commit();
                #endregion
            }
            return;
        }
        #endregion

        #region RLMATCHOVERRIDE

        [CommandMethod("LEVELSET", "RLMATCHOVERRIDE", CommandFlags.Modal)]
        public void _RLMatchLevelOverrides_FullCommandName()
        {
            RLMatchLevelOverrides();
        }
        /// <summary>
        /// Copies one level's override settings onto other levels, one pick at a time. The source
        /// override is read once in its own transaction, and every later pick applies that same
        /// object until the target prompt is cancelled.
        /// </summary>
        [CommandMethod("LEVELSET", "RLMO", CommandFlags.Modal)]
        public void RLMatchLevelOverrides()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            // Declared here so the target loop can still use it after the source transaction has
            // closed.
            RLsettings.RLUnitOverride rLUnitOverride = new RLsettings.RLUnitOverride();
            // After the source transaction it is only used for its ObjectId, to unhighlight the
            // source on exit.
            BlockReference acBlkRef = null;

            #region get source Level
            PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLMATCHOVERRIDE\nSelect source Level: ");
            prEntOpt.SetRejectMessage("\nSelect LevelSet");
            prEntOpt.AllowNone = false;
            prEntOpt.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
            if (prEntRes.Status == PromptStatus.Cancel)
            {
                return;
            }
            ObjectId acID = prEntRes.ObjectId;

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    return;
                }

                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(prEntRes.PickedPoint, acBlkRef);
                if (rLUnitId == -1)
                { return; }
                #region element Highlight
                // The source level stays highlighted across all target picks and is unhighlighted
                // only on Cancel.
                RLmethod.RL.HighlightRLUnit(rLUnitId, acBlkRef);
                #endregion

                // Committed right after reading; nothing in the source LevelSet is changed.
                rLUnitOverride = RLmethod.RL.GetRLUnitOverride(rLUnitId, acBlkRef);
                
                tr.Commit();
            }
            #endregion

            // Only Cancel at the target prompt ends the loop.
            while (true)
            {
                #region get target Level(s) and update
                prEntOpt = new PromptEntityOptions("\nSelect target Level: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);
                prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    // A fresh transaction reopens the source block because objects from the
                    // committed source transaction are closed and cannot be used directly.
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        ((BlockReference)tr.GetObject(acBlkRef.ObjectId, OpenMode.ForRead)).Unhighlight();
                        tr.Commit();
                    }
                    return;
                }
                acID = prEntRes.ObjectId;

                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockReference targetBlockRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                    if (!RLmethod.RL.IsRL(targetBlockRef))
                    {
                        // continue leaves the using block, so the transaction for this pick is
                        // aborted and the target prompt repeats.
                        continue;
                    }

                    int targetrLUnitId = RLmethod.RL.GetSelectedRLUnitId(prEntRes.PickedPoint, targetBlockRef);
                    if (targetrLUnitId == -1)
                    { continue; }
                    #region BlockDeepClone
                    RLmethod.RL.BTRDeepClone(targetBlockRef);
                    #endregion
                    LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                    Boolean isLocked = acLyrTblrec.IsLocked;
                    acLyrTblrec.IsLocked = false;

                    // Every target receives the same override object, so all targets end with
                    // identical override settings.
                    RLmethod.RL.SetRLUnitOverride(targetrLUnitId, targetBlockRef, rLUnitOverride);


                    acLyrTblrec.IsLocked = isLocked;
                    RLmethod.RL.RedrawRL(targetBlockRef);
                    tr.Commit();
                }
                #endregion
            }
        }

        #endregion

        #region RLMOVETEXT
        [CommandMethod("LEVELSET", "RLMOVETEXT", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLUnitMoveText_FullCommandName()
        {
            RLUnitMoveText();
        }
        /// <summary>
        /// Moves one level's text to a picked point, with a rubber band from the current text
        /// position.
        /// </summary>
        [CommandMethod("LEVELSET", "RLT", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLUnitMoveText()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLMOVETEXT\nSelect Level to move its Text: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
                RLContextMenu.InitializationItems.firstPoint = prEntRes.PickedPoint.TransformBy(acDocEd.CurrentUserCoordinateSystem);
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                // The level is chosen from the stored pick point, in the same way as in
                // RLMOVELEVEL.
                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(RLContextMenu.InitializationItems.firstPoint.TransformBy(mat.Inverse()), acBlkRef);

                if (rLUnitId == -1)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                #region element Highlight
                acBlkRef.Unhighlight();
                RLmethod.RL.HighlightRLUnit(rLUnitId, acBlkRef);
                #endregion

                Point3d rLUnitTextPosition = RLmethod.RL.GetRLTextPosition(rLUnitId, acBlkRef);


                PromptPointOptions pPtOptTextPosition = new PromptPointOptions("\nSpecify new Text position:");
                // The text position is treated as WCS and converted to UCS for the prompt's base
                // point.
                pPtOptTextPosition.BasePoint = rLUnitTextPosition.TransformBy(mat.Inverse());
                pPtOptTextPosition.UseBasePoint = true;
                pPtOptTextPosition.UseDashedLine=true;


                PromptPointResult pPtResTextPosition = acDocEd.GetPoint(pPtOptTextPosition);

                if (pPtResTextPosition.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }

                Point3d ptTextPosition = pPtResTextPosition.Value;
                // The new text position is converted back to WCS before it is stored.
                Point3d ptTextPosition_UCStransformed = ptTextPosition.TransformBy(mat);

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                RLmethod.RL.SetRLTextPosition(rLUnitId, acBlkRef, ptTextPosition_UCStransformed);


                acLyrTblrec.IsLocked = isLocked;
                #region Finish
               

                acBlkRef.Unhighlight();
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                RLmethod.RL.RedrawRL(acBlkRef);
                tr.Commit();
                #endregion
            }

            return;
        }

        #endregion

        #region RLTEXTHOME

        [CommandMethod("LEVELSET", "RLTEXTHOME", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLUnitTextHome_FullCommandName()
        {
            RLUnitTextHome();
        }
        /// <summary>
        /// Puts one level's text back to its home position. Apart from choosing the level, nothing
        /// is prompted.
        /// </summary>
        [CommandMethod("LEVELSET", "RLH", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLUnitTextHome()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLTEXTHOME\nSelect Level to move its Text home: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
                RLContextMenu.InitializationItems.firstPoint = prEntRes.PickedPoint.TransformBy(acDocEd.CurrentUserCoordinateSystem);
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(RLContextMenu.InitializationItems.firstPoint.TransformBy(mat.Inverse()), acBlkRef);

                if (rLUnitId == -1)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                // The only edit in this command; it needs no coordinates beyond the level id.
                RLmethod.RL.SetRLTextHome(rLUnitId, acBlkRef);


                acLyrTblrec.IsLocked = isLocked;
                #region Finish
                
                acBlkRef.Unhighlight();
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                RLmethod.RL.RedrawRL(acBlkRef);
                tr.Commit();
                #endregion
            }

            return;
        }

        #endregion

        #region RLLEVELLENGTH

        [CommandMethod("LEVELSET", "RLLEVELLENGTH", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLUnitLength_FullCommandName()
        {
            RLUnitLength();
        }
        /// <summary>
        /// Changes one level's line length using a picked end point. The length is measured from
        /// the level's base point along the block's local X axis.
        /// </summary>
        [CommandMethod("LEVELSET", "RLL", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLUnitLength()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLLEVELLENGTH\nSelect Level to change its line length: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
                RLContextMenu.InitializationItems.firstPoint = prEntRes.PickedPoint.TransformBy(acDocEd.CurrentUserCoordinateSystem);
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(RLContextMenu.InitializationItems.firstPoint.TransformBy(mat.Inverse()), acBlkRef);

                if (rLUnitId == -1)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                // Here the scale warning comes after the level lookup, and as elsewhere the
                // command continues after it.
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }

                #region element Highlight
                acBlkRef.Unhighlight();
                RLmethod.RL.HighlightRLUnit(rLUnitId, acBlkRef);
                #endregion

                Point3d rLUnitBasePoint = RLmethod.RL.GetRLUnitBasePoint(rLUnitId, acBlkRef);


                // Despite the variable name, this prompt asks for the new end point; the rubber
                // band starts at the level's base point.
                PromptPointOptions pPtOptLevelBasePoint = new PromptPointOptions("\nSpecify new Level Line end point:");
                pPtOptLevelBasePoint.BasePoint = rLUnitBasePoint.TransformBy(mat.Inverse());
                pPtOptLevelBasePoint.UseBasePoint = true;
                pPtOptLevelBasePoint.UseDashedLine = true;


                PromptPointResult pPtResPointLevelBasePoint = acDocEd.GetPoint(pPtOptLevelBasePoint);

                if (pPtResPointLevelBasePoint.Status != PromptStatus.OK)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }

                Point3d ptBasePoint_Level = pPtResPointLevelBasePoint.Value;
                // Converted to WCS so that both points can then go through the same block inverse.
                Point3d ptBasePoint_Level_UCStransformed = ptBasePoint_Level.TransformBy(mat);

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;
                // object matrix
                Matrix3d matBlkRefTransform = acBlkRef.BlockTransform;
                // Both points are taken into block coordinates and only X is compared. For
                // example, a base at local X 100 and an end picked at local X 160 give 60, and an
                // end left of the base gives a negative value.
                double v = ptBasePoint_Level_UCStransformed.TransformBy(matBlkRefTransform.Inverse()).X - rLUnitBasePoint.TransformBy(matBlkRefTransform.Inverse()).X;
                RLmethod.RL.SetRLUnitLenght(rLUnitId, acBlkRef, v);


                acLyrTblrec.IsLocked = isLocked;
                #region Finish
                
                acBlkRef.Unhighlight();
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                RLmethod.RL.RedrawRL(acBlkRef);
                tr.Commit();
                #endregion
            }

            return;
        }

        #endregion

        #region RLPROPERTIES

        [CommandMethod("LEVELSET", "RLPROPERTIES", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLProperties_FullCommandName()
        {
            RLProperties();
        }

        /// <summary>
        /// Edits a LevelSet's properties through the properties dialog, filled with the LevelSet's
        /// current values, and writes the result back.
        /// </summary>
        [CommandMethod("LEVELSET", "RLP", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLProperties()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLPROPERTIES\nSelect LevelSet: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                RLsettings.RLProperties rLProperties = RLmethod.RL.GetRLProperties(acBlkRef, RLmethod.RL.TransactionType.TopTransaction);
                #region Open Window
                // The dialog returns a new properties object built from its controls, or null when
                // it is not closed with OK.
                rLProperties = OpenRLPropertiesDialog(rLProperties);
                if (rLProperties == null)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    // Cancel commits the untouched transaction, since nothing has been changed at
                    // this point.
                    tr.Commit();
                    return;
                }
                #endregion

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                // The whole properties object is replaced, including Name and BaseLevel as edited
                // in the dialog.
                RLmethod.RL.SetRLProperties(acBlkRef, rLProperties);

                acLyrTblrec.IsLocked = isLocked;
                RLmethod.RL.RedrawRL(acBlkRef);
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                tr.Commit();
            }

            return;
        }

        #endregion

        #region RLCONVERTFROMV1

        [CommandMethod("LEVELSET", "RLCONVERT", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void _RLConvertFromV1_FullCommandName()
        {
            RLConvertFromV1();
        }

        /// <summary>
        /// Replaces an older-format LevelSet with a new one. The old levels and properties are read
        /// through RLmethodV1 and rebuilt with RLmethod on a new block with the same position,
        /// orientation, layer and colour. The old reference is then erased.
        /// </summary>
        [CommandMethod("LEVELSET", "RLCVT", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLConvertFromV1()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLCONVERT\nSelect LevelSet version 1: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet version 1");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                #region Data gethering
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                // Uses the older-format check from RLmethodV1, while the scale check below uses
                // the current one.
                if (!RLmethodV1.RLv1.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    // Unlike the other commands, a scaled block stops the conversion after the
                    // warning.
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                // All level data is captured into RLUnitInfo records before anything new is
                // created, so the old block is only read at this stage.
                List<int> listRLInit = RLmethodV1.RLv1.GetAllRLUnitsIds(acBlkRef);

                List<RLUnitInfo> rLunitInfos = new List<RLUnitInfo>();
                RLUnitInfo rLUnitInfo;

                foreach (int i in listRLInit)
                {
                    rLUnitInfo = new RLUnitInfo();
                    rLUnitInfo.BasePont = RLmethodV1.RLv1.GetRLUnitBasePoint(i, acBlkRef);
                    rLUnitInfo.Length = RLmethodV1.RLv1.GetRLUnitLength(i, acBlkRef);
                    rLUnitInfo.TextPosition = RLmethodV1.RLv1.GetRLTextPosition(i, acBlkRef);
                    rLUnitInfo.IsTextHome = RLmethodV1.RLv1.IsRLTextHome(i, acBlkRef);
                    // IsSymbolHorizontalyHome is true when the old symbol is not horizontally
                    // mirrored, and IsSymbolVerticallyHome when it points up. A false value
                    // becomes a mirroring override below.
                    rLUnitInfo.IsSymbolHorizontalyHome = RLmethodV1.RLv1.IsRLSymbolNotHorizMirrored(i, acBlkRef);
                    rLUnitInfo.IsSymbolVerticallyHome = RLmethodV1.RLv1.IsRLSymbolUp(i, acBlkRef);

                    rLunitInfos.Add(rLUnitInfo);
                }

                // The old properties are read once and converted into the new format below.
                RLsettingsV1.RLProperties rLPropertiesV1 = RLmethodV1.RLv1.GetRLProperties(acBlkRef);

                ObjectId layerOfOldBlock = acBlkRef.LayerId;
                Color colorOfOldBlock = acBlkRef.Color;

                #endregion
                // The alert only informs the user, because the conversion continues whatever
                // button is pressed.
                Application.ShowAlertDialog("LevelSet v.1. will be converted into v.2.\nThe location of the text can be slightly different.");
                #region Convert and create levelSet v.2
                RLsettings.RLProperties rLPropertiesv2 = ConvertRLPropertiesV1toV2(rLPropertiesV1);

                // Created at the old insertion point and then given the old normal, rotation,
                // layer and colour before any level is added.
                BlockReference acBlkRef_New = RLmethod.RL.Create(acBlkRef.Position, rLPropertiesv2);
                acBlkRef_New.Normal = acBlkRef.Normal;
                acBlkRef_New.Rotation = acBlkRef.Rotation;
                acBlkRef_New.LayerId = layerOfOldBlock;
                acBlkRef_New.Color = colorOfOldBlock;

                RLsettings.RLUnitComponents rLUnitComponents;
                RLsettings.RLUnitOverride override2;
                foreach (RLUnitInfo rLUnit in rLunitInfos)
                {
                    rLUnitInfo = rLUnit;
                    // Levels are re-added in the order of the old ids, with each base point and
                    // length taken over unchanged.
                    rLUnitComponents = RLmethod.RL.AddRLUnit(acBlkRef_New, rLUnitInfo.BasePont, rLUnitInfo.Length);
                    // A text still at its home position needs no call; only moved text gets its
                    // recorded position.
                    if (!rLUnitInfo.IsTextHome)
                    {
                        RLmethod.RL.SetRLTextPosition(rLUnitComponents.RLUnitId, acBlkRef_New, rLUnitInfo.TextPosition);
                    }

                    if (!rLUnitInfo.IsSymbolHorizontalyHome)
                    {
                        // The override is read again before each change, so the horizontal and
                        // vertical flags written for the same level do not overwrite each other.
                        override2 = RLmethod.RL.GetRLUnitOverride(rLUnitComponents.RLUnitId, acBlkRef_New);
                        override2.IsSymbolHorizMirredOverride = true;
                        override2.IsSymbolHorizMirred = true;
                        RLmethod.RL.SetRLUnitOverride(rLUnitComponents.RLUnitId, acBlkRef_New, override2);
                    }

                    if (!rLUnitInfo.IsSymbolVerticallyHome)
                    {
                        override2 = RLmethod.RL.GetRLUnitOverride(rLUnitComponents.RLUnitId, acBlkRef_New);
                        override2.IsSymbolVerticMirredOverride = true;
                        override2.IsSymbolVerticMirred = true;
                        RLmethod.RL.SetRLUnitOverride(rLUnitComponents.RLUnitId, acBlkRef_New, override2);
                    }
                }

                // Only the old reference is erased, and its block definition stays in the drawing.
                acBlkRef.Erase();
                // The reported number is the count of level ids read from the old block.
                Application.ShowAlertDialog("LevelSet was successfully converted.\nNumber of Levels :"+listRLInit.Count.ToString());
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                #endregion

                tr.Commit();
            }

            return;
        }

        #endregion
        #region RLMIRROR

        /// <summary>
        /// Mirrors a LevelSet through RLmethod.RL.RLMirror. It is registered only under RLMIRROR,
        /// with no short alias.
        /// </summary>
        [CommandMethod("LEVELSET", "RLMIRROR", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLMirror()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLMIRROR\nSelect LevelSet: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
            }
            #endregion

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }

                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion

                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                // The mirror step needs no prompt beyond the block choice; it runs while layer 0
                // is unlocked, like the other edits.
                RLmethod.RL.RLMirror(acBlkRef);

                acLyrTblrec.IsLocked = isLocked;
                RLmethod.RL.RedrawRL(acBlkRef);
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                tr.Commit();
            }


            return;
        }

        #endregion
        #region ToolKit

        /// <summary>
        /// Shows the properties dialog filled from rlProperties. On OK it returns a new
        /// RLProperties built from the dialog, and on cancel it returns null, which every caller
        /// treats as cancel. The OK result is read from the static RLPropertiesWindow.clickedOK
        /// flag, not from a dialog return value.
        /// </summary>
        public RLsettings.RLProperties OpenRLPropertiesDialog(RLsettings.RLProperties rlProperties)
        {
            RelativeLevelNew.RLPropertiesWindow myDialog = new RelativeLevelNew.RLPropertiesWindow();
            if (myDialog == null || myDialog.IsDisposed)
            {
                myDialog = new RelativeLevelNew.RLPropertiesWindow();
            }


            // The dialog must be filled before ShowModalDialog, which blocks until it closes.
            SetDialogFromRLProperies(myDialog, rlProperties);

            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(myDialog);

            if (!RelativeLevelNew.RLPropertiesWindow.clickedOK)
            {
                // The dialog is disposed on both paths once its values have been read.
                myDialog.Dispose();
                rlProperties = null;
                return rlProperties;
            }

            rlProperties = GetRLProperiesFromDialog(myDialog);
            myDialog.Dispose();
            
            
            return rlProperties;
        }

        /// <summary>
        /// Builds a fresh RLProperties from the dialog's controls; any property not assigned here
        /// keeps its RLProperties constructor value.
        /// </summary>
        public static RLsettings.RLProperties GetRLProperiesFromDialog(RelativeLevelNew.RLPropertiesWindow myDialog)
        {
            RLsettings.RLProperties rLProperties = new RLsettings.RLProperties();

            rLProperties.LineExtend = myDialog.LineExtend;
            rLProperties.TextSize = myDialog.TextHeight;
            rLProperties.TextXoffset = myDialog.TextXoffset;
            rLProperties.TextYoffset = Convert.ToDouble(myDialog.TextYoffset);
            rLProperties.TextLineSpacingFactor = Convert.ToDouble(myDialog.TextLineSpacingFactor);

            rLProperties.HasTextBackground = myDialog.cBoxHasTextBackground.Checked;
            rLProperties.HasTextTTFCorrection = myDialog.cBoxHasTTFCorrection.Checked;

            rLProperties.TextPreffix = myDialog.tboxPrefix.Text;
            rLProperties.TextSuffix = myDialog.tboxSuffix.Text;
            rLProperties.SymbolForPositive = myDialog.tBoxSymbolForPositive.Text;
            rLProperties.SymbolForZero = myDialog.tBoxSymbolForZero.Text;

            rLProperties.TextScaleValueFactor = myDialog.TextScaleValueFactor;
            rLProperties.Scale = Convert.ToDouble(myDialog.ScaleFeature);
            rLProperties.BaseLevel = myDialog.BaseLevel;
            rLProperties.DecimalSeparator = myDialog.tboxDecimalSeparator.Text;
            rLProperties.Name = myDialog.tboxName.Text;
            rLProperties.HasLine = myDialog.cboxHasLine.Checked;
            rLProperties.HasLeader = myDialog.cBoxHasLeader.Checked;
            rLProperties.LeaderOffset = myDialog.LeaderOffset;
            rLProperties.IsLeaderPerpendicular = myDialog.cBoxIsLeaderPerp.Checked;
            rLProperties.HasLeaderFixLength = myDialog.cBoxHasLeaderFixLength.Checked;
            rLProperties.LeaderLength = myDialog.LeaderLength;
            rLProperties.LandingDistance = myDialog.LandingDistance;
            rLProperties.LandingGap = myDialog.LandingGap;

            // Combo indices are stored directly as the attachment values, so the order of the
            // combo items defines their meaning.
            rLProperties.LeaderAttachement = myDialog.cboxLandingAttachement.SelectedIndex;
            rLProperties.LeaderVerticalAttachement = myDialog.cboxLandingVerticalAttachement.SelectedIndex;
            #region LineColor
            // Line colour combo: index 0 maps to ACI 256 (ByLayer), index 1 to 0 (ByBlock), and
            // each index n from 2 upward to ACI n-1. For example, index 2 gives 1 and index 8
            // gives 7.
            if (myDialog.cboxLineColor.SelectedIndex == 0)
            {
                rLProperties.LineColor = 256;
            }
            else if (myDialog.cboxLineColor.SelectedIndex == 1)
            {
                rLProperties.LineColor = 0;
            }
            else
            {
                rLProperties.LineColor = Convert.ToInt16(myDialog.cboxLineColor.SelectedIndex - 1);
            }
            #endregion
            #region TextColor
            // Same index-to-colour mapping for the text colour.
            if (myDialog.cBoxTextColor.SelectedIndex == 0)
            {
                rLProperties.TextColor = 256;
            }
            else if (myDialog.cBoxTextColor.SelectedIndex == 1)
            {
                rLProperties.TextColor = 0;
            }
            else
            {
                rLProperties.TextColor = Convert.ToInt16(myDialog.cBoxTextColor.SelectedIndex - 1);
            }
            #endregion

            rLProperties.TextStyle = myDialog.cBoxTextStyle.SelectedValue.ToString();
            // Precision and both formats are also stored as raw combo indices.
            rLProperties.Precision = myDialog.cBoxPrecision.SelectedIndex;
            rLProperties.UnitFormat = myDialog.cBoxUnitFormat.SelectedIndex;
            rLProperties.FractionFormat = myDialog.cBoxFractionFormat.SelectedIndex;

            // Any symbol choice other than None sets HasSymbol.
            rLProperties.HasSymbol = !myDialog.rBtnSymbolNone.Checked;

            // A user symbol with no block chosen falls back to the "_RLTRIA" name, and the default
            // choice uses that name too.
            if (myDialog.rBtnSymbolUser.Checked)
            {
                if (myDialog.cBoxUserBlock.SelectedValue == null)
                {
                    rLProperties.SymbolName = "_RLTRIA";
                }
                else
                {
                    rLProperties.SymbolName = myDialog.cBoxUserBlock.SelectedValue.ToString();
                }
            }
            else
            {
                rLProperties.SymbolName = "_RLTRIA";
            }

            rLProperties.IsSymbolHorizontallyMirrored = myDialog.cBoxIsSymbolHorizMirr.Checked;
            rLProperties.IsSymbolVerticallyMirrored = myDialog.cBoxIsSymbolVericMirr.Checked;

            // The radio buttons map to SymbolOrientation 0 (fixed), 1 (by text) and 2 (by leader).
            // If none is checked, the constructor value stays.
            if (myDialog.rbtnSymOrientFixed.Checked)
            { rLProperties.SymbolOrientation = 0; }
            else if (myDialog.rbtnSymOrientByText.Checked)
            { rLProperties.SymbolOrientation = 1; }
            else if (myDialog.rbtnSymOrientByLeader.Checked)
            { rLProperties.SymbolOrientation = 2; }

            return rLProperties;
        }

        /// <summary>
        /// Fills the dialog from properties. Values that the dialog shows through lookups (colours,
        /// style, precision, formats, symbol name, attachments) are not set on controls here; they
        /// are copied into the static fields at the end instead.
        /// </summary>
        public static void SetDialogFromRLProperies(RelativeLevelNew.RLPropertiesWindow myDialog, RLsettings.RLProperties rlProperties)
        {
            myDialog.LineExtend = rlProperties.LineExtend;

            // SymbolName "_RLTRIA" with a symbol selects the default button, and any other name
            // with a symbol selects a user block. HasSymbol false selects None whatever the name.
            // The block combo is disabled in every case except the user case.
            if (rlProperties.SymbolName == "_RLTRIA" && rlProperties.HasSymbol)
            {
                myDialog.rBtnSymbolDefault.Checked = true;
                myDialog.cBoxUserBlock.Enabled = false;
            }
            else if (rlProperties.SymbolName != "_RLTRIA" && rlProperties.HasSymbol)
            {
                myDialog.rBtnSymbolUser.Checked = true;
            }
            else
            {
                myDialog.rBtnSymbolNone.Checked = true;
                myDialog.cBoxUserBlock.Enabled = false;
            }
            myDialog.TextHeight = rlProperties.TextSize;
            myDialog.TextXoffset = rlProperties.TextXoffset;
            myDialog.TextYoffset = rlProperties.TextYoffset;
            myDialog.TextLineSpacingFactor = rlProperties.TextLineSpacingFactor;

            myDialog.cBoxHasTextBackground.Checked = rlProperties.HasTextBackground;
            myDialog.cBoxHasTTFCorrection.Checked = rlProperties.HasTextTTFCorrection;

            myDialog.tboxPrefix.Text = rlProperties.TextPreffix;
            myDialog.tboxSuffix.Text = rlProperties.TextSuffix;
            myDialog.tBoxSymbolForPositive.Text = rlProperties.SymbolForPositive;
            myDialog.tBoxSymbolForZero.Text = rlProperties.SymbolForZero;

            myDialog.TextScaleValueFactor = rlProperties.TextScaleValueFactor;
            myDialog.ScaleFeature = rlProperties.Scale;
            myDialog.BaseLevel = rlProperties.BaseLevel;
            myDialog.tboxDecimalSeparator.Text = rlProperties.DecimalSeparator;
            myDialog.tboxName.Text = rlProperties.Name;

            myDialog.cboxHasLine.Checked = rlProperties.HasLine;

            myDialog.cBoxHasLeader.Checked = rlProperties.HasLeader;
            myDialog.LeaderOffset = rlProperties.LeaderOffset;
            myDialog.cBoxIsLeaderPerp.Checked = rlProperties.IsLeaderPerpendicular;

            myDialog.cBoxHasLeaderFixLength.Checked = rlProperties.HasLeaderFixLength;
            myDialog.LeaderLength = rlProperties.LeaderLength;

            myDialog.LandingDistance = rlProperties.LandingDistance;

            myDialog.LandingGap = rlProperties.LandingGap;


            // Each case sets all three buttons explicitly. Values other than 0, 1 and 2 leave the
            // buttons as they were.
            switch (rlProperties.SymbolOrientation)
            {
                case 0:
                    {
                        myDialog.rbtnSymOrientFixed.Checked = true;
                        myDialog.rbtnSymOrientByText.Checked = false;
                        myDialog.rbtnSymOrientByLeader.Checked = false;
                        break;
                    }
                case 1:
                    {
                        myDialog.rbtnSymOrientFixed.Checked = false;
                        myDialog.rbtnSymOrientByText.Checked = true;
                        myDialog.rbtnSymOrientByLeader.Checked = false;
                        break;
                    }
                case 2:
                    {
                        myDialog.rbtnSymOrientFixed.Checked = false;
                        myDialog.rbtnSymOrientByText.Checked = false;
                        myDialog.rbtnSymOrientByLeader.Checked = true;
                        break;
                    }
            }

            myDialog.cBoxIsSymbolHorizMirr.Checked = rlProperties.IsSymbolHorizontallyMirrored;
            myDialog.cBoxIsSymbolVericMirr.Checked = rlProperties.IsSymbolVerticallyMirrored;

            // Written last, after every control has been set.
            lineColor = rlProperties.LineColor;
            textColor = rlProperties.TextColor;
            textStyle = rlProperties.TextStyle;
            precision = rlProperties.Precision;
            symbolName = rlProperties.SymbolName;
            unitFormat = rlProperties.UnitFormat;
            fractionFormat = rlProperties.FractionFormat;
            landingAttachement = rlProperties.LeaderAttachement;
            landingVerticalAttachement = rlProperties.LeaderVerticalAttachement;

        }

        /// <summary>
        /// Copies the properties that both formats share field by field. Leader, landing,
        /// background, line, format, orientation and mirroring settings are not copied and keep the
        /// RLProperties constructor values.
        /// </summary>
        private RLsettings.RLProperties ConvertRLPropertiesV1toV2(RLsettingsV1.RLProperties oldRLProperties)
        {
            RLsettings.RLProperties newRLPropertiesV2 = new RLsettings.RLProperties();
            newRLPropertiesV2.BaseLevel = oldRLProperties.BaseLevel;
            newRLPropertiesV2.DecimalSeparator = oldRLProperties.DecimalSeparator;
            newRLPropertiesV2.HasSymbol = oldRLProperties.HasSymbol;
            newRLPropertiesV2.LineColor = oldRLProperties.LineColor;
            newRLPropertiesV2.LineExtend = oldRLProperties.LineExtend;
            newRLPropertiesV2.Name = oldRLProperties.Name;
            newRLPropertiesV2.Precision = oldRLProperties.Precision;
            newRLPropertiesV2.Scale = oldRLProperties.Scale;
            newRLPropertiesV2.SymbolForPositive = oldRLProperties.SymbolForPositive;
            newRLPropertiesV2.SymbolForZero = oldRLProperties.SymbolForZero;
            newRLPropertiesV2.SymbolName = oldRLProperties.SymbolName;
            newRLPropertiesV2.TextColor = oldRLProperties.TextColor;
            newRLPropertiesV2.TextPreffix = oldRLProperties.TextPreffix;
            newRLPropertiesV2.TextScaleValueFactor = oldRLProperties.TextScaleValueFactor;
            newRLPropertiesV2.TextSize = oldRLProperties.TextSize;
            newRLPropertiesV2.TextStyle = oldRLProperties.TextStyle;
            newRLPropertiesV2.TextSuffix = oldRLProperties.TextSuffix;
            newRLPropertiesV2.TextXoffset = oldRLProperties.TextXoffset;
            newRLPropertiesV2.TextYoffset = oldRLProperties.TextYoffset;

            return newRLPropertiesV2;
        }

        #endregion

        #region RLUNITOVERRIDE
        /// <summary>
        /// The long name is registered Modal while the short RLO uses UsePickSet and Redraw, so
        /// only RLO starts with the pickfirst set available to SelectImplied.
        /// </summary>
        [CommandMethod("LEVELSET", "RLLEVELOVERRIDE", CommandFlags.Modal)]
        public void _RLUnitOverride_FullCommandName()
        {
            RLUnitOverride();
        }
        [CommandMethod("LEVELSET", "RLO", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RLUnitOverride()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            #region choose LevelSet
            PromptSelectionResult selResult = acDocEd.SelectImplied();
            ObjectId acID;
            if (selResult.Status != PromptStatus.Error)
            {
                SelectionSet impliedSet = selResult.Value;
                ObjectId[] impliedObjectIds = impliedSet.GetObjectIds();

                if (impliedObjectIds.Length == 1)
                {
                    acID = impliedObjectIds[0];
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        Entity acEnt = (Entity)tr.GetObject(acID, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {

                        }
                        else
                        {
                            acDocEd.SetImpliedSelection(new ObjectId[0]);
                            return;
                        }
                    }
                }
                else
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
            }
            else
            {
                PromptEntityOptions prEntOpt = new PromptEntityOptions("\nRLLEVELOVERRIDE\nSelect Level to Override: ");
                prEntOpt.SetRejectMessage("\nSelect LevelSet");
                prEntOpt.AllowNone = false;
                prEntOpt.AddAllowedClass(typeof(BlockReference), false);

                PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpt);
                if (prEntRes.Status == PromptStatus.Cancel)
                {
                    return;
                }
                acID = prEntRes.ObjectId;
                RLContextMenu.InitializationItems.firstPoint = prEntRes.PickedPoint.TransformBy(acDocEd.CurrentUserCoordinateSystem);
            }
            #endregion
            
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                BlockReference acBlkRef = (BlockReference)tr.GetObject(acID, OpenMode.ForWrite);
                if (!RLmethod.RL.IsRL(acBlkRef))
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }
                if (!RLmethod.RL.IsRLUnscaled(acBlkRef))
                {
                    System.Windows.Forms.MessageBox.Show("LevelSet block is scaled.\nCheck Scale (X,Y,Z) values. All should be 1.0", "LevelSet is Scaled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                Matrix3d userUCS = acDoc.Editor.CurrentUserCoordinateSystem;
                CoordinateSystem3d userSC = userUCS.CoordinateSystem3d;
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                userSC.Origin, userSC.Xaxis, userSC.Yaxis, userSC.Zaxis);

                int rLUnitId = RLmethod.RL.GetSelectedRLUnitId(RLContextMenu.InitializationItems.firstPoint.TransformBy(mat.Inverse()), acBlkRef);
                if (rLUnitId == -1)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    return;
                }

                RLsettings.RLUnitOverride rLUnitOverride = RLmethod.RL.GetRLUnitOverride(rLUnitId, acBlkRef);
                // Global properties are read alongside the override so the dialog can show both
                // and disable options that do not apply.
                RLsettings.RLProperties rLProperties = RLmethod.RL.GetRLProperties(acBlkRef, RLmethod.RL.TransactionType.TopTransaction);


                #region element Highlight
                RLmethod.RL.HighlightRLUnit(rLUnitId, acBlkRef);
                // UpdateScreen makes the level highlight visible before the modal dialog opens.
                acDoc.Editor.UpdateScreen();
                #endregion

                #region Open Window
                // A null result means the dialog was cancelled, and the command returns without
                // changes.
                rLUnitOverride = OpenRLUnitOverrideDialog(rLUnitOverride, rLProperties, rLUnitId);
                if (rLUnitOverride == null)
                {
                    acDocEd.SetImpliedSelection(new ObjectId[0]);
                    acBlkRef.Unhighlight();
                    return;
                }
                #endregion
                #region BlockDeepClone
                RLmethod.RL.BTRDeepClone(acBlkRef);
                #endregion

                #region override set
                LayerTable acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                LayerTableRecord acLyrTblrec = tr.GetObject(acLyrTbl["0"], OpenMode.ForWrite) as LayerTableRecord;
                Boolean isLocked = acLyrTblrec.IsLocked;
                acLyrTblrec.IsLocked = false;

                RLmethod.RL.SetRLUnitOverride(rLUnitId, acBlkRef, rLUnitOverride);

                #endregion

                #region Finish

                acLyrTblrec.IsLocked = isLocked;
                acBlkRef.Unhighlight();
                acDocEd.SetImpliedSelection(new ObjectId[0]);
                RLmethod.RL.RedrawRL(acBlkRef);
                tr.Commit();
                #endregion
            }

            return;
        }

        /// <summary>
        /// Fills the override dialog from the level's override and the LevelSet's global values,
        /// and disables options that the properties rule out. On OK it writes the dialog values
        /// back into the same rlUnitOverride object and returns it. On cancel it returns null
        /// without having changed the passed object.
        /// </summary>
        public RLsettings.RLUnitOverride OpenRLUnitOverrideDialog(RLsettings.RLUnitOverride rlUnitOverride, RLsettings.RLProperties rlProperties, int rlUnitId)
        {
            RelativeLevelNew.RLUnitOverrideWindow myDialog = new RelativeLevelNew.RLUnitOverrideWindow();
            if (myDialog == null || myDialog.IsDisposed)
            {
                myDialog = new RelativeLevelNew.RLUnitOverrideWindow();
            }

            // The level id is handed to the dialog as LevelId.
            myDialog.LevelId = rlUnitId;
            myDialog.tBoxTextOverride.Text = rlUnitOverride.Text;
            myDialog.TextXposition = rlUnitOverride.TextXPosition;
            myDialog.TextYposition = rlUnitOverride.TextYPosition;

            myDialog.cBoxIsTextXoverride.Checked = rlUnitOverride.IsTextXPositionOverride;
            myDialog.cBoxIsTextYoverride.Checked = rlUnitOverride.IsTextYPositionOverride;
            // Mirroring flags map to combo indices, 0 for false and 1 for true. The reverse
            // mapping on OK treats any index other than 0 as true.
            myDialog.comboIsSymbolHorizMirrored.SelectedIndex = (rlUnitOverride.IsSymbolHorizMirred) ? (1) : (0);
            myDialog.cBoxIsSymbolHorizMirroredOverride.Checked = rlUnitOverride.IsSymbolHorizMirredOverride;
            myDialog.comboIsSymbolVerticMirrored.SelectedIndex = (rlUnitOverride.IsSymbolVerticMirred) ? (1) : (0);
            myDialog.cBoxIsSymbolVerticMirroredOverride.Checked = rlUnitOverride.IsSymbolVerticMirredOverride;
            myDialog.LeaderLength = rlUnitOverride.LeaderLength;
            myDialog.cBoxIsLeaderLengthOverride.Checked = rlUnitOverride.IsLeaderLengthOverride;

            // The global values are given to the dialog next to the per-level ones, so both can be
            // shown together.
            myDialog.GlobalTextXposition = rlProperties.TextXoffset;
            myDialog.GlobalTextYposition = rlProperties.TextYoffset;
            myDialog.GlobalIsSymbolHorizontallyMirrored = rlProperties.IsSymbolHorizontallyMirrored;
            myDialog.GlobalIsSymbolVerticallyMirrored = rlProperties.IsSymbolVerticallyMirrored;
            myDialog.GloballLeaderLength = rlProperties.LeaderLength;

            #region adjust options
            // Horizontal mirroring is disabled when there is no symbol or the orientation is by
            // leader (2). Vertical mirroring is also disabled for by-text orientation (1),
            // matching the checks in the two toggle commands. Disabled override boxes are
            // unchecked too, so OK saves them as off.
            if (rlProperties.SymbolOrientation == 2 || !rlProperties.HasSymbol)
            {
                myDialog.comboIsSymbolHorizMirrored.Enabled = false;
                myDialog.cBoxIsSymbolHorizMirroredOverride.Enabled = false;
                myDialog.cBoxIsSymbolHorizMirroredOverride.Checked = false;
            }
            if (rlProperties.SymbolOrientation == 2 || !rlProperties.HasSymbol || rlProperties.SymbolOrientation == 1)
            {
                myDialog.comboIsSymbolVerticMirrored.Enabled = false;
                myDialog.cBoxIsSymbolVerticMirroredOverride.Enabled = false;
                myDialog.cBoxIsSymbolVerticMirroredOverride.Checked = false;
            }
            // The leader length override is offered only when the LevelSet has a leader with a
            // fixed length.
            if (!rlProperties.HasLeaderFixLength || !rlProperties.HasLeader)
            {
                myDialog.cBoxIsLeaderLengthOverride.Enabled = false;
                myDialog.cBoxIsLeaderLengthOverride.Checked = false;
                myDialog.tBoxLeaderLength.Enabled = false;
            }

            #endregion
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(myDialog);

            // The OK result comes from the static clickedOK flag of the override window.
            if (!RelativeLevelNew.RLUnitOverrideWindow.clickedOK)
            {
                myDialog.Dispose();
                rlUnitOverride = null;
                return rlUnitOverride;
            }
            // Values are written into the passed object, so the caller's instance is changed as
            // well as returned.
            rlUnitOverride.Text = myDialog.tBoxTextOverride.Text;
            rlUnitOverride.TextXPosition = myDialog.TextXposition;
            rlUnitOverride.IsTextXPositionOverride = myDialog.cBoxIsTextXoverride.Checked;
            rlUnitOverride.TextYPosition = myDialog.TextYposition;
            rlUnitOverride.IsTextYPositionOverride = myDialog.cBoxIsTextYoverride.Checked;
            rlUnitOverride.IsSymbolHorizMirred = ((myDialog.comboIsSymbolHorizMirrored.SelectedIndex == 0) ? (false) : (true));
            rlUnitOverride.IsSymbolHorizMirredOverride = myDialog.cBoxIsSymbolHorizMirroredOverride.Checked;
            rlUnitOverride.IsSymbolVerticMirred = ((myDialog.comboIsSymbolVerticMirrored.SelectedIndex == 0) ? (false) : (true));
            rlUnitOverride.IsSymbolVerticMirredOverride = myDialog.cBoxIsSymbolVerticMirroredOverride.Checked;
            rlUnitOverride.LeaderLength = myDialog.LeaderLength;
            rlUnitOverride.IsLeaderLengthOverride = myDialog.cBoxIsLeaderLengthOverride.Checked;
            myDialog.Dispose();
            return rlUnitOverride;
        }


        #endregion


        #region GROUP RELATIVE LEVEL - DOCASNE
        #region Command Method

        [CommandMethod("LEVELSET", "RLTOGGLEGRIP", CommandFlags.Modal)]
        public static void _GripOverruleOnOff_FullCommandName()
        {
            GripOverruleOnOff();
        }

        /// <summary>
        /// Toggles the grip overrule for block references on or off.
        /// </summary>
        [CommandMethod("LEVELSET", "RLG", CommandFlags.Modal)]
        public static void GripOverruleOnOff()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acDocEd = acDoc.Editor;


            // The on/off state lives in GripVectorOverrule.overruling and is flipped after the
            // overrule has been added or removed.
            if (telriBex.GripVectorOverrule.overruling)
            { Overrule.RemoveOverrule(RXObject.GetClass(typeof(BlockReference)), telriBex.GripVectorOverrule.theOverrule); }
            else
            {
                Overrule.AddOverrule(RXObject.GetClass(typeof(BlockReference)), telriBex.GripVectorOverrule.theOverrule, true);
                // SetCustomFilter is called only when the overrule is added.
                telriBex.GripVectorOverrule.theOverrule.SetCustomFilter();
            }
            telriBex.GripVectorOverrule.overruling = !telriBex.GripVectorOverrule.overruling;
            // Overrule.Overruling is the global switch for all overrules and is set true on both
            // paths, so removing this one overrule does not turn the others off.
            Overrule.Overruling = true;

            // The message appears only when overruleGripDoneInStart is true; otherwise the toggle
            // is silent.
            if (overruleGripDoneInStart)
            { acDocEd.WriteMessage("\nRLTOGGLEGRIP\nEnable grips for LevelSet {0}.", telriBex.GripVectorOverrule.overruling ? "on" : "off"); }
        }

        #endregion

        #region Overrule Methods - TRANSFORM

        /// <summary>
        /// Registers the transform overrule for block references and makes sure overruling is on;
        /// this method only turns it on.
        /// </summary>
        public static void TransformByOverruleON()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acDocEd = acDoc.Editor;

            Overrule.AddOverrule(RXObject.GetClass(typeof(BlockReference)), telriBex.RLTransformOverrule.theOverrule, true);
            telriBex.RLTransformOverrule.theOverrule.SetCustomFilter();
            Overrule.Overruling = true;
        }

        #endregion

         

        #region Command Method

        [CommandMethod("LEVELSET", "RLTTF", CommandFlags.Modal)]
        public static void TTFCorrectionOverruleOnOff()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acDocEd = acDoc.Editor;

            if (TTFTextOverrule.RL_HideTextOverrule.TTFoverruling)
            {
                Overrule.RemoveOverrule(RXObject.GetClass(typeof(BlockReference)), TTFTextOverrule.RL_ShowTextOverrule.theOverrule);
                Overrule.RemoveOverrule(RXObject.GetClass(typeof(MText)), TTFTextOverrule.RL_HideTextOverrule.theOverrule);

                // SetCustomFilter is called on both overrules in either branch.
                TTFTextOverrule.RL_ShowTextOverrule.theOverrule.SetCustomFilter();
                TTFTextOverrule.RL_HideTextOverrule.theOverrule.SetCustomFilter();
            }


            else
            {
                Overrule.AddOverrule(RXObject.GetClass(typeof(BlockReference)), TTFTextOverrule.RL_ShowTextOverrule.theOverrule, true);
                Overrule.AddOverrule(RXObject.GetClass(typeof(MText)), TTFTextOverrule.RL_HideTextOverrule.theOverrule, true);

                TTFTextOverrule.RL_ShowTextOverrule.theOverrule.SetCustomFilter();
                TTFTextOverrule.RL_HideTextOverrule.theOverrule.SetCustomFilter();
            }

            // The flag is flipped after the add or remove, so its new value describes the state
            // just set.
            TTFTextOverrule.RL_HideTextOverrule.TTFoverruling = !TTFTextOverrule.RL_HideTextOverrule.TTFoverruling;
            Overrule.Overruling = true;
            // Unlike RLTOGGLEGRIP, this message is always printed.
            acDocEd.WriteMessage("\nRLTTF\nEnable TTF font correction {0}.", TTFTextOverrule.RL_HideTextOverrule.TTFoverruling ? "on" : "off");


        }

        #endregion


        #endregion
        
    }

}
