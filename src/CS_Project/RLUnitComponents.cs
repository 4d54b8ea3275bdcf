/*
 * Bundles the entities that make up one level unit (a line, a multiline text, a block reference
 * symbol and a polyline leader) with an integer id. All of these are fixed at construction and
 * exposed through read-only properties.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace RLsettings
{
    public class RLUnitComponents
    {
        private Line rLLine = null;
        private MText rLText = null;
        private BlockReference rLSymbol = null;
        private Polyline rlLeader = null;
        private int rLUnitId = 0;

        /// <summary>
        /// The constructor stores each entity reference exactly as passed, including nulls, without
        /// checks. Since the properties have no setters, the references cannot be replaced
        /// afterwards.
        /// </summary>
        public RLUnitComponents(Line RLLine, MText RLText, BlockReference RLSymbol, Polyline RLLeader, int RLUnitId)
        {
            this.rLLine = RLLine;
            this.rLText = RLText;
            this.rLSymbol = RLSymbol;
            this.rlLeader = RLLeader;
            this.rLUnitId = RLUnitId;
        }

        public Line RLLine
        {
            get
            {
                return rLLine;
            }
        }

        public MText RLText
        {
            get
            {
                return rLText;
            }
        }

        public BlockReference RLSymbol
        {
            get
            {
                return rLSymbol;
            }
        }

        public Polyline RLLeader
        {
            get
            {
                return rlLeader;
            }
        }

        public int RLUnitId
        {
            get
            {
                return rLUnitId;
            }
        }
    }
}
