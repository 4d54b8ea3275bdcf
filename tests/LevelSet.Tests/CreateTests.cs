using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace LevelSet.Tests
{
    public class CreateTests
    {
        [Fact]
        public void RlCreatesOneLevelSetWithTwoLevels()
        {
            var d = new Drawing(Drawing.TwoLevels);
            BlockReference levelSet = Assert.Single(d.LevelSets);
            Assert.Equal(0.0, levelSet.Position.X);
            Assert.True(d.Open<DBDictionary>(d.Open<BlockTableRecord>(levelSet.BlockTableRecord).ExtensionDictionary).Contains("MIBEVO-RL2"));
            Assert.Equal(new[] { "\\A0;RL 3.000", "\\A0;RL -1.500" }, d.Contents<MText>(levelSet).Select(t => t.Contents));
            Assert.Equal(new[] { 3.0, -1.5 }, d.Contents<Line>(levelSet).Select(l => l.EndPoint.Y));
        }
    }
}
