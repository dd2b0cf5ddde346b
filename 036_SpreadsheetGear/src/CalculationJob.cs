/*
 * Implements a workbook set. It owns the loaded workbooks, the calculation settings they share,
 * the formula engine and a reentrant lock that can be passed between threads. Most public members
 * call EnsureLock first, which throws only when a command manager is attached, background
 * calculation is on and the mode is not Manual. AcquireLock and ReleaseLockCore hand ownership
 * between threads through a first-in first-out queue of waiters. When the last lock level is
 * released with nobody waiting and the engine dirty, a background calculation is queued, and
 * RunBackgroundCalculation later claims the lock itself. The nested WorkbookCollection detects a
 * stream's format, loads it and registers it through AddWorkbook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using SpreadsheetGear;
using SpreadsheetGear.CustomFunctions;
using SpreadsheetGear.Themes;

/// <summary>
/// One object serves as the public set, the engine's calculation context and the
/// background-calculation callback, so the engine, the lock and the workbook array all live here.
/// </summary>
internal class CalculationJob : IWorkbookSet, IDisposable, ICalculationContext, IBackgroundCalculation {
	private SheetObject.RangeCore.ChangeSink eventSink;
	private PackageReader workbookFormat;
	private SheetModel.AeeOwner workbookIdentifier;
	internal static bool staticInitDone;
	/// <summary>
	/// Raw user-supplied custom lists. customListStrings is the flattened cache of built-in plus
	/// custom lists derived from it, rebuilt lazily by BuildCustomLists.
	/// </summary>
	private IList customLists;
	private List<List<string>> customListStrings;
	internal static readonly bool isCalculationEnabled;
	internal bool oledbWorkaround;
	internal bool noSharedFormulas;
	internal readonly bool readOnlyMode;
	private static string lockRequiredMessage;
	/// <summary>
	/// Set by SetHasPending and cleared at the start of ClearPendingActions, before the queued
	/// actions run.
	/// </summary>
	private bool hasPending;
	/// <summary>
	/// Source for NextTimestamp. currentTimestamp holds the stamp handed out until ResetTimestamp
	/// clears it.
	/// </summary>
	internal long timestampCounter;
	internal GoalSeekEngine goalSeek;
	/// <summary>
	/// Sheet view updates gathered during calculation. Guarded by lock(this) because
	/// QueueSheetUpdate appends while RunBackgroundCalculation swaps the whole series out.
	/// </summary>
	internal SortableSeries<Grid.PendingUpdate> deferredSheetUpdates;
	internal static CharBuffer licenseLogger;
	internal FormatCollection.Cache formatCache;
	internal readonly FormulaReader calculationEngine;
	internal Grid.SheetView.Registry sheetViews;
	private readonly ParserContext parserContext;
	internal readonly int localeId;
	/// <summary>
	/// May point at the static defaultSettings shared by every set. EnsureOwnSettings swaps in a
	/// private instance before any write, and IsDefaultSettings tests the reference.
	/// </summary>
	private CalculationSettings calculationSettings;
	internal CharBuffer scratchBuffer;
	internal CharBuffer addressBuffer;
	private AreaSet maxRange;
	private AreaSet maxRangeAlt;
	internal static bool licenseChecked;
	internal static bool isTrialValue;
	private static bool assemblyTokenChecked;
	private static bool assemblyTokenValid;
	private static string evaluationRegistryKey;
	internal static bool isEvaluationExpired;
	internal static bool isEvaluationWarning;
	internal static bool trialFlag;
	internal static bool evaluationOverride;
	internal static readonly bool nameIsDefault;
	internal static readonly bool nameIsCustom;
	internal static string evaluationMessage;
	/// <summary>
	/// Created only in InitDefaultSettings, which runs at the end of CheckEvaluation.
	/// </summary>
	private static CalculationSettings defaultSettings;
	/// <summary>
	/// Zero-length array used as every new set's starting workbooks array. AddWorkbook replaces it
	/// before the first write.
	/// </summary>
	private static GradientModel[] emptyWorkbooks;
	internal bool legacyMode;
	private string altStartupPath;
	internal PasswordInfo passwordInfo;
	internal DecryptionInfo decryptionInfo;
	/// <summary>
	/// Wraps from 255 to 1 in NextCounter, so zero is never handed out.
	/// </summary>
	private byte counter;
	private bool calculationOnDemand;
	private CommandManager commandManager;
	private ChartSource chartSource;
	private DependencyTracker dependencyTracker;
	private ThemeFont defaultFontTheme;
	private string defaultFontName;
	/// <summary>
	/// Size in twips, twentieths of a point, so 220 is 11 pt.
	/// </summary>
	private int defaultFontSizeTwips;
	private string standardFontName;
	private int standardFontSize;
	private string alternateFontName;
	private bool isDisposing;
	private bool isDisposed;
	private bool inUpdate;
	private int nestingCount;
	/// <summary>
	/// Equals commandManager except while a BeginUpdate is open. During that time it is null, so
	/// NotifySettingsChanged, RaiseEndCalculate and ReleaseLockCore send nothing to the manager.
	/// </summary>
	private CommandManager activeCommandManager;
	private string libraryPath;
	/// <summary>
	/// Volatile because lock callers and the background thread read it outside lock(this).
	/// ReleaseOwnership moves it to Queued, RunBackgroundCalculation to Calculating, and
	/// YieldBackgroundCalculation to BackgroundRunning.
	/// </summary>
	private volatile LockState lockState;
	/// <summary>
	/// Reentrancy count of the owning thread. Zero means the lock is free.
	/// </summary>
	private int lockDepth;
	/// <summary>
	/// Queue of threads blocked in AcquireLock. The head is the one ReleaseOwnership pulses.
	/// </summary>
	private WaiterQueue<LockWaiter> waiters;
	internal bool semiAutomaticFlag;
	private long currentTimestamp;
	/// <summary>
	/// Cached result of UpdateRequiresLock. Every change to commandManager, backgroundCalculation
	/// or the calculation mode is followed by that call.
	/// </summary>
	private bool requiresLock;
	private bool neverRecalc;
	private bool readObjects;
	internal int recursionLimit;
	internal static bool defaultReadObjects;
	private bool readVba;
	internal static bool defaultReadVba;
	private int sheetsInNewWorkbook;
	private string startupPath;
	/// <summary>
	/// BeginUpdate nesting depth. UnwindLock refuses to run while it is nonzero.
	/// </summary>
	private int updateCount;
	private int workbookCount;
	/// <summary>
	/// Only the first workbookCount slots are live; the rest of the array is spare capacity.
	/// </summary>
	private GradientModel[] workbooks;
	private WorkbookCollection workbookCollection;
	internal bool dirtyFlag;
	private List<IIdentified> pendingActions = new List<IIdentified>();
	private bool backgroundCalculation = true;
	/// <summary>
	/// int.MinValue marks no owner, so HasLock is false on every thread.
	/// </summary>
	private int lockOwner = int.MinValue;
	internal bool defaultFlagValue = true;

	public override string ToString() {
		if (!isDisposed)
			return "IWorkbookSet";
		return "#InvalidIWorkbookSet!";
	}

	public string AltStartupPath {
		get { return altStartupPath; }
		set {
			EnsureLock();
			altStartupPath = value;
		}
	}

	public event EndCalculateEventHandler EndCalculate;

	/// <summary>
	/// Takes the lock itself instead of using EnsureLock. requiresLock is recomputed before
	/// ReleaseLock, so the release already follows the new rule and may queue a background run.
	/// </summary>
	public bool BackgroundCalculation {
		get { return backgroundCalculation; }
		set {
			if (backgroundCalculation != value) {
				GetLock();
				backgroundCalculation = value;
				UpdateRequiresLock();
				ReleaseLock();
			}
		}
	}

	internal Calculation GetCalculationMode() {
		return GetCalculationSettings().calculationMode;
	}

	Calculation IWorkbookSet.Calculation {
		get {
			EnsureLock();
			return GetCalculationSettings().calculationMode;
		}
		set {
			// Setting the current mode again is a no-op and allocates no private settings.
			if (GetCalculationMode() != value) {
				switch (value) {
					case Calculation.Manual:
					case Calculation.Automatic:
					case Calculation.SemiAutomatic:
						EnsureOwnSettings();
						// Leaving SemiAutomatic for Automatic forces the engine to calculate. The
						// check runs before the mode field is overwritten.
						if (value == Calculation.Automatic && GetCalculationSettings().calculationMode == Calculation.SemiAutomatic)
							calculationEngine.ForceCalculation();
						GetCalculationSettings().calculationMode = value;
						UpdateRequiresLock();
						NotifySettingsChanged(SettingsChange.General);
						return;
					default:
						// Any value outside the three modes, such as an undefined enum number, is
						// rejected.
						throw new ArgumentException();
				}
			}
		}
	}

	public bool CalculateBeforeSave {
		get {
			EnsureLock();
			return GetCalculationSettings().calculateBeforeSave;
		}
		set {
			if (CalculateBeforeSave != value) {
				EnsureOwnSettings();
				GetCalculationSettings().calculateBeforeSave = value;
				NotifySettingsChanged(SettingsChange.General);
			}
		}
	}

	public bool CalculationOnDemand {
		get { return calculationOnDemand; }
		set {
			EnsureLock();
			// Turning on-demand calculation off only clears the flag; the engine is called only
			// when it is enabled.
			if (CalculationOnDemand != value) {
				calculationOnDemand = value;
				if (value)
					calculationEngine.EnableOnDemand();
				NotifySettingsChanged(SettingsChange.General);
			}
		}
	}

	public CultureInfo Culture {
		get {
			EnsureLock();
			return GetLocaleInfo().GetCulture();
		}
	}

	internal ICalculationContext AsContext() {
		return this;
	}

	/// <summary>
	/// Built-in lists from the locale come first and user lists follow. ResolveNameReference scans
	/// in this order, so a built-in match is preferred.
	/// </summary>
	internal List<List<string>> BuildCustomLists() {
		if (customListStrings == null) {
			customListStrings = new List<List<string>>(4);
			GetLocaleInfo().AddBuiltInLists(this);
			AddCustomList(customLists);
		}
		return customListStrings;
	}

	/// <summary>
	/// Reports the first list and position whose item matches the name. The caller's buffer is
	/// trimmed for the search and restored in finally, even if matching throws.
	/// </summary>
	internal void ResolveNameReference(ref CharBuffer name, out List<string> list, out int index) {
		List<List<string>> lists = BuildCustomLists();
		int originalLength = name.GetLength();
		// Trailing dots and white space are dropped one at a time, keeping at least one character.
		// "Mon. " is searched as "Mon", while a lone "." stays as it is.
		while (name.GetLength() > 1) {
			char last = name.CharAt(name.GetLength() - 1);
			if (last != '.' && !char.IsWhiteSpace(last))
				break;
			name.SetLength(name.GetLength() - 1);
		}
		try {
			for (int i = 0; i < lists.Count; i++) {
				List<string> candidate = lists[i];
				for (int j = 0; j < candidate.Count; j++) {
					string item = candidate[j];
					if (GetLocaleInfo().MatchesListItem(ref name, item)) {
						list = candidate;
						index = j;
						return;
					}
				}
			}
			// No match yields a null list and an index of zero.
			list = null;
			index = 0;
		} finally {
			name.SetLength(originalLength);
		}
	}

	/// <summary>
	/// Requires customListStrings to exist already, which BuildCustomLists ensures. If the first
	/// element is itself a list, each element is added recursively; elements that are not lists
	/// become null there and are skipped.
	/// </summary>
	internal void AddCustomList(IList items) {
		if (items != null && items.Count != 0) {
			if (items[0] is IList) {
				for (int i = 0; i < items.Count; i++)
					AddCustomList(items[i] as IList);
				return;
			}
			List<string> list = new List<string>();
			for (int i = 0; i < items.Count; i++) {
				object item = items[i];
				// Null items and items with empty text are dropped. A list left with nothing is
				// not added at all.
				if (item != null) {
					string text = item.ToString();
					if (text != null && text.Length != 0)
						list.Add(text);
				}
			}
			if (list.Count != 0)
				customListStrings.Add(list);
		}
	}

	public IList CustomLists {
		get { return customLists; }
		// Clearing the cache before rebuilding makes the new lists replace the old ones rather
		// than add to them.
		set {
			customLists = value;
			customListStrings = null;
			BuildCustomLists();
		}
	}

	public string DefaultFontName {
		get { return defaultFontName; }
		set {
			EnsureLock();
			// Null and empty names are rejected. An explicit name detaches the default font from
			// the theme.
			if (value == null || value.Length == 0)
				throw new ArgumentException("Invalid default font name.");
			defaultFontName = value;
			defaultFontTheme = ThemeFont.None;
		}
	}

	public double DefaultFontSize {
		get { return defaultFontSizeTwips / 20.0; }
		set {
			EnsureLock();
			// Stored in twips, rounded to the nearest twentieth of a point, so 10.5 pt becomes
			// 210.
			defaultFontSizeTwips = (int)Math.Round(value * 20);
		}
	}

	internal ThemeFont GetDefaultFontTheme() {
		return defaultFontTheme;
	}

	/// <summary>
	/// Matching is case-insensitive through ToUpper. Unknown keys are ignored, and the two flags
	/// can be switched on here but never off.
	/// </summary>
	public string Experimental {
		set {
			EnsureLock();
			if (value != null) {
				switch (value.ToUpper()) {
					case "OLEDBOPENXMLWORKAROUND":
						oledbWorkaround = true;
						break;
					case "NOSHAREDFORMULAS":
						noSharedFormulas = true;
						break;
				}
			}
		}
	}

	internal bool IsCommandManagerActive() {
		CommandManager manager = GetCommandManager();
		return manager != null && !manager.IsSuspended();
	}

	public bool HasLock {
		// Compares the owner with the current thread's id, so this is true only on the owning
		// thread.
		get { return lockOwner == ThreadIdentity.GetCurrent(); }
	}

	public bool IsTrial {
		get { return isTrialValue; }
	}

	public bool Iteration {
		get {
			EnsureLock();
			return GetCalculationSettings().iteration;
		}
		set {
			if (Iteration != value) {
				EnsureOwnSettings();
				GetCalculationSettings().iteration = value;
				NotifySettingsChanged(SettingsChange.General);
			}
		}
	}

	public string LibraryPath {
		get { return libraryPath; }
		set {
			EnsureLock();
			libraryPath = value;
		}
	}

	public double MaxChange {
		get {
			EnsureLock();
			return GetMaxChange();
		}
		set {
			if (MaxChange != value) {
				// NaN fails both comparisons and positive infinity exceeds double.MaxValue, so
				// both reach the exception.
				if (value <= double.MaxValue) {
					// The constant is the smallest positive normal double; values from it upward
					// are stored as given.
					if (value >= 2.2250738585072014e-308) {
						EnsureOwnSettings();
						GetCalculationSettings().maxChange = value;
						NotifySettingsChanged(SettingsChange.General);
						return;
					}
					// Zero and subnormal values such as 1e-310 are stored as exactly 0.0. Negative
					// values fall through to the exception.
					if (value >= 0.0) {
						EnsureOwnSettings();
						GetCalculationSettings().maxChange = 0.0;
						NotifySettingsChanged(SettingsChange.General);
						return;
					}
				}
				throw new ArgumentException("MaxChange must be a valid number >= 0.0");
			}
		}
	}

	internal double GetMaxChange() {
		return GetCalculationSettings().maxChange;
	}

	public int MaxColumns {
		get { return 16384; }
	}

	public int MaxIterations {
		get {
			EnsureLock();
			return GetCalculationSettings().GetMaxIterations();
		}
		set {
			if (MaxIterations != value) {
				// The upper bound keeps the value within the ushort field of CalculationSettings.
				if (value >= 1 && value <= 32767) {
					EnsureOwnSettings();
					GetCalculationSettings().SetMaxIterations(value);
					NotifySettingsChanged(SettingsChange.General);
					return;
				}
				throw new ArgumentException("MaxIterations must be between 1 and 32767.");
			}
		}
	}

	public int MaxRecursions {
		get {
			EnsureLock();
			return recursionLimit;
		}
		set {
			EnsureLock();
			// No range check is made; any int is stored.
			recursionLimit = value;
		}
	}

	public int MaxRows {
		get { return 1048576; }
	}

	public int MaxWorksheets {
		get { return 65531; }
	}

	public bool NeverRecalc {
		get {
			return neverRecalc;
		}
		set {
			EnsureLock();
			if (NeverRecalc != value) {
				neverRecalc = value;
				NotifySettingsChanged(SettingsChange.General);
			}
		}
	}

	public bool ReadObjects {
		get {
			return readObjects;
		}
		set {
			EnsureLock();
			readObjects = value;
		}
	}

	public bool ReadVBA {
		get {
			return readVba;
		}
		set {
			EnsureLock();
			readVba = value;
		}
	}

	ReferenceStyle IWorkbookSet.ReferenceStyle {
		get {
			EnsureLock();
			return GetCalculationSettings().referenceStyle;
		}
		set {
			EnsureLock();
			// Only A1 and R1C1 are accepted. A change sends the distinct ReferenceStyle notice
			// rather than the general one.
			if (GetReferenceStyle() != value) {
				if (value != ReferenceStyle.A1 && value != ReferenceStyle.R1C1)
					throw new ArgumentException("Invalid ReferenceStyle");
				EnsureOwnSettings();
				GetCalculationSettings().referenceStyle = value;
				NotifySettingsChanged(SettingsChange.ReferenceStyle);
			}
		}
	}

	internal SheetModel.AeeOwner GetWorkbookIdentifier() {
		return workbookIdentifier;
	}

	internal void SetWorkbookIdentifier(SheetModel.AeeOwner value) {
		workbookIdentifier = value;
	}

	internal PackageReader GetWorkbookFormat() {
		return workbookFormat;
	}

	internal void SetWorkbookFormat(PackageReader value) {
		workbookFormat = value;
	}

	internal ReferenceStyle GetReferenceStyle() {
		return GetCalculationSettings().referenceStyle;
	}

	public int SheetsInNewWorkbook {
		get { return sheetsInNewWorkbook; }
		set {
			EnsureLock();
			RangeValidator.CheckSheetCount(value);
			sheetsInNewWorkbook = value;
		}
	}

	public string StartupPath {
		get { return startupPath; }
		set {
			EnsureLock();
			startupPath = value;
		}
	}

	IWorkbooks IWorkbookSet.Workbooks {
		get { return workbookCollection; }
	}

	internal WorkbookCollection GetWorkbooks() {
		return workbookCollection;
	}

	public void Add(Function customFunction) {
		EnsureLock();
		calculationEngine.AddFunction(customFunction);
	}

	[Conditional("DEBUG")]
	internal void CheckDebug() {
	}

	[Conditional("DEBUG")]
	internal void CheckLockAlt() {
	}

	/// <summary>
	/// The lock taken here stays held until the matching EndUpdate releases one level. Nulling
	/// activeCommandManager silences manager notifications for the whole span.
	/// </summary>
	public void BeginUpdate() {
		AcquireLock();
		updateCount++;
		activeCommandManager = null;
	}

	public void Calculate() {
		EnsureLock();
		// Background calculation is requested only when this thread holds the lock, background
		// mode is on and the mode is not Manual.
		calculationEngine.Calculate(HasLock && BackgroundCalculation && GetCalculationMode() != Calculation.Manual, false);
	}

	public void CalculateFull() {
		EnsureLock();
		CalculateInternal(false);
	}

	internal void CalculateInternal(bool silent) {
		calculationEngine.CalculateFull(HasLock && BackgroundCalculation && GetCalculationMode() != Calculation.Manual, silent);
	}

	public void CalculateFullRebuild() {
		EnsureLock();
		calculationEngine.CalculateFullRebuild();
	}

	public void CalculateNow() {
		EnsureLock();
		calculationEngine.Recalculate(false);
	}

	internal void EnsureLock() {
		// With no command manager, with background calculation off, or in Manual mode, any thread
		// may use the set without the lock.
		if (requiresLock && !HasLock)
			ThrowLockRequired();
	}

	private bool NeedsLockCheck() {
		return requiresLock && !HasLock;
	}

	[Conditional("DEBUG")]
	internal void AssertLock(bool check = true) {
		if (check & requiresLock && !HasLock)
			ThrowLockRequired();
	}

	internal static void ThrowLockRequired() {
		throw new InvalidOperationException(lockRequiredMessage);
	}

	internal void UpdateRequiresLock() {
		requiresLock = commandManager != null && backgroundCalculation && GetCalculationSettings().calculationMode != Calculation.Manual;
	}

	internal bool GetHasPending() {
		return hasPending;
	}

	internal void SetHasPending() {
		hasPending = true;
	}

	internal void NotifyCalculation(CalculationNotice notice) {
		calculationEngine.GetEventHub().dispatcher.Notify(calculationEngine, notice);
	}

	internal void ForEachTable(Action<Grid> action) {
		for (int i = 0; i < workbookCount; i++) {
			GradientModel workbook = workbooks[i];
			for (int j = 0; j < workbook.GetSheetCount(); j++) {
				SheetObject sheet = workbook.GetSheet(j);
				for (int k = 0; k < sheet.GetTableCount(); k++) {
					Grid table = sheet.GetTable(k);
					action(table);
				}
			}
		}
	}

	internal void AddPendingAction(IIdentified action) {
		pendingActions.Add(action);
	}

	/// <summary>
	/// The flag is cleared before the actions run. The count is read once, and Clear empties the
	/// whole list afterwards, including any action added during the loop.
	/// </summary>
	internal void ClearPendingActions() {
		hasPending = false;
		int count = pendingActions.Count;
		if (count != 0) {
			for (int i = 0; i < count; i++)
				pendingActions[i].Run();
			pendingActions.Clear();
		}
	}

	/// <summary>
	/// If lock checks apply or a background run is queued or active, disposal takes the lock so it
	/// waits its turn; otherwise EnsureLock passes and disposal runs directly. Later calls do
	/// nothing.
	/// </summary>
	public void Dispose() {
		if (!isDisposed) {
			if (NeedsLockCheck() || lockState != LockState.Idle) {
				AcquireLock();
				try {
					DisposeCore();
				} finally {
					ExitLock();
				}
			} else {
				EnsureLock();
				DisposeCore();
			}
		}
	}

	internal void Adopt(CalculationJob other) {
	}

	/// <summary>
	/// isDisposing is raised first, so lock releases during closing neither calculate nor queue
	/// background work. The Closing notice goes out while the manager is still attached, and the
	/// manager is detached only after all references are cleared.
	/// </summary>
	private void DisposeCore() {
		isDisposing = true;
		if (calculationEngine.changeTracker != null) {
			calculationEngine.changeTracker.Shutdown();
			calculationEngine.changeTracker = null;
		}
		workbookCollection.Close();
		NotifySettingsChanged(SettingsChange.Closing);
		if (chartSource != null) {
			chartSource.Release();
			chartSource = null;
		}
		workbooks = null;
		workbookCollection = null;
		CommandManager manager = commandManager;
		activeCommandManager = commandManager = null;
		if (manager != null)
			manager.Detach();
		isDisposed = true;
	}

	/// <summary>
	/// Throws when no update is open or the caller is not the owner. The manager is restored and
	/// resumed only when the outermost update ends, before one lock level is released.
	/// </summary>
	public void EndUpdate() {
		if (updateCount == 0 || !HasLock)
			throw new InvalidOperationException("EndUpdate() without matching preceding BeginUpdate().");
		if (--updateCount == 0) {
			activeCommandManager = commandManager;
			if (activeCommandManager != null)
				activeCommandManager.Resume();
		}
		ExitLock();
	}

	/// <summary>
	/// Row and column are zero-based, so (0,0) yields A1. The shared addressBuffer is reused, and
	/// the string is taken from it before any other writer can run.
	/// </summary>
	public string GetAddress(int row, int col) {
		EnsureLock();
		addressBuffer.SetLength(0);
		RangeValidator.CheckCell(row, col);
		AppendCellAddress(new CellRef(row, col), 0, 0, false, false, false, false, ReferenceStyle.A1, ref addressBuffer);
		return addressBuffer.ToString();
	}

	string IWorkbookSet.GetAddress(int row1, int column1, int row2, int column2, int baseRow, int baseColumn, bool rowAbsolute1, bool columnAbsolute1, bool rowAbsolute2, bool columnAbsolute2, bool forceRange, ReferenceStyle referenceStyle) {
		EnsureLock();
		addressBuffer.SetLength(0);
		RangeValidator.CheckArea(row1, column1, row2, column2);
		RangeValidator.CheckCell(baseRow, baseColumn);
		AppendAreaAddress(row1, column1, row2, column2, baseRow, baseColumn, rowAbsolute1, columnAbsolute1, rowAbsolute2, columnAbsolute2, forceRange, false, referenceStyle, ref addressBuffer);
		return addressBuffer.ToString();
	}

	/// <summary>
	/// Returns the shared buffer itself, so its contents last only until the next method writes to
	/// addressBuffer. Whole rows and columns are not collapsed here.
	/// </summary>
	internal CharBuffer GetAddressPart(int row1, int column1, int row2, int column2) {
		addressBuffer.SetLength(0);
		AppendAreaAddress(row1, column1, row2, column2, 0, 0, false, false, false, false, false, true, ReferenceStyle.A1, ref addressBuffer);
		return addressBuffer;
	}

	internal string GetSheetQualifiedName(SheetObject sheet, bool includeWorkbook) {
		addressBuffer.SetLength(0);
		WriteSheetQualifiedName(sheet, includeWorkbook, ref addressBuffer);
		return addressBuffer.ToString();
	}

	/// <summary>
	/// Appends [workbook]sheet and then the locale's sheet separator. If either name needs quotes,
	/// everything written from start, brackets included, is wrapped in single quotes before the
	/// separator, as in '[Book1]My Sheet'.
	/// </summary>
	internal void WriteSheetQualifiedName(SheetObject sheet, bool includeWorkbook, ref CharBuffer sb) {
		int workbookNameStart = 0;
		int workbookNameLength = 0;
		int start = sb.GetLength();
		if (includeWorkbook) {
			sb.Append('[');
			workbookNameStart = sb.GetLength();
			sb.Append(sheet.workbook.Name);
			workbookNameLength = sb.GetLength() - workbookNameStart;
			sb.Append(']');
		}
		int sheetNameStart = sb.GetLength();
		sb.Append(sheet.Name);
		int sheetNameLength = sb.GetLength() - sheetNameStart;
		// When no workbook part is written, the first check gets a zero length.
		if (SheetModel.NeedsQuotes(GetLocaleInfo(), ref sb, workbookNameStart, workbookNameLength, true) || SheetModel.NeedsQuotes(GetLocaleInfo(), ref sb, sheetNameStart, sheetNameLength, false))
			sb.Quote(start, sb.GetLength() - start, '\'');
		sb.Append(GetLocaleInfo().sheetSeparator);
	}

	/// <summary>
	/// Runs the work on the calling thread and returns a task that has already completed. The job
	/// argument is not used.
	/// </summary>
	internal Task RunJob(UiJob job, Action action) {
		action();
		return CommandHelper.CompletedTask;
	}

	internal Task<T> RunJob<T>(UiJob job, Func<T> func) {
		return CommandHelper.FromResult<T>(func());
	}

	/// <summary>
	/// Called under lock(this) by a thread about to wait. A running background calculation is
	/// marked BackgroundRunning and change tracking is paused, which lets the calculation loop stop
	/// early.
	/// </summary>
	private void YieldBackgroundCalculation() {
		if (IsCalculating()) {
			lockState = LockState.BackgroundRunning;
			if (calculationEngine.changeTracker != null)
				calculationEngine.changeTracker.Pause();
		}
	}

	public void GetLock() {
		AcquireLock();
	}

	/// <summary>
	/// The lock is released in finally, so an exception from the callback still drops one lock
	/// level.
	/// </summary>
	public void WithLock(Action action) {
		AcquireLock();
		try {
			action();
		} finally {
			ExitLock();
		}
	}

	public TResult WithLock<TResult>(Func<TResult> func) {
		AcquireLock();
		try {
			return func();
		} finally {
			ExitLock();
		}
	}

	/// <summary>
	/// Reentrant: the owning thread only increments lockDepth. Otherwise the thread enqueues a
	/// LockWaiter, blocks on that waiter's monitor and loops to retry under lock(this). A free lock
	/// is taken directly only when nobody is queued, which keeps waiting threads in arrival order.
	/// </summary>
	internal void AcquireLock() {
		int threadId = ThreadIdentity.GetCurrent();
		LockWaiter waiter = null;
		LockWaiter displaced = null;
		while (true) {
			lock (this) {
				if (lockDepth == 0) {
					// A woken thread finds the lock free with its waiter already queued. It
					// dequeues the head and becomes owner at depth one.
					if (waiter != null) {
						waiter.Release();
						waiters.Dequeue();
						lockDepth = 1;
						lockOwner = threadId;
						return;
					}
					if (waiters.IsEmpty()) {
						lockDepth = 1;
						lockOwner = threadId;
						return;
					}
				} else if (lockOwner == threadId) {
					lockDepth++;
					return;
				}
				// Reached when another thread owns the lock, or when the lock is free but others
				// are queued.
				YieldBackgroundCalculation();
				waiter = waiters.Enqueue();
				waiter.Set(threadId, false);
				int index = waiters.GetFirstIndex();
				LockWaiter[] items = waiters.GetItems();
				// Scans from the head for an older entry of the same thread and removes it, so a
				// thread holds at most one place in the queue.
				do {
					LockWaiter item = items[index];
					if (item == waiter)
						break;
					if (item.ownerId == threadId) {
						displaced = item;
						waiters.RemoveAt(index);
						break;
					}
				} while (waiters.MoveNext(ref index));
				// A removed entry that was not yet waiting is marked, and the loop retries at once
				// instead of blocking.
				if (displaced != null && !displaced.isWaiting) {
					displaced.isWaiting = true;
					continue;
				}
				waiter.isWaiting = true;
			}
			// isWaiting is checked under the waiter's monitor because ReleaseOwnership clears it
			// under the same monitor. A pulse sent between leaving lock(this) and this point is
			// therefore not lost.
			lock (waiter) {
				if (waiter.isWaiting)
					Monitor.Wait(waiter);
			}
		}
	}

	/// <summary>
	/// Returns the same stamp until ResetTimestamp, then draws a fresh one from timestampCounter.
	/// Zero means unset, so the loop repeats only if the counter lands on zero.
	/// </summary>
	internal long NextTimestamp() {
		while (true) {
			if (currentTimestamp != 0L)
				return currentTimestamp;
			currentTimestamp = ++timestampCounter;
		}
	}

	internal void ResetTimestamp() {
		currentTimestamp = 0L;
	}

	private bool IsShuttingDown() {
		return false;
	}

	/// <summary>
	/// Hands the lock to the head waiter if there is one. Otherwise, when allowed, idle, not
	/// Manual, dirty and not busy, it queues a background calculation and marks the state Queued.
	/// Owner and depth are reset in both cases; the woken waiter claims ownership itself in
	/// AcquireLock.
	/// </summary>
	private void ReleaseOwnership(bool allowBackground) {
		lock (this) {
			if (!waiters.IsEmpty()) {
				LockWaiter next = waiters.Peek();
				lock (next) {
					Monitor.Pulse(next);
					next.isWaiting = false;
				}
			} else if (!IsShuttingDown()) {
				if (allowBackground && BackgroundCalculation && lockState == LockState.Idle && GetCalculationMode() != Calculation.Manual && calculationEngine.IsDirty() && !calculationEngine.IsBusy()) {
					CommandHelper.QueueBackground(this);
					lockState = LockState.Queued;
				}
			}
			lockOwner = int.MinValue;
			lockDepth = 0;
		}
	}

	public void ReleaseLock() {
		ReleaseLockCore(true);
	}

	internal void ExitLock() {
		ReleaseLockCore(true);
	}

	/// <summary>
	/// Only the outermost release does work. Unless disposing or inside BeginUpdate, a dirty idle
	/// engine in foreground mode is calculated synchronously, and the manager is refreshed when
	/// notify is set. Inner releases just decrement the depth, for example from 3 to 2.
	/// </summary>
	internal void ReleaseLockCore(bool notify) {
		if (!HasLock)
			throw new InvalidOperationException("ReleaseLock() called without matching preceding GetLock().");
		int depth = lockDepth - 1;
		if (depth == 0) {
			if (!isDisposing && activeCommandManager != null) {
				if (!BackgroundCalculation && GetCalculationMode() != Calculation.Manual && calculationEngine.IsDirty() && !calculationEngine.IsBusy())
					CalculateNow();
				if (notify) {
					CommandManager manager = activeCommandManager;
					if (manager != null)
						manager.Refresh(false);
				}
			}
			// While disposing, no background calculation is queued.
			ReleaseOwnership(!isDisposing);
			return;
		}
		lockDepth = depth;
	}

	public void Remove(Function customFunction) {
		EnsureLock();
		calculationEngine.RemoveFunction(customFunction);
	}

	/// <summary>
	/// Counterpart of UnwindLock: it reacquires the lock and restores the saved depth. UnwindLock
	/// returning 3 followed by RewindLock(3) leaves the thread as owner at depth 3. Zero, meaning
	/// the lock was not held, does nothing.
	/// </summary>
	public void RewindLock(int rewindCount) {
		if (rewindCount != 0) {
			AcquireLock();
			lockDepth = rewindCount;
		}
	}

	internal void ThrowCorruptStream() {
		throw new IOException("Corrupt Workbook Stream");
	}

	internal void ThrowIOException(string message) {
		throw new IOException(message);
	}

	/// <summary>
	/// Releases every level at once by collapsing lockDepth to 1 before a single ExitLock, and
	/// returns the old depth. A thread without the lock gets 0.
	/// </summary>
	public int UnwindLock() {
		if (HasLock) {
			if (updateCount == 0) {
				int depth = lockDepth;
				lockDepth = 1;
				ExitLock();
				return depth;
			}
			throw new InvalidOperationException("SpreadsheetGear.IWorkbookSet.UnwindLock cannot be called after calling IWorkbookSet.BeginUpdate and before calling IWorkbookSet.EndUpdate.");
		}
		return 0;
	}

	internal CalculationJob() : this(ParserContext.Default) {
	}

	internal CalculationJob(CultureInfo culture) : this(ParserContext.FromCulture(culture)) {
	}

	internal CalculationJob(ParserContext context) {
		sheetViews = new Grid.SheetView.Registry(this);
		waiters.Initialize();
		parserContext = context;
		localeId = context.GetLcid();
		standardFontName = alternateFontName = "Tahoma";
		standardFontSize = 160;
		// Windows LCIDs 2052, 1041 and 1042 (Chinese PRC, Japanese, Korean) get fixed regional
		// fonts with no theme link. Every other locale uses Calibri at 11 pt, tied to the minor
		// theme font.
		switch (localeId) {
			case 2052:
				defaultFontName = standardFontName = alternateFontName = "SimSun";
				defaultFontSizeTwips = 240;
				defaultFontTheme = ThemeFont.None;
				break;
			case 1041:
				defaultFontName = standardFontName = FontNames.JapaneseDefault;
				defaultFontSizeTwips = 220;
				defaultFontTheme = ThemeFont.None;
				try {
					// Under a non-Japanese UI culture, the Japanese locale uses Yu Gothic instead.
					// A failure while reading the culture is ignored and the first choice is kept.
					if (CultureInfo.CurrentUICulture.LCID != 1041)
						defaultFontName = standardFontName = "Yu Gothic";
				} catch {
				}
				break;
			case 1042:
				defaultFontName = standardFontName = "Malgun Gothic";
				defaultFontSizeTwips = 220;
				defaultFontTheme = ThemeFont.None;
				break;
			default:
				defaultFontName = "Calibri";
				defaultFontSizeTwips = 220;
				defaultFontTheme = ThemeFont.Minor;
				break;
		}
		calculationEngine = new FormulaReader(this);
		recursionLimit = 1024;
		workbookCollection = new WorkbookCollection(this);
		altStartupPath = libraryPath = startupPath = "";
		calculationOnDemand = false;
		scratchBuffer = new CharBuffer(29);
		sheetsInNewWorkbook = 1;
		addressBuffer = new CharBuffer(127);
		formatCache = default(FormatCollection.Cache);
		formatCache.Initialize();
		readObjects = defaultReadObjects;
		readVba = defaultReadVba;
		// Starts on the shared default settings. The first settings change gives this set its own
		// instance through EnsureOwnSettings.
		SetCalculationSettings(defaultSettings);
		workbooks = emptyWorkbooks;
		// Runs last, once settings exist. With no command manager attached yet, it yields false.
		UpdateRequiresLock();
	}

	internal GradientModel this[int index] {
		get { return workbooks[index]; }
	}

	/// <summary>
	/// Two passes: a workbook that matches with the flag true wins over any workbook that matches
	/// only with it false, whatever their order in the array.
	/// </summary>
	internal GradientModel this[CharBuffer name] {
		get {
			for (int i = 0; i < workbookCount; i++) {
				GradientModel workbook = workbooks[i];
				if (workbook.NameMatches(name, true))
					return workbook;
			}
			for (int i = 0; i < workbookCount; i++) {
				GradientModel workbook = workbooks[i];
				if (workbook.NameMatches(name, false))
					return workbook;
			}
			return null;
		}
	}

	/// <summary>
	/// Same two-pass search as the CharBuffer overload.
	/// </summary>
	internal GradientModel this[string name] {
		get {
			for (int i = 0; i < workbookCount; i++) {
				GradientModel workbook = workbooks[i];
				if (workbook.NameMatches(name, true))
					return workbook;
			}
			for (int i = 0; i < workbookCount; i++) {
				GradientModel workbook = workbooks[i];
				if (workbook.NameMatches(name, false))
					return workbook;
			}
			return null;
		}
	}

	/// <summary>
	/// Same two-pass search, driven by a parsed reference.
	/// </summary>
	internal GradientModel this[ReferenceParser reference] {
		get {
			for (int i = 0; i < workbookCount; i++) {
				GradientModel workbook = workbooks[i];
				if (workbook.NameMatches(reference, true))
					return workbook;
			}
			for (int i = 0; i < workbookCount; i++) {
				GradientModel workbook = workbooks[i];
				if (workbook.NameMatches(reference, false))
					return workbook;
			}
			return null;
		}
	}

	internal DependencyTracker GetDependencyTracker() {
		return dependencyTracker;
	}

	internal void SetDependencyTracker(DependencyTracker value) {
		dependencyTracker = value;
	}

	internal CommandManager GetCommandManager() {
		return commandManager;
	}

	/// <summary>
	/// Attaching a second manager while one is set throws; passing null detaches. The active
	/// manager stays null while a BeginUpdate is open, and the previous manager is detached only
	/// after the new state and lock rule are in place.
	/// </summary>
	internal void SetCommandManager(CommandManager manager) {
		CommandManager previous = commandManager;
		if (previous != null && manager != null)
			throw new Exception("Unable to attach workbook set to multiple command managers.");
		activeCommandManager = commandManager = manager;
		if (updateCount != 0)
			activeCommandManager = null;
		UpdateRequiresLock();
		if (previous != null)
			previous.Detach();
	}

	internal bool IsOpen() {
		return true;
	}

	internal string GetDefaultFontName() {
		return standardFontName;
	}

	internal int GetDefaultFontIndex() {
		return standardFontSize;
	}

	internal string GetDefaultFontAlt() {
		return alternateFontName;
	}

	internal int GetDefaultFontSize() {
		return defaultFontSizeTwips;
	}

	internal CommandManager GetActiveCommandManager() {
		return activeCommandManager;
	}

	internal bool IsDefaultSettings() {
		return GetCalculationSettings() == defaultSettings;
	}

	internal SheetObject.RangeCore.ChangeSink GetEventSink() {
		return eventSink;
	}

	internal void SetEventSink(SheetObject.RangeCore.ChangeSink value) {
		eventSink = value;
	}

	internal void RaiseSheetChanged(SheetObject sheet, int row, int column, int kind, SheetModel.ObjectBinding binding) {
		if (eventSink != null)
			eventSink.OnSheetChanged(sheet, row, column, kind, binding);
	}

	internal void RaiseObjectChanged(SheetModel.ObjectRef target, SheetModel.ObjectBinding binding) {
		if (eventSink != null)
			eventSink.OnObjectChanged(this, target, binding);
	}

	/// <summary>
	/// Cell details are fetched only when a sink exists to receive them.
	/// </summary>
	internal void RaiseCellChanged(SheetObject sheet, int row, int column) {
		if (eventSink != null) {
			Grid.CellInfo info = default(Grid.CellInfo);
			((IRecordVisitor)sheet).GetCellInfo(ref info, row, column);
			eventSink.OnCellChanged(sheet, row, column, ref info);
		}
	}

	internal string GetStatusText() {
		if (calculationEngine.IsDirty())
			return "Calculate";
		return "Ready";
	}

	internal GradientModel[] GetWorkbookArray() {
		return workbooks;
	}

	internal int GetWorkbookCount() {
		return workbookCount;
	}

	/// <summary>
	/// Grows the array by 1.75 times, or by at least one slot, so lengths go 0, 1, 2, 3, 5, 8. The
	/// engine then gets the array and the live count and is rebuilt and invalidated, so formulas
	/// see the new workbook.
	/// </summary>
	internal void AddWorkbook(GradientModel workbook) {
		if (workbookCount == workbooks.Length) {
			GradientModel[] grown = new GradientModel[Math.Max((int)(workbooks.Length * 1.75), workbookCount + 1)];
			ArrayHelper.Copy(workbooks, 0, grown, 0, workbookCount);
			workbooks = grown;
		}
		workbooks[workbookCount++] = workbook;
		FormulaReader engine = calculationEngine;
		engine.SetWorkbooks(workbooks, workbookCount);
		engine.Rebuild();
		engine.Invalidate();
	}

	internal void NotifyWorkbooks(GradientModel workbook, int index) {
		for (int i = 0; i < workbookCount; i++)
			workbooks[i].NotifyWorkbook(workbook, index);
	}

	internal void NotifyWorkbooks(GradientModel workbook, int index, int count) {
		for (int i = 0; i < workbookCount; i++)
			workbooks[i].NotifyWorkbook(workbook, index, count);
	}

	internal void NotifyWorkbooksAlt(GradientModel workbook, int index, int count) {
		for (int i = 0; i < workbookCount; i++)
			workbooks[i].NotifyWorkbookAlt(workbook, index, count);
	}

	internal bool ContainsWorkbook(IWorkbook workbook) {
		for (int i = 0; i < GetWorkbookCount(); i++) {
			if (workbooks[i] == workbook)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Throws InvalidOperationException if the static check was never marked done, and
	/// InvalidProgramException if the token test failed. The last test throws with
	/// evaluationMessage unless isEvaluationExpired is set, the override and warning flags are both
	/// set, or trialFlag is set.
	/// </summary>
	internal static void VerifyLicense() {
		if (!licenseChecked)
			throw new InvalidOperationException();
		if (!assemblyTokenValid)
			throw new InvalidProgramException();
		if (!isEvaluationExpired) {
			if (!evaluationOverride || !isEvaluationWarning) {
				if (!trialFlag)
					throw new InvalidProgramException("\n" + evaluationMessage + "\n");
			}
		}
	}

	internal void ApplyChange(SheetModel.Change change) {
		for (int i = 0; i < workbookCount; i++)
			workbooks[i].Apply(change);
	}

	internal void AppendCellAddress(CellRef cell, int baseRow, int baseColumn, bool rowAbsolute, bool columnAbsolute, bool omitRow, bool omitColumn, ReferenceStyle referenceStyle, ref CharBuffer sb) {
		// An invalid reference is written as the locale's text for the Ref error.
		if (cell.IsInvalid()) {
			sb.Append(GetLocaleInfo().GetErrorText(ValueError.Ref));
			return;
		}
		AppendCellAddress(cell.GetRow(), cell.GetColumn(), baseRow, baseColumn, rowAbsolute, columnAbsolute, omitRow, omitColumn, referenceStyle, ref sb);
	}

	/// <summary>
	/// A1 writes column letters and then the one-based row, each preceded by the locale's absolute
	/// marker when absolute; with a $ marker, row 4 and column 2 give $C$5. R1C1 writes absolute
	/// parts as one-based numbers and relative parts as bracketed offsets from the base, so row 4
	/// against base row 2 gives the row marker then [2].
	/// </summary>
	internal void AppendCellAddress(int row, int column, int baseRow, int baseColumn, bool rowAbsolute, bool columnAbsolute, bool omitRow, bool omitColumn, ReferenceStyle referenceStyle, ref CharBuffer sb) {
		if (referenceStyle == ReferenceStyle.A1) {
			if (!omitColumn) {
				if (columnAbsolute)
					sb.Append(GetLocaleInfo().absoluteMarker);
				AppendColumnName(column, ref sb);
			}
			if (!omitRow) {
				if (rowAbsolute)
					sb.Append(GetLocaleInfo().absoluteMarker);
				sb.AppendNumber(row + 1);
			}
		} else {
			if (!omitRow) {
				sb.Append(GetLocaleInfo().rowMarker);
				if (rowAbsolute) {
					sb.AppendNumber(row + 1);
				} else if (row != baseRow) {
					sb.Append('[');
					sb.AppendNumber(row - baseRow);
					sb.Append(']');
				}
			}
			if (!omitColumn) {
				sb.Append(GetLocaleInfo().columnMarker);
				if (columnAbsolute) {
					sb.AppendNumber(column + 1);
				} else if (column != baseColumn) {
					sb.Append('[');
					sb.AppendNumber(column - baseColumn);
					sb.Append(']');
				}
			}
		}
	}

	/// <summary>
	/// Whole rows drop the column parts and whole columns drop the row parts, but only when both
	/// ends share the absolute flag of the dropped part. The second cell is written when forced or
	/// when the area spans several cells; in R1C1, a whole-row or whole-column area one row or
	/// column wide is written once.
	/// </summary>
	internal void AppendAreaAddress(Area area, int baseRow, int baseColumn, bool rowAbsolute1, bool columnAbsolute1, bool rowAbsolute2, bool columnAbsolute2, bool forceRange, ReferenceStyle referenceStyle, ref CharBuffer sb) {
		bool entireRows = area.IsEntireRows() && columnAbsolute1 == columnAbsolute2;
		bool entireColumns = !entireRows && area.IsEntireColumns() && rowAbsolute1 == rowAbsolute2;
		AppendCellAddress(area.first, baseRow, baseColumn, rowAbsolute1, columnAbsolute1, entireColumns, entireRows, referenceStyle, ref sb);
		if (forceRange && (referenceStyle == ReferenceStyle.A1 || !(entireColumns | entireRows)) || area.IsMultiCell() && (referenceStyle == ReferenceStyle.A1 || !(entireColumns | entireRows) || (entireRows ? area.RowCount() : area.ColumnCount()) > 1)) {
			sb.Append(GetLocaleInfo().rangeSeparator);
			AppendCellAddress(area.last, baseRow, baseColumn, rowAbsolute2, columnAbsolute2, entireColumns, entireRows, referenceStyle, ref sb);
		}
	}

	/// <summary>
	/// Same rules on raw coordinates. Columns 0 to 16383 mark whole rows and rows 0 to 1048575 mark
	/// whole columns, matching MaxColumns and MaxRows, so rows 2 to 4 across all columns print as
	/// 3:5 in A1. ignoreEntire skips this collapsing.
	/// </summary>
	internal void AppendAreaAddress(int row1, int column1, int row2, int column2, int baseRow, int baseColumn, bool rowAbsolute1, bool columnAbsolute1, bool rowAbsolute2, bool columnAbsolute2, bool forceRange, bool ignoreEntire, ReferenceStyle referenceStyle, ref CharBuffer sb) {
		bool entireRows = false;
		bool entireColumns = false;
		if (!ignoreEntire) {
			entireRows = column1 == 0 && column2 == 16383 && columnAbsolute1 == columnAbsolute2;
			entireColumns = !entireRows && row1 == 0 && row2 == 1048575 && rowAbsolute1 == rowAbsolute2;
		}
		AppendCellAddress(row1, column1, baseRow, baseColumn, rowAbsolute1, columnAbsolute1, entireColumns, entireRows, referenceStyle, ref sb);
		if (forceRange && (referenceStyle == ReferenceStyle.A1 || !(entireColumns | entireRows)) || (row1 != row2 || column1 != column2) && (referenceStyle == ReferenceStyle.A1 || !(entireColumns | entireRows) || (entireRows ? row2 - row1 : column2 - column1) != 0)) {
			sb.Append(GetLocaleInfo().rangeSeparator);
			AppendCellAddress(row2, column2, baseRow, baseColumn, rowAbsolute2, columnAbsolute2, entireColumns, entireRows, referenceStyle, ref sb);
		}
	}

	internal string GetColumnName(int column) {
		addressBuffer.SetLength(0);
		AppendColumnName(column, ref addressBuffer);
		return addressBuffer.ToString();
	}

	/// <summary>
	/// Turns a zero-based index into letters: 0 is A, 25 Z, 26 AA, 701 ZZ and 702 AAA. For 16383,
	/// high = 16357 / 676 = 24 gives X and leaves 159. Then middle = 6 gives F and leaves 3, which
	/// gives D, so the result is XFD.
	/// </summary>
	internal static void AppendColumnName(int column, ref CharBuffer sb) {
		bool hasThirdLetter = false;
		if (column >= 702) {
			int high = (column - 26) / 676;
			sb.Append((char)(high + 'A' - 1));
			column -= high * 676;
			hasThirdLetter = true;
		}
		if (column >= 26) {
			int middle = column / 26;
			sb.Append((char)(middle + 'A' - 1));
			column -= middle * 26;
		} else if (hasThirdLetter) {
			sb.Append('A');
		}
		sb.Append((char)(column + 'A'));
	}

	/// <summary>
	/// Reuses the caller's source, then the cached one, if the provider finds it compatible with
	/// the flag, size and owner. Otherwise a newly created source becomes the cached one.
	/// </summary>
	internal ChartSource GetChartSource(ChartSource current, GradientModel workbook, bool flag, int size) {
		GraphicsProvider provider = GraphicsProvider.Get(GetDependencyTracker(), GetCommandManager());
		AhoOwner owner = workbook.GetAhoOwner();
		if (provider.IsCompatible(current, flag, size, owner))
			return current;
		if (provider.IsCompatible(chartSource, flag, size, owner))
			return chartSource;
		chartSource = provider.Create();
		chartSource.Initialize(this, owner, flag, size);
		return chartSource;
	}

	/// <summary>
	/// The set's own locale is returned for its own LCID, and also when building another locale
	/// fails or yields null.
	/// </summary>
	internal ParserContext GetParserContext(int lcid) {
		if (lcid == localeId)
			return GetLocaleInfo();
		try {
			ParserContext context = ParserContext.FromLcid(lcid);
			if (context != null)
				return context;
		} catch (Exception) {
		}
		return GetLocaleInfo();
	}

	/// <summary>
	/// Completion clears semiAutomaticFlag, so ShouldCalculateNow turns false again in
	/// SemiAutomatic mode. Exceptions from handlers are swallowed so the command manager still
	/// hears about the phase.
	/// </summary>
	internal void RaiseEndCalculate(CalculationPhase phase) {
		if (phase == CalculationPhase.Completed)
			semiAutomaticFlag = false;
		if (EndCalculate != null) {
			try {
				EndCalculate(this, IsCalculating() || IsBackgroundThread() ? EndCalculateEventArgs.BackgroundThread : EndCalculateEventArgs.OtherThread);
			} catch {
			}
		}
		if (activeCommandManager != null)
			activeCommandManager.OnCalculated(phase);
	}

	internal void NotifySettingsChanged(SettingsChange change) {
		if (activeCommandManager != null)
			activeCommandManager.OnSettingsChanged(change);
	}

	/// <summary>
	/// The workbook must be in the set; the search runs from the end. Later entries shift left, the
	/// freed last slot is nulled, and the engine gets the shorter count. An empty set falls back to
	/// the shared default settings.
	/// </summary>
	internal void RemoveWorkbook(GradientModel workbook) {
		int index = workbookCount - 1;
		while (workbooks[index] != workbook)
			index--;
		for (; index + 1 < workbookCount; index++)
			workbooks[index] = workbooks[index + 1];
		workbooks[--workbookCount] = null;
		calculationEngine.SetWorkbooks(workbooks, workbookCount);
		if (workbookCount == 0) {
			SetCalculationSettings(defaultSettings);
			UpdateRequiresLock();
		}
	}

	[Conditional("DEBUG")]
	internal void CheckWorkbooks() {
	}

	[Conditional("DEBUG")]
	internal void CheckSheets() {
	}

	[Conditional("DEBUG")]
	internal void CheckCells() {
	}

	/// <summary>
	/// Undoes TakeCalculationMode under the same background-calculation condition and recomputes
	/// the lock rule.
	/// </summary>
	internal void RestoreCalculationMode(Calculation mode) {
		if (BackgroundCalculation) {
			GetCalculationSettings().calculationMode = mode;
			UpdateRequiresLock();
		}
	}

	/// <summary>
	/// Returns the current mode. With background calculation on, it switches this set's own
	/// settings to Manual, which turns requiresLock off until RestoreCalculationMode.
	/// </summary>
	internal Calculation TakeCalculationMode() {
		Calculation mode = GetCalculationSettings().calculationMode;
		if (BackgroundCalculation) {
			EnsureOwnSettings();
			GetCalculationSettings().calculationMode = Calculation.Manual;
			UpdateRequiresLock();
		}
		return mode;
	}

	internal void ApplyToWorkbooks(GradientModel workbook) {
		for (int i = 0; i < workbookCount; i++)
			workbooks[i].Apply(workbook);
	}

	internal void RefreshSheets() {
		for (int i = 0; i < workbookCount; i++)
			workbooks[i].Refresh();
	}

	/// <summary>
	/// Runs once per process, using double-checked locking on the type object. It splits the
	/// assembly's full name into simple name, version and public key token bytes, and appends the
	/// version to licenseLogger. The assembly is accepted only when length tests and the product of
	/// character and byte sums match fixed values; acceptance sets assemblyTokenValid and runs
	/// CheckEvaluation.
	/// </summary>
	internal static void ValidateAssemblyToken() {
		if (assemblyTokenChecked)
			return;
		Type type = typeof(CalculationJob);
		lock (type) {
			if (assemblyTokenChecked)
				return;
			string[] parts = type.Assembly.FullName.Split(new char[] { ',' });
			string assemblyName = parts[0];
			string version = "";
			int build = 0;
			byte[] token = new byte[0];
			foreach (string part in parts) {
				if (part.Contains("Version=")) {
					// The build number is the part after the last dot of the version.
					version = part.Split(new char[] { '=' })[1];
					int index = version.Length;
					while (--index >= 0) {
						if (version[index] == '.') {
							build = int.Parse(version.Substring(index + 1, version.Length - (index + 1)));
							break;
						}
					}
				} else if (part.Contains("PublicKeyToken=")) {
					string tokenText = part.Split(new char[] { '=' })[1];
					if (tokenText != "null") {
						// Each pair of hex digits becomes one byte, so 16 characters give 8 bytes.
						// The text null leaves the token empty.
						int length = tokenText.Length / 2;
						token = new byte[length];
						for (int i = 0; i < length; i++)
							token[i] = (byte)int.Parse(tokenText.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier);
					}
				}
			}
			licenseLogger.Append(' ');
			licenseLogger.Append(version);
			if (assemblyName != null) {
				if ((assemblyName.Length == 15 || assemblyName.Length == 19 || assemblyName.Length == 24 || assemblyName.Length == 39 || assemblyName.Length == 46) && (token != null && token.Length == 8) || assemblyName.Length == 19 && token.Length == 0) {
					int nameSum = 0;
					for (int i = 0; i < assemblyName.Length; i++)
						nameSum += assemblyName[i];
					int tokenSum = 0;
					for (int i = 0; i < Math.Min(token.Length, 8); i++)
						tokenSum += token[i];
					int product = nameSum * tokenSum;
					if (product == 1756050 || product == 2493200 || product == 1988350 || product == 4292950 || product == 5038150 || nameSum == 1889 && tokenSum == 0) {
						assemblyTokenValid = true;
						CheckEvaluation(build);
					}
				}
			}
			// Marked checked even when validation fails, so a failed check is not retried.
			assemblyTokenChecked = true;
		}
	}

	/// <summary>
	/// An odd build marks a trial, and builds below 100 count as beta; other builds leave
	/// isEvaluationExpired true. For trial or beta builds the flag is cleared, then set again
	/// according to a fixed deadline and, for trials, the days elapsed since a first-use value
	/// stored under the current user's registry. Any registry failure sets it.
	/// </summary>
	private static void CheckEvaluation(int build) {
		isTrialValue = (build & 1) != 0;
		isEvaluationExpired = true;
		bool isBeta = build < 100;
		if (isTrialValue || isBeta) {
			licenseLogger.Append(isBeta ? " Beta" : " Evaluation");
			isEvaluationExpired = false;
			DateTime now = DateTime.Now;
			bool pastDeadline = now.Year >= 2021 && (now.Year != 2021 || now.Month >= 12) && (now.Year != 2021 || now.Month != 12 || now.Day >= 15);
			if (!pastDeadline) {
				if (isBeta) {
					isEvaluationExpired = true;
				} else {
					string valueName = new string(new char[] { '8', '.', '1', '.', '2', '6' });
					double start = DateMath.ToSerialDate(now.Ticks, false);
					object stored = SortMath.Encode(start * 1.2345678e+07).ToString();
					try {
						RegistryKey key = Registry.CurrentUser.OpenSubKey(evaluationRegistryKey, true);
						if (key == null)
							key = Registry.CurrentUser.CreateSubKey(evaluationRegistryKey);
						using (key) {
							if (key != null) {
								object existing = key.GetValue(valueName);
								// An existing stored value wins, so the first-use value is written
								// only once.
								if (existing != null)
									stored = existing;
								else
									key.SetValue(valueName, stored);
							}
						}
						try {
							start = SortMath.Decode(long.Parse(stored.ToString())) / 1.2345678e+07;
						} catch {
						}
						// Elapsed days from -1 to 30 set isEvaluationExpired, and over 30 up to 45
						// set isEvaluationWarning. Values outside that span set neither.
						double elapsed = DateMath.ToSerialDate(now.Ticks, false) - start;
						if (elapsed >= -1.0) {
							if (elapsed <= 30.0)
								isEvaluationExpired = true;
							else if (elapsed <= 45.0)
								isEvaluationWarning = true;
						}
					} catch {
						isEvaluationExpired = true;
					}
				}
			}
		}
		// The shared default settings are created here, so they exist only on this path.
		InitDefaultSettings();
	}

	private static void InitDefaultSettings() {
		defaultSettings = new CalculationSettings();
	}

	/// <summary>
	/// Replaces the shared default instance with a fresh default-valued one before any write, so
	/// changing one set never alters the others. A set that already owns its settings keeps them.
	/// </summary>
	private void EnsureOwnSettings() {
		if (IsDefaultSettings()) {
			SetCalculationSettings(new CalculationSettings());
			UpdateRequiresLock();
		}
	}

	internal void QueueSheetUpdate(ref FormulaReader.PendingItem item) {
		// Locked because calculation may queue updates while RunBackgroundCalculation swaps the
		// series out.
		lock (this) {
			if (deferredSheetUpdates == null)
				deferredSheetUpdates = new SortableSeries<Grid.PendingUpdate>();
			deferredSheetUpdates.Add(item.update);
		}
	}

	/// <summary>
	/// Background entry point queued by ReleaseOwnership. It returns to Idle without calculating if
	/// the set is disposed, background mode is off, the lock is held or any thread is queued.
	/// Otherwise it claims the lock directly at depth one and marks the state Calculating.
	/// </summary>
	void IBackgroundCalculation.RunBackgroundCalculation() {
		int threadId = ThreadIdentity.GetCurrent();
		bool stop = false;
		lock (this) {
			if (isDisposed || !BackgroundCalculation || lockDepth != 0 || !HasQueuedLocks()) {
				lockState = LockState.Idle;
				return;
			}
			lockDepth = 1;
			lockOwner = threadId;
			lockState = LockState.Calculating;
		}
		try {
			// Repeats while goal seek reports more work, unless stop was set.
			do {
				if (commandManager != null)
					commandManager.SetBackground(true);
				try {
					CalculateNow();
				} finally {
					if (commandManager != null)
						commandManager.SetBackground(false);
				}
				// stop becomes true when a waiting thread has switched the state to
				// BackgroundRunning while work remains, ending the loop so that waiter can be
				// served.
				stop = IsBackgroundThread() && (deferredSheetUpdates != null || calculationEngine.IsDirty());
				SortableSeries<Grid.PendingUpdate> updates;
				// Swapped out under lock(this) so QueueSheetUpdate can keep appending to a fresh
				// series.
				lock (this) {
					updates = deferredSheetUpdates;
					deferredSheetUpdates = null;
				}
				if (updates != null) {
					for (int i = 0; i < updates.GetCount(); i++) {
						Grid.PendingUpdate update = updates.Get(i);
						// With more than one view, only the owner's area is refreshed; otherwise
						// the view at the update's sheet index is invalidated.
						if (calculationEngine.viewCount > 1)
							update.GetView().Refresh(update.GetOwner().area, false);
						else
							GetSheetsArray()[update.GetSheetIndex()].Invalidate();
					}
					calculationEngine.changeTracker.Reset();
				}
			} while (!stop && (goalSeek != null && goalSeek.HasPendingWork()));
		} finally {
			// Idle is restored before the release. ReleaseOwnership(false) passes the lock to the
			// next waiter without queuing another background run.
			lock (this) {
				lockState = LockState.Idle;
			}
			if (activeCommandManager != null)
				activeCommandManager.Refresh(stop);
			ReleaseOwnership(false);
		}
	}

	internal static void ThrowPlatformUnsupported() {
		throw new InvalidOperationException("Platform does not support this feature.");
	}

	internal CalculationSettings GetCalculationSettings() {
		return calculationSettings;
	}

	internal void SetCalculationSettings(CalculationSettings settings) {
		calculationSettings = settings;
		UpdateRequiresLock();
	}

	internal Grid.SheetView[] GetSheetsArray() {
		return sheetViews.views;
	}

	internal ParserContext GetLocaleInfo() {
		return parserContext;
	}

	/// <summary>
	/// Created on first use with the largest column and row indexes, 16383 and 1048575.
	/// </summary>
	internal AreaSet GetMaxRange() {
		if (maxRange == null)
			return maxRange = new AreaSet(16383, 1048575);
		return maxRange;
	}

	internal AreaSet GetMaxRangeAlt() {
		if (maxRangeAlt == null)
			return maxRangeAlt = new AreaSet(16383, 1048575);
		return maxRangeAlt;
	}

	/// <summary>
	/// Skips zero on wrap, so 255 is followed by 1.
	/// </summary>
	internal byte NextCounter() {
		if (++counter == 0)
			counter++;
		return counter;
	}

	internal void AccumulateStatistics(ref long stat0, ref long stat1, ref long stat2, ref long stat3, ref long stat4, ref long stat5, ref long stat6, ref long stat7, ref long stat8, ref long stat9, ref long stat10, ref double duration0, ref double duration1) {
		for (int i = 0; i < workbookCount; i++)
			this[i].AccumulateStatistics(ref stat0, ref stat1, ref stat2, ref stat3, ref stat4, ref stat5, ref stat6, ref stat7, ref stat8, ref stat9, ref stat10, ref duration0, ref duration1);
	}

	internal void ClearCachedViews() {
		passwordInfo = null;
		decryptionInfo = null;
	}

	internal bool IsBackgroundThread() {
		return lockState == LockState.BackgroundRunning;
	}

	internal bool IsIdle() {
		return lockState == LockState.Idle;
	}

	internal bool ShouldCalculateNow() {
		return semiAutomaticFlag || GetCalculationMode() != Calculation.SemiAutomatic;
	}

	internal bool IsCalculating() {
		return lockState == LockState.Calculating;
	}

	internal bool IsQueued() {
		return lockState == LockState.Queued;
	}

	internal bool IsInUpdate() {
		return inUpdate;
	}

	public bool IsDisposed {
		get { return isDisposed; }
	}

	internal void MarkInUpdate() {
		inUpdate = true;
	}

	internal int GetLockDepth() {
		return lockDepth;
	}

	internal void AdjustLockDepth(int delta) {
		lockDepth += delta;
	}

	/// <summary>
	/// Returns true when the waiter queue is empty.
	/// </summary>
	internal bool HasQueuedLocks() {
		return waiters.IsEmpty();
	}

	/// <summary>
	/// Counts OpenWorkbook calls still in progress; IsNested is true while any load is running.
	/// </summary>
	internal void IncrementNesting() {
		nestingCount++;
	}

	internal void DecrementNesting() {
		nestingCount--;
	}

	internal bool IsNested() {
		return nestingCount != 0;
	}

	[Conditional("DEBUG")]
	internal void CheckNesting() {
	}

	/// <summary>
	/// The assembly check runs last, after the strings, flags and registry key it relies on are
	/// set.
	/// </summary>
	static CalculationJob() {
		staticInitDone = true;
		isCalculationEnabled = true;
		lockRequiredMessage = "SpreadsheetGear.IWorkbookSet.GetLock must be called to acquire a lock on the workbook set. See the SpreadsheetGear.IWorkbookSet.GetLock Help Remarks for more information.";
		licenseLogger = new CharBuffer("SpreadsheetGear");
		licenseChecked = false;
		trialFlag = false;
		evaluationOverride = false;
		nameIsCustom = !nameIsDefault;
		evaluationMessage = "The 30-Day SpreadsheetGear 2017 Evaluation period has expired.\r\n\r\nTo continue using SpreadsheetGear 2017, the license agreement\r\nrequires purchasing one developer license for each developer working on\r\nany application which utilizes SpreadsheetGear 2017. You may purchase\r\ndeveloper licenses now and immediately download SpreadsheetGear 2017\r\nat www.vendor.example.\r\n\r\nSpreadsheetGear LLC\r\n(555) 010-0100 (Toll free in the United States)\r\n(555) 010-0101 (Phone)\r\nsales@vendor.example\r\n";
		emptyWorkbooks = new GradientModel[0];
		defaultReadObjects = true;
		defaultReadVba = true;
		if (typeof(CalculationJob).Name != "WorkbookSet")
			nameIsDefault = true;
		evaluationRegistryKey = BytesToString(new byte[] { 83, 111, 102, 116, 119, 97, 114, 101, 92, 83, 112, 114, 101, 97, 100, 115, 104, 101, 101, 116, 71, 101, 97, 114, 92, 83, 112, 114, 101, 97, 100, 115, 104, 101, 101, 116, 71, 101, 97, 114, 32, 102, 111, 114, 32, 46, 78, 69, 84, 92, 69, 118, 97, 108 });
		ValidateAssemblyToken();
	}

	/// <summary>
	/// Maps each byte to the char with the same code, one for one.
	/// </summary>
	private static string BytesToString(byte[] bytes) {
		StringBuilder sb = new StringBuilder(bytes.Length);
		for (int i = 0; i < bytes.Length; i++)
			sb.Append((char)bytes[i]);
		return sb.ToString();
	}

	bool ICalculationContext.IsDirty {
		get { return dirtyFlag; }
		set { dirtyFlag = value; }
	}

	/// <summary>
	/// Visits every sheet of each live workbook, in workbook order and then sheet order.
	/// </summary>
	void ICalculationContext.VisitSheets(Action<ISheetItem> visitor) {
		for (int i = 0; i < workbookCount; i++) {
			GradientModel workbook = workbooks[i];
			for (int j = 0; j < workbook.GetSheetCount(); j++)
				workbook.GetSheet(j).Visit(visitor);
		}
	}

	/// <summary>
	/// One queued AcquireLock call. isWaiting tells the thread whether to block, and
	/// ReleaseOwnership clears it under the waiter's own monitor. Release does nothing.
	/// </summary>
	internal class LockWaiter {
		internal int ownerId;
		internal bool isSignaled;
		internal bool isWaiting;

		internal void Release() {
		}

		internal void Set(int owner, bool signaled) {
			ownerId = owner;
			isSignaled = signaled;
		}

		public LockWaiter() {
		}
	}

	/// <summary>
	/// Defaults are: calculate before save, Automatic mode, no iteration, a maximum change of
	/// 0.001, 100 iterations and A1 references.
	/// </summary>
	internal class CalculationSettings {
		internal bool calculateBeforeSave;
		internal Calculation calculationMode;
		internal bool iteration;
		private ushort maxIterations;
		internal double maxChange;
		internal ReferenceStyle referenceStyle;

		internal CalculationSettings() {
			calculateBeforeSave = true;
			calculationMode = Calculation.Automatic;
			iteration = false;
			maxChange = 0.001;
			SetMaxIterations(100);
			referenceStyle = ReferenceStyle.A1;
		}

		/// <summary>
		/// Compares every field by value, unlike IsDefaultSettings, which compares references.
		/// </summary>
		internal bool IsEquivalentTo(CalculationSettings other) {
			return calculateBeforeSave == other.calculateBeforeSave && calculationMode == other.calculationMode && iteration == other.iteration && GetMaxIterations() == other.GetMaxIterations() && maxChange == other.maxChange && referenceStyle == other.referenceStyle;
		}

		internal int GetMaxIterations() {
			return maxIterations;
		}

		/// <summary>
		/// Truncates to 16 bits; the MaxIterations setter keeps values within 1 to 32767.
		/// </summary>
		internal void SetMaxIterations(int value) {
			maxIterations = (ushort)value;
		}
	}

	internal class WorkbookCollection : IWorkbooks, IEnumerable {
		private readonly CalculationJob owner;

		IWorkbook IWorkbooks.this[int index] {
			get {
				EnsureLock();
				// Out-of-range indexes return null instead of throwing.
				if (index < 0 || index >= owner.workbookCount)
					return null;
				return owner[index];
			}
		}

		IWorkbook IWorkbooks.this[string name] {
			get {
				EnsureLock();
				return owner[name];
			}
		}

		IWorkbookSet IWorkbooks.WorkbookSet {
			get { return owner; }
		}

		int IWorkbooks.Count {
			get {
				EnsureLock();
				return owner.workbookCount;
			}
		}

		internal int GetCount() {
			return owner.workbookCount;
		}

		IWorkbook IWorkbooks.Add() {
			EnsureLock();
			return AddNew();
		}

		internal GradientModel AddNew() {
			EnsureLock();
			GradientModel workbook = new GradientModel(owner, GetNextBookName(), false);
			owner.AddWorkbook(workbook);
			workbook.FinishLoading();
			return workbook;
		}

		public bool Contains(IWorkbook workbook) {
			EnsureLock();
			// Tests the workbook's own WorkbookSet rather than searching the array.
			return owner != null && workbook.WorkbookSet == owner;
		}

		/// <summary>
		/// Trims the owner's array to exactly workbookCount, so the enumerator sees no spare null
		/// slots. The next AddWorkbook grows the array again.
		/// </summary>
		public IEnumerator GetEnumerator() {
			EnsureLock();
			if (owner.workbooks.Length != owner.workbookCount) {
				GradientModel[] trimmed = new GradientModel[owner.workbookCount];
				ArrayHelper.Copy(owner.workbooks, trimmed, owner.workbookCount);
				owner.workbooks = trimmed;
			}
			return owner.workbooks.GetEnumerator();
		}

		/// <summary>
		/// The command manager is asked about each workbook first, and one cancel aborts before
		/// anything closes. Link values are then switched off for all workbooks, and they close
		/// from the last one until workbookCount reaches zero.
		/// </summary>
		public void Close() {
			EnsureLock();
			CommandManager manager = owner.GetActiveCommandManager();
			if (manager != null) {
				bool cancel = false;
				for (int i = 0; i < owner.workbookCount; i++) {
					IWorkbook workbook = owner.workbooks[i];
					manager.ConfirmClose(workbook, ref cancel);
					if (cancel)
						return;
				}
			}
			for (int i = 0; i < owner.workbookCount; i++)
				owner.workbooks[i].SaveLinkValues = false;
			while (owner.workbookCount > 0)
				((IWorkbook)owner.workbooks[owner.workbookCount - 1]).Close();
		}

		/// <summary>
		/// The password is kept in owner.passwordInfo only for this call and cleared in finally,
		/// even when opening fails.
		/// </summary>
		public IWorkbook Open(string filename, string password) {
			try {
				owner.passwordInfo = PasswordInfo.Create(ref password);
				return Open(filename);
			} finally {
				owner.passwordInfo = null;
			}
		}

		public IWorkbook Open(string filename) {
			EnsureLock();
			Stream stream = StreamBase.OpenRead(filename);
			using (stream) {
				// A lower-case drive letter is upper-cased through the locale, so c:\data.xlsx
				// becomes C:\data.xlsx. This reuses addressBuffer.
				if (filename.Length > 2 && char.IsLower(filename[0]) && filename[1] == ':') {
					owner.addressBuffer.SetLength(0);
					owner.addressBuffer.Append(owner.GetLocaleInfo().ToUpper(filename[0]));
					owner.addressBuffer.Append(filename, 1, filename.Length - 1);
					filename = owner.addressBuffer.ToString();
				}
				return OpenWorkbook(filename, true, stream);
			}
		}

		public IWorkbook OpenFromMemory(byte[] buffer) {
			EnsureLock();
			return OpenWorkbook(GetNextBookName(), false, new MemoryStream(buffer));
		}

		public IWorkbook OpenFromMemory(byte[] buffer, string password) {
			EnsureLock();
			try {
				owner.passwordInfo = PasswordInfo.Create(ref password);
				return OpenFromMemory(buffer);
			} finally {
				owner.passwordInfo = null;
			}
		}

		public IWorkbook OpenFromStream(Stream stream) {
			EnsureLock();
			return OpenWorkbook(GetNextBookName(), false, stream);
		}

		public IWorkbook OpenFromStream(Stream stream, string password) {
			EnsureLock();
			try {
				owner.passwordInfo = PasswordInfo.Create(ref password);
				return OpenFromStream(stream);
			} finally {
				owner.passwordInfo = null;
			}
		}

		internal WorkbookCollection(CalculationJob job) {
			owner = job;
		}

		internal void EnsureLock() {
			owner.EnsureLock();
		}

		/// <summary>
		/// Tries Book1, Book2 and so on, and returns the first name that no workbook in the set
		/// matches.
		/// </summary>
		internal string GetNextBookName() {
			int number = 1;
			while (true) {
				owner.addressBuffer.Set("Book");
				owner.addressBuffer.AppendNumber(number);
				string name = owner.addressBuffer.ToString();
				if (owner[name] == null)
					return name;
				number++;
			}
		}

		/// <summary>
		/// Picks the loader from the first eight bytes. Compound files are searched for a Workbook
		/// stream and then an EncryptionInfo package; package headers go to PackageReader; anything
		/// else goes to GradientModel.Loader.TryLoad. Each success calls AddWorkbook and then
		/// FinishLoading, and no match throws IOException.
		/// </summary>
		internal IWorkbook OpenWorkbook(string name, bool isFile, Stream stream) {
			owner.IncrementNesting();
			try {
				// Non-seekable streams are converted because the header is read and the stream is
				// rewound before loading.
				if (!stream.CanSeek)
					stream = ToSeekable(stream);
				stream.Seek(0L, SeekOrigin.Begin);
				byte[] header = new byte[8];
				stream.Read(header, 0, 8);
				stream.Seek(0L, SeekOrigin.Begin);
				if (CompoundFile.IsCompoundFile(header)) {
					CompoundFile file = CompoundFile.Open(stream);
					try {
						DirectoryEntry entry = file.FindStream("Workbook", 0);
						if (entry != null) {
							GradientModel workbook = new GradientModel(owner, name, isFile, file, entry);
							owner.AddWorkbook(workbook);
							workbook.FinishLoading();
							return workbook;
						}
						entry = file.FindStream("EncryptionInfo", 0);
						if (entry != null) {
							try {
								GradientModel workbook = LoadPackage(PackageReader.Open(file, entry, owner), name, isFile);
								if (workbook != null) {
									workbook.SetPassword(owner.passwordInfo);
									workbook.isEncrypted = true;
									return workbook;
								}
							} finally {
								// decryptionInfo is cleared whether or not the package loaded.
								owner.decryptionInfo = null;
							}
						}
						// A file holding only a Book stream is rejected with a message asking for
						// a newer save format.
						if (file.FindStream("Book", 0) != null)
							throw new InvalidOperationException("Unable to open Excel 95 workbooks.\r\n\r\nOpen the workbook in Excel and save as an Excel 97 or later workbook.");
						CompoundFile.CheckSupported();
					} finally {
						// The compound file is closed on every way out, including after a
						// successful load.
						file.Close();
					}
				} else if (PackageReader.IsPackage(header)) {
					GradientModel workbook = LoadPackage(PackageReader.Open(stream, owner), name, isFile);
					if (workbook != null)
						return workbook;
				} else {
					GradientModel workbook = GradientModel.Loader.TryLoad(owner, name, isFile, stream);
					if (workbook != null) {
						owner.AddWorkbook(workbook);
						workbook.FinishLoading();
						return workbook;
					}
				}
				ThrowUnrecognized();
				return null;
			} finally {
				// The nesting count is lowered even when loading throws.
				owner.DecrementNesting();
			}
		}

		private static void ThrowUnrecognized() {
			throw new IOException("Unrecognized file type.");
		}

		/// <summary>
		/// A null reader means the package could not be opened; returning null lets the caller fall
		/// through to the unrecognized-type error. The reader is disposed after loading.
		/// </summary>
		private GradientModel LoadPackage(PackageReader reader, string name, bool isFile) {
			if (reader == null)
				return null;
			using (reader) {
				GradientModel workbook = reader.Load(owner, name, isFile);
				owner.AddWorkbook(workbook);
				workbook.FinishLoading();
				return workbook;
			}
		}

		private static Stream ToSeekable(Stream stream) {
			return StreamHelper.ToSeekable(stream);
		}
	}

	/// <summary>
	/// Idle means no background work, Queued means a run was requested, Calculating means a
	/// background run holds the lock, and BackgroundRunning means that run was asked to yield.
	/// </summary>
	private enum LockState : byte {
		Idle = 0,
		Queued = 1,
		Calculating = 2,
		BackgroundRunning = 3,
	}
}
