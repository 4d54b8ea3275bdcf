using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace LevelSet.Tests
{
    /// <summary>Jobs 3 to 18: each LevelSet command typed in the host on a LevelSet made with RL.</summary>
    public class CommandTests
    {
        private const string Symbol = "rBtnSymbolDefault=1\n";

        private static Drawing TwoLevels(string dialogLines = "") => new Drawing(Drawing.TwoLevelsWith(dialogLines));

        private static T Part<T>(Drawing d, string key, int level) where T : Entity =>
            d.Contents<T>(Assert.Single(d.LevelSets)).Single(e => (int)d.XData(e, key)[0] == level);

        private static Line LineOf(Drawing d, int level) => Part<Line>(d, "MIBEVO-RLLine", level);
        private static MText TextOf(Drawing d, int level) => Part<MText>(d, "MIBEVO-RLText", level);
        private static BlockReference SymbolOf(Drawing d, int level) => Part<BlockReference>(d, "MIBEVO-RLSymbol", level);
        private static Polyline LeaderOf(Drawing d, int level) => Part<Polyline>(d, "MIBEVO-RLLeader", level);
        private static object[] OverrideOf(Drawing d, int level) => d.XData(SymbolOf(d, level), "MIBEVO-RL_UNIT_OVERRIDE");

        [Fact]
        public void RliAddsALevelWithTheNextIdAtThePoint()
        {
            Drawing d = TwoLevels();
            d.Run("RLINSERTLEVEL\n2.5,3\n0,6\n5,6\n");
            Assert.Equal(6.0, LineOf(d, 3).EndPoint.Y);
            Assert.Equal("\\A0;RL 6.000", TextOf(d, 3).Contents);
        }

        [Fact]
        public void RlvPlacesTheLevelFromBaseLevelAndValueFactor()
        {
            Drawing d = TwoLevels("tBoxBaseLevel=10\ntBoxTextScaleValueFactor=2\n");
            d.Run("RLV\n2.5,3\n14\n0,0\n5,0\n");
            Assert.Equal(2.0, LineOf(d, 3).StartPoint.Y);
            Assert.Equal("\\A0;RL 14.000", TextOf(d, 3).Contents);
        }

        [Fact]
        public void RlbMovesTheBasePointAndRecomputesTheValues()
        {
            Drawing d = TwoLevels();
            d.Run("RLMOVEBASEPOINT\n2.5,3\n1,1\n");
            Assert.Equal(new Point3d(1, 1, 0), Assert.Single(d.LevelSets).Position);
            Assert.Equal(new Point3d(-1, 2, 0), LineOf(d, 1).StartPoint);
            Assert.Equal("\\A0;RL 2.000", TextOf(d, 1).Contents);
        }

        [Fact]
        public void RlmMovesThePickedLevelWithItsTextAndSymbol()
        {
            Drawing d = TwoLevels(Symbol);
            d.Run("RLMOVELEVEL\n2.5,-1.5\n1,10\n");
            Assert.Equal(new Point3d(1, 10, 0), LineOf(d, 2).StartPoint);
            Assert.Equal("\\A0;RL 10.000", TextOf(d, 2).Contents);
            Assert.Equal(new Point3d(5, 11, 0), TextOf(d, 2).Location);
            Assert.Equal(new Point3d(5, 10, 0), SymbolOf(d, 2).Position);
            Assert.Equal(3.0, LineOf(d, 1).StartPoint.Y);
        }

        [Fact]
        public void SymbolTogglesFlipTheScaleAndStoreTheOverride()
        {
            Drawing d = TwoLevels(Symbol);
            d.Run("RLTOGGLESYMBOLVERTICAL\n2.5,3\nRLSH\n2.5,-1.5\n");
            Assert.Equal(new[] { 1.0, -1.0 }, new[] { SymbolOf(d, 1).ScaleFactors.X, SymbolOf(d, 1).ScaleFactors.Y });
            Assert.Equal(true, OverrideOf(d, 1)[5]);
            Assert.Equal(new[] { -1.0, 1.0 }, new[] { SymbolOf(d, 2).ScaleFactors.X, SymbolOf(d, 2).ScaleFactors.Y });
            Assert.Equal(true, OverrideOf(d, 2)[4]);
        }

        [Fact]
        public void SymbolTogglesAlertWhenTheSettingsForbidThem()
        {
            const string alert = "Symbol cannot by changed";
            Drawing none = TwoLevels();
            Assert.Contains(alert, none.Run("RLSV\n2.5,3\n"));
            Assert.Contains(alert, none.Run("RLSH\n2.5,3\n"));

            Drawing byText = TwoLevels(Symbol + "rbtnSymOrientByText=1\n");
            Assert.Contains(alert, byText.Run("RLSV\n2.5,3\n"));
            Assert.DoesNotContain(alert, byText.Run("RLSH\n2.5,3\n"));
            Assert.Equal(-1.0, SymbolOf(byText, 1).ScaleFactors.X);

            Drawing byLeader = TwoLevels(Symbol + "rbtnSymOrientByLeader=1\n");
            Assert.Contains(alert, byLeader.Run("RLSH\n2.5,3\n"));
            Assert.Equal(1.0, SymbolOf(byLeader, 1).ScaleFactors.X);
        }

        [Fact]
        public void RlmaGivesTheDestinationTheSourceSettingsAndKeepsItsName()
        {
            var d = new Drawing(Drawing.TwoLevelsWith("tboxPrefix=H=") + "RL\ntboxPrefix=X \ntboxName=Second\nOK\n50,0\n50,2\n55,2\n\n");
            string output = d.Run("RLMATCHPROP\n2.5,3\n52,2\n\n");
            Assert.Contains("1 of LevelSet found", output);
            BlockReference second = d.LevelSets.Single(b => b.Position.X == 50);
            Assert.Equal("\\A0;H=2.000", Assert.Single(d.Contents<MText>(second)).Contents);
            Assert.Equal("Second", d.Open<AttributeReference>(second.AttributeCollection[0]).TextString);
        }

        [Fact]
        public void RldErasesThePickedLevelAndWithTheLastOneTheLevelSet()
        {
            Drawing d = TwoLevels(Symbol);
            d.Run("RLDELETELEVEL\n2.5,3\n");
            BlockReference levelSet = Assert.Single(d.LevelSets);
            Assert.Equal(2, (int)d.XData(Assert.Single(d.Contents<Line>(levelSet)), "MIBEVO-RLLine")[0]);
            Assert.Single(d.Contents<MText>(levelSet));
            Assert.Single(d.Contents<Polyline>(levelSet));
            Assert.Single(d.Contents<BlockReference>(levelSet));
            d.Run("RLD\n2.5,-1.5\n");
            Assert.Empty(d.LevelSets);
            Assert.True(levelSet.BlockTableRecord.IsErased);
        }

        [Fact]
        public void RlmoAppliesTheSourceOverrideToEachTargetUntilEsc()
        {
            Drawing d = TwoLevels();
            d.Run("RLO\n2.5,3\ntBoxTextOverride=EL <>\nOK\nRLMATCHOVERRIDE\n2.5,3\n2.5,-1.5\n*Cancel*\n");
            Assert.Equal("\\A0;EL RL -1.500", TextOf(d, 2).Contents);
        }

        [Fact]
        public void RltMovesTheTextAndRlhPutsItHome()
        {
            Drawing d = TwoLevels(Symbol + "cBoxHasLeader=1\n");
            d.Run("RLMOVETEXT\n2.5,3\n20,10\n");
            Assert.Equal(new Point3d(20, 10, 0), TextOf(d, 1).Location);
            Assert.Equal(new object[] { true, true }, OverrideOf(d, 1).Skip(2).Take(2));
            Assert.Equal(9.0, LeaderOf(d, 1).GetPoint2dAt(1).Y);

            d.Run("RLTEXTHOME\n2.5,3\n");
            Assert.Equal(new Point3d(5, 4, 0), TextOf(d, 1).Location);
            Assert.Equal(new object[] { false, false }, OverrideOf(d, 1).Skip(2).Take(2));
        }

        [Fact]
        public void RllSetsTheLineLengthAndMovesSymbolAndText()
        {
            Drawing d = TwoLevels(Symbol);
            d.Run("RLLEVELLENGTH\n2.5,3\n8,0\n");
            Assert.Equal(8.0, LineOf(d, 1).EndPoint.X);
            Assert.Equal(8.0, SymbolOf(d, 1).Position.X);
            Assert.Equal(8.0, TextOf(d, 1).Location.X);
        }

        [Fact]
        public void RlpShowsTheLevelSetAndAppliesAChangeToEveryLevel()
        {
            Drawing d = TwoLevels("tboxPrefix=EL \ncBoxPrecision=1\n");
            d.Run("RLP\n2.5,3\nCancel\n");
            Assert.Equal("\\A0;EL 3.0", TextOf(d, 1).Contents);
            string shownPrefix = null, shownPrecision = null;
            d.Run("RLPROPERTIES\n2.5,3\n", form =>
            {
                var dialog = (RelativeLevelNew.RLPropertiesWindow)form;
                shownPrefix = dialog.tboxPrefix.Text;
                shownPrecision = dialog.cBoxPrecision.Text;
                dialog.tboxPrefix.Text = "H ";
                ((System.Windows.Forms.Button)dialog.Controls.Find("btnOK", true)[0]).PerformClick();
            });
            Assert.Equal(new[] { "EL ", "1" }, new[] { shownPrefix, shownPrecision });
            Assert.Equal(new[] { "\\A0;H 3.0", "\\A0;H -1.5" }, new[] { TextOf(d, 1).Contents, TextOf(d, 2).Contents });
        }

        [Fact]
        public void RloOverridesTextOffsetsSymbolAndLeaderLength()
        {
            Drawing d = TwoLevels(Symbol + "cBoxHasLeader=1\ncBoxHasLeaderFixLength=1\n");
            d.Run("RLLEVELOVERRIDE\n2.5,3\ntBoxTextOverride=<> top\ncBoxIsTextXoverride=1\ntBoxTextXposition=2\ncBoxIsTextYoverride=1\ntBoxTextYposition=4\n"
                + "cBoxIsSymbolHorizMirroredOverride=1\ncomboIsSymbolHorizMirrored=Yes\ncBoxIsLeaderLengthOverride=1\ntBoxLeaderLength=7\nOK\n");
            Assert.Equal("\\A0;RL 3.000 top", TextOf(d, 1).Contents);
            Assert.Equal(new Point3d(3, 7, 0), TextOf(d, 1).Location);
            Assert.Equal(-1.0, SymbolOf(d, 1).ScaleFactors.X);
            Polyline leader = LeaderOf(d, 1);
            Assert.Equal(7.0, leader.GetPoint2dAt(2).X - leader.GetPoint2dAt(1).X);

            d.Run("RLO\n2.5,-1.5\n...\ntBoxEditText=Line one\\nLine two\nOK\nOK\n");
            Assert.Equal("\\A0;Line one\\PLine two", TextOf(d, 2).Contents);
        }

        [Fact]
        public void RlcvtReplacesAVersion1LevelSetWithTheSameLevels()
        {
            var d = new Drawing();
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                BlockReference v1 = RLmethodV1.RLv1.Create(new Point3d(0, 0, 0), new RLsettingsV1.RLProperties { HasSymbol = true });
                RLmethodV1.RLv1.AddRLUnit(v1, new Point3d(0, 3, 0), 5);
                RLmethodV1.RLv1.AddRLUnit(v1, new Point3d(0, -1.5, 0), 5);
                RLmethodV1.RLv1.SetRLTextPosition(2, v1, new Point3d(9, -4, 0));
                RLmethodV1.RLv1.SetIsRLSymbolUp(1, v1, false);
                RLmethodV1.RLv1.SetIsRLSymbolNotHorizMirrored(2, v1, false);
                tr.Commit();
            }
            Assert.Contains("Number of Levels :2", d.Run("RLCONVERT\n2.5,3\n"));
            BlockReference v2 = Assert.Single(d.ModelSpace<BlockReference>());
            Assert.True(d.Open<DBDictionary>(d.Open<BlockTableRecord>(v2.BlockTableRecord).ExtensionDictionary).Contains("MIBEVO-RL2"));
            Assert.Equal(new[] { 3.0, -1.5 }, new[] { LineOf(d, 1).StartPoint.Y, LineOf(d, 2).StartPoint.Y });
            Assert.Equal(new Point3d(9, -4, 0), TextOf(d, 2).Location);
            Assert.Equal(-1.0, SymbolOf(d, 1).ScaleFactors.Y);
            Assert.Equal(-1.0, SymbolOf(d, 2).ScaleFactors.X);
        }

        [Fact]
        public void RlmirrorFlipsEveryLevelAroundTheBasePoint()
        {
            Drawing d = TwoLevels();
            d.Run("RLMIRROR\n2.5,3\n");
            Assert.Equal(-5.0, LineOf(d, 1).EndPoint.X);
            Assert.Equal(-5.0, LineOf(d, 2).EndPoint.X);
        }

        [Fact]
        public void HarmlessMistakesLeaveTheDrawingUnchanged()
        {
            Drawing d = TwoLevels(Symbol);
            string before = d.Run("LIST\n");
            string output = d.Run("RLI\n30,30\n*Cancel*\nRLI\n2.5,3\n0,6\n*Cancel*\nRLD\n40,40\nESC\nRLMA\n2.5,3\n*Cancel*\nRLP\n2.5,3\n*Cancel*\n");
            Assert.Contains("Nothing selected.", output);
            Assert.Equal(before, d.Run("LIST\n"));
        }

        [Fact]
        public void LevelTextFollowsUnitFormatPrecisionAndSymbols()
        {
            string Texts(string dialogLines)
            {
                var d = new Drawing("RL\n" + dialogLines + "\nOK\n0,0\n0,3\n5,3\n0,-1.5\n5,-1.5\n0,0\n5,0\n\n");
                return string.Join(" | ", d.Contents<MText>(Assert.Single(d.LevelSets)).Select(t => t.Contents));
            }
            Assert.Equal("\\A0;EL +3,00 m | \\A0;EL -1,50 m | \\A0;EL ~0,00 m",
                Texts("tboxPrefix=EL \ntboxSuffix= m\ntBoxSymbolForPositive=+\ntBoxSymbolForZero=~\ntboxDecimalSeparator=,\ncBoxPrecision=2"));
            Assert.Equal("\\A0;RL 3.00E+00 | \\A0;RL -1.50E+00 | \\A0;RL 0.00E+00", Texts("cBoxUnitFormat=Scientific\ncBoxPrecision=2"));
            Assert.Equal("\\A0;RL 0'-3.0\" | \\A0;RL -0'-1.5\" | \\A0;RL 0'-0.0\"", Texts("cBoxUnitFormat=Engineering\ncBoxPrecision=1"));
            Assert.Equal("\\A0;RL 0'-3\" | \\A0;RL -0'-1{\\H1.000000x;\\S1/2;\" | \\A0;RL 0'-0\"", Texts("cBoxUnitFormat=Architectural\ncBoxPrecision=2"));
            Assert.Equal("\\A0;RL 3 | \\A0;RL -1 1/2 | \\A0;RL 0", Texts("cBoxUnitFormat=Fractional\ncBoxPrecision=1\ncBoxFractionFormat=Not stacked"));
        }

        [Fact]
        public void UnitOverrideTextDecidesWhetherTheTextIsOverridden()
        {
            var unitOverride = new RLsettings.RLUnitOverride();
            Assert.False(unitOverride.IsTextOverride);
            unitOverride.Text = "EL <>";
            Assert.True(unitOverride.IsTextOverride);
            unitOverride.Text = "<>";
            Assert.False(unitOverride.IsTextOverride);
            unitOverride.Text = "12";
            Assert.True(unitOverride.IsTextOverride);
        }

        [Fact]
        public void SelectedLevelIsFoundFromEachOfItsEntities()
        {
            Drawing d = TwoLevels(Symbol + "cBoxHasLeader=1\n");
            BlockReference levelSet = Assert.Single(d.LevelSets);
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                int Pick(double x, double y) => RLmethod.RL.GetSelectedRLUnitId(new Point3d(x, y, 0), levelSet);
                Assert.Equal(new[] { 1, 1, 1, 1, 2, -1 }, new[] { Pick(2.5, 3), Pick(10, 5.5), Pick(3.5, 4.5), Pick(15, 3), Pick(2.5, -1.5), Pick(40, 40) });
            }
        }
    }
}
