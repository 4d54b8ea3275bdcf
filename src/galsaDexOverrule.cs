/*
 * Two drawable overrules that hide MText inside certain anonymous blocks and draw it again from
 * the block reference instead. RL_HideTextOverrule skips the normal drawing of an MText that
 * belongs to a block whose name starts with "*U", has an extension dictionary and passes the
 * checks in RLmethod.RL, including HasTextTTFCorrection. RL_ShowTextOverrule applies to references
 * of such blocks. On each draw it reads every MText from the block definition, moves its location
 * into world space and draws a temporary MText with the copied properties. It then draws the block
 * itself. Each overrule is exposed as a static instance.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;

namespace TTFTextOverrule
{
    public class RL_HideTextOverrule : DrawableOverrule
    {
        /// <summary>
        /// One shared instance, so the same object can be added to and removed from the overrule
        /// system.
        /// </summary>
        public static RL_HideTextOverrule theOverrule = new RL_HideTextOverrule();
        public static bool TTFoverruling = false;        // set to true if TTF text is currently being overruled to hide

        public override bool WorldDraw(Drawable drawable, WorldDraw wd) { return true; } // Skip orignal drawing - only applies if FilterMode is In.
        /// <summary>
        /// The checks are nested so that later checks run only when the earlier ones pass. If the
        /// subject is not an MText, the cast yields null and the first member access throws. The
        /// catch then returns false, so any exception means the overrule does not apply.
        /// </summary>
        public override bool IsApplicable(RXObject overruledSubject)
        {
            MText Mlname = overruledSubject as MText;
            bool retVal = false;
            try
            {
                if (Mlname.Id.IsValid && (Mlname != null))
                {
                    // Block names starting with "*U" are AutoCAD anonymous blocks. Only MText
                    // owned by such a block that also has an extension dictionary goes on to the
                    // RLmethod checks.
                    if ((Mlname.BlockName.StartsWith("*U")) && (Mlname.ExtensionDictionary != ObjectId.Null))
                    {
                        Database db = HostApplicationServices.WorkingDatabase;
                        if (RLmethod.RL.IsRL_OCTRX(Mlname.BlockId))
                        {
                            if (RLmethod.RL.GetRLProperties_OCTRX(Mlname.BlockId).HasTextTTFCorrection)
                            {
                                if (RLmethod.RL.IsRLText_OCTRX(Mlname))
                                {
                                    retVal = true;
                                }
                            }

                        }
                    }
                }
                return retVal;
            }
            catch { return false; }
        } // returns true only for a specific TTF Text
    }


    public class RL_ShowTextOverrule : DrawableOverrule
    {
        public static RL_ShowTextOverrule theOverrule = new RL_ShowTextOverrule();

        /// <summary>
        /// Takes a snapshot of each MText in the reference's block definition; entities of any
        /// other type are skipped. An open-close transaction is used for the reads. If anything
        /// throws, the entries gathered so far are returned, which may be an empty list.
        /// </summary>
        public static List<MTextValues> GetAllRLUnitsIdAndTextBasePoint(BlockReference bref)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Point3d Pos3d = new Point3d();
            List<MTextValues> Ptt = new List<MTextValues>();
            try
            {
                using (Transaction Tx = db.TransactionManager.StartOpenCloseTransaction())
                {

                    BlockTableRecord bt = (BlockTableRecord)Tx.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId id in bt)
                    {
                        Entity tmpEnt = (Entity)Tx.GetObject(id, OpenMode.ForRead);
                        if (tmpEnt is MText)
                        {
                            MTextValues tmpMvalue = new MTextValues();
                            MText tmpMT = (MText)tmpEnt;
                            Pos3d = tmpMT.Location;

                            Matrix3d m = bref.BlockTransform;
                            // Only the location is moved from block space into world space. Height
                            // and the other values are copied unchanged. For example, location
                            // (1,0,0) in a reference inserted at (10,5,0) with scale 2 lands at
                            // (12,5,0), but the text height is not doubled.
                            Pos3d = Pos3d.TransformBy(m);
                            tmpMvalue.Content = tmpMT.Contents;
                            tmpMvalue.Position = Pos3d;
                            tmpMvalue.TextHeight = tmpMT.TextHeight;
                            tmpMvalue.TextStyleId = tmpMT.TextStyleId;
                            tmpMvalue.Color = tmpMT.ColorIndex;
                            tmpMvalue.LineSpacing = tmpMT.LineSpacingFactor;
                            tmpMvalue.Background = tmpMT.BackgroundFill;
                            Ptt.Add(tmpMvalue);
                            tmpMT.Dispose();
                        }
                    }

                }
                return Ptt;
            }
            catch { return Ptt; }
        }

        /// <summary>
        /// Builds and draws a temporary MText from each snapshot, disposing each one after drawing,
        /// and then hands the block to the base drawing. Returning false tells AutoCAD that the
        /// drawing is not finished, so ViewportDraw is also called.
        /// </summary>
        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            BlockReference overruledBlockReference = drawable as BlockReference;
            if (overruledBlockReference.Id.IsValid && (overruledBlockReference != null))
            {
                try
                {
                    List<MTextValues> tmpMD = GetAllRLUnitsIdAndTextBasePoint(overruledBlockReference);
                    foreach (MTextValues tMvalue in tmpMD)
                    {

                        // The same transform applies to every entry. Only its X axis is used, as
                        // the text direction, so a rotated reference also turns the redrawn text.
                        Matrix3d m = overruledBlockReference.BlockTransform;

                        Vector3d xAx = m.CoordinateSystem3d.Xaxis;

                        MText tmpMT = new MText();
                        tmpMT.Location = tMvalue.Position;
                        tmpMT.TextHeight = tMvalue.TextHeight;
                        tmpMT.Contents = tMvalue.Content;
                        tmpMT.TextStyleId = tMvalue.TextStyleId;
                        tmpMT.ColorIndex = tMvalue.Color;
                        tmpMT.LineSpacingFactor = tMvalue.LineSpacing;
                        tmpMT.BackgroundFill = tMvalue.Background;
                        // Bottom-left attachment is forced whatever the source MText used. The
                        // copied location is therefore read as the text's bottom-left corner.
                        tmpMT.Attachment = AttachmentPoint.BottomLeft;
                        tmpMT.Normal = overruledBlockReference.Normal;
                        tmpMT.Direction = xAx;
                        tmpMT.WorldDraw(wd);

                        tmpMT.Dispose();
                    }

                } catch { return base.WorldDraw(drawable, wd); }
            }
            // Reached after the loop, or straight away when the reference id is not valid. The
            // block's own geometry is always drawn here. If an exception occurs, the catch returns
            // the base result directly instead.
            base.WorldDraw(drawable, wd);

            return false;
        }
        /// <summary>
        /// Uses the same nested checks and catch-all as the hide overrule, but tests the
        /// reference's own block name. Reading GeometricExtents throws for a reference that has no
        /// valid extents, and the catch turns that into false.
        /// </summary>
        public override bool IsApplicable(RXObject overruledSubject)
        {
            BlockReference Mlname = overruledSubject as BlockReference;
            Database db = HostApplicationServices.WorkingDatabase;
            bool retVal = false;
            try
            {
                if (Mlname.Id.IsValid && (Mlname != null))
                {
                    if ((Mlname.Name.StartsWith("*U")))
                    {
                        Extents3d ext = Mlname.GeometricExtents;
                        if (RLmethod.RL.IsRL_OCTRX(Mlname))
                        {
                            // Unlike the hide overrule, this check passes the reference itself and
                            // asks for an open-close transaction to read the properties.
                            if (RLmethod.RL.GetRLProperties(Mlname, RLmethod.RL.TransactionType.OpenCloseTransaction).HasTextTTFCorrection)
                            {
                                retVal = true;
                            }
                        }
                    }
                }
                return retVal;
            }
            catch { return false; }
        } // returns true only for a specific TTF Text
    }
}
