namespace RelativeLevelNew
{
    using System.ComponentModel;
    using System.Windows.Forms;

    // multi-line editor for the override text of a level (used by RLUnitOverrideWindow)
    public class Form_TextEditor : System.Windows.Forms.Form
    {
        // the edited text; lines are separated by Environment.NewLine
        public TextBox tBoxEditText;

        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// required designer variable.
        /// </summary>
        private IContainer components = null;

        public Form_TextEditor()
        {
            InitializeComponent();
        }

        // this boolean discriminates between the user clicking OK
        // or simply closing the window (using the upper right corner 'X')
        public static bool clickedOK = false;

        private void Form_TextEditor_Load(object sender, System.EventArgs e)
        {
            clickedOK = false;
        }

        // OK button clicked
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            clickedOK = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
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
            this.tBoxEditText = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tBoxEditText
            // 
            this.tBoxEditText.AcceptsReturn = true;
            this.tBoxEditText.Location = new System.Drawing.Point(12, 12);
            this.tBoxEditText.Multiline = true;
            this.tBoxEditText.Name = "tBoxEditText";
            this.tBoxEditText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tBoxEditText.Size = new System.Drawing.Size(360, 160);
            this.tBoxEditText.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(216, 184);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(297, 184);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // Form_TextEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 219);
            this.Controls.Add(this.tBoxEditText);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_TextEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Text Editor";
            this.Load += new System.EventHandler(this.Form_TextEditor_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
