namespace TalteVan.Forms
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public partial class ExcelAdmin
	{
		
		//Das Formular überschreibt den Löschvorgang, um die Komponentenliste zu bereinigen.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			
				if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		
		//Wird vom Windows Form-Designer benötigt.
		private System.ComponentModel.IContainer components;
		
		//Hinweis: Die folgende Prozedur ist für den Windows Form-Designer erforderlich.
		//Sie kann mit dem Windows Form-Designer modifiziert werden.
		//Verwenden Sie nicht den Code-Editor zur Bearbeitung.
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ExcelAdmin));
			this.tstTools = new System.Windows.Forms.ToolStrip();
			this.tsbSave = new System.Windows.Forms.ToolStripButton();
			this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbSelect = new System.Windows.Forms.ToolStripButton();
			this.tsbDefineCells = new System.Windows.Forms.ToolStripButton();
			this.miInsertRefresh = new System.Windows.Forms.ToolStripButton();
			this.ToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbShowHideLog = new System.Windows.Forms.ToolStripButton();
			this.ToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbTest = new System.Windows.Forms.ToolStripButton();
			this.tsbTestToLine = new System.Windows.Forms.ToolStripButton();
			this.tsbTestLine = new System.Windows.Forms.ToolStripButton();
			this.ToolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbRangeExplorer = new System.Windows.Forms.ToolStripButton();
			this.tsbWbDesigner = new System.Windows.Forms.ToolStripButton();
			this.tsbHelp = new System.Windows.Forms.ToolStripButton();
			this.StatusStrip1 = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.infoLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.tspbProgress = new System.Windows.Forms.ToolStripProgressBar();
			this.adminWorkbook = new SpreadsheetGear.Windows.Forms.WorkbookView();
			this.adminFormulaBar = new SpreadsheetGear.Windows.Forms.FormulaBar();
			this.scExcelAndLogAndToolstrip = new System.Windows.Forms.SplitContainer();
			this.scTreeviewExcel = new System.Windows.Forms.SplitContainer();
			this.tvMacroSheets = new System.Windows.Forms.TreeView();
			this.scWorkbookAndFormulaBar = new System.Windows.Forms.SplitContainer();
			this.rtbLog = new System.Windows.Forms.RichTextBox();
			this.MenuStrip1 = new System.Windows.Forms.MenuStrip();
			this.miFile = new System.Windows.Forms.ToolStripMenuItem();
			this.miSave = new System.Windows.Forms.ToolStripMenuItem();
			this.miCopyMasterAssembly = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.miEnd = new System.Windows.Forms.ToolStripMenuItem();
			this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.miSelect = new System.Windows.Forms.ToolStripMenuItem();
			this.miDefineCells = new System.Windows.Forms.ToolStripMenuItem();
			this.miRangeExplorer = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbInsertRebuild = new System.Windows.Forms.ToolStripMenuItem();
			this.miView = new System.Windows.Forms.ToolStripMenuItem();
			this.miShowHideLog = new System.Windows.Forms.ToolStripMenuItem();
			this.miExtras = new System.Windows.Forms.ToolStripMenuItem();
			this.miTest = new System.Windows.Forms.ToolStripMenuItem();
			this.miTestToLine = new System.Windows.Forms.ToolStripMenuItem();
			this.miTestLine = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miWorkbookDesigner = new System.Windows.Forms.ToolStripMenuItem();
			this.miHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.miShowHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.miInfo = new System.Windows.Forms.ToolStripMenuItem();
			this.tstTools.SuspendLayout();
			this.StatusStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scExcelAndLogAndToolstrip)).BeginInit();
			this.scExcelAndLogAndToolstrip.Panel1.SuspendLayout();
			this.scExcelAndLogAndToolstrip.Panel2.SuspendLayout();
			this.scExcelAndLogAndToolstrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scTreeviewExcel)).BeginInit();
			this.scTreeviewExcel.Panel1.SuspendLayout();
			this.scTreeviewExcel.Panel2.SuspendLayout();
			this.scTreeviewExcel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scWorkbookAndFormulaBar)).BeginInit();
			this.scWorkbookAndFormulaBar.Panel1.SuspendLayout();
			this.scWorkbookAndFormulaBar.Panel2.SuspendLayout();
			this.scWorkbookAndFormulaBar.SuspendLayout();
			this.MenuStrip1.SuspendLayout();
			this.SuspendLayout();
			//
			//tstTools
			//
			this.tstTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsbSave,
				this.ToolStripSeparator1,
				this.tsbSelect,
				this.tsbDefineCells,
				this.miInsertRefresh,
				this.ToolStripSeparator2,
				this.tsbShowHideLog,
				this.ToolStripSeparator3,
				this.tsbTest,
				this.tsbTestToLine,
				this.tsbTestLine,
				this.ToolStripSeparator5,
				this.tsbRangeExplorer,
				this.tsbWbDesigner,
				this.tsbHelp
			});
			this.tstTools.Location = new System.Drawing.Point(0, 0);
			this.tstTools.Name = "tstTools";
			this.tstTools.Size = new System.Drawing.Size(736, 25);
			this.tstTools.TabIndex = 11;
			this.tstTools.Text = "ToolStrip1";
			//
			//tsbSave
			//
			this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSave.Image = global::TalteVan.My.Resources.Resources.Speichern;
			this.tsbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSave.Name = "tsbSave";
			this.tsbSave.Size = new System.Drawing.Size(23, 22);
			this.tsbSave.Text = "Speichern";
			//
			//ToolStripSeparator1
			//
			this.ToolStripSeparator1.Name = "ToolStripSeparator1";
			this.ToolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			//
			//tsbSelect
			//
			this.tsbSelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSelect.Image = global::TalteVan.My.Resources.Resources.SelektionÜbernehmen;
			this.tsbSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSelect.Name = "tsbSelect";
			this.tsbSelect.Size = new System.Drawing.Size(23, 22);
			this.tsbSelect.Text = "Selektion übernehmen";
			//
			//tsbDefineCells
			//
			this.tsbDefineCells.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbDefineCells.Image = global::TalteVan.My.Resources.Resources.EingabezellenDefinieren;
			this.tsbDefineCells.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbDefineCells.Name = "tsbDefineCells";
			this.tsbDefineCells.Size = new System.Drawing.Size(23, 22);
			this.tsbDefineCells.Text = "Eingabezellen definieren";
			//
			//miInsertRefresh
			//
			this.miInsertRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.miInsertRefresh.Image = global::TalteVan.My.Resources.Resources.Refresh_16x;
			this.miInsertRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.miInsertRefresh.Name = "miInsertRefresh";
			this.miInsertRefresh.Size = new System.Drawing.Size(23, 22);
			this.miInsertRefresh.Text = "Neuaufbau in selektierte Zeile einfügen";
			//
			//ToolStripSeparator2
			//
			this.ToolStripSeparator2.Name = "ToolStripSeparator2";
			this.ToolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			//
			//tsbShowHideLog
			//
			this.tsbShowHideLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbShowHideLog.Image = global::TalteVan.My.Resources.Resources.Log;
			this.tsbShowHideLog.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbShowHideLog.Name = "tsbShowHideLog";
			this.tsbShowHideLog.Size = new System.Drawing.Size(23, 22);
			this.tsbShowHideLog.Text = "Log anzeigen / ausblenden";
			//
			//ToolStripSeparator3
			//
			this.ToolStripSeparator3.Name = "ToolStripSeparator3";
			this.ToolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			//
			//tsbTest
			//
			this.tsbTest.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbTest.Image = global::TalteVan.My.Resources.Resources.Testen;
			this.tsbTest.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbTest.Name = "tsbTest";
			this.tsbTest.Size = new System.Drawing.Size(23, 22);
			this.tsbTest.Text = "Testen";
			//
			//tsbTestToLine
			//
			this.tsbTestToLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbTestToLine.Image = global::TalteVan.My.Resources.Resources.StepOver;
			this.tsbTestToLine.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbTestToLine.Name = "tsbTestToLine";
			this.tsbTestToLine.Size = new System.Drawing.Size(23, 22);
			this.tsbTestToLine.Text = "Testen bis aktuelle Zeile";
			//
			//tsbTestLine
			//
			this.tsbTestLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbTestLine.Image = global::TalteVan.My.Resources.Resources.StepIn;
			this.tsbTestLine.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbTestLine.Name = "tsbTestLine";
			this.tsbTestLine.Size = new System.Drawing.Size(23, 22);
			this.tsbTestLine.Text = "Testen aktive Zeile";
			//
			//ToolStripSeparator5
			//
			this.ToolStripSeparator5.Name = "ToolStripSeparator5";
			this.ToolStripSeparator5.Size = new System.Drawing.Size(6, 25);
			//
			//tsbRangeExplorer
			//
			this.tsbRangeExplorer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbRangeExplorer.Image = global::TalteVan.My.Resources.Resources.RangeExplorer;
			this.tsbRangeExplorer.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbRangeExplorer.Name = "tsbRangeExplorer";
			this.tsbRangeExplorer.Size = new System.Drawing.Size(23, 22);
			this.tsbRangeExplorer.Text = "Range Explorer";
			//
			//tsbWbDesigner
			//
			this.tsbWbDesigner.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbWbDesigner.Image = global::TalteVan.My.Resources.Resources.WorkbookDesigner;
			this.tsbWbDesigner.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbWbDesigner.Name = "tsbWbDesigner";
			this.tsbWbDesigner.Size = new System.Drawing.Size(23, 22);
			this.tsbWbDesigner.Text = "Workbook Designer";
			this.tsbWbDesigner.Visible = false;
			//
			//tsbHelp
			//
			this.tsbHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbHelp.Image = global::TalteVan.My.Resources.Resources.Hilfe;
			this.tsbHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbHelp.Name = "tsbHelp";
			this.tsbHelp.Size = new System.Drawing.Size(23, 22);
			this.tsbHelp.Text = "Hilfe anzeigen";
			//
			//StatusStrip1
			//
			this.StatusStrip1.Font = new System.Drawing.Font("Segoe UI", 7.8f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.StatusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.statusLabel,
				this.infoLabel,
				this.tspbProgress
			});
			this.StatusStrip1.Location = new System.Drawing.Point(0, 589);
			this.StatusStrip1.Name = "StatusStrip1";
			this.StatusStrip1.Size = new System.Drawing.Size(736, 22);
			this.StatusStrip1.TabIndex = 12;
			this.StatusStrip1.Text = "StatusStrip1";
			//
			//statusLabel
			//
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(0, 17);
			//
			//infoLabel
			//
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(0, 17);
			//
			//tspbProgress
			//
			this.tspbProgress.Name = "tspbProgress";
			this.tspbProgress.Size = new System.Drawing.Size(200, 16);
			this.tspbProgress.Visible = false;
			//
			//adminWorkbook
			//
			this.adminWorkbook.AllowChartExplorer = false;
			this.adminWorkbook.Dock = System.Windows.Forms.DockStyle.Fill;
			this.adminWorkbook.FormulaBar = this.adminFormulaBar;
			this.adminWorkbook.Location = new System.Drawing.Point(0, 0);
			this.adminWorkbook.Name = "adminWorkbook";
			this.adminWorkbook.Size = new System.Drawing.Size(736, 391);
			this.adminWorkbook.TabIndex = 10;
			this.adminWorkbook.WorkbookSetState = resources.GetString("adminWorkbook.WorkbookSetState");
			//
			//adminFormulaBar
			//
			this.adminFormulaBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.adminFormulaBar.Location = new System.Drawing.Point(0, 0);
			this.adminFormulaBar.Margin = new System.Windows.Forms.Padding(2);
			this.adminFormulaBar.Name = "adminFormulaBar";
			this.adminFormulaBar.Size = new System.Drawing.Size(736, 27);
			this.adminFormulaBar.TabIndex = 11;
			this.adminFormulaBar.TabStop = false;
			//
			//scExcelAndLogAndToolstrip
			//
			this.scExcelAndLogAndToolstrip.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scExcelAndLogAndToolstrip.Location = new System.Drawing.Point(0, 24);
			this.scExcelAndLogAndToolstrip.Margin = new System.Windows.Forms.Padding(2, 2, 2, 18);
			this.scExcelAndLogAndToolstrip.Name = "scExcelAndLogAndToolstrip";
			this.scExcelAndLogAndToolstrip.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			//scExcelAndLogAndToolstrip.Panel1
			//
			this.scExcelAndLogAndToolstrip.Panel1.Controls.Add(this.scTreeviewExcel);
			this.scExcelAndLogAndToolstrip.Panel1.Controls.Add(this.tstTools);
			//
			//scExcelAndLogAndToolstrip.Panel2
			//
			this.scExcelAndLogAndToolstrip.Panel2.Controls.Add(this.rtbLog);
			this.scExcelAndLogAndToolstrip.Size = new System.Drawing.Size(736, 565);
			this.scExcelAndLogAndToolstrip.SplitterDistance = 452;
			this.scExcelAndLogAndToolstrip.SplitterWidth = 3;
			this.scExcelAndLogAndToolstrip.TabIndex = 14;
			//
			//scTreeviewExcel
			//
			this.scTreeviewExcel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scTreeviewExcel.Location = new System.Drawing.Point(0, 25);
			this.scTreeviewExcel.Margin = new System.Windows.Forms.Padding(2);
			this.scTreeviewExcel.Name = "scTreeviewExcel";
			//
			//scTreeviewExcel.Panel1
			//
			this.scTreeviewExcel.Panel1.Controls.Add(this.tvMacroSheets);
			this.scTreeviewExcel.Panel1Collapsed = true;
			//
			//scTreeviewExcel.Panel2
			//
			this.scTreeviewExcel.Panel2.Controls.Add(this.scWorkbookAndFormulaBar);
			this.scTreeviewExcel.Size = new System.Drawing.Size(736, 427);
			this.scTreeviewExcel.SplitterDistance = 260;
			this.scTreeviewExcel.SplitterWidth = 3;
			this.scTreeviewExcel.TabIndex = 11;
			//
			//tvMacroSheets
			//
			this.tvMacroSheets.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvMacroSheets.Location = new System.Drawing.Point(0, 0);
			this.tvMacroSheets.Margin = new System.Windows.Forms.Padding(2);
			this.tvMacroSheets.Name = "tvMacroSheets";
			this.tvMacroSheets.Size = new System.Drawing.Size(260, 100);
			this.tvMacroSheets.TabIndex = 0;
			//
			//scWorkbookAndFormulaBar
			//
			this.scWorkbookAndFormulaBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scWorkbookAndFormulaBar.Location = new System.Drawing.Point(0, 0);
			this.scWorkbookAndFormulaBar.Margin = new System.Windows.Forms.Padding(2);
			this.scWorkbookAndFormulaBar.Name = "scWorkbookAndFormulaBar";
			this.scWorkbookAndFormulaBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			//scWorkbookAndFormulaBar.Panel1
			//
			this.scWorkbookAndFormulaBar.Panel1.Controls.Add(this.adminFormulaBar);
			this.scWorkbookAndFormulaBar.Panel1MinSize = 33;
			//
			//scWorkbookAndFormulaBar.Panel2
			//
			this.scWorkbookAndFormulaBar.Panel2.Controls.Add(this.adminWorkbook);
			this.scWorkbookAndFormulaBar.Size = new System.Drawing.Size(736, 427);
			this.scWorkbookAndFormulaBar.SplitterDistance = 33;
			this.scWorkbookAndFormulaBar.SplitterWidth = 3;
			this.scWorkbookAndFormulaBar.TabIndex = 12;
			//
			//rtbLog
			//
			this.rtbLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rtbLog.Location = new System.Drawing.Point(0, 0);
			this.rtbLog.Margin = new System.Windows.Forms.Padding(2);
			this.rtbLog.Name = "rtbLog";
			this.rtbLog.Size = new System.Drawing.Size(736, 110);
			this.rtbLog.TabIndex = 0;
			this.rtbLog.Text = "";
			//
			//MenuStrip1
			//
			this.MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miFile,
				this.miEdit,
				this.miView,
				this.miExtras,
				this.miHelp
			});
			this.MenuStrip1.Location = new System.Drawing.Point(0, 0);
			this.MenuStrip1.Name = "MenuStrip1";
			this.MenuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
			this.MenuStrip1.Size = new System.Drawing.Size(736, 24);
			this.MenuStrip1.TabIndex = 15;
			this.MenuStrip1.Text = "MenuStrip1";
			//
			//miFile
			//
			this.miFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miSave,
				this.miCopyMasterAssembly,
				this.ToolStripSeparator4,
				this.miEnd
			});
			this.miFile.Name = "miFile";
			this.miFile.Size = new System.Drawing.Size(46, 20);
			this.miFile.Text = "Datei";
			//
			//miSave
			//
			this.miSave.Image = global::TalteVan.My.Resources.Resources.Speichern;
			this.miSave.Name = "miSave";
			this.miSave.Size = new System.Drawing.Size(217, 22);
			this.miSave.Text = "Speichern";
			//
			//miCopyMasterAssembly
			//
			this.miCopyMasterAssembly.Image = global::TalteVan.My.Resources.Resources.copy;
			this.miCopyMasterAssembly.Name = "miCopyMasterAssembly";
			this.miCopyMasterAssembly.Size = new System.Drawing.Size(217, 22);
			this.miCopyMasterAssembly.Text = "Masterbaugruppe kopieren";
			this.miCopyMasterAssembly.ToolTipText = "Masterbaugruppe kopieren";
			//
			//ToolStripSeparator4
			//
			this.ToolStripSeparator4.Name = "ToolStripSeparator4";
			this.ToolStripSeparator4.Size = new System.Drawing.Size(214, 6);
			//
			//miEnd
			//
			this.miEnd.Image = global::TalteVan.My.Resources.Resources.cross;
			this.miEnd.Name = "miEnd";
			this.miEnd.Size = new System.Drawing.Size(217, 22);
			this.miEnd.Text = "Beenden";
			//
			//miEdit
			//
			this.miEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miSelect,
				this.miDefineCells,
				this.miRangeExplorer,
				this.tsbInsertRebuild
			});
			this.miEdit.Name = "miEdit";
			this.miEdit.Size = new System.Drawing.Size(75, 20);
			this.miEdit.Text = "Bearbeiten";
			//
			//miSelect
			//
			this.miSelect.Image = global::TalteVan.My.Resources.Resources.SelektionÜbernehmen;
			this.miSelect.Name = "miSelect";
			this.miSelect.Size = new System.Drawing.Size(280, 22);
			this.miSelect.Text = "Selektion übernehmen";
			//
			//miDefineCells
			//
			this.miDefineCells.Image = global::TalteVan.My.Resources.Resources.EingabezellenDefinieren;
			this.miDefineCells.Name = "miDefineCells";
			this.miDefineCells.Size = new System.Drawing.Size(280, 22);
			this.miDefineCells.Text = "Eingabezellen definieren";
			//
			//miRangeExplorer
			//
			this.miRangeExplorer.Image = global::TalteVan.My.Resources.Resources.RangeExplorer;
			this.miRangeExplorer.Name = "miRangeExplorer";
			this.miRangeExplorer.Size = new System.Drawing.Size(280, 22);
			this.miRangeExplorer.Text = "Range Explorer";
			//
			//tsbInsertRebuild
			//
			this.tsbInsertRebuild.Image = global::TalteVan.My.Resources.Resources.Refresh_16x;
			this.tsbInsertRebuild.Name = "tsbInsertRebuild";
			this.tsbInsertRebuild.Size = new System.Drawing.Size(280, 22);
			this.tsbInsertRebuild.Text = "Neuaufbau in selektierte Zeile einfügen";
			//
			//miView
			//
			this.miView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.miShowHideLog });
			this.miView.Name = "miView";
			this.miView.Size = new System.Drawing.Size(59, 20);
			this.miView.Text = "Ansicht";
			//
			//miShowHideLog
			//
			this.miShowHideLog.CheckOnClick = true;
			this.miShowHideLog.Image = global::TalteVan.My.Resources.Resources.Log;
			this.miShowHideLog.Name = "miShowHideLog";
			this.miShowHideLog.Size = new System.Drawing.Size(216, 22);
			this.miShowHideLog.Text = "Log anzeigen / ausblenden";
			//
			//miExtras
			//
			this.miExtras.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miTest,
				this.miTestToLine,
				this.miTestLine,
				this.ToolStripMenuItem1,
				this.miWorkbookDesigner
			});
			this.miExtras.Name = "miExtras";
			this.miExtras.Size = new System.Drawing.Size(50, 20);
			this.miExtras.Text = "Extras";
			//
			//miTest
			//
			this.miTest.Image = global::TalteVan.My.Resources.Resources.Testen;
			this.miTest.Name = "miTest";
			this.miTest.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.miTest.Size = new System.Drawing.Size(305, 22);
			this.miTest.Text = "Testen";
			//
			//miTestToLine
			//
			this.miTestToLine.Image = global::TalteVan.My.Resources.Resources.StepOver;
			this.miTestToLine.Name = "miTestToLine";
			this.miTestToLine.ShortcutKeys = (System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F11 | System.Windows.Forms.Keys.Shift);
			this.miTestToLine.Size = new System.Drawing.Size(305, 22);
			this.miTestToLine.Text = "Testen bis aktuelle Zeile";
			//
			//miTestLine
			//
			this.miTestLine.Image = global::TalteVan.My.Resources.Resources.StepIn;
			this.miTestLine.Name = "miTestLine";
			this.miTestLine.ShortcutKeys = System.Windows.Forms.Keys.F11;
			this.miTestLine.Size = new System.Drawing.Size(305, 22);
			this.miTestLine.Text = "Testen aktive Zeile";
			//
			//ToolStripMenuItem1
			//
			this.ToolStripMenuItem1.Name = "ToolStripMenuItem1";
			this.ToolStripMenuItem1.Size = new System.Drawing.Size(302, 6);
			//
			//miWorkbookDesigner
			//
			this.miWorkbookDesigner.Image = global::TalteVan.My.Resources.Resources.WorkbookDesigner;
			this.miWorkbookDesigner.Name = "miWorkbookDesigner";
			this.miWorkbookDesigner.Size = new System.Drawing.Size(305, 22);
			this.miWorkbookDesigner.Text = "Workbook Designer";
			//
			//miHelp
			//
			this.miHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miShowHelp,
				this.miInfo
			});
			this.miHelp.Name = "miHelp";
			this.miHelp.Size = new System.Drawing.Size(44, 20);
			this.miHelp.Text = "Hilfe";
			//
			//miShowHelp
			//
			this.miShowHelp.Image = global::TalteVan.My.Resources.Resources.Hilfe;
			this.miShowHelp.Name = "miShowHelp";
			this.miShowHelp.Size = new System.Drawing.Size(149, 22);
			this.miShowHelp.Text = "Hilfe anzeigen";
			//
			//miInfo
			//
			this.miInfo.Image = global::TalteVan.My.Resources.Resources.info;
			this.miInfo.Name = "miInfo";
			this.miInfo.Size = new System.Drawing.Size(149, 22);
			this.miInfo.Text = "Info";
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(736, 611);
			this.Controls.Add(this.scExcelAndLogAndToolstrip);
			this.Controls.Add(this.StatusStrip1);
			this.Controls.Add(this.MenuStrip1);
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.KeyPreview = true;
			this.MainMenuStrip = this.MenuStrip1;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(319, 267);
			this.Name = "ExcelAdmin";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "MacroSheet Administration";
			this.tstTools.ResumeLayout(false);
			this.tstTools.PerformLayout();
			this.StatusStrip1.ResumeLayout(false);
			this.StatusStrip1.PerformLayout();
			this.scExcelAndLogAndToolstrip.Panel1.ResumeLayout(false);
			this.scExcelAndLogAndToolstrip.Panel1.PerformLayout();
			this.scExcelAndLogAndToolstrip.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scExcelAndLogAndToolstrip)).EndInit();
			this.scExcelAndLogAndToolstrip.ResumeLayout(false);
			this.scTreeviewExcel.Panel1.ResumeLayout(false);
			this.scTreeviewExcel.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scTreeviewExcel)).EndInit();
			this.scTreeviewExcel.ResumeLayout(false);
			this.scWorkbookAndFormulaBar.Panel1.ResumeLayout(false);
			this.scWorkbookAndFormulaBar.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scWorkbookAndFormulaBar)).EndInit();
			this.scWorkbookAndFormulaBar.ResumeLayout(false);
			this.MenuStrip1.ResumeLayout(false);
			this.MenuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		internal virtual System.Windows.Forms.ToolStrip tstTools {
			get {
				return this._tstTools;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._tstTools = value;
			}
		}

		private System.Windows.Forms.ToolStrip _tstTools;
		internal virtual System.Windows.Forms.ToolStripButton tsbSave {
			get {
				return this._tsbSave;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbSave_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbSave = this._tsbSave;
				
				if (withEventsField__tsbSave != null) {
					withEventsField__tsbSave.Click -= value_Click;
					withEventsField__tsbSave.MouseHover -= value_MouseHover;
					withEventsField__tsbSave.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbSave = value;
				withEventsField__tsbSave = this._tsbSave;
				
				if (withEventsField__tsbSave != null) {
					withEventsField__tsbSave.Click += value_Click;
					withEventsField__tsbSave.MouseHover += value_MouseHover;
					withEventsField__tsbSave.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbSave;
		internal virtual System.Windows.Forms.ToolStripButton tsbSelect {
			get {
				return this._tsbSelect;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbSelect_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbSelect = this._tsbSelect;
				
				if (withEventsField__tsbSelect != null) {
					withEventsField__tsbSelect.Click -= value_Click;
					withEventsField__tsbSelect.MouseHover -= value_MouseHover;
					withEventsField__tsbSelect.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbSelect = value;
				withEventsField__tsbSelect = this._tsbSelect;
				
				if (withEventsField__tsbSelect != null) {
					withEventsField__tsbSelect.Click += value_Click;
					withEventsField__tsbSelect.MouseHover += value_MouseHover;
					withEventsField__tsbSelect.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbSelect;
		internal virtual System.Windows.Forms.ToolStripButton tsbDefineCells {
			get {
				return this._tsbDefineCells;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbInputCells_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbDefineCells = this._tsbDefineCells;
				
				if (withEventsField__tsbDefineCells != null) {
					withEventsField__tsbDefineCells.Click -= value_Click;
					withEventsField__tsbDefineCells.MouseHover -= value_MouseHover;
					withEventsField__tsbDefineCells.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbDefineCells = value;
				withEventsField__tsbDefineCells = this._tsbDefineCells;
				
				if (withEventsField__tsbDefineCells != null) {
					withEventsField__tsbDefineCells.Click += value_Click;
					withEventsField__tsbDefineCells.MouseHover += value_MouseHover;
					withEventsField__tsbDefineCells.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbDefineCells;
		internal virtual System.Windows.Forms.ToolStripButton tsbTest {
			get {
				return this._tsbTest;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbTest_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbTest = this._tsbTest;
				
				if (withEventsField__tsbTest != null) {
					withEventsField__tsbTest.Click -= value_Click;
					withEventsField__tsbTest.MouseHover -= value_MouseHover;
					withEventsField__tsbTest.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbTest = value;
				withEventsField__tsbTest = this._tsbTest;
				
				if (withEventsField__tsbTest != null) {
					withEventsField__tsbTest.Click += value_Click;
					withEventsField__tsbTest.MouseHover += value_MouseHover;
					withEventsField__tsbTest.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbTest;
		internal virtual System.Windows.Forms.ToolStripButton tsbWbDesigner {
			get {
				return this._tsbWbDesigner;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbWbDesigner_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbWbDesigner = this._tsbWbDesigner;
				
				if (withEventsField__tsbWbDesigner != null) {
					withEventsField__tsbWbDesigner.Click -= value_Click;
					withEventsField__tsbWbDesigner.MouseHover -= value_MouseHover;
					withEventsField__tsbWbDesigner.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbWbDesigner = value;
				withEventsField__tsbWbDesigner = this._tsbWbDesigner;
				
				if (withEventsField__tsbWbDesigner != null) {
					withEventsField__tsbWbDesigner.Click += value_Click;
					withEventsField__tsbWbDesigner.MouseHover += value_MouseHover;
					withEventsField__tsbWbDesigner.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbWbDesigner;
		internal virtual System.Windows.Forms.ToolStripSeparator ToolStripSeparator1 {
			get {
				return this._ToolStripSeparator1;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._ToolStripSeparator1 = value;
			}
		}

		private System.Windows.Forms.ToolStripSeparator _ToolStripSeparator1;
		internal virtual System.Windows.Forms.ToolStripSeparator ToolStripSeparator2 {
			get {
				return this._ToolStripSeparator2;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._ToolStripSeparator2 = value;
			}
		}

		private System.Windows.Forms.ToolStripSeparator _ToolStripSeparator2;
		internal virtual System.Windows.Forms.StatusStrip StatusStrip1 {
			get {
				return this._StatusStrip1;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._StatusStrip1 = value;
			}
		}

		private System.Windows.Forms.StatusStrip _StatusStrip1;
		internal virtual System.Windows.Forms.ToolStripButton tsbHelp {
			get {
				return this._tsbHelp;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbHelp_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbHelp = this._tsbHelp;
				
				if (withEventsField__tsbHelp != null) {
					withEventsField__tsbHelp.Click -= value_Click;
					withEventsField__tsbHelp.MouseHover -= value_MouseHover;
					withEventsField__tsbHelp.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbHelp = value;
				withEventsField__tsbHelp = this._tsbHelp;
				
				if (withEventsField__tsbHelp != null) {
					withEventsField__tsbHelp.Click += value_Click;
					withEventsField__tsbHelp.MouseHover += value_MouseHover;
					withEventsField__tsbHelp.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbHelp;
		private SpreadsheetGear.Windows.Forms.WorkbookView adminWorkbook {
			get {
				return this._adminWorkbook;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				SpreadsheetGear.Windows.Forms.RangeSelectionChangedEventHandler value_RangeSelectionChanged = this.excelSheetAdmin_RangeSelectionChanged;
				SpreadsheetGear.Windows.Forms.WorkbookView withEventsField__excelSheetAdmin = this._adminWorkbook;
				
				if (withEventsField__excelSheetAdmin != null) {
					withEventsField__excelSheetAdmin.RangeSelectionChanged -= value_RangeSelectionChanged;
				}
				
				this._adminWorkbook = value;
				withEventsField__excelSheetAdmin = this._adminWorkbook;
				
				if (withEventsField__excelSheetAdmin != null) {
					withEventsField__excelSheetAdmin.RangeSelectionChanged += value_RangeSelectionChanged;
				}
			}
		}
		private SpreadsheetGear.Windows.Forms.WorkbookView _adminWorkbook;
		internal virtual System.Windows.Forms.ToolStripStatusLabel statusLabel {
			get {
				return this._statusLabel;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._statusLabel = value;
			}
		}

		private System.Windows.Forms.ToolStripStatusLabel _statusLabel;
		internal virtual System.Windows.Forms.ToolStripButton tsbShowHideLog {
			get {
				return this._tsbShowHideLog;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbLog_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbShowHideLog = this._tsbShowHideLog;
				
				if (withEventsField__tsbShowHideLog != null) {
					withEventsField__tsbShowHideLog.Click -= value_Click;
					withEventsField__tsbShowHideLog.MouseHover -= value_MouseHover;
					withEventsField__tsbShowHideLog.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbShowHideLog = value;
				withEventsField__tsbShowHideLog = this._tsbShowHideLog;
				
				if (withEventsField__tsbShowHideLog != null) {
					withEventsField__tsbShowHideLog.Click += value_Click;
					withEventsField__tsbShowHideLog.MouseHover += value_MouseHover;
					withEventsField__tsbShowHideLog.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbShowHideLog;
		internal virtual System.Windows.Forms.SplitContainer scExcelAndLogAndToolstrip {
			get {
				return this._scExcelAndLogAndToolstrip;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._scExcelAndLogAndToolstrip = value;
			}
		}

		private System.Windows.Forms.SplitContainer _scExcelAndLogAndToolstrip;
		internal virtual System.Windows.Forms.SplitContainer scTreeviewExcel {
			get {
				return this._scTreeviewExcel;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._scTreeviewExcel = value;
			}
		}

		private System.Windows.Forms.SplitContainer _scTreeviewExcel;
		internal virtual System.Windows.Forms.TreeView tvMacroSheets {
			get {
				return this._tvMacroSheets;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.Windows.Forms.TreeViewEventHandler value_AfterSelect = this.tvMacroSheets_AfterSelect;
				System.Windows.Forms.TreeView withEventsField__tvMacroSheets = this._tvMacroSheets;
				
				if (withEventsField__tvMacroSheets != null) {
					withEventsField__tvMacroSheets.AfterSelect -= value_AfterSelect;
				}
				
				this._tvMacroSheets = value;
				withEventsField__tvMacroSheets = this._tvMacroSheets;
				
				if (withEventsField__tvMacroSheets != null) {
					withEventsField__tvMacroSheets.AfterSelect += value_AfterSelect;
				}
			}
		}
		private System.Windows.Forms.TreeView _tvMacroSheets;
		internal virtual System.Windows.Forms.MenuStrip MenuStrip1 {
			get {
				return this._MenuStrip1;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._MenuStrip1 = value;
			}
		}

		private System.Windows.Forms.MenuStrip _MenuStrip1;
		internal virtual System.Windows.Forms.ToolStripMenuItem miFile {
			get {
				return this._miFile;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._miFile = value;
			}
		}

		private System.Windows.Forms.ToolStripMenuItem _miFile;
		internal virtual System.Windows.Forms.ToolStripMenuItem miSave {
			get {
				return this._miSave;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbSave_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miSave = this._miSave;
				
				if (withEventsField__miSave != null) {
					withEventsField__miSave.Click -= value_Click;
					withEventsField__miSave.MouseHover -= value_MouseHover;
					withEventsField__miSave.MouseLeave -= value_MouseLeave;
				}
				
				this._miSave = value;
				withEventsField__miSave = this._miSave;
				
				if (withEventsField__miSave != null) {
					withEventsField__miSave.Click += value_Click;
					withEventsField__miSave.MouseHover += value_MouseHover;
					withEventsField__miSave.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miSave;
		internal virtual System.Windows.Forms.ToolStripMenuItem miEnd {
			get {
				return this._miEnd;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.miEnd_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miEnd = this._miEnd;
				
				if (withEventsField__miEnd != null) {
					withEventsField__miEnd.Click -= value_Click;
					withEventsField__miEnd.MouseHover -= value_MouseHover;
					withEventsField__miEnd.MouseLeave -= value_MouseLeave;
				}
				
				this._miEnd = value;
				withEventsField__miEnd = this._miEnd;
				
				if (withEventsField__miEnd != null) {
					withEventsField__miEnd.Click += value_Click;
					withEventsField__miEnd.MouseHover += value_MouseHover;
					withEventsField__miEnd.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miEnd;
		internal virtual System.Windows.Forms.ToolStripMenuItem miEdit {
			get {
				return this._miEdit;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._miEdit = value;
			}
		}

		private System.Windows.Forms.ToolStripMenuItem _miEdit;
		internal virtual System.Windows.Forms.ToolStripMenuItem miSelect {
			get {
				return this._miSelect;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbSelect_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miSelect = this._miSelect;
				
				if (withEventsField__miSelect != null) {
					withEventsField__miSelect.Click -= value_Click;
					withEventsField__miSelect.MouseHover -= value_MouseHover;
					withEventsField__miSelect.MouseLeave -= value_MouseLeave;
				}
				
				this._miSelect = value;
				withEventsField__miSelect = this._miSelect;
				
				if (withEventsField__miSelect != null) {
					withEventsField__miSelect.Click += value_Click;
					withEventsField__miSelect.MouseHover += value_MouseHover;
					withEventsField__miSelect.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miSelect;
		internal virtual System.Windows.Forms.ToolStripMenuItem miDefineCells {
			get {
				return this._miDefineCells;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbInputCells_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miDefineCells = this._miDefineCells;
				
				if (withEventsField__miDefineCells != null) {
					withEventsField__miDefineCells.Click -= value_Click;
					withEventsField__miDefineCells.MouseHover -= value_MouseHover;
					withEventsField__miDefineCells.MouseLeave -= value_MouseLeave;
				}
				
				this._miDefineCells = value;
				withEventsField__miDefineCells = this._miDefineCells;
				
				if (withEventsField__miDefineCells != null) {
					withEventsField__miDefineCells.Click += value_Click;
					withEventsField__miDefineCells.MouseHover += value_MouseHover;
					withEventsField__miDefineCells.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miDefineCells;
		internal virtual System.Windows.Forms.ToolStripMenuItem miView {
			get {
				return this._miView;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._miView = value;
			}
		}

		private System.Windows.Forms.ToolStripMenuItem _miView;
		internal virtual System.Windows.Forms.ToolStripMenuItem miShowHideLog {
			get {
				return this._miShowHideLog;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbLog_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miShowHideLog = this._miShowHideLog;
				
				if (withEventsField__miShowHideLog != null) {
					withEventsField__miShowHideLog.Click -= value_Click;
					withEventsField__miShowHideLog.MouseHover -= value_MouseHover;
					withEventsField__miShowHideLog.MouseLeave -= value_MouseLeave;
				}
				
				this._miShowHideLog = value;
				withEventsField__miShowHideLog = this._miShowHideLog;
				
				if (withEventsField__miShowHideLog != null) {
					withEventsField__miShowHideLog.Click += value_Click;
					withEventsField__miShowHideLog.MouseHover += value_MouseHover;
					withEventsField__miShowHideLog.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miShowHideLog;
		internal virtual System.Windows.Forms.ToolStripMenuItem miExtras {
			get {
				return this._miExtras;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._miExtras = value;
			}
		}

		private System.Windows.Forms.ToolStripMenuItem _miExtras;
		internal virtual System.Windows.Forms.ToolStripMenuItem miTest {
			get {
				return this._miTest;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbTest_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miTest = this._miTest;
				
				if (withEventsField__miTest != null) {
					withEventsField__miTest.Click -= value_Click;
					withEventsField__miTest.MouseHover -= value_MouseHover;
					withEventsField__miTest.MouseLeave -= value_MouseLeave;
				}
				
				this._miTest = value;
				withEventsField__miTest = this._miTest;
				
				if (withEventsField__miTest != null) {
					withEventsField__miTest.Click += value_Click;
					withEventsField__miTest.MouseHover += value_MouseHover;
					withEventsField__miTest.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miTest;
		internal virtual System.Windows.Forms.ToolStripMenuItem miWorkbookDesigner {
			get {
				return this._miWorkbookDesigner;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbWbDesigner_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miWorkbookDesigner = this._miWorkbookDesigner;
				
				if (withEventsField__miWorkbookDesigner != null) {
					withEventsField__miWorkbookDesigner.Click -= value_Click;
					withEventsField__miWorkbookDesigner.MouseHover -= value_MouseHover;
					withEventsField__miWorkbookDesigner.MouseLeave -= value_MouseLeave;
				}
				
				this._miWorkbookDesigner = value;
				withEventsField__miWorkbookDesigner = this._miWorkbookDesigner;
				
				if (withEventsField__miWorkbookDesigner != null) {
					withEventsField__miWorkbookDesigner.Click += value_Click;
					withEventsField__miWorkbookDesigner.MouseHover += value_MouseHover;
					withEventsField__miWorkbookDesigner.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miWorkbookDesigner;
		internal virtual System.Windows.Forms.ToolStripMenuItem miHelp {
			get {
				return this._miHelp;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._miHelp = value;
			}
		}

		private System.Windows.Forms.ToolStripMenuItem _miHelp;
		internal virtual System.Windows.Forms.ToolStripMenuItem miShowHelp {
			get {
				return this._miShowHelp;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbHelp_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miShowHelp = this._miShowHelp;
				
				if (withEventsField__miShowHelp != null) {
					withEventsField__miShowHelp.Click -= value_Click;
					withEventsField__miShowHelp.MouseHover -= value_MouseHover;
					withEventsField__miShowHelp.MouseLeave -= value_MouseLeave;
				}
				
				this._miShowHelp = value;
				withEventsField__miShowHelp = this._miShowHelp;
				
				if (withEventsField__miShowHelp != null) {
					withEventsField__miShowHelp.Click += value_Click;
					withEventsField__miShowHelp.MouseHover += value_MouseHover;
					withEventsField__miShowHelp.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miShowHelp;
		internal virtual System.Windows.Forms.ToolStripMenuItem miInfo {
			get {
				return this._miInfo;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.miInfo_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miInfo = this._miInfo;
				
				if (withEventsField__miInfo != null) {
					withEventsField__miInfo.Click -= value_Click;
					withEventsField__miInfo.MouseHover -= value_MouseHover;
					withEventsField__miInfo.MouseLeave -= value_MouseLeave;
				}
				
				this._miInfo = value;
				withEventsField__miInfo = this._miInfo;
				
				if (withEventsField__miInfo != null) {
					withEventsField__miInfo.Click += value_Click;
					withEventsField__miInfo.MouseHover += value_MouseHover;
					withEventsField__miInfo.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miInfo;
		internal virtual System.Windows.Forms.ToolStripSeparator ToolStripSeparator3 {
			get {
				return this._ToolStripSeparator3;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._ToolStripSeparator3 = value;
			}
		}

		private System.Windows.Forms.ToolStripSeparator _ToolStripSeparator3;
		internal virtual System.Windows.Forms.ToolStripSeparator ToolStripSeparator4 {
			get {
				return this._ToolStripSeparator4;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._ToolStripSeparator4 = value;
			}
		}

		private System.Windows.Forms.ToolStripSeparator _ToolStripSeparator4;
		internal virtual System.Windows.Forms.ToolStripStatusLabel infoLabel {
			get {
				return this._infoLabel;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._infoLabel = value;
			}
		}

		private System.Windows.Forms.ToolStripStatusLabel _infoLabel;
		internal virtual System.Windows.Forms.RichTextBox rtbLog {
			get {
				return this._rtbLog;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._rtbLog = value;
			}
		}

		private System.Windows.Forms.RichTextBox _rtbLog;
		internal virtual System.Windows.Forms.ToolStripMenuItem miCopyMasterAssembly {
			get {
				return this._miCopyMasterAssembly;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.EventHandler value_Click = tsbCopyMacroSheet_Click;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miMacroSheet = this._miCopyMasterAssembly;
				if (withEventsField__miMacroSheet != null) {
					withEventsField__miMacroSheet.MouseHover -= value_MouseHover;
					withEventsField__miMacroSheet.MouseLeave -= value_MouseLeave;
					withEventsField__miMacroSheet.Click -= value_Click;
				}
				_miCopyMasterAssembly = value;
				withEventsField__miMacroSheet = _miCopyMasterAssembly;
				if (withEventsField__miMacroSheet != null) {
					withEventsField__miMacroSheet.MouseHover += value_MouseHover;
					withEventsField__miMacroSheet.MouseLeave += value_MouseLeave;
					withEventsField__miMacroSheet.Click += value_Click;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miCopyMasterAssembly;
		internal virtual System.Windows.Forms.SplitContainer scWorkbookAndFormulaBar {
			get {
				return this._scWorkbookAndFormulaBar;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._scWorkbookAndFormulaBar = value;
			}
		}

		private System.Windows.Forms.SplitContainer _scWorkbookAndFormulaBar;
		internal virtual System.Windows.Forms.ToolStripButton tsbTestToLine {
			get {
				return this._tsbTestToLine;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbTest_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbTestToLine = this._tsbTestToLine;
				
				if (withEventsField__tsbTestToLine != null) {
					withEventsField__tsbTestToLine.Click -= value_Click;
					withEventsField__tsbTestToLine.MouseHover -= value_MouseHover;
					withEventsField__tsbTestToLine.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbTestToLine = value;
				withEventsField__tsbTestToLine = this._tsbTestToLine;
				
				if (withEventsField__tsbTestToLine != null) {
					withEventsField__tsbTestToLine.Click += value_Click;
					withEventsField__tsbTestToLine.MouseHover += value_MouseHover;
					withEventsField__tsbTestToLine.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbTestToLine;
		internal virtual System.Windows.Forms.ToolStripButton tsbTestLine {
			get {
				return this._tsbTestLine;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbTest_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripButton withEventsField__tsbTestLine = this._tsbTestLine;
				
				if (withEventsField__tsbTestLine != null) {
					withEventsField__tsbTestLine.Click -= value_Click;
					withEventsField__tsbTestLine.MouseHover -= value_MouseHover;
					withEventsField__tsbTestLine.MouseLeave -= value_MouseLeave;
				}
				
				this._tsbTestLine = value;
				withEventsField__tsbTestLine = this._tsbTestLine;
				
				if (withEventsField__tsbTestLine != null) {
					withEventsField__tsbTestLine.Click += value_Click;
					withEventsField__tsbTestLine.MouseHover += value_MouseHover;
					withEventsField__tsbTestLine.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbTestLine;
		private SpreadsheetGear.Windows.Forms.FormulaBar adminFormulaBar {
			get {
				return this._adminFormulaBar;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._adminFormulaBar = value;
			}
		}

		private SpreadsheetGear.Windows.Forms.FormulaBar _adminFormulaBar;
		internal virtual System.Windows.Forms.ToolStripSeparator ToolStripSeparator5 {
			get {
				return this._ToolStripSeparator5;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._ToolStripSeparator5 = value;
			}
		}

		private System.Windows.Forms.ToolStripSeparator _ToolStripSeparator5;
		internal virtual System.Windows.Forms.ToolStripMenuItem miTestToLine {
			get {
				return this._miTestToLine;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbTest_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miTestToLine = this._miTestToLine;
				
				if (withEventsField__miTestToLine != null) {
					withEventsField__miTestToLine.Click -= value_Click;
					withEventsField__miTestToLine.MouseHover -= value_MouseHover;
					withEventsField__miTestToLine.MouseLeave -= value_MouseLeave;
				}
				
				this._miTestToLine = value;
				withEventsField__miTestToLine = this._miTestToLine;
				
				if (withEventsField__miTestToLine != null) {
					withEventsField__miTestToLine.Click += value_Click;
					withEventsField__miTestToLine.MouseHover += value_MouseHover;
					withEventsField__miTestToLine.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miTestToLine;
		internal virtual System.Windows.Forms.ToolStripMenuItem miTestLine {
			get {
				return this._miTestLine;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbTest_Click;
				System.EventHandler value_MouseHover = this.uiButton_MouseHover;
				System.EventHandler value_MouseLeave = this.uiButton_MouseLeave;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miTestLine = this._miTestLine;
				
				if (withEventsField__miTestLine != null) {
					withEventsField__miTestLine.Click -= value_Click;
					withEventsField__miTestLine.MouseHover -= value_MouseHover;
					withEventsField__miTestLine.MouseLeave -= value_MouseLeave;
				}
				
				this._miTestLine = value;
				withEventsField__miTestLine = this._miTestLine;
				
				if (withEventsField__miTestLine != null) {
					withEventsField__miTestLine.Click += value_Click;
					withEventsField__miTestLine.MouseHover += value_MouseHover;
					withEventsField__miTestLine.MouseLeave += value_MouseLeave;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miTestLine;
		internal virtual System.Windows.Forms.ToolStripSeparator ToolStripMenuItem1 {
			get {
				return this._ToolStripMenuItem1;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._ToolStripMenuItem1 = value;
			}
		}

		private System.Windows.Forms.ToolStripSeparator _ToolStripMenuItem1;
		private System.Windows.Forms.ToolStripProgressBar tspbProgress {
			get {
				return this._tspbProgress;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._tspbProgress = value;
			}
		}

		private System.Windows.Forms.ToolStripProgressBar _tspbProgress;
		internal virtual System.Windows.Forms.ToolStripButton tsbRangeExplorer {
			get {
				return this._tsbRangeExplorer;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbRangeExplorer_Click;
				System.Windows.Forms.ToolStripButton withEventsField__tsbRangeExplorer = this._tsbRangeExplorer;
				
				if (withEventsField__tsbRangeExplorer != null) {
					withEventsField__tsbRangeExplorer.Click -= value_Click;
				}
				
				this._tsbRangeExplorer = value;
				withEventsField__tsbRangeExplorer = this._tsbRangeExplorer;
				
				if (withEventsField__tsbRangeExplorer != null) {
					withEventsField__tsbRangeExplorer.Click += value_Click;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _tsbRangeExplorer;
		internal virtual System.Windows.Forms.ToolStripMenuItem miRangeExplorer {
			get {
				return this._miRangeExplorer;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbRangeExplorer_Click;
				System.Windows.Forms.ToolStripMenuItem withEventsField__miRangeExplorer = this._miRangeExplorer;
				
				if (withEventsField__miRangeExplorer != null) {
					withEventsField__miRangeExplorer.Click -= value_Click;
				}
				
				this._miRangeExplorer = value;
				withEventsField__miRangeExplorer = this._miRangeExplorer;
				
				if (withEventsField__miRangeExplorer != null) {
					withEventsField__miRangeExplorer.Click += value_Click;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _miRangeExplorer;
		internal virtual System.Windows.Forms.ToolStripMenuItem tsbInsertRebuild {
			get {
				return this._tsbInsertRebuild;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbInsertRebuild_Click;
				System.Windows.Forms.ToolStripMenuItem withEventsField__tsbInsertRebuild = this._tsbInsertRebuild;
				
				if (withEventsField__tsbInsertRebuild != null) {
					withEventsField__tsbInsertRebuild.Click -= value_Click;
				}
				
				this._tsbInsertRebuild = value;
				withEventsField__tsbInsertRebuild = this._tsbInsertRebuild;
				
				if (withEventsField__tsbInsertRebuild != null) {
					withEventsField__tsbInsertRebuild.Click += value_Click;
				}
			}
		}
		private System.Windows.Forms.ToolStripMenuItem _tsbInsertRebuild;
		internal virtual System.Windows.Forms.ToolStripButton miInsertRefresh {
			get {
				return this._miInsertRefresh;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler value_Click = this.tsbInsertRebuild_Click;
				System.Windows.Forms.ToolStripButton withEventsField__miInsertRefresh = this._miInsertRefresh;
				
				if (withEventsField__miInsertRefresh != null) {
					withEventsField__miInsertRefresh.Click -= value_Click;
				}
				
				this._miInsertRefresh = value;
				withEventsField__miInsertRefresh = this._miInsertRefresh;
				
				if (withEventsField__miInsertRefresh != null) {
					withEventsField__miInsertRefresh.Click += value_Click;
				}
			}
		}
		private System.Windows.Forms.ToolStripButton _miInsertRefresh;
	}
	
}
