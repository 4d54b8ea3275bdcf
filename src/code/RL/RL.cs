/*
 * Builds a level-mark block insert in the current space of the working database and stores its
 * settings as extension-dictionary data. Create makes a new anonymous block definition, gives it
 * one attribute definition carrying the mark's name, and attaches the full property set to that
 * definition as an Xrecord. It then inserts a reference to the definition at the given point and
 * fills in the matching hidden attribute. Every step works inside the caller's top transaction and
 * fails when none is running. A separate writer stores per-reference override flags on a block
 * reference instead of on the definition.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RLmethod
{
    public partial class RL
    {
        /// <summary>
        /// Returns the new block reference, or null if any step throws, including the
        /// missing-transaction case, so callers must check for null rather than catch.
        /// </summary>
        public static BlockReference Create(Point3d position, RLsettings.RLProperties rlProperties)
        {
            try
            {
                // Stays null until the reference is built, so a failure before that point also
                // ends in the null return.
                BlockReference bref = null;
                // get database reference
                Database db = HostApplicationServices.WorkingDatabase;

                // get transaction reference
                Transaction trans = db.TransactionManager.TopTransaction;
                // get transaction - or throw exception if not transaction is running.
                if (trans == null)
                {
                    // The user sees this dialog, but the exception thrown next is caught below, so
                    // Create itself ends by returning null.
                    acApp.ShowAlertDialog("No transaction Create");
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoTransactionRunning);
                }

                {
                    // Open block table (for writing) where we look for the necessary block.
                    BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);

                    // Open block table record where the inserted block will remain (i.e. Model Space used ownes the block reference).
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                    // Create anonym block "*U" and set id for future inserting.
                    BlockTableRecord newBlock = new BlockTableRecord();
                    // A name starting with "*U" makes the definition anonymous; the database gives
                    // it a unique name, so each call creates a separate definition rather than
                    // reusing one.
                    newBlock.Name = "*U";
                    ObjectId blockId = bt.Add(newBlock);
                    // The definition must be added to the table and the transaction before
                    // entities are appended to it, because the attribute and Xrecord steps below
                    // open and extend it.
                    trans.AddNewlyCreatedDBObject(newBlock, true);

                    // Add the symbol attribute to the block
                    AttributeDefinition attDefRLname = CreateAttributeDefinition(trans, db, newBlock, rlProperties);

                    // Add extension dictionary to the new block
                    WrightXRecordToBTR(newBlock, rlProperties);

                    // Create block reference with "*U" ID blockId (inserting block into drawing).
                    bref = new BlockReference(position, blockId);

                    // Add entity (of BlockReference type) to the drawing, and add this block to the database.
                    btr.AppendEntity(bref);
                    trans.AddNewlyCreatedDBObject(bref, true);

                    // Add an attribute reference
                    CreateAttributeReference(trans, attDefRLname, bref);

                    // The shared triangle symbol definition is built only if the block table lacks
                    // an entry named "_RLTRIA"; a drawing that already holds it is left unchanged.
                    if (!bt.Has("_RLTRIA"))
                    {
                        CreateTriaSymbol();
                    }

                }

                // Reached only after the insert is in the current space and its attribute is
                // attached.
                return bref;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds a single attribute with tag "LevelSet" at the block origin, whose default text is
        /// the mark's name, and returns it so the reference can copy from it.
        /// </summary>
        private static AttributeDefinition CreateAttributeDefinition(Transaction trans, Database db, BlockTableRecord newBtr, RLsettings.RLProperties rlProperties)
        {
            // Get the standard text style from the database
            ObjectId styleId = SymbolUtilityServices.GetTextStyleStandardId(db);
            // Create symbol attribute definition
            AttributeDefinition attDef = new AttributeDefinition(new Point3d(0, 0, 0), rlProperties.Name, "LevelSet", "LevelSet_Name", styleId);
            // Text height is TextSize times Scale divided by 10000000. For example, TextSize 2.5
            // and Scale 100 give 250 / 10000000 = 0.000025.
            attDef.Height = rlProperties.TextSize * rlProperties.Scale / 10000000;
            // On layer "0", the attribute inside the block takes the layer of the insert that
            // displays it.
            attDef.Layer = "0";

            // Add to the block table record
            newBtr.AppendEntity(attDef);
            trans.AddNewlyCreatedDBObject(attDef, true);
            return attDef;
        }

        /// <summary>
        /// The reference is appended to the space and the transaction in Create before this runs,
        /// so it already belongs to the database when its attribute is added.
        /// </summary>
        private static void CreateAttributeReference(Transaction trans, AttributeDefinition attDefRLname, BlockReference bref)
        {
            // Add the attribute reference
            AttributeReference attRef = new AttributeReference();
            // The definition sits at the block origin. The block transform moves the copied
            // attribute to the insert's position, rotation and scale.
            attRef.SetAttributeFromBlock(attDefRLname, bref.BlockTransform);

            // Add the reference to the block reference
            bref.AttributeCollection.AppendAttribute(attRef);
            // The attribute is hidden only after it is part of the reference and the transaction,
            // so it keeps its value but does not display.
            trans.AddNewlyCreatedDBObject(attRef, true);

            // Hide attribute
            attRef.Invisible = true;
        }

        /// <summary>
        /// Stores the full property set on the block definition under the key "MIBEVO-RL2",
        /// replacing any earlier entry with that key.
        /// </summary>
        private static void WrightXRecordToBTR(BlockTableRecord newBtr, RLsettings.RLProperties rlProperties)
        {
            // get database reference
            Database db = HostApplicationServices.WorkingDatabase;

            // get transaction reference
            Transaction trans = db.TransactionManager.TopTransaction;

            // get transaction - or throw exception if not transaction is running.
            if (trans == null)
            {
                acApp.ShowAlertDialog("No transaction");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoTransactionRunning);
            }
            try
            {
                {
                    // Create a Xrecord.
                    Xrecord xRecord = new Xrecord();
                    // Create Xrecord data.            
                    ResultBuffer data = new ResultBuffer();
                    // Values are told apart only by their position, since many share a group code.
                    // Anything that reads this record must follow exactly this order of 36
                    // entries.
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.BaseLevel));               // 40
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.Scale));                   // 40
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextSize));                // 40
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextXoffset));             // 40
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextYoffset));             // 40
                    data.Add(new TypedValue((int)DxfCode.Text, rlProperties.TextPreffix));             // 1
                    data.Add(new TypedValue((int)DxfCode.Text, rlProperties.TextSuffix));              // 1
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextScaleValueFactor));    // 40
                    data.Add(new TypedValue((int)DxfCode.Int32, rlProperties.Precision));              // 90
                    // Colors use the colour group code, so their values are written into that slot
                    // as they are.
                    data.Add(new TypedValue((int)DxfCode.Color, rlProperties.TextColor));              // 62
                    data.Add(new TypedValue((int)DxfCode.Text, rlProperties.TextStyle));               // 1
                    data.Add(new TypedValue((int)DxfCode.Text, rlProperties.SymbolForPositive));       // 1
                    data.Add(new TypedValue((int)DxfCode.Text, rlProperties.SymbolForZero));           // 1
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.LineExtend));              // 40
                    data.Add(new TypedValue((int)DxfCode.Color, rlProperties.LineColor));              // 62
                    data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.HasSymbol));               // 290
                    data.Add(new TypedValue((int)DxfCode.Text, rlProperties.SymbolName));              // 1
                    data.Add(new TypedValue((int)DxfCode.Text, rlProperties.DecimalSeparator));        // 1
                    data.Add(new TypedValue((int)DxfCode.Int32, rlProperties.UnitFormat));             // 90
                    data.Add(new TypedValue((int)DxfCode.Int32, rlProperties.FractionFormat));         // 90
                    data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.HasLeader));               // 290
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.LeaderOffset));            // 40
                    data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.IsLeaderPerpendicular));   // 290
                    data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.HasLeaderFixLength));      // 290
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.LeaderLength));            // 40
                    data.Add(new TypedValue((int)DxfCode.Int32, rlProperties.SymbolOrientation));       // 90
                    data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.IsSymbolHorizontallyMirrored));// 290
                    data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.IsSymbolVerticallyMirrored));// 290
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.TextLineSpacingFactor));   // 40
                    data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.HasTextBackground));       // 290    
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.LandingDistance));         // 40
                    data.Add(new TypedValue((int)DxfCode.Int32, rlProperties.LeaderAttachement));      // 90
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.LandingGap));              // 40
                    data.Add(new TypedValue((int)DxfCode.Real, rlProperties.HasTextTTFCorrection));    // 40
                    data.Add(new TypedValue((int)DxfCode.Int32, rlProperties.LeaderVerticalAttachement));      // 90
                    data.Add(new TypedValue((int)DxfCode.Bool, rlProperties.HasLine));                 // 290




                    // The buffer is assigned before the Xrecord enters the dictionary, so it is
                    // stored with all values in one step.
                    xRecord.Data = data;

                    // Create extension dictionary for new btr
                    if (newBtr.ExtensionDictionary == ObjectId.Null)
                    {
                        // A new definition has no extension dictionary, so on the call from Create
                        // this always runs.
                        newBtr.CreateExtensionDictionary();
                    }

                    // The dictionary is opened for write, because removing and adding entries
                    // below changes it.
                    DBDictionary xDict = (DBDictionary)trans.GetObject(newBtr.ExtensionDictionary, OpenMode.ForWrite, false);
                    // When the definition already holds an entry under this key, it is removed
                    // first, so SetAt installs the new record in its place.
                    if (xDict.Contains("MIBEVO-RL2"))
                    {
                        xDict.Remove("MIBEVO-RL2");
                    }
                    xDict.SetAt("MIBEVO-RL2", xRecord);
                    // The record must also be registered with the transaction, or it would not be
                    // committed with the dictionary entry.
                    trans.AddNewlyCreatedDBObject(xRecord, true);
                }
            }
            catch
            {
                // Rethrows with the original stack. When reached from Create, the outer catch
                // turns it into a null result.
                throw;
            }
        }

        /// <summary>
        /// Writes per-insert override settings to the reference's own extension dictionary under
        /// "MIBEVO-RL_UNIT_OVERRIDE", separate from the definition-level record.
        /// </summary>
        private static void WrightXRecordRLUnit(BlockReference symbolRef, RLsettings.RLUnitOverride rlUnitOverride)
        {
            // get database reference
            Database db = HostApplicationServices.WorkingDatabase;

            // get transaction reference
            Transaction trans = db.TransactionManager.TopTransaction;

            // get transaction - or throw exception if not transaction is running.
            if (trans == null)
            {
                acApp.ShowAlertDialog("No transaction");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoTransactionRunning);
            }
            try
            {
                {
                    // Create a Xrecord.
                    Xrecord xRecord = new Xrecord();
                    // Create Xrecord data.            
                    ResultBuffer data = new ResultBuffer();
                    // Readers must follow this order of eight entries: the override text, six
                    // Boolean flags, then the last scale as a real.
                    data.Add(new TypedValue((int)DxfCode.Text, rlUnitOverride.Text));                   //1
                    data.Add(new TypedValue((int)DxfCode.Bool, rlUnitOverride.IsTextOverride));         //290
                    data.Add(new TypedValue((int)DxfCode.Bool, rlUnitOverride.IsTextXPositionOverride));//290
                    data.Add(new TypedValue((int)DxfCode.Bool, rlUnitOverride.IsTextYPositionOverride));//290
                    data.Add(new TypedValue((int)DxfCode.Bool, rlUnitOverride.IsSymbolHorizMirredOverride));//290
                    data.Add(new TypedValue((int)DxfCode.Bool, rlUnitOverride.IsSymbolVerticMirredOverride));//290
                    data.Add(new TypedValue((int)DxfCode.Bool, rlUnitOverride.IsLeaderLengthOverride));     //290
                    data.Add(new TypedValue((int)DxfCode.Real, rlUnitOverride.LastScaleUse));            //40

                    xRecord.Data = data;

                    // Create extension dictionary for symbol bref
                    if (symbolRef.ExtensionDictionary == ObjectId.Null)
                    {
                        // Creates the dictionary only when the reference has none, so existing
                        // entries under other keys are kept.
                        symbolRef.CreateExtensionDictionary();
                    }

                    DBDictionary xDict = (DBDictionary)trans.GetObject(symbolRef.ExtensionDictionary, OpenMode.ForWrite, false);
                    if (xDict.Contains("MIBEVO-RL_UNIT_OVERRIDE"))
                    {
                        xDict.Remove("MIBEVO-RL_UNIT_OVERRIDE");
                    }
                    // Any earlier record under this key was removed just above, so only the newest
                    // override set remains.
                    xDict.SetAt("MIBEVO-RL_UNIT_OVERRIDE", xRecord);
                    trans.AddNewlyCreatedDBObject(xRecord, true);
                }
            }
            catch
            {
                // Passes the failure on unchanged to the caller, which owns the transaction and
                // decides whether to abort it.
                throw;
            }
        }
    }
}
