/*
 * A WPF control that pairs a templated address combo box with a formula text box and relays their
 * focus, key, mouse and text events to the WorkbookUIManager it is attached to. OnApplyTemplate
 * resolves the two parts, and their property setters move the event subscriptions onto whichever
 * instances are current. Focus, key-down and text-change work runs through
 * WithActiveWorkbookViewUIJobAndLockAsync, which performs it inside a UI job after locking the
 * active workbook view. The manager calls back through IFormulaBarHost and ITextEditor to refresh
 * the address and entry text from the view state or to place the caret. Once disposed, the
 * event-classifying helpers return false, so no further events are routed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SpreadsheetGear.Windows.Controls
{
	[TemplatePart(Name = "AddressBox", Type = typeof(ComboBox))]
	[TemplatePart(Name = "FormulaBox", Type = typeof(TextBox))] 
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	public partial class FormulaBar : Control, IFormulaBarHost, ITextEditor, IPaintHost
	{
		#region Contructor

		public FormulaBar()
		{
			// Setting DefaultStyleKey to this type makes WPF look up the theme style keyed by
			// FormulaBar, which supplies the template holding the AddressBox and FormulaBox parts.
			DefaultStyleKey = typeof(FormulaBar);
			// Each change of IsEnabled switches the visual state through ChangeStates.
			IsEnabledChanged += new DependencyPropertyChangedEventHandler(FormulaBar_IsEnabledChanged);
		}

		#endregion

		#region Methods

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// After disposal the template parts are not rebound, so no handlers are attached to
			// new template children.
			if (!IsDisposedView)
			{
                DependencyObject part = GetTemplateChild("AddressBox");
                DependencyObject part2 = GetTemplateChild("FormulaBox");

                // The as casts yield null for a missing or wrongly typed part; the setters then
                // only unhook the previous part and leave nothing wired.
                AddressBoxElement = part as ComboBox;
				FormulaBoxElement = part2 as TextBox;
			}
			base.OnApplyTemplate();
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			return base.ArrangeOverride(arrangeBounds);
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			return base.MeasureOverride(availableSize);
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);
			if (IsFormulaBoxEvent(e))
				HandleGotFocus();
		}

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);
			if (IsFormulaBoxEvent(e))
				HandleLostFocus();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Key data is converted to the library's KeyArgs, handled, then copied back so that a
			// Handled flag set by the handlers stops the base class from processing the key.
			var args = EventHelper.ToKeyArgs(e);
			// The address test runs first; it also claims any TextBox other than the formula box,
			// such as the editable text inside the combo box.
			if (IsAddressBoxEvent(e))
				HandleKeyDown(AddressBoxElement, args, true);
			else if (IsFormulaBoxEvent(e))
				HandleKeyDown(FormulaBoxElement, args, false);
			EventHelper.ApplyKeyArgs(e, args);
			if (!e.Handled)
				base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			var args = EventHelper.ToKeyArgs(e);
			if (IsAddressBoxEvent(e))
				HandleKeyUp(AddressBoxElement, args, true);
			else if (IsFormulaBoxEvent(e))
				HandleKeyUp(FormulaBoxElement, args, false);
			EventHelper.ApplyKeyArgs(e, args);
			if (!e.Handled)
				base.OnKeyUp(e);
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			// Mouse coordinates are taken relative to this control.
			var args = EventHelper.ToMouseArgs(e, this);
			OnMouseDown(e, args);
			EventHelper.ApplyMouseArgs(e, args);
		}

		private void OnMouseDown(MouseButtonEventArgs e, MouseArgs args)
		{
			if (IsFormulaBoxEvent(e))
				HandleMouseDown(FormulaBoxElement, args);
		}

		/// <summary>
		/// Subscribed to PreviewTextInput, so typed text reaches the edit controller before the
		/// TextBox inserts it.
		/// </summary>
		private void OnTextInput(object sender, TextCompositionEventArgs e)
		{
			if (IsFormulaBoxEvent(e))
			{
				var args = EventHelper.ToTextInputArgs(e);
				HandleKeyPress(FormulaBoxElement, args);
				EventHelper.ApplyTextInputArgs(e, args);
			}
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (IsFormulaBoxEvent(e))
				HandleTextChanged(FormulaBoxElement);
		}

		private void OnDropDownOpened(object sender, EventArgs e)
		{
			if (IsDisposedView)
				return;
			// The flag is raised when the list opens and lowered when it closes, so selection
			// changes made while it is closed, such as by writing Address, do not trigger
			// navigation.
			_handleSelectedIndexChanged = true;
			if (HasUIManager)
			{
				var items = AddressBoxElement.Items;
				// The list is rebuilt on every open and left empty while a cell edit is in
				// progress.
				items.Clear();
				if (!IsEditing)
				{
					List<string> sheetNames = UIManager.GetSheetNames(false);
					for (int index = 0; index < sheetNames.Count; index++)
						items.Add(sheetNames[index]);
				}
			}
		}

		private void OnDropDownClosed(object sender, EventArgs e)
		{
			if (IsDisposedView)
				return;
			_handleSelectedIndexChanged = false;
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!HasUIManager || IsDisposedView)
				return;
			// Only a single added item navigates; Ctrl and Shift are read from the keyboard at
			// that moment and become AddSelection or ExtendSelection in GotoAsync.
			if (_handleSelectedIndexChanged && e.AddedItems.Count == 1)
			{
				string sheetName = e.AddedItems[0] as string;
				ModifierKeys keys = Keyboard.Modifiers;
				var args = new KeyArgs(KeyCode.None, (keys & ModifierKeys.Control) != 0, false, (keys & ModifierKeys.Shift) != 0, false, false);
				UIManager.WithUIJob<Task>(UIJobType.Goto, (uiJob) => GotoAsync(uiJob, args, sheetName));
			}
		}

		private ComboBox AddressBoxElement
		{
			get => _addressBox;
			set
			{
				// Assigning the same instance again is ignored, which keeps handlers from being
				// subscribed twice.
				if (_addressBox != value)
				{
					if (HasAddressBox)
					{
						AddressBoxElement.DropDownOpened -= OnDropDownOpened;
						AddressBoxElement.DropDownClosed -= OnDropDownClosed;
						AddressBoxElement.SelectionChanged -= OnSelectionChanged;
					}
					_addressBox = value;
					if (HasAddressBox)
					{
						AddressBoxElement.DropDownOpened += OnDropDownOpened;
						AddressBoxElement.DropDownClosed += OnDropDownClosed;
						AddressBoxElement.SelectionChanged += OnSelectionChanged;
					}
				}
			}
		}

		private bool AddressBoxEnabled
		{
			set
			{
				// The write is dropped when there is no active workbook view or no address box.
				if (HasAddressBoxActive)
					AddressBoxElement.IsEnabled = value;
			}
		}

		private string Address
		{
			// With no active workbook view the address reads as an empty string even if the box
			// shows text.
			get => HasAddressBoxActive ? AddressBoxElement.Text : "";
			set
			{
				if (HasAddressBoxActive && !string.Equals(AddressBoxElement.Text, value))
					AddressBoxElement.Text = value;
			}
		}

		private string Entry
		{
			get => HasFormulaBoxActive ? FormulaBoxElement.Text : "";
			set
			{
				// Writes only when the text differs, since a real change raises TextChanged and
				// routes into HandleTextChanged.
				if (HasFormulaBoxActive && !string.Equals(FormulaBoxElement.Text, value))
					FormulaBoxElement.Text = value;
			}
		}

		private TextBox FormulaBoxElement
		{
			get => _formulaBox;
			set
			{
				if (_formulaBox != value)
				{
					if (HasFormulaBox)
					{
						FormulaBoxElement.TextChanged -= OnTextChanged;
						FormulaBoxElement.PreviewTextInput -= OnTextInput;
					}
					_formulaBox = value;
					if (HasFormulaBox)
					{
						FormulaBoxElement.TextChanged += OnTextChanged;
						FormulaBoxElement.PreviewTextInput += OnTextInput;
					}
				}
			}
		}

		private bool HasAddressBox => (AddressBoxElement is object);

		private bool HasAddressBoxActive => HasActiveWorkbookView && HasAddressBox;

		internal IWorkbookViewHost2 ActiveWorkbookView
		{
			get
			{
				if (!HasUIManager)
					return null;
				return UIManager.GetActiveWorkbookView();
			}
		}

		private bool HasFormulaBox => (FormulaBoxElement is object);

		private bool HasFormulaBoxActive => HasActiveWorkbookView && HasFormulaBox;

		/// <summary>
		/// EditManager and IsEditing dereference UIManager without a check; callers test
		/// HasUIManager first.
		/// </summary>
		internal EditController EditManager => UIManager.GetEditController();

		internal bool HasActiveWorkbookView => (ActiveWorkbookView is object);

		internal bool HasUIManager => (UIManager is object);

		internal bool IsDisposedView => _disposed;

		internal bool IsEditing => UIManager.IsEditing();

		internal WorkbookUIManager UIManager => _uiManager;

		private void ChangeStates(bool useTransitions)
		{
			if (IsEnabled)
				EventHelper.GoToStates(this, useTransitions, new string[] { "Normal" });
			else
				EventHelper.GoToStates(this, useTransitions, new string[] { "Disabled", "Normal" });
		}

		private bool IsAddressBoxEvent(RoutedEventArgs e)
		{
			if (IsDisposedView)
				return false;
			object source = e.OriginalSource;
			// True for the combo box itself or any TextBox that is not the formula box.
			return source == (object)AddressBoxElement || (source is TextBox && !IsFormulaBoxEvent(e));
		}

		private bool IsFormulaBoxEvent(RoutedEventArgs e)
		{
			if (IsDisposedView)
				return false;
			return e.OriginalSource == (object)FormulaBoxElement;
		}

		private bool IsFormulaBoxEvent(object source)
		{
			if (IsDisposedView)
				return false;
			return source == (object)FormulaBoxElement;
		}

		internal void CheckWorkbookFocus()
		{
			IWorkbookViewHost2 workbookView = ActiveWorkbookView;
			if (workbookView != null)
				((IPaintHost)workbookView).SetFocus();
		}

		internal EditPainter CreateEditPainter()
		{
			// The painter is built from the formula box text as it stands now.
			return EditManager.GetEditSession().GetPainterFactory().Create(Entry, true);
		}

		internal void DisposeShared()
		{
			if (!IsDisposedView)
			{
				DisconnectUIManager();
				// The flag is set after disconnecting, so only the first call detaches the
				// manager.
				_disposed = true;
			}
		}

		internal async Task FinishAsync(UIJob uiJob)
		{
			// Reloads address and entry from the view, then hands keyboard focus back to the
			// workbook view.
			await AsyncExtensions.Wrap(UpdateEntriesAsync(uiJob));
			CheckWorkbookFocus();
		}

		internal async Task GotoAsync(UIJob uiJob, KeyArgs e, string text)
		{
			// Navigation is skipped while a cell edit is in progress.
			if (!HasUIManager || IsEditing)
				return;
			try
			{
				GotoMode mode;
				// Ctrl takes precedence: Ctrl+Shift gives AddSelection, Shift alone gives
				// ExtendSelection.
				if (e.GetControl())
					mode = GotoMode.AddSelection;
				else if (e.GetShift())
					mode = GotoMode.ExtendSelection;
				else
					mode = GotoMode.Select;
				await AsyncExtensions.Wrap(UIManager.GotoAsync(uiJob, text, mode));
			}
			catch (ArgumentException ex)
			{
				// An ArgumentException from the manager's GotoAsync is shown as an error;
				// FinishAsync still runs so the box is reset from the view state.
				await AsyncExtensions.Wrap(UIManager.ShowErrorAsync(uiJob, ex));
			}
			await AsyncExtensions.Wrap(FinishAsync(uiJob));
		}

		/// <summary>
		/// Retries until the work runs or cannot run: a null manager ends the loop without running
		/// funcAsync, a manager replaced before the job starts makes the lambda return without
		/// finishing so the loop reads UIManager again, no active view ends it, and a view that
		/// stopped being active during LockAsync causes another pass. funcAsync runs at most once.
		/// </summary>
		internal async Task WithActiveWorkbookViewUIJobAndLockAsync(UIJobType type, Func<UIJob, Task> funcAsync)
		{
			bool finished = false;
			while (!finished)
			{
				WorkbookUIManager uiManager = UIManager;
				if (uiManager == null)
					break;
				await AsyncExtensions.Wrap(uiManager.WithUIJobAsync(type, async (uiJob) =>
				{
					if (uiManager != UIManager)
						return;
					IWorkbookViewHost2 workbookView = uiManager.GetActiveWorkbookView();
					if (workbookView == null)
					{
						finished = true;
						return;
					}
					await workbookView.LockAsync(uiJob);
					if (workbookView == uiManager.GetActiveWorkbookView())
					{
						finished = true;
						await funcAsync(uiJob);
					}
				}));
			}
		}

		internal async void HandleGotFocus()
		{
			// Beginning an edit runs under the UI job and the lock on the active view.
			await AsyncExtensions.Wrap(WithActiveWorkbookViewUIJobAndLockAsync(UIJobType.FormulaBarGotFocus, (uiJob) => BeginEditAsync(uiJob)));
		}

		internal void HandleLostFocus()
		{
		}

		internal void HandleKeyDown(object sender, KeyArgs e, bool address)
		{
			AsyncExtensions.Forget(WithActiveWorkbookViewUIJobAndLockAsync(UIJobType.FormulaBarKeyDown, async (uiJob) =>
			{
				var workbookView = ActiveWorkbookView;

				// Formula box keys go straight to the edit controller.
				if (!address)
				{
					await AsyncExtensions.Wrap(EditManager.HandleAsync(uiJob, sender, e));
					return;
				}
				// Address box keys are ignored while a cell edit is in progress.
				if (IsEditing)
					return;
				switch (e.GetKeyCode())
				{
					// Escape and Tab discard the typed address; FinishAsync restores it from the
					// view state and returns focus to the workbook.
					case KeyCode.Escape:
					case KeyCode.Tab:
						e.SetSuppressKeyPress(true);
						e.SetHandled(true);
						await AsyncExtensions.Wrap(FinishAsync(uiJob));
						break;

					case KeyCode.Return:
						e.SetSuppressKeyPress(true);
						e.SetHandled(true);
						ValidationResult validation = await UIManager.GetValidationManager().GetActiveValidatorAsync(uiJob);
						// A defined name is tried first; any other text goes to GotoAsync as a
						// reference.
						if (UIManager.GetNamedRangeManager().StringIsNamedRange(Address))
						{
							await AsyncExtensions.Wrap(UIManager.GetNamedRangeManager().GotoAndSetNamedRangeAsync(uiJob, Address));
							await AsyncExtensions.Wrap(FinishAsync(uiJob));
						}
						else if (HasActiveWorkbookView)
						{
							await AsyncExtensions.Wrap(GotoAsync(uiJob, e, Address));
						}
						break;
				}
			}));
		}

		internal void HandleKeyPress(object sender, TextInputArgs e)
		{
			// Key presses run in a UI job without locking the workbook view.
			if (HasUIManager)
				AsyncExtensions.Forget(UIManager.WithUIJobAsync(UIJobType.FormulaBarKeyPress, (uiJob) => EditManager.HandleAsync(uiJob, sender, e)));
		}

		internal void HandleKeyUp(object sender, KeyArgs e, bool address)
		{
			if (HasUIManager)
			{
				if (address)
				{
					KeyCode keyCode = e.GetKeyCode();
					// On the address box only Escape, Return and Tab, the keys handled on key
					// down, are marked handled; other keys pass through.
					if (keyCode != KeyCode.Escape && keyCode != KeyCode.Return && keyCode != KeyCode.Tab)
						return;
					e.SetHandled(true);
					return;
				}
				// Formula box key releases are handled synchronously, outside any UI job.
				EditManager.Handle(sender, e);
			}
		}

		internal void HandleMouseDown(object sender, MouseArgs e)
		{
			if (HasUIManager)
				AsyncExtensions.Forget(UIManager.WithUIJobAsync(UIJobType.MouseDown, (uiJob) => EditManager.HandleAsync(uiJob, sender, e)));
		}

		internal void HandleTextChanged(object sender)
		{
			AsyncExtensions.Forget(WithActiveWorkbookViewUIJobAndLockAsync(UIJobType.FormulaBarTextChanged, (uiJob) =>
			{
				// Text changes are forwarded only while editing, as a painter built from the new
				// text.
				if (IsEditing)
					EditManager.Handle(sender, CreateEditPainter());
				return AsyncExtensions.CompletedTask;
			}));
		}

		internal async Task UpdateEntriesAsync(UIJob uiJob)
		{
			if (HasActiveWorkbookView)
			{
				IWorkbookViewHost2 workbookView = ActiveWorkbookView;
				// While editing, the formula box holds the user's text, so it is not overwritten
				// from the view state.
				if (!IsEditing)
				{
					await AsyncExtensions.Wrap(workbookView.LockAsync(uiJob));
					ViewState state = workbookView.GetViewState();
					Address = state.GetAddress();
					Entry = state.GetEntry();
				}
			}
			else
			{
				// Without an active workbook view both boxes are cleared.
				Address = "";
				Entry = "";
			}
		}

		private void ConnectUIManager()
		{
			if (HasUIManager)
				_uiManager.SetFormulaBar(this);
		}

		private void DisconnectUIManager()
		{
			if (HasUIManager)
			{
				_uiManager.SetFormulaBar(null);
				_uiManager = null;
			}
		}

		private void InvalidateFlagAddressBoxEnableState()
		{
			// Only records that the enabled state is stale; FinishInvalidateFlags applies it.
			_flags |= FormulaBarFlags.AddressBoxEnableState;
		}

		private void FinishInvalidateFlags()
		{
			if ((_flags & FormulaBarFlags.AddressBoxEnableState) != FormulaBarFlags.None)
			{
				// The address box is enabled when there is no manager or no edit in progress, and
				// all flags are cleared afterwards.
				AddressBoxEnabled = !HasUIManager || !IsEditing;
			}
			_flags = FormulaBarFlags.None;
		}

		string IFormulaBarHost.Address => Address;

		string IFormulaBarHost.Entry
		{
			get => Entry;
			set => Entry = value;
		}

		bool IFormulaBarHost.IsDisposed => IsDisposedView;

		WorkbookUIManager IFormulaBarHost.UIManager => UIManager;

		Task IFormulaBarHost.SetUIManagerAsync(UIJob uiJob, WorkbookUIManager uiManager)
		{
			// Swapping managers tells the old one to drop this bar, registers with the new one and
			// reloads the boxes; the same manager gives a completed task.
			if (_uiManager != uiManager)
			{
				DisconnectUIManager();
				_uiManager = uiManager;
				ConnectUIManager();
				return AsyncExtensions.Wrap(UpdateEntriesAsync(uiJob));
			}
			return AsyncExtensions.CompletedTask;
		}

		void IFormulaBarHost.Disconnect()
		{
			DisconnectUIManager();
		}

		Task IFormulaBarHost.RefreshAsync(UIJob uiJob)
		{
			return UpdateEntriesAsync(uiJob);
		}

		void IFormulaBarHost.MoveCaretToEnd()
		{
			MoveCaretToEnd();
		}

		void IFormulaBarHost.SetText(EditPainter editPainter)
		{
			SetText(editPainter);
		}

		void IFormulaBarHost.OnUIStateChanged(object sender, KeyboardEventArgs e)
		{
			// A DisabledStateChanged only marks the flag, which takes effect at the next
			// ActiveWorkbookViewChanged.
			switch (e.GetStateChange())
			{
				case UIStateChange.ActiveWorkbookViewChanged:
					FinishInvalidateFlags();
					break;

				case UIStateChange.DisabledStateChanged:
					InvalidateFlagAddressBoxEnableState();
					break;
			}
		}

		Task IFormulaBarHost.UpdateAsync(UIJob uiJob)
		{
			return UpdateEntriesAsync(uiJob);
		}

		private void MoveCaretToEnd()
		{
			((ITextEditor)this).MoveCaretToEnd();
		}

		private void SetFormulaBoxFocus()
		{
			EventHelper.Focus(FormulaBoxElement);
		}

		private void SetText(EditPainter editPainter)
		{
			var text = ((ICellData)editPainter).GetText();
			Entry = text;
			if (editPainter.HasCursorPosition())
			{
				var cursorPosition = editPainter.GetCursorPosition();
				// A position of -1 means the end of the text: for "=A1+2" the caret goes to index
				// 5.
				if (cursorPosition == -1)
					cursorPosition = text.Length;
				if (HasFormulaBox)
					FormulaBoxElement.Select(cursorPosition, 0);
			}
		}

		private void StartEdit(string text)
		{
			// Fills the entry, puts the caret at its end and focuses the formula box.
			Entry = text;
			MoveCaretToEnd();
			SetFormulaBoxFocus();
		}

		#endregion

		#region Event Handlers

		void FormulaBar_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ChangeStates(true);
		}

		#endregion

		#region IDisposable Implementation

        ~FormulaBar()
        {
            Dispose();
        }

		public void Dispose()
		{
			// After DisposeShared, IsDisposedView is true, so later calls do nothing.
			if (!this.IsDisposedView)
			{
				this.DisposeShared();
				_addressBox = null;
				_formulaBox = null;
			}
		}

		#endregion

		bool ITextEditor.IsRichText => false;

		IFont ITextEditor.Font => null;

		ITextEditor IFormulaBarHost.TextEditor => this;

		object IFormulaBarHost.EditControl => FormulaBoxElement;

		bool IPaintHost.IsVisible => EventHelper.IsVisible(FormulaBoxElement);

		bool IPaintHost.IsFocused => EventHelper.IsFocused(FormulaBoxElement);

		FocusMode IPaintHost.FocusMode
		{
			// Always reports Formula; assigned values are ignored.
			get => FocusMode.Formula;
			set
			{
			}
		}

		void IPaintHost.SetFocus()
		{
			SetFormulaBoxFocus();
		}

		int ITextEditor.SelectionLength => FormulaBoxElement.SelectionLength;

		int ITextEditor.SelectionStart => FormulaBoxElement.SelectionStart;

		void ITextEditor.ScrollToCaret()
		{
		}

		void ITextEditor.InvalidateRange(int start, int count)
		{
		}

		void ITextEditor.Cut()
		{
			FormulaBoxElement.Cut();
		}

		void ITextEditor.Copy()
		{
			FormulaBoxElement.Copy();
		}

		void ITextEditor.Paste()
		{
			FormulaBoxElement.Paste();
		}

		void ITextEditor.MoveCaretToEnd()
		{
			// Entry reads as empty with no active workbook view, which puts the caret at 0.
			FormulaBoxElement.Select(Entry.Length, 0);
		}

		void ITextEditor.Select(int start, int length)
		{
			FormulaBoxElement.Select(start, length);
		}

		void ITextEditor.SetText(EditPainter editPainter)
		{
			SetText(editPainter);
		}

		private async Task BeginEditAsync(UIJob uiJob)
		{
			IWorkbookViewHost2 workbookView = ActiveWorkbookView;
			// The stage is set before any early return, so it applies even when no edit is
			// started.
			EditManager.SetStage(EditStage.FormulaBarFocus);
			// _InGotFocus guards against re-entry while an edit is being started; an edit already
			// in progress just clears the failure flag.
			if (_InGotFocus || IsEditing)
			{
				_editFailed = false;
				return;
			}
			_InGotFocus = true;
			// After a failed start, the next focus is sent straight back to the workbook and the
			// flag is cleared, so the focus after that tries again.
			if (_editFailed)
			{
				_editFailed = false;
				CheckWorkbookFocus();
			}
			else
			{
				ActiveValidator validator = workbookView.GetActiveValidator();
				// An edit is attempted only when the view has an active validator that is not
				// locked.
				bool started = validator != null && !validator.IsLocked();
				if (started)
					started = await AsyncExtensions.Wrap(EditManager.BeginEditAsync(uiJob, EditMode.FormulaBar));
				if (started)
				{
					StartEdit(Entry);
				}
				else
				{
					_editFailed = true;
					CheckWorkbookFocus();
				}
			}
			// Clearing the guard lets later focus events start an edit again.
			_InGotFocus = false;
		}
	}
}
