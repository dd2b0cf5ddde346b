/*
 * Shows a dialog where the user picks one of four actions for a selected assembly component and
 * returns the choice through SelectedOption. The constructor replaces the designer's built-in
 * German texts with localized strings, and for part documents it disables the suppression and
 * visibility options. The CheckedChanged handlers show a hint in lblInfo and enable the text box
 * only for the property option. btnOK_Click turns the checked radio button into an
 * AssemblyOptionsEnum value and refuses to close while the property option has no text.
 */
using SOLROTIA.FrameWork.Common;
using TalteVan.Forms.DialogEnums;
using TalteVan.MacroSheet;
using TalteVan.My.Resources.Languages;
using SolidWorks.Interop.swconst;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalteVan.Forms
{
    public class AssemblyOptionsDialog : Form
    {
        private IContainer components;
        internal RadioButton rbControlReferencedConfig;
        internal RadioButton rbChangeComponentSupression;
        internal Label lblDifferentOptions;
        internal RadioButton rbWriteUserDefinedProperty;
        internal TextBox tbxPropertyValue;
        internal Button btnCancel;
        internal Button btnOK;
        internal Label lblWhatYouWantToDo;
        internal Label lblInfo;
        internal RadioButton rbComponentVisibility;
        /// <summary>
        /// Stays None unless btnOK_Click completes, so Cancel, Escape or the window's close box all
        /// leave None for the caller.
        /// </summary>
        private AssemblyOptionsEnum _selectedOption;

        public AssemblyOptionsEnum SelectedOption
        {
            get
            {
                return _selectedOption;
            }
        }

        public AssemblyOptionsDialog()
        {

            this._selectedOption = AssemblyOptionsEnum.None;

            this.InitializeComponent();
            this.Text = Language.Dlg_AssemblyOptions_Header;
            this.lblDifferentOptions.Text = Language.Dlg_AssemblyOptions_lblDifferentOptions;
            this.lblWhatYouWantToDo.Text = Language.Dlg_AssemblyOptions_lblWhatYouWantToDo;
            this.rbControlReferencedConfig.Text = Language.Dlg_AssemblyOptions_rbControlReferencedConfig;
            this.rbChangeComponentSupression.Text = Language.Dlg_AssemblyOptions_rbChangeComponentSupression;
            this.rbWriteUserDefinedProperty.Text = Language.Dlg_AssemblyOptions_rbWriteUserDefinedProperty;
            this.rbComponentVisibility.Text = Language.Dlg_AssemblyOptions_rbHideComponent;
            this.btnCancel.Text = Language.Dlg_AssemblyOptions_btnCancel;

            // Only the two component-state options are disabled; rbControlReferencedConfig is
            // checked by default in InitializeComponent, so the preselected choice is still
            // enabled for a part.
            if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocPART)
            {
                this.rbChangeComponentSupression.Enabled = false;
                this.rbComponentVisibility.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rbControlReferencedConfig = new RadioButton();
            this.rbChangeComponentSupression = new RadioButton();
            this.lblDifferentOptions = new Label();
            this.rbWriteUserDefinedProperty = new RadioButton();
            this.tbxPropertyValue = new TextBox();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.lblWhatYouWantToDo = new Label();
            this.lblInfo = new Label();
            this.rbComponentVisibility = new RadioButton();
            this.SuspendLayout();
            // 
            // rbControlReferencedConfig
            // 
            this.rbControlReferencedConfig.CheckAlign = ContentAlignment.TopLeft;
            this.rbControlReferencedConfig.Checked = true;
            this.rbControlReferencedConfig.Location = new Point(19, 98);
            this.rbControlReferencedConfig.Margin = new Padding(10);
            this.rbControlReferencedConfig.Name = "rbControlReferencedConfig";
            this.rbControlReferencedConfig.Size = new Size(400, 50);
            this.rbControlReferencedConfig.TabIndex = 0;
            this.rbControlReferencedConfig.TabStop = true;
            this.rbControlReferencedConfig.Text = "steuern der referenzierten Konfiguration der Komponente";
            this.rbControlReferencedConfig.TextAlign = ContentAlignment.TopLeft;
            this.rbControlReferencedConfig.UseVisualStyleBackColor = true;
            this.rbControlReferencedConfig.CheckedChanged += new EventHandler(this.rbControlReferencedConfig_CheckedChanged);
            // 
            // rbChangeComponentSupression
            // 
            this.rbChangeComponentSupression.CheckAlign = ContentAlignment.TopLeft;
            this.rbChangeComponentSupression.Location = new Point(16, 168);
            this.rbChangeComponentSupression.Margin = new Padding(10);
            this.rbChangeComponentSupression.Name = "rbChangeComponentSupression";
            this.rbChangeComponentSupression.Size = new Size(400, 50);
            this.rbChangeComponentSupression.TabIndex = 1;
            this.rbChangeComponentSupression.TabStop = true;
            this.rbChangeComponentSupression.Text = "ändern des Unterdrückungsstatus der Komponente";
            this.rbChangeComponentSupression.TextAlign = ContentAlignment.TopLeft;
            this.rbChangeComponentSupression.UseVisualStyleBackColor = true;
            this.rbChangeComponentSupression.CheckedChanged += new EventHandler(this.rbChangeComponentSupression_CheckedChanged);
            // 
            // lblDifferentOptions
            // 
            this.lblDifferentOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblDifferentOptions.Location = new Point(16, 11);
            this.lblDifferentOptions.Margin = new Padding(4, 0, 4, 0);
            this.lblDifferentOptions.Name = "lblDifferentOptions";
            this.lblDifferentOptions.Size = new Size(400, 40);
            this.lblDifferentOptions.TabIndex = 2;
            this.lblDifferentOptions.Text = "Bei der Auswahl einer Baugruppenkomponente gibt es mehrere Optionen.";
            // 
            // rbWriteUserDefinedProperty
            // 
            this.rbWriteUserDefinedProperty.CheckAlign = ContentAlignment.TopLeft;
            this.rbWriteUserDefinedProperty.Location = new Point(16, 238);
            this.rbWriteUserDefinedProperty.Margin = new Padding(10);
            this.rbWriteUserDefinedProperty.Name = "rbWriteUserDefinedProperty";
            this.rbWriteUserDefinedProperty.Size = new Size(400, 50);
            this.rbWriteUserDefinedProperty.TabIndex = 3;
            this.rbWriteUserDefinedProperty.TabStop = true;
            this.rbWriteUserDefinedProperty.Text = "beschreiben einer Dateieigenschaft der Komponente";
            this.rbWriteUserDefinedProperty.TextAlign = ContentAlignment.TopLeft;
            this.rbWriteUserDefinedProperty.UseVisualStyleBackColor = true;
            this.rbWriteUserDefinedProperty.CheckedChanged += new EventHandler(this.rbWriteUserDefinedProperty_CheckedChanged);
            // 
            // tbxPropertyValue
            // 
            this.tbxPropertyValue.Enabled = false;
            this.tbxPropertyValue.Location = new Point(16, 439);
            this.tbxPropertyValue.Margin = new Padding(4);
            this.tbxPropertyValue.Name = "tbxPropertyValue";
            this.tbxPropertyValue.Size = new Size(411, 22);
            this.tbxPropertyValue.TabIndex = 4;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(301, 480);
            this.btnCancel.Margin = new Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(115, 32);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(16, 480);
            this.btnOK.Margin = new Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(115, 32);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "Ok";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // lblWhatYouWantToDo
            // 
            this.lblWhatYouWantToDo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblWhatYouWantToDo.AutoSize = true;
            this.lblWhatYouWantToDo.Location = new Point(16, 63);
            this.lblWhatYouWantToDo.Margin = new Padding(4, 0, 4, 0);
            this.lblWhatYouWantToDo.Name = "lblWhatYouWantToDo";
            this.lblWhatYouWantToDo.Size = new Size(154, 17);
            this.lblWhatYouWantToDo.TabIndex = 7;
            this.lblWhatYouWantToDo.Text = "Was möchten Sie tun ?";
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblInfo.Location = new Point(19, 385);
            this.lblInfo.Margin = new Padding(4, 0, 4, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(400, 50);
            this.lblInfo.TabIndex = 8;
            // 
            // rbComponentVisibility
            // 
            this.rbComponentVisibility.CheckAlign = ContentAlignment.TopLeft;
            this.rbComponentVisibility.Location = new Point(16, 308);
            this.rbComponentVisibility.Margin = new Padding(10);
            this.rbComponentVisibility.Name = "rbComponentVisibility";
            this.rbComponentVisibility.Size = new Size(400, 50);
            this.rbComponentVisibility.TabIndex = 9;
            this.rbComponentVisibility.TabStop = true;
            this.rbComponentVisibility.Text = "Komponente einblenden / ausblenden";
            this.rbComponentVisibility.TextAlign = ContentAlignment.TopLeft;
            this.rbComponentVisibility.UseVisualStyleBackColor = true;
            this.rbComponentVisibility.CheckedChanged += new EventHandler(this.rbComponentVisibility_CheckedChanged);
            // 
            // AssemblyOptionsDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(442, 525);
            this.Controls.Add(this.rbComponentVisibility);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblWhatYouWantToDo);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tbxPropertyValue);
            this.Controls.Add(this.rbWriteUserDefinedProperty);
            this.Controls.Add(this.lblDifferentOptions);
            this.Controls.Add(this.rbChangeComponentSupression);
            this.Controls.Add(this.rbControlReferencedConfig);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AssemblyOptionsDialog";
            this.Text = "Baugruppenkomponenten Optionen";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Checked = true is set in InitializeComponent before this handler is attached, so lblInfo
        /// stays empty until the user changes the selection.
        /// </summary>
        private void rbControlReferencedConfig_CheckedChanged(object sender, EventArgs e)
        {
            this.tbxPropertyValue.Enabled = false;
            this.lblInfo.Text = Language.Info_SetConfigName;
        }

        private void rbChangeComponentSupression_CheckedChanged(object sender, EventArgs e)
        {
            this.tbxPropertyValue.Enabled = false;
            this.lblInfo.Text = Language.Info_SetSuppressionState;
        }

        /// <summary>
        /// Only this option enables tbxPropertyValue; every other handler disables it again.
        /// </summary>
        private void rbWriteUserDefinedProperty_CheckedChanged(object sender, EventArgs e)
        {
            this.tbxPropertyValue.Enabled = true;
            this.lblInfo.Text = Language.Info_WriteExactPropertyName;
        }

        private void rbComponentVisibility_CheckedChanged(object sender, EventArgs e)
        {
            this.tbxPropertyValue.Enabled = false;
            this.lblInfo.Text = Language.Info_SetVisibilityState;
        }

        /// <summary>
        /// btnOK has no DialogResult, so the caller should read SelectedOption rather than the
        /// dialog result to tell OK from cancel.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The four checks run in sequence and a later match overwrites an earlier one, but the
            // radio buttons share one container, so at most one is checked.
            if (this.rbControlReferencedConfig.Checked)
            {
                this._selectedOption = AssemblyOptionsEnum.ControlReferencedConfig;
            }
            if (this.rbChangeComponentSupression.Checked)
            {
                this._selectedOption = AssemblyOptionsEnum.ChangeComponentSuppression;
            }
            if (this.rbWriteUserDefinedProperty.Checked)
            {
                this._selectedOption = AssemblyOptionsEnum.WriteUserDefinedProperty;
            }
            if (this.rbComponentVisibility.Checked)
            {
                this._selectedOption = AssemblyOptionsEnum.HideComponent;
            }
            // An empty property value with the property option keeps the dialog open and resets
            // the choice to None, so the user can type a value and press OK again.
            if (this.tbxPropertyValue.Text.Length == 0 & this.rbWriteUserDefinedProperty.Checked)
            {
                MessageBox.Show(Language.Info_WritePropertyName, Language.Info_WritePropertyName_Header,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this._selectedOption = AssemblyOptionsEnum.None;
                return;
            }
            this.Close();
        }

        /// <summary>
        /// Closes without touching _selectedOption, which keeps the None set in the constructor.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
