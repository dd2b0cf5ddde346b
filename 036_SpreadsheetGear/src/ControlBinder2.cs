/*
 * Binds groups of Windows Forms controls in a cell-formatting dialog to editable sources for
 * alignment, borders, font, fill and number format. The abstract base runs two directions of flow.
 * Apply pulls values from the source into the controls through LoadFromSource. OnValueChanged
 * pushes a control change back as a command through SaveToSource and ExecuteCommand. Flags set
 * inside try/finally blocks keep these paths from re-entering each other, and each path runs
 * between host BeginUpdate and EndUpdate calls. Each subclass wires its control events in its
 * constructor and needs SetSource, which stores the source and then applies it, before any saving
 * can happen. A failed command triggers Apply, which forces the controls back to the source's
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

/// <summary>
/// Base for the binders below. It holds the dialog host, the optional error provider and the
/// reentrancy flags that coordinate loading, saving and validation.
/// </summary>
internal abstract class ControlBinder2
{
  /// <summary>
  /// This overload leaves _errorProvider null, and that null is what CreateValueBinder and
  /// CreateAngleBinder then pass to the child binders they build.
  /// </summary>
  internal ControlBinder2(DialogHost host, Control control)
  {
    _control = control;
    _host = host;
  }
  internal ControlBinder2(DialogHost host, Control control, ErrorProvider errorProvider)
    : this(host, control)
  {
    _errorProvider = errorProvider;
  }

  //
  // Properties/Accessor Functions

  internal Validator GetActiveValidator() { return GetCommandManager().ActiveValidator; }

  /// <summary>
  /// Everything about the current selection comes through the host's command manager: the active
  /// validator gives the workbook, worksheet and colors used by the accessors below.
  /// </summary>
  internal CommandManager GetCommandManager() { return GetContext().GetCommandManager(); }

  /// <summary>
  /// Set by ExecuteCommand and cleared at the end of Apply. While it is set, the LoadFromSource
  /// overrides that cache values rewrite their controls even when nothing appears to have changed.
  /// </summary>
  internal bool IsCommandFailed() { return _commandFailed; }

  internal bool IsChanging() { return _changing; }

  internal bool IsUserEditing() { return _userEditing; }

  internal bool IsApplying() { return _applying; }

  internal Control GetControl() { return _control; }

  internal DialogHost GetContext() { return _host; }

  internal bool IsValidating() { return _validating; }

  /// <summary>
  /// This can be null; the subclasses test GetWorkbook() for null before converting colors.
  /// </summary>
  internal IWorkbook GetWorkbook() { return GetActiveValidator().GetWorkbook(); }

  /// <summary>
  /// Because of the as cast this returns null when the workbook is null or is not a GradientModel;
  /// GetFormatList relies on that null.
  /// </summary>
  internal GradientModel GetWorkbookAdapter() { return GetWorkbook() as GradientModel; }

  internal IColors GetColors() { return GetActiveValidator().GetColors(); }

  internal IWorksheet GetWorksheet() { return GetActiveValidator().GetWorksheet(); }

  //
  // Public/Internal Functions

  internal void OnSelectionChanged(object sender, RankValues values)
  {
  }

  /// <summary>
  /// Builds a child binder over a single control, which is passed for both control arguments. Its
  /// value notifications go to the empty OnSelectionChanged, and its user edits go to OnUserEdit,
  /// which leads into OnValueChanged and SaveToSource.
  /// </summary>
  internal ControlBinder CreateValueBinder(Control control, bool oneTimeOnly)
  {
    return new ControlBinder
    (
     GetContext(),
     _errorProvider,
     control,
     control,
     new ValueHandler(this.OnSelectionChanged),
     new UserEditHandler(this.OnUserEdit),
     oneTimeOnly
    );
  }
  /// <summary>
  /// Same wiring as CreateValueBinder, with an angle range and numeric bounds. AlignmentBinder uses
  /// it with -90 to 90 degrees.
  /// </summary>
  internal AngleSliderBinder CreateAngleBinder(Control control, AngleRange range, double min, double max)
  {
    return new AngleSliderBinder
    (
     GetContext(),
     _errorProvider,
     control,
     control,
     new AngleHandler(this.OnSelectionChanged),
     new UserEditHandler(this.OnUserEdit),
     range,
     min,
     max
    );
  }

  /// <summary>
  /// The default drop-down handler passes no item list and a width argument of 320. A sender that
  /// is not a ComboBox reaches the helper as null because of the as cast.
  /// </summary>
  internal virtual void OnDropDown(object sender, EventArgs e)
  {
    SpreadsheetUiHelpers.AdjustDropDownWidth(sender as ComboBox, null, 320);
  }

  /// <summary>
  /// Called after every load in Apply and after every save in OnValueChanged; subclasses use it to
  /// enable or disable their controls.
  /// </summary>
  internal virtual void UpdateControlState()
  {
  }

  /// <summary>
  /// The result is stored so that the Apply that callers run after a failure rewrites every
  /// control, even if the cached values match.
  /// </summary>
  internal bool ExecuteCommand(Command command)
  {
    bool executed = GetCommandManager().Execute(command);
    _commandFailed = !executed;
    return executed;
  }

  /// <summary>
  /// Only a ComboBox gets the item limit and the DropDown handler; a ListBox or other ListControl
  /// passes through unchanged.
  /// </summary>
  internal void ConfigureDropDown(ListControl listControl, int maxDropDownItems)
  {
    ComboBox comboBox = listControl as ComboBox;
    if (comboBox != null)
    {
      comboBox.MaxDropDownItems = maxDropDownItems;
      comboBox.DropDown += new EventHandler(OnDropDown);
    }
  }

  /// <summary>
  /// Apply returns at once while OnValidating runs, so a reload never replaces control values in
  /// the middle of validation.
  /// </summary>
  internal void Apply()
  {
    if (IsValidating())
      return;

    // While _applying is true, OnValueChanged ignores the change events that LoadFromSource raises
    // by setting control values, so loading never writes back to the source.
    _applying = true;
    BeginUpdate();
    try
    {
      LoadFromSource();
      UpdateControlState();
    }
    catch (Exception e)
    {
      // Exceptions go to the host instead of escaping into the control event that started the
      // load.
      GetContext().HandleException(e);
    }
    finally
    {
      // Clearing _commandFailed here means a failed command forces exactly one full refresh.
      _applying = false;
      _commandFailed = false;
      EndUpdate();
    }
  }

  internal virtual void LoadFromSource()
  {
  }

  /// <summary>
  /// OnValueChanged is the shared entry point for all control change events. It does nothing during
  /// Apply, and sets _changing so that NumberFormatBinder can tell a save apart from a load.
  /// </summary>
  internal void OnValueChanged(object sender)
  {
    if (IsApplying())
      return;

    _changing = true;
    BeginUpdate();
    try
    {
      // SaveToSource may call Apply after a failed command. That nested Apply runs normally
      // because _applying is false here, and its BeginUpdate/EndUpdate nest inside this pair.
      SaveToSource(sender);
      UpdateControlState();
    }
    catch (Exception e)
    {
      GetContext().HandleException(e);
    }
    finally
    {
      _changing = false;
      EndUpdate();
    }
  }

  internal virtual void SaveToSource(object sender)
  {
  }

  /// <summary>
  /// Marks the change as a typed edit coming from a child binder for the duration of
  /// OnValueChanged. NumberFormatBinder.SelectCategory reads this flag to re-select a category
  /// while saving.
  /// </summary>
  internal void OnUserEdit(object sender, EventArgs e)
  {
    _userEditing = true;
    try
    {
      OnValueChanged(sender);
    }
    finally
    {
      _userEditing = false;
    }
  }

  /// <summary>
  /// Wired to a control's Validating event. The focus change is cancelled when Validate returns
  /// false, and Apply is blocked while this runs.
  /// </summary>
  internal void OnValidating(object sender, CancelEventArgs e)
  {
    _validating = true;
    BeginUpdate();
    try
    {
      // If Validate throws, e.Cancel is not assigned here and the exception goes to the host.
      e.Cancel = !Validate(sender);
    }
    catch (Exception exc)
    {
      GetContext().HandleException(exc);
    }
    finally
    {
      _validating = false;
      EndUpdate();
    }
  }

  /// <summary>
  /// The default accepts every value; only NumberFormatBinder overrides it.
  /// </summary>
  internal virtual bool Validate(object sender)
  {
    return true;
  }

  //
  // Private Functions

  private void BeginUpdate()
  {
    // Apply, OnValueChanged and OnValidating each call this before their try block and EndUpdate
    // in their finally, so the host's calls always come in pairs.
    GetContext().BeginUpdate();
  }

  private void EndUpdate()
  {
    GetContext().EndUpdate();
  }

  //
  // Private Fields

  private Control _control;
  private ErrorProvider _errorProvider;
  private DialogHost _host;
  /// <summary>
  /// Each of these flags is set only just before a try block and reset in its finally, so an
  /// exception cannot leave one stuck on.
  /// </summary>
  private bool _applying;
  private bool _validating;
  private bool _changing;
  private bool _userEditing;
  private bool _commandFailed;

  /// <summary>
  /// Binds the horizontal and vertical alignment lists, the wrap and shrink check boxes, the four
  /// orientation radio buttons and a degrees box to an AlignmentEditorBase. It rewrites controls
  /// only when the values it last showed have changed.
  /// </summary>
  internal class AlignmentBinder : ControlBinder2
  {
    private AlignmentEditorBase _source;
    private ListControl _horzAlignment;
    private ListControl _vertAlignment;
    private CheckBox _wrapText;
    private CheckBox _shrinkToFit;
    private RadioButton _orientationHorizontal;
    private RadioButton _orientationRotateCounterclockwise;
    private RadioButton _orientationRotateClockwise;
    private RadioButton _orientationVertical;
    private NumericUpDown _orientationDegrees;
    private AngleSliderBinder _textOrientation;
    /// <summary>
    /// These hold the last values written to the controls, each paired with its defined flag.
    /// LoadFromSource compares against them to skip redundant control updates.
    /// </summary>
    private HAlign _horzAlign;
    private bool _definedHAlign;
    private VAlign _vertAlign;
    private bool _definedVAlign;
    private bool _wrapping;
    private bool _definedWrapping;
    private bool _shrinking;
    private bool _definedShrink;
    private int _orientation;
    private bool _definedOrientation;

    /// <summary>
    /// Wires every control's change event to OnValueChanged through the handlers below, and wraps
    /// the degrees box in an angle binder limited to -90 through 90.
    /// </summary>
    internal AlignmentBinder(DialogHost host, Control control, ErrorProvider errorProvider,
      ListControl horzAlignment, ListControl vertAlignment,
      RadioButton orientationHorizontal, RadioButton orientationRotateCounterclockwise,
      RadioButton orientationRotateClockwise, RadioButton orientationVertical,
      NumericUpDown orientationDegrees, CheckBox wrapText, CheckBox shrinkToFit)
      : base(host, control, errorProvider)
    {
      _horzAlignment = horzAlignment;
      _vertAlignment = vertAlignment;
      _wrapText = wrapText;
      _shrinkToFit = shrinkToFit;
      _orientationHorizontal = orientationHorizontal;
      _orientationRotateCounterclockwise = orientationRotateCounterclockwise;
      _orientationRotateClockwise = orientationRotateClockwise;
      _orientationVertical = orientationVertical;
      _orientationDegrees = orientationDegrees;

      // Setup ListControls
      ConfigureDropDown(_horzAlignment, 8);
      ConfigureDropDown(_vertAlignment, 8);
      // Both lists share one handler; SaveToSource tells them apart by comparing the sender.
      _horzAlignment.SelectedValueChanged += new EventHandler(ListControl_SelectedValueChanged);
      _vertAlignment.SelectedValueChanged += new EventHandler(ListControl_SelectedValueChanged);

      // Setup the CheckBox's
      _wrapText.CheckStateChanged += new EventHandler(CheckBox_CheckStateChanged);
      _shrinkToFit.CheckStateChanged += new EventHandler(CheckBox_CheckStateChanged);

      // Setup the RadioButton's
      _orientationHorizontal.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);
      // All four radio buttons share RadioButton_CheckedChanged, which saves only for the button
      // that becomes checked.
      _orientationRotateCounterclockwise.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);
      _orientationRotateClockwise.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);
      _orientationVertical.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);

      // SaveToSource reads the degrees value through this binder's GetValue when the sender is the
      // degrees box.
      _textOrientation = CreateAngleBinder(_orientationDegrees, AngleRange.Degrees, -90d, 90d);
    }

    /// <summary>
    /// The whole group is enabled or disabled to follow the source; the individual controls are not
    /// toggled.
    /// </summary>
    internal override void UpdateControlState()
    {
      if (GetControl() != null)
        GetControl().Enabled = _source.IsEnabled();
    }

    /// <summary>
    /// The source must be set before any control event reaches SaveToSource or LoadFromSource,
    /// since both dereference _source without a null check.
    /// </summary>
    internal void SetSource(AlignmentEditorBase source)
    {
      _source = source;
      Apply();
    }

    /// <summary>
    /// The alignment lists are refilled from the source on every load. The values then come from
    /// the source, or from fixed defaults when it has no data, and are written to the controls only
    /// if they differ from the cache.
    /// </summary>
    internal override void LoadFromSource()
    {
      // Load alignment lists
      HAlign[] haligns = _source.GetHorizontalAlignments();
      // The list contents are rebuilt even when the change check below finds nothing new.
      SpreadsheetUiHelpers.FillList(_horzAlignment, SpreadsheetUiHelpers.GetEnumDetails(haligns));

      VAlign[] valigns = _source.GetVerticalAlignments();
      SpreadsheetUiHelpers.FillList(_vertAlignment, SpreadsheetUiHelpers.GetEnumDetails(valigns));

      HAlign horizontalAlignment;
      bool definedHorizontalAlignment;
      VAlign verticalAlignment;
      bool definedVerticalAlignment;
      bool wrappingText;
      bool wrappingTextDefined;
      bool shrinkToFit;
      bool definedShrinkToFit;
      int orientation;
      bool orientationDefined;
      // Without data, every property counts as defined, with centered alignment, no wrap or
      // shrink, and orientation 0.
      if (_source.HasData())
      {
        horizontalAlignment = _source.GetHorizontalAlignment();
        definedHorizontalAlignment = _source.IsHorizontalAlignmentDefined();
        verticalAlignment = _source.GetVerticalAlignment();
        definedVerticalAlignment = _source.IsVerticalAlignmentDefined();
        wrappingText = _source.GetWrapText();
        wrappingTextDefined = _source.IsWrapTextDefined();
        shrinkToFit = _source.GetShrinkToFit();
        definedShrinkToFit = _source.IsShrinkToFitDefined();
        orientation = _source.GetOrientation();
        orientationDefined = _source.IsOrientationDefined();
      }
      else
      {
        horizontalAlignment = HAlign.Center;
        definedHorizontalAlignment = true;
        verticalAlignment = VAlign.Center;
        definedVerticalAlignment = true;
        wrappingText = false;
        wrappingTextDefined = true;
        shrinkToFit = false;
        definedShrinkToFit = true;
        orientation = 0;
        orientationDefined = true;
      }

      // Update if the underlying values changed
      if
      (
        IsCommandFailed()
          || _horzAlign != horizontalAlignment
          || _definedHAlign != definedHorizontalAlignment
          || _vertAlign != verticalAlignment
          || _definedVAlign != definedVerticalAlignment
          || _wrapping != wrappingText
          || _definedWrapping != wrappingTextDefined
          || _shrinking != shrinkToFit
          || _definedShrink != definedShrinkToFit
          || _orientation != orientation
          || _definedOrientation != orientationDefined
      )
      {
        // Store local state
        _horzAlign = horizontalAlignment;
        // This block is reached when any value or defined flag differs from the cache, or when the
        // last command failed. The cache is updated before the controls, because setting the
        // controls raises events that OnValueChanged ignores only while Apply is running.
        _definedHAlign = definedHorizontalAlignment;
        _vertAlign = verticalAlignment;
        _definedVAlign = definedVerticalAlignment;
        _wrapping = wrappingText;
        _definedWrapping = wrappingTextDefined;
        _shrinking = shrinkToFit;
        _definedShrink = definedShrinkToFit;
        _orientation = orientation;
        _definedOrientation = orientationDefined;

        // Each helper call receives the defined flag alongside the value, so an undefined property
        // is shown differently from a defined one.
        SpreadsheetUiHelpers.SelectText(_horzAlignment, SpreadsheetUiHelpers.GetText(horizontalAlignment), definedHorizontalAlignment);
        SpreadsheetUiHelpers.SelectText(_vertAlignment, SpreadsheetUiHelpers.GetText(verticalAlignment), definedVerticalAlignment);
        SpreadsheetUiHelpers.SetCheckBox(_wrapText, wrappingText, wrappingTextDefined, true);
        SpreadsheetUiHelpers.SetCheckBox(_shrinkToFit, shrinkToFit, definedShrinkToFit, true);
        // Each radio button matches one exact orientation value: 0, 90, -90 or 255. An orientation
        // such as 45 matches none of them and appears only in the degrees box.
        SpreadsheetUiHelpers.SetRadioButton(_orientationHorizontal, orientation == 0, orientationDefined);
        SpreadsheetUiHelpers.SetRadioButton(_orientationRotateCounterclockwise, orientation == 90, orientationDefined);
        SpreadsheetUiHelpers.SetRadioButton(_orientationRotateClockwise, orientation == -90, orientationDefined);
        SpreadsheetUiHelpers.SetRadioButton(_orientationVertical, orientation == 255, orientationDefined);

        // The degrees text stays empty when orientation is undefined or int.MinValue. A value of
        // 255, which matches the vertical button, is shown as "0", and any other value is shown
        // as-is, so -30 becomes "-30".
        string orientationText = "";
        if (orientationDefined && orientation != int.MinValue)
        {
          if (orientation == 255)
            orientation = 0;
          orientationText = orientation.ToString();
        }
        _textOrientation.SetText(orientationText);

        // The error icon is refreshed after the text is replaced, so it reflects the newly loaded
        // value.
        _textOrientation.UpdateErrorProvider();
      }
    }

    /// <summary>
    /// Builds one command per change and sets on the editor only the property that belongs to the
    /// sender. Nothing is written when the source has no data.
    /// </summary>
    internal override void SaveToSource(object sender)
    {
      if (_source.HasData())
      {
        Command command;
        AlignmentEditor editor;
        _source.CreateCommand(out command, out editor);

        if (sender == _horzAlignment)
          editor.SetHorizontalAlignment(SpreadsheetUiHelpers.ParseHAlign(_horzAlignment.Text));
        else if (sender == _vertAlignment)
          editor.SetVerticalAlignment(SpreadsheetUiHelpers.ParseVAlign(_vertAlignment.Text));
        else if (sender == _wrapText)
          editor.SetWrapText(_wrapText.Checked);
        else if (sender == _shrinkToFit)
          editor.SetShrinkToFit(_shrinkToFit.Checked);
        else if (sender == _orientationHorizontal)
          editor.SetOrientation(0);
        else if (sender == _orientationRotateCounterclockwise)
          editor.SetOrientation(90);
        else if (sender == _orientationRotateClockwise)
          editor.SetOrientation(-90);
        else if (sender == _orientationVertical)
          editor.SetOrientation(255);
        else if (sender == _orientationDegrees)
          editor.SetOrientation(_textOrientation.GetValue());

        // On failure Apply runs with _commandFailed set, which forces every control back to the
        // source's current values.
        if (!ExecuteCommand(command))
          Apply();
      }
    }

    private void ListControl_SelectedValueChanged(object sender, EventArgs e)
    {
      OnValueChanged(sender);
    }

    private void CheckBox_CheckStateChanged(object sender, EventArgs e)
    {
      OnValueChanged(sender);
    }

    /// <summary>
    /// CheckedChanged fires both for the button being cleared and for the one being checked. Saving
    /// only when Checked is true yields one command per switch.
    /// </summary>
    private void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      if (((RadioButton)sender).Checked)
        OnValueChanged(sender);
    }
  }

  /// <summary>
  /// Binds a line-style box and a line-color picker to a BorderModel for one border kind, which may
  /// combine several edges. It shows a style or color only when every selected edge agrees on it.
  /// </summary>
  internal class BorderBinder : ControlBinder2
  {
    private BorderModel _source;
    /// <summary>
    /// Holds the merged style and color read across the selected edges. SaveToSource also updates
    /// it with the control values before building a command.
    /// </summary>
    private BorderState _state;
    private BorderStyleBox _styleBox;
    private ColorBinder _lineColor;
    private BorderKind _kind;

    /// <summary>
    /// The color picker hides its None choice and shows Automatic, and the kind starts as All until
    /// SetSource supplies one.
    /// </summary>
    internal BorderBinder(DialogHost host, Control control, BorderStyleBox styleBox, ColorBinder lineColor)
      : base(host, control)
    {
      _state = new BorderState();
      _styleBox = styleBox;
      _styleBox.AddStyleChanged(new EventHandler(Editor_Changed));
      _lineColor = lineColor;
      _lineColor.SetNoneVisible(false);
      _lineColor.SetAutomaticVisible(true);
      _lineColor.AddColorChanged(new EventHandler(Editor_Changed));
      _kind = BorderKind.All;
    }

    internal override void UpdateControlState()
    {
      if (GetControl() != null)
        GetControl().Enabled = _source.IsEnabled();
    }

    /// <summary>
    /// The kind is stored before Apply because LoadFromSource reads it through GetEffectiveKind.
    /// </summary>
    internal void SetSource(BorderModel source, BorderKind kind)
    {
      _source = source;
      _kind = kind;
      _lineColor.Initialize(GetWorkbookAdapter(), true);
      Apply();
    }

    /// <summary>
    /// Unlike the alignment and font binders, this load keeps no cache and rewrites both controls
    /// every time.
    /// </summary>
    internal override void LoadFromSource()
    {
      // Edges the source does not allow are masked out first, so they never affect the merged
      // values.
      if (_source.HasData())
      {
        IBorders borders = _source.GetBorders();
        BorderKind kind = GetEffectiveKind(true);
        _state.ReadBorders(borders, kind);
      }
      else
        _state.ReadBorders(null, BorderKind.None);

      if (_state.colorSet)
      {
        // An empty merged color is shown as the Automatic choice.
        if (_state.lineColor.IsEmpty())
          _lineColor.SetColor(ColorChoice.Automatic);
        else
          _lineColor.SetColor(_state.lineColor);
      }
      else
        _lineColor.ClearColor();

      if (_state.lineStyleSet)
        _styleBox.SetLineStyle(_state.lineStyle);
      else
        _styleBox.ClearSelection();

      // Runs last so the preview color and enabled state follow the values just loaded.
      UpdateColorEditorBackColors();
    }

    /// <summary>
    /// Copies both control values into _state, marks the edited part as set, and writes only the
    /// set parts through a new command.
    /// </summary>
    internal override void SaveToSource(object sender)
    {
      if (_source.HasData())
      {
        _state.lineColor = _lineColor.GetColor();
        _state.lineStyle = _styleBox.GetLineStyle();

        if (sender == _lineColor)
        {
          _state.colorSet = true;
          // Picking a color while the defined style is None also sets the style to Thin, so the
          // chosen color is applied together with a visible line style.
          if (_state.lineStyleSet && _state.lineStyle == LineStyleValue.None)
            _state.lineStyle = LineStyleValue.Thin;
        }
        else if (sender == _styleBox)
          _state.lineStyleSet = true;

        Command command;
        BorderEditor editor;
        _source.CreateCommand(out command, out editor);
        // The restricted kind is sent, so edges the source disallows are not edited.
        editor.SetBorderKind(GetEffectiveKind(true));
        if (_state.colorSet)
          editor.SetColor(_state.lineColor);
        if (_state.lineStyleSet)
        {
          editor.SetWeight(BorderMapper.ToWeight(_state.lineStyle));
          editor.SetLineStyle(BorderMapper.ToLineStyle(_state.lineStyle));
        }

        if (!ExecuteCommand(command))
          Apply();
      }
    }

    private void Editor_Changed(object sender, EventArgs e)
    {
      OnValueChanged(sender);
    }

    /// <summary>
    /// Gives the style box a preview color, falling back to a default when the picker's color
    /// resolves to empty or transparent, and enables both editors only when the kind can apply.
    /// </summary>
    private void UpdateColorEditorBackColors()
    {
      Color defaultColor = GetWorkbook() != null ? _lineColor.GetColor().ToDisplayColor(GetWorkbookAdapter(), true) : Colors.Transparent;
      if (defaultColor.IsEmptyOrTransparent)
        defaultColor = DefaultColors.BorderLine;

      _styleBox.SetLineColor(SpreadsheetGear.Drawing.Color.GetDrawingColor(defaultColor));
      bool isEnabled = _source.IsEnabled();
      // The unrestricted kind is used here so that the inside bits remain visible to the checks
      // below.
      BorderKind kind = GetEffectiveKind(false);
      if (kind != BorderKind.All)
      {
        if (kind == BorderKind.Inside)
        {
          // For Inside, the editors stay enabled if either inside direction is allowed. For
          // example, an InsideVertical kind on a source that disallows inside vertical disables
          // both editors.
          if (!_source.AllowsInsideHorizontal() && !_source.AllowsInsideVertical())
            isEnabled = false;
        }
        else if (kind == BorderKind.InsideVertical)
        {
          if (!_source.AllowsInsideVertical())
            isEnabled = false;
        }
        else if (kind == BorderKind.InsideHorizontal && !_source.AllowsInsideHorizontal())
          isEnabled = false;
      }
      _lineColor.Enabled = isEnabled;
      _styleBox.Enabled = isEnabled;
    }

    /// <summary>
    /// With restrict set, the inside edges the source disallows are removed from the stored kind.
    /// For example, All on a source without inside horizontal becomes All without the
    /// InsideHorizontal bit.
    /// </summary>
    private BorderKind GetEffectiveKind(bool restrict)
    {
      BorderKind kind = _kind;
      if (restrict)
      {
        if (!_source.AllowsInsideHorizontal())
          kind &= ~BorderKind.InsideHorizontal;
        if (!_source.AllowsInsideVertical())
          kind &= ~BorderKind.InsideVertical;
      }
      return kind;
    }

    /// <summary>
    /// Merges edge properties in reading order. A set flag stays true only while every edge read so
    /// far defines the same value; once it turns false it stays false for the rest of the read.
    /// </summary>
    private class BorderState
    {
      internal LineStyleValue lineStyle;
      internal ColorChoice lineColor;
      internal bool colorSet;
      internal bool lineStyleSet;
      private bool _firstUsage;

      /// <summary>
      /// The flags start true only when at least one edge kind is requested. The edges are then
      /// read in a fixed order: left, top, bottom, right, inside vertical, inside horizontal.
      /// </summary>
      internal void ReadBorders(IBorders borders, BorderKind kind)
      {
        lineColor = ColorChoice.Automatic;
        lineStyle = LineStyleValue.None;
        colorSet = lineStyleSet = kind != BorderKind.None;
        _firstUsage = true;

        if ((kind & BorderKind.Left) != 0)
          ReadBorder(borders[BordersIndex.EdgeLeft]);

        if ((kind & BorderKind.Top) != 0)
          ReadBorder(borders[BordersIndex.EdgeTop]);

        if ((kind & BorderKind.Bottom) != 0)
          ReadBorder(borders[BordersIndex.EdgeBottom]);

        if ((kind & BorderKind.Right) != 0)
          ReadBorder(borders[BordersIndex.EdgeRight]);

        if ((kind & BorderKind.InsideVertical) != 0)
          ReadBorder(borders[BordersIndex.InsideVertical]);

        if ((kind & BorderKind.InsideHorizontal) != 0)
          ReadBorder(borders[BordersIndex.InsideHorizontal]);
      }

      private void ReadBorder(IBorder border)
      {
        ReadBorder((BorderItem)border);
      }

      /// <summary>
      /// Example: with a red left edge and a blue top edge, both defined, the first read sets
      /// colorSet true and lineColor red. The second read finds the colors unequal and sets
      /// colorSet false. Every later edge then only resets lineColor to Automatic.
      /// </summary>
      private void ReadBorder(BorderItem border)
      {
        if (colorSet)
        {
          ColorChoice color = border.GetColorChoice();
          colorSet = border.ColorDefined;
          if (!_firstUsage && colorSet)
            colorSet = ColorChoice.AreEqual(lineColor, color);

          lineColor = color;
        }
        else
          lineColor = ColorChoice.Automatic;

        if (lineStyleSet)
        {
          // Style is judged on the combined line style and weight, and counts as defined only when
          // both are defined on the edge.
          LineStyleValue style = BorderMapper.ToLineStyleValue(border.LineStyle, border.Weight);
          lineStyleSet = border.LineStyleDefined && border.WeightDefined;
          if (!_firstUsage && lineStyleSet)
            lineStyleSet = lineStyle == style;

          lineStyle = style;
        }
        else
          lineStyle = LineStyleValue.None;

        // Only the first edge read skips the equality test; every later edge is compared with the
        // value kept so far.
        _firstUsage = false;
      }
    }
  }

  /// <summary>
  /// Binds the font name, style, size, underline, color and strikethrough controls to a
  /// FontEditorBase. It uses the same cache-and-compare loading as AlignmentBinder.
  /// </summary>
  internal class FontBinder : ControlBinder2
  {
    private FontEditorBase _source;
    private Label _nameLabel;
    private Label _sizeLabel;
    private ListControl _name;
    private ListControl _style;
    private ListControl _size;
    private ListControl _underlineStyle;
    private ColorMenu _color;
    private CheckBox _strikethrough;
    private CheckBox _superscript;
    private CheckBox _subscript;
    /// <summary>
    /// The last font values written to the controls, each with its defined flag. LoadFromSource
    /// compares against them.
    /// </summary>
    private string _fontName;
    private bool _nameDefined;
    private double _fontSize;
    private bool _sizeDefined;
    private bool _bold;
    private bool _boldDefined;
    private bool _italic;
    private bool _italicDefined;
    private UnderlineStyle _underline;
    private bool _underlineDefined;
    private ColorChoice _fontColor;
    private bool _colorDefined;
    private bool _strikethroughValue;
    private bool _strikethroughDefined;

    /// <summary>
    /// Fills the name, style and size lists once here; only the underline list is refilled on each
    /// load. The style drop-down is sized to show every style at once.
    /// </summary>
    internal FontBinder(DialogHost host, Control control,
      Label nameLabel, Label sizeLabel, ListControl name, ListControl style, ListControl size,
      ListControl underlineStyle, ColorMenu color, CheckBox strikethrough, CheckBox superscript, CheckBox subscript)
      : base(host, control)
    {
      _nameLabel = nameLabel;
      _sizeLabel = sizeLabel;
      _name = name;
      _style = style;
      _size = size;
      _underlineStyle = underlineStyle;
      _color = color;
      _strikethrough = strikethrough;
      _superscript = superscript;
      _subscript = subscript;

      // Setup ListControls
      SpreadsheetUiHelpers.LoadItems(_name, SpreadsheetUiHelpers.FontNames);
      ConfigureDropDown(_name, 12);
      SpreadsheetUiHelpers.LoadItems(_style, SpreadsheetUiHelpers.FontStyles);
      ConfigureDropDown(_style, SpreadsheetUiHelpers.FontStyles.Count);
      SpreadsheetUiHelpers.LoadItems(_size, SpreadsheetUiHelpers.FontSizes);
      ConfigureDropDown(_size, 8);
      ConfigureDropDown(_underlineStyle, 8);

      _color.SetNoneVisible(false);

      // Setup event handlers
      _name.SelectedValueChanged += new EventHandler(ListControl_SelectedValueChanged);
      _style.SelectedValueChanged += new EventHandler(ListControl_SelectedValueChanged);
      _size.SelectedValueChanged += new EventHandler(ListControl_SelectedValueChanged);
      _underlineStyle.SelectedValueChanged += new EventHandler(ListControl_SelectedValueChanged);
      _color.AddChoiceChanged(new EventHandler(ColorPicker_ColorApplied));
      _strikethrough.CheckStateChanged += new EventHandler(CheckBox_CheckStateChanged);
      _superscript.CheckStateChanged += new EventHandler(CheckBox_CheckStateChanged);
      _subscript.CheckStateChanged += new EventHandler(CheckBox_CheckStateChanged);
    }

    /// <summary>
    /// The name and size controls and their labels follow CanSetName and CanSetSize only while the
    /// group is enabled. When the group is disabled they keep whatever state they had.
    /// </summary>
    internal override void UpdateControlState()
    {
      if (GetControl() != null)
      {
        GetControl().Enabled = _source.IsEnabled();

        if (GetControl().Enabled)
        {
          _nameLabel.Enabled = _source.CanSetName();
          _name.Enabled = _source.CanSetName();
          _sizeLabel.Enabled = _source.CanSetSize();
          _size.Enabled = _source.CanSetSize();
        }
      }
    }

    /// <summary>
    /// The color menu is initialized with the current workbook adapter before the values are
    /// loaded.
    /// </summary>
    internal void SetSource(FontEditorBase source)
    {
      _source = source;
      _color.Initialize(GetWorkbookAdapter(), true);
      Apply();
    }

    /// <summary>
    /// Refills the underline list, then gathers the font values, treating name and size as
    /// undefined when the source cannot set them. It updates the controls only when a value, a
    /// defined flag or a failed command calls for it.
    /// </summary>
    internal override void LoadFromSource()
    {
      // Load underline styles
      UnderlineStyle[] styles = _source.GetUnderlineStyles();
      SpreadsheetUiHelpers.FillList(_underlineStyle, SpreadsheetUiHelpers.GetEnumDetails(styles));

      string name;
      bool definedName;
      double size;
      bool definedSize;
      bool bold;
      bool boldDefined;
      bool italic;
      bool italicDefined;
      UnderlineStyle underline;
      bool underlineDefined;
      ColorChoice color;
      bool colorDefined;
      bool strikethrough;
      bool strikethroughDefined;
      if (_source.HasData())
      {
        IFont font = _source.GetFont();
        // The color choice comes from this FontItem view of the font; the other properties come
        // through IFont.
        FontItem fontItem = font as FontItem;
        if (_source.CanSetName())
        {
          name = font.Name;
          definedName = font.NameDefined;
        }
        else
        {
          name = null;
          definedName = false;
        }

        if (_source.CanSetSize())
        {
          size = font.Size;
          definedSize = font.SizeDefined;
        }
        else
        {
          size = 0;
          definedSize = false;
        }

        bold = font.Bold;
        boldDefined = font.BoldDefined;
        italic = font.Italic;
        italicDefined = font.ItalicDefined;
        underline = font.Underline;
        underlineDefined = font.UnderlineDefined;
        color = fontItem.GetColorChoice();
        colorDefined = font.ColorDefined;
        strikethrough = font.Strikethrough;
        strikethroughDefined = font.StrikethroughDefined;
      }
      else
      {
        name = "Calibri";
        definedName = true;
        size = 10;
        definedSize = true;
        bold = false;
        boldDefined = true;
        italic = false;
        italicDefined = true;
        underline = UnderlineStyle.None;
        underlineDefined = true;
        color = ColorChoice.Automatic;
        colorDefined = true;
        strikethrough = false;
        strikethroughDefined = true;
      }

      // Update if the underlying values changed
      if
      (
        IsCommandFailed()
          || name != _fontName
          || definedName != _nameDefined
          || size != _fontSize
          || definedSize != _sizeDefined
          || bold != _bold
          || boldDefined != _boldDefined
          || italic != _italic
          || italicDefined != _italicDefined
          || underline != _underline
          || underlineDefined != _underlineDefined
          || ColorChoice.AreDifferent(color, _fontColor)
          || colorDefined != _colorDefined
          || strikethrough != _strikethroughValue
          || strikethroughDefined != _strikethroughDefined
      )
      {
        // Store local state
        _fontName = name;
        _nameDefined = definedName;
        _fontSize = size;
        _sizeDefined = definedSize;
        _bold = bold;
        _boldDefined = boldDefined;
        _italic = italic;
        _italicDefined = italicDefined;
        _underline = underline;
        _underlineDefined = underlineDefined;
        _fontColor = color;
        _colorDefined = colorDefined;
        _strikethroughValue = strikethrough;
        _strikethroughDefined = strikethroughDefined;

        // Control font values.
        SpreadsheetUiHelpers.SelectText(_name, name, definedName);
        // The size is turned into list text with ToString, so a size of 11 selects the entry "11".
        SpreadsheetUiHelpers.SelectText(_size, size.ToString(), definedSize);
        // Bold and italic share one list, so the style counts as defined only when both are
        // defined.
        SpreadsheetUiHelpers.SelectText(_style, SpreadsheetUiHelpers.GetFontStyleText(bold, italic), boldDefined & italicDefined);
        SpreadsheetUiHelpers.SelectText(_underlineStyle, SpreadsheetUiHelpers.GetText(underline), underlineDefined);
        if (colorDefined)
          _color.SetChoice(color);
        else
          _color.ClearChoice();
        SpreadsheetUiHelpers.SetCheckBox(_strikethrough, strikethrough, strikethroughDefined, true);
      }
    }

    /// <summary>
    /// Like AlignmentBinder, this builds one command and sets only the property that belongs to the
    /// sender.
    /// </summary>
    internal override void SaveToSource(object sender)
    {
      if (_source.HasData())
      {
        Command command;
        FontEditor editor;
        _source.CreateCommand(out command, out editor);

        if (sender == _name)
          editor.SetName(_name.Text);
        else if (sender == _style)
        {
          bool bold;
          bool italic;
          SpreadsheetUiHelpers.ParseFontStyle(_style.Text, out bold, out italic);
          editor.SetBold(bold);
          editor.SetItalic(italic);
        }
        else if (sender == _size)
        {
          double size;
          // Text that does not parse as a number sets no size, but the command is still executed.
          if (Double.TryParse(_size.Text, out size))
            editor.SetSize(size);
        }
        else if (sender == _underlineStyle)
          editor.SetUnderline(SpreadsheetUiHelpers.ParseUnderlineStyle(_underlineStyle.Text));
        else if (sender == _color)
          editor.SetColor(_color.Choice());
        else if (sender == _strikethrough)
          editor.SetStrikethrough(_strikethrough.Checked);

        if (!ExecuteCommand(command))
          Apply();
      }
    }

    private void ListControl_SelectedValueChanged(object sender, EventArgs e)
    {
      OnValueChanged(sender);
    }

    private void ColorPicker_ColorApplied(object sender, EventArgs e)
    {
      OnValueChanged(sender);
    }

    private void CheckBox_CheckStateChanged(object sender, EventArgs e)
    {
      OnValueChanged(sender);
    }

    /// <summary>
    /// The name drop-down is widened against the full font name list; every other drop-down uses
    /// the base behavior.
    /// </summary>
    internal override void OnDropDown(object sender, EventArgs e)
    {
      if (sender == _name)
      {
        SpreadsheetUiHelpers.AdjustDropDownWidth(_name as ComboBox, SpreadsheetUiHelpers.FontNames, 320);
        return;
      }
      base.OnDropDown(sender, e);
    }
  }

  /// <summary>
  /// Binds a fill color picker, a pattern color picker and a pattern selector to a FillSource. It
  /// also keeps the pattern preview's colors in step with the pickers.
  /// </summary>
  internal class FillBinder : ControlBinder2
  {
    private FillSource _source;
    private ColorBinder _fillColor;
    private ColorBinder _patternColor;
    private PatternBinder _patterns;
    /// <summary>
    /// Record which interior parts are defined. They are loaded from the source, turned on when the
    /// user edits that part, and tell SaveToSource which parts to write.
    /// </summary>
    private bool _interiorColorApplied;
    private bool _patternColorApplied;
    private bool _patternApplied;

    /// <summary>
    /// showNone decides whether the fill picker offers None; the pattern color picker never does.
    /// </summary>
    internal FillBinder(DialogHost host, Control control, ColorBinder fillColor,
      ColorBinder patternColor, PatternBinder patterns, bool showNone)
      : base(host, control)
    {
      _fillColor = fillColor;
      _fillColor.SetNoneVisible(showNone);
      _patternColor = patternColor;
      _patterns = patterns;
      _patternColor.SetNoneVisible(false);
      _fillColor.AddColorChanged(new EventHandler(Editor_Changed));
      _patternColor.AddColorChanged(new EventHandler(Editor_Changed));
      _patterns.AddSelectionChanged(new EventHandler(Editor_Changed));
    }

    internal override void UpdateControlState()
    {
      if (GetControl() != null)
        GetControl().Enabled = _source.IsEnabled();
    }

    /// <summary>
    /// The pickers and pattern selector are given the workbook and worksheet before Apply, so the
    /// load can resolve colors against them.
    /// </summary>
    internal void SetSource(FillSource source)
    {
      _source = source;
      _fillColor.Initialize(GetWorkbookAdapter(), false);
      _patternColor.Initialize(GetWorkbookAdapter(), true);
      _patterns.SetWorksheet(GetWorksheet());
      Apply();
    }

    /// <summary>
    /// No cache is kept here; every load rewrites all three editors and the preview.
    /// </summary>
    internal override void LoadFromSource()
    {
      ColorChoice interiorColor, patternColor;
      Pattern pattern;

      if (_source.HasData())
      {
        IInterior interior = _source.GetInterior();
        _interiorColorApplied = interior.ColorDefined;
        _patternColorApplied = interior.PatternColorDefined;
        _patternApplied = interior.PatternDefined;
        interiorColor = ((InteriorItem)interior).GetColorChoice();
        patternColor = ((InteriorItem)interior).GetPatternColorChoice();
        pattern = interior.Pattern;
      }
      else
      {
        _interiorColorApplied = _patternColorApplied = _patternApplied = false;
        interiorColor = patternColor = ColorChoice.None;
        pattern = Pattern.None;
      }

      // A defined pattern of None makes the fill show as None whatever interior color is stored.
      if (_patternApplied && pattern == Pattern.None)
        interiorColor = ColorChoice.None;

      // Update the control.
      if (_interiorColorApplied)
        _fillColor.SetColor(interiorColor);
      else
        _fillColor.ClearColor();

      if (_patternColorApplied)
      {
        // An empty pattern color is shown as Automatic.
        if (patternColor.IsEmpty())
          patternColor = ColorChoice.Automatic;
        _patternColor.SetColor(patternColor);
      }
      else
        _patternColor.ClearColor();

      if (_patternApplied)
        _patterns.SetPattern(pattern);
      else
        _patterns.ClearSelection();

      UpdateColorEditorBackColors();
    }

    /// <summary>
    /// Marks the edited part as applied and adjusts related parts so the interior stays consistent,
    /// then writes only the applied parts.
    /// </summary>
    internal override void SaveToSource(object sender)
    {
      if (_source.HasData())
      {
        ColorChoice interiorColor = _fillColor.GetColor();
        ColorChoice patternColor = _patternColor.GetColor();
        Pattern pattern = _patterns.GetPattern();

        if (sender == _fillColor)
        {
          _interiorColorApplied = true;
          // Choosing an empty fill clears the interior: the pattern is set to None and the color
          // to Automatic. Choosing a real color while the defined pattern is None switches the
          // pattern to Solid so the color shows.
          if (interiorColor.IsEmpty())
          {
            _patternApplied = true;
            pattern = Pattern.None;
            interiorColor = ColorChoice.Automatic;
          }
          else if (_patternApplied && pattern == Pattern.None)
            pattern = Pattern.Solid;
        }
        else if (sender == _patternColor)
          _patternColorApplied = true;
        else if (sender == _patterns)
        {
          _patternApplied = true;
          // Choosing a pattern while the defined fill is empty turns the fill color into
          // Automatic.
          if (_interiorColorApplied && interiorColor.IsEmpty())
            interiorColor = ColorChoice.Automatic;
        }

        Command command;
        CommandBuilder builder;
        _source.CreateCommand(out command, out builder);
        if (_interiorColorApplied)
          builder.SetColor(interiorColor);
        if (_patternColorApplied)
          builder.SetPatternColor(patternColor);
        if (_patternApplied)
          builder.SetPattern(pattern);

        if (!ExecuteCommand(command))
          Apply();
      }
    }

    private void Editor_Changed(object sender, EventArgs e)
    {
      OnValueChanged(sender);
    }

    /// <summary>
    /// Resolves the preview colors from the pickers, with default fallbacks for empty or
    /// transparent colors, and without a workbook the defaults are always used. When the pattern
    /// binder has a fill setter, that setter receives the colors and the pattern-defined flag;
    /// otherwise the pattern binder itself gets the colors.
    /// </summary>
    private void UpdateColorEditorBackColors()
    {
      Color backColor = GetWorkbook() == null ?
        Colors.Transparent : _fillColor.GetColor().ToDisplayColor(GetWorkbookAdapter(), false);
      if (backColor.IsEmptyOrTransparent)
        backColor = DefaultColors.FillBack;

      Color foreColor = GetWorkbook() == null ?
        Colors.Transparent : _patternColor.GetColor().ToDisplayColor(GetWorkbookAdapter(), true);
      if (foreColor.IsEmptyOrTransparent)
        foreColor = DefaultColors.PatternFore;

      if (_patterns.HasFillSetter())
      {
        FillColorSetter setter = (FillColorSetter)_patterns.GetFillSetter();
        setter.SetBackColor(backColor);
        setter.SetForeColor(foreColor);
        setter.SetPatternDefined(_patternApplied);
        return;
      }
      _patterns.SetBackColor(backColor);
      _patterns.SetForeColor(foreColor);
    }
  }

  /// <summary>
  /// Binds a category list, a format list, a format code text box and a linked-to-source check box
  /// to a FormatNumberSource. The category list filters the known format codes, and the code is
  /// validated against the workbook's format list.
  /// </summary>
  internal class NumberFormatBinder : ControlBinder2
  {
    private FormatNumberSource _source;
    private ListControl _category;
    private ListControl _format;
    private TextBox _code;
    private CheckBox _linkedToSource;
    private ControlBinder _codeValidator;
    /// <summary>
    /// The number of format slots scanned last time; RefreshFormats rebuilds the category matches
    /// only when this changes.
    /// </summary>
    private int _formatCount;
    private bool _linked;
    private bool _definedNumberFormat;
    private List<FormatItem> _items;
    /// <summary>
    /// Starts as an empty string, so the first load with any non-empty format code counts as a
    /// change.
    /// </summary>
    private string _formatCode = string.Empty;

    /// <summary>
    /// GetItems also assigns _items, which ConfigureDropDown needs, so it has to run first. Both
    /// lists are bound and reset before their SelectedValueChanged handlers are attached, so that
    /// setup never reaches the handler.
    /// </summary>
    internal NumberFormatBinder(DialogHost host, Control control, ErrorProvider errorProvider,
      ListControl category, ListControl format, TextBox code, CheckBox linkedToSource)
      : base(host, control, errorProvider)
    {
      _category = category;
      _category.DataSource = GetItems();
      _category.DisplayMember = "Text";
      ConfigureDropDown(_category, _items.Count);

      _format = format;
      ConfigureDropDown(_format, 12);
      ResetSelection();

      _category.SelectedValueChanged += new EventHandler(ListControl_SelectedValueChanged);
      _format.SelectedValueChanged += new EventHandler(ListControl_SelectedValueChanged);

      _code = code;
      _linkedToSource = linkedToSource;
      _linkedToSource.CheckStateChanged += new EventHandler(CheckBox_CheckStateChanged);
      // The code box gets its own child binder, which marks the code as required and places the
      // error icon at the middle left.
      _codeValidator = CreateValueBinder(_code, true);
      _codeValidator.SetRequired(true);
      _codeValidator.SetIconAlignment(ErrorIconAlignment.MiddleLeft);
    }

    internal override void UpdateControlState()
    {
      if (GetControl() != null)
        GetControl().Enabled = _source.IsEnabled();
    }

    internal void SetSource(FormatNumberSource source)
    {
      _source = source;
      Apply();
    }

    /// <summary>
    /// Reloads only when the code, the linked flag or the defined flag changes. Unlike the other
    /// binders, a failed command does not force a reload here.
    /// </summary>
    internal override void LoadFromSource()
    {
      string format;
      bool linked, definedNumberFormat;

      if (_source.HasData())
      {
        _source.GetFormat(out format, out linked, out definedNumberFormat);
      }
      else
      {
        format = "General";
        linked = true;
        definedNumberFormat = true;
      }

      if (format != _formatCode ||
           linked != _linked ||
           definedNumberFormat != _definedNumberFormat
         )
      {
        _formatCode = format;
        _linked = linked;
        _definedNumberFormat = definedNumberFormat;

        // The category matches must be current before SelectCategory and UpdateFormats read them.
        RefreshFormats();
        if (definedNumberFormat)
        {
          SetCode(format);
          SelectCategory();
        }
        else
        {
          // With an undefined format the code box is cleared and neither list keeps a selection.
          SetCode(null);
          ResetSelection();
        }

        SpreadsheetUiHelpers.SetCheckBox(_linkedToSource, linked, definedNumberFormat, true);
      }
    }

    /// <summary>
    /// The check box writes the linked flag; a format pick or a code edit writes the code box text.
    /// Category changes never reach here.
    /// </summary>
    internal override void SaveToSource(object sender)
    {
      if (_source.HasData())
      {
        Command command;
        FormatNumberEditor editor;
        _source.CreateCommand(out command, out editor);

        if (sender == _linkedToSource)
          editor.SetLinkedToSource(_linkedToSource.Checked);
        else if (sender == _format || sender == _code)
          editor.SetFormat(GetCode());

        if (!ExecuteCommand(command))
          Apply();
      }
    }

    /// <summary>
    /// With no workbook format list every code is accepted; otherwise the list judges the current
    /// code text.
    /// </summary>
    internal override bool Validate(object sender)
    {
      FormatList formatList = GetFormatList();
      return formatList == null || formatList.IsValid(GetCode());
    }

    private void CheckBox_CheckStateChanged(object sender, EventArgs e)
    {
      OnValueChanged(sender);
    }

    /// <summary>
    /// Ignored during Apply. A category change only refills the format list without any command,
    /// while a format pick copies its text into the code box and then saves it.
    /// </summary>
    private void ListControl_SelectedValueChanged(object sender, EventArgs e)
    {
      if (!IsApplying())
      {
        if (sender == _category)
        {
          UpdateFormats();
          return;
        }
        if (sender == _format)
        {
          SetCode(_format.Text);
          OnValueChanged(sender);
        }
      }
    }

    #region Private Functions

    /// <summary>
    /// Rebuilds every category's list of matching codes from the workbook's formats. The count is 0
    /// without a format list and otherwise at least 164: a GetCount of 170 scans 170 slots, and one
    /// of 100 scans 164. Null slots and empty codes are skipped.
    /// </summary>
    private void RefreshFormats()
    {
      FormatList formatList = GetFormatList();
      int count = formatList == null ? 0 : Math.Max(164, formatList.GetCount());
      if (count != _formatCount)
      {
        _formatCount = count;

        for (int i = 0; i < _items.Count; i++)
          _items[i].ClearMatches();

        for (int v = 0; v < count; v++)
        {
          FormatCollection formatInfo = formatList.GetFormat(v);
          if (formatInfo != null)
          {
            FormatCategory category = formatInfo.GetCategory();
            string code = formatInfo.GetCode(false);
            if (code != null && code.Length > 0)
            {
              for (int i = 0; i < _items.Count; i++)
                _items[i].AddIfMatches(code, category);
            }
          }
        }
      }
    }

    private FormatList GetFormatList()
    {
      GradientModel workbook = GetWorkbookAdapter();
      if (workbook != null)
        return workbook.GetFormats();

      return null;
    }

    /// <summary>
    /// An index of -1 leaves both lists with no selection.
    /// </summary>
    private void ResetSelection()
    {
      _category.SelectedIndex = -1;
      _format.SelectedIndex = -1;
    }

    /// <summary>
    /// Runs during loads and during typed edits, but not for other saves, so picking from the
    /// format list keeps the current category. The current category is kept if it contains the
    /// code. Otherwise the first later category that contains it is chosen, skipping index 0, which
    /// holds every code. If none contains it, the index is -1 and the format list is emptied.
    /// </summary>
    private void SelectCategory()
    {
      if (!IsChanging() || IsUserEditing())
      {
        int index = -1;
        FormatItem item = GetSelectedItem();
        if (item != null && item.ContainsFormat(GetCode()))
          index = GetSelectedIndex();
        else
        {
          for (int i = 0; i < _items.Count; i++)
          {
            if (i > 0 && _items[i].ContainsFormat(GetCode()))
            {
              index = i;
              break;
            }
          }
        }
        _category.SelectedIndex = index;
        UpdateFormats();
      }
    }

    private FormatItem GetSelectedItem()
    {
      return (FormatItem)_category.SelectedValue;
    }

    private int GetSelectedIndex()
    {
      return _category.SelectedIndex;
    }

    /// <summary>
    /// Returns null when no category is selected; UpdateFormats then leaves the format list empty.
    /// </summary>
    private List<string> GetFormats()
    {
      if (GetSelectedItem() == null)
        return null;

      return GetSelectedItem().GetMatches();
    }

    /// <summary>
    /// Only a ListBox is refilled; a format list of any other kind keeps its items. Setting Text to
    /// the current code lets the list select the matching entry.
    /// </summary>
    private void UpdateFormats()
    {
      List<string> list = GetFormats();
      ListBox listBox = _format as ListBox;
      if (listBox != null)
      {
        listBox.BeginUpdate();
        listBox.Items.Clear();
        if (list != null)
        {
          listBox.Items.AddRange(list.ToArray());
          listBox.Text = GetCode();
        }
        listBox.EndUpdate();
      }
    }

    private string GetCode()
    {
      return _code.Text;
    }

    /// <summary>
    /// The error icon is refreshed right after the code text changes, so it matches the new code.
    /// </summary>
    private void SetCode(string code)
    {
      _code.Text = code;
      _codeValidator.UpdateErrorProvider();
    }

    /// <summary>
    /// Builds the ten fixed categories, with All at index 0, and stores them in _items for the
    /// binder's other methods.
    /// </summary>
    private List<FormatItem> GetItems()
    {
      _items = new List<FormatItem>(10);
      _items.Add(new FormatItem("All", FormatCategory.All));
      _items.Add(new FormatItem("General", FormatCategory.General));
      _items.Add(new FormatItem("Number", FormatCategory.Number));
      _items.Add(new FormatItem("Currency", FormatCategory.Currency));
      _items.Add(new FormatItem("Date", FormatCategory.Date));
      _items.Add(new FormatItem("Time", FormatCategory.Time));
      _items.Add(new FormatItem("Percentage", FormatCategory.Percentage));
      _items.Add(new FormatItem("Fraction", FormatCategory.Fraction));
      _items.Add(new FormatItem("Scientific", FormatCategory.Scientific));
      _items.Add(new FormatItem("Text", FormatCategory.Text));
      return _items;
    }
    #endregion

    /// <summary>
    /// A category entry that collects the format codes belonging to it. All accepts every code,
    /// Number accepts only codes whose category equals Number exactly, and every other entry
    /// accepts any category sharing a flag bit with its own value.
    /// </summary>
    private class FormatItem : RENNOTIA.Windows.Forms.EnumDetail<FormatCategory>
    {
      private List<string> _list;

      internal FormatItem(string text, FormatCategory value)
        : base(text, value)
      {
        _list = new List<string>();
      }

      internal void AddIfMatches(string format, FormatCategory category)
      {
        bool add;
        // Number uses equality instead of a bit test, so a code whose category combines Number
        // with other flags does not appear under Number.
        if (Value == FormatCategory.All)
          add = true;
        else if (Value == FormatCategory.Number)
          add = (category == Value);
        else
          add = (category & Value) != 0;

        if (add)
          GetMatches().Add(format);
      }

      internal void ClearMatches()
      {
        GetMatches().Clear();
      }

      internal bool ContainsFormat(string value)
      {
        return GetMatches().Contains(value);
      }

      internal List<string> GetMatches()
      {
        return _list;
      }
    }
  }
}
