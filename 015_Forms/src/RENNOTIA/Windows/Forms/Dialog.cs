/*
 * Base window for SpreadsheetGear-backed dialogs. The workbook-set constructor creates a UI
 * controller, registers the dialog with the controller's dialog registry and hooks the form's
 * lifecycle events. On load, initialization is queued as background work on the controller. That
 * work may first run a pending state validation and then calls InitEx, and the Initializing flag
 * makes SubmitEntry a no-op until it finishes. State-change notifications set a pending flag that
 * is consumed when a workbook view is added. Entry submission and validation wrap the virtual
 * hooks SetEx and ValidateEx in SuspendUi/ResumeUi and hand any exception to the controller, while
 * the IDialogHost members forward to the form's own members.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;

using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Windows.Forms;

namespace RENNOTIA.Windows.Forms
{
	[ EditorBrowsable( EditorBrowsableState.Never ) ]
	public class Dialog : System.Windows.Forms.Form, IDialogHost
	{
		#region Public Constructor

		/// <summary>
		/// Leaves the controller unset and hooks no form events, so members that reach UIManager
		/// work only on instances built with the workbook-set constructor.
		/// </summary>
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public Dialog()
		{
		}

		#endregion

		#region Internal Constructor

		/// <summary>
		/// The controller must exist before DialogManager is read, because that property goes
		/// through UIManager. mStateChanged starts true so the first initialization after load runs
		/// ValidateStateEx once.
		/// </summary>
		internal Dialog( IWorkbookSet workbookSet )
		{
			this.mUIManager = UIController.Create( workbookSet );
			this.DialogManager.AddUI( this );
			this.mStateChanged = true;

			this.Load += new EventHandler( this.Form_Load );
			this.FormClosing += new FormClosingEventHandler( this.Form_Closing );
			this.FormClosed += new FormClosedEventHandler( this.Form_Closed );
			this.Shown += new EventHandler( this.Form_Shown );
		}

		#endregion

		#region IDisposable Methods

		protected override void Dispose( bool disposing )
		{
			// The error provider exists only if ErrorProvider was read, so it is disposed only in
			// that case.
			if ( disposing && mErrorProvider != null )
				mErrorProvider.Dispose();

			base.Dispose( disposing );
		}

		#endregion

		#region Internal Methods

		internal ErrorProvider ErrorProvider
		{
			get 
			{ 
				// Created on first use and parented to this form, and every editor made by this
				// dialog shares this one instance.
				if ( this.mErrorProvider == null )
				{
					this.mErrorProvider = new ErrorProvider();
					this.mErrorProvider.BeginInit();
					this.mErrorProvider.ContainerControl = this;
					this.mErrorProvider.EndInit();
				}
				
				return this.mErrorProvider;
			}
		}

		/// <summary>
		/// Window-setting defaults for subclasses to override: the default size is MinimumSize,
		/// there is no DPI scaling, and SettingSize reports Size.Empty and discards assignments.
		/// GetX and SetX read and write these.
		/// </summary>
		internal virtual System.Drawing.Size SettingDefaultSize
		{
			get
			{
				return this.MinimumSize;
			}
		}

		internal virtual bool SettingScaleDPI
		{
			get
			{
				return false;
			}
		}

		internal virtual Size SettingSize
		{
			get
			{
				return System.Drawing.Size.Empty;
			}
			set
			{
			}
		}

		internal String Title
		{
			get
			{
				return this.Text;
			}
			set
			{
				this.Text = value;
			}
		}

		internal void OnEditorEvent( object sender, EditorEventArgs e )
		{
		}

		internal ValueEditor CreateValueEditor( Control rangeControl
			, bool allowMultiCells
			)
		{
			// Uses the same control both for the range input and as the target of error icons.
			return this.CreateValueEditorPair( rangeControl, rangeControl, allowMultiCells );
		}

		internal ValueEditor CreateValueEditorPair( Control rangeControl
			, Control errorProviderControl
			, bool allowMultiCells
			)
		{
			// Edit notifications go to OnEditorEvent and validation to IgnoreEvent, and both do
			// nothing here.
			return new ValueEditor
				( this.UIManager
				, this.ErrorProvider
				, rangeControl
				, errorProviderControl
				, new EditHandler( this.OnEditorEvent )
				, new ValidationHandler( this.IgnoreEvent )
				, allowMultiCells
				);
		}

		internal NumericEditor CreateNumericEditor( Control rangeControl
			, Control errorProviderControl
			, NumberFormat requiredArea
			, double requiredWidth
			, double requiredHeight
			)
		{
			return new NumericEditor
				( this.UIManager
				, this.ErrorProvider
				, rangeControl
				, errorProviderControl
				, new ValueChangeHandler( this.OnEditorEvent )
				, requiredArea
				, requiredWidth
				, requiredHeight
				);
		}

		internal RangeEditor CreateRangeEditor( Control rangeControl
			, NumberFormat requiredArea
			, double requiredWidth
			, double requiredHeight
			)
		{
			return new RangeEditor
				( this.UIManager
				, this.ErrorProvider
				, rangeControl
				, rangeControl
				, new ValueChangeHandler( this.OnEditorEvent )
				, new ValidationHandler( this.IgnoreEvent )
				, requiredArea
				, requiredWidth
				, requiredHeight
				);
		}

		internal void SetDropDownLimit( ListControl listControl
			, int maxDropDownItems
			)
		{
			// Only a ComboBox is changed and any other ListControl is ignored. Every call adds
			// another DropDown handler, so limiting the same box twice subscribes it twice.
			ComboBox comboBox = listControl as ComboBox;
			if ( comboBox != null )
			{
				comboBox.MaxDropDownItems = maxDropDownItems;
				comboBox.DropDown += new EventHandler( this.ComboBox_DropDown );
			}
		}

		internal void SelectTextOnFocus( TextBox textBox )
		{
			// Each call adds one more GotFocus handler to the box.
			textBox.GotFocus += new System.EventHandler( this.TextBox_GotFocus );
		}

		internal void IgnoreEvent( object sender, EventArgs e )
		{
		}

		#endregion

		#region Internal Methods - UI

		internal void ProcessEditorState( EditorState control
			, bool close
			)
		{
			// Nothing happens when there are no errors. Exclusive errors on a closing control
			// close the dialog only when close is true. Any other error case submits with the
			// first error as the sender.
			if ( control.HasAnyErrors() )
			{
				if ( control.AreExclusiveErrors()
					&& control.IsClose()
					)
				{
					if ( close )
						this.Close();
				}
				else
					this.SubmitEntry( control.FirstError(), close );
			}
		}

		/// <summary>
		/// Calls must pair with ResumeUi, since they raise and lower the controller's UI state
		/// count.
		/// </summary>
		internal void SuspendUi()
		{
			this.UIManager.IncrementUIState();
		}

		internal void ResumeUi()
		{
			this.UIManager.DecrementUIState();
		}

		internal void SubmitEntry( object sender, bool close )
		{
			// Ignored while InitEx is still pending so a submission cannot run against a
			// half-initialized dialog.
			if ( this.Initializing )
				return;

			this.SuspendUi();

			try
			{
				// Cleared first so SetEx can set ExceptionControl to name the control that should
				// take focus if it throws. The dialog closes only if SetEx returns normally.
				this.mExceptionControl = null;
				this.SetEx( sender );
				if ( close )
					this.Close();
			}
			catch ( Exception e )
			{
				this.UIManager.ProcessException( e );

				if ( this.mExceptionControl != null )
					this.mExceptionControl.Focus();
			}
			finally
			{
				ResumeUi();
			}
		}

		/// <summary>
		/// Hooks for subclasses. ValidateEx returning true accepts the entry.
		/// </summary>
		internal virtual void SetEx( object sender )
		{
		}

		internal virtual void InitEx()
		{
		}

		internal virtual void LoadSettings()
		{
		}

		internal virtual void SaveSettings()
		{
		}

		internal virtual bool ValidateEx( object sender )
		{
			return true;
		}

		internal bool ExecuteCommand( Command command )
		{
			return this.CommandManager.Execute( command );
		}

		internal virtual void ValidateStateEx()
		{
		}

		internal CommandManager CommandManager
		{
			get
			{
				return this.UIManager.CommandManager;
			}
		}

		internal IRange ActiveCell
		{
			get
			{
				// These read the command manager's current active validator on every access, so
				// they follow validator changes rather than keeping a snapshot.
				return this.ActiveValidator.ActiveCell;
			}
		}

		internal IRange RangeSelection
		{
			get
			{
				return this.ActiveValidator.RangeSelection;
			}
		}

		internal IWorkbook Workbook
		{
			get
			{
				return this.ActiveValidator.Workbook;
			}
		}

		internal IWorkbookSet WorkbookSet
		{
			get
			{
				return this.UIManager.WorkbookSet;
			}
		}

		internal IWorksheet Worksheet
		{
			get
			{
				return this.ActiveValidator.Worksheet;
			}
		}

		internal DialogRegistry DialogManager
		{
			get
			{
				return this.UIManager.DialogManager;
			}
		}

		internal WorkbookViewController WorkbookViewManager
		{
			get
			{
				return this.UIManager.WorkbookViewManager;
			}
		}

		internal EntryValidator ActiveValidator
		{
			get
			{
				return this.CommandManager.ActiveValidator;
			}
		}

		#endregion

		#region Internal Virtual methods

		internal virtual void Form_Load( object sender
			, EventArgs e
			)
		{
			// Initialization is started but not awaited. Passing true makes the background work
			// run any pending ValidateStateChange before InitEx.
			FormHelper.SetLocationFirstTime( sender, e );
			TaskRunner.Run( this.InitializeAsync( true ) );
		}

		internal virtual void Form_Closing( object sender
			, FormClosingEventArgs e
			)
		{
		}

		internal virtual void Form_Closed( object sender
			, FormClosedEventArgs e
			)
		{
			FormHelper.SetCloseSettings( this.UIManager, sender, e );
		}

		internal virtual void Form_Shown( object sender
			, EventArgs e
			)
		{
			// Runs after the form is first displayed, so focus set here is not overridden by the
			// form's initial activation.
			if ( this.FocusControl != null )
				this.FocusControl.Focus();
		}

		#endregion

		#region Private Methods

		internal virtual bool CheckStateChange( StateChangeArgs e )
		{
			// Returns true for the listed selection, data, language and dialog changes. An
			// undo/redo manager change counts only when its reason is RelationshipInserted, and
			// every other kind returns false.
			switch ( e.State )
			{
				case StateKind.DialogAdded:
				case StateKind.DialogClosed:
				case StateKind.ClipOrDataChanged:
				case StateKind.DisplayLanguageChanged:
				case StateKind.SelectedNamedItemChanged:
				case StateKind.CommandManagerActiveValidatorChanged:
				case StateKind.ActiveWorkbookChanged:
				case StateKind.ActiveWorksheetChanged:
				case StateKind.RangeSelectionChanged:
					return true;
				case StateKind.CommandManagerUndoRedoManagerChanged:
					if ( e.ReferenceChangeReason == StateDetail.RelationshipInserted )
						return true;
					break;
				default:
					break;
			}

			return false;
		}

		private void ComboBox_DropDown( object sender, EventArgs e )
		{
			// Passes null and 320 (160 * 2) as the remaining arguments to the shared combo sizing
			// helper.
			FormHelper.AutoHeightComboBox
				( sender as ComboBox
				, null
				, 160 * 2
				);
		}

		/// <summary>
		/// Attached only by SelectTextOnFocus, so the sender is the TextBox that gained focus.
		/// </summary>
		private void TextBox_GotFocus( Object sender, EventArgs e )
		{
			( sender as TextBox ).SelectAll();
		}

		void IDialogHost.Close()
		{
			this.Close();
		}

		void IDialogHost.LoadSettings()
		{
			this.LoadSettings();
		}

		void IDialogHost.SaveSettings()
		{
			this.SaveSettings();
		}

		void IDialogHost.UpdateLocation( object owner )
		{
			FormHelper.UpdateLocation( this.UIManager, owner, this, this.ActivateInfo );
		}

		void IDialogHost.GetX( out int x
							, out int y
							, out int width
							, out int height
							, out int defaultWidth
							, out int defaultHeight
							, out bool scaleDPI
							)
		{
			// Position comes from the live Location, but width and height come from SettingSize,
			// which is 0 by 0 unless a subclass overrides it.
			Point location = this.Location;
			Size size = this.SettingSize;
			Size defaultSize = this.SettingDefaultSize;

			x = location.X;
			y = location.Y;
			width = size.Width;
			height = size.Height;
			defaultWidth = defaultSize.Width;
			defaultHeight = defaultSize.Height;
			scaleDPI = this.SettingScaleDPI;
		}

		void IDialogHost.SetX( int x
							, int y
							, int width
							, int height
							)
		{
			// x and y are not stored, and only the size goes to SettingSize, which the base class
			// discards.
			this.SettingSize = new Size( width, height );
		}

		string IDialogHost.Name
		{
			get
			{
				return this.GetType().Name;
			}
		}

		void IDialogHost.SetForeground()
		{
			// A minimized window is restored first, because Activate alone does not change the
			// window state.
			if ( this.WindowState == FormWindowState.Minimized )
				this.WindowState = FormWindowState.Normal;

			this.Activate();
		}

		void IDialogHost.Show()
		{
			this.Show();
		}

		ActivationInfo IDialogHost.ActivateInfo
		{
			get
			{
				return this.ActivateInfo;
			}
			set
			{
				this.ActivateInfo = value;
			}
		}

		internal ActivationInfo ActivateInfo
		{
			get
			{
				return this.mActivateInfo;
			}
			set
			{
				this.mActivateInfo = value;
			}
		}

		int IDialogHost.Left
		{
			get
			{
				return this.Left;
			}
			set
			{
				this.Left = value;
			}
		}

		int IDialogHost.Right
		{
			get
			{
				return this.Right;
			}
		}

		int IDialogHost.Top
		{
			get
			{
				return this.Top;
			}
			set
			{
				this.Top = value;
			}
		}

		int IDialogHost.Bottom
		{
			get
			{
				return this.Bottom;
			}
		}

		int IDialogHost.Width
		{
			get
			{
				return this.Width;
			}
			set
			{
				this.Width = value;
			}
		}

		int IDialogHost.Height
		{
			get
			{
				return this.Height;
			}
			set
			{
				this.Height = value;
			}
		}
		
		void IDialogHost.OnSelectedSheetChanged( object sender, EventData e )
		{
		}

		void IDialogHost.HandleStateChange( UIJob uiJob, object sender, StateChangeArgs e )
		{
			// The job and sender are not used, and only the state arguments reach OnStateChange.
			this.OnStateChange( e );
		}

		private void ValidateStateChange()
		{
			if ( this.mStateChanged )
			{
				// The flag is cleared before the hook runs, so a state change raised inside
				// ValidateStateEx marks a fresh pending validation instead of being lost.
				this.mStateChanged = false;
				this.ValidateStateEx();
			}
		}

		internal virtual void OnStateChange( StateChangeArgs e )
		{
			switch ( e.State )
			{
				case StateKind.WorkbookViewAdded:
					this.ValidateStateChange();
					break;
				default:
					// Uses OR so a pending change stays pending until validated and a later
					// irrelevant event cannot clear it.
					this.mStateChanged |= this.CheckStateChange( e );
					break;
			}
		}

		#endregion

		internal bool Initializing
		{
			get
			{
				return this.mInitializing;
			}
		}

		internal Task InitializeAsync( bool validateState )
		{
			InitRunner runner = new InitRunner();
			runner.ValidateState = validateState;
			runner.Owner = this;
			// Set before the job is queued, so SubmitEntry is blocked from this point until
			// InitRunner's finally block clears it.
			this.mInitializing = true;
			return TaskRunner.WaitForAll
				( this.UIManager.BackgroundWork
					( UIJob.Immediate.Default
					, new Func<UIJob, Task>( runner.Run )
					)
				);
		}

		internal UIController UIManager
		{
			get
			{
				return this.mUIManager;
			}
		}

		internal Control ExceptionControl
		{
			get
			{
				return this.mExceptionControl;
			}
			set
			{
				this.mExceptionControl = value;
			}
		}

		internal virtual Control FocusControl
		{
			get
			{
				// A null value means no control is focused when the form is shown.
				return null;
			}
		}

		internal bool ValidatingEntry
		{
			get
			{
				return this.mValidatingEntry;
			}
		}

		internal void OnValidating( object sender, CancelEventArgs e )
		{
			this.mValidatingEntry = true;
			this.SuspendUi();
			try
			{
				// A false result cancels the Validating event and keeps focus in the control. If
				// ValidateEx throws, Cancel keeps whatever value it already had.
				e.Cancel = !this.ValidateEx( sender );
			}
			catch ( Exception f )
			{
				this.UIManager.ProcessException( f );
			}
			finally
			{
				this.mValidatingEntry = false;
				ResumeUi();
			}
		}

		/// <summary>
		/// Carries the owner and the validate flag into the background job. Run does its work
		/// synchronously and returns an already completed task.
		/// </summary>
		private sealed class InitRunner
		{
			internal Task Run( UIJob uiJob )
			{
				// Exceptions from ValidateStateChange or InitEx are reported here; the finally
				// block still clears the initializing flag so the dialog does not stay locked
				// against SubmitEntry.
				try
				{
					if ( this.ValidateState )
						this.Owner.ValidateStateChange();
					this.Owner.InitEx();
				}
				catch ( Exception e )
				{
					this.Owner.UIManager.ProcessException( e );
				}
				finally
				{
					this.Owner.mInitializing = false;
				}
				return TaskRunner.Completed;
			}

			internal bool ValidateState;
			internal Dialog Owner;
		}

		#region Private Fields

		UIController mUIManager;
		ActivationInfo mActivateInfo;
		ErrorProvider mErrorProvider;
		Control mExceptionControl;
		/// <summary>
		/// mStateChanged is set by relevant state events and cleared by ValidateStateChange.
		/// mInitializing is true from InitializeAsync until InitRunner finishes. mValidatingEntry
		/// is true only while ValidateEx runs.
		/// </summary>
		bool mStateChanged;
		bool mInitializing;
		bool mValidatingEntry;

		#endregion
	}
}
