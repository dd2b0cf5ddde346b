/*
 * Edits the hyperlink of the target range through a link-type combo box and per-type groups of
 * text boxes. LoadFromHyperlink copies the first existing hyperlink into the fields.
 * ApplyHyperlink builds address and sub-address strings with the context's link formatter, then
 * runs an insert or remove command. The combo box index is the shared state: it decides which
 * group is shown and enabled, what is validated and what is written. Four editors each pair a
 * required text box and label with extra controls, and they are refreshed after every load and
 * panel switch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

internal class HyperlinkPanel : PanelBase {
	private AppliesToEditor webAddressEditor;
	private AppliesToEditor emailAddressEditor;
	private AppliesToEditor existingFileEditor;
	private AppliesToEditor currentWorkbookEditor;
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
	private System.Windows.Forms.Label labelTextToDisplay;
	private System.Windows.Forms.TextBox textBoxTextToDisplay;
	private System.Windows.Forms.Label labelScreenTip;
	private System.Windows.Forms.TextBox textBoxScreenTip;
	private System.Windows.Forms.Label labelLinkTo;
	private System.Windows.Forms.ComboBox comboBoxLinkTo;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelEmailAddress;
	private System.Windows.Forms.Label labelEmailAddress;
	private System.Windows.Forms.Label labelEmailSubject;
	private System.Windows.Forms.TextBox textBoxEmailAddress;
	private System.Windows.Forms.TextBox textBoxEmailSubject;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelExistingFile;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCurrentWorkbook;
	private System.Windows.Forms.Label labelFilename;
	private System.Windows.Forms.TextBox textBoxFilename;
	private System.Windows.Forms.Label labelCellReference;
	private System.Windows.Forms.TextBox textBoxCellReference;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelWebAddress;
	private System.Windows.Forms.Label labelWebAddress;
	private System.Windows.Forms.TextBox textBoxWebAddress;
	private System.Windows.Forms.Label labelFilenameBookmark;
	private System.Windows.Forms.TextBox textBoxFilenameBookmark;
	private System.Windows.Forms.Label labelWebAddressBookmark;
	private System.Windows.Forms.TextBox textBoxWebAddressBookmark;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOptions;

	public HyperlinkPanel() : this(null) {
	}

	/// <summary>
	/// Each editor gets its type's required box and label plus that type's secondary box, if any.
	/// The display-text and screen-tip boxes are added to all four editors, so those shared boxes
	/// belong to every editor at once.
	/// </summary>
	internal HyperlinkPanel(ParentHost host) : base(host) {
		InitializeComponent();
		hyperlinkSettings = new HyperlinkSettings();
		webAddressEditor = CreateEditor(textBoxWebAddress, labelWebAddress, true);
		webAddressEditor.AddControl(textBoxWebAddressBookmark);
		webAddressEditor.AddControl(textBoxTextToDisplay);
		webAddressEditor.AddControl(textBoxScreenTip);
		emailAddressEditor = CreateEditor(textBoxEmailAddress, labelEmailAddress, true);
		emailAddressEditor.AddControl(textBoxEmailSubject);
		emailAddressEditor.AddControl(textBoxTextToDisplay);
		emailAddressEditor.AddControl(textBoxScreenTip);
		existingFileEditor = CreateEditor(textBoxFilename, labelFilename, true);
		existingFileEditor.AddControl(textBoxFilenameBookmark);
		existingFileEditor.AddControl(textBoxTextToDisplay);
		existingFileEditor.AddControl(textBoxScreenTip);
		currentWorkbookEditor = CreateEditor(textBoxCellReference, labelCellReference, true);
		currentWorkbookEditor.AddControl(textBoxTextToDisplay);
		currentWorkbookEditor.AddControl(textBoxScreenTip);
	}

	/// <summary>
	/// The host decides enablement for the current target, so the whole panel follows it.
	/// </summary>
	internal override void RefreshEnabledState() {
		Enabled = GetHost().IsEnabledFor(GetTarget());
	}

	/// <summary>
	/// Nothing is touched unless hyperlinkSettings.Update reports true for the current context.
	/// When it does, every text box is reassigned. Fields of the link types not loaded receive
	/// null, which clears values left from an earlier selection.
	/// </summary>
	internal override void LoadFromHyperlink() {
		if (hyperlinkSettings.Update(GetContext())) {
			LinkType linkType = LinkType.None;
			string text = null;
			string text2 = null;
			string text3 = null;
			string text4 = null;
			string text5 = null;
			string text6 = null;
			string text7 = null;
			string text8 = null;
			string text9 = null;
			if (hyperlinkSettings.IsDetermined()) {
				linkType = hyperlinkSettings.GetLinkType();
				if (linkType != LinkType.None) {
					IHyperlink hyperlink = CurrentHyperlink;
					switch (linkType) {
					case LinkType.WebAddress:
					// The default label shares the web branch, so any link type not listed below
					// loads into the web fields.
					default:
						text = Formatter.GetWebAddress(hyperlink);
						text2 = Formatter.GetWebBookmark(hyperlink);
						break;
					case LinkType.EmailAddress:
						text3 = Formatter.GetEmailAddress(hyperlink);
						text4 = Formatter.GetEmailSubject(hyperlink);
						break;
					case LinkType.ExistingFile:
						text5 = Formatter.GetFileName(hyperlink);
						text6 = Formatter.GetFileBookmark(hyperlink);
						break;
					case LinkType.CurrentWorkbook:
						text7 = Formatter.GetCellReference(hyperlink);
						break;
					}
					// Display text and screen tip are read for every link type other than None.
					text8 = hyperlink.TextToDisplay;
					text9 = hyperlink.ScreenTip;
				}
			}
			if (hyperlinkSettings.IsDetermined()) {
				// Assigning the type changes the combo index, which raises SelectedIndexChanged
				// and rebuilds the visible panels when the index actually changes.
				SelectedLinkType = linkType;
			} else {
				// With undetermined settings the selection is cleared to -1. If it was already -1,
				// no SelectedIndexChanged event fires, so the panels are rebuilt directly.
				int selectedIndex = comboBoxLinkTo.SelectedIndex;
				comboBoxLinkTo.SelectedIndex = -1;
				if (selectedIndex == -1) {
					UpdateVisiblePanels();
				}
			}
			textBoxWebAddress.Text = text;
			textBoxWebAddressBookmark.Text = text2;
			textBoxEmailAddress.Text = text3;
			textBoxEmailSubject.Text = text4;
			textBoxFilename.Text = text5;
			textBoxFilenameBookmark.Text = text6;
			textBoxCellReference.Text = text7;
			textBoxTextToDisplay.Text = text8;
			textBoxScreenTip.Text = text9;
			UpdateEditors();
		}
	}

	/// <summary>
	/// Runs only when the target is editable. Text to display and screen tip are taken for all
	/// types. Address and sub-address depend on the type: email folds the subject into the address
	/// and has no sub-address, while a workbook place has only a sub-address.
	/// </summary>
	internal override void ApplyHyperlink(object context) {
		if (CanApply) {
			LinkType linkType = SelectedLinkType;
			string text = null;
			string text2 = null;
			string text3 = textBoxScreenTip.Text;
			string text4 = textBoxTextToDisplay.Text;
			switch (linkType) {
			case LinkType.WebAddress:
				text = Formatter.MakeWebAddress(textBoxWebAddress.Text);
				text2 = Formatter.MakeWebSubAddress(textBoxWebAddressBookmark.Text);
				break;
			case LinkType.EmailAddress:
				text = Formatter.MakeEmailAddress(textBoxEmailAddress.Text, textBoxEmailSubject.Text);
				break;
			case LinkType.ExistingFile:
				text = Formatter.MakeFileAddress(textBoxFilename.Text);
				text2 = Formatter.MakeFileSubAddress(textBoxFilenameBookmark.Text);
				break;
			case LinkType.CurrentWorkbook:
				text2 = Formatter.MakeWorkbookSubAddress(textBoxCellReference.Text);
				break;
			}
			// None removes the range's hyperlinks, but only when at least one exists, so no remove
			// command runs on an unlinked range.
			if (linkType != LinkType.None) {
				InsertHyperlinkCommand insertCommand = new InsertHyperlinkCommand(Range);
				HyperlinkSettings settings = insertCommand.GetSettings();
				settings.SetAddress(text);
				settings.SetSubAddress(text2);
				settings.SetScreenTip(text3);
				settings.SetTextToDisplay(text4);
				ExecuteCommand(insertCommand);
			} else if (Hyperlinks.Count > 0) {
				RemoveHyperlinkCommand command = new RemoveHyperlinkCommand(Range);
				ExecuteCommand(command);
			}
		}
	}

	/// <summary>
	/// None always passes. Each other type needs its main box to be non-empty. A workbook reference
	/// must also parse against the range when the target is editable. For example, an empty
	/// reference box fails before parsing is tried.
	/// </summary>
	internal override bool HasRequiredValue(object context) {
		bool result = true;
		switch (SelectedLinkType) {
		case LinkType.WebAddress:
			result = textBoxWebAddress.TextLength > 0;
			break;
		case LinkType.EmailAddress:
			result = textBoxEmailAddress.TextLength > 0;
			break;
		case LinkType.ExistingFile:
			result = textBoxFilename.TextLength > 0;
			break;
		case LinkType.CurrentWorkbook:
			result = textBoxCellReference.TextLength > 0;
			if (result && CanApply) {
				result = ReferenceParser.Parse(Range, textBoxCellReference.Text) != null;
			}
			break;
		}
		return result;
	}

	internal override PanelCategory Category {
		get {
			return PanelCategory.Hyperlink;
		}
	}

	internal override string Instructions {
		get {
			return "Select or enter hyperlink options";
		}
	}

	/// <summary>
	/// A change notification is raised here only when None is chosen.
	/// </summary>
	private void comboBoxLinkTo_SelectedIndexChanged(object sender, EventArgs e) {
		UpdateVisiblePanels();
		if (SelectedLinkType == LinkType.None) {
			NotifyChanged(sender);
		}
	}

	private bool CanApply {
		get {
			return GetTarget().IsEditable();
		}
	}

	/// <summary>
	/// Only the first hyperlink of the range is used. The result is null when the range has none.
	/// </summary>
	private IHyperlink CurrentHyperlink {
		get {
			if (Hyperlinks.Count <= 0) {
				return null;
			}
			return Hyperlinks[0];
		}
	}

	private IHyperlinks Hyperlinks {
		get {
			return Range.Hyperlinks;
		}
	}

	private LinkFormatter Formatter {
		get {
			return GetContext().GetLinkFormatter();
		}
	}

	private IRange Range {
		get {
			return GetTarget().GetRange();
		}
	}

	/// <summary>
	/// The index follows the combo item order set in InitializeComponent: 0 None, 1 web, 2 email, 3
	/// file, 4 workbook. Index -1 (no selection) reads as None.
	/// </summary>
	private LinkType SelectedLinkType {
		get {
			switch (comboBoxLinkTo.SelectedIndex) {
			default:
				return LinkType.None;
			case 1:
				return LinkType.WebAddress;
			case 2:
				return LinkType.EmailAddress;
			case 3:
				return LinkType.ExistingFile;
			case 4:
				return LinkType.CurrentWorkbook;
			}
		}
		// Any value not listed, None included, selects index 0. For example, CurrentWorkbook
		// selects 4, "Place in This Workbook".
		set {
			int selectedIndex = 0;
			switch (value) {
			case LinkType.WebAddress:
				selectedIndex = 1;
				break;
			case LinkType.EmailAddress:
				selectedIndex = 2;
				break;
			case LinkType.ExistingFile:
				selectedIndex = 3;
				break;
			case LinkType.CurrentWorkbook:
				selectedIndex = 4;
				break;
			}
			comboBoxLinkTo.SelectedIndex = selectedIndex;
		}
	}

	/// <summary>
	/// Every group is hidden first and exactly one type group is shown. None shows the web group,
	/// but with every group disabled, so the fields stay visible yet cannot be edited.
	/// </summary>
	private void UpdateVisiblePanels() {
		LinkType linkType = SelectedLinkType;
		tableLayoutPanelOptions.Visible = false;
		tableLayoutPanelWebAddress.Visible = false;
		tableLayoutPanelEmailAddress.Visible = false;
		tableLayoutPanelExistingFile.Visible = false;
		tableLayoutPanelCurrentWorkbook.Visible = false;
		switch (linkType) {
		case LinkType.None:
		case LinkType.WebAddress:
			tableLayoutPanelWebAddress.Visible = true;
			break;
		case LinkType.EmailAddress:
			tableLayoutPanelEmailAddress.Visible = true;
			break;
		case LinkType.ExistingFile:
			tableLayoutPanelExistingFile.Visible = true;
			break;
		case LinkType.CurrentWorkbook:
			tableLayoutPanelCurrentWorkbook.Visible = true;
			break;
		}
		// The shared options group stays visible for every type. Only its enabled state follows
		// the selection.
		tableLayoutPanelOptions.Visible = true;
		bool flag = linkType != LinkType.None;
		tableLayoutPanelWebAddress.Enabled = flag;
		tableLayoutPanelEmailAddress.Enabled = flag;
		tableLayoutPanelExistingFile.Enabled = flag;
		tableLayoutPanelCurrentWorkbook.Enabled = flag;
		tableLayoutPanelOptions.Enabled = flag;
		UpdateEditors();
	}

	/// <summary>
	/// All four editors are refreshed, not only the selected one, because the shared boxes belong
	/// to each of them.
	/// </summary>
	private void UpdateEditors() {
		webAddressEditor.UpdateState();
		emailAddressEditor.UpdateState();
		existingFileEditor.UpdateState();
		currentWorkbookEditor.UpdateState();
	}

	/// <summary>
	/// Frees designer components before the base control is disposed.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The combo item order set here must match the index mapping in SelectedLinkType. The main
	/// grid places the email, file and workbook groups in rows 2–4, the web group in row 5 and the
	/// options group in row 7. Each group spans both columns.
	/// </summary>
	private void InitializeComponent() {
		tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		tableLayoutPanelWebAddress = new System.Windows.Forms.TableLayoutPanel();
		labelWebAddress = new System.Windows.Forms.Label();
		textBoxWebAddress = new System.Windows.Forms.TextBox();
		labelWebAddressBookmark = new System.Windows.Forms.Label();
		textBoxWebAddressBookmark = new System.Windows.Forms.TextBox();
		labelLinkTo = new System.Windows.Forms.Label();
		tableLayoutPanelEmailAddress = new System.Windows.Forms.TableLayoutPanel();
		labelEmailAddress = new System.Windows.Forms.Label();
		labelEmailSubject = new System.Windows.Forms.Label();
		textBoxEmailAddress = new System.Windows.Forms.TextBox();
		textBoxEmailSubject = new System.Windows.Forms.TextBox();
		tableLayoutPanelExistingFile = new System.Windows.Forms.TableLayoutPanel();
		labelFilename = new System.Windows.Forms.Label();
		textBoxFilename = new System.Windows.Forms.TextBox();
		labelFilenameBookmark = new System.Windows.Forms.Label();
		textBoxFilenameBookmark = new System.Windows.Forms.TextBox();
		tableLayoutPanelCurrentWorkbook = new System.Windows.Forms.TableLayoutPanel();
		labelCellReference = new System.Windows.Forms.Label();
		textBoxCellReference = new System.Windows.Forms.TextBox();
		comboBoxLinkTo = new System.Windows.Forms.ComboBox();
		tableLayoutPanelOptions = new System.Windows.Forms.TableLayoutPanel();
		labelTextToDisplay = new System.Windows.Forms.Label();
		labelScreenTip = new System.Windows.Forms.Label();
		textBoxTextToDisplay = new System.Windows.Forms.TextBox();
		textBoxScreenTip = new System.Windows.Forms.TextBox();
		tableLayoutPanelMain.SuspendLayout();
		tableLayoutPanelWebAddress.SuspendLayout();
		tableLayoutPanelEmailAddress.SuspendLayout();
		tableLayoutPanelExistingFile.SuspendLayout();
		tableLayoutPanelCurrentWorkbook.SuspendLayout();
		tableLayoutPanelOptions.SuspendLayout();
		SuspendLayout();
		tableLayoutPanelMain.ColumnCount = 2;
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelWebAddress, 0, 5);
		tableLayoutPanelMain.Controls.Add(labelLinkTo, 0, 0);
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelEmailAddress, 0, 2);
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelExistingFile, 0, 3);
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelCurrentWorkbook, 0, 4);
		tableLayoutPanelMain.Controls.Add(comboBoxLinkTo, 1, 0);
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelOptions, 0, 7);
		tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
		tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
		tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
		tableLayoutPanelMain.MinimumSize = new System.Drawing.Size(320, 220);
		tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8);
		tableLayoutPanelMain.RowCount = 8;
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 4f));
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
		tableLayoutPanelMain.TabIndex = 0;
		tableLayoutPanelWebAddress.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		tableLayoutPanelWebAddress.AutoSize = true;
		tableLayoutPanelWebAddress.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelWebAddress.ColumnCount = 1;
		tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelWebAddress, 2);
		tableLayoutPanelWebAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		tableLayoutPanelWebAddress.Controls.Add(labelWebAddress, 0, 0);
		tableLayoutPanelWebAddress.Controls.Add(textBoxWebAddress, 0, 1);
		tableLayoutPanelWebAddress.Controls.Add(labelWebAddressBookmark, 0, 3);
		tableLayoutPanelWebAddress.Controls.Add(textBoxWebAddressBookmark, 0, 4);
		tableLayoutPanelWebAddress.Location = new System.Drawing.Point(11, 281);
		tableLayoutPanelWebAddress.Name = "tableLayoutPanelWebAddress";
		tableLayoutPanelWebAddress.RowCount = 5;
		tableLayoutPanelWebAddress.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelWebAddress.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelWebAddress.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
		tableLayoutPanelWebAddress.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelWebAddress.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelWebAddress.Size = new System.Drawing.Size(458, 88);
		tableLayoutPanelWebAddress.TabIndex = 5;
		labelWebAddress.AutoSize = true;
		labelWebAddress.Location = new System.Drawing.Point(3, 0);
		labelWebAddress.Name = "labelWebAddress";
		labelWebAddress.Size = new System.Drawing.Size(73, 13);
		labelWebAddress.TabIndex = 0;
		labelWebAddress.Text = "W&eb address:";
		textBoxWebAddress.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxWebAddress.Location = new System.Drawing.Point(3, 16);
		textBoxWebAddress.Name = "textBoxWebAddress";
		textBoxWebAddress.Size = new System.Drawing.Size(452, 20);
		textBoxWebAddress.TabIndex = 1;
		labelWebAddressBookmark.AutoSize = true;
		labelWebAddressBookmark.Location = new System.Drawing.Point(3, 49);
		labelWebAddressBookmark.Name = "labelWebAddressBookmark";
		labelWebAddressBookmark.Size = new System.Drawing.Size(58, 13);
		labelWebAddressBookmark.TabIndex = 2;
		labelWebAddressBookmark.Text = "B&ookmark:";
		textBoxWebAddressBookmark.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxWebAddressBookmark.Location = new System.Drawing.Point(3, 65);
		textBoxWebAddressBookmark.Name = "textBoxWebAddressBookmark";
		textBoxWebAddressBookmark.Size = new System.Drawing.Size(452, 20);
		textBoxWebAddressBookmark.TabIndex = 3;
		labelLinkTo.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelLinkTo.AutoSize = true;
		labelLinkTo.Location = new System.Drawing.Point(11, 15);
		labelLinkTo.Name = "labelLinkTo";
		labelLinkTo.Size = new System.Drawing.Size(53, 13);
		labelLinkTo.TabIndex = 0;
		labelLinkTo.Text = "&Link type:";
		tableLayoutPanelEmailAddress.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		tableLayoutPanelEmailAddress.AutoSize = true;
		tableLayoutPanelEmailAddress.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelEmailAddress.ColumnCount = 1;
		tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelEmailAddress, 2);
		tableLayoutPanelEmailAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		tableLayoutPanelEmailAddress.Controls.Add(labelEmailAddress, 0, 0);
		tableLayoutPanelEmailAddress.Controls.Add(labelEmailSubject, 0, 3);
		tableLayoutPanelEmailAddress.Controls.Add(textBoxEmailAddress, 0, 1);
		tableLayoutPanelEmailAddress.Controls.Add(textBoxEmailSubject, 0, 4);
		tableLayoutPanelEmailAddress.Location = new System.Drawing.Point(11, 48);
		tableLayoutPanelEmailAddress.Name = "tableLayoutPanelEmailAddress";
		tableLayoutPanelEmailAddress.RowCount = 5;
		tableLayoutPanelEmailAddress.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelEmailAddress.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelEmailAddress.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
		tableLayoutPanelEmailAddress.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelEmailAddress.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelEmailAddress.Size = new System.Drawing.Size(458, 88);
		tableLayoutPanelEmailAddress.TabIndex = 2;
		labelEmailAddress.AutoSize = true;
		labelEmailAddress.Location = new System.Drawing.Point(3, 0);
		labelEmailAddress.Name = "labelEmailAddress";
		labelEmailAddress.Size = new System.Drawing.Size(78, 13);
		labelEmailAddress.TabIndex = 0;
		labelEmailAddress.Text = "&E-mail address:";
		labelEmailSubject.AutoSize = true;
		labelEmailSubject.Location = new System.Drawing.Point(3, 49);
		labelEmailSubject.Name = "labelEmailSubject";
		labelEmailSubject.Size = new System.Drawing.Size(46, 13);
		labelEmailSubject.TabIndex = 2;
		labelEmailSubject.Text = "S&ubject:";
		textBoxEmailAddress.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxEmailAddress.Location = new System.Drawing.Point(3, 16);
		textBoxEmailAddress.Name = "textBoxEmailAddress";
		textBoxEmailAddress.Size = new System.Drawing.Size(452, 20);
		textBoxEmailAddress.TabIndex = 1;
		textBoxEmailSubject.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxEmailSubject.Location = new System.Drawing.Point(3, 65);
		textBoxEmailSubject.Name = "textBoxEmailSubject";
		textBoxEmailSubject.Size = new System.Drawing.Size(452, 20);
		textBoxEmailSubject.TabIndex = 3;
		tableLayoutPanelExistingFile.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		tableLayoutPanelExistingFile.AutoSize = true;
		tableLayoutPanelExistingFile.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelExistingFile.ColumnCount = 1;
		tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelExistingFile, 2);
		tableLayoutPanelExistingFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		tableLayoutPanelExistingFile.Controls.Add(labelFilename, 0, 0);
		tableLayoutPanelExistingFile.Controls.Add(textBoxFilename, 0, 1);
		tableLayoutPanelExistingFile.Controls.Add(labelFilenameBookmark, 0, 3);
		tableLayoutPanelExistingFile.Controls.Add(textBoxFilenameBookmark, 0, 4);
		tableLayoutPanelExistingFile.Location = new System.Drawing.Point(11, 142);
		tableLayoutPanelExistingFile.Name = "tableLayoutPanelExistingFile";
		tableLayoutPanelExistingFile.RowCount = 5;
		tableLayoutPanelExistingFile.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelExistingFile.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelExistingFile.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
		tableLayoutPanelExistingFile.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelExistingFile.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelExistingFile.Size = new System.Drawing.Size(458, 88);
		tableLayoutPanelExistingFile.TabIndex = 3;
		labelFilename.AutoSize = true;
		labelFilename.Location = new System.Drawing.Point(3, 0);
		labelFilename.Name = "labelFilename";
		labelFilename.Size = new System.Drawing.Size(55, 13);
		labelFilename.TabIndex = 0;
		labelFilename.Text = "Fil&e name:";
		textBoxFilename.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxFilename.Location = new System.Drawing.Point(3, 16);
		textBoxFilename.Name = "textBoxFilename";
		textBoxFilename.Size = new System.Drawing.Size(452, 20);
		textBoxFilename.TabIndex = 1;
		labelFilenameBookmark.AutoSize = true;
		labelFilenameBookmark.Location = new System.Drawing.Point(3, 49);
		labelFilenameBookmark.Name = "labelFilenameBookmark";
		labelFilenameBookmark.Size = new System.Drawing.Size(58, 13);
		labelFilenameBookmark.TabIndex = 2;
		labelFilenameBookmark.Text = "B&ookmark:";
		textBoxFilenameBookmark.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxFilenameBookmark.Location = new System.Drawing.Point(3, 65);
		textBoxFilenameBookmark.Name = "textBoxFilenameBookmark";
		textBoxFilenameBookmark.Size = new System.Drawing.Size(452, 20);
		textBoxFilenameBookmark.TabIndex = 3;
		tableLayoutPanelCurrentWorkbook.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		tableLayoutPanelCurrentWorkbook.AutoSize = true;
		tableLayoutPanelCurrentWorkbook.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelCurrentWorkbook.ColumnCount = 1;
		tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelCurrentWorkbook, 2);
		tableLayoutPanelCurrentWorkbook.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		tableLayoutPanelCurrentWorkbook.Controls.Add(labelCellReference, 0, 0);
		tableLayoutPanelCurrentWorkbook.Controls.Add(textBoxCellReference, 0, 1);
		tableLayoutPanelCurrentWorkbook.Location = new System.Drawing.Point(11, 236);
		tableLayoutPanelCurrentWorkbook.Name = "tableLayoutPanelCurrentWorkbook";
		tableLayoutPanelCurrentWorkbook.RowCount = 2;
		tableLayoutPanelCurrentWorkbook.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelCurrentWorkbook.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelCurrentWorkbook.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
		tableLayoutPanelCurrentWorkbook.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
		tableLayoutPanelCurrentWorkbook.Size = new System.Drawing.Size(458, 39);
		tableLayoutPanelCurrentWorkbook.TabIndex = 4;
		labelCellReference.AutoSize = true;
		labelCellReference.Location = new System.Drawing.Point(3, 0);
		labelCellReference.Name = "labelCellReference";
		labelCellReference.Size = new System.Drawing.Size(154, 13);
		labelCellReference.TabIndex = 0;
		labelCellReference.Text = "C&ell reference or defined name:";
		textBoxCellReference.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxCellReference.Location = new System.Drawing.Point(3, 16);
		textBoxCellReference.Name = "textBoxCellReference";
		textBoxCellReference.Size = new System.Drawing.Size(452, 20);
		textBoxCellReference.TabIndex = 1;
		comboBoxLinkTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		comboBoxLinkTo.FormattingEnabled = true;
		comboBoxLinkTo.Items.AddRange(new object[5] {
			"None",
			"Web Address",
			"Email Address",
			"Existing File",
			"Place in This Workbook"
		});
		comboBoxLinkTo.Location = new System.Drawing.Point(70, 11);
		comboBoxLinkTo.Name = "comboBoxLinkTo";
		comboBoxLinkTo.Size = new System.Drawing.Size(165, 21);
		comboBoxLinkTo.TabIndex = 1;
		comboBoxLinkTo.SelectedIndexChanged += new System.EventHandler(comboBoxLinkTo_SelectedIndexChanged);
		tableLayoutPanelOptions.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		tableLayoutPanelOptions.AutoSize = true;
		tableLayoutPanelOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelOptions.ColumnCount = 1;
		tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelOptions, 2);
		tableLayoutPanelOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		tableLayoutPanelOptions.Controls.Add(labelTextToDisplay, 0, 0);
		tableLayoutPanelOptions.Controls.Add(labelScreenTip, 0, 3);
		tableLayoutPanelOptions.Controls.Add(textBoxTextToDisplay, 0, 1);
		tableLayoutPanelOptions.Controls.Add(textBoxScreenTip, 0, 4);
		tableLayoutPanelOptions.Location = new System.Drawing.Point(11, 379);
		tableLayoutPanelOptions.Name = "tableLayoutPanelOptions";
		tableLayoutPanelOptions.RowCount = 5;
		tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
		tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
		tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
		tableLayoutPanelOptions.Size = new System.Drawing.Size(458, 88);
		tableLayoutPanelOptions.TabIndex = 6;
		labelTextToDisplay.AutoSize = true;
		labelTextToDisplay.Location = new System.Drawing.Point(3, 0);
		labelTextToDisplay.Name = "labelTextToDisplay";
		labelTextToDisplay.Size = new System.Drawing.Size(78, 13);
		labelTextToDisplay.TabIndex = 0;
		labelTextToDisplay.Text = "&Text to display:";
		labelScreenTip.AutoSize = true;
		labelScreenTip.Location = new System.Drawing.Point(3, 49);
		labelScreenTip.Name = "labelScreenTip";
		labelScreenTip.Size = new System.Drawing.Size(58, 13);
		labelScreenTip.TabIndex = 2;
		labelScreenTip.Text = "Screen ti&p:";
		textBoxTextToDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxTextToDisplay.Location = new System.Drawing.Point(3, 16);
		textBoxTextToDisplay.Name = "textBoxTextToDisplay";
		textBoxTextToDisplay.Size = new System.Drawing.Size(452, 20);
		textBoxTextToDisplay.TabIndex = 1;
		textBoxScreenTip.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxScreenTip.Location = new System.Drawing.Point(3, 65);
		textBoxScreenTip.Name = "textBoxScreenTip";
		textBoxScreenTip.Size = new System.Drawing.Size(452, 20);
		textBoxScreenTip.TabIndex = 3;
		AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Controls.Add(tableLayoutPanelMain);
		Name = "PanelHyperlink";
		Size = new System.Drawing.Size(480, 480);
		tableLayoutPanelMain.ResumeLayout(false);
		tableLayoutPanelMain.PerformLayout();
		tableLayoutPanelWebAddress.ResumeLayout(false);
		tableLayoutPanelWebAddress.PerformLayout();
		tableLayoutPanelEmailAddress.ResumeLayout(false);
		tableLayoutPanelEmailAddress.PerformLayout();
		tableLayoutPanelExistingFile.ResumeLayout(false);
		tableLayoutPanelExistingFile.PerformLayout();
		tableLayoutPanelCurrentWorkbook.ResumeLayout(false);
		tableLayoutPanelCurrentWorkbook.PerformLayout();
		tableLayoutPanelOptions.ResumeLayout(false);
		tableLayoutPanelOptions.PerformLayout();
		ResumeLayout(false);
	}
}
