using System.Diagnostics;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Munipay
{
    internal partial class frmDemographicData
    {
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.MaskedTextBox txtPopulationBracket_0;
        private System.Windows.Forms.MaskedTextBox txtPopulationBracket_4;
        private System.Windows.Forms.MaskedTextBox txtValue_0;
        private System.Windows.Forms.MaskedTextBox txtValue_2;
        private System.Windows.Forms.MaskedTextBox txtPopulation_0;
        private System.Windows.Forms.MaskedTextBox txtPopulationBracket_2;
        private System.Windows.Forms.MaskedTextBox txtPopulation_1;
        private System.Windows.Forms.MaskedTextBox txtPopulationBracket_1;
        private System.Windows.Forms.MaskedTextBox txtPopulationBracket_3;
        private System.Windows.Forms.MaskedTextBox txtPopulationBracket_5;
        private System.Windows.Forms.MaskedTextBox txtValue_1;
        private System.Windows.Forms.MaskedTextBox txtValue_3;
        private System.Windows.Forms.Label lblYear1;
        private System.Windows.Forms.Label lblYear0;
        private System.Windows.Forms.Label lblPopulation;
        private System.Windows.Forms.Label Label6;
        private System.Windows.Forms.Label Label5;
        private System.Windows.Forms.Label Label4;
        private System.Windows.Forms.Label Label3;
        private System.Windows.Forms.Label lblGt18;
        private System.ComponentModel.IContainer components = null;

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components is object)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            cmdCancel = new System.Windows.Forms.Button();
            cmdOK = new System.Windows.Forms.Button();
            txtPopulationBracket_0 = new System.Windows.Forms.MaskedTextBox();
            txtPopulationBracket_4 = new System.Windows.Forms.MaskedTextBox();
            txtValue_0 = new System.Windows.Forms.MaskedTextBox();
            txtValue_2 = new System.Windows.Forms.MaskedTextBox();
            txtPopulation_0 = new System.Windows.Forms.MaskedTextBox();
            txtPopulationBracket_2 = new System.Windows.Forms.MaskedTextBox();
            txtPopulation_1 = new System.Windows.Forms.MaskedTextBox();
            txtPopulationBracket_1 = new System.Windows.Forms.MaskedTextBox();
            txtPopulationBracket_3 = new System.Windows.Forms.MaskedTextBox();
            txtPopulationBracket_5 = new System.Windows.Forms.MaskedTextBox();
            txtValue_1 = new System.Windows.Forms.MaskedTextBox();
            txtValue_3 = new System.Windows.Forms.MaskedTextBox();
            lblYear1 = new System.Windows.Forms.Label();
            lblYear0 = new System.Windows.Forms.Label();
            lblPopulation = new System.Windows.Forms.Label();
            Label6 = new System.Windows.Forms.Label();
            Label5 = new System.Windows.Forms.Label();
            Label4 = new System.Windows.Forms.Label();
            Label3 = new System.Windows.Forms.Label();
            lblGt18 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // cmdCancel
            // 
            cmdCancel.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
            cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cmdCancel.FlatStyle = FlatStyle.Flat;
            cmdCancel.Font = new System.Drawing.Font("Segoe UI", 9.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            cmdCancel.ForeColor = System.Drawing.Color.White;
            cmdCancel.Location = new System.Drawing.Point(441, 272);
            cmdCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(76, 29);
            cmdCancel.TabIndex = 21;
            cmdCancel.Text = "CANCEL";
            cmdCancel.UseVisualStyleBackColor = false;
            // 
            // cmdOK
            // 
            cmdOK.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
            cmdOK.FlatStyle = FlatStyle.Flat;
            cmdOK.Font = new System.Drawing.Font("Segoe UI", 9.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            cmdOK.ForeColor = System.Drawing.Color.White;
            cmdOK.Location = new System.Drawing.Point(352, 272);
            cmdOK.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(76, 29);
            cmdOK.TabIndex = 20;
            cmdOK.Text = "OK";
            cmdOK.UseVisualStyleBackColor = false;
            cmdOK.Click += cmdOk_Click;
            // 
            // txtPopulationBracket_0
            // 
            txtPopulationBracket_0.Location = new System.Drawing.Point(316, 89);
            txtPopulationBracket_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtPopulationBracket_0.Name = "txtPopulationBracket_0";
            txtPopulationBracket_0.Size = new System.Drawing.Size(89, 25);
            txtPopulationBracket_0.TabIndex = 6;
            txtPopulationBracket_0.Tag = "F=Population18_2000;";
            // 
            // txtPopulationBracket_4
            // 
            txtPopulationBracket_4.Location = new System.Drawing.Point(316, 162);
            txtPopulationBracket_4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtPopulationBracket_4.Name = "txtPopulationBracket_4";
            txtPopulationBracket_4.Size = new System.Drawing.Size(89, 25);
            txtPopulationBracket_4.TabIndex = 12;
            txtPopulationBracket_4.Tag = "F=Population125_2000;";
            // 
            // txtValue_0
            // 
            txtValue_0.Location = new System.Drawing.Point(316, 199);
            txtValue_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtValue_0.Name = "txtValue_0";
            txtValue_0.Size = new System.Drawing.Size(89, 25);
            txtValue_0.TabIndex = 15;
            txtValue_0.Tag = "F=MedianHomeValue_2000;";
            // 
            // txtValue_2
            // 
            txtValue_2.Location = new System.Drawing.Point(316, 236);
            txtValue_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtValue_2.Name = "txtValue_2";
            txtValue_2.Size = new System.Drawing.Size(89, 25);
            txtValue_2.TabIndex = 18;
            txtValue_2.Tag = "F=MedianHouseholdIncome_2000;";
            // 
            // txtPopulation_0
            // 
            txtPopulation_0.Location = new System.Drawing.Point(316, 52);
            txtPopulation_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtPopulation_0.Name = "txtPopulation_0";
            txtPopulation_0.Size = new System.Drawing.Size(89, 25);
            txtPopulation_0.TabIndex = 3;
            txtPopulation_0.Tag = "F=Population_2000;";
            // 
            // txtPopulationBracket_2
            // 
            txtPopulationBracket_2.Location = new System.Drawing.Point(316, 125);
            txtPopulationBracket_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtPopulationBracket_2.Name = "txtPopulationBracket_2";
            txtPopulationBracket_2.Size = new System.Drawing.Size(89, 25);
            txtPopulationBracket_2.TabIndex = 9;
            txtPopulationBracket_2.Tag = "F=Population65_2000;";
            // 
            // txtPopulation_1
            // 
            txtPopulation_1.Location = new System.Drawing.Point(428, 52);
            txtPopulation_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtPopulation_1.Name = "txtPopulation_1";
            txtPopulation_1.Size = new System.Drawing.Size(89, 25);
            txtPopulation_1.TabIndex = 4;
            txtPopulation_1.Tag = "F=Population_2010;";
            // 
            // txtPopulationBracket_1
            // 
            txtPopulationBracket_1.Location = new System.Drawing.Point(428, 89);
            txtPopulationBracket_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtPopulationBracket_1.Name = "txtPopulationBracket_1";
            txtPopulationBracket_1.Size = new System.Drawing.Size(89, 25);
            txtPopulationBracket_1.TabIndex = 7;
            txtPopulationBracket_1.Tag = "F=Population18_2010;";
            // 
            // txtPopulationBracket_3
            // 
            txtPopulationBracket_3.Location = new System.Drawing.Point(428, 125);
            txtPopulationBracket_3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtPopulationBracket_3.Name = "txtPopulationBracket_3";
            txtPopulationBracket_3.Size = new System.Drawing.Size(89, 25);
            txtPopulationBracket_3.TabIndex = 10;
            txtPopulationBracket_3.Tag = "F=Population65_2010;";
            // 
            // txtPopulationBracket_5
            // 
            txtPopulationBracket_5.Location = new System.Drawing.Point(428, 162);
            txtPopulationBracket_5.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtPopulationBracket_5.Name = "txtPopulationBracket_5";
            txtPopulationBracket_5.Size = new System.Drawing.Size(89, 25);
            txtPopulationBracket_5.TabIndex = 13;
            txtPopulationBracket_5.Tag = "F=Population125_2010;";
            // 
            // txtValue_1
            // 
            txtValue_1.Location = new System.Drawing.Point(428, 199);
            txtValue_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtValue_1.Name = "txtValue_1";
            txtValue_1.Size = new System.Drawing.Size(89, 25);
            txtValue_1.TabIndex = 16;
            txtValue_1.Tag = "F=MedianHomeValue_2010;";
            // 
            // txtValue_3
            // 
            txtValue_3.Location = new System.Drawing.Point(428, 236);
            txtValue_3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            txtValue_3.Name = "txtValue_3";
            txtValue_3.Size = new System.Drawing.Size(89, 25);
            txtValue_3.TabIndex = 19;
            txtValue_3.Tag = "F=MedianHouseholdIncome_2010;";
            // 
            // lblYear1
            // 
            lblYear1.Location = new System.Drawing.Point(435, 16);
            lblYear1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblYear1.Name = "lblYear1";
            lblYear1.Size = new System.Drawing.Size(75, 32);
            lblYear1.TabIndex = 1;
            lblYear1.Text = "yyyy\r\nACS 5-Year";
            lblYear1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblYear0
            // 
            lblYear0.Location = new System.Drawing.Point(323, 16);
            lblYear0.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblYear0.Name = "lblYear0";
            lblYear0.Size = new System.Drawing.Size(75, 32);
            lblYear0.TabIndex = 0;
            lblYear0.Text = "yyyy\r\nACS 5-Year";
            lblYear0.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblPopulation
            // 
            lblPopulation.AutoSize = true;
            lblPopulation.Location = new System.Drawing.Point(237, 55);
            lblPopulation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblPopulation.Name = "lblPopulation";
            lblPopulation.Size = new System.Drawing.Size(79, 18);
            lblPopulation.TabIndex = 2;
            lblPopulation.Text = "Population:";
            // 
            // Label6
            // 
            Label6.AutoSize = true;
            Label6.Location = new System.Drawing.Point(138, 239);
            Label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            Label6.Name = "Label6";
            Label6.Size = new System.Drawing.Size(178, 18);
            Label6.TabIndex = 17;
            Label6.Text = "Median Household Income:";
            // 
            // Label5
            // 
            Label5.AutoSize = true;
            Label5.Location = new System.Drawing.Point(179, 202);
            Label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            Label5.Name = "Label5";
            Label5.Size = new System.Drawing.Size(137, 18);
            Label5.TabIndex = 14;
            Label5.Text = "Median Home Value:";
            // 
            // Label4
            // 
            Label4.AutoSize = true;
            Label4.Location = new System.Drawing.Point(22, 165);
            Label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            Label4.Name = "Label4";
            Label4.Size = new System.Drawing.Size(294, 18);
            Label4.TabIndex = 11;
            Label4.Text = "Number of Individuals Below 125% of Poverty:";
            // 
            // Label3
            // 
            Label3.AutoSize = true;
            Label3.Location = new System.Drawing.Point(72, 128);
            Label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            Label3.Name = "Label3";
            Label3.Size = new System.Drawing.Size(244, 18);
            Label3.TabIndex = 8;
            Label3.Text = "Number of Persons Age 65 and Above:";
            // 
            // lblGt18
            // 
            lblGt18.AutoSize = true;
            lblGt18.Location = new System.Drawing.Point(72, 92);
            lblGt18.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblGt18.Name = "lblGt18";
            lblGt18.Size = new System.Drawing.Size(244, 18);
            lblGt18.TabIndex = 5;
            lblGt18.Text = "Number of Persons Age 18 and Above:";
            // 
            // frmDemographicData
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new System.Drawing.Size(532, 313);
            Controls.Add(cmdCancel);
            Controls.Add(cmdOK);
            Controls.Add(txtPopulationBracket_0);
            Controls.Add(txtPopulationBracket_4);
            Controls.Add(txtValue_0);
            Controls.Add(txtValue_2);
            Controls.Add(txtPopulation_0);
            Controls.Add(txtPopulationBracket_2);
            Controls.Add(txtPopulation_1);
            Controls.Add(txtPopulationBracket_1);
            Controls.Add(txtPopulationBracket_3);
            Controls.Add(txtPopulationBracket_5);
            Controls.Add(txtValue_1);
            Controls.Add(txtValue_3);
            Controls.Add(lblYear1);
            Controls.Add(lblYear0);
            Controls.Add(lblPopulation);
            Controls.Add(Label6);
            Controls.Add(Label5);
            Controls.Add(Label4);
            Controls.Add(Label3);
            Controls.Add(lblGt18);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmDemographicData";
            ShowInTaskbar = false;
            Text = "Demographic Data";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
