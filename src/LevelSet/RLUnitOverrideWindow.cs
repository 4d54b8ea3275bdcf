/*
 * Shows a dialog where one level's text content, text offsets, symbol mirroring and leader length
 * can each be overridden instead of using the global values. The form's Load handler reads the
 * public value fields and checkboxes, so they must be set before the form is shown. On load, the
 * values are formatted as distances in the active drawing's units, and each editor is enabled only
 * when its override box is checked. Leaving a distance box parses the text back into its field; a
 * failed parse clears a shared flag, and while it is clear OK does not close the form. Unchecking
 * an override restores the matching global value. The static clickedOK tells whether OK or another
 * way of closing ended the dialog.
 */
namespace RelativeLevelNew
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
    using AcCmEditor = Autodesk.AutoCAD.EditorInput.Editor;
    using AcDb = Autodesk.AutoCAD.DatabaseServices;
    using ADSK = Autodesk.AutoCAD.Runtime.Converter;

    // dialog for overriding the text, symbol and leader settings of a single level
    public class RLUnitOverrideWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Per-level text X offset in drawing units. The Leave handler sets it when the box parses,
        /// and it is reset to GlobalTextXposition when the override box is unchecked.
        /// </summary>
        public double TextXposition = 0.0;
        /// <summary>
        /// Per-level text Y offset, kept in step with its text box the same way as TextXposition.
        /// </summary>
        public double TextYposition = 0.0;
        /// <summary>
        /// Global horizontal mirroring, shown in the combo when its override is unchecked (true
        /// selects index 1 "Yes", false index 0 "No").
        /// </summary>
        public bool GlobalIsSymbolHorizontallyMirrored;
        /// <summary>
        /// Global vertical mirroring, applied to the vertical combo with the same true-to-"Yes"
        /// index mapping.
        /// </summary>
        public bool GlobalIsSymbolVerticallyMirrored;
        /// <summary>
        /// Per-level leader length. The Leave handler sets it from the box, and it is copied from
        /// GloballLeaderLength when the leader override is unchecked.
        /// </summary>
        public double LeaderLength = 0.0;
        /// <summary>
        /// Global leader length that is put back into LeaderLength and its box when the leader
        /// override is cleared.
        /// </summary>
        public double GloballLeaderLength;

        /// <summary>
        /// The global text x position.
        /// </summary>
        public double GlobalTextXposition = 0.0;

        /// <summary>
        /// The global text y position.
        /// </summary>
        public double GlobalTextYposition = 0.0;

        /// <summary>
        ///   The levelid.
        /// </summary>
        public int LevelId = 0;

        /// <summary>
        /// The label 1.
        /// </summary>
        private Label label1;

        /// <summary>
        /// The label 2.
        /// </summary>
        private Label label2;

        /// <summary>
        /// The c box is text x override.
        /// </summary>
        public CheckBox cBoxIsTextXoverride;

        /// <summary>
        /// The c box is text y override.
        /// </summary>
        public CheckBox cBoxIsTextYoverride;

        /// <summary>
        /// The t box text x position.
        /// </summary>
        private TextBox tBoxTextXposition;

        /// <summary>
        /// The t box text y position.
        /// </summary>
        private TextBox tBoxTextYposition;

        /// <summary>
        /// The btn ok.
        /// </summary>
        private Button btnOK;

        /// <summary>
        /// The allFieldsCorrect boolean.
        /// </summary>
        private bool allFieldsCorrect = true;

        /// <summary>
        /// The label 3.
        /// </summary>
        private Label label3;

        /// <summary>
        /// The t box text override.
        /// </summary>
        public TextBox tBoxTextOverride;

        /// <summary>
        /// The btn edit text.
        /// </summary>
        private Button btnEditText;

        /// <summary>
        /// The label 4.
        /// </summary>
        private Label label4;

        /// <summary>
        /// The combo is symbol horiz mirrored.
        /// </summary>
        public ComboBox comboIsSymbolHorizMirrored;

        /// <summary>
        /// The c box is symbol horiz mirrored override.
        /// </summary>
        public CheckBox cBoxIsSymbolHorizMirroredOverride;

        /// <summary>
        /// The label 5.
        /// </summary>
        private Label label5;

        /// <summary>
        /// The combo is symbol vertic mirrored.
        /// </summary>
        public ComboBox comboIsSymbolVerticMirrored;

        /// <summary>
        /// The c box is symbol vertic mirrored override.
        /// </summary>
        public CheckBox cBoxIsSymbolVerticMirroredOverride;

        /// <summary>
        /// The btn cancel.
        /// </summary>
        private Button btnCancel;

        /// <summary>
        /// The group box 1.
        /// </summary>
        private GroupBox groupBox1;

        /// <summary>
        /// The group box 2.
        /// </summary>
        private GroupBox groupBox2;

        /// <summary>
        /// The group box 3.
        /// </summary>
        private GroupBox groupBox3;

        /// <summary>
        /// The c box is leader length override.
        /// </summary>
        public CheckBox cBoxIsLeaderLengthOverride;

        /// <summary>
        /// The label 6.
        /// </summary>
        private Label label6;

        /// <summary>
        /// The t box leader length.
        /// </summary>
        public TextBox tBoxLeaderLength;

        /// <summary>
        /// required designer variable.
        /// </summary>
        private IContainer components = null;

        public RLUnitOverrideWindow()
        {
            // Builds the controls and hooks every event handler, including Overrides_Load, which
            // fills the boxes from the public fields.
            InitializeComponent();
        }

        // this boolean discriminates between the user clicking OK
        // or simply closing the window (using the upper right corner 'X')
        public static bool clickedOK = false;

        /// <summary>
        /// The overrides_ load.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Overrides_Load(object sender, System.EventArgs e)
        {
            // clickedOK is static, so it is shared by every instance; it must be reset here so a
            // previous OK does not carry over into this showing.
            clickedOK = false;
            // Appends the level id to the designer title "Level Override", for example "Level
            // Override (levelID= 7 )".
            this.Text = this.Text + " (levelID= " + this.LevelId.ToString() + " )";

            // Text x-pos
            this.tBoxTextXposition.Text = this.GetStringFromDistance(this.TextXposition);

            // Text y-pos
            this.tBoxTextYposition.Text = this.GetStringFromDistance(this.TextYposition);

            // Distances are stored as doubles and only converted to text here, so the boxes show
            // the drawing's current unit format and precision.
            this.tBoxLeaderLength.Text = this.GetStringFromDistance(this.LeaderLength);
            
            // Editors start disabled unless their override box was checked beforehand, so a
            // non-overridden value stays at what the fields hold.
            this.tBoxTextXposition.Enabled = this.cBoxIsTextXoverride.Checked;
            this.tBoxTextYposition.Enabled = this.cBoxIsTextYoverride.Checked;

            // Symbol mirroring
            this.comboIsSymbolHorizMirrored.Enabled = this.cBoxIsSymbolHorizMirroredOverride.Checked;
            // The combos have no index set here; their selection comes from whatever was assigned
            // to them before loading.
            this.comboIsSymbolVerticMirrored.Enabled = this.cBoxIsSymbolVerticMirroredOverride.Checked;

            // Leader lenght
            this.tBoxLeaderLength.Enabled = this.cBoxIsLeaderLengthOverride.Checked;
        }

        /// <summary>
        /// The get string from distance.
        /// </summary>
        /// <param name="_distance">
        /// The _distance.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetStringFromDistance(double _distance)
        {
            // Formatting depends on the active document's database, so a document must be open
            // while the dialog runs.
            AcDb.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            // DIMZIN is changed only for this conversion; the saved value is written back right
            // after formatting so the drawing's setting is left as it was.
            int tmpDimZ = db.Dimzin;
            db.Dimzin = 1;
            // LUPREC is the drawing's linear-units precision, and it sets how many decimals the
            // returned string has.
            int prec = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Luprec;
            int tmpLU = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Lunits;

            // DistanceUnitFormat.Current formats with the drawing's current LUNITS setting, using
            // the precision read above.
            string ss = ADSK.DistanceToString(_distance, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current, prec);

            db.Dimzin = tmpDimZ;
            return ss;
        }

        // OK button clicked
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // The flag is set by whichever Leave handler ran last, so OK does nothing while the
            // most recently left field is invalid.
            if (this.allFieldsCorrect)
            {
                // Set before Close so the caller can tell an OK close apart from Cancel or the
                // title-bar close box, which both leave it false.
                clickedOK = true;
                this.Close();
            }
        }

        /// <summary>
        /// The t box text x position_ leave.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void tBoxTextXposition_Leave(object sender, System.EventArgs e)
        {
            // StringToDistance throws on text it cannot parse, which is what drives the invalid
            // branch below.
            try
            {
                this.TextXposition = ADSK.StringToDistance(this.tBoxTextXposition.Text, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current);
                // Writing the parsed value back normalizes the box to the drawing's format and
                // precision, so the text always matches the stored number.
                this.tBoxTextXposition.Text = this.GetStringFromDistance(this.TextXposition);
                this.allFieldsCorrect = true;
            }
            catch
            {
                // On a parse failure the field keeps its previous number; the text is selected and
                // focus is returned so the user can retype it at once.
                this.tBoxTextXposition.Select(0, this.tBoxTextXposition.Text.Length);
                this.tBoxTextXposition.Focus();
                // Blocks OK until this field, or another validated field, is left with a valid
                // entry.
                this.allFieldsCorrect = false;
            }
        }

        /// <summary>
        /// The t box text y position_ leave.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void tBoxTextYposition_Leave(object sender, System.EventArgs e)
        {
            try
            {
                // Same parse, normalize and reject sequence as the X offset, applied to the Y
                // offset.
                this.TextYposition = ADSK.StringToDistance(this.tBoxTextYposition.Text, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current);
                this.tBoxTextYposition.Text = this.GetStringFromDistance(this.TextYposition);
                this.allFieldsCorrect = true;
            }
            catch
            {
                // Reselects the rejected text and holds focus in the Y box; TextYposition keeps
                // its last valid value.
                this.tBoxTextYposition.Select(0, this.tBoxTextYposition.Text.Length);
                this.tBoxTextYposition.Focus();
                this.allFieldsCorrect = false;
            }
        }

        /// <summary>
        /// The c box is text x override_ checked changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void cBoxIsTextXoverride_CheckedChanged(object sender, System.EventArgs e)
        {
            // When the override is switched off, both the box and the field fall back to the
            // global X offset; when it is switched on, the current value stays and only becomes
            // editable.
            if (!this.cBoxIsTextXoverride.Checked)
            {
                this.tBoxTextXposition.Text = this.GetStringFromDistance(this.GlobalTextXposition);
                this.TextXposition = this.GlobalTextXposition;
            }

            // Also runs when the checkbox is set before the form loads, so the enabled state
            // follows the checkbox from the start.
            this.tBoxTextXposition.Enabled = this.cBoxIsTextXoverride.Checked;
        }

        /// <summary>
        /// The c box is text y override_ checked changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void cBoxIsTextYoverride_CheckedChanged(object sender, System.EventArgs e)
        {
            // Mirrors the X handler: clearing the override copies GlobalTextYposition into the box
            // and the field.
            if (!this.cBoxIsTextYoverride.Checked)
            {
                this.tBoxTextYposition.Text = this.GetStringFromDistance(this.GlobalTextYposition);
                this.TextYposition = this.GlobalTextYposition;
            }

            this.tBoxTextYposition.Enabled = this.cBoxIsTextYoverride.Checked;
        }

        /// <summary>
        /// The t box text override_ leave.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void tBoxTextOverride_Leave(object sender, System.EventArgs e)
        {
            // An empty override text is rejected; any non-empty text is accepted as is, with no
            // distance parsing.
            if (this.tBoxTextOverride.Text == "")
            {
                this.tBoxTextOverride.Select(0, this.tBoxTextYposition.Text.Length);
                this.tBoxTextOverride.Focus();
                // An empty text override blocks OK in the same way as an unparseable distance.
                this.allFieldsCorrect = false;
            }
            else
            {
                // Clears a failure that an earlier field may have set, because all fields share
                // one flag.
                this.allFieldsCorrect = true;
            }
        }

        /// <summary>
        /// The btn edit text_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnEditText_Click(object sender, System.EventArgs e)
        {
            // A fresh editor is created on each click and disposed in both branches below, so no
            // editor outlives this handler.
            Form_TextEditor textEditor = new Form_TextEditor();

            if (textEditor == null || textEditor.IsDisposed)
            {
                textEditor = new Form_TextEditor();
            }

            string s = null;

            s = this.tBoxTextOverride.Text;
            // Override text holds paragraph breaks as the MText code \P, so "A\PB" is opened in
            // the editor as two lines, A and B.
            s = s.Replace("\\P", Environment.NewLine);
            textEditor.tBoxEditText.Text = s;
            // Shows the editor modally inside AutoCAD with no owner and no saved size or position,
            // so this handler waits until the editor closes.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, textEditor, false);
            // The editor reports OK through its own static clickedOK; on any other close the text
            // box is left unchanged.
            if (!Form_TextEditor.clickedOK)
            {
                textEditor.Dispose();
            }
            else
            {
                s = textEditor.tBoxEditText.Text;
                // Converts CRLF line breaks back to \P so the stored text keeps MText paragraph
                // codes; this matches Environment.NewLine on Windows, so the round trip gives back
                // the original form.
                s = s.Replace("\r\n", "\\P");
                this.tBoxTextOverride.Text = s;
                // The editor is disposed only after its text has been copied, because reading
                // tBoxEditText after disposal would not be valid.
                textEditor.Dispose();
            }
        }

        /// <summary>
        /// The c box horiz mirrored override_ checked changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void cBoxIsSymbolHorizMirroredOverride_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!this.cBoxIsSymbolHorizMirroredOverride.Checked)
            {
                // Clearing the override shows the global mirroring in the combo; checking it keeps
                // the current selection and makes it editable.
                this.comboIsSymbolHorizMirrored.SelectedIndex = this.GlobalIsSymbolHorizontallyMirrored == true ? 1 : 0;
            }

            // The combo is a DropDownList limited to "No" and "Yes", so when enabled its index is
            // always 0 or 1 once a value has been selected.
            this.comboIsSymbolHorizMirrored.Enabled = this.cBoxIsSymbolHorizMirroredOverride.Checked;
        }

        /// <summary>
        /// The combo is symbol horiz mirrored_ selected index changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void comboIsSymbolHorizMirrored_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The c box is symbol vertic mirrored override_ checked changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void cBoxIsSymbolVerticMirroredOverride_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!this.cBoxIsSymbolVerticMirroredOverride.Checked)
            {
                // Vertical counterpart of the horizontal reset; it uses
                // GlobalIsSymbolVerticallyMirrored with the same index mapping.
                this.comboIsSymbolVerticMirrored.SelectedIndex = this.GlobalIsSymbolVerticallyMirrored == true ? 1 : 0;
            }

            this.comboIsSymbolVerticMirrored.Enabled = this.cBoxIsSymbolVerticMirroredOverride.Checked;
        }

        /// <summary>
        /// The btn cancel_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without setting clickedOK, so it stays false from Load and the caller can
            // treat the dialog as cancelled.
            this.Close();
        }

        /// <summary>
        /// The c box is leader length override_ checked changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void cBoxIsLeaderLengthOverride_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!this.cBoxIsLeaderLengthOverride.Checked)
            {
                // Unchecking restores the global leader length to both the box and LeaderLength,
                // so after a close the field matches what was displayed.
                this.tBoxLeaderLength.Text = this.GetStringFromDistance(this.GloballLeaderLength);
                this.LeaderLength = this.GloballLeaderLength;
            }

            // The leader box is editable only while its override is checked, as with the text
            // offsets.
            this.tBoxLeaderLength.Enabled = this.cBoxIsLeaderLengthOverride.Checked;
        }

        /// <summary>
        /// The t box leader length_ leave.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void tBoxLeaderLength_Leave(object sender, System.EventArgs e)
        {
            try
            {
                // Leader length is parsed with the same current-units distance parser as the text
                // offsets.
                this.LeaderLength = ADSK.StringToDistance(this.tBoxLeaderLength.Text, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current);
                this.tBoxLeaderLength.Text = this.GetStringFromDistance(this.LeaderLength);
                // A valid length clears the shared flag, even if another field was invalid before.
                this.allFieldsCorrect = true;
            }
            catch
            {
                // Rejects the entry by selecting it and keeping focus here; LeaderLength keeps its
                // previous value.
                this.tBoxLeaderLength.Select(0, this.tBoxLeaderLength.Text.Length);
                this.tBoxLeaderLength.Focus();
                this.allFieldsCorrect = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The components container is only disposed during explicit disposal, not during
            // finalization.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            // Base disposal releases the form's window and its child controls.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tBoxTextXposition = new System.Windows.Forms.TextBox();
            this.tBoxTextYposition = new System.Windows.Forms.TextBox();
            this.cBoxIsTextXoverride = new System.Windows.Forms.CheckBox();
            this.cBoxIsTextYoverride = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.tBoxTextOverride = new System.Windows.Forms.TextBox();
            this.btnEditText = new System.Windows.Forms.Button();
            this.comboIsSymbolHorizMirrored = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cBoxIsSymbolHorizMirroredOverride = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboIsSymbolVerticMirrored = new System.Windows.Forms.ComboBox();
            this.cBoxIsSymbolVerticMirroredOverride = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cBoxIsLeaderLengthOverride = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tBoxLeaderLength = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Text X-offset";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 76);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Text Y-offeset";
            // 
            // tBoxTextXposition
            // 
            this.tBoxTextXposition.Location = new System.Drawing.Point(89, 47);
            this.tBoxTextXposition.Name = "tBoxTextXposition";
            this.tBoxTextXposition.Size = new System.Drawing.Size(100, 20);
            this.tBoxTextXposition.TabIndex = 2;
            this.tBoxTextXposition.Leave += new System.EventHandler(this.tBoxTextXposition_Leave);
            // 
            // tBoxTextYposition
            // 
            this.tBoxTextYposition.Location = new System.Drawing.Point(89, 73);
            this.tBoxTextYposition.Name = "tBoxTextYposition";
            this.tBoxTextYposition.Size = new System.Drawing.Size(100, 20);
            this.tBoxTextYposition.TabIndex = 3;
            this.tBoxTextYposition.Leave += new System.EventHandler(this.tBoxTextYposition_Leave);
            // 
            // cBoxIsTextXoverride
            // 
            this.cBoxIsTextXoverride.AutoSize = true;
            this.cBoxIsTextXoverride.Location = new System.Drawing.Point(199, 49);
            this.cBoxIsTextXoverride.Name = "cBoxIsTextXoverride";
            this.cBoxIsTextXoverride.Size = new System.Drawing.Size(15, 14);
            this.cBoxIsTextXoverride.TabIndex = 4;
            this.cBoxIsTextXoverride.UseVisualStyleBackColor = true;
            this.cBoxIsTextXoverride.CheckedChanged += new System.EventHandler(this.cBoxIsTextXoverride_CheckedChanged);
            // 
            // cBoxIsTextYoverride
            // 
            this.cBoxIsTextYoverride.AutoSize = true;
            this.cBoxIsTextYoverride.Location = new System.Drawing.Point(199, 75);
            this.cBoxIsTextYoverride.Name = "cBoxIsTextYoverride";
            this.cBoxIsTextYoverride.Size = new System.Drawing.Size(15, 14);
            this.cBoxIsTextYoverride.TabIndex = 5;
            this.cBoxIsTextYoverride.UseVisualStyleBackColor = true;
            this.cBoxIsTextYoverride.CheckedChanged += new System.EventHandler(this.cBoxIsTextYoverride_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(30, 298);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 26);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Text Override";
            // 
            // tBoxTextOverride
            // 
            this.tBoxTextOverride.Location = new System.Drawing.Point(89, 23);
            this.tBoxTextOverride.Name = "tBoxTextOverride";
            this.tBoxTextOverride.Size = new System.Drawing.Size(100, 20);
            this.tBoxTextOverride.TabIndex = 8;
            this.tBoxTextOverride.Leave += new System.EventHandler(this.tBoxTextOverride_Leave);
            // 
            // btnEditText
            // 
            this.btnEditText.Location = new System.Drawing.Point(189, 23);
            this.btnEditText.Name = "btnEditText";
            this.btnEditText.Size = new System.Drawing.Size(25, 20);
            this.btnEditText.TabIndex = 9;
            this.btnEditText.Text = "...";
            this.btnEditText.UseVisualStyleBackColor = true;
            this.btnEditText.Click += new System.EventHandler(this.btnEditText_Click);
            // 
            // comboIsSymbolHorizMirrored
            // 
            this.comboIsSymbolHorizMirrored.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboIsSymbolHorizMirrored.FormattingEnabled = true;
            this.comboIsSymbolHorizMirrored.Items.AddRange(new object[] {
            "No",
            "Yes"});
            this.comboIsSymbolHorizMirrored.Location = new System.Drawing.Point(126, 23);
            this.comboIsSymbolHorizMirrored.Name = "comboIsSymbolHorizMirrored";
            this.comboIsSymbolHorizMirrored.Size = new System.Drawing.Size(60, 21);
            this.comboIsSymbolHorizMirrored.TabIndex = 10;
            this.comboIsSymbolHorizMirrored.SelectedIndexChanged += new System.EventHandler(this.comboIsSymbolHorizMirrored_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 26);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(102, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Horizontally Mirrored";
            // 
            // cBoxIsSymbolHorizMirroredOverride
            // 
            this.cBoxIsSymbolHorizMirroredOverride.AutoSize = true;
            this.cBoxIsSymbolHorizMirroredOverride.Location = new System.Drawing.Point(196, 26);
            this.cBoxIsSymbolHorizMirroredOverride.Name = "cBoxIsSymbolHorizMirroredOverride";
            this.cBoxIsSymbolHorizMirroredOverride.Size = new System.Drawing.Size(15, 14);
            this.cBoxIsSymbolHorizMirroredOverride.TabIndex = 12;
            this.cBoxIsSymbolHorizMirroredOverride.UseVisualStyleBackColor = true;
            this.cBoxIsSymbolHorizMirroredOverride.CheckedChanged += new System.EventHandler(this.cBoxIsSymbolHorizMirroredOverride_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 57);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(90, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Vertically Mirrored";
            // 
            // comboIsSymbolVerticMirrored
            // 
            this.comboIsSymbolVerticMirrored.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboIsSymbolVerticMirrored.FormattingEnabled = true;
            this.comboIsSymbolVerticMirrored.Items.AddRange(new object[] {
            "No",
            "Yes"});
            this.comboIsSymbolVerticMirrored.Location = new System.Drawing.Point(126, 54);
            this.comboIsSymbolVerticMirrored.Name = "comboIsSymbolVerticMirrored";
            this.comboIsSymbolVerticMirrored.Size = new System.Drawing.Size(60, 21);
            this.comboIsSymbolVerticMirrored.TabIndex = 14;
            // 
            // cBoxIsSymbolVerticMirroredOverride
            // 
            this.cBoxIsSymbolVerticMirroredOverride.AutoSize = true;
            this.cBoxIsSymbolVerticMirroredOverride.Location = new System.Drawing.Point(196, 57);
            this.cBoxIsSymbolVerticMirroredOverride.Name = "cBoxIsSymbolVerticMirroredOverride";
            this.cBoxIsSymbolVerticMirroredOverride.Size = new System.Drawing.Size(15, 14);
            this.cBoxIsSymbolVerticMirroredOverride.TabIndex = 15;
            this.cBoxIsSymbolVerticMirroredOverride.UseVisualStyleBackColor = true;
            this.cBoxIsSymbolVerticMirroredOverride.CheckedChanged += new System.EventHandler(this.cBoxIsSymbolVerticMirroredOverride_CheckedChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(138, 298);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tBoxTextXposition);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tBoxTextYposition);
            this.groupBox1.Controls.Add(this.cBoxIsTextXoverride);
            this.groupBox1.Controls.Add(this.cBoxIsTextYoverride);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tBoxTextOverride);
            this.groupBox1.Controls.Add(this.btnEditText);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(223, 108);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Text";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.comboIsSymbolHorizMirrored);
            this.groupBox2.Controls.Add(this.cBoxIsSymbolHorizMirroredOverride);
            this.groupBox2.Controls.Add(this.cBoxIsSymbolVerticMirroredOverride);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.comboIsSymbolVerticMirrored);
            this.groupBox2.Location = new System.Drawing.Point(12, 139);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(223, 88);
            this.groupBox2.TabIndex = 18;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Symbol";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cBoxIsLeaderLengthOverride);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.tBoxLeaderLength);
            this.groupBox3.Location = new System.Drawing.Point(13, 241);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(221, 51);
            this.groupBox3.TabIndex = 19;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Leader";
            // 
            // cBoxIsLeaderLengthOverride
            // 
            this.cBoxIsLeaderLengthOverride.AutoSize = true;
            this.cBoxIsLeaderLengthOverride.Location = new System.Drawing.Point(195, 22);
            this.cBoxIsLeaderLengthOverride.Name = "cBoxIsLeaderLengthOverride";
            this.cBoxIsLeaderLengthOverride.Size = new System.Drawing.Size(15, 14);
            this.cBoxIsLeaderLengthOverride.TabIndex = 2;
            this.cBoxIsLeaderLengthOverride.UseVisualStyleBackColor = true;
            this.cBoxIsLeaderLengthOverride.CheckedChanged += new System.EventHandler(this.cBoxIsLeaderLengthOverride_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(2, 22);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "Fix Length";
            // 
            // tBoxLeaderLength
            // 
            this.tBoxLeaderLength.Location = new System.Drawing.Point(88, 19);
            this.tBoxLeaderLength.Name = "tBoxLeaderLength";
            this.tBoxLeaderLength.Size = new System.Drawing.Size(100, 20);
            this.tBoxLeaderLength.TabIndex = 0;
            this.tBoxLeaderLength.Leave += new System.EventHandler(this.tBoxLeaderLength_Leave);
            // 
            // RLUnitOverrideWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(248, 334);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RLUnitOverrideWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Level Override";
            this.Load += new System.EventHandler(this.Overrides_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
