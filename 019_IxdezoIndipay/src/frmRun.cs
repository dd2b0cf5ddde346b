/*
 * Dialog for one named run that edits a non-negative real penalty and is bound to that run's run
 * section. Options edits a clone of the whole tree and copies back only the run's options section
 * when accepted. It then proceeds as OK once options exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

#nullable enable

namespace Ixdezo.Indipay
{
    internal class frmRun : BaseForm
    {
        private readonly string _run;
        private Button cmdOptions = null!;
        private Button cmdOK = null!;
        private Button cmdCancel = null!;
        private MaskedTextBox txtPenalty = null!;
        private Label Label7 = null!;
        private IContainer? components = null;

        public frmRun(IniTree colMain, string run) : base(colMain, colMain[Constants.RUNS_SEC][run][Constants.RUN_SEC], "1040")
        {
            _run = run;
            InitializeComponent();
            // Restricts the penalty box to real numbers and rejects negatives.
            Util.SetInputType(txtPenalty, ControlType.Real, null, null, negativesAllowed: false);
        }

        protected override void Load_FormCustom()
        {
            Text = _colMain[Constants.CASE_SEC]["Name"] + ": " + _run;
        }

        private void cmdOptions_Click(object? sender, EventArgs e)
        {
            if (AreRequiredFieldsFilled())
            {
                // Working on a clone means a cancelled options dialog leaves _colMain unchanged.
                IniTree ini = _colMain.Clone();
                using (frmOptions frmOptions = new frmOptions(ini, _run))
                {
                    if (frmOptions.ShowDialog(this) == DialogResult.OK)
                    {
                        // The old options section is removed before the edited one from the clone
                        // is added.
                        _colMain[Constants.RUNS_SEC][_run].Remove(Globals.OPTIONS_SEC);
                        _colMain[Constants.RUNS_SEC][_run].Add(Globals.OPTIONS_SEC, ini[Constants.RUNS_SEC][_run][Globals.OPTIONS_SEC]);
                    }
                }
                // Counts the stored options, so previously saved options also trigger OK even when
                // the dialog was cancelled.
                if (_colMain[Constants.RUNS_SEC][_run][Globals.OPTIONS_SEC].Count > 0)
                    cmdOK_Click(null!, null!);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            cmdOptions = new Button();
            cmdOK = new Button();
            cmdCancel = new Button();
            txtPenalty = new MaskedTextBox();
            Label7 = new Label();
            SuspendLayout();
            //
            // cmdOptions
            //
            cmdOptions.BackColor = Color.FromArgb(40, 160, 203);
            cmdOptions.FlatStyle = FlatStyle.Flat;
            cmdOptions.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            cmdOptions.ForeColor = Color.White;
            cmdOptions.Location = new Point(146, 51);
            cmdOptions.Name = "cmdOptions";
            cmdOptions.Size = new Size(69, 25);
            cmdOptions.TabIndex = 3;
            cmdOptions.Text = "OPTIONS";
            cmdOptions.UseVisualStyleBackColor = false;
            cmdOptions.Click += new EventHandler(cmdOptions_Click);
            //
            // cmdOK
            //
            cmdOK.BackColor = Color.FromArgb(40, 160, 203);
            cmdOK.FlatStyle = FlatStyle.Flat;
            cmdOK.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            cmdOK.ForeColor = Color.White;
            cmdOK.Location = new Point(70, 51);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new Size(69, 25);
            cmdOK.TabIndex = 2;
            cmdOK.Text = "OK";
            cmdOK.UseVisualStyleBackColor = false;
            //
            // cmdCancel
            //
            cmdCancel.BackColor = Color.FromArgb(40, 160, 203);
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.FlatStyle = FlatStyle.Flat;
            cmdCancel.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            cmdCancel.ForeColor = Color.White;
            cmdCancel.Location = new Point(222, 51);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(69, 25);
            cmdCancel.TabIndex = 4;
            cmdCancel.Text = "CANCEL";
            cmdCancel.UseVisualStyleBackColor = false;
            //
            // txtPenalty
            //
            txtPenalty.Location = new Point(214, 13);
            txtPenalty.Name = "txtPenalty";
            txtPenalty.Size = new Size(77, 25);
            txtPenalty.TabIndex = 1;
            txtPenalty.Tag = "F=Penalty;";
            //
            // Label7
            //
            Label7.AutoSize = true;
            Label7.Location = new Point(12, 16);
            Label7.Name = "Label7";
            Label7.Size = new Size(202, 18);
            Label7.TabIndex = 0;
            Label7.Text = "Sought Penalty or Contribution:";
            //
            // frmRun
            //
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new Size(305, 88);
            Controls.Add(cmdOptions);
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            Controls.Add(txtPenalty);
            Controls.Add(Label7);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmRun";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
