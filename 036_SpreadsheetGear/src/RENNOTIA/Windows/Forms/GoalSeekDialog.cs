/*
 * A goal-seek dialog: it reads a target cell, a target value and a changing cell, checks them, and
 * runs a GoalSeekEngine subclass that adjusts the changing cell until the target formula reaches
 * the value. The Start/Stop button toggles on whether _goalSeeker is set. Starting executes a
 * GoalSeekCommand, then either runs the seek to completion on the calling thread or attaches it to
 * a running background calculation, where a 250 ms timer shows iterations left and the current
 * value. Every path that ends a seek through the dialog goes through StopStatus, which ends the
 * seek, clears the seeker, and completes the command if it is still the current undo.
 * CheckStateChange sets refresh flags that ValidateStateEx applies.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RENNOTIA.Windows.Forms
{
	
internal class GoalSeekDialog : Dialog, Actions.GoalSeekCommand.IGoalSeekOwner
{
		/// <summary>
		/// Set only while a seek is in progress; IsSeeking tests it, and GoalSeeker compares itself
		/// with it to ignore calls that arrive after the seek has ended.
		/// </summary>
		GoalSeeker _goalSeeker;
		/// <summary>
		/// Command for the current seek; ValidatedCommand discards it once it is no longer the
		/// current undo or its worksheet is disposed.
		/// </summary>
		Actions.GoalSeekCommand _command;
		/// <summary>
		/// Set by CheckStateChange or InitEx and cleared by ValidateStateEx after the refresh is
		/// applied.
		/// </summary>
		bool _updateCurrentValue;
		bool _updateControls;
		/// <summary>
		/// Runs only between StartStatus and StopStatus.
		/// </summary>
		System.Windows.Forms.Timer _statusTimer;
		ControlBinder _validatorTargetCell;
		AngleSliderBinder _validatorTargetValue;
		ControlBinder _validatorChangingCell;

		IContainer components;
		TableLayoutPanel tableLayoutPanelMain;
		TableLayoutPanel tableLayoutPanelButtons;
		Button buttonClose;
		Button buttonStartStop;
		TextBox textBoxTargetCell;
		TextBox textBoxTargetValue;
		Label labelTargetCell;
		Label labelTargetValue;
		Label labelChangingCell;
		TextBox textBoxChangingCell;
		Label labelCurrentValueInfo;
		Label labelCurrentValue;
		Label labelStatusInfo;
		Label labelStatus;

		internal GoalSeekDialog(SpreadsheetGear.IWorkbookSet workbookSet)
			: base(workbookSet)
		{
			this.InitializeComponent();
			
			// Setup validators.
			this._validatorTargetCell = this.AddValidator(this.textBoxTargetCell, true);
			this._validatorTargetCell.SetMessage("Requires a single cell containing a formula which results in a number.");
			this._validatorTargetCell.SetRequired(true);

			this._validatorTargetValue = this.AddValidator(this.textBoxTargetValue, AngleRange.None, 0, 0);
			this._validatorTargetValue.SetRequired(true);

			this._validatorChangingCell = this.AddValidator(this.textBoxChangingCell, true);
			this._validatorChangingCell.SetMessage("Requires a single cell which is not protected.");
			this._validatorChangingCell.SetRequired(true);

			this._statusTimer = new System.Windows.Forms.Timer();
			this._statusTimer.Tick += new EventHandler(this.TimerTick);
		}

		internal override bool CheckStateChange(StateChangeArgs e)
		{
			var changes = e.GetChanges();
			// Recalculation or edits may change the target cell's value, so the displayed current
			// value is marked stale.
			if (changes == ValueState.Recalculated || changes == ValueState.Modified)
				this._updateCurrentValue = true;

			this._updateControls = base.CheckStateChange(e);
			return this._updateControls || this._updateCurrentValue;
		}

		internal override void InitEx()
		{
			this.InitTargetCell();
			this.InitStatus("Ready");
			// Forces both refreshes on the first validation.
			this._updateCurrentValue = this._updateControls = true;
			this.ValidateStateEx();
		}

		internal override bool ValidateEx(object sender)
		{
			bool result = true;
			try
			{
				// Only the two cell boxes are checked here; any other sender passes. An exception
				// from evaluating a malformed reference counts as invalid.
				if (sender == this.textBoxTargetCell)
					result = this.IsTargetCellValid;
				else if (sender == this.textBoxChangingCell)
					result = this.IsChangingCellValid;
			}
			catch (System.Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Ends a seek that can no longer continue in the background: if the worksheet is disposed,
		/// or calculation is idle or not in background mode, StartStopGoalSeeking takes its
		/// IsSeeking branch, cancelling and stopping with the iterations-remaining status.
		/// </summary>
		void CheckSeeking()
		{
			if (this.IsSeeking)
			{
				if (!this._goalSeeker.GetWorksheet().IsDisposed)
				{
					var calc = this._goalSeeker.GetCalculation();
					if (calc.GetStatus() != CalculationStatus.Idle && calc.BackgroundCalculation)
						return;
				}
				this.StartStopGoalSeeking();
			}
		}

		internal override void ValidateStateEx()
		{
			// Runs first so a seek that just ended clears _goalSeeker before the test below;
			// during a seek, controls keep their state and the timer shows the current value.
			this.CheckSeeking();

			if (this.IsSeeking)
				return;

			if (this._updateControls)
			{
				bool state = this.ActiveValidator.CanEdit();
				this.labelChangingCell.Enabled = state;
				this.labelCurrentValue.Enabled = state;
				this.labelCurrentValueInfo.Enabled = state;
				this.labelStatus.Enabled = state;
				this.labelStatusInfo.Enabled = state;
				this.labelTargetCell.Enabled = state;
				this.labelTargetValue.Enabled = state;
				this.textBoxChangingCell.Enabled = state;
				this.textBoxTargetCell.Enabled = state;
				this.textBoxTargetValue.Enabled = state;
				this.buttonStartStop.Enabled = state;
				this._updateControls = false;
			}

			if (this._updateCurrentValue)
			{
				double val = 0;
				var range = this.TargetCell;
				if (range != null)
					val = ((SheetObject.RangeCore)range).GetNumericValue();
				this.UpdateCurrentValue(val);
				this._updateCurrentValue = false;
			}
		}

		// Actions.GoalSeekCommand.IGoalSeekOwner
		void Actions.GoalSeekCommand.IGoalSeekOwner.Stop()
		{
			this.StopSeeking();
		}

		void UpdateCurrentValue(double val)
		{
			this.UpdateCurrentValue(val.ToString());
		}

		void UpdateCurrentValue(string text)
		{
			this.labelCurrentValue.Text = text;
			// Update repaints the label at once instead of waiting for the message loop.
			this.labelCurrentValue.Update();
		}

		void UpdateStatus()
		{
			// May end the seek, in which case nothing below runs.
			this.CheckSeeking();
			if (this.IsSeeking)
			{
				this.UpdateStatus(string.Format("{0} iterations left.", this._goalSeeker.GetIterationsLeft()));
				this.UpdateCurrentValue(this._goalSeeker.GetCurrentValue());
			}
		}

		void UpdateStatus(string status)
		{
			this.labelStatus.Text = status;
			this.labelStatus.Update();
		}

		void TimerTick(object sender, EventArgs e)
		{
			this.UpdateStatus();
		}

		/// <summary>
		/// Return the active target cell range as specified by the Target cell textbox.
		/// </summary>
		SpreadsheetGear.IRange TargetCell
		{
			get
			{
				// While the seek command is still the current undo, its cells are used instead of
				// reparsing the text; otherwise the text is evaluated on the active worksheet.
				var cmd = this.ValidatedCommand;
				return cmd != null ? cmd.GetTargetCell() : this.EvaluateRange(this.textBoxTargetCell.Text);
			}
		}

		bool IsTargetCellValid
		{
			get
			{
				var targetRange = this.TargetCell;
				// Must be one cell holding a formula with a numeric result.
				return targetRange != null && targetRange.CellCount == 1 && ((SheetObject.RangeCore)targetRange).IsNumericFormula();
			}
		}

		/// <summary>
		/// Return the active changing cell range as specified by the Changing cell textbox.
		/// </summary>
		SpreadsheetGear.IRange ChangingCell
		{
			get
			{
				var cmd = this.ValidatedCommand;
				return cmd != null ? cmd.GetChangingCell() : this.EvaluateRange(this.textBoxChangingCell.Text);
			}
		}

		bool IsChangingCellValid
		{
			get
			{
				var range = this.ChangingCell;
				return range != null && 
					range.CellCount == 1 && (!range.Locked || !range.Worksheet.ProtectContents);
			}
		}

		double TargetValue
		{
			get
			{
				return this._validatorTargetValue.GetValue();
			}
		}

		bool IsTargetValueValid
		{
			get
			{
				return this._validatorTargetValue.IsValid();
			}
		}

		SpreadsheetGear.IRange EvaluateRange(string formula)
		{
			SpreadsheetGear.IRange range = null;
			// Yields null when there is no worksheet, which the validity checks treat as invalid.
			if (this.ActiveValidator.HasWorksheet())
				range = this.Worksheet.EvaluateRange(formula);
			return range;
		}

		string GetAddress(SpreadsheetGear.IRange range)
		{
			return this.WorkbookSet.GetAddress(range.Row, range.Column);
		}

		void InitStatus(string status)
		{
			this.labelStatus.Text = status;
		}

		void InitTargetCell()
		{
			// Only fills an empty box, so earlier input is kept; with no active cell the box stays
			// empty.
			if (this.textBoxTargetCell.Text.Length == 0)
				this.textBoxTargetCell.Text = this.ActiveValidator.HasActiveCell() ? this.GetAddress(this.ActiveCell) : "";
		}

		void Close_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		internal override void Form_Closing(object sender, FormClosingEventArgs e)
		{
			this.StopSeeking();
		}

		void StartStop_Click(object sender, System.EventArgs e)
		{
			this.StartStopGoalSeeking();
		}

		void StartStopGoalSeeking()
		{
			if (this.IsSeeking)
			{
				// Iterations left are read before Cancel so the message reflects the point of
				// stopping.
				string status = string.Format(
					"Stopped with {0} iterations remaining", this._goalSeeker.GetIterationsLeft());
				this._goalSeeker.Cancel();
				this.StopStatus(status);
			}
			else
			{
				this.BeginUpdate();

				try
				{
					// The && chain stops at the first invalid input, leaving later validators
					// unrun.
					if (this._validatorTargetCell.ValidateInput() && 
						this._validatorTargetValue.ValidateInput() && 
						this._validatorChangingCell.ValidateInput())
					{
						var tgtCell = this.TargetCell;
						var tgtValue = this.TargetValue;
						var varCell = this.ChangingCell;

						this._command = new Actions.GoalSeekCommand(this, tgtCell, varCell);
						this.ExecuteCommand(this._command);

						this._goalSeeker = new GoalSeeker(this, tgtCell, tgtValue, varCell, 
							new GoalSeekEngine.IterationPolicy());
						// True when the seek was attached to background calculation; false when it
						// ran to completion here or the seeker was already gone.
						var bgSeeking = this.RunGoalSeeker();
						// Also runs after a synchronous run; Finish below then calls StopStatus,
						// which stops the timer and replaces the status text.
						this.StartStatus();

						// If we're still not seeking after this, it must not have worked.
						if (!bgSeeking && this._goalSeeker != null)
							this._goalSeeker.Finish();
					}
					else
					{
						this.InitStatus("Invalid input value.");
					}
				}
				finally
				{
					this.EndUpdate();
				}
			}
		}

		bool IsSeeking
		{
			get
			{
				return this._goalSeeker != null;
			}
		}

		private bool RunGoalSeeker()
		{
			// Holds the form lock, then the calculation lock, while choosing how to run.
			lock (this)
			{
				GoalSeekEngine goalSeeker = this._goalSeeker;
				if (goalSeeker == null) // Can happen if Next stops us.
					return false;
				var calc = goalSeeker.GetCalculation();
				calc.GetLock();
				try
				{
					// With background calculation active, the seeker is attached to the
					// calculation, and the first iteration is started here only if the worker is
					// idle.
					if (calc.GetStatus() != CalculationStatus.Idle && calc.BackgroundCalculation)
					{
						calc.ActiveGoalSeek = goalSeeker;
						if (!calc.Worker.IsBusy())
							goalSeeker.StartIteration();
						return true;
					}

					// Otherwise all iterations run on this thread before returning.
					goalSeeker.RunToCompletion();
					return false;
				}
				finally
				{
					calc.ReleaseLock();
				}
			}
		}

		void StopSeeking()
		{
			// Only cancels the engine; resetting the dialog is left to the paths that call
			// StopStatus.
			if (this.IsSeeking)
				this._goalSeeker.Cancel();
		}

		private void StartStatus()
		{
			this.InitStatus("Seeking...");
			this.buttonStartStop.Text = "&Stop";
			// 250 ms gives four status refreshes per second.
			this._statusTimer.Interval = 250;
			this._statusTimer.Start();
		}

		private Actions.GoalSeekCommand ValidatedCommand
		{
			get
			{
				var undo = this._command;
				if (undo != null)
				{
					// Valid only while the target worksheet exists and this command is still the
					// top undo entry; otherwise the field is cleared and later reads fall back to
					// the text boxes.
					if (!((SheetObject)undo.GetTargetCell().Worksheet).IsDisposed && 
						object.ReferenceEquals(CommandManager.CurrentUndo, undo))
					{
						return undo;
					}
					this._command = null;
				}
				return null;
			}
		}

		private void StopStatus(string status)
		{
			this.BeginUpdate();
			try
			{
				// Done modifying ActiveCell so we can clear when selection actually 
				// changes.
				CommandManager.DontClearCommandsCoreEvents = true;

				this._goalSeeker.EndSeek();

				CommandManager.DontClearCommandsCoreEvents = false;
				
				// Cleared before ValidateStateEx, which returns early while seeking, so controls
				// and the current value are refreshed.
				this._goalSeeker = null;
				this._statusTimer.Stop();
				this.UpdateStatus(status);
				this.buttonStartStop.Text = "&Start";
				this.ValidateStateEx();
				var cmd = this.ValidatedCommand;
				if (cmd != null)
				{
					// Completed only if it is still the current undo.
					cmd.Complete();
					this._command = null;
				}
			}
			finally
			{
				this.EndUpdate();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Labels sit in column 0, inputs in column 1, a 10-pixel gap in column 2 and the buttons
		/// in column 3 spanning seven rows; fixed-height rows are spacers. Location is bound to the
		/// GoalSeekDialogLocation setting with a manual start position, so the dialog reopens where
		/// it was left.
		/// </summary>
		void InitializeComponent()
		{
			this.tableLayoutPanelMain = new TableLayoutPanel();
			this.tableLayoutPanelButtons = new TableLayoutPanel();
			this.buttonClose = new Button();
			this.buttonStartStop = new Button();
			this.textBoxTargetCell = new TextBox();
			this.textBoxTargetValue = new TextBox();
			this.labelTargetCell = new Label();
			this.labelTargetValue = new Label();
			this.labelChangingCell = new Label();
			this.textBoxChangingCell = new TextBox();
			this.labelCurrentValueInfo = new Label();
			this.labelCurrentValue = new Label();
			this.labelStatusInfo = new Label();
			this.labelStatus = new Label();
			this.tableLayoutPanelMain.SuspendLayout();
			this.tableLayoutPanelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelMain
			// 
			this.tableLayoutPanelMain.AutoSize = true;
			this.tableLayoutPanelMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanelMain.ColumnCount = 4;
			this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
			this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelButtons, 3, 0);
			this.tableLayoutPanelMain.Controls.Add(this.textBoxTargetCell, 1, 0);
			this.tableLayoutPanelMain.Controls.Add(this.textBoxTargetValue, 1, 2);
			this.tableLayoutPanelMain.Controls.Add(this.labelTargetCell, 0, 0);
			this.tableLayoutPanelMain.Controls.Add(this.labelTargetValue, 0, 2);
			this.tableLayoutPanelMain.Controls.Add(this.labelChangingCell, 0, 4);
			this.tableLayoutPanelMain.Controls.Add(this.textBoxChangingCell, 1, 4);
			this.tableLayoutPanelMain.Controls.Add(this.labelCurrentValueInfo, 0, 6);
			this.tableLayoutPanelMain.Controls.Add(this.labelCurrentValue, 1, 6);
			this.tableLayoutPanelMain.Controls.Add(this.labelStatusInfo, 0, 8);
			this.tableLayoutPanelMain.Controls.Add(this.labelStatus, 1, 8);
			this.tableLayoutPanelMain.Location = new System.Drawing.Point(10, 10);
			this.tableLayoutPanelMain.Margin = new Padding(0);
			this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
			this.tableLayoutPanelMain.RowCount = 10;
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
			this.tableLayoutPanelMain.Size = new System.Drawing.Size(304, 154);
			this.tableLayoutPanelMain.TabIndex = 0;
			// 
			// tableLayoutPanelButtons
			// 
			this.tableLayoutPanelButtons.AutoSize = true;
			this.tableLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanelButtons.ColumnCount = 1;
			this.tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelButtons.Controls.Add(this.buttonClose, 0, 1);
			this.tableLayoutPanelButtons.Controls.Add(this.buttonStartStop, 0, 0);
			this.tableLayoutPanelButtons.Location = new System.Drawing.Point(220, 0);
			this.tableLayoutPanelButtons.Margin = new Padding(3, 0, 3, 3);
			this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
			this.tableLayoutPanelButtons.RowCount = 2;
			this.tableLayoutPanelMain.SetRowSpan(this.tableLayoutPanelButtons, 7);
			this.tableLayoutPanelButtons.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelButtons.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelButtons.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanelButtons.Size = new System.Drawing.Size(81, 58);
			this.tableLayoutPanelButtons.TabIndex = 10;
			// 
			// buttonClose
			// 
			this.buttonClose.AutoSize = true;
			this.buttonClose.DialogResult = DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(3, 32);
			this.buttonClose.MinimumSize = new System.Drawing.Size(75, 0);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 1;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new EventHandler(this.Close_Click);
			// 
			// buttonStartStop
			// 
			this.buttonStartStop.AutoSize = true;
			this.buttonStartStop.Location = new System.Drawing.Point(3, 3);
			this.buttonStartStop.MinimumSize = new System.Drawing.Size(75, 0);
			this.buttonStartStop.Name = "buttonStartStop";
			this.buttonStartStop.Size = new System.Drawing.Size(75, 23);
			this.buttonStartStop.TabIndex = 0;
			this.buttonStartStop.Text = "&Start";
			this.buttonStartStop.UseVisualStyleBackColor = true;
			this.buttonStartStop.Click += new EventHandler(this.StartStop_Click);
			// 
			// textBoxTargetCell
			// 
			this.textBoxTargetCell.Location = new System.Drawing.Point(84, 3);
			this.textBoxTargetCell.Name = "textBoxTargetCell";
			this.textBoxTargetCell.Size = new System.Drawing.Size(120, 20);
			this.textBoxTargetCell.TabIndex = 1;
			// 
			// textBoxTargetValue
			// 
			this.textBoxTargetValue.Location = new System.Drawing.Point(84, 34);
			this.textBoxTargetValue.Name = "textBoxTargetValue";
			this.textBoxTargetValue.Size = new System.Drawing.Size(120, 20);
			this.textBoxTargetValue.TabIndex = 3;
			// 
			// labelTargetCell
			// 
			this.labelTargetCell.Anchor = AnchorStyles.Left;
			this.labelTargetCell.AutoSize = true;
			this.labelTargetCell.Location = new System.Drawing.Point(3, 6);
			this.labelTargetCell.Name = "labelTargetCell";
			this.labelTargetCell.Size = new System.Drawing.Size(60, 13);
			this.labelTargetCell.TabIndex = 0;
			this.labelTargetCell.Text = "Target &cell:";
			// 
			// labelTargetValue
			// 
			this.labelTargetValue.Anchor = AnchorStyles.Left;
			this.labelTargetValue.AutoSize = true;
			this.labelTargetValue.Location = new System.Drawing.Point(3, 37);
			this.labelTargetValue.Name = "labelTargetValue";
			this.labelTargetValue.Size = new System.Drawing.Size(70, 13);
			this.labelTargetValue.TabIndex = 2;
			this.labelTargetValue.Text = "Target &value:";
			// 
			// labelChangingCell
			// 
			this.labelChangingCell.Anchor = AnchorStyles.Left;
			this.labelChangingCell.AutoSize = true;
			this.labelChangingCell.Location = new System.Drawing.Point(3, 68);
			this.labelChangingCell.Name = "labelChangingCell";
			this.labelChangingCell.Size = new System.Drawing.Size(66, 13);
			this.labelChangingCell.TabIndex = 4;
			this.labelChangingCell.Text = "Change c&ell:";
			// 
			// textBoxChangingCell
			// 
			this.textBoxChangingCell.Location = new System.Drawing.Point(84, 65);
			this.textBoxChangingCell.Name = "textBoxChangingCell";
			this.textBoxChangingCell.Size = new System.Drawing.Size(120, 20);
			this.textBoxChangingCell.TabIndex = 5;
			// 
			// labelCurrentValueInfo
			// 
			this.labelCurrentValueInfo.Anchor = AnchorStyles.Left;
			this.labelCurrentValueInfo.AutoSize = true;
			this.labelCurrentValueInfo.Location = new System.Drawing.Point(3, 108);
			this.labelCurrentValueInfo.Name = "labelCurrentValueInfo";
			this.labelCurrentValueInfo.Size = new System.Drawing.Size(73, 13);
			this.labelCurrentValueInfo.TabIndex = 6;
			this.labelCurrentValueInfo.Text = "Current value:";
			// 
			// labelCurrentValue
			// 
			this.labelCurrentValue.Anchor = AnchorStyles.Left;
			this.labelCurrentValue.AutoSize = true;
			this.tableLayoutPanelMain.SetColumnSpan(this.labelCurrentValue, 2);
			this.labelCurrentValue.Location = new System.Drawing.Point(84, 108);
			this.labelCurrentValue.Name = "labelCurrentValue";
			this.labelCurrentValue.Size = new System.Drawing.Size(22, 13);
			this.labelCurrentValue.TabIndex = 7;
			this.labelCurrentValue.Text = "0.0";
			// 
			// labelStatusInfo
			// 
			this.labelStatusInfo.Anchor = AnchorStyles.Left;
			this.labelStatusInfo.AutoSize = true;
			this.labelStatusInfo.Location = new System.Drawing.Point(3, 131);
			this.labelStatusInfo.Name = "labelStatusInfo";
			this.labelStatusInfo.Size = new System.Drawing.Size(75, 13);
			this.labelStatusInfo.TabIndex = 8;
			this.labelStatusInfo.Text = "Current status:";
			// 
			// labelStatus
			// 
			this.labelStatus.Anchor = AnchorStyles.Left;
			this.labelStatus.AutoSize = true;
			this.tableLayoutPanelMain.SetColumnSpan(this.labelStatus, 3);
			this.labelStatus.Location = new System.Drawing.Point(84, 131);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(33, 13);
			this.labelStatus.TabIndex = 9;
			this.labelStatus.Text = "None";
			// 
			// GoalSeekDialog
			// 
			this.AcceptButton = this.buttonStartStop;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(344, 197);
			this.Controls.Add(this.tableLayoutPanelMain);
			this.DataBindings.Add(new Binding("Location", SpreadsheetGear.Windows.Forms.Properties.Settings.Default, "GoalSeekDialogLocation", true, DataSourceUpdateMode.OnPropertyChanged));
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Location = SpreadsheetGear.Windows.Forms.Properties.Settings.Default.GoalSeekDialogLocation;
			this.Margin = new Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GoalSeekDialog";
			this.Padding = new Padding(10);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Goal Seek";
			this.tableLayoutPanelMain.ResumeLayout(false);
			this.tableLayoutPanelMain.PerformLayout();
			this.tableLayoutPanelButtons.ResumeLayout(false);
			this.tableLayoutPanelButtons.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Links an engine run to its dialog: Next runs on the background thread and posts Finish
		/// to the UI thread, since StopStatus touches controls.
		/// </summary>
		class GoalSeeker : GoalSeekEngine
		{
			GoalSeekDialog form;

			internal GoalSeeker(GoalSeekDialog form, SpreadsheetGear.IRange targetCell, double targetValue, SpreadsheetGear.IRange variableCell, GoalSeekEngine.IterationPolicy iterator) 
					: base(targetCell, targetValue, variableCell, iterator)
			{
				this.form = form;
			}

			/// <summary>
			/// Reports success or failure through StopStatus, but only if this seeker is still the
			/// dialog's current one.
			/// </summary>
			internal void Finish()
			{
				// This might get called after seeking is stopped
				if (ReferenceEquals(this.form._goalSeeker, this))
					this.form.StopStatus(this.IsTargetAchieved() ? "Target value achieved." : "No solution found.");
			}

			// Called on background thread
			override internal bool Next()
			{
				bool retval = false;
				// A seeker the dialog no longer holds returns false without posting Finish.
				if (ReferenceEquals(this.form._goalSeeker, this))
				{
					// Iteration stops when cancelled or when the engine reports no further step;
					// either way Finish is posted with BeginInvoke.
					retval = !this.IsCancelled() && base.Next();
					if (!retval)
						this.form.BeginInvoke(new Action(this.Finish));
				}
				return retval;
			}

			delegate void Action();
		}
	}
}
