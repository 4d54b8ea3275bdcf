/*
 * Calls the plug-in's public RL and RL_SettingsPreview methods directly inside a transaction the
 * test opens, as another plug-in would, and commits it before checking the results. Templates are
 * written to the named objects dictionary under a name, read back, listed, renamed and deleted.
 * Reads fall back to defaults for a missing template, and to default names for a missing style or
 * block. The preview test builds a block named $RLPREVIEW$ from settings, checks each entity it
 * holds, then replaces and deletes it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using RLmethod;
using RLsettings;
using Xunit;

namespace LevelSet.Tests
{
    /// <summary>The public calls another plug-in makes inside its own transaction (jobs 24 and 25).</summary>
    public class PublicCallTests
    {
        [Fact]
        public void TemplatesAreStoredReadBackListedRenamedAndDeleted()
        {
            var d = new Drawing();
            var other = new RLProperties
            {
                BaseLevel = 100.5, Scale = 2, TextStyle = "ISO", TextSize = 2.5, TextXoffset = 0.5, TextYoffset = 1.5,
                TextPreffix = "EL ", TextSuffix = " m", TextScaleValueFactor = 0.001, HasTextBackground = true, Precision = 2,
                UnitFormat = 2, FractionFormat = 1, HasTextTTFCorrection = true, TextColor = 5, SymbolForPositive = "+",
                SymbolForZero = "±", DecimalSeparator = ",", TextLineSpacingFactor = 1.5, HasLine = false, LineExtend = 2,
                LineColor = 3, HasSymbol = true, SymbolName = "MARK", HasLeader = true, LeaderOffset = 0.5,
                IsLeaderPerpendicular = false, HasLeaderFixLength = true, LeaderLength = 7, LandingDistance = 3,
                LeaderAttachement = 0, LandingGap = 0.25, LeaderVerticalAttachement = 1, SymbolOrientation = 1,
                IsSymbolHorizontallyMirrored = true, IsSymbolVerticallyMirrored = true,
            };
            // The style and block are created first so that template B refers to records that
            // exist; without them the read-back would carry fallback names.
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                AddStyleAndBlock(d.Database, tr, "ISO", "MARK");
                RL.WrightRLSettingsToNOD(new RLProperties(), "A");
                RL.WrightRLSettingsToNOD(other, "B");
                RL.WrightRLSettingsToNOD(new RLProperties(), "_DWG");
                tr.Commit();
            }

            // A second transaction reads what the first one committed.
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                AssertSameSettings(other, RL.GetRLPropertiesFromTemplate("B"));
                // _DWG was written along with the others but is not listed, so the names are only
                // A and B.
                Assert.Equal(new[] { "A", "B" }, RL.GetRLTemplatesNames());

                // Rename and delete share one transaction; after the commit only C remains, and it
                // still carries B's settings.
                RL.RenameRLTemplate("B", "C");
                RL.DeleteRLTemplates("A");
                tr.Commit();
            }

            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                Assert.Equal(new[] { "C" }, RL.GetRLTemplatesNames());
                AssertSameSettings(other, RL.GetRLPropertiesFromTemplate("C"));
                tr.Commit();
            }
        }

        [Fact]
        public void MissingStyleBlockOrTemplateFallBack()
        {
            var d = new Drawing();
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                // no template dictionary in the drawing yet
                AssertSameSettings(new RLProperties(), RL.GetRLPropertiesFromTemplate("_DWG"));
                Assert.Empty(RL.GetRLTemplatesNames());

                // Gone and NoSuchBlock name no style or block in this drawing, while Precision 1
                // shows that other values survive the read.
                RL.WrightRLSettingsToNOD(new RLProperties { TextStyle = "Gone", SymbolName = "NoSuchBlock", Precision = 1 }, "T");
                RLProperties read = RL.GetRLPropertiesFromTemplate("T");
                // The missing style and block read back as Standard and _RLTRIA, and Precision
                // keeps its value of 1.
                Assert.Equal(("Standard", "_RLTRIA", 1), (read.TextStyle, read.SymbolName, read.Precision));

                // the dictionary is there, the name is not
                AssertSameSettings(new RLProperties(), RL.GetRLPropertiesFromTemplate("Nothing"));
                tr.Commit();
            }
        }

        [Fact]
        public void SettingsPreviewIsGeneratedReplacedAndDeleted()
        {
            var d = new Drawing();
            var settings = new RLProperties
            {
                Scale = 2, UnitFormat = 2, Precision = 2, SymbolForPositive = "+", TextYoffset = 4,
                HasSymbol = true, HasLeader = true, HasLeaderFixLength = true,
            };
            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                RL_SettingsPreview.GeneratePreviewBTR(settings);
                tr.Commit();
            }

            // PreviewId fails unless exactly one block record is named $RLPREVIEW$.
            ObjectId first = PreviewId(d);
            List<Entity> preview = Entities(d, first);
            // The entities come in this order: level line, text, symbol, leader.
            Assert.Equal(new[] { "Line", "MText", "BlockReference", "Polyline" }, preview.Select(e => e.GetType().Name));
            var line = (Line)preview[0];
            Assert.Equal((new Point3d(-14, 0, 0), Point3d.Origin), (line.StartPoint, line.EndPoint));
            var text = (MText)preview[1];
            Assert.Equal("\\A0;RL +10'-3.12\"", text.Contents); // 123.123456789 in Engineering (format 2), precision 2
            Assert.Equal((new Point3d(0, 8, 0), 7.0), (text.Location, text.TextHeight));
            var symbol = (BlockReference)preview[2];
            // The symbol's Y scale equals the settings' Scale of 2.
            Assert.Equal(("_RLTRIA", Point3d.Origin, 2.0), (symbol.Name, symbol.Position, symbol.ScaleFactors.Y));
            var leader = (Polyline)preview[3];
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(0, 6), new Point2d(20, 6) },
                Enumerable.Range(0, leader.NumberOfVertices).Select(leader.GetPoint2dAt));

            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                // A second call replaces the preview: the first record is erased, and the new one
                // holds only a line and a text because these settings draw no symbol or leader.
                RL_SettingsPreview.GeneratePreviewBTR(new RLProperties { UnitFormat = 1, Precision = 1, DecimalSeparator = "," });
                tr.Commit();
            }
            ObjectId second = PreviewId(d);
            Assert.True(first.IsErased);
            preview = Entities(d, second);
            Assert.Equal(new[] { "Line", "MText" }, preview.Select(e => e.GetType().Name));
            Assert.Equal("\\A0;RL 123,1", ((MText)preview[1]).Contents); // Decimal (format 1), precision 1, separator ","

            using (Transaction tr = d.Database.TransactionManager.StartTransaction())
            {
                // After the delete, the block table no longer has the preview name.
                RL_SettingsPreview.DeletePreviewBTR();
                tr.Commit();
            }
            Assert.True(second.IsErased);
            Assert.False(d.Open<BlockTable>(d.Database.BlockTableId).Has("$RLPREVIEW$"));
        }

        /// <summary>
        /// Name is left out, and each value is paired with its property name so a failure shows
        /// which setting differs.
        /// </summary>
        private static void AssertSameSettings(RLProperties expected, RLProperties actual)
        {
            foreach (var p in typeof(RLProperties).GetProperties().Where(p => p.Name != "Name"))
                Assert.Equal((p.Name, p.GetValue(expected)), (p.Name, p.GetValue(actual)));
        }

        /// <summary>
        /// Adds a text style and a block holding one line, so a template that names them finds both
        /// records.
        /// </summary>
        private static void AddStyleAndBlock(Database db, Transaction tr, string style, string block)
        {
            var styles = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForWrite);
            var styleRecord = new TextStyleTableRecord { Name = style };
            styles.Add(styleRecord);
            tr.AddNewlyCreatedDBObject(styleRecord, true);
            var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
            var blockRecord = new BlockTableRecord { Name = block };
            blocks.Add(blockRecord);
            tr.AddNewlyCreatedDBObject(blockRecord, true);
            blockRecord.AppendEntity(new Line(Point3d.Origin, new Point3d(1, 1, 0)));
        }

        private static ObjectId PreviewId(Drawing d)
        {
            var blocks = d.Open<BlockTable>(d.Database.BlockTableId);
            Assert.Single(blocks.Cast<ObjectId>(), id => d.Open<BlockTableRecord>(id).Name == "$RLPREVIEW$");
            return blocks["$RLPREVIEW$"];
        }

        /// <summary>
        /// Each entity is opened in its own short transaction, in the order the block record holds
        /// them.
        /// </summary>
        private static List<Entity> Entities(Drawing d, ObjectId blockId) =>
            d.Open<BlockTableRecord>(blockId).Cast<ObjectId>().Select(d.Open<Entity>).ToList();
    }
}
