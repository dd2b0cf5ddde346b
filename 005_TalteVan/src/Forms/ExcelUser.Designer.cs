using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using TalteVan.My.Resources.Languages;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;


namespace TalteVan.Forms
{
	[DesignerGenerated()]
	public partial class ExcelUser : Form
	{
		// System.Windows.Forms.Form überschreibt den Löschvorgang, um die Komponentenliste zu bereinigen.
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		// Wird vom Windows Form-Designer benötigt.
		private IContainer components;
		// Hinweis: Das folgende Verfahren ist für den Windows Form-Designer erforderlich.
		// Das Bearbeiten ist mit dem Windows Form-Designer möglich.  
		// Das Bearbeiten mit dem Code-Editor ist nicht möglich.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExcelUser));
            this.scTableLog = new System.Windows.Forms.SplitContainer();
            this.userWorkbook = new SpreadsheetGear.Windows.Forms.WorkbookView();
            this.rtbLog = new System.Windows.Forms.RichTextBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.scTableLog)).BeginInit();
            this.scTableLog.Panel1.SuspendLayout();
            this.scTableLog.Panel2.SuspendLayout();
            this.scTableLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // scTableLog
            // 
            this.scTableLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scTableLog.Location = new System.Drawing.Point(0, 0);
            this.scTableLog.Margin = new System.Windows.Forms.Padding(4);
            this.scTableLog.Name = "scTableLog";
            this.scTableLog.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scTableLog.Panel1
            // 
            this.scTableLog.Panel1.Controls.Add(this.userWorkbook);
            // 
            // scTableLog.Panel2
            // 
            this.scTableLog.Panel2.Controls.Add(this.rtbLog);
            this.scTableLog.Size = new System.Drawing.Size(753, 500);
            this.scTableLog.SplitterDistance = 358;
            this.scTableLog.SplitterWidth = 5;
            this.scTableLog.TabIndex = 5;
            // 
            // userWorkbook
            // 
            this.userWorkbook.AllowChartExplorer = false;
            this.userWorkbook.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userWorkbook.FormulaBar = null;
            this.userWorkbook.Location = new System.Drawing.Point(0, 0);
            this.userWorkbook.Margin = new System.Windows.Forms.Padding(4);
            this.userWorkbook.Name = "userWorkbook";
            this.userWorkbook.Size = new System.Drawing.Size(753, 358);
            this.userWorkbook.TabIndex = 5;
            this.userWorkbook.WorkbookSetState = ((string)(resources.GetObject("userWorkbook.WorkbookSetState")));
            // 
            // rtbLog
            // 
            this.rtbLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rtbLog.Location = new System.Drawing.Point(0, 0);
            this.rtbLog.Name = "rtbLog";
            this.rtbLog.Size = new System.Drawing.Size(753, 137);
            this.rtbLog.TabIndex = 0;
            this.rtbLog.Text = "";
            // 
            // btnRefresh
            // 
            this.btnRefresh.AutoSize = true;
            this.btnRefresh.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnRefresh.Location = new System.Drawing.Point(0, 471);
            this.btnRefresh.Margin = new System.Windows.Forms.Padding(4);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(753, 29);
            this.btnRefresh.TabIndex = 3;
            this.btnRefresh.Text = "&Aktualisieren";
            this.btnRefresh.UseVisualStyleBackColor = true;
            // 
            // ExcelUser
            // 
            this.AcceptButton = this.btnRefresh;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(753, 500);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.scTableLog);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(420, 320);
            this.Name = "ExcelUser";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "MacroSheet";
            this.TopMost = true;
            this.scTableLog.Panel1.ResumeLayout(false);
            this.scTableLog.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.scTableLog)).EndInit();
            this.scTableLog.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		internal virtual SplitContainer scTableLog
		{
			get
			{
				return _scTableLog;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_scTableLog = value;
			}
		}
		private SplitContainer _scTableLog;

		internal virtual Button btnRefresh
		{
			get
			{
				return _btnRefresh;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler handler = btnRefresh_Click;
				Button tempBtnRefresh = _btnRefresh;
				if (tempBtnRefresh != null)
				{
					tempBtnRefresh.Click -= handler;
				}
				_btnRefresh = value;
				tempBtnRefresh = _btnRefresh;
				if (tempBtnRefresh != null)
				{
					tempBtnRefresh.Click += handler;
				}
			}
		}
		private Button _btnRefresh;

	    private WorkbookView userWorkbook
	    {
	        get { return _userWorkbook; }
	        [MethodImpl(MethodImplOptions.Synchronized)]
	        set { _userWorkbook = value; }
	    }
	    private WorkbookView _userWorkbook;

	    internal virtual RichTextBox rtbLog
	    {
	        get { return _rtbLog; }
	        [MethodImpl(MethodImplOptions.Synchronized)]
	        set { _rtbLog = value; }
	    }

	    private RichTextBox _rtbLog;
	    private Selection.Refresher.SelectionStringRefresherBase _selectionStringRefresher;
        private MacroSheet.Enums.MacroSheetLoadState _sheetLoadState;

        public MacroSheet.Enums.MacroSheetLoadState SheetLoadState
        {
            get { return _sheetLoadState; }
            private set { _sheetLoadState = value; }
        }
	}

}
