/*
 * Shows tax status choices that depend on the case's state. For "PR", it shows the four-option
 * frame and a guidance frame with a telephone number and an email link. Any other state shows only
 * the single checkbox frame. On load, the OK and Cancel buttons move beneath whichever frame is
 * visible, and the form height is fitted to them. Clicking the email link, or pressing Enter on
 * it, opens a mailto: address through the shell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Abel
{
    /// <summary>
    /// Tax Status input form.
    /// </summary>
    internal class frmTaxStatus : Ixdezo.Common.BaseForm
    {
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.RadioButton _optPR_3;
        private System.Windows.Forms.RadioButton _optPR_2;
        private System.Windows.Forms.RadioButton _optPR_1;
        private System.Windows.Forms.RadioButton _optPR_0;
        private Ixdezo.Common.CustomGroupBox frPR;
        private System.Windows.Forms.CheckBox chkVI;
        private Ixdezo.Common.CustomGroupBox frVI;
        private Ixdezo.Common.CustomGroupBox frPRGuidance;
        private System.Windows.Forms.Label Label5;
        private System.Windows.Forms.LinkLabel lblEmail;
        private System.Windows.Forms.Label Label3;
        private System.Windows.Forms.Label Label2;
        private System.Windows.Forms.Label Label1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The base form receives the whole tree and also its TAX_STATUS_SEC section.
        /// </summary>
        public frmTaxStatus(IniTree colMain) : base(colMain, colMain[Globals.TAX_STATUS_SEC])
        {
            InitializeComponent();
        }

        protected override void Load_FormCustom()
        {
            // Get state.
            string strState = _colMain[Ixdezo.Common.Constants.CASE_SEC]["State"];

            // Set form caption.
            Text = strState + ": Tax Status";

            // Enable/disable Type of Firm/Financing and Aid to Designated and Industrial Development/Incentives frames.
            frPR.Enabled = strState == "PR";
            // Every visibility flag derives from frPR.Enabled, so the PR pair and frVI are never
            // shown together. This matters because both are placed near the form's top-left.
            frPR.Visible = frPR.Enabled;
            frPRGuidance.Enabled = frPR.Enabled;
            frPRGuidance.Visible = frPR.Enabled;
            frVI.Enabled = !frPR.Enabled;
            frVI.Visible = frVI.Enabled;

            // Move OK, Cancel buttons to bottom.
            if (frPR.Enabled)
            {
                cmdOK.Top = frPRGuidance.Bottom + 12;
            }
            else
            {
                // Buttons sit 12 pixels below the visible frame. With frVI at top 14 and height
                // 43, its bottom is 57, so OK moves to 69.
                cmdOK.Top = frVI.Bottom + 12;
            }
            // Cancel shares OK's row. The height then adds 24 pixels under the buttons, plus the
            // caption height and frame border.
            cmdCancel.Top = cmdOK.Top;

            // Set form height.
            Height = cmdOK.Bottom + 24 + System.Windows.Forms.SystemInformation.CaptionHeight + System.Windows.Forms.SystemInformation.FrameBorderSize.Height;
        } //Load_FormCustom

        private void lblEmail_Click(object sender, EventArgs e)
        {
            // UseShellExecute must be true so the mailto: URI goes to the default mail handler
            // instead of being started as an executable.
            System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo("mailto:" + lblEmail.Text)
                {
                    UseShellExecute = true
                });
        }

        private void lblEmail_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)//handles lblEmail.PreviewKeyDown
        {
            // Only Enter triggers the link; every other key is ignored.
            if (e.KeyCode == Keys.Enter) lblEmail_Click(sender, EventArgs.Empty);  //invoke click event
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this._optPR_3 = new System.Windows.Forms.RadioButton();
            this._optPR_2 = new System.Windows.Forms.RadioButton();
            this._optPR_1 = new System.Windows.Forms.RadioButton();
            this._optPR_0 = new System.Windows.Forms.RadioButton();
            this.frPR = new Ixdezo.Common.CustomGroupBox();
            this.chkVI = new System.Windows.Forms.CheckBox();
            this.frVI = new Ixdezo.Common.CustomGroupBox();
            this.frPRGuidance = new Ixdezo.Common.CustomGroupBox();
            this.Label5 = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.LinkLabel();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.frPR.SuspendLayout();
            this.frVI.SuspendLayout();
            this.frPRGuidance.SuspendLayout();
            this.SuspendLayout();
            //
            //cmdCancel
            //
            this.cmdCancel.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.cmdCancel.ForeColor = System.Drawing.Color.White;
            this.cmdCancel.Location = new System.Drawing.Point(312, 272);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(78, 29);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "CANCEL";
            this.cmdCancel.UseVisualStyleBackColor = false;
            //
            //cmdOK
            //
            this.cmdOK.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdOK.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.cmdOK.ForeColor = System.Drawing.Color.White;
            this.cmdOK.Location = new System.Drawing.Point(223, 272);
            this.cmdOK.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(78, 29);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = false;
            //
            //frPR
            //
            this.frPR.Controls.Add(this._optPR_3);
            this.frPR.Controls.Add(this._optPR_2);
            this.frPR.Controls.Add(this._optPR_1);
            this.frPR.Controls.Add(this._optPR_0);
            this.frPR.Location = new System.Drawing.Point(12, 12);
            this.frPR.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frPR.Name = "frPR";
            this.frPR.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frPR.Size = new System.Drawing.Size(342, 112);
            this.frPR.TabIndex = 0;
            this.frPR.TabStop = false;
            this.frPR.TitleFontSize = 11f;
            //
            //_optPR_3
            //
            this._optPR_3.AutoSize = true;
            this._optPR_3.Location = new System.Drawing.Point(9, 88);
            this._optPR_3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._optPR_3.Name = "_optPR_3";
            this._optPR_3.Size = new System.Drawing.Size(334, 22);
            this._optPR_3.TabIndex = 3;
            this._optPR_3.TabStop = true;
            this._optPR_3.Tag = "F=PR_TaxStatus_E;";
            this._optPR_3.Text = "Exempt Business under the PR Incentives Program";
            //
            //_optPR_2
            //
            this._optPR_2.AutoSize = true;
            this._optPR_2.Location = new System.Drawing.Point(9, 65);
            this._optPR_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._optPR_2.Name = "_optPR_2";
            this._optPR_2.Size = new System.Drawing.Size(98, 22);
            this._optPR_2.TabIndex = 2;
            this._optPR_2.TabStop = true;
            this._optPR_2.Tag = "F=PR_TaxStatus_P;";
            this._optPR_2.Text = "Partnership";
            //
            //_optPR_1
            //
            this._optPR_1.AutoSize = true;
            this._optPR_1.Location = new System.Drawing.Point(9, 42);
            this._optPR_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._optPR_1.Name = "_optPR_1";
            this._optPR_1.Size = new System.Drawing.Size(99, 22);
            this._optPR_1.TabIndex = 1;
            this._optPR_1.TabStop = true;
            this._optPR_1.Tag = "F=PR_TaxStatus_C;";
            this._optPR_1.Text = "Corporation";
            //
            //_optPR_0
            //
            this._optPR_0.AutoSize = true;
            this._optPR_0.Checked = true;
            this._optPR_0.Location = new System.Drawing.Point(9, 18);
            this._optPR_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._optPR_0.Name = "_optPR_0";
            this._optPR_0.Size = new System.Drawing.Size(145, 22);
            this._optPR_0.TabIndex = 0;
            this._optPR_0.TabStop = true;
            this._optPR_0.Tag = "F=PR_TaxStatus_S;";
            this._optPR_0.Text = "Special Partnership";
            //
            //frVI
            //
            this.frVI.Controls.Add(this.chkVI);
            this.frVI.Location = new System.Drawing.Point(14, 14);
            this.frVI.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frVI.Name = "frVI";
            this.frVI.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frVI.Size = new System.Drawing.Size(379, 43);
            this.frVI.TabIndex = 2;
            this.frVI.TabStop = false;
            this.frVI.TitleFontSize = 11f;
            //
            //chkVI
            //
            this.chkVI.AutoSize = true;
            this.chkVI.Location = new System.Drawing.Point(9, 18);
            this.chkVI.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.chkVI.Name = "chkVI";
            this.chkVI.Size = new System.Drawing.Size(367, 22);
            this.chkVI.TabIndex = 3;
            this.chkVI.Tag = "F=VI_TaxStatus_E;";
            this.chkVI.Text = "Business Eligible for Industrial Development Incentives";
            //
            //frPRGuidance
            //
            this.frPRGuidance.Controls.Add(this.Label5);
            this.frPRGuidance.Controls.Add(this.lblEmail);
            this.frPRGuidance.Controls.Add(this.Label3);
            this.frPRGuidance.Controls.Add(this.Label2);
            this.frPRGuidance.Controls.Add(this.Label1);
            this.frPRGuidance.Location = new System.Drawing.Point(12, 133);
            this.frPRGuidance.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frPRGuidance.Name = "frPRGuidance";
            this.frPRGuidance.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frPRGuidance.Size = new System.Drawing.Size(342, 126);
            this.frPRGuidance.TabIndex = 11;
            this.frPRGuidance.TabStop = false;
            this.frPRGuidance.TitleFontSize = 11f;
            //
            //Label5
            //
            this.Label5.Location = new System.Drawing.Point(86, 80);
            this.Label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(155, 15);
            this.Label5.TabIndex = 15;
            this.Label5.Text = "800-555-0100";
            //
            //lblEmail
            //
            this.lblEmail.AutoSize = true;
            this.lblEmail.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblEmail.Location = new System.Drawing.Point(86, 105);
            this.lblEmail.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(152, 18);
            this.lblEmail.TabIndex = 14;
            this.lblEmail.TabStop = true;
            this.lblEmail.Text = "helpline@support.example";
            this.lblEmail.Click += new System.EventHandler(this.lblEmail_Click);
            this.lblEmail.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.lblEmail_PreviewKeyDown);
            //
            //Label3
            //
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(38, 105);
            this.Label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(46, 18);
            this.Label3.TabIndex = 13;
            this.Label3.Text = "Email:";
            //
            //Label2
            //
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(8, 80);
            this.Label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(78, 18);
            this.Label2.TabIndex = 12;
            this.Label2.Text = "Telephone:";
            //
            //Label1
            //
            this.Label1.Location = new System.Drawing.Point(9, 18);
            this.Label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(326, 54);
            this.Label1.TabIndex = 11;
            this.Label1.Text = "If you have questions when inputting the “Tax Return Data” from Puerto Rico tax return forms, please contact the IXDEZO Helpline:";
            //
            //frmTaxStatus
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(406, 313);
            this.Controls.Add(this.frPRGuidance);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.frPR);
            this.Controls.Add(this.frVI);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTaxStatus";
            this.frPR.ResumeLayout(false);
            this.frPR.PerformLayout();
            this.frVI.ResumeLayout(false);
            this.frVI.PerformLayout();
            this.frPRGuidance.ResumeLayout(false);
            this.frPRGuidance.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
