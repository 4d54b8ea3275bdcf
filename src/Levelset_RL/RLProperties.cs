/*
 * Holds the style settings for a level label: text appearance and number formatting, the level
 * line, the symbol block, base level and scale, section name and leader geometry. The constructor
 * gives every property a default value. The two colors and the line spacing factor use
 * range-checked setters that drop out-of-range values instead of storing them.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace RLsettings
{
    public class RLProperties
    {
        /// <summary>
        /// Backing fields for the three properties whose setters check ranges.
        /// </summary>
        private short lineColor;
        private short textColor;
        private double textLineSpacingFactor;

        /// <summary>
        /// The two colors are written straight to their fields, while the line spacing factor goes
        /// through its setter. The value 1.0 passes that check; without this assignment the factor
        /// would stay at 0, below the allowed minimum of 0.25.
        /// </summary>
        public RLProperties()
        {
            this.TextStyle = "STANDARD";
            this.textColor = 2;  // 1 - Red; 2 - Yellow;
            this.TextSize = 3.5;
            this.TextPreffix = "RL ";
            // The suffix starts as null, unlike the prefix and the two symbol strings, which hold
            // strings from the start.
            this.TextSuffix = null;
            this.TextScaleValueFactor = 1.0;
            this.Precision = 3;
            this.SymbolForPositive = "";
            this.SymbolForZero = "";
            this.DecimalSeparator = ".";
            this.UnitFormat = 1;
            this.FractionFormat = 0;
            this.TextLineSpacingFactor = 1.0;
            this.HasTextBackground = false;
            this.TextXoffset = 0.0;
            this.TextYoffset = 1.0;
            this.HasTextTTFCorrection = false;

            this.HasLine = true;
            this.LineExtend = 0.0;
            this.lineColor = 1;  // 1 - Red; 2 - Yellow;

            this.HasSymbol = false;
            this.SymbolName = "_RLTRIA";  // Triangle
            this.SymbolOrientation = 0;
            this.IsSymbolHorizontallyMirrored = false;
            this.IsSymbolVerticallyMirrored = false;

            this.BaseLevel = 0.0;
            this.Scale = 1.0;
            this.Name = "Section1";  // Section name

            // The leader is off by default, yet its offset, length, landing distance and gap still
            // hold nonzero values.
            this.HasLeader = false;
            this.LeaderOffset = 1.0;
            this.IsLeaderPerpendicular = true;
            this.HasLeaderFixLength = false;
            this.LeaderLength = 10.0;
            this.LandingDistance = 5.0;
            this.LeaderAttachement = 1;
            this.LandingGap = 1.0;
            this.LeaderVerticalAttachement = 0; 
        }

        public double BaseLevel { get; set; }  
        public double Scale { get; set; } 
        public string TextStyle { get; set; }  
        public double TextSize { get; set; }  
        public double TextXoffset { get; set; }
        public double TextYoffset { get; set; }
        public string TextPreffix { get; set; } 
        public string TextSuffix { get; set; }  
        public double TextScaleValueFactor { get; set; }
        public bool HasTextBackground { get; set; } 
        public int Precision { get; set; }
        public int UnitFormat { get; set; }  
        public int FractionFormat { get; set; }
        public bool HasTextTTFCorrection { get; set; }
        public short TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                // Values from 0 to 256 inclusive are stored; anything else is ignored without
                // error. For example, setting 300 leaves the previous color, which is 2 by
                // default.
                if(value >= 0 && value <= 256)
                {
                    textColor = value;
                }
            }
        }
       
        public string SymbolForPositive { get; set; }  
        public string SymbolForZero { get; set; }  
        public string DecimalSeparator { get; set; }
        public double TextLineSpacingFactor
        {
            get
            {
                return textLineSpacingFactor;
            }
            set
            {
                // Accepts only values from 0.25 to 4.0 inclusive; setting 5.0 or 0.1 keeps the
                // current factor.
                if(value >= 0.25 && value <= 4.0)
                {
                    textLineSpacingFactor = value;
                }
            }
        }

        public bool HasLine { get; set; }
        public double LineExtend { get; set; }
        public short LineColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                // Uses the same 0 to 256 check as TextColor, so a rejected value leaves the
                // default of 1 in place.
                if (value >= 0 && value <= 256)
                {
                    lineColor = value;
                }
            }
        }

        public bool HasSymbol { get; set; }
        public string SymbolName { get; set; } 

        public string Name { get; set; }   


        public bool HasLeader { get; set; }
        public double LeaderOffset { get; set; }
        public bool IsLeaderPerpendicular { get; set; }
        public bool HasLeaderFixLength { get; set; }
        public double LeaderLength { get; set; }
        public double LandingDistance { get; set; }
        public int LeaderAttachement { get; set; }
        public double LandingGap { get; set; }
        public int LeaderVerticalAttachement { get; set; }
        public int SymbolOrientation { get; set; }
        public bool IsSymbolHorizontallyMirrored { get; set; }
        public bool IsSymbolVerticallyMirrored { get; set; }
    }
}
