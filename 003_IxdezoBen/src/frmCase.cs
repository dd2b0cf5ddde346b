/*
 * A fixed dialog holding only the case name, built over the main settings tree and its case
 * section. Cancel closes it with DialogResult.Cancel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Ben;

/// <summary>The case's information: its name.</summary>
internal class frmCase : BaseForm
{
    private Label Label1;
    private TextBox txtCaseName;
    private Button cmdOK;
    private Button cmdCancel;
    private IContainer components = null;

    /// <summary>
    /// The control fields stay null until InitializeComponent runs.
    /// </summary>
    public frmCase(IniTree colMain) : base(colMain, colMain[Constants.CASE_SEC])
    {
        InitializeComponent();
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
        Label1 = new Label();
        txtCaseName = new TextBox();
        cmdOK = new Button();
        cmdCancel = new Button();
        SuspendLayout();
        //
        // Label1
        //
        Label1.AutoSize = true;
        Label1.Location = new Point(12, 16);
        Label1.Name = "Label1";
        Label1.TabIndex = 0;
        Label1.Text = "Case Name:";
        //
        // txtCaseName
        //
        txtCaseName.Location = new Point(100, 13);
        txtCaseName.Name = "txtCaseName";
        txtCaseName.Size = new Size(260, 25);
        txtCaseName.TabIndex = 1;
        txtCaseName.Tag = "F=Case_Name;A=Case Name;";
        //
        // cmdOK
        //
        cmdOK.BackColor = Color.FromArgb(40, 160, 203);
        cmdOK.FlatStyle = FlatStyle.Flat;
        cmdOK.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
        cmdOK.ForeColor = Color.White;
        cmdOK.Location = new Point(215, 51);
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
        cmdCancel.Location = new Point(291, 51);
        cmdCancel.Name = "cmdCancel";
        cmdCancel.Size = new Size(69, 25);
        cmdCancel.TabIndex = 3;
        cmdCancel.Text = "CANCEL";
        cmdCancel.UseVisualStyleBackColor = false;
        //
        // frmCase
        //
        AutoScaleMode = AutoScaleMode.Inherit;
        ClientSize = new Size(390, 88);
        Controls.Add(Label1);
        Controls.Add(txtCaseName);
        Controls.Add(cmdOK);
        Controls.Add(cmdCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "frmCase";
        Text = "Case Information";
        ResumeLayout(false);
        PerformLayout();
    }
}
