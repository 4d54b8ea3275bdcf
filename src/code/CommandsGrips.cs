/*
 * Repositions parts of a block reference: the unit's base point, its text, or its line length from
 * a dragged end point. Each operation has two overloads, one taking an ObjectId that it opens for
 * write in its own transaction, and one taking a BlockReference used as given. Every method
 * unlocks layer "0", hands the change to RLmethod.RL, puts the layer's lock state back and
 * commits. Any exception is caught and only written to debug output, so callers get no sign of
 * failure; the transaction is then disposed without Commit, which rolls back all its changes,
 * including the unlock.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace GripCommands
{
/// <summary>
/// Holds only static methods with no fields, so no state is shared between calls; each call starts
/// its own transaction on the active document's database.
/// </summary>
public class CommandsGrips
{
    /// <summary>
    /// Moves a block from old position (rlUnitBasePnt) to new position (rlUnitNewBasePnt) without rotation of the block
    /// </summary>
    /// <param name="objId"></param>
    /// <param name="rlUnitId"></param>
    /// <param name="rlUnitNewBasePntWCS"></param>
    public static void RLMoveUnit(ObjectId objId, int rlUnitId, Autodesk.AutoCAD.Geometry.Point3d rlUnitNewBasePntWCS)
    {
        // The transaction comes from the active document, so objId is opened through that
        // drawing's transaction manager.
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        Editor ed = doc.Editor;
        try
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Start the transaction
                System.Diagnostics.Debug.WriteLine("TRansaction STarted");

                // If objId does not refer to a block reference, the cast throws, the catch below
                // logs it and nothing is committed.
                BlockReference bref = (BlockReference)tr.GetObject(objId, OpenMode.ForWrite);
                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                // The LayerTable indexer returns the ObjectId of the layer named "0"; that id is
                // then opened for write so its lock flag can be changed.
                LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt["0"], OpenMode.ForWrite);
                // The original lock state is kept so the layer ends the call as it started, locked
                // or not.
                bool isLocked = ltr.IsLocked;
                ltr.IsLocked = false;

                RLmethod.RL.SetRLUnitBasePoint(rlUnitId, bref, rlUnitNewBasePntWCS);
                
                // This runs only if the RL call returned normally; after an exception the rollback
                // restores the lock state instead.
                ltr.IsLocked = isLocked;
                // Without Commit, disposing the transaction at the end of the using block would
                // abort every change made above.
                tr.Commit();
                System.Diagnostics.Debug.WriteLine("TRansaction ENDED");
            }
        }
        catch
        {
            // Catches every exception type and only logs it; the method returns normally either
            // way.
            System.Diagnostics.Debug.WriteLine("RL Move Unit FEILER!!!!");
        }
    }
    /// <summary>
    /// Same steps as the ObjectId overload, except the block reference is not opened in this
    /// transaction. Whether it can be written to depends on how the caller opened it.
    /// </summary>
    public static void RLMoveUnit(BlockReference bref, int rlUnitId, Autodesk.AutoCAD.Geometry.Point3d rlUnitNewBasePntWCS)
    {
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        Editor ed = doc.Editor;
        try
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Start the transaction
                System.Diagnostics.Debug.WriteLine("TRansaction STarted");

                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt["0"], OpenMode.ForWrite);
                bool isLocked = ltr.IsLocked;
                ltr.IsLocked = false;

                RLmethod.RL.SetRLUnitBasePoint(rlUnitId, bref, rlUnitNewBasePntWCS);

                ltr.IsLocked = isLocked;
                tr.Commit();
                System.Diagnostics.Debug.WriteLine("TRansaction ENDED");
            }
        }
        catch
        {
            System.Diagnostics.Debug.WriteLine("RL Move Unit FEILER!!!!");
        }
    }
    /// <summary>
    /// Move TEXT part of Unit to new position
    /// </summary>
    /// <param name="objId"></param>
    /// <param name="rlUnitId"></param>
    /// <param name="rlUnitTextNewBasePntWCS"></param>
    public static void RLMoveText(ObjectId objId, int rlUnitId, Autodesk.AutoCAD.Geometry.Point3d rlUnitTextNewBasePntWCS)
    {
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        Editor ed = doc.Editor;
        try
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Start the transaction
                System.Diagnostics.Debug.WriteLine("TRansaction STarted");

                BlockReference bref = (BlockReference)tr.GetObject(objId, OpenMode.ForWrite);
                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt["0"], OpenMode.ForWrite);
                bool isLocked = ltr.IsLocked;
                ltr.IsLocked = false;

                // Only the text position is changed here, through SetRLTextPosition; the unit's
                // base point is not passed or changed.
                RLmethod.RL.SetRLTextPosition(rlUnitId, bref, rlUnitTextNewBasePntWCS);

                ltr.IsLocked = isLocked;
                tr.Commit();
                System.Diagnostics.Debug.WriteLine("TRansaction ENDED");
            }
        }
        catch
        {
            // The message text is the same one the unit-move methods log, so the output does not
            // show which method failed.
            System.Diagnostics.Debug.WriteLine("RL Move Unit FEILER!!!!");
        }
    }
    /// <summary>
    /// BlockReference overload of the text move; the caller is responsible for the reference's open
    /// state.
    /// </summary>
    public static void RLMoveText(BlockReference bref, int rlUnitId, Autodesk.AutoCAD.Geometry.Point3d rlUnitTextNewBasePntWCS)
    {
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        Editor ed = doc.Editor;
        try
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Start the transaction
                System.Diagnostics.Debug.WriteLine("TRansaction STarted");

                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt["0"], OpenMode.ForWrite);
                bool isLocked = ltr.IsLocked;
                ltr.IsLocked = false;

                RLmethod.RL.SetRLTextPosition(rlUnitId, bref, rlUnitTextNewBasePntWCS);

                ltr.IsLocked = isLocked;
                tr.Commit();
                System.Diagnostics.Debug.WriteLine("TRansaction ENDED");
            }
        }
        catch
        {
            System.Diagnostics.Debug.WriteLine("RL Move Unit FEILER!!!!");
        }
    }
    /// <summary>
    /// Moves end of line (rlUnitNewEndPnt), that give new unit LENGHT. Unit Basepoint stays on the same position.
    /// </summary>
    /// <param name="objId"></param>
    /// <param name="rlUnitId"></param>
    /// <param name="rlUnitLineNewEndPntWCS"></param>
    public static void RLMoveLineEnd(ObjectId objId, int rlUnitId, Autodesk.AutoCAD.Geometry.Point3d rlUnitLineNewEndPntWCS)
    {
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        Editor ed = doc.Editor;
        try
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Start the transaction
                System.Diagnostics.Debug.WriteLine("TRansaction STarted");

                BlockReference bref = (BlockReference)tr.GetObject(objId, OpenMode.ForWrite);
                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt["0"], OpenMode.ForWrite);
                bool isLocked = ltr.IsLocked;
                ltr.IsLocked = false;

                // The returned base point is treated as WCS, since it is mapped through the
                // inverse block transform on the next lines, just like the picked end point.
                Autodesk.AutoCAD.Geometry.Point3d rlUnitBasePntWCS = RLmethod.RL.GetRLUnitBasePoint(rlUnitId, bref);
                Autodesk.AutoCAD.Geometry.Matrix3d blockTransformMatrix = bref.BlockTransform;
                // Both points are mapped into block coordinates and only their X values are
                // subtracted, so the length runs along the block's own X axis. Example: block at
                // (10,0,0), rotated 90°, scale 1. Base (10,5,0) maps to (5,0,0) and end (10,12,0)
                // maps to (12,0,0), giving length 7. Moving the end across that axis leaves the
                // length unchanged. An end behind the base gives a negative value, and an X scale
                // of 2 halves the result.
                double rlUnitNewLength = rlUnitLineNewEndPntWCS.TransformBy(blockTransformMatrix.Inverse()).X - rlUnitBasePntWCS.TransformBy(blockTransformMatrix.Inverse()).X;

                // The computed length is passed on as is, with no check for zero or negative
                // values.
                RLmethod.RL.SetRLUnitLenght(rlUnitId, bref, rlUnitNewLength);

                ltr.IsLocked = isLocked;
                tr.Commit();
                System.Diagnostics.Debug.WriteLine("TRansaction ENDED");
            }
        }
        catch
        {
            System.Diagnostics.Debug.WriteLine("RL Move Line End FEILER!!!!");
        }
    }
    /// <summary>
    /// BlockReference overload of the line-end move; the length is computed the same way, in the
    /// block's own coordinates.
    /// </summary>
    public static void RLMoveLineEnd(BlockReference bref, int rlUnitId, Autodesk.AutoCAD.Geometry.Point3d rlUnitLineNewEndPntWCS)
    {
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        Editor ed = doc.Editor;
        try
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Start the transaction
                System.Diagnostics.Debug.WriteLine("TRansaction STarted");

                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt["0"], OpenMode.ForWrite);
                bool isLocked = ltr.IsLocked;
                ltr.IsLocked = false;

                Autodesk.AutoCAD.Geometry.Point3d rlUnitBasePntWCS = RLmethod.RL.GetRLUnitBasePoint(rlUnitId, bref);
                Autodesk.AutoCAD.Geometry.Matrix3d blockTransformMatrix = bref.BlockTransform;
                // This is the same X-only difference in block coordinates as in the ObjectId
                // overload, so both overloads give the same length for the same points.
                double rlUnitNewLength = rlUnitLineNewEndPntWCS.TransformBy(blockTransformMatrix.Inverse()).X - rlUnitBasePntWCS.TransformBy(blockTransformMatrix.Inverse()).X;

                RLmethod.RL.SetRLUnitLenght(rlUnitId, bref, rlUnitNewLength);

                ltr.IsLocked = isLocked;
                tr.Commit();
                System.Diagnostics.Debug.WriteLine("TRansaction ENDED");
            }
        }
        catch
        {
            // Failures are only logged, and everything in the transaction is rolled back, so the
            // block and layer "0" stay as they were.
            System.Diagnostics.Debug.WriteLine("RL Move Line End FEILER!!!!");
        }
    }
}
}
