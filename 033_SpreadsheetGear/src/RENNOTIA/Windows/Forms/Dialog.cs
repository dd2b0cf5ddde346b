/*
 * A base form for spreadsheet dialogs, tied to the UI context of one workbook set. Derived dialogs
 * override SetEx to apply their entries, InitEx to fill controls, and ValidateStateEx to react to
 * workbook changes. Non-idle state notifications only raise a pending flag, and the next Idle
 * notification runs ValidateStateEx once for however many changes came in. Commits and per-control
 * validation run between BeginValidation and EndValidation, and any exception goes to the UI
 * context's reporter instead of escaping. Initialization runs as a scheduled job, and commits are
 * ignored until that job finishes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

namespace RENNOTIA.Windows.Forms
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Dialog : System.Windows.Forms.Form, IDialog
	{
		#region Data Members
		/// <summary>
		/// Created lazily by the ErrorProvider property and disposed in Dispose only if it was ever
		/// created.
		/// </summary>
		private System.Windows.Forms.ErrorProvider _errorProvider;
		private UiContext _uiManager;
		private ActivationInfo _activateInfo;
		/// <summary>
		/// Derived code can set this during SetEx to name the control that should get focus when
		/// the commit throws.
		/// </summary>
		private Control _exceptionControl;
		/// <summary>
		/// Set when a state change needs a revalidation, and cleared by ValidateStateIfNeeded just
		/// before ValidateStateEx runs.
		/// </summary>
		private bool _validateState = false;
		private bool _validating = false;
		/// <summary>
		/// Stays true from the moment initialization is scheduled until InitEx finishes, and
		/// CommitEntry does nothing while it is true.
		/// </summary>
		private bool _initializing = false;
		#endregion
		#region Construction
		/// <summary>
		/// Required for IDE support only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Dialog()
		{
		}

		/// <summary>
		/// This is the runtime constructor. The parameterless one leaves _uiManager null, so the
		/// context-backed properties work only on instances built here.
		/// </summary>
		internal Dialog(IWorkbookSet workbookSet)
		{
			_uiManager = UiContext.FromWorkbookSet(workbookSet);
			DialogManager.Register(this);
			// Starting with a pending validation makes the first RunInitialization call
			// ValidateStateEx before InitEx.
			_validateState = true;
			Load += new EventHandler(Form_Load);
			FormClosing += new FormClosingEventHandler(Form_Closing);
			FormClosed += new FormClosedEventHandler(Form_Closed);
			Shown += new EventHandler(Form_Shown);
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing && _errorProvider != null)
			{
				_errorProvider.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Public Properties
		internal ActivationInfo ActivateInfo {get {return _activateInfo;} set {_activateInfo = value;}}
		internal IRange ActiveCell {get {return ActiveValidator.GetActiveCell();}}
		internal ValidatorHost ActiveValidator {get {return CommandManager.ActiveValidator;}}
		internal SpreadsheetGear.Commands.CommandManager CommandManager {get {return UIManager.GetCommandManager();}}
		internal DialogRegistry DialogManager {get {return UIManager.GetDialogRegistry();}}
		internal Control ExceptionControl {get {return _exceptionControl;} set {_exceptionControl=value;}}
		internal virtual Control FocusControl {get {return null;}}
		internal bool Initializing {get {return _initializing;}}
		internal IRange RangeSelection {get {return ActiveValidator.GetRangeSelection();}}
		internal UiContext UIManager {get {return _uiManager;}}
		internal bool ValidatingEntry {get {return _validating;}}
		internal ViewManager WorkbookViewManager {get {return UIManager.GetViewManager();}}
		internal IWorksheet Worksheet {get {return ActiveValidator.GetWorksheet();}}
		internal IWorkbook Workbook {get {return ActiveValidator.GetWorkbook();}}
		internal IWorkbookSet WorkbookSet {get {return UIManager.GetWorkbookSet();}}
		#endregion
		#region Properties
		/// <summary>
		/// Built on first use with this form as its container, so the validators created below
		/// share one provider.
		/// </summary>
		internal System.Windows.Forms.ErrorProvider ErrorProvider
		{
			get
			{
				if(_errorProvider == null)
				{
					_errorProvider = new System.Windows.Forms.ErrorProvider();
					((ISupportInitialize)_errorProvider).BeginInit();
					_errorProvider.ContainerControl = this;
					((ISupportInitialize)_errorProvider).EndInit();
				}
				return _errorProvider;
			}
		}
		/// <summary>
		/// These are layout defaults for GetLayout. The base reports MinimumSize as the default
		/// size and an empty saved size, and it ignores any size that is set.
		/// </summary>
		internal virtual Size SettingDefaultSize {get{return MinimumSize;}}
		internal virtual bool SettingScaleDPI {get{return false;}}
		internal virtual Size SettingSize{get{return Size.Empty;}set{}}
		internal string Title {get {return Text;} set {Text = value;}}
		#endregion
		#region IDialog Members
		ActivationInfo IDialog.ActivateInfo {get {return ActivateInfo;} set {ActivateInfo = value;}}
		string IDialog.TypeName {get { return GetType().Name; }}
		void IDialog.Close() { Close(); }
		/// <summary>
		/// The position comes from the live Location, but the size comes from SettingSize. With the
		/// base overrides, width and height are both 0.
		/// </summary>
		void IDialog.GetLayout(out int x,out int y,out int width,out int height,out int defaultWidth,out int defaultHeight,out bool scaleDPI)
		{
			Point location = Location;
			Size size = SettingSize;
			Size defSize = SettingDefaultSize;
			x=location.X;
			y=location.Y;
			width=size.Width;
			height=size.Height;
			defaultWidth=defSize.Width;
			defaultHeight=defSize.Height;
			scaleDPI=SettingScaleDPI;
		}
		/// <summary>
		/// Only the size is passed on, and x and y are dropped. Position is handled elsewhere,
		/// through the Location setting binding.
		/// </summary>
		void IDialog.SetLayout(int x,int y,int width,int height)
		{
			SettingSize = new Size(width,height);
		}
		void IDialog.RestoreAndActivate()
		{
			if(WindowState == FormWindowState.Minimized)
				WindowState = FormWindowState.Normal;
			Activate();
		}
		/// <summary>
		/// Opening is delegated to ContextMenuHelper together with the owner and any ActivationInfo
		/// set before the call.
		/// </summary>
		void IDialog.Open(object owner)
		{
			ContextMenuHelper.ShowForm(UIManager, owner, this, ActivateInfo);
		}
		void IDialog.LoadSettings() { LoadSettings(); }
		void IDialog.SaveSettings() { SaveSettings(); }
		void IDialog.OnClose(object sender,CloseArgs e) {}
		/// <summary>
		/// The job argument is ignored, and only the state arguments reach OnStateChange.
		/// </summary>
		void IDialog.OnStateChanged(UiJob uiJob,object sender,StateChangeArgs e) {OnStateChange(e);}
		int IDialog.Bottom{get{return Bottom;}}
		int IDialog.Height{get{return Height;}set{Height=value;}}
		int IDialog.Left{get{return Left;}set{Left=value;}}
		int IDialog.Right{get{return Right;}}
		int IDialog.Top{get{return Top;}set{Top=value;}}
		int IDialog.Width{get{return Width;}set{Width=value;}}
		void IDialog.Show() { base.Show(); }
		#endregion		
		#region Public Methods
		internal void OnChangeEvent(object sender,ChangeArgs e) { }
		#endregion
		#region Private Members
		#region Event Handlers
		private void ComboBox_DropDown(object sender, System.EventArgs e)
		{
			// This widens the open drop-down through ContextMenuHelper, passing 320 as its last
			// argument.
			ContextMenuHelper.SetDropDownWidth(sender as ComboBox, null, 320);
		}
		private void TextBox_GotFocus(object sender, System.EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}
		internal virtual void Form_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e) {}
		internal virtual void Form_Closed(object sender, System.Windows.Forms.FormClosedEventArgs e) { ContextMenuHelper.HandleFormClosed(UIManager,sender,e); }
		internal virtual void Form_Load(object sender, EventArgs e)
		{
			ContextMenuHelper.HandleFormLoad(sender,e);

			// Initialization is scheduled instead of run inline, so InitEx runs as a UI job after
			// Load returns.
			TaskRunner.Run(RunInitialization(true));
		}
		internal virtual void Form_Shown(object sender, EventArgs e)
		{
			if(FocusControl != null)
				FocusControl.Focus();
		}
		#endregion
		#region Validators
		/// <summary>
		/// Criteria validators report changes to OnChangeEvent and blanks to OnBlankEvent, and both
		/// are empty here. The control is also its own error anchor.
		/// </summary>
		internal CriteriaValidator CreateCriteriaValidator(Control control, CriteriaMode mode, double minimum, double maximum) { return new CriteriaValidator(this.UIManager,this.ErrorProvider,control,control,new RangeHandler(this.OnChangeEvent),new ValidatorEvent(this.OnBlankEvent), mode,minimum,maximum); }

		internal RangeValidator CreateRangeValidator(Control control, Control errorControl, CriteriaMode mode, double minimum, double maximum) { return new RangeValidator(this.UIManager,this.ErrorProvider,control,errorControl,new RangeHandler(this.OnChangeEvent), mode,minimum,maximum); }

		internal ControlValidator CreateValidator(Control control, bool required) { return CreateValidator(control,control,required); }

		/// <summary>
		/// Unlike criteria validators, these hook OnValidatingEntry, so the derived ValidateEx can
		/// veto a control's value.
		/// </summary>
		internal ControlValidator CreateValidator(Control control, Control errorControl, bool required) { return new ControlValidator(this.UIManager,this.ErrorProvider,control,errorControl,new ValidatorHandler(this.OnValidatingEntry),new ValidatorEvent(this.OnBlankEvent), required); }

		/// <summary>
		/// Only ComboBoxes are affected, and any other ListControl is left unchanged. Each call
		/// adds another DropDown handler, so calling it twice on one box subscribes twice.
		/// </summary>
		internal void LimitDropDownItems(ListControl listControl, int maxItems) {
			ComboBox comboBox = listControl as ComboBox;
			if(comboBox != null) {
				comboBox.MaxDropDownItems = maxItems;
				comboBox.DropDown += new EventHandler(ComboBox_DropDown);
			}
		}

		internal void SelectAllOnFocus(TextBox textBox) { 
			textBox.GotFocus += new EventHandler(TextBox_GotFocus);
		}

		internal void OnBlankEvent(object sender, System.EventArgs e) { }
		#endregion
		#region Validate Feedback Accessors
		/// <summary>
		/// Nothing happens until the result is ready. An entry that is already committed and
		/// unchanged is not committed again: the form closes if asked, and otherwise the entry is
		/// committed.
		/// </summary>
		internal void CloseIfValid(ValidationResult result, bool close) {
			if (result.IsReady()) {
				if (result.IsCommitted() && result.IsUnchanged()) {
					if (close) {
						Close();
					}
				} else {
					CommitEntry(result.GetSender(),close);
				}
			}
		}
		#endregion
		#region Command and Validate Support
		internal bool ExecuteCommand(Command command) 
		{
			return this.CommandManager.Execute(command);
		}
		internal void BeginValidation()
		{
			UIManager.BeginValidation();
		}
		internal void EndValidation()
		{
			UIManager.EndValidation();
		}
		/// <summary>Helper for derived classes to use.</summary>
		internal void CommitEntry(object sender, bool close)
		{
			// Commits are dropped while the initialization job is pending, so InitEx filling in
			// controls cannot set off a commit.
			if (Initializing)
				return;

			BeginValidation();
			try
			{
				// This is cleared first, so only a control named during this attempt gets focus
				// after a failure.
				ExceptionControl = null;
				this.SetEx(sender);

				// Close runs only if SetEx returned normally. After an exception the form stays
				// open with the error reported.
				if (close) Close();
			}
			catch (Exception ex)
			{
				UIManager.ReportException(ex);
				if(ExceptionControl != null)
					ExceptionControl.Focus();
			}
			finally
			{
				// EndValidation runs on every path after BeginValidation, including failures, so
				// the begin and end calls stay paired.
				EndValidation();
			}
		}
		#endregion
		#endregion
		#region Protected Members
		#region Methods
		/// <summary>Derived classes override to set values or create commands.</summary>
		internal virtual void SetEx(object sender) {}
		/// <summary>Derived classes override to initialize state just before the form is shown.</summary>
		internal virtual void InitEx() {}
		internal virtual void LoadSettings() {}
		internal virtual void SaveSettings() {}

		/// <summary>Override to do additional checking in dervived classes.</summary>
		internal virtual void ValidateStateEx() {}
		/// <summary>Do a check of the state and return 'true' if a validation needs to take place.</summary>
		internal virtual bool CheckStateChange(StateChangeArgs e)
		{
			// Changes to the active workbook, worksheet, selection, cell, filters, sorts, tables,
			// protection or outline always ask for revalidation.
			StateKind stateChange = e.GetStateKind();
			switch(stateChange)
			{
				case StateKind.ActiveWorkbook:
				case StateKind.ActiveWorksheet:
				case StateKind.Selection:
				case StateKind.ActiveCell:
				case StateKind.AutoFilter:
				case StateKind.Sort:
				case StateKind.Table:
				case StateKind.Protection:
				case StateKind.Outline:
					return true;
				// Worksheet state changes count only when their flag is ChangeFlag.Default. Other
				// flags fall through and return false.
				case StateKind.WorksheetState:
					ChangeFlag worksheetStateChangeArg = e.GetChangeFlag();
					if (worksheetStateChangeArg == ChangeFlag.Default)
					{
						return true;
					}
					break;
				default:
					break;
			}
			return false;
		}
		/// <summary>Called from 'UiContext' to notify the form that there is a change of state.</summary>
		internal virtual void OnStateChange(StateChangeArgs e)
		{
			// Idle is the only point where pending changes are acted on, so several changes in a
			// row lead to a single ValidateStateEx call.
			if (e.GetStateKind() == StateKind.Idle)
			{
				ValidateStateIfNeeded();
			}
			else
			{
				// The OR keeps a pending request alive, so a later change that does not matter
				// cannot clear one that does.
				_validateState |= CheckStateChange(e);
			}
		}
		/// <summary>Allow the subclasses to validate.</summary>
		internal virtual bool ValidateEx(object sender) 
		{ 
			return true;
		}
		/// <summary>Called from the change state event - determines if the state has changed.</summary>
		private void ValidateStateIfNeeded()
		{
			if(_validateState)
			{
				_validateState = false;
				ValidateStateEx();
			}
		}
		/// <summary>This is basically a Validating event handler so that the ValidateEx derived class can check a value.</summary>
		internal void OnValidatingEntry(object sender, CancelEventArgs e)
		{
			_validating = true;
			BeginValidation();
			try
			{
				// Cancel is set from ValidateEx on success only. If ValidateEx throws, the
				// exception is reported and e.Cancel keeps whatever value it had.
				e.Cancel = ValidateEx(sender) == false;
				return;
			}
			catch(Exception ex)
			{
				UIManager.ReportException(ex);
			}
			finally
			{
				// _validating is reset here, so ValidatingEntry reads true only while ValidateEx
				// is running.
				_validating = false;
				EndValidation();
			}
		}
		#endregion
		#region Initialization
		internal DialogTask RunInitialization(bool validateFirst)
		{
			// This is set before scheduling, so commits stay blocked during the gap before the job
			// runs and not just while it runs.
			this._initializing = true;
			return TaskRunner.Schedule(UIManager.CreateJob(UiJob.OperationKind.Initialize, job => {
				try
				{
					// Pending state validation runs before InitEx, so InitEx sees state already
					// checked against the current workbook.
					if(validateFirst) ValidateStateIfNeeded();
					InitEx();
				}
				catch(Exception ex)
				{
					UIManager.ReportException(ex);
				}
				finally
				{
					// The flag is cleared even when InitEx throws, otherwise CommitEntry would
					// keep ignoring every later commit.
					this._initializing = false;
				}
				return TaskRunner.Completed;
			}));
		}
		#endregion
		#endregion
	}
}
