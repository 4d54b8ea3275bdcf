/*
 * Controls editing of level units drawn as anonymous block references. A transform overrule
 * applies each transform and then resets the block's scale to one, but only for blocks that
 * RL.IsRL_OCTRX accepts. Two grip classes draw and label grips. On grip start or abort, the unit
 * grip calls the CommandsGrips routine for its kind with the stored original point.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using RLmethod;
using telriBex;
using System.Windows.Forms;
using GripCommands;

namespace telriBex
{
    public class RLTransformOverrule : TransformOverrule
    {
        /// <summary>
        /// A single shared instance, created when the class is first used.
        /// </summary>
        public static RLTransformOverrule theOverrule = new RLTransformOverrule();

        /// <summary>
        /// The base transform runs first, and then the scale factors are forced to (1,1,1). As a
        /// result, a scaling transform leaves the block at unit scale while keeping the movement
        /// and rotation the matrix carries.
        /// </summary>
        public override void TransformBy(Autodesk.AutoCAD.DatabaseServices.Entity entity, Matrix3d transform)
        {
            if (entity is BlockReference)
            {
                BlockReference refLeven = (BlockReference)entity;
                base.TransformBy(entity, transform);
                Scale3d strechFactor = new Scale3d(1.0, 1.0, 1.0);

                refLeven.ScaleFactors = strechFactor;
            }
        }

        /// <summary>
        /// Accepts only valid, non-dynamic block references whose name starts with "*U", the prefix
        /// of anonymous blocks, and that RL.IsRL_OCTRX confirms. Any exception along the way
        /// returns false instead of reaching the caller.
        /// </summary>
        public override bool IsApplicable(RXObject overruledSubject)
        {
            BlockReference refBlock = overruledSubject as BlockReference;
            Database db = HostApplicationServices.WorkingDatabase;
            bool isRLUnit_OCTRX = false;
            try
            {
                if (refBlock != null && refBlock.Id.IsValid)
                {
                    if (!refBlock.IsDynamicBlock)
                    {
                        if (refBlock.Name.StartsWith("*U"))
                        {
                            if (RL.IsRL_OCTRX(refBlock))
                            {
                                isRLUnit_OCTRX = true;
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return isRLUnit_OCTRX;
        }
    } 

    public class myGripDataBasePoint : GripData
    {
        public double basePointValue = 0.0;
        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            // Converts the grip size from pixels to drawing units. For example, with a 5-pixel
            // grip and 10 pixels per unit at the grip point, scaleFactor is 0.5. Two circles of
            // radius 0.25 and 0.5 are then drawn around the grip, facing the view direction.
            Point2d sizeInPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(base.GripPoint);
            double scaleFactor = (double)gripSizeInPixels / sizeInPixels.Y;
            Point3d origin = base.GripPoint;
            Matrix3d ecs2wcs = worldDraw.Viewport.EyeToWorldTransform;
            origin = base.GripPoint.TransformBy(ecs2wcs);

            worldDraw.Geometry.Circle(base.GripPoint, scaleFactor / 2, worldDraw.Viewport.ViewDirection);

            worldDraw.Geometry.Circle(base.GripPoint, scaleFactor, worldDraw.Viewport.ViewDirection);
            return false;
        }

        public override string GetTooltip()
        {
            // Formats basePointValue using the current distance unit format and the drawing's
            // Luprec precision; a value of 12.5 at precision 2 in decimal units reads 12.50.
            int precision = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Luprec;
            string distanceStr = Converter.DistanceToString(basePointValue, DistanceUnitFormat.Current, precision);
            string tooltipString = " LevelSetBasePoint=" + distanceStr;    

            return tooltipString;
        }
    }

    public class myGripData : GripData
    {
        public ObjectId m_key = ObjectId.Null;
        public int m_index = 0; //index of the grip
        public Point3d m_original_point = Point3d.Origin;
        public int m_rlUnitId = 0;
        public int m_rlUnitGrip = 0;  // Unit - 0; Line - 1; Text - 2;

        /// <summary>
        /// Both start and abort move the part chosen by m_rlUnitGrip to m_original_point through
        /// the matching CommandsGrips routine. Abort also rebuilds the entity's grips afterwards. A
        /// grip kind outside 0 to 2 calls no routine.
        /// </summary>
        public override void OnGripStatusChanged(ObjectId entityId, Status newStatus)
        {
            if (newStatus == Status.GripAbort) // 2
            {
                if (m_rlUnitGrip == 0)
                {
                    CommandsGrips.RLMoveUnit(entityId, m_rlUnitId, m_original_point);
                }
                else if (m_rlUnitGrip == 1)
                {
                    CommandsGrips.RLMoveLineEnd(entityId, m_rlUnitId, m_original_point);
                }
                else if (m_rlUnitGrip == 2)
                {
                    CommandsGrips.RLMoveText(entityId, m_rlUnitId, m_original_point);
                }

                GripVectorOverrule.ResetGrips(entityId); 
            }

            if (newStatus == Status.GripStart) // 0
            {
                if (m_rlUnitGrip == 0)
                {
                    CommandsGrips.RLMoveUnit(entityId, m_rlUnitId, m_original_point);
                }
                else if (m_rlUnitGrip == 1)
                {
                    CommandsGrips.RLMoveLineEnd(entityId, m_rlUnitId, m_original_point);
                }
                else if (m_rlUnitGrip == 2)
                {
                    CommandsGrips.RLMoveText(entityId, m_rlUnitId, m_original_point);
                }
            }
        }

        /// <summary>
        /// Any grip kind other than 0 or 1 gets the text tooltip.
        /// </summary>
        public override string GetTooltip()
        {
            string tooltipString;
            if(m_rlUnitGrip == 0)
            {
                tooltipString = " LevelBasePoint";
                return tooltipString;
            }
            else if(m_rlUnitGrip == 1)
            {
                tooltipString = " LevelLength";
                return tooltipString;
            }
            else
            {
                tooltipString = " LevelText";
                return tooltipString;
            }
        }
    }
} 
