/*
 * Records per-unit overrides for a level label's text, text position, symbol mirroring and leader
 * length, each value paired with a flag marking whether it is overridden, plus the last scale
 * used.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace RLsettings
{
    public class RLUnitOverride
    {
        private string _text;
        
        /// <summary>
        /// Text is assigned through its property, so IsTextOverride ends up false here; every other
        /// override flag also starts false.
        /// </summary>
        public RLUnitOverride()
        {
            Text = "<>";
            TextXPosition = 0.0;
            IsTextXPositionOverride = false;
            TextYPosition = 0.0;
            IsTextYPositionOverride = false;
            IsSymbolHorizMirred = false;
            IsSymbolHorizMirredOverride = false;
            IsSymbolVerticMirred = false;
            IsSymbolVerticMirredOverride = false;
            LeaderLength = 1.0;
            IsLeaderLengthOverride = false;
            LastScaleUse = 1.0;
        } 

        public string Text
        {
            get 
            { 
                return _text; 
            }

            // Every assignment first marks the text as overridden, then clears the flag only when
            // the value is exactly "<>". So "<>" gives false, while "RL <>" or "<" gives true. A
            // null value throws at the length check.
            set
            {
                _text = value;

                IsTextOverride = true;

                if(_text.Length == 2)
                    if (_text.Contains("<>"))
                    {
                        IsTextOverride = false;
                    }  
            }
        }

        public bool IsTextOverride { get; set; }
        public double TextXPosition { get; set; }
        public bool IsTextXPositionOverride { get; set; }
        public double TextYPosition { get; set; }
        public bool IsTextYPositionOverride { get; set; }
        public bool IsSymbolHorizMirred { get; set; }
        public bool IsSymbolHorizMirredOverride { get; set; }
        public bool IsSymbolVerticMirred { get; set; }
        public bool IsSymbolVerticMirredOverride { get; set; }
        public double LeaderLength { get; set; }
        public bool IsLeaderLengthOverride { get; set; }
        public double LastScaleUse { get; set; }
    }
}
