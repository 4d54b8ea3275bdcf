/*
 * Drives the RL command through Drawing scripts and checks the level set it leaves: the anonymous
 * block, the marker in the block record's extension dictionary, the texts and lines, the template
 * the dialog values are saved to, and both cancel paths. Scripts answer the dialog with a line
 * such as OK or Cancel, or an Action<Form> handler fills named controls and presses btnOK before
 * the command asks for points. The last test skips the command and sends an RLProperties through
 * the dialog's setter and getter and back.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using RelativeLevelNew;
using RLsettings;
using Xunit;

namespace LevelSet.Tests
{
    public class CreateTests
    {
        [Fact]
        public void RlCreatesOneLevelSetWithTwoLevels()
        {
            // Removing the leading "RL" from TwoLevels and prefixing "RLCREATE" gives
            // "RLCREATE\nOK\n0,0\n0,3\n...", so RLCREATE receives the same dialog answer and
            // points that RL would.
            var d = new Drawing("RLCREATE" + Drawing.TwoLevels.Substring("RL".Length));
            BlockReference levelSet = Assert.Single(d.ModelSpace<BlockReference>());
            // Level sets are inserted as anonymous blocks, whose names begin with *U, which is
            // also how Drawing.LevelSets recognises them.
            Assert.StartsWith("*U", levelSet.Name);
            Assert.Equal(Autodesk.AutoCAD.Geometry.Point3d.Origin, levelSet.Position);
            // The marker sits on the block record's extension dictionary, not on the reference, so
            // the record is opened first and then its dictionary.
            Assert.True(d.Open<DBDictionary>(d.Open<BlockTableRecord>(levelSet.BlockTableRecord).ExtensionDictionary).Contains("MIBEVO-RL2"));
            // There is one MText per level, in the order the levels were picked: the level at y=3
            // reads 3.000 and the one at y=-1.5 reads -1.500.
            Assert.Equal(new[] { "\\A0;RL 3.000", "\\A0;RL -1.500" }, d.Contents<MText>(levelSet).Select(t => t.Contents));
            // Each line's end Y equals its picked height because the base point is the origin.
            Assert.Equal(new[] { 3.0, -1.5 }, d.Contents<Line>(levelSet).Select(l => l.EndPoint.Y));
        }
    

        /// <summary>
        /// Searches the whole control tree for the control named btnOK and clicks it as a user
        /// would, which ends the modal dialog inside a handler.
        /// </summary>
        private static void PressOk(Form form) => ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();

        [Fact]
        public void RlDrawsWithTheDialogValuesAndSavesThemAsTheDrawingTemplate()
        {
            // The script picks base point 0,0 and one level from 0,3 to 5,3, and the empty line
            // ends the point prompts; there is no OK line because the handler closes the dialog.
            var d = new Drawing("RL\n0,0\n0,3\n5,3\n\n", form =>
            {
                // The handler receives the open form and sets its controls before pressing OK, so
                // the command reads these values instead of the defaults.
                var dialog = (RLPropertiesWindow)form;
                dialog.tboxPrefix.Text = "H=";
                dialog.cBoxPrecision.SelectedIndex = 1;
                dialog.cBoxUnitFormat.SelectedIndex = 0;
                dialog.cBoxTextColor.SelectedIndex = 4;
                dialog.rBtnSymbolDefault.Checked = true;
                PressOk(dialog);
            });
            BlockReference levelSet = Assert.Single(d.LevelSets);
            MText text = Assert.Single(d.Contents<MText>(levelSet));
            // Prefix H= followed by 3.0E+00 shows that precision index 1 and unit format index 0
            // gave one decimal in scientific form; colour combo index 4 ends up as ColorIndex 3,
            // so the combo index is not the colour number.
            Assert.Equal(new object[] { "\\A0;H=3.0E+00", 3 }, new object[] { text.Contents, text.ColorIndex });
            // Checking rBtnSymbolDefault adds the symbol as a nested block reference, which must
            // be visible.
            Assert.True(Assert.Single(d.Contents<BlockReference>(levelSet)).Visible);
            // GetRLPropertiesFromTemplate runs inside the caller's transaction, so one is opened;
            // _DWG holds the values of the last dialog.
            using (d.Database.TransactionManager.StartTransaction())
                Assert.Equal("H=", RLmethod.RL.GetRLPropertiesFromTemplate("_DWG").TextPreffix);
        }

        [Fact]
        public void CancelInTheDialogOrEscAtTheBasePointLeavesNothing()
        {
            // There are two ways out: Cancel in the dialog, or OK followed by *Cancel* at the base
            // point prompt. Each runs on a new drawing.
            foreach (string script in new[] { "RL\nCancel\n", "RL\nOK\n*Cancel*\n" })
            {
                var d = new Drawing(script);
                Assert.Empty(d.LevelSets);
                // Neither path may save settings, so the named objects dictionary must not have
                // gained the LEVELSET_TEMPLATES entry.
                Assert.False(d.Open<DBDictionary>(d.Database.NamedObjectsDictionaryId).Contains("LEVELSET_TEMPLATES"));
            }
        }

        [Fact]
        public void PropertiesComeBackThroughTheDialogUnchanged()
        {
            // The style Titles and block MYSYM are added so the dialog can offer them; a template
            // that names a missing style or block reads back with fallback names.
            var d = new Drawing();
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                ((TextStyleTable)tr.GetObject(d.Database.TextStyleTableId, OpenMode.ForWrite)).Add(new TextStyleTableRecord { Name = "Titles" });
                ((BlockTable)tr.GetObject(d.Database.BlockTableId, OpenMode.ForWrite)).Add(new BlockTableRecord { Name = "MYSYM" });
                tr.Commit();
            }
            // Each property gets a value of its own, so a field the dialog drops or maps to the
            // wrong control shows up in the comparison.
            var expected = new RLProperties
            {
                BaseLevel = 12.5, Scale = 2, TextStyle = "Titles", TextSize = 5, TextXoffset = 0.5, TextYoffset = 2, TextPreffix = "EL ",
                TextSuffix = " m", TextScaleValueFactor = 0.001, HasTextBackground = true, Precision = 2, UnitFormat = 3, FractionFormat = 1,
                HasTextTTFCorrection = true, TextColor = 3, SymbolForPositive = "+", SymbolForZero = "~", DecimalSeparator = ",",
                TextLineSpacingFactor = 1.5, HasLine = false, LineExtend = 1, LineColor = 5, HasSymbol = true, SymbolName = "MYSYM",
                Name = "North", HasLeader = true, LeaderOffset = 0.5, IsLeaderPerpendicular = false, HasLeaderFixLength = true,
                LeaderLength = 12, LandingDistance = 3, LeaderAttachement = 0, LandingGap = 0.25, LeaderVerticalAttachement = 1,
                SymbolOrientation = 1, IsSymbolHorizontallyMirrored = true, IsSymbolVerticallyMirrored = true,
            };
            var dialog = new RLPropertiesWindow();
            RelativeLevel.Commands.SetDialogFromRLProperies(dialog, expected);
            // The handler presses OK as soon as ShowModalDialog opens the dialog, so the controls
            // keep exactly what SetDialogFromRLProperies put into them.
            StandIn.Session.ModalDialogHandler = PressOk;
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dialog);
            RLProperties actual = RelativeLevel.Commands.GetRLProperiesFromDialog(dialog);
            // Reflection turns each property into a Name=value string, so a mismatch names the
            // property; unlike AssertSameSettings, Name is compared here too.
            string[] Values(RLProperties p) => typeof(RLProperties).GetProperties().Select(i => i.Name + "=" + i.GetValue(p)).ToArray();
            Assert.Equal(Values(expected), Values(actual));
        }
    }
}
