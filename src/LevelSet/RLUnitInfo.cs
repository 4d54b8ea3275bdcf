/*
 * Stores a base point, a length, a text position and three flags for text and symbol placement as
 * plain public fields.
 */
using Autodesk.AutoCAD.Geometry;

namespace RelativeLevel
{
    public struct RLUnitInfo
    {
        public Point3d BasePont;
        public double Length;
        public Point3d TextPosition;
        public bool IsTextHome;
        public bool IsSymbolHorizontalyHome;
        public bool IsSymbolVerticallyHome;
    }
}
