/*
 * Holds text settings as public fields with no behaviour: content, insertion point, height, style
 * id, colour number, line spacing and a background flag.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TTFTextOverrule
{
    public struct MTextValues
    {
        public string Content;
        public Point3d Position;
        public double TextHeight;
        public ObjectId TextStyleId;
        public int Color;
        public double LineSpacing;
        public bool Background;

    }
}
