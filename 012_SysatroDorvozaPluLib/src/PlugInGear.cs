/*
 * Hosts a plugin's spreadsheet user interface. Init builds a WorkbookView inside the tab page made
 * by PlugIn.Init, opens the first embedded manifest resource whose name ends in "xls", runs
 * OnInit, and only then wires up the view, form and context-menu events. Most edit, tab and shape
 * handlers follow one pattern: UnProtect saves and clears ProtectContents on every worksheet, the
 * overridable hook runs, any exception message goes to the status bar, and ReProtect restores the
 * saved flags. The shared isValidChange flag is set from cell validation in OnRangeChangedWrapper.
 * While it is false, selection moves, sheet-tab switches and plugin-tab switches are cancelled and
 * the cell editor is reopened. On protected sheets, selection moves are redirected through the
 * unlocked-cell list that OnUpdateWrapper rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands.CommandRange;
using SpreadsheetGear.Windows.Forms;

namespace Sysatro.Dorvoza.PluLib
{
    /// <summary>
    /// Carries one untyped payload to plugin hooks. The wrappers pass the triggering tab or view
    /// event args, or null when called from Init.
    /// </summary>
    public class PlugEventArgs: EventArgs
    {
        public object Data;

        public PlugEventArgs(object data) { Data = data; }
    }

    /// <summary>
    /// Base for plugins whose tab shows a spreadsheet. Subclasses override the empty On... hooks,
    /// which the wrappers call, several of them with worksheet protection lifted.
    /// </summary>
    public abstract class PlugInGear: PlugIn
    {
        /// <summary>
        /// Created in Init and added to the tab page; the handlers and the protection helpers act
        /// on its active sheet.
        /// </summary>
        protected WorkbookView view;
        protected IWorkbook book;
        /// <summary>
        /// Culture of the view's workbook set, read once in Init.
        /// </summary>
        protected CultureInfo cult;
        /// <summary>
        /// Executes the context-menu Copy and values-only Paste commands.
        /// </summary>
        protected PlugInCommandManager pcom;
        protected ContextMenuStrip menu;

        /// <summary>
        /// When true, OnFormKeyDown turns Return in the view into Tab. OnUpdateWrapper resets it to
        /// false, so a subclass must set it again in OnUpdate to keep that behaviour.
        /// </summary>
        protected bool enter = false;
        /// <summary>
        /// Unlocked and special cells of the active sheet's used range. Rebuilt on each
        /// OnUpdateWrapper and passed to Navigation.ValidateRangeChange so the list is not rebuilt
        /// on every move. While it is null, Navigation builds its own list.
        /// </summary>
        protected List<IRange> cells;
        /// <summary>
        /// Number format of the cell last selected or entered. OnRangeChangedWrapper writes it back
        /// onto the active cell after an edit; while it is null nothing is re-applied.
        /// </summary>
        private string numberFormat;


        /// <summary>
        /// Order matters here. base.Init creates page, which the view is added to, and
        /// SubcribeToEvents runs last, so none of these handlers can fire while the workbook loads
        /// and OnInit fills it.
        /// </summary>
        public override void Init(PlugMan pman, TabControl tabs)
        {
            base.Init(pman, tabs);

            // build a view inside tab
            view = new WorkbookView();
            page.Controls.Add(view);

            // setup environment
            view.BeginUpdate();
            cult = view.ActiveWorkbookSet.Culture;
            view.EndUpdate();

            view.Dock = DockStyle.Fill;
            view.BackgroundCalculation = false;
            view.AllowWorkbookDesigner = false;
            view.AllowWorkbookExplorer = false;
            view.AllowRangeExplorer = false;
            view.AllowChartExplorer = false;
            view.AllowShapeExplorer = false;

            // change command manager to use values instead of clipboard
            pcom = new PlugInCommandManager(view.ActiveWorkbookSet);

            // make sure there are no zoom
            foreach (IWorksheet ws in view.ActiveWorkbook.Worksheets)
                ws.WindowInfo.Zoom = 100;

            // load workbook
            LoadWorkbook();

            // load data
            OnInit(new PlugEventArgs(null));

            // subcribe to events
            SubcribeToEvents();
        }

        /// <summary>
        /// Called by PlugIn.OnDeselecting when the last change failed validation; it reopens the
        /// cell editor while the tab switch is cancelled.
        /// </summary>
        protected override void Edit()
        {
            view.BeginEdit();
        }

        /// <summary>
        /// Called by PlugIn.OnSelected. It focuses the view and applies the manager's zoom only
        /// when it lies in 10..400, so a zoom of 5 leaves the sheet's current zoom unchanged.
        /// </summary>
        public override void Resize()
        {
            view.Select();

            if (view.ActiveWorksheet != null && pman.Zoom >= 10 && pman.Zoom <= 400)
                view.ActiveWorksheet.WindowInfo.Zoom = pman.Zoom;
        }

        /// <summary>
        /// Writes the plugin identity into the named ranges PluginName, PluginVersion,
        /// PluginAuthor, PluginDate and PluginCopyright of the active worksheet. Protection is
        /// lifted around the writes and restored in finally, even if a write throws.
        /// </summary>
        public override void WriteAbout()
        {
            IWorksheet ws = view.ActiveWorksheet;

            bool[] protect = UnProtect(view.ActiveSheet);

            try
            {
                ws.Range["PluginName"].Value = Name;
                ws.Range["PluginVersion"].Value = Version;
                ws.Range["PluginAuthor"].Value = Author;
                ws.Range["PluginDate"].Value = Date;
                ws.Range["PluginCopyright"].Value = Copyright;

                ws.Range["PluginName"].HorizontalAlignment = HAlign.Left;
                ws.Range["PluginVersion"].HorizontalAlignment = HAlign.Left;
                ws.Range["PluginAuthor"].HorizontalAlignment = HAlign.Left;
                ws.Range["PluginDate"].HorizontalAlignment = HAlign.Left;
                ws.Range["PluginCopyright"].HorizontalAlignment = HAlign.Left;
            }
            finally
            {
                ReProtect(view.ActiveSheet, protect);
            }
        }

        /// <summary>
        /// Restores a value by putting it on the clipboard as text and pasting values through the
        /// view's active command manager. The user's clipboard contents are replaced.
        /// </summary>
        protected void UndoValue(IRange range, string value)
        {
            Clipboard.SetText(value);
            PasteSpecial paste = new PasteSpecial(range, PasteType.Values, PasteOperation.None, false, false);
            view.ActiveCommandManager.Execute(paste);
        }

        /// <summary>
        /// Selects the range and records its number format, which OnRangeChangedWrapper re-applies
        /// after the next change.
        /// </summary>
        protected void Select(IRange range)
        {
            range.Select();
            numberFormat = range.NumberFormat;
        }

        /// <summary>
        /// Closes every workbook in the set, then opens the embedded workbook resource from a byte
        /// buffer.
        /// </summary>
        private void LoadWorkbook()
        {
            view.ActiveWorkbookSet.Workbooks.Close();

            // cheap way to find resources with changing names
            string rname = FindResourceName("xls");
            using (Stream stream = GetType().Assembly.GetManifestResourceStream(rname))
            {
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                view.ActiveWorkbookSet.Workbooks.OpenFromMemory(data);
            }
        }

        /// <summary>
        /// Returns the first manifest resource name ending with partialName, or an empty string
        /// when none matches. With "xls", a name ending in ".xlsx" does not match because its last
        /// three characters are "lsx".
        /// </summary>
        private string FindResourceName(string partialName)
        {
            foreach (string s in GetType().Assembly.GetManifestResourceNames())
                if (s.EndsWith(partialName))
                    return s;
            return "";
        }

        /// <summary>
        /// Starts a protected-sheet operation: it resets progress, shows the wait cursor,
        /// optionally suspends view updates, and clears ProtectContents on every worksheet of the
        /// sheet's workbook. The returned array must go to ReProtect with the same
        /// stopEvents/startEvents choice, so BeginUpdate and EndUpdate stay paired.
        /// </summary>
        private bool[] UnProtect(ISheet ws, bool stopEvents = true)
        {
            pman.DoProgress(0);
            // its nice the let the user know what we are up to

            form.Cursor = Cursors.WaitCursor;

            // useful when unprotecting a sheet to build list
            if (stopEvents)
                // this will stop the command event propigating to vc
                view.BeginUpdate();

            // unprotect all the sheets too for good measure
            bool[] protect = new bool[ws.Workbook.Worksheets.Count];
            // All flags are saved before any is cleared, so a sheet that was already unprotected
            // stays unprotected after ReProtect. For example, [true, false] is restored as [true,
            // false].
            for (int i = 0; i < protect.Length; i++)
                protect[i] = ws.Workbook.Worksheets[i].ProtectContents;

            for (int i = 0; i < protect.Length; i++)
                ws.Workbook.Worksheets[i].ProtectContents = false;

            return protect;
        }

        /// <summary>
        /// Reverses UnProtect. Flags are matched to worksheets by index, so they line up only while
        /// the worksheet count and order are unchanged; it then ends the view update if startEvents
        /// is true and resets the cursor and progress.
        /// </summary>
        private void ReProtect(ISheet ws, bool[] protect, bool startEvents = true)
        {
            //restore protection for the order list sheet
            for (int i = 0; i < protect.Length; i++)
                ws.Workbook.Worksheets[i].ProtectContents = protect[i];

            // turn update event back on
            if (startEvents)
                view.EndUpdate();

            // reset the cursor
            form.Cursor = Cursors.Default;
            pman.DoProgress(0);
        }

        /// <summary>
        /// Called once, from Init, after loading. KeyPreview lets the form see keys before the
        /// focused view does, so OnFormKeyDown can rewrite Return.
        /// </summary>
        private void SubcribeToEvents()
        {
            // subscribe events
            form.KeyPreview = true;
            form.KeyDown += new KeyEventHandler(OnFormKeyDown);
            view.ActiveTabChanged += OnActiveTabChanged;
            view.ShapeAction += OnShapeActionWrapper;

            // The edit and selection events go to wrappers that apply protection, validation or
            // navigation; the mouse, key and other events below go straight to the overridable
            // hooks.
            view.CellBeginEdit += OnCellBeginEdit;
            view.CellEndEdit += OnCellEndEdit;
            view.CellCancelEdit += OnCellCancelEdit;
            view.RangeChanged += OnRangeChangedWrapper;
            view.RangeSelectionChanged += OnRangeSelectionChangedWrapper;
            view.RangeSelectionChanging += OnRangeSelectionChangingWrapper;
            view.ScrollPositionChanged += OnScrollPositionChanged;
            view.ActiveTabChanging += OnActiveTabChanging;

            view.Click += OnClick;
            view.DoubleClick += OnDoubleClick;
            view.KeyDown += OnKeyDownWrapper;
            view.KeyPress += OnKeyPress;
            view.KeyUp += OnKeyUp;
            view.MouseUp += OnMouseUp;
            view.MouseDown += OnMouseDownWrapper;
            view.MouseMove += OnMouseMove;
            view.MouseClick += OnMouseClick;
            view.MouseDoubleClick += OnMouseDoubleClick;

            view.ShowError += OnShowError;
            view.Calculate += OnCalculate;
            view.Validated += OnValidated;
            view.Validating += OnValidating;


            // build popup menu
            menu = new ContextMenuStrip();
            // This menu replaces the view's own menu. Cut is Copy followed by Clear, and Paste
            // writes values only.
            menu.Items.Add("Cut", null, OnCut);
            menu.Items.Add("Copy", null, OnCopy);
            menu.Items.Add("Paste", null, OnPaste);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Clear", null, OnClear);

            view.ContextMenuStrip = menu;
            menu.ShowImageMargin = false;
        }

        /// <summary>
        /// While enter is true and the view has focus, Return is replaced by a sent Tab keystroke
        /// and the original key press is suppressed.
        /// </summary>
        private void OnFormKeyDown(object sender, KeyEventArgs e)
        {
            // have the tab key move cells at data entry
            if (enter && e.KeyCode == Keys.Return && view.ContainsFocus)
            {
                SendKeys.Send("{TAB}");
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Empty hooks for subclasses; the wrappers decide which of them run with protection
        /// lifted.
        /// </summary>
        public virtual void OnCellBeginEdit(object sender, CellBeginEditEventArgs e) { }
        public virtual void OnCellEndEdit(object sender, CellEndEditEventArgs e) { }
        public virtual void OnCellCancelEdit(object sender, CellCancelEditEventArgs e) { }
        public virtual void OnRangeChanged(object sender, RangeChangedEventArgs e) { }
        /// <summary>
        /// Returning false skips the unlocked-cell navigation in OnRangeSelectionChangingWrapper.
        /// </summary>
        public virtual bool OnRangeSelectionChanging(object sender, RangeSelectionChangingEventArgs e) { return true; }
        public virtual void OnRangeSelectionChanged(object sender, RangeSelectionChangedEventArgs e) { }
        public virtual void OnScrollPositionChanged(object sender, ScrollPositionChangedEventArgs e) { }

        public virtual void OnClick(object sender, EventArgs e) { }
        public virtual void OnDoubleClick(object sender, EventArgs e) { }
        public virtual void OnKeyDown(object sender, KeyEventArgs e) { }
        public virtual void OnKeyPress(object sender, KeyPressEventArgs e) { }
        public virtual void OnKeyUp(object sender, KeyEventArgs e) { }
        public virtual void OnMouseUp(object sender, MouseEventArgs e) { }
        public virtual void OnMouseDown(object sender, MouseEventArgs e) { }
        public virtual void OnMouseMove(object sender, MouseEventArgs e) { }
        public virtual void OnMouseClick(object sender, MouseEventArgs e) { }
        public virtual void OnMouseDoubleClick(object sender, MouseEventArgs e) { }

        public virtual void OnCalculate(object sender, CalculateEventArgs e) { }
        public virtual void OnValidated(object sender, EventArgs e) { }
        public virtual void OnValidating(object sender, System.ComponentModel.CancelEventArgs e) { }
        public virtual void OnShapeAction(object sender, ShapeActionEventArgs e) { }

        // update wrappers

        protected override void OnEnterWrapper(PlugEventArgs e)
        {
            // Runs after PlugIn.OnSelected has rebuilt the model. OnEnter runs with all worksheets
            // unprotected, and an exception from it only shows its message on the status bar.
            bool[] protect = UnProtect(view.ActiveSheet);

            try
            {
                OnEnter(e);
            }
            catch (Exception ex)
            {
                pman.DoStatus(ex.Message);
            }
            finally
            {
                // The finally block restores protection and re-reads the active cell's number
                // format even when OnEnter throws.
                ReProtect(view.ActiveSheet, protect);

                // re-assert format (SpreadsheetGear bug)
                numberFormat = view.ActiveCell.NumberFormat;
            }
        }

        protected override void OnLeaveWrapper(object sender, EventArgs e)
        {
            // Called by PlugIn.OnDeselected before the model is rebuilt. There e is already a
            // PlugEventArgs, so OnExit gets it wrapped a second time: Data holds a PlugEventArgs
            // whose Data holds the tab event args.
            bool[] protect = UnProtect(view.ActiveSheet);

            try
            {
                OnExit(new PlugEventArgs(e));
            }
            catch (Exception ex)
            {
                pman.DoStatus(ex.Message);
            }
            finally
            {
                ReProtect(view.ActiveSheet, protect);
            }
        }

        protected override void OnUpdateWrapper(PlugEventArgs e)
        {
            // Called from OnActiveTabChanged after a sheet switch. It clears enter and rebuilds
            // cells for the newly active worksheet before OnUpdate runs.
            bool[] protect = UnProtect(view.ActiveSheet);

            // because we are forcing the enter event before update event
            enter = false;

            // build list of enter cells for order plugin
            cells = Navigation.BuildFieldList(view.ActiveWorksheet.UsedRange);

            try
            {
                OnUpdate(e);
            }
            catch (Exception ex)
            {
                pman.DoStatus(ex.Message);
            }
            finally
            {
                ReProtect(view.ActiveSheet, protect);
            }
        }

        // events given access to visible sheet

        void OnShapeActionWrapper(object sender, ShapeActionEventArgs e)
        {
            // because some cells have validation event with on change behaviour
            if (isValidChange)
            {
                // Shape clicks are handled only while the last edit is valid. For a ListBox
                // control, stop keeps view updates running, so UnProtect and ReProtect run without
                // BeginUpdate and EndUpdate.
                bool stop = e.Control is ListBox;

                // Shapes whose name starts with "chx" toggle their check state before the hook
                // runs, so a shape that was checked reaches OnShapeAction unchecked.
                if (e.Shape.Name.StartsWith("chx"))
                {
                    //need checkbox behaviour
                    ShapeCheckBox cb = new ShapeCheckBox(e.Shape);
                    cb.Checked = !cb.Checked;
                }

                bool[] protect = UnProtect(view.ActiveSheet, !stop);

                try
                {
                    OnShapeAction(sender, e);
                }
                catch (Exception ex)
                {
                    pman.DoStatus(ex.Message);
                }
                finally
                {
                    ReProtect(view.ActiveSheet, protect, !stop);
                }
            }
        }
        
        /// <summary>
        /// Runs after each committed cell change. First it puts the remembered number format back
        /// on the active cell, then it checks validation. A range without validation counts as
        /// valid. When Validation.Value is false, isValidChange becomes false, the range goes to
        /// the status bar and the hook is skipped until a later valid change sets the flag true
        /// again.
        /// </summary>
        public virtual void OnRangeChangedWrapper(object sender, RangeChangedEventArgs e)
        {
            // re-assert the correct number format
            if (numberFormat != null)
                view.ActiveCell.NumberFormat = numberFormat;

            // get validity of change
            isValidChange = true;
            if (e.Range.HasValidation)
                // superceded methods return false even it there is no validation list, odd
                isValidChange = e.Range.Validation.Value;

            if (!isValidChange)
            {
                pman.DoStatus(e.Range);
                return;
            }

            // Clears any earlier validation message before the hook runs.
            pman.DoStatus(null);

            bool[] protect = UnProtect(view.ActiveSheet);

            try
            {
                OnRangeChanged(sender, e);
            }
            catch (Exception ex)
            {
                pman.DoStatus(ex.Message);
            }
            finally
            {
                ReProtect(view.ActiveSheet, protect);
            }
        }

        /// <summary>
        /// After a sheet-tab switch, it focuses the view and applies pman.Zoom without the 10..400
        /// check that Resize uses. It then rebuilds the navigation list through OnUpdateWrapper.
        /// </summary>
        public virtual void OnActiveTabChanged(object sender, ActiveTabChangedEventArgs e)
        {
            pman.DoStatus(null);

            // reset view
            view.Select();

            if (view.ActiveWorksheet != null)
                view.ActiveWorksheet.WindowInfo.Zoom = pman.Zoom;
                        
            // forces the whole workbook to update
            OnUpdateWrapper(new PlugEventArgs(e));
        }

        /// <summary>
        /// Marks each error report as handled, so the view's own error message is suppressed.
        /// </summary>
        public virtual void OnShowError(object sender, ShowErrorEventArgs e)
        {
            // hide excel error messages
            e.Handled = true;
        }

        /// <summary>
        /// Cancels a sheet-tab switch while the last change is invalid and reopens the cell editor.
        /// </summary>
        public virtual void OnActiveTabChanging(object sender, ActiveTabChangingEventArgs e)
        {
            // controls data validation for formulaes
            if (!isValidChange)
            {
                view.BeginEdit();
                e.Cancel = true;
            }
        }

        // some plugins override these events, can't think why
        public void OnMouseDownWrapper(object sender, MouseEventArgs e)
        {
            // Subclasses override OnMouseDown rather than this subscribed handler.
            OnMouseDown(sender, e);
        }

        public void OnKeyDownWrapper(object sender, KeyEventArgs e)
        {
            OnKeyDown(sender, e);
        }

        /// <summary>
        /// Simple wrapper for navigation and single clicking shapes
        /// </summary>
        /// <param name="sender">the workbookview</param>
        /// <param name="e">the event args</param>
        public void OnRangeSelectionChangedWrapper(object sender, RangeSelectionChangedEventArgs e)
        {
            // SpreadsheetGear bug
            numberFormat = view.ActiveCell.NumberFormat;
            // The format was captured from the newly active cell just above, so a later edit
            // re-applies the format the cell had when it was selected.
            OnRangeSelectionChanged(sender, e);
        }

        /// <summary>
        /// An invalid last change cancels the move and reopens the editor. Otherwise, if the
        /// subclass hook returns true and the active worksheet is protected,
        /// Navigation.ValidateRangeChange redirects a move onto a locked cell to the next or
        /// previous entry of cells. On an unprotected sheet the move is left to the view.
        /// </summary>
        public void OnRangeSelectionChangingWrapper(object sender, RangeSelectionChangingEventArgs e)
        {
            if (!isValidChange)
            {
                // remain in cell when validation problem
                view.BeginEdit();
                e.Cancel = true;
                return;
            }

            //use to skip cells
            if (OnRangeSelectionChanging(sender, e) && view.ActiveWorksheet.ProtectContents)
                Navigation.ValidateRangeChange(sender, e, cells);
        }

        /// <summary>
        /// Copy, then ClearContents on the same selection; the clear does not go through pcom.
        /// </summary>
        public virtual void OnCut(object sender, EventArgs e)
        {
            OnCopy(sender, e);
            OnClear(sender, e);
        }

        public virtual void OnCopy(object sender, EventArgs e)
        {
            var copy = new SpreadsheetGear.Commands.CommandRange.Copy(view.RangeSelection);
            pcom.Execute(copy);
        }

        public virtual void OnPaste(object sender, EventArgs e)
        {
            // Pastes values with no operation, no skip-blanks and no transpose, so source formulas
            // and formats are not brought in.
            PasteSpecial paste = new PasteSpecial(view.RangeSelection, PasteType.Values, PasteOperation.None, false, false);
            pcom.Execute(paste);
        }

        public virtual void OnClear(object sender, EventArgs e)
        {
            // Clears values and formulas but leaves formats, calling the range directly rather
            // than through a command manager.
            view.RangeSelection.ClearContents();
        }

    }
}
