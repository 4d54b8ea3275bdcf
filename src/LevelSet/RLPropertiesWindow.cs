/*
 * Edits the properties of a level set: the caller fills the public fields and controls, shows the
 * form, and reads them back when clickedOK is true. Load formats the twelve distance fields with
 * the drawing's linear units and fills the colour, text style, block and format combos from the
 * drawing and from static values on RelativeLevel.Commands. Each distance box is parsed when it
 * loses focus and again on OK, and a field changes only when its box text differs from the text
 * last shown, which is kept in the box's Tag. OK closes the form only when every distance box
 * parses.
 */
namespace RelativeLevelNew
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using AcDb = Autodesk.AutoCAD.DatabaseServices;
    using ADSK = Autodesk.AutoCAD.Runtime.Converter;
    using RLCommands = RelativeLevel.Commands;

    // dialog for the LevelSet properties (filled by Commands.SetDialogFromRLProperies, read by Commands.GetRLProperiesFromDialog)
    public class RLPropertiesWindow : System.Windows.Forms.Form
    {
        // values edited in the distance text boxes
        public double LineExtend = 0.0;
        public double TextHeight = 0.0;
        public double TextXoffset = 0.0;
        public double TextYoffset = 0.0;
        public double TextLineSpacingFactor = 0.0;
        public double TextScaleValueFactor = 0.0;
        public double ScaleFeature = 0.0;
        public double BaseLevel = 0.0;
        public double LeaderOffset = 0.0;
        public double LeaderLength = 0.0;
        public double LandingDistance = 0.0;
        public double LandingGap = 0.0;

        // check boxes
        public CheckBox cBoxHasTextBackground;
        public CheckBox cBoxHasTTFCorrection;
        public CheckBox cboxHasLine;
        public CheckBox cBoxHasLeader;
        public CheckBox cBoxIsLeaderPerp;
        public CheckBox cBoxHasLeaderFixLength;
        public CheckBox cBoxIsSymbolHorizMirr;
        public CheckBox cBoxIsSymbolVericMirr;

        // plain text boxes
        public TextBox tboxPrefix;
        public TextBox tboxSuffix;
        public TextBox tBoxSymbolForPositive;
        public TextBox tBoxSymbolForZero;
        public TextBox tboxDecimalSeparator;
        public TextBox tboxName;

        // combo boxes
        public ComboBox cboxLineColor;
        public ComboBox cBoxTextColor;
        public ComboBox cBoxTextStyle;
        public ComboBox cBoxUserBlock;
        public ComboBox cBoxPrecision;
        public ComboBox cBoxUnitFormat;
        public ComboBox cBoxFractionFormat;
        public ComboBox cboxLandingAttachement;
        public ComboBox cboxLandingVerticalAttachement;

        // symbol type and symbol orientation radio buttons
        public RadioButton rBtnSymbolNone;
        public RadioButton rBtnSymbolDefault;
        public RadioButton rBtnSymbolUser;
        public RadioButton rbtnSymOrientFixed;
        public RadioButton rbtnSymOrientByText;
        public RadioButton rbtnSymOrientByLeader;

        // text boxes of the double values above
        private TextBox tBoxLineExtend;
        private TextBox tBoxTextHeight;
        private TextBox tBoxTextXoffset;
        private TextBox tBoxTextYoffset;
        private TextBox tBoxTextLineSpacingFactor;
        private TextBox tBoxTextScaleValueFactor;
        private TextBox tBoxScaleFeature;
        private TextBox tBoxBaseLevel;
        private TextBox tBoxLeaderOffset;
        private TextBox tBoxLeaderLength;
        private TextBox tBoxLandingDistance;
        private TextBox tBoxLandingGap;

        // labels, group boxes and buttons
        private Label lblName, lblScale, lblBaseLevel;
        private Label lblTextStyle, lblTextHeight, lblTextColor, lblTextXoffset, lblTextYoffset, lblTextLineSpacingFactor;
        private Label lblLineExtend, lblLineColor;
        private Label lblPrefix, lblSuffix, lblSymbolForPositive, lblSymbolForZero, lblDecimalSeparator;
        private Label lblTextScaleValueFactor, lblPrecision, lblUnitFormat, lblFractionFormat;
        private Label lblLeaderOffset, lblLeaderLength, lblLandingDistance, lblLandingGap;
        private Label lblLandingAttachement, lblLandingVerticalAttachement;
        private GroupBox groupGeneral, groupText, groupLine, groupValue, groupSymbol, groupLeader, groupSymbolOrientation;
        private Button btnOK;
        private Button btnCancel;

        // false while a distance text box holds text that is not a valid distance
        private bool allFieldsCorrect = true;

        /// <summary>
        /// required designer variable.
        /// </summary>
        private IContainer components = null;

        public RLPropertiesWindow()
        {
            InitializeComponent();

            // colour items: "ByLayer", "ByBlock", then the AutoCAD colour n (1..255) at index n + 1
            string[] colorNames = { "Red", "Yellow", "Green", "Cyan", "Blue", "Magenta", "White" };
            // 257 slots: the two named entries plus the colour numbers 1 to 255.
            object[] colorItems = new object[257];
            colorItems[0] = "ByLayer";
            colorItems[1] = "ByBlock";
            for (int n = 1; n <= 255; n++)
            {
                // Only colours 1 to 7 get a name, and n - 1 turns the colour number into an array
                // index: n = 2 gives "2 Yellow", while n = 8 gives just "8".
                colorItems[n + 1] = n <= colorNames.Length ? n.ToString() + " " + colorNames[n - 1] : n.ToString();
            }

            // The items must exist before Load runs, because SelectIndex there chooses among all
            // 257 of them.
            this.cboxLineColor.Items.AddRange(colorItems);
            this.cBoxTextColor.Items.AddRange(colorItems);
        }

        // this boolean discriminates between the user clicking OK
        // or simply closing the window (using the upper right corner 'X')
        public static bool clickedOK = false;

        private void RLPropertiesWindow_Load(object sender, System.EventArgs e)
        {
            // The flag is static, so it is cleared here to stop an OK from an earlier showing
            // counting for this one.
            clickedOK = false;

            // distances
            this.ShowDistance(this.tBoxLineExtend, this.LineExtend);
            this.ShowDistance(this.tBoxTextHeight, this.TextHeight);
            this.ShowDistance(this.tBoxTextXoffset, this.TextXoffset);
            this.ShowDistance(this.tBoxTextYoffset, this.TextYoffset);
            this.ShowDistance(this.tBoxTextLineSpacingFactor, this.TextLineSpacingFactor);
            this.ShowDistance(this.tBoxTextScaleValueFactor, this.TextScaleValueFactor);
            this.ShowDistance(this.tBoxScaleFeature, this.ScaleFeature);
            this.ShowDistance(this.tBoxBaseLevel, this.BaseLevel);
            this.ShowDistance(this.tBoxLeaderOffset, this.LeaderOffset);
            this.ShowDistance(this.tBoxLeaderLength, this.LeaderLength);
            this.ShowDistance(this.tBoxLandingDistance, this.LandingDistance);
            this.ShowDistance(this.tBoxLandingGap, this.LandingGap);

            // colours: 256 = ByLayer (index 0), 0 = ByBlock (index 1), n = index n + 1
            this.SelectIndex(this.cboxLineColor, ColorToIndex(RLCommands.lineColor));
            this.SelectIndex(this.cBoxTextColor, ColorToIndex(RLCommands.textColor));

            // text styles and user blocks of the drawing
            List<string> styleNames = new List<string>();
            List<string> blockNames = new List<string>();
            // Reads the active document's database, so a document must be open when the dialog
            // loads.
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // The records are only read, so the transaction is disposed without a Commit.
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                var tst = (AcDb.TextStyleTable)tr.GetObject(db.TextStyleTableId, AcDb.OpenMode.ForRead);
                foreach (AcDb.ObjectId id in tst)
                {
                    var r = (AcDb.TextStyleTableRecord)tr.GetObject(id, AcDb.OpenMode.ForRead);
                    // Shape-file styles and xref-dependent styles are left out, so only text
                    // styles of this drawing are offered.
                    if (r.IsShapeFile || r.IsDependent)
                    {
                        continue;
                    }

                    styleNames.Add(r.Name);
                }

                var bt = (AcDb.BlockTable)tr.GetObject(db.BlockTableId, AcDb.OpenMode.ForRead);
                foreach (AcDb.ObjectId id in bt)
                {
                    var r = (AcDb.BlockTableRecord)tr.GetObject(id, AcDb.OpenMode.ForRead);
                    // Anonymous blocks, layout blocks, xref blocks and xref-dependent blocks are
                    // skipped, leaving the named blocks defined in this drawing.
                    if (r.IsAnonymous || r.IsLayout || r.IsFromExternalReference || r.IsDependent)
                    {
                        continue;
                    }

                    blockNames.Add(r.Name);
                }
            }

            // The selection is made after binding so that the index refers to the bound list; a
            // stored name that is not found gives -1, and SelectIndex then falls back to the first
            // style.
            this.cBoxTextStyle.DataSource = styleNames;
            this.SelectIndex(this.cBoxTextStyle, IndexOfName(styleNames, RLCommands.textStyle));
            this.cBoxUserBlock.DataSource = blockNames;
            this.SelectIndex(this.cBoxUserBlock, IndexOfName(blockNames, RLCommands.symbolName));
            // The radio buttons are set by the caller before Load, so this matches the combo to
            // them; rBtnSymbolUser_CheckedChanged keeps it in step afterwards.
            this.cBoxUserBlock.Enabled = this.rBtnSymbolUser.Checked;

            // number format and landing attachment
            this.SelectIndex(this.cBoxPrecision, RLCommands.precision);
            this.SelectIndex(this.cBoxUnitFormat, RLCommands.unitFormat);
            this.SelectIndex(this.cBoxFractionFormat, RLCommands.fractionFormat);
            this.SelectIndex(this.cboxLandingAttachement, RLCommands.landingAttachement);
            this.SelectIndex(this.cboxLandingVerticalAttachement, RLCommands.landingVerticalAttachement);
        }

        private static int ColorToIndex(int color)
        {
            if (color == 256)
            {
                return 0;
            }

            // For example 0 (ByBlock) maps to 1, and 5 maps to 6, "5 Blue".
            return color + 1;
        }

        // AutoCAD symbol table names are case-insensitive; -1 when not found
        private static int IndexOfName(List<string> names, string name)
        {
            // FindIndex returns the first match, so "standard" finds "Standard".
            return names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        // selects the item, or the first one when the index is out of range
        private void SelectIndex(ComboBox combo, int index)
        {
            // An empty combo, such as a drawing with no named blocks, is left without a selection,
            // because setting SelectedIndex to 0 would be out of range.
            if (combo.Items.Count == 0)
            {
                return;
            }

            // For example, index 9 on the nine-item precision list becomes 0.
            combo.SelectedIndex = index >= 0 && index < combo.Items.Count ? index : 0;
        }

        private string GetStringFromDistance(double _distance)
        {
            AcDb.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            // DIMZIN is replaced by 1 only for this conversion; the finally block restores the
            // drawing's own value even when the conversion throws.
            int tmpDimZ = db.Dimzin;
            db.Dimzin = 1;
            try
            {
                // The shown text is rounded to LUPREC decimals, so it can differ from the stored
                // double.
                return ADSK.DistanceToString(_distance, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current, db.Luprec);
            }
            finally
            {
                db.Dimzin = tmpDimZ;
            }
        }

        // shows the value and remembers the shown text, so that an untouched box keeps the exact (unrounded) value
        private void ShowDistance(TextBox box, double value)
        {
            box.Text = this.GetStringFromDistance(value);
            // ParseDistance compares the box text with this Tag to tell whether the user has
            // edited it.
            box.Tag = box.Text;
        }

        // parses the box into value; on a bad entry selects and focuses the box and returns false
        private bool ParseDistance(TextBox box, ref double value)
        {
            try
            {
                // StringToDistance throws on text it cannot read, which sends control to the catch
                // block and leaves value unchanged.
                double parsed = ADSK.StringToDistance(box.Text, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current);
                // Only edited text overwrites the field. With LUPREC 2, the value 1.23456 shows as
                // "1.23"; an untouched box keeps 1.23456, while typing "1.5" stores 1.5 and shows
                // it again in the drawing's format, which also refreshes Tag.
                if (box.Text != (string)box.Tag)
                {
                    value = parsed;
                    this.ShowDistance(box, value);
                }

                // A later valid box sets the flag back to true even after an earlier failure, so
                // btnOK_Click recomputes it over all boxes.
                this.allFieldsCorrect = true;
                return true;
            }
            catch
            {
                // Selecting the text and giving the box focus lets the user retype the entry at
                // once.
                box.Select(0, box.Text.Length);
                box.Focus();
                this.allFieldsCorrect = false;
                return false;
            }
        }

        // OK button clicked: every distance box is parsed again, the first bad one keeps the dialog open
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // The && chain stops at the first box that fails, so that box keeps the focus and the
            // boxes after it are not parsed on this click.
            this.allFieldsCorrect =
                this.ParseDistance(this.tBoxScaleFeature, ref this.ScaleFeature)
                && this.ParseDistance(this.tBoxBaseLevel, ref this.BaseLevel)
                && this.ParseDistance(this.tBoxTextHeight, ref this.TextHeight)
                && this.ParseDistance(this.tBoxTextXoffset, ref this.TextXoffset)
                && this.ParseDistance(this.tBoxTextYoffset, ref this.TextYoffset)
                && this.ParseDistance(this.tBoxTextLineSpacingFactor, ref this.TextLineSpacingFactor)
                && this.ParseDistance(this.tBoxLineExtend, ref this.LineExtend)
                && this.ParseDistance(this.tBoxTextScaleValueFactor, ref this.TextScaleValueFactor)
                && this.ParseDistance(this.tBoxLeaderOffset, ref this.LeaderOffset)
                && this.ParseDistance(this.tBoxLeaderLength, ref this.LeaderLength)
                && this.ParseDistance(this.tBoxLandingDistance, ref this.LandingDistance)
                && this.ParseDistance(this.tBoxLandingGap, ref this.LandingGap);

            // On failure the dialog stays open and clickedOK stays false.
            if (this.allFieldsCorrect)
            {
                clickedOK = true;
                this.Close();
            }
        }

        /// <summary>
        /// Cancel and the window's X both leave clickedOK false, but Leave handlers may already
        /// have written parsed values into the public fields, so callers must check clickedOK
        /// before using them.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void rBtnSymbolUser_CheckedChanged(object sender, System.EventArgs e)
        {
            this.cBoxUserBlock.Enabled = this.rBtnSymbolUser.Checked;
        }

        // Leave handlers of the distance text boxes
        private void tBoxLineExtend_Leave(object sender, System.EventArgs e)
        {
            // Each Leave handler ignores the result: on bad input ParseDistance has already
            // selected the text and returned focus to the box.
            this.ParseDistance(this.tBoxLineExtend, ref this.LineExtend);
        }

        private void tBoxTextHeight_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxTextHeight, ref this.TextHeight);
        }

        private void tBoxTextXoffset_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxTextXoffset, ref this.TextXoffset);
        }

        private void tBoxTextYoffset_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxTextYoffset, ref this.TextYoffset);
        }

        private void tBoxTextLineSpacingFactor_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxTextLineSpacingFactor, ref this.TextLineSpacingFactor);
        }

        private void tBoxTextScaleValueFactor_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxTextScaleValueFactor, ref this.TextScaleValueFactor);
        }

        private void tBoxScaleFeature_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxScaleFeature, ref this.ScaleFeature);
        }

        private void tBoxBaseLevel_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxBaseLevel, ref this.BaseLevel);
        }

        private void tBoxLeaderOffset_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxLeaderOffset, ref this.LeaderOffset);
        }

        private void tBoxLeaderLength_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxLeaderLength, ref this.LeaderLength);
        }

        private void tBoxLandingDistance_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxLandingDistance, ref this.LandingDistance);
        }

        private void tBoxLandingGap_Leave(object sender, System.EventArgs e)
        {
            this.ParseDistance(this.tBoxLandingGap, ref this.LandingGap);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The components container is only disposed when Dispose is called explicitly, not
            // from a finalizer.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.tboxName = new System.Windows.Forms.TextBox();
            this.lblScale = new System.Windows.Forms.Label();
            this.tBoxScaleFeature = new System.Windows.Forms.TextBox();
            this.lblBaseLevel = new System.Windows.Forms.Label();
            this.tBoxBaseLevel = new System.Windows.Forms.TextBox();
            this.groupGeneral = new System.Windows.Forms.GroupBox();
            this.lblTextStyle = new System.Windows.Forms.Label();
            this.cBoxTextStyle = new System.Windows.Forms.ComboBox();
            this.lblTextHeight = new System.Windows.Forms.Label();
            this.tBoxTextHeight = new System.Windows.Forms.TextBox();
            this.lblTextColor = new System.Windows.Forms.Label();
            this.cBoxTextColor = new System.Windows.Forms.ComboBox();
            this.lblTextXoffset = new System.Windows.Forms.Label();
            this.tBoxTextXoffset = new System.Windows.Forms.TextBox();
            this.lblTextYoffset = new System.Windows.Forms.Label();
            this.tBoxTextYoffset = new System.Windows.Forms.TextBox();
            this.lblTextLineSpacingFactor = new System.Windows.Forms.Label();
            this.tBoxTextLineSpacingFactor = new System.Windows.Forms.TextBox();
            this.cBoxHasTextBackground = new System.Windows.Forms.CheckBox();
            this.cBoxHasTTFCorrection = new System.Windows.Forms.CheckBox();
            this.groupText = new System.Windows.Forms.GroupBox();
            this.cboxHasLine = new System.Windows.Forms.CheckBox();
            this.lblLineExtend = new System.Windows.Forms.Label();
            this.tBoxLineExtend = new System.Windows.Forms.TextBox();
            this.lblLineColor = new System.Windows.Forms.Label();
            this.cboxLineColor = new System.Windows.Forms.ComboBox();
            this.groupLine = new System.Windows.Forms.GroupBox();
            this.lblPrefix = new System.Windows.Forms.Label();
            this.tboxPrefix = new System.Windows.Forms.TextBox();
            this.lblSuffix = new System.Windows.Forms.Label();
            this.tboxSuffix = new System.Windows.Forms.TextBox();
            this.lblSymbolForPositive = new System.Windows.Forms.Label();
            this.tBoxSymbolForPositive = new System.Windows.Forms.TextBox();
            this.lblSymbolForZero = new System.Windows.Forms.Label();
            this.tBoxSymbolForZero = new System.Windows.Forms.TextBox();
            this.lblDecimalSeparator = new System.Windows.Forms.Label();
            this.tboxDecimalSeparator = new System.Windows.Forms.TextBox();
            this.lblTextScaleValueFactor = new System.Windows.Forms.Label();
            this.tBoxTextScaleValueFactor = new System.Windows.Forms.TextBox();
            this.lblPrecision = new System.Windows.Forms.Label();
            this.cBoxPrecision = new System.Windows.Forms.ComboBox();
            this.lblUnitFormat = new System.Windows.Forms.Label();
            this.cBoxUnitFormat = new System.Windows.Forms.ComboBox();
            this.lblFractionFormat = new System.Windows.Forms.Label();
            this.cBoxFractionFormat = new System.Windows.Forms.ComboBox();
            this.groupValue = new System.Windows.Forms.GroupBox();
            this.rBtnSymbolNone = new System.Windows.Forms.RadioButton();
            this.rBtnSymbolDefault = new System.Windows.Forms.RadioButton();
            this.rBtnSymbolUser = new System.Windows.Forms.RadioButton();
            this.cBoxUserBlock = new System.Windows.Forms.ComboBox();
            this.cBoxIsSymbolHorizMirr = new System.Windows.Forms.CheckBox();
            this.cBoxIsSymbolVericMirr = new System.Windows.Forms.CheckBox();
            this.groupSymbol = new System.Windows.Forms.GroupBox();
            this.cBoxHasLeader = new System.Windows.Forms.CheckBox();
            this.lblLeaderOffset = new System.Windows.Forms.Label();
            this.tBoxLeaderOffset = new System.Windows.Forms.TextBox();
            this.cBoxIsLeaderPerp = new System.Windows.Forms.CheckBox();
            this.cBoxHasLeaderFixLength = new System.Windows.Forms.CheckBox();
            this.lblLeaderLength = new System.Windows.Forms.Label();
            this.tBoxLeaderLength = new System.Windows.Forms.TextBox();
            this.lblLandingDistance = new System.Windows.Forms.Label();
            this.tBoxLandingDistance = new System.Windows.Forms.TextBox();
            this.lblLandingGap = new System.Windows.Forms.Label();
            this.tBoxLandingGap = new System.Windows.Forms.TextBox();
            this.lblLandingAttachement = new System.Windows.Forms.Label();
            this.cboxLandingAttachement = new System.Windows.Forms.ComboBox();
            this.lblLandingVerticalAttachement = new System.Windows.Forms.Label();
            this.cboxLandingVerticalAttachement = new System.Windows.Forms.ComboBox();
            this.groupLeader = new System.Windows.Forms.GroupBox();
            this.rbtnSymOrientFixed = new System.Windows.Forms.RadioButton();
            this.rbtnSymOrientByText = new System.Windows.Forms.RadioButton();
            this.rbtnSymOrientByLeader = new System.Windows.Forms.RadioButton();
            this.groupSymbolOrientation = new System.Windows.Forms.GroupBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupGeneral.SuspendLayout();
            this.groupText.SuspendLayout();
            this.groupLine.SuspendLayout();
            this.groupValue.SuspendLayout();
            this.groupSymbol.SuspendLayout();
            this.groupLeader.SuspendLayout();
            this.groupSymbolOrientation.SuspendLayout();
            this.SuspendLayout();
            // lblName
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(8, 23);
            this.lblName.Name = "lblName";
            this.lblName.Text = "Name";
            // tboxName
            this.tboxName.Location = new System.Drawing.Point(124, 20);
            this.tboxName.Name = "tboxName";
            this.tboxName.Size = new System.Drawing.Size(112, 20);
            this.tboxName.TabIndex = 0;
            // lblScale
            this.lblScale.AutoSize = true;
            this.lblScale.Location = new System.Drawing.Point(8, 49);
            this.lblScale.Name = "lblScale";
            this.lblScale.Text = "Scale";
            // tBoxScaleFeature
            this.tBoxScaleFeature.Location = new System.Drawing.Point(124, 46);
            this.tBoxScaleFeature.Name = "tBoxScaleFeature";
            this.tBoxScaleFeature.Size = new System.Drawing.Size(112, 20);
            this.tBoxScaleFeature.TabIndex = 1;
            this.tBoxScaleFeature.Leave += new System.EventHandler(this.tBoxScaleFeature_Leave);
            // lblBaseLevel
            this.lblBaseLevel.AutoSize = true;
            this.lblBaseLevel.Location = new System.Drawing.Point(8, 75);
            this.lblBaseLevel.Name = "lblBaseLevel";
            this.lblBaseLevel.Text = "Base level";
            // tBoxBaseLevel
            this.tBoxBaseLevel.Location = new System.Drawing.Point(124, 72);
            this.tBoxBaseLevel.Name = "tBoxBaseLevel";
            this.tBoxBaseLevel.Size = new System.Drawing.Size(112, 20);
            this.tBoxBaseLevel.TabIndex = 2;
            this.tBoxBaseLevel.Leave += new System.EventHandler(this.tBoxBaseLevel_Leave);
            // groupGeneral
            this.groupGeneral.Controls.Add(this.lblName);
            this.groupGeneral.Controls.Add(this.tboxName);
            this.groupGeneral.Controls.Add(this.lblScale);
            this.groupGeneral.Controls.Add(this.tBoxScaleFeature);
            this.groupGeneral.Controls.Add(this.lblBaseLevel);
            this.groupGeneral.Controls.Add(this.tBoxBaseLevel);
            this.groupGeneral.Location = new System.Drawing.Point(12, 12);
            this.groupGeneral.Name = "groupGeneral";
            this.groupGeneral.Size = new System.Drawing.Size(246, 102);
            this.groupGeneral.TabIndex = 0;
            this.groupGeneral.TabStop = false;
            this.groupGeneral.Text = "General";
            // lblTextStyle
            this.lblTextStyle.AutoSize = true;
            this.lblTextStyle.Location = new System.Drawing.Point(8, 23);
            this.lblTextStyle.Name = "lblTextStyle";
            this.lblTextStyle.Text = "Style";
            // cBoxTextStyle
            this.cBoxTextStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxTextStyle.Location = new System.Drawing.Point(124, 20);
            this.cBoxTextStyle.Name = "cBoxTextStyle";
            this.cBoxTextStyle.Size = new System.Drawing.Size(112, 21);
            this.cBoxTextStyle.TabIndex = 0;
            // lblTextHeight
            this.lblTextHeight.AutoSize = true;
            this.lblTextHeight.Location = new System.Drawing.Point(8, 49);
            this.lblTextHeight.Name = "lblTextHeight";
            this.lblTextHeight.Text = "Height";
            // tBoxTextHeight
            this.tBoxTextHeight.Location = new System.Drawing.Point(124, 46);
            this.tBoxTextHeight.Name = "tBoxTextHeight";
            this.tBoxTextHeight.Size = new System.Drawing.Size(112, 20);
            this.tBoxTextHeight.TabIndex = 1;
            this.tBoxTextHeight.Leave += new System.EventHandler(this.tBoxTextHeight_Leave);
            // lblTextColor
            this.lblTextColor.AutoSize = true;
            this.lblTextColor.Location = new System.Drawing.Point(8, 75);
            this.lblTextColor.Name = "lblTextColor";
            this.lblTextColor.Text = "Color";
            // cBoxTextColor
            this.cBoxTextColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxTextColor.Location = new System.Drawing.Point(124, 72);
            this.cBoxTextColor.Name = "cBoxTextColor";
            this.cBoxTextColor.Size = new System.Drawing.Size(112, 21);
            this.cBoxTextColor.TabIndex = 2;
            // lblTextXoffset
            this.lblTextXoffset.AutoSize = true;
            this.lblTextXoffset.Location = new System.Drawing.Point(8, 101);
            this.lblTextXoffset.Name = "lblTextXoffset";
            this.lblTextXoffset.Text = "X-offset";
            // tBoxTextXoffset
            this.tBoxTextXoffset.Location = new System.Drawing.Point(124, 98);
            this.tBoxTextXoffset.Name = "tBoxTextXoffset";
            this.tBoxTextXoffset.Size = new System.Drawing.Size(112, 20);
            this.tBoxTextXoffset.TabIndex = 3;
            this.tBoxTextXoffset.Leave += new System.EventHandler(this.tBoxTextXoffset_Leave);
            // lblTextYoffset
            this.lblTextYoffset.AutoSize = true;
            this.lblTextYoffset.Location = new System.Drawing.Point(8, 127);
            this.lblTextYoffset.Name = "lblTextYoffset";
            this.lblTextYoffset.Text = "Y-offset";
            // tBoxTextYoffset
            this.tBoxTextYoffset.Location = new System.Drawing.Point(124, 124);
            this.tBoxTextYoffset.Name = "tBoxTextYoffset";
            this.tBoxTextYoffset.Size = new System.Drawing.Size(112, 20);
            this.tBoxTextYoffset.TabIndex = 4;
            this.tBoxTextYoffset.Leave += new System.EventHandler(this.tBoxTextYoffset_Leave);
            // lblTextLineSpacingFactor
            this.lblTextLineSpacingFactor.AutoSize = true;
            this.lblTextLineSpacingFactor.Location = new System.Drawing.Point(8, 153);
            this.lblTextLineSpacingFactor.Name = "lblTextLineSpacingFactor";
            this.lblTextLineSpacingFactor.Text = "Line spacing factor";
            // tBoxTextLineSpacingFactor
            this.tBoxTextLineSpacingFactor.Location = new System.Drawing.Point(124, 150);
            this.tBoxTextLineSpacingFactor.Name = "tBoxTextLineSpacingFactor";
            this.tBoxTextLineSpacingFactor.Size = new System.Drawing.Size(112, 20);
            this.tBoxTextLineSpacingFactor.TabIndex = 5;
            this.tBoxTextLineSpacingFactor.Leave += new System.EventHandler(this.tBoxTextLineSpacingFactor_Leave);
            // cBoxHasTextBackground
            this.cBoxHasTextBackground.AutoSize = true;
            this.cBoxHasTextBackground.Location = new System.Drawing.Point(8, 177);
            this.cBoxHasTextBackground.Name = "cBoxHasTextBackground";
            this.cBoxHasTextBackground.TabIndex = 6;
            this.cBoxHasTextBackground.Text = "Background mask";
            // cBoxHasTTFCorrection
            this.cBoxHasTTFCorrection.AutoSize = true;
            this.cBoxHasTTFCorrection.Location = new System.Drawing.Point(8, 203);
            this.cBoxHasTTFCorrection.Name = "cBoxHasTTFCorrection";
            this.cBoxHasTTFCorrection.TabIndex = 7;
            this.cBoxHasTTFCorrection.Text = "TrueType font correction";
            // groupText
            this.groupText.Controls.Add(this.lblTextStyle);
            this.groupText.Controls.Add(this.cBoxTextStyle);
            this.groupText.Controls.Add(this.lblTextHeight);
            this.groupText.Controls.Add(this.tBoxTextHeight);
            this.groupText.Controls.Add(this.lblTextColor);
            this.groupText.Controls.Add(this.cBoxTextColor);
            this.groupText.Controls.Add(this.lblTextXoffset);
            this.groupText.Controls.Add(this.tBoxTextXoffset);
            this.groupText.Controls.Add(this.lblTextYoffset);
            this.groupText.Controls.Add(this.tBoxTextYoffset);
            this.groupText.Controls.Add(this.lblTextLineSpacingFactor);
            this.groupText.Controls.Add(this.tBoxTextLineSpacingFactor);
            this.groupText.Controls.Add(this.cBoxHasTextBackground);
            this.groupText.Controls.Add(this.cBoxHasTTFCorrection);
            this.groupText.Location = new System.Drawing.Point(12, 122);
            this.groupText.Name = "groupText";
            this.groupText.Size = new System.Drawing.Size(246, 232);
            this.groupText.TabIndex = 1;
            this.groupText.TabStop = false;
            this.groupText.Text = "Text";
            // cboxHasLine
            this.cboxHasLine.AutoSize = true;
            this.cboxHasLine.Location = new System.Drawing.Point(8, 21);
            this.cboxHasLine.Name = "cboxHasLine";
            this.cboxHasLine.TabIndex = 0;
            this.cboxHasLine.Text = "Draw line";
            // lblLineExtend
            this.lblLineExtend.AutoSize = true;
            this.lblLineExtend.Location = new System.Drawing.Point(8, 49);
            this.lblLineExtend.Name = "lblLineExtend";
            this.lblLineExtend.Text = "Extend";
            // tBoxLineExtend
            this.tBoxLineExtend.Location = new System.Drawing.Point(124, 46);
            this.tBoxLineExtend.Name = "tBoxLineExtend";
            this.tBoxLineExtend.Size = new System.Drawing.Size(112, 20);
            this.tBoxLineExtend.TabIndex = 1;
            this.tBoxLineExtend.Leave += new System.EventHandler(this.tBoxLineExtend_Leave);
            // lblLineColor
            this.lblLineColor.AutoSize = true;
            this.lblLineColor.Location = new System.Drawing.Point(8, 75);
            this.lblLineColor.Name = "lblLineColor";
            this.lblLineColor.Text = "Color";
            // cboxLineColor
            this.cboxLineColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxLineColor.Location = new System.Drawing.Point(124, 72);
            this.cboxLineColor.Name = "cboxLineColor";
            this.cboxLineColor.Size = new System.Drawing.Size(112, 21);
            this.cboxLineColor.TabIndex = 2;
            // groupLine
            this.groupLine.Controls.Add(this.cboxHasLine);
            this.groupLine.Controls.Add(this.lblLineExtend);
            this.groupLine.Controls.Add(this.tBoxLineExtend);
            this.groupLine.Controls.Add(this.lblLineColor);
            this.groupLine.Controls.Add(this.cboxLineColor);
            this.groupLine.Location = new System.Drawing.Point(12, 362);
            this.groupLine.Name = "groupLine";
            this.groupLine.Size = new System.Drawing.Size(246, 102);
            this.groupLine.TabIndex = 2;
            this.groupLine.TabStop = false;
            this.groupLine.Text = "Line";
            // lblPrefix
            this.lblPrefix.AutoSize = true;
            this.lblPrefix.Location = new System.Drawing.Point(8, 23);
            this.lblPrefix.Name = "lblPrefix";
            this.lblPrefix.Text = "Prefix";
            // tboxPrefix
            this.tboxPrefix.Location = new System.Drawing.Point(124, 20);
            this.tboxPrefix.Name = "tboxPrefix";
            this.tboxPrefix.Size = new System.Drawing.Size(112, 20);
            this.tboxPrefix.TabIndex = 0;
            // lblSuffix
            this.lblSuffix.AutoSize = true;
            this.lblSuffix.Location = new System.Drawing.Point(8, 49);
            this.lblSuffix.Name = "lblSuffix";
            this.lblSuffix.Text = "Suffix";
            // tboxSuffix
            this.tboxSuffix.Location = new System.Drawing.Point(124, 46);
            this.tboxSuffix.Name = "tboxSuffix";
            this.tboxSuffix.Size = new System.Drawing.Size(112, 20);
            this.tboxSuffix.TabIndex = 1;
            // lblSymbolForPositive
            this.lblSymbolForPositive.AutoSize = true;
            this.lblSymbolForPositive.Location = new System.Drawing.Point(8, 75);
            this.lblSymbolForPositive.Name = "lblSymbolForPositive";
            this.lblSymbolForPositive.Text = "Symbol for positive";
            // tBoxSymbolForPositive
            this.tBoxSymbolForPositive.Location = new System.Drawing.Point(124, 72);
            this.tBoxSymbolForPositive.Name = "tBoxSymbolForPositive";
            this.tBoxSymbolForPositive.Size = new System.Drawing.Size(112, 20);
            this.tBoxSymbolForPositive.TabIndex = 2;
            // lblSymbolForZero
            this.lblSymbolForZero.AutoSize = true;
            this.lblSymbolForZero.Location = new System.Drawing.Point(8, 101);
            this.lblSymbolForZero.Name = "lblSymbolForZero";
            this.lblSymbolForZero.Text = "Symbol for zero";
            // tBoxSymbolForZero
            this.tBoxSymbolForZero.Location = new System.Drawing.Point(124, 98);
            this.tBoxSymbolForZero.Name = "tBoxSymbolForZero";
            this.tBoxSymbolForZero.Size = new System.Drawing.Size(112, 20);
            this.tBoxSymbolForZero.TabIndex = 3;
            // lblDecimalSeparator
            this.lblDecimalSeparator.AutoSize = true;
            this.lblDecimalSeparator.Location = new System.Drawing.Point(8, 127);
            this.lblDecimalSeparator.Name = "lblDecimalSeparator";
            this.lblDecimalSeparator.Text = "Decimal separator";
            // tboxDecimalSeparator
            this.tboxDecimalSeparator.Location = new System.Drawing.Point(124, 124);
            this.tboxDecimalSeparator.Name = "tboxDecimalSeparator";
            this.tboxDecimalSeparator.Size = new System.Drawing.Size(112, 20);
            this.tboxDecimalSeparator.TabIndex = 4;
            // lblTextScaleValueFactor
            this.lblTextScaleValueFactor.AutoSize = true;
            this.lblTextScaleValueFactor.Location = new System.Drawing.Point(8, 153);
            this.lblTextScaleValueFactor.Name = "lblTextScaleValueFactor";
            this.lblTextScaleValueFactor.Text = "Value scale factor";
            // tBoxTextScaleValueFactor
            this.tBoxTextScaleValueFactor.Location = new System.Drawing.Point(124, 150);
            this.tBoxTextScaleValueFactor.Name = "tBoxTextScaleValueFactor";
            this.tBoxTextScaleValueFactor.Size = new System.Drawing.Size(112, 20);
            this.tBoxTextScaleValueFactor.TabIndex = 5;
            this.tBoxTextScaleValueFactor.Leave += new System.EventHandler(this.tBoxTextScaleValueFactor_Leave);
            // lblPrecision
            this.lblPrecision.AutoSize = true;
            this.lblPrecision.Location = new System.Drawing.Point(8, 179);
            this.lblPrecision.Name = "lblPrecision";
            this.lblPrecision.Text = "Precision";
            // cBoxPrecision
            this.cBoxPrecision.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxPrecision.Items.AddRange(new object[] { "0", "1", "2", "3", "4", "5", "6", "7", "8" });
            this.cBoxPrecision.Location = new System.Drawing.Point(124, 176);
            this.cBoxPrecision.Name = "cBoxPrecision";
            this.cBoxPrecision.Size = new System.Drawing.Size(112, 21);
            this.cBoxPrecision.TabIndex = 6;
            // lblUnitFormat
            this.lblUnitFormat.AutoSize = true;
            this.lblUnitFormat.Location = new System.Drawing.Point(8, 205);
            this.lblUnitFormat.Name = "lblUnitFormat";
            this.lblUnitFormat.Text = "Unit format";
            // cBoxUnitFormat
            this.cBoxUnitFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxUnitFormat.Items.AddRange(new object[] { "Scientific", "Decimal", "Engineering", "Architectural", "Fractional" });
            this.cBoxUnitFormat.Location = new System.Drawing.Point(124, 202);
            this.cBoxUnitFormat.Name = "cBoxUnitFormat";
            this.cBoxUnitFormat.Size = new System.Drawing.Size(112, 21);
            this.cBoxUnitFormat.TabIndex = 7;
            // lblFractionFormat
            this.lblFractionFormat.AutoSize = true;
            this.lblFractionFormat.Location = new System.Drawing.Point(8, 231);
            this.lblFractionFormat.Name = "lblFractionFormat";
            this.lblFractionFormat.Text = "Fraction format";
            // cBoxFractionFormat
            this.cBoxFractionFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxFractionFormat.Items.AddRange(new object[] { "Diagonal", "Horizontal", "Not stacked" });
            this.cBoxFractionFormat.Location = new System.Drawing.Point(124, 228);
            this.cBoxFractionFormat.Name = "cBoxFractionFormat";
            this.cBoxFractionFormat.Size = new System.Drawing.Size(112, 21);
            this.cBoxFractionFormat.TabIndex = 8;
            // groupValue
            this.groupValue.Controls.Add(this.lblPrefix);
            this.groupValue.Controls.Add(this.tboxPrefix);
            this.groupValue.Controls.Add(this.lblSuffix);
            this.groupValue.Controls.Add(this.tboxSuffix);
            this.groupValue.Controls.Add(this.lblSymbolForPositive);
            this.groupValue.Controls.Add(this.tBoxSymbolForPositive);
            this.groupValue.Controls.Add(this.lblSymbolForZero);
            this.groupValue.Controls.Add(this.tBoxSymbolForZero);
            this.groupValue.Controls.Add(this.lblDecimalSeparator);
            this.groupValue.Controls.Add(this.tboxDecimalSeparator);
            this.groupValue.Controls.Add(this.lblTextScaleValueFactor);
            this.groupValue.Controls.Add(this.tBoxTextScaleValueFactor);
            this.groupValue.Controls.Add(this.lblPrecision);
            this.groupValue.Controls.Add(this.cBoxPrecision);
            this.groupValue.Controls.Add(this.lblUnitFormat);
            this.groupValue.Controls.Add(this.cBoxUnitFormat);
            this.groupValue.Controls.Add(this.lblFractionFormat);
            this.groupValue.Controls.Add(this.cBoxFractionFormat);
            this.groupValue.Location = new System.Drawing.Point(270, 12);
            this.groupValue.Name = "groupValue";
            this.groupValue.Size = new System.Drawing.Size(246, 258);
            this.groupValue.TabIndex = 3;
            this.groupValue.TabStop = false;
            this.groupValue.Text = "Value";
            // rBtnSymbolNone
            this.rBtnSymbolNone.AutoSize = true;
            this.rBtnSymbolNone.Location = new System.Drawing.Point(8, 21);
            this.rBtnSymbolNone.Name = "rBtnSymbolNone";
            this.rBtnSymbolNone.TabIndex = 0;
            this.rBtnSymbolNone.Text = "None";
            // rBtnSymbolDefault
            this.rBtnSymbolDefault.AutoSize = true;
            this.rBtnSymbolDefault.Location = new System.Drawing.Point(8, 47);
            this.rBtnSymbolDefault.Name = "rBtnSymbolDefault";
            this.rBtnSymbolDefault.TabIndex = 1;
            this.rBtnSymbolDefault.Text = "Default (triangle)";
            // rBtnSymbolUser
            this.rBtnSymbolUser.AutoSize = true;
            this.rBtnSymbolUser.Location = new System.Drawing.Point(8, 73);
            this.rBtnSymbolUser.Name = "rBtnSymbolUser";
            this.rBtnSymbolUser.TabIndex = 2;
            this.rBtnSymbolUser.Text = "User block";
            this.rBtnSymbolUser.CheckedChanged += new System.EventHandler(this.rBtnSymbolUser_CheckedChanged);
            // cBoxUserBlock
            this.cBoxUserBlock.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxUserBlock.Location = new System.Drawing.Point(124, 72);
            this.cBoxUserBlock.Name = "cBoxUserBlock";
            this.cBoxUserBlock.Size = new System.Drawing.Size(112, 21);
            this.cBoxUserBlock.TabIndex = 3;
            // cBoxIsSymbolHorizMirr
            this.cBoxIsSymbolHorizMirr.AutoSize = true;
            this.cBoxIsSymbolHorizMirr.Location = new System.Drawing.Point(8, 99);
            this.cBoxIsSymbolHorizMirr.Name = "cBoxIsSymbolHorizMirr";
            this.cBoxIsSymbolHorizMirr.TabIndex = 4;
            this.cBoxIsSymbolHorizMirr.Text = "Mirrored horizontally";
            // cBoxIsSymbolVericMirr
            this.cBoxIsSymbolVericMirr.AutoSize = true;
            this.cBoxIsSymbolVericMirr.Location = new System.Drawing.Point(8, 125);
            this.cBoxIsSymbolVericMirr.Name = "cBoxIsSymbolVericMirr";
            this.cBoxIsSymbolVericMirr.TabIndex = 5;
            this.cBoxIsSymbolVericMirr.Text = "Mirrored vertically";
            // groupSymbol
            this.groupSymbol.Controls.Add(this.rBtnSymbolNone);
            this.groupSymbol.Controls.Add(this.rBtnSymbolDefault);
            this.groupSymbol.Controls.Add(this.rBtnSymbolUser);
            this.groupSymbol.Controls.Add(this.cBoxUserBlock);
            this.groupSymbol.Controls.Add(this.cBoxIsSymbolHorizMirr);
            this.groupSymbol.Controls.Add(this.cBoxIsSymbolVericMirr);
            this.groupSymbol.Location = new System.Drawing.Point(270, 278);
            this.groupSymbol.Name = "groupSymbol";
            this.groupSymbol.Size = new System.Drawing.Size(246, 154);
            this.groupSymbol.TabIndex = 4;
            this.groupSymbol.TabStop = false;
            this.groupSymbol.Text = "Symbol";
            // cBoxHasLeader
            this.cBoxHasLeader.AutoSize = true;
            this.cBoxHasLeader.Location = new System.Drawing.Point(8, 21);
            this.cBoxHasLeader.Name = "cBoxHasLeader";
            this.cBoxHasLeader.TabIndex = 0;
            this.cBoxHasLeader.Text = "Draw leader";
            // lblLeaderOffset
            this.lblLeaderOffset.AutoSize = true;
            this.lblLeaderOffset.Location = new System.Drawing.Point(8, 49);
            this.lblLeaderOffset.Name = "lblLeaderOffset";
            this.lblLeaderOffset.Text = "Offset";
            // tBoxLeaderOffset
            this.tBoxLeaderOffset.Location = new System.Drawing.Point(124, 46);
            this.tBoxLeaderOffset.Name = "tBoxLeaderOffset";
            this.tBoxLeaderOffset.Size = new System.Drawing.Size(112, 20);
            this.tBoxLeaderOffset.TabIndex = 1;
            this.tBoxLeaderOffset.Leave += new System.EventHandler(this.tBoxLeaderOffset_Leave);
            // cBoxIsLeaderPerp
            this.cBoxIsLeaderPerp.AutoSize = true;
            this.cBoxIsLeaderPerp.Location = new System.Drawing.Point(8, 73);
            this.cBoxIsLeaderPerp.Name = "cBoxIsLeaderPerp";
            this.cBoxIsLeaderPerp.TabIndex = 2;
            this.cBoxIsLeaderPerp.Text = "Perpendicular";
            // cBoxHasLeaderFixLength
            this.cBoxHasLeaderFixLength.AutoSize = true;
            this.cBoxHasLeaderFixLength.Location = new System.Drawing.Point(8, 99);
            this.cBoxHasLeaderFixLength.Name = "cBoxHasLeaderFixLength";
            this.cBoxHasLeaderFixLength.TabIndex = 3;
            this.cBoxHasLeaderFixLength.Text = "Fixed length";
            // lblLeaderLength
            this.lblLeaderLength.AutoSize = true;
            this.lblLeaderLength.Location = new System.Drawing.Point(8, 127);
            this.lblLeaderLength.Name = "lblLeaderLength";
            this.lblLeaderLength.Text = "Length";
            // tBoxLeaderLength
            this.tBoxLeaderLength.Location = new System.Drawing.Point(124, 124);
            this.tBoxLeaderLength.Name = "tBoxLeaderLength";
            this.tBoxLeaderLength.Size = new System.Drawing.Size(112, 20);
            this.tBoxLeaderLength.TabIndex = 4;
            this.tBoxLeaderLength.Leave += new System.EventHandler(this.tBoxLeaderLength_Leave);
            // lblLandingDistance
            this.lblLandingDistance.AutoSize = true;
            this.lblLandingDistance.Location = new System.Drawing.Point(8, 153);
            this.lblLandingDistance.Name = "lblLandingDistance";
            this.lblLandingDistance.Text = "Landing distance";
            // tBoxLandingDistance
            this.tBoxLandingDistance.Location = new System.Drawing.Point(124, 150);
            this.tBoxLandingDistance.Name = "tBoxLandingDistance";
            this.tBoxLandingDistance.Size = new System.Drawing.Size(112, 20);
            this.tBoxLandingDistance.TabIndex = 5;
            this.tBoxLandingDistance.Leave += new System.EventHandler(this.tBoxLandingDistance_Leave);
            // lblLandingGap
            this.lblLandingGap.AutoSize = true;
            this.lblLandingGap.Location = new System.Drawing.Point(8, 179);
            this.lblLandingGap.Name = "lblLandingGap";
            this.lblLandingGap.Text = "Landing gap";
            // tBoxLandingGap
            this.tBoxLandingGap.Location = new System.Drawing.Point(124, 176);
            this.tBoxLandingGap.Name = "tBoxLandingGap";
            this.tBoxLandingGap.Size = new System.Drawing.Size(112, 20);
            this.tBoxLandingGap.TabIndex = 6;
            this.tBoxLandingGap.Leave += new System.EventHandler(this.tBoxLandingGap_Leave);
            // lblLandingAttachement
            this.lblLandingAttachement.AutoSize = true;
            this.lblLandingAttachement.Location = new System.Drawing.Point(8, 205);
            this.lblLandingAttachement.Name = "lblLandingAttachement";
            this.lblLandingAttachement.Text = "Attachment";
            // cboxLandingAttachement
            this.cboxLandingAttachement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxLandingAttachement.Items.AddRange(new object[] { "Text start", "Text end" });
            this.cboxLandingAttachement.Location = new System.Drawing.Point(124, 202);
            this.cboxLandingAttachement.Name = "cboxLandingAttachement";
            this.cboxLandingAttachement.Size = new System.Drawing.Size(112, 21);
            this.cboxLandingAttachement.TabIndex = 7;
            // lblLandingVerticalAttachement
            this.lblLandingVerticalAttachement.AutoSize = true;
            this.lblLandingVerticalAttachement.Location = new System.Drawing.Point(8, 231);
            this.lblLandingVerticalAttachement.Name = "lblLandingVerticalAttachement";
            this.lblLandingVerticalAttachement.Text = "Vertical attachment";
            // cboxLandingVerticalAttachement
            this.cboxLandingVerticalAttachement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxLandingVerticalAttachement.Items.AddRange(new object[] { "Bottom line", "Top line" });
            this.cboxLandingVerticalAttachement.Location = new System.Drawing.Point(124, 228);
            this.cboxLandingVerticalAttachement.Name = "cboxLandingVerticalAttachement";
            this.cboxLandingVerticalAttachement.Size = new System.Drawing.Size(112, 21);
            this.cboxLandingVerticalAttachement.TabIndex = 8;
            // groupLeader
            this.groupLeader.Controls.Add(this.cBoxHasLeader);
            this.groupLeader.Controls.Add(this.lblLeaderOffset);
            this.groupLeader.Controls.Add(this.tBoxLeaderOffset);
            this.groupLeader.Controls.Add(this.cBoxIsLeaderPerp);
            this.groupLeader.Controls.Add(this.cBoxHasLeaderFixLength);
            this.groupLeader.Controls.Add(this.lblLeaderLength);
            this.groupLeader.Controls.Add(this.tBoxLeaderLength);
            this.groupLeader.Controls.Add(this.lblLandingDistance);
            this.groupLeader.Controls.Add(this.tBoxLandingDistance);
            this.groupLeader.Controls.Add(this.lblLandingGap);
            this.groupLeader.Controls.Add(this.tBoxLandingGap);
            this.groupLeader.Controls.Add(this.lblLandingAttachement);
            this.groupLeader.Controls.Add(this.cboxLandingAttachement);
            this.groupLeader.Controls.Add(this.lblLandingVerticalAttachement);
            this.groupLeader.Controls.Add(this.cboxLandingVerticalAttachement);
            this.groupLeader.Location = new System.Drawing.Point(528, 12);
            this.groupLeader.Name = "groupLeader";
            this.groupLeader.Size = new System.Drawing.Size(246, 258);
            this.groupLeader.TabIndex = 5;
            this.groupLeader.TabStop = false;
            this.groupLeader.Text = "Leader";
            // rbtnSymOrientFixed
            this.rbtnSymOrientFixed.AutoSize = true;
            this.rbtnSymOrientFixed.Location = new System.Drawing.Point(8, 21);
            this.rbtnSymOrientFixed.Name = "rbtnSymOrientFixed";
            this.rbtnSymOrientFixed.TabIndex = 0;
            this.rbtnSymOrientFixed.Text = "Fixed";
            // rbtnSymOrientByText
            this.rbtnSymOrientByText.AutoSize = true;
            this.rbtnSymOrientByText.Location = new System.Drawing.Point(8, 47);
            this.rbtnSymOrientByText.Name = "rbtnSymOrientByText";
            this.rbtnSymOrientByText.TabIndex = 1;
            this.rbtnSymOrientByText.Text = "By text";
            // rbtnSymOrientByLeader
            this.rbtnSymOrientByLeader.AutoSize = true;
            this.rbtnSymOrientByLeader.Location = new System.Drawing.Point(8, 73);
            this.rbtnSymOrientByLeader.Name = "rbtnSymOrientByLeader";
            this.rbtnSymOrientByLeader.TabIndex = 2;
            this.rbtnSymOrientByLeader.Text = "By leader";
            // groupSymbolOrientation
            this.groupSymbolOrientation.Controls.Add(this.rbtnSymOrientFixed);
            this.groupSymbolOrientation.Controls.Add(this.rbtnSymOrientByText);
            this.groupSymbolOrientation.Controls.Add(this.rbtnSymOrientByLeader);
            this.groupSymbolOrientation.Location = new System.Drawing.Point(528, 278);
            this.groupSymbolOrientation.Name = "groupSymbolOrientation";
            this.groupSymbolOrientation.Size = new System.Drawing.Size(246, 102);
            this.groupSymbolOrientation.TabIndex = 6;
            this.groupSymbolOrientation.TabStop = false;
            this.groupSymbolOrientation.Text = "Symbol orientation";
            // btnOK
            this.btnOK.Location = new System.Drawing.Point(618, 474);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // btnCancel
            this.btnCancel.Location = new System.Drawing.Point(699, 474);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // RLPropertiesWindow
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(786, 509);
            this.Controls.Add(this.groupGeneral);
            this.Controls.Add(this.groupText);
            this.Controls.Add(this.groupLine);
            this.Controls.Add(this.groupValue);
            this.Controls.Add(this.groupSymbol);
            this.Controls.Add(this.groupLeader);
            this.Controls.Add(this.groupSymbolOrientation);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RLPropertiesWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "LevelSet Properties";
            this.Load += new System.EventHandler(this.RLPropertiesWindow_Load);
            this.groupGeneral.ResumeLayout(false);
            this.groupGeneral.PerformLayout();
            this.groupText.ResumeLayout(false);
            this.groupText.PerformLayout();
            this.groupLine.ResumeLayout(false);
            this.groupLine.PerformLayout();
            this.groupValue.ResumeLayout(false);
            this.groupValue.PerformLayout();
            this.groupSymbol.ResumeLayout(false);
            this.groupSymbol.PerformLayout();
            this.groupLeader.ResumeLayout(false);
            this.groupLeader.PerformLayout();
            this.groupSymbolOrientation.ResumeLayout(false);
            this.groupSymbolOrientation.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
