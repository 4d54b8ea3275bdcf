/*
 * Checks, through host commands, what the plug-in registers and handles: object context menus, a
 * point monitor, grip and transform overrules, the TTF text overrule, undo after a drag, and
 * separate block records for edited copies. Most tests draw the two-level set from
 * Drawing.TwoLevels, select it by a point on one of its lines, and send GRIP, MENU, U, SCALE or
 * COPY lines. Each test then reads both the command-line output and the block contents. Level
 * finds a level's line by its end Y, which equals the level height in these scripts.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace LevelSet.Tests
{
    /// <summary>Jobs 1 and 19 to 23: start, grips, context menu, TTF overrules, transform, copies and undo, from the host.</summary>
    public class HostJobTests
    {
        /// <summary>
        /// Single throws if no line or two lines end at height y, so heights must stay distinct
        /// within a set.
        /// </summary>
        private static Line Level(Drawing d, BlockReference levelSet, double y) =>
            d.Contents<Line>(levelSet).Single(l => l.EndPoint.Y == y);

        [Fact]
        public void StartRegistersMenusPointMonitorAndOverrules()
        {
            // The selection at 7,8 sends a point through the monitor, and the test then finds it
            // stored in firstPoint.
            var d = new Drawing("SELECT 7,8\n");
            RXClass blockReference = RXObject.GetClass(typeof(BlockReference));
            // The first item of each menu registered for BlockReference identifies that menu: Add
            // Level, then Others.
            Assert.Equal(new[] { "• Add Level", "• Others" },
                Application.GetObjectContextMenus(blockReference).Select(m => m.MenuItems[0].Text));
            Assert.Equal(new Point3d(7, 8, 0), RLContextMenu.InitializationItems.firstPoint);
            Assert.Contains(telriBex.GripVectorOverrule.theOverrule, Overrule.GetOverrules(blockReference));
            Assert.Contains(telriBex.RLTransformOverrule.theOverrule, Overrule.GetOverrules(blockReference));
        }

        [Fact]
        public void GripsAreListedAndDraggingOneMovesItsLevel()
        {
            // Grips are listed after selecting at 5,3, and grip 0 is dragged to 1,4. After
            // DESELECT, RLG turns the custom grips off and selecting the moved line at 5,4 lists
            // the grips again.
            var d = new Drawing(Drawing.TwoLevels + "SELECT 5,3\nGRIP 0 1,4\nDESELECT\nRLG\nSELECT 5,4\nRLG\n");
            string[] listed = d.Output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("grip ")).ToArray();
            Assert.Contains("grip 0 (0,3,0) LevelBasePoint", listed);
            Assert.Contains("grip 4 (5,3,0) LevelLength", listed);
            Assert.Contains("grip 6 (0,0,0) LevelSetBasePoint=0.0000 drawn as circle (0,0,0) r 0.25, circle (0,0,0) r 0.5", listed);
            // Among the first seven listed grips, each level has one LevelText grip, so there are
            // two for two levels.
            Assert.Equal(2, listed.Take(7).Count(l => l.EndsWith("LevelText")));
            Assert.Equal("grip 0 (0,0,0)", listed.Last()); // RLG off: the default grip only

            BlockReference levelSet = Assert.Single(d.LevelSets);
            // Dragging grip 0, LevelBasePoint, from 0,3 to 1,4 moves the whole level: the line
            // starts at 1,4, its end height becomes 4, and its text is rewritten to 4.000.
            Line moved = Level(d, levelSet, 4);
            Assert.Equal(new Point3d(1, 4, 0), moved.StartPoint);
            Assert.Contains("\\A0;RL 4.000", d.Contents<MText>(levelSet).Select(t => t.Contents));
        }

        [Fact]
        public void EscDuringADragPutsTheLineEndBack()
        {
            // *Cancel* on the same line aborts the drag of grip 4, LevelLength, toward 8,3, so the
            // line end must be back at 5,3.
            var d = new Drawing(Drawing.TwoLevels + "SELECT 5,3\nGRIP 4 8,3 *Cancel*\n");
            Assert.Contains("*Cancel*", d.Output);
            Assert.Equal(new Point3d(5, 3, 0), Level(d, Assert.Single(d.LevelSets), 3).EndPoint);
        }

        [Fact]
        public void UndoAfterADragRedrawsTheLevelSet()
        {
            // U undoes the GRIP command; the host then reports a redraw of the block reference by
            // name and id, and the level is back at 0,3 with its old text.
            var d = new Drawing(Drawing.TwoLevels + "SELECT 5,3\nGRIP 0 1,4\nDESELECT\nU\n");
            BlockReference levelSet = Assert.Single(d.LevelSets);
            Assert.Contains("U: GRIP", d.Output);
            Assert.Contains("Redraw BlockReference " + levelSet.Name + " " + levelSet.ObjectId, d.Output);
            Assert.Equal(new Point3d(0, 3, 0), Level(d, levelSet, 3).StartPoint);
            Assert.Equal(new[] { "\\A0;RL 3.000", "\\A0;RL -1.500" }, d.Contents<MText>(levelSet).Select(t => t.Contents));
        }

        [Fact]
        public void MenuShowsTheV2ItemsAndAddLevelRunsRli()
        {
            // the first LevelSet has no symbol, the second one (at 30,0) has
            var d = new Drawing(Drawing.TwoLevels + "RL\nrBtnSymbolDefault=1\nOK\n30,0\n30,3\n35,3\n\n"
                + "SELECT 5,3\nMENU\nDESELECT\nSELECT 35,3\nMENU\nMENU • Add Level\n30,1\n36,1\n");
            // Splitting on the MENU prompt leaves the text before the first MENU in menus[0], so
            // menus[1] is the set without a symbol and menus[2] is the set with one.
            string[] menus = d.Output.Split(new[] { "Command: MENU\n" }, StringSplitOptions.None);
            Assert.Contains("  • LevelSet Properties\n", menus[1]);
            Assert.DoesNotContain("Convert LevelSet", menus[1]);
            // Without a symbol the orientation toggle is still listed but marked disabled.
            Assert.Contains("Toggle Symbol vertical orientation (disabled)", menus[1]);
            Assert.Contains("    Toggle Symbol vertical orientation\n", menus[2]);
            Assert.Contains("    Toggle Symbol horizontal orientation\n", menus[2]);

            // MENU • Add Level ran RLI with the points 30,1 and 36,1, adding a level at height 1
            // after the existing one at 3.
            BlockReference withSymbol = d.LevelSets.Single(b => b.Position.X == 30);
            Assert.Equal(new[] { 3.0, 1.0 }, d.Contents<Line>(withSymbol).Select(l => l.EndPoint.Y));
            Assert.Contains("\\A0;RL 1.000", d.Contents<MText>(withSymbol).Select(t => t.Contents));
        }

        [Fact]
        public void MenuOffersOnlyConvertForAV1LevelSet()
        {
            var d = new Drawing();
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                // The V1 set is built with the V1 calls inside a transaction, with one level at
                // 0,3 of length 5, so SELECT 2,3 hits its line.
                BlockReference v1 = RLmethodV1.RLv1.Create(Point3d.Origin, new RLsettingsV1.RLProperties());
                RLmethodV1.RLv1.AddRLUnit(v1, new Point3d(0, 3, 0), 5);
                tr.Commit();
            }
            string menu = d.Run("SELECT 2,3\nMENU\n");
            // Only the lines after the MENU prompt are kept, and blank lines are dropped, which
            // leaves just the menu items.
            string[] items = menu.Substring(menu.IndexOf("Command: MENU")).Split('\n').Skip(1).Where(l => l.Length > 0).ToArray();
            Assert.Equal(new[] { "  • Convert LevelSet to new version" }, items);
        }

        [Fact]
        public void RlttfDrawsTheTextsThroughTheOverruleAlongTheBlockXAxis()
        {
            // cBoxHasTTFCorrection=1 checks the TTF correction box before OK.
            var d = new Drawing(Drawing.TwoLevelsWith("cBoxHasTTFCorrection=1"));
            BlockReference levelSet = Assert.Single(d.LevelSets);
            // Rotating the block 90 degrees about the origin turns its X axis to world Y, and the
            // printed text direction (0,1,0) must follow that axis.
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                ((Entity)tr.GetObject(levelSet.ObjectId, OpenMode.ForWrite)).TransformBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin));
                tr.Commit();
            }
            // RLTTF switches the overrule on, then REGEN prints each text as it is drawn.
            d.Run("RLTTF\nREGEN\n");
            Assert.Contains("text \"RL 3.000\" at (-4,-14.6,0) dir (0,1,0) h 3.5", d.Output);
            // The recording WorldDraw keeps, for each primitive, the path of objects that drew it;
            // Path[1] is the MText.
            var on = new WorldDraw();
            levelSet.WorldDraw(on);
            // A second RLTTF switches the overrule off for the next draw.
            d.Run("RLTTF\n");
            // drawn by RL_ShowTextOverrule, each from an MText of its own, and not as the block's MTexts
            var texts = on.Geometry.Primitives.Where(p => p.Kind == "text").ToList();
            Assert.Equal(2, texts.Count);
            Assert.All(texts, t => Assert.True(((MText)t.Path[1]).IsNewObject));

            var off = new WorldDraw();
            levelSet.WorldDraw(off);
            // With the overrule off, both texts come from the block's own MTexts, which are
            // already in the database.
            Assert.Equal(2, off.Geometry.Primitives.Count(p => p.Kind == "text" && !((MText)p.Path[1]).IsNewObject));
        }

        [Fact]
        public void ScaleMovesTheLevelSetButKeepsScaleOne()
        {
            // SCALE picks the set at 5,3, ends the selection, then uses base 2,0 and factor 2: the
            // insertion point 0,0 maps to 2+2*(0-2) = -2, yet the scale factors stay 1.
            var d = new Drawing(Drawing.TwoLevels + "SCALE\n5,3\n\n2,0\n2\n");
            BlockReference levelSet = Assert.Single(d.LevelSets);
            Assert.Equal(new Point3d(-2, 0, 0), levelSet.Position);
            Assert.Equal(new Scale3d(1, 1, 1), levelSet.ScaleFactors);
        }

        [Fact]
        public void EditingOrSelectingACopyGivesItItsOwnBlockRecord()
        {
            // The two copies are moved by 10,0 and 0,20. RLI picks the copy at 10,0 by its line
            // end 15,3 and adds a level from 12,1 to 15,1. SELECT 5,23 only selects the copy at
            // 0,20.
            var d = new Drawing(Drawing.TwoLevels + "COPY\n0,-1.5\n\n0,0\n10,0\nCOPY\n0,-1.5\n\n0,0\n0,20\n"
                + "RLI\n15,3\n12,1\n15,1\nSELECT 5,23\n");
            // Sorting by X and then Y orders the sets as the original at 0,0, the copy at 0,20,
            // then the edited copy at 10,0, which has three lines.
            var sets = d.LevelSets.OrderBy(b => b.Position.X).ThenBy(b => b.Position.Y).ToList();
            // There are three distinct block records, so both the edited copy and the merely
            // selected copy got their own.
            Assert.Equal(3, sets.Select(b => b.BlockTableRecord).Distinct().Count());
            Assert.Equal(new[] { 2, 2, 3 }, sets.Select(b => d.Contents<Line>(b).Count));
            Assert.All(sets.Take(2), b => Assert.Equal(new[] { "\\A0;RL 3.000", "\\A0;RL -1.500" }, d.Contents<MText>(b).Select(t => t.Contents)));
        }
    }
}
