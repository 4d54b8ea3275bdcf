/*
 * Holds the text, line, symbol and scale settings for one named group of drawing objects, and
 * pairs the drawing entities that make up one unit. RLProperties is a settings holder: its
 * constructor gives a default to every stored value except the two text offsets, and only the two
 * colour setters check their input. RLUnitComponents ties a Line, a DBText and a BlockReference to
 * an integer id. All four are fixed when the object is built and can only be read afterwards.
 */
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace RLsettingsV1
{
    public class RLProperties
    {
        /// <summary>
        /// TextXoffset and TextYoffset are not set here, so they start at 0.0, the default for
        /// double fields. TextPreffix and TextSuffix start as null rather than empty, so any code
        /// that joins them to the value text has to allow for null.
        /// </summary>
        public RLProperties()
        {
            TextStyle = "STANDARD";
            // Writes the field directly rather than the TextColor property, so the 0 to 256 check
            // is skipped. The value 7 is inside that range anyway. LineColor is set the same way
            // further down.
            textColor = 7;
            TextSize = 1.0;
            TextPreffix = null;
            TextSuffix = null;
            TextScaleValueFactor = 1.0;
            Precision = 3;
            SymbolForPositive = "+";
            SymbolForZero = "±";
            DecimalSeparator = ".";
            LineExtend = 0.0;
            lineColor = 7;
            HasSymbol = false;
            SymbolName = "_RLTRIA";
            // BaseLevel is set through its property, which stores any double without a range
            // check, unlike the colour setters.
            BaseLevel = 0;
            Scale = 1.0;
            Name = "Section1";
        }
        //------------------------------------
        double baseLevel;
        public double BaseLevel { get { return baseLevel; } set { baseLevel = value; } }

        //------------------------------------
        double scale;
        public double Scale { get { return scale; } set { scale = value; } }
        //------------------------------------
        string textStyle;
        public string TextStyle { get { return textStyle; } set { textStyle = value; } }
        //------------------------------------
        double textSize;
        public double TextSize { get { return textSize; } set { textSize = value; } }
        //------------------------------------
        double textXoffset;
        public double TextXoffset { get { return textXoffset; } set { textXoffset = value; } }
        //------------------------------------
        double textYoffset;
        public double TextYoffset { get { return textYoffset; } set { textYoffset = value; } }
        //------------------------------------
        string textPreffix;
        public string TextPreffix { get { return textPreffix; } set { textPreffix = value; } }
        //------------------------------------
        string textSuffix;
        public string TextSuffix { get { return textSuffix; } set { textSuffix = value; } }
        //------------------------------------
        double textScaleValueFactor;
        public double TextScaleValueFactor { get { return textScaleValueFactor; } set { textScaleValueFactor = value; } }
        //------------------------------------
        int precision;
        public int Precision { get { return precision; } set { precision = value; } }
        //------------------------------------
        short textColor;
        /// <summary>
        /// A value outside 0 to 256 is dropped without notice and the previous colour is kept. For
        /// example, setting 300 after the default 7 leaves 7. The range is the AutoCAD colour index
        /// range, where 0 and 256 stand for ByBlock and ByLayer.
        /// </summary>
        public short TextColor { get { return textColor; } set { if ((value >= 0) && (value <= 256)) { textColor = value; } } }
        //------------------------------------
        string symbolForPositive;
        public string SymbolForPositive { get { return symbolForPositive; } set { symbolForPositive = value; } }
        //------------------------------------
        string symbolForZero;
        public string SymbolForZero { get { return symbolForZero; } set { symbolForZero = value; } }
        //------------------------------------
        string decimalSeparator;
        public string DecimalSeparator { get { return decimalSeparator; } set { decimalSeparator = value; } }
        //------------------------------------
        double lineExtend;
        public double LineExtend { get { return lineExtend; } set { lineExtend = value; } }
        //------------------------------------
        short lineColor;
        /// <summary>
        /// Follows the same rule as TextColor: an out-of-range value such as -1 or 257 is ignored,
        /// and the line colour stays as it was.
        /// </summary>
        public short LineColor { get { return lineColor; } set { if ((value >= 0) && (value <= 256)) { lineColor = value; } } }
        //------------------------------------
        bool hasSymbol;
        public bool HasSymbol { get { return hasSymbol; } set { hasSymbol = value; } }
        //------------------------------------
        string symbolName;
        public string SymbolName { get { return symbolName; } set { symbolName = value; } }
        //------------------------------------
        string name;
        public string Name { get { return name; } set { name = value; } }
        //------------------------------------
    }

    /// <summary>
    /// Read-only grouping of the entities for one unit. The references are stored exactly as
    /// passed, with no null checks, and there are no setters, so the grouping cannot change after
    /// construction.
    /// </summary>
    public class RLUnitComponents
    {
        private Line rLLine = null;
        private DBText rLText = null;
        private BlockReference rLSymbol = null;
        private int rLUnitId = 0;

        public RLUnitComponents(Line RLLine, DBText RLText, BlockReference RLSymbol, int RLUnitId)
        {
            rLLine = RLLine;
            rLText = RLText;
            rLSymbol = RLSymbol;
            rLUnitId = RLUnitId;
        }
        //-------------------------------------
        public Line RLLine { get { return rLLine; } }
        //-------------------------------------
        public DBText RLText { get { return rLText; } }
        //-------------------------------------
        public BlockReference RLSymbol { get { return rLSymbol; } }
        //-------------------------------------
        public int RLUnitId { get { return rLUnitId; } }
    }

}
