using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace RLsettingsV1
{

    public class RLProperties
    {
        public double BaseLevel = 0;
        public string Name = null;
        public double Scale = 100;
        public double TextSize = 2;
        public double TextXoffset = 0;
        public double TextYoffset = 2;
        public string TextPreffix = null;
        public string TextSuffix = "m";
        public double TextScaleValueFactor = 1;
        public int Precision = 2;
        public short TextColor = 1;
        public string TextStyle = "StandardSLOVAK";
        public string SymbolForPositive = "+";
        public string SymbolForZero = "";
        public double LineExtend = 5;
        public short LineColor = 1;
        public bool HasSymbol = true;
        public string SymbolName = "_RLTRIA";
        public string DecimalSeparator = ".";
    }

    public class RLUnitComponents
    {
        public Line line = null;
        public DBText text = null;
        public BlockReference symbol = null;
        public int id = 0;


        public RLUnitComponents(Line newline, DBText newtext, BlockReference newsymbol, int newid)
        {

            line = newline;
            text = newtext;
            symbol = newsymbol;
            id = newid;


        }

    }


}
