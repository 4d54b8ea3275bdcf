/*
 * Reads, lists, deletes and renames named templates that are stored as Xrecords in a
 * "LEVELSET_TEMPLATES" dictionary under the active drawing's named objects dictionary, and adds a
 * block scale check. None of the template methods starts a transaction of its own; each takes the
 * active document's current top transaction and throws NoActiveTransactions when there is none.
 * The caller must open a transaction first and commit it for an erase or rename to persist.
 * Reading a template maps fixed Xrecord positions onto RLProperties, then swaps a text style or
 * symbol block the drawing lacks for a default name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

// AutoCAD related references here
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace RLmethod
{
    public partial class RL
    {
        public enum TransactionType
        {
            TopTransaction = 1,
            OpenCloseTransaction = 2,
        }
        
        #region templates
        /// <summary>
        /// Builds an RLProperties from the template called TEMPLATE_NAME. If the dictionary or the
        /// entry is missing, it returns a freshly constructed RLProperties, so the values come from
        /// that type's own initialisation. The alert is shown before the throw, so the user sees
        /// which method ran without a transaction.
        /// </summary>
        public static RLsettings.RLProperties GetRLPropertiesFromTemplate(string TEMPLATE_NAME)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            RLsettings.RLProperties RLProp = new RLsettings.RLProperties();
            // Objects opened below belong to the caller's transaction, which ends them; they are
            // not closed here.
            Transaction trans = db.TransactionManager.TopTransaction;
            if (trans == null) 
            {
                 Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("No transaction  GetRLPropertiesFromTemplate");
                 throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            {
                DBDictionary namedObjectsDict = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary LevelSetTemplatesDict = new DBDictionary();
                try
                {
                    // GetAt throws when the key is absent, and the catch turns that into the
                    // default result, as it also does for any other failure in this lookup.
                    LevelSetTemplatesDict = (DBDictionary)trans.GetObject(namedObjectsDict.GetAt("LEVELSET_TEMPLATES"), OpenMode.ForRead);
                }
                catch
                {
                    return RLProp;
                }
                Xrecord xRec = null;
                try
                {
                    // A template name that is not present throws here, and the method returns the
                    // defaults instead.
                    xRec = (Xrecord)trans.GetObject(LevelSetTemplatesDict.GetAt(TEMPLATE_NAME), OpenMode.ForRead);
                }
                catch
                {
                    return RLProp;
                }

                // The record is read strictly by position, so the writer must keep this exact
                // order. Positions 0 to 33 are read without protection: a shorter record throws an
                // index error, and a value stored with a different type throws on the cast.
                TypedValue tv = xRec.Data.AsArray()[0];
                RLProp.BaseLevel = (double)tv.Value;

                tv = xRec.Data.AsArray()[1];
                RLProp.Scale = (double)tv.Value;

                tv = xRec.Data.AsArray()[2];
                RLProp.TextSize = (double)tv.Value;

                tv = xRec.Data.AsArray()[3];
                RLProp.TextXoffset = (double)tv.Value;

                tv = xRec.Data.AsArray()[4];
                RLProp.TextYoffset = (double)tv.Value;

                tv = xRec.Data.AsArray()[5];
                RLProp.TextPreffix = (string)tv.Value;

                tv = xRec.Data.AsArray()[6];
                RLProp.TextSuffix = (string)tv.Value;

                tv = xRec.Data.AsArray()[7];
                RLProp.TextScaleValueFactor = (double)tv.Value;

                tv = xRec.Data.AsArray()[8];
                // The unboxing cast to int needs an Int32 value. A value stored as Int16 would
                // throw here even though it is numeric.
                RLProp.Precision = (int)tv.Value;

                tv = xRec.Data.AsArray()[9];
                // TextColor is unboxed as short, so the colour must be stored as Int16.
                RLProp.TextColor = (short)tv.Value;

                tv = xRec.Data.AsArray()[10];
                RLProp.TextStyle = (string)tv.Value;
                
                tv = xRec.Data.AsArray()[11];
                RLProp.SymbolForPositive = (string)tv.Value;

                tv = xRec.Data.AsArray()[12];
                RLProp.SymbolForZero = (string)tv.Value;

                tv = xRec.Data.AsArray()[13];
                RLProp.LineExtend = (double)tv.Value;

                tv = xRec.Data.AsArray()[14];
                RLProp.LineColor = (short)tv.Value;

                tv = xRec.Data.AsArray()[15];
                // Flags go through Convert.ToInt32, so any numeric storage type is accepted. Zero
                // gives false and any other value gives true; for example, a stored 1 or -1 both
                // give true.
                if (Convert.ToInt32(tv.Value) == 0)
                {
                    RLProp.HasSymbol = false;
                }
                else
                {
                    RLProp.HasSymbol = true;
                }

                tv = xRec.Data.AsArray()[16];
                RLProp.SymbolName = (string)tv.Value;

                tv = xRec.Data.AsArray()[17];
                RLProp.DecimalSeparator = (string)tv.Value;

                tv = xRec.Data.AsArray()[18];
                RLProp.UnitFormat = (int)tv.Value;

                tv = xRec.Data.AsArray()[19];
                RLProp.FractionFormat = (int)tv.Value;

                tv = xRec.Data.AsArray()[20];
                if (Convert.ToInt32(tv.Value) == 0)
                {
                    RLProp.HasLeader = false;
                }
                else
                {
                    RLProp.HasLeader = true;
                }

                tv = xRec.Data.AsArray()[21];
                RLProp.LeaderOffset = (double)tv.Value;

                tv = xRec.Data.AsArray()[22];
                if (Convert.ToInt32(tv.Value) == 0)
                {
                    RLProp.IsLeaderPerpendicular = false;
                }
                else
                {
                    RLProp.IsLeaderPerpendicular = true;
                }

                tv = xRec.Data.AsArray()[23];
                if (Convert.ToInt32(tv.Value) == 0)
                {
                    RLProp.HasLeaderFixLength = false;
                }
                else
                {
                    RLProp.HasLeaderFixLength = true;
                }

                tv = xRec.Data.AsArray()[24];
                RLProp.LeaderLength = (double)tv.Value;

                tv = xRec.Data.AsArray()[25];
                RLProp.SymbolOrientation = (int)tv.Value;

                tv = xRec.Data.AsArray()[26];
                if (Convert.ToInt32(tv.Value) == 0)
                {
                    RLProp.IsSymbolHorizontallyMirrored = false;
                }
                else
                {
                    RLProp.IsSymbolHorizontallyMirrored = true;
                }

                tv = xRec.Data.AsArray()[27];
                if (Convert.ToInt32(tv.Value) == 0)
                {
                    RLProp.IsSymbolVerticallyMirrored = false;
                }
                else
                {
                    RLProp.IsSymbolVerticallyMirrored = true;
                }

                tv = xRec.Data.AsArray()[28];
                RLProp.TextLineSpacingFactor = (double)tv.Value;

                tv = xRec.Data.AsArray()[29];
                if (Convert.ToInt32(tv.Value) == 0)
                {
                    RLProp.HasTextBackground = false;
                }
                else
                {
                    RLProp.HasTextBackground = true;
                }

                tv = xRec.Data.AsArray()[30];
                RLProp.LandingDistance = (double)tv.Value;

                tv = xRec.Data.AsArray()[31];
                RLProp.LeaderAttachement = (int)tv.Value;

                tv = xRec.Data.AsArray()[32];
                RLProp.LandingGap = (double)tv.Value;

                tv = xRec.Data.AsArray()[33];
                if (Convert.ToInt32(tv.Value) == 0)
                    RLProp.HasTextTTFCorrection = false;
                else
                    RLProp.HasTextTTFCorrection = true;

                // Positions 34 and 35 are read inside try blocks so that shorter records still
                // load. Without position 34, LeaderVerticalAttachement falls back to 0. The catch
                // also covers a value of the wrong type.
                try
                {
                    tv = xRec.Data.AsArray()[34];
                    RLProp.LeaderVerticalAttachement = (int)tv.Value;
                }
                catch
                {
                    RLProp.LeaderVerticalAttachement = 0;
                }

                try
                {
                    // Without position 35, the fallback in the catch below keeps the line switched
                    // on (HasLine true).
                    tv = xRec.Data.AsArray()[35];
                    if (Convert.ToInt32(tv.Value) == 0)
                        RLProp.HasLine = false;
                    else
                        RLProp.HasLine = true;
                }
                catch
                {
                    RLProp.HasLine = true;
                }

                // Only text styles that are not shape files and not dependent on an external
                // reference count as usable. A stored style missing from the drawing falls back to
                // "Standard". For example, a template saved with "Arial" in a drawing that has
                // only "Standard" yields "Standard".
                TextStyleTable tst = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead, false);
                List<string> textstylenames = new List<string>();
                foreach (ObjectId tblRecId in tst)
                {
                    TextStyleTableRecord tstr = (TextStyleTableRecord)trans.GetObject(tblRecId, OpenMode.ForRead, false);
                    if (tstr.IsShapeFile) continue;
                    if (tstr.IsDependent) continue;
                    textstylenames.Add(tstr.Name);
                }
                // The match uses List.Contains, which compares the strings exactly, including
                // their case.
                if (textstylenames.Contains(RLProp.TextStyle) == false)
                {
                    RLProp.TextStyle = "Standard";
                }

                // ObjectId.GetObject opens through the current top transaction, the same one held
                // in trans.
                BlockTable bt = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                List<string> BlockTableRecorsNames = new List<string>();
                foreach (ObjectId id in bt)
                {
                    BlockTableRecord block = (BlockTableRecord)id.GetObject(OpenMode.ForRead);
                    // Layouts, anonymous blocks and blocks from or dependent on external
                    // references are excluded, so the symbol name must be an ordinary block
                    // defined in the drawing.
                    if (block.IsLayout) continue;
                    if (block.IsAnonymous) continue;
                    if (block.IsDependent) continue;
                    if (block.IsFromExternalReference) continue;
                    BlockTableRecorsNames.Add(block.Name);
                }
                if (BlockTableRecorsNames.Contains(RLProp.SymbolName) == false)
                {
                    // The fallback name is assigned without checking whether a "_RLTRIA" block
                    // exists.
                    RLProp.SymbolName = "_RLTRIA";
                }

                return RLProp;
            }
        }

        /// <summary>
        /// Lists the template keys, skipping "_DWG" and null keys. It returns an empty list when
        /// the dictionary does not exist, and throws when there is no top transaction.
        /// </summary>
        public static System.Collections.Generic.List<string> GetRLTemplatesNames()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            System.Collections.Generic.List<string> RLProp = new System.Collections.Generic.List<string>();
            Transaction trans = db.TransactionManager.TopTransaction;
            if (trans == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("No transaction  GetRLTemplatesNames");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            {
                DBDictionary namedObjectsDict = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary LevelSetTemplatesDict = new DBDictionary();
                try
                {
                    LevelSetTemplatesDict = (DBDictionary)trans.GetObject(namedObjectsDict.GetAt("LEVELSET_TEMPLATES"), OpenMode.ForRead);
                }
                catch
                {
                    return RLProp;
                }
                foreach (DBDictionaryEntry entry in LevelSetTemplatesDict)
                {
                    string key = entry.Key;
                    if(key!="_DWG" && key!=null)
                        RLProp.Add(key);
                }
                return RLProp;
            }
        }

        /// <summary>
        /// Erases the Xrecord whose key exactly matches TEMPLATE_NAME. If the dictionary or the
        /// name is absent, nothing changes. The erase takes effect only when the caller's
        /// transaction commits.
        /// </summary>
        public static void DeleteRLTemplates(string TEMPLATE_NAME)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Transaction trans = db.TransactionManager.TopTransaction;
            if (trans == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("No transaction  DeleteRLTemplates");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            {
                DBDictionary namedObjectsDict = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary LevelSetTemplatesDict = new DBDictionary();
                try
                {
                    LevelSetTemplatesDict = (DBDictionary)trans.GetObject(namedObjectsDict.GetAt("LEVELSET_TEMPLATES"), OpenMode.ForRead);
                }
                catch
                {
                    return;
                }
                foreach (DBDictionaryEntry entry in LevelSetTemplatesDict)
                {
                    string key = entry.Key;
                    // The name is first found by scanning the entries, so the GetAt call on the
                    // next line cannot fail for a missing key.
                    if (key == TEMPLATE_NAME)
                    {
                        Xrecord xRec = (Xrecord)trans.GetObject(LevelSetTemplatesDict.GetAt(TEMPLATE_NAME), OpenMode.ForWrite);
                        xRec.Erase();
                        xRec.Dispose();
                        // Stops right after the erase, so the loop does not keep enumerating a
                        // dictionary whose entry was just erased.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Renames a template key from oldName to newName. It does nothing when the dictionary or
        /// oldName is absent.
        /// </summary>
        public static void RenameRLTemplate(string oldName, string newName) 
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Transaction trans = db.TransactionManager.TopTransaction;
            if (trans == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("No transaction  RenameRLTemplate");
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            {

                DBDictionary namedObjectsDict = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary LevelSetTemplatesDict = new DBDictionary();
                try
                {
                    // The dictionary is opened for write here, unlike in the other methods,
                    // because SetName changes the dictionary itself.
                    LevelSetTemplatesDict = (DBDictionary)trans.GetObject(namedObjectsDict.GetAt("LEVELSET_TEMPLATES"), OpenMode.ForWrite);
                }
                catch
                {
                    return;
                }
                foreach (DBDictionaryEntry entry in LevelSetTemplatesDict)
                {
                    string key = entry.Key;
                    // Key comparison uses ==, which is exact and case-sensitive, so "Temp1" does
                    // not match "temp1".
                    if (key == oldName)
                    {
                        LevelSetTemplatesDict.SetName(oldName,newName);
                        break;
                    }
                }
            }
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Returns true only when all three scale factors are exactly 1. The comparison is exact
        /// floating point, so X = 0.9999999 counts as scaled. A mirrored reference with X = -1 also
        /// counts as scaled.
        /// </summary>
        public static bool IsRLUnscaled(BlockReference bref)
        {
            Scale3d sc = bref.ScaleFactors;
            bool res = true;
            if (sc.X != 1) res = false;
            if (sc.Y != 1) res=false;
            if (sc.Z != 1) res=false;
            return res;
        }
        #endregion
    }
}
