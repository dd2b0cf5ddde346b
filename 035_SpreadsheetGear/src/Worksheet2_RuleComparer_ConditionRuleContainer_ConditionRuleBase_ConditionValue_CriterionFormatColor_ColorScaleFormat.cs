/*
 * Evaluates, edits and serializes color-scale conditional formats. ConditionValue turns one
 * threshold into a number for a given cell, using the rule's lower and upper bounds, a percent or
 * percentile of them, a fixed number or a compiled formula. It also reads and writes that
 * threshold as a "cfvo" element in both the base and the "x14" extension form.
 * CriterionFormatColor holds each criterion's color, either its own or one read through a shared
 * source. ColorScaleFormat keeps two or three such criteria, built only when first needed, and in
 * Evaluate brackets the cell's value between resolved thresholds to blend an RGB color. Setters
 * start with a sheet-side edit call and, when state actually changes, mark the owning rule dirty.
 */
using System;
using System.Globalization;

using SpreadsheetGear;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>{
    internal partial class RuleComparer : System.Collections.Generic.IComparer<Worksheet2.RuleComparer.ConditionRuleContainer>{
        internal partial class ConditionRuleContainer{
            internal abstract partial class ConditionRuleBase{
                internal abstract partial class ConditionValue{
            /// <summary>
            /// Resolves this threshold to a number for the cell at row/column. The rule supplies
            /// the bounds, and value is the cell's own number. It returns false only when a range
            /// or formula evaluation fails, and the caller then gives up coloring. Example for
            /// Percent: low 10, high 30 and percent 25 give 10 + 25 * 20 / 100 = 15.
            /// </summary>
            internal bool TryEvaluate(
                Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase rule,
                int row,
                int column,
                double value,
                out double result
            ){
                // Preset to the cell's value, so a Percent threshold over a rule whose bounds are
                // equal resolves to the cell's own value.
                result =
                    value;

                switch(ValueType2()){
                    // Clamps the minimum so that it is at most zero. A lower bound of 5 gives 0,
                    // and a lower bound of -3 stays -3.
                    case ConditionValueTypes.AutomaticMin:
                        result =
                            Math.Min(
                                rule.LowerBound(),
                                0d
                            );

                        break;

                    // Mirrors AutomaticMin, keeping the maximum at least zero. An upper bound of
                    // -4 gives 0, and 12 stays 12.
                    case ConditionValueTypes.AutomaticMax:
                        result =
                            Math.Max(
                                rule.UpperBound(),
                                0d
                            );

                        break;

                    // LowestValue and HighestValue take the rule's bounds unchanged, with no zero
                    // clamp.
                    case ConditionValueTypes.LowestValue:
                        result =
                            rule.LowerBound();

                        break;

                    case ConditionValueTypes.HighestValue:
                        result =
                            rule.UpperBound();

                        break;

                    // Percent scales the stored or computed percent, on a 0 to 100 scale, between
                    // the rule's lower and upper bound.
                    case ConditionValueTypes.Percent:
                    {
                        var low =
                            rule.LowerBound();

                        var high =
                            rule.UpperBound();

                        // When all values share one bound there is no span to scale. The percent
                        // is then not evaluated, and result stays the cell's value.
                        if(low != high){
                            double percent;

                            if(
                                !TryEvaluateRange(
                                    row,
                                    column,
                                    out percent
                                )
                            )
                                return
                                    false;

                            // Linear position between the bounds. With low -20, high 80 and
                            // percent 50 the result is -20 + 50 * 100 / 100 = 30.
                            result =
                                low + percent * (high - low) / 100d;
                        }

                        break;
                    }

                    case ConditionValueTypes.Percentile:
                    {
                        // Percentile works on the rule's value set rather than on its bounds. The
                        // percentile is evaluated after the set is fetched.
                        var values =
                            rule.GetValues(
                                true
                            );

                        double percentile;

                        if(
                            !TryEvaluateRange(
                                row,
                                column,
                                out percentile
                            )
                        )
                            return
                                false;

                        // The percentile is given to the Statistics helper as a fraction, so 90
                        // becomes 0.9, together with the values taken from the set.
                        result =
                            Statistics.ᜁ(
                                values.ᜍ(),
                                0,
                                values.ᜌ(),
                                percentile / 100d
                            );

                        break;
                    }

                    // Number, Formula and any other type use the stored threshold or the formula
                    // result directly as the cutoff.
                    default:
                        if(
                            !TryEvaluateRange(
                                row,
                                column,
                                out result
                            )
                        )
                            return
                                false;

                        break;
                }

                return
                    true;
            }

            /// <summary>
            /// Yields the raw stored number, or the formula result at row/column when a formula is
            /// attached. Percent and Percentile read their percent through this method, and other
            /// types read their cutoff through it. It returns false when the formula result is of a
            /// kind it does not accept.
            /// </summary>
            internal bool TryEvaluateRange(
                int row,
                int column,
                out double result
            ){
                // Without a formula the stored thresholdValue is the answer, and the method
                // returns true.
                result =
                    thresholdValue;

                if(HasCell()){
                    var sheet =
                        GetSheet();

                    var context =
                        sheet.fgv();

                    var state =
                        context.gpq();

                    // The formula held in formulaRef is evaluated against this sheet at the cell's
                    // own row and column, so relative references follow the cell being colored.
                    var options =
                        context.ᜀ(
                            sheet,
                            formulaRef.ᜀ(),
                            row,
                            column,
                            true
                        );

                    var kind =
                        options.ftn();

                    // Only the default match kind and Calc.MatchKind.ᜁ are read as a number. Any
                    // other kind returns false, which stops Evaluate from coloring that cell.
                    if(
                        kind == default(Calc.MatchKind) ||
                        kind == Calc.MatchKind.ᜁ
                    )
                        result =
                            options.ᜐ(
                                ref state.ᜀ
                            );
                    else
                        return
                            false;
                }

                return
                    true;
            }

            /// <summary>
            /// Drops the attached formula by storing null through the sheet's fgv() context. Unlike
            /// SetCell it skips the reference check and the range epx() call.
            /// ColorScaleFormat.ReleaseCriteria calls it for each criterion before the list is
            /// discarded.
            /// </summary>
            internal virtual void ClearCell(){
                formulaRef.ᜀ(
                    GetSheet().fgv(),
                    (Calc.EvalResult)null
                );
            }

            /// <summary>
            /// Reads the attributes of a base "cfvo" element. The value arrives as the "val"
            /// attribute, which may hold a number or formula text. Attributes it does not know are
            /// passed to r.ᜑ().
            /// </summary>
            internal virtual void ReadFromXml(IXmlReader r){
                r.ᜀ(
                    new ReaderCallback(
                        () =>
                        {
                            switch(r.byl()){
                                case "type":
                                    ReadType(
                                        r
                                    );

                                    return;

                                // The "gte" attribute lands in isEnabled, which GetOperator
                                // reports as GreaterEqual when true and Greater when false.
                                case "gte":
                                    isEnabled =
                                        r.bys();

                                    return;

                                // The attribute text goes through ReadValueAttribute. That method
                                // decides between a stored number and a compiled formula.
                                case "val":
                                    ReadValueAttribute(
                                        r,
                                        r.cmv()
                                    );

                                    return;

                                default:
                                    r.ᜑ();

                                    return;
                            }
                        }
                    )
                );
            }

            /// <summary>
            /// Reads the "x14" form of the threshold. Type and gte come from attributes, but the
            /// value comes from a child element instead of a "val" attribute.
            /// </summary>
            internal virtual void ReadExtensionXml(IXmlReader r){
                r.ᜀ(
                    new ReaderCallback(
                        () =>
                        {
                            switch(r.byl()){
                                case "type":
                                    ReadType(
                                        r
                                    );

                                    return;

                                case "gte":
                                    isEnabled =
                                        r.bys();

                                    return;

                                default:
                                    r.ᜑ();

                                    return;
                            }
                        }
                    )
                );

                // Child elements named by XmlNames.ckz are visited next, and only one for which
                // r.bym() returns "f" supplies the value text.
                r.ᜀ(
                    new string[]{
                        XmlNames.ckz
                    },
                    new ReaderCallback(
                        () =>
                        {
                            if(r.bym() == "f"){
                                ReadValueAttribute(
                                    r,
                                    r.cmp()
                                );

                                return;
                            }

                            r.ᜑ();
                        }
                    )
                );
            }

            /// <summary>
            /// Maps the type attribute text to ConditionValueTypes. Text it does not recognize
            /// leaves valueType unchanged and is passed to r.ᜑ().
            /// </summary>
            private void ReadType(IXmlReader r){
                switch(r.byz()){
                    // "autoMin" and "autoMax" appear only in the extension form. The base form
                    // writes those types as "min" and "max", which read back as LowestValue and
                    // HighestValue.
                    case "autoMin":
                        valueType =
                            ConditionValueTypes.AutomaticMin;

                        return;

                    case "autoMax":
                        valueType =
                            ConditionValueTypes.AutomaticMax;

                        return;

                    case "min":
                        valueType =
                            ConditionValueTypes.LowestValue;

                        return;

                    case "max":
                        valueType =
                            ConditionValueTypes.HighestValue;

                        return;

                    case "num":
                        valueType =
                            ConditionValueTypes.Number;

                        return;

                    case "percent":
                        valueType =
                            ConditionValueTypes.Percent;

                        return;

                    case "formula":
                        valueType =
                            ConditionValueTypes.Formula;

                        return;

                    case "percentile":
                        valueType =
                            ConditionValueTypes.Percentile;

                        return;

                    default:
                        r.ᜑ();

                        return;
                }
            }

            /// <summary>
            /// Keeps the text as a plain number when r.ᜁ succeeds, and otherwise compiles it as a
            /// formula. In the number case any existing formula is left in place. In the formula
            /// case strict mode is used with the map from r.ᜆ().
            /// </summary>
            private void ReadValueAttribute(
                IXmlReader r,
                string text
            ){
                double value;

                if(
                    r.ᜁ(
                        text,
                        out value
                    )
                ){
                    thresholdValue =
                        value;

                    return;
                }

                // Strict compilation is used only here, on file input. The setter path in SetValue
                // passes false.
                ApplyFormula(
                    text,
                    true,
                    r.ᜆ()
                );
            }

            /// <summary>
            /// Writes the base "cfvo" element. Automatic types are reduced to min and max, a value
            /// is written only for non-automatic types, and gte is written only when it is false,
            /// so a &gt;= threshold carries no gte attribute.
            /// </summary>
            internal virtual void WriteXml(XmlWriter w){
                w.ᜁ(
                    "cfvo"
                );

                WriteType(
                    w,
                    false
                );

                // The four automatic types take their number from the rule's bounds, so they have
                // no value to write.
                if(!IsAutomatic()){
                    // An attached formula wins over the stored number. It is rendered with formula
                    // syntax through GetCell(true).
                    if(HasCell()){
                        var text =
                            GetCell(
                                true
                            );

                        w.ᜁ(
                            "val",
                            ref text
                        );
                    }
                    else
                        w.ᜂ(
                            "val",
                            thresholdValue
                        );
                }

                if(!isEnabled)
                    w.ᜀ(
                        "gte",
                        isEnabled
                    );

                w.ᜇ();
            }

            /// <summary>
            /// Writes the "x14" form of the threshold. AutomaticMin and AutomaticMax keep their own
            /// names here, and gte is written before the value.
            /// </summary>
            internal virtual void WriteExtensionXml(XmlWriter w){
                w.ᜄ(
                    "x14",
                    "cfvo"
                );

                WriteType(
                    w,
                    true
                );

                if(!isEnabled)
                    w.ᜀ(
                        "gte",
                        isEnabled
                    );

                if(!IsAutomatic()){
                    if(HasCell()){
                        var text =
                            GetCell(
                                true
                            );

                        // The formula text is written under the "xm" prefix with the name "f".
                        w.ᜀ(
                            "xm",
                            "f",
                            ref text
                        );
                    }
                    else
                        w.ᜂ(
                            "xm",
                            "f",
                            thresholdValue.ToString(
                                CultureInfo.InvariantCulture
                            )
                        );
                }

                w.ᜇ();
            }

            /// <summary>
            /// Chooses the type text. extended is false for the base element and true for the "x14"
            /// element, and it changes only the two AutomaticMin and AutomaticMax names.
            /// </summary>
            private void WriteType(
                XmlWriter w,
                bool extended
            ){
                string name;

                switch(valueType){
                    case ConditionValueTypes.AutomaticMin:
                        name =
                            extended ?
                                "autoMin" :
                                "min";

                        break;

                    case ConditionValueTypes.AutomaticMax:
                        name =
                            extended ?
                                "autoMax" :
                                "max";

                        break;

                    case ConditionValueTypes.LowestValue:
                        name = "min";

                        break;

                    case ConditionValueTypes.HighestValue:
                        name = "max";

                        break;

                    case ConditionValueTypes.Number:
                        name = "num";

                        break;

                    case ConditionValueTypes.Percent:
                        name = "percent";

                        break;

                    case ConditionValueTypes.Formula:
                        name = "formula";

                        break;

                    // The default branch covers Percentile and any value not listed above, so
                    // anything unmatched is written as "percentile".
                    default:
                        name = "percentile";

                        break;
                }

                w.ᜁ(
                    "type",
                    name
                );
            }

            /// <summary>
            /// isEnabled true means the threshold includes equal values (GreaterEqual), and false
            /// means strictly greater.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected FormatConditionOperator GetOperator(){
                if(!isEnabled)
                    return
                        FormatConditionOperator.Greater;

                return
                    FormatConditionOperator.GreaterEqual;
            }

            /// <summary>
            /// Only Greater and GreaterEqual are accepted, and any other operator throws
            /// ArgumentException. BeginEdit has already run when it throws, but isEnabled is
            /// untouched. The rule is marked dirty only when isEnabled actually flips.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected void SetOperator(FormatConditionOperator value){
                BeginEdit();

                bool enabled;

                switch(value){
                    case FormatConditionOperator.Greater:
                        enabled = false;

                        break;

                    case FormatConditionOperator.GreaterEqual:
                        enabled = true;

                        break;

                    default:
                        throw
                            new ArgumentException(
                                "Invalid operator."
                            );
                }

                if(isEnabled != enabled){
                    isEnabled =
                        enabled;

                    NotifyChanged();
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            protected ConditionValueTypes GetValueType(){
                return
                    valueType;
            }

            /// <summary>
            /// Changes the type after a per-subclass check. For color-scale criteria, LowestValue
            /// is valid only on the first criterion and HighestValue only on the last. Setting the
            /// current type again does nothing beyond BeginEdit.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected void SetValueType2(ConditionValueTypes value){
                BeginEdit();

                if(!IsValueTypeValid(value))
                    throw
                        new ArgumentException(
                            "Invalid condition value type."
                        );

                if(valueType != value){
                    valueType =
                        value;

                    // Automatic types drop any formula. A non-automatic type with no formula
                    // resets the threshold to that type's default, so a middle criterion switched
                    // to Percent gets 50. A formula that is already attached survives the switch.
                    if(IsAutomatic())
                        SetCell(
                            null
                        );
                    else if(!HasCell())
                        thresholdValue =
                            Value2();

                    // The range is invalidated after the type change, and then the rule is marked
                    // dirty.
                    Rule()
                        .Range()
                        .epx();

                    NotifyChanged();
                }
            }

            /// <summary>
            /// Returns the formula as display text when one is attached. Otherwise it returns the
            /// stored number boxed as a double.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected object GetValue(){
                BeginEdit();

                if(HasCell())
                    return
                        GetCell(
                            false
                        ).ToString();

                return
                    thresholdValue;
            }

            /// <summary>
            /// A string is compiled as a formula, and int, double or float are stored as a number.
            /// Any other type throws InvalidOperationException. Setting a number always removes an
            /// attached formula.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected void SetValue(object value){
                BeginEdit();

                var changed =
                    false;

                if(value is string){
                    var text =
                        (string)value;

                    // The old formula reference is kept so that a new compile can be detected by
                    // identity. Equal text compiled again still counts as a change if a new object
                    // results.
                    var previous =
                        formulaRef.ᜀ();

                    ApplyFormula(
                        text,
                        false,
                        null
                    );

                    if(
                        !object.ReferenceEquals(
                            previous,
                            formulaRef.ᜀ()
                        )
                    )
                        changed =
                            true;
                }
                else{
                    double number;

                    if(value is int)
                        number = (int)value;
                    else if(value is double)
                        number = (double)value;
                    else if(value is float)
                        number = (float)value;
                    else
                        throw
                            new InvalidOperationException(
                                "Invalid value type."
                            );

                    // Example: with threshold 50 and no formula, setting 50 changes nothing. With
                    // a formula attached, the same 50 still clears the formula and marks the rule
                    // dirty.
                    if(
                        thresholdValue != number ||
                        HasCell()
                    ){
                        thresholdValue =
                            number;

                        SetCell(
                            null
                        );

                        changed =
                            true;
                    }
                }

                if(changed)
                    NotifyChanged();
            }

            /// <summary>
            /// These four types derive their number from the rule's bounds rather than from a
            /// stored value or formula. That decides whether a value is written to XML and whether
            /// SetValueType2 drops the formula.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected bool IsAutomatic(){
                switch(valueType){
                    case ConditionValueTypes.LowestValue:
                    case ConditionValueTypes.HighestValue:
                    case ConditionValueTypes.AutomaticMin:
                    case ConditionValueTypes.AutomaticMax:
                        return
                            true;

                    default:
                        return
                            false;
                }
            }

            /// <summary>
            /// A criterion counts as formula-based exactly when formulaRef holds a non-null
            /// reference.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            private bool HasCell(){
                return
                    formulaRef.ᜀ() != null;
            }

            [System.Runtime.CompilerServices.SpecialName]
            private Worksheet2 GetSheet(){
                return
                    Rule()
                        .OwnerSheet();
            }

            /// <summary>
            /// Called first by SetOperator, SetValueType2, GetValue and SetValue. It invokes the
            /// owning sheet's ehy() before any state is read or changed.
            /// </summary>
            private void BeginEdit(){
                GetSheet()
                    .ehy();
            }

            /// <summary>
            /// Marks the owning rule dirty. Callers here invoke it only after a real change.
            /// </summary>
            private void NotifyChanged(){
                Rule()
                    .MarkDirty();
            }

            /// <summary>
            /// Renders the attached formula as text relative to row 0 and column 0.
            /// useFormulaSyntax is true for XML output and false for the GetValue text.
            /// </summary>
            private SparseMap GetCell(bool useFormulaSyntax){
                return
                    Rule()
                        .FormulaString(
                            formulaRef.ᜀ(),
                            0,
                            0,
                            useFormulaSyntax
                        );
            }

            /// <summary>
            /// Compiles formula text and attaches the result as this threshold's formula. strict is
            /// true only when the text comes from XML. When map is null the sheet's own map from
            /// eia() is used.
            /// </summary>
            private void ApplyFormula(
                string formula,
                bool strict,
                HeaderCodeMap map
            ){
                Calc.EvalResult result =
                    null;

                var sheet =
                    GetSheet();

                var context =
                    sheet.ᜦ();

                // The context's hti flag is forced to true while compiling, and the finally block
                // restores the saved value even if compiling or SetCell throws.
                var previous =
                    context.hti;

                context.hti =
                    true;

                try{
                    if(map == null)
                        map =
                            sheet.eia();

                    // Compiled through sheet.mergeAreas.ᜀ with FormatConditionType.IconSets and no
                    // operator, anchored at row 0 and column 0. That matches the row and column
                    // GetCell uses to render the formula back.
                    result =
                        sheet.mergeAreas.ᜀ(
                            FormatConditionType.IconSets,
                            FormatConditionOperator.None,
                            formula,
                            1,
                            0,
                            0,
                            strict,
                            false,
                            map
                        );

                    SetCell(
                        result
                    );
                }
                finally{
                    // Any produced result is passed to result.ឬ with the sheet's fgv() context,
                    // also on the exception path, after SetCell has stored it.
                    if(result != null)
                        result.ឬ(
                            sheet.fgv()
                        );

                    context.hti =
                        previous;
                }
            }

            /// <summary>
            /// Attaches a new formula reference or null. Nothing happens when the same reference is
            /// already held. Otherwise the range's epx() runs before the new reference is stored.
            /// </summary>
            private void SetCell(Calc.EvalResult value){
                if(
                    !object.ReferenceEquals(
                        formulaRef.ᜀ(),
                        value
                    )
                ){
                    Rule()
                        .Range()
                        .epx();

                    formulaRef.ᜀ(
                        GetSheet().fgv(),
                        value
                    );
                }
            }
                }

                /// <summary>
                /// The color of one color-scale criterion. It either owns a ColorValue or reads one
                /// through SharedSource, and while shared, every setter throws.
                /// </summary>
                internal class CriterionFormatColor : ICellFormat, IFormatColor{
            /// <summary>
            /// The rule element whose Rule() reaches the owning sheet and workbook used for
            /// conversions and edit calls.
            /// </summary>
            private Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase Owner;
            /// <summary>
            /// When non-null, all reads resolve through this object, and the own ColorValue field
            /// is not used for reads.
            /// </summary>
            private Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor SharedSource;
            /// <summary>
            /// The own color. It is used by reads only while SharedSource is null, but it is always
            /// the value compared, hashed, copied and written to XML.
            /// </summary>
            private ColorValue ColorValue;

            internal CriterionFormatColor(
                Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase owner,
                ColorValue color
            ){
                this.Owner = owner;
                this.ColorValue = color;
            }

            /// <summary>
            /// Builds a shared color. ColorValue is left at its default, and reads go to src until
            /// SetSharedSource(null) snapshots it.
            /// </summary>
            internal CriterionFormatColor(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase owner, Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor src){
                this.Owner = owner;
                this.SharedSource = src;
            }

            #region IFormatColor Members

            /// <summary>
            /// The getter converts the resolved color through the owning workbook. The setter
            /// stores ColorValue.ᜀ(value, false) and throws if the color is shared.
            /// </summary>
            Color IFormatColor.Color{
                get{
                    RefreshSheet();

                    return ToColor();
                }
                set{
                    RefreshSheet();

                    SetColorValue(
                        ColorValue.ᜀ(
                            value,
                            false
                        )
                    );
                }
            }

            /// <summary>
            /// The index is taken from the resolved color's ᜄ() against the workbook and then
            /// passed through ColorIndexValidator.
            /// </summary>
            int IFormatColor.ColorIndex{
                get{
                    RefreshSheet();

                    return ColorIndexValidator.ᜁ(
                        GetColorValue().ᜄ(
                            GetFormatContext(),
                            false
                        )
                    );
                }
                set{
                    RefreshSheet();

                    SetColorValue(
                        ColorValue.ᜀ(
                            value
                        )
                    );
                }
            }

            /// <summary>
            /// The setter builds a new value from the chosen scheme index and the current color's
            /// ᜃ(), so that part of the current color is carried over.
            /// </summary>
            SpreadsheetGear.Themes.ColorSchemeIndex IFormatColor.ThemeColor{
                get{
                    RefreshSheet();

                    return GetColorValue().ᜌ();
                }
                set{
                    RefreshSheet();

                    SetColorValue(
                        ColorValue.ᜀ(
                            value,
                            GetColorValue().ᜃ()
                        )
                    );
                }
            }

            /// <summary>
            /// The getter reads the resolved color's ᜂ(). The setter applies only when the current
            /// color's ᜊ() equals ColorValue.agd.ᜃ, and otherwise the assignment is ignored without
            /// error.
            /// </summary>
            double IFormatColor.TintAndShade{
                get{
                    RefreshSheet();

                    return GetColorValue().ᜂ();
                }
                set{
                    RefreshSheet();

                    // The rebuilt value keeps what the ThemeColor getter reports, ᜌ(), and
                    // replaces only the second part with ColorValue.ᜀ(value) cast to int.
                    if(GetColorValue().ᜊ() == ColorValue.agd.ᜃ)
                        SetColorValue(
                            ColorValue.ᜀ(
                                GetColorValue().ᜌ(),
                                (int)ColorValue.ᜀ(value)
                            )
                        );
                }
            }

            /// <summary>
            /// The interface read returns the resolved color, so a shared criterion reports its
            /// source's color.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            ColorValue ICellFormat.ᜀ(){
                return
                    GetColorValue();
            }

            /// <summary>
            /// The interface write follows the same path as the property setters: it runs the sheet
            /// edit call, is refused when shared, and is stored only when SetColorValue accepts it.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            void ICellFormat.ᜀ(ColorValue src){
                RefreshSheet();

                SetColorValue(src);
            }

            #endregion

            [System.Runtime.CompilerServices.SpecialName]
            internal Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor GetSharedSource(){
                return
                    SharedSource;
            }

            /// <summary>
            /// Attaches or detaches a shared source. Detaching (value null) first copies the
            /// source's resolved color into ColorValue, so the visible color stays the same. Moving
            /// from one source straight to another copies nothing.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal void SetSharedSource(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor value){
                if(
                    !object.ReferenceEquals(
                        SharedSource,
                        value
                    )
                ){
                    if(
                        HasSharedSource() &&
                        value == null
                    )
                        ColorValue =
                            SharedSource.GetColorValue();

                    SharedSource =
                        value;
                }
            }

            /// <summary>
            /// Copies src's own ColorValue field, not what src resolves through SharedSource. This
            /// object's SharedSource is left as it is.
            /// </summary>
            internal void CopyColorFrom(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor src){
                ColorValue =
                    src.ColorValue;
            }

            /// <summary>
            /// Compares the two own ColorValue fields through ColorValue.ᜁ, and SharedSource plays
            /// no part.
            /// </summary>
            internal bool SameColorAs(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor other){
                return
                    ColorValue.ᜁ(
                        ColorValue,
                        other.ColorValue
                    );
            }

            /// <summary>
            /// Hashes only the own ColorValue, in line with SameColorAs.
            /// </summary>
            public override int GetHashCode(){
                return
                    HashCombiner.ᜀ(
                        ColorValue.GetHashCode()
                    );
            }

            internal Color ToColor(){
                return
                    GetColorValue()
                        .ᜀ(
                            GetFormatContext(),
                            false
                        );
            }

            /// <summary>
            /// Replaces the own color with the value read from XML and drops any shared source, so
            /// the read color takes effect at once.
            /// </summary>
            internal void ReadColor(IXmlReader im){
                ColorValue =
                    im.ᜀ(
                        false,
                        false
                    );

                SharedSource =
                    null;
            }

            /// <summary>
            /// Writes the own ColorValue, so a shared criterion writes its own stored field rather
            /// than the source's color.
            /// </summary>
            internal void WriteColor(
                XmlWriter r,
                string suffix,
                string attName
            ){
                r.ᜀ(
                    suffix,
                    attName,
                    ColorValue,
                    false
                );
            }

            #region Private Methods

            /// <summary>
            /// Follows SharedSource recursively. A chain of shared colors resolves to the last one
            /// in the chain that has no source.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            private ColorValue GetColorValue(){
                return
                    HasSharedSource() ?
                        SharedSource.GetColorValue() :
                        ColorValue;
            }

            [System.Runtime.CompilerServices.SpecialName]
            private Worksheet2.RuleComparer.ConditionRuleContainer GetRule(){
                return
                    Owner.Rule();
            }
            
            [System.Runtime.CompilerServices.SpecialName]
            private bool HasSharedSource(){
                return
                    SharedSource != null;
            }

            [System.Runtime.CompilerServices.SpecialName]
            private Workbook2 GetFormatContext(){
                return
                    GetRule()
                        .OwnerWorkbook();
            }

            [System.Runtime.CompilerServices.SpecialName]
            private Worksheet2 GetOwnerSheet(){
                return
                    GetRule()
                        .OwnerSheet();
            }

            /// <summary>
            /// Invokes the owning sheet's ehy() at the start of each interface getter and setter
            /// above.
            /// </summary>
            private void RefreshSheet(){
                GetOwnerSheet()
                    .ehy();
            }

            private void NotifyColorChanged(){
                GetRule()
                    .MarkDirty();
            }

            /// <summary>
            /// Rejects writes on a shared color with InvalidOperationException. Otherwise the new
            /// value is stored, and the rule marked dirty, only when ColorValue.ᜀ(current, value)
            /// returns true.
            /// </summary>
            private void SetColorValue(ColorValue value){
                if(HasSharedSource())
                    throw
                        new System.InvalidOperationException(
                            "Cannot set color that is shared."
                        );

                if(
                    ColorValue.ᜀ(
                        ColorValue,
                        value
                    )
                ){
                    ColorValue =
                        value;

                    NotifyColorChanged();
                }
            }

            #endregion
                }

                [System.Reflection.DefaultMemberAttribute("Item")]
                internal partial class ColorScaleFormat : Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase, IColorScale, IColorScaleCriteria{
            /// <summary>
            /// The declared number of criteria. It is 2 after construction, and reading XML sets it
            /// to the number of criteria read.
            /// </summary>
            private int CriteriaCount;
            /// <summary>
            /// Built lazily from CriteriaCount by EnsureCriteria. Null means it is to be rebuilt
            /// with default criteria on next use.
            /// </summary>
            private ItemList<Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion> Criteria;
            /// <summary>
            /// Set true on construction, then copied, compared and hashed with the rule. Nothing
            /// shown here changes it to false.
            /// </summary>
            private bool IsNumericCriteria;

            /// <summary>
            /// A new color scale starts with two criteria. The list itself is not created until
            /// something calls EnsureCriteria.
            /// </summary>
            internal ColorScaleFormat(Worksheet2.RuleComparer.ConditionRuleContainer owner) : base(
                owner
            ){
                this.IsNumericCriteria = true;

                ChangeCriteriaCount(
                    2
                );
            }

            #region IColorScale Members

            IColorScaleCriteria IColorScale.ColorScaleCriteria{
                get{
                    return
                        this;
                }
            }

            /// <summary>
            /// Both accessors run Recalculate first. The getter renders the rule's scope area
            /// through ColorScaleText, and the setter retranslates the rule's formulas over its
            /// area from the given text and then invalidates.
            /// </summary>
            string IColorScale.Formula{
                get{
                    Recalculate();

                    var area =
                        Rule()
                            .Scope();

                    return
                        Rule()
                            .ColorScaleText(
                                area.ᜋ(),
                                area.ᜃ()
                            );
                }
                set{
                    Recalculate();

                    var range =
                        Rule()
                            .Area();

                    Rule()
                        .TranslateFormulas(
                            value,
                            null,
                            range
                        );

                    Invalidate();
                }
            }

            /// <summary>
            /// The bounds check uses CountCriteria, which builds the list if needed. On a
            /// two-criterion scale, index 2 or -1 throws IndexOutOfRangeException.
            /// </summary>
            IColorScaleCriterion IColorScaleCriteria.this[int index]{
                get{
                    Recalculate();

                    if(
                        index < 0 ||
                        index >= this.CountCriteria()
                    )
                        throw
                            new System.IndexOutOfRangeException(
                                "Invalid criterion index."
                            );

                    return
                        this.GetCriterion(index);
                }
            }

            int IColorScaleCriteria.Count{
                get{
                    Recalculate();

                    return
                        this.CountCriteria();
                }
            }

            #endregion

            [System.Runtime.CompilerServices.SpecialName]
            internal int GetCriteriaCount(){
                return
                    CriteriaCount;
            }

            /// <summary>
            /// A changed count discards every existing criterion, with its threshold, formula and
            /// color. The next access rebuilds default criteria for the new count. The same count
            /// leaves everything as it is.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal void SetCriteriaCount(int value){
                Recalculate();

                if(CriteriaCount != value){
                    ChangeCriteriaCount(
                        value
                    );

                    Invalidate();
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            internal override Worksheet2.RuleComparer.ConditionRuleContainer.IconSetCategory RuleKind(){
                return
                    Worksheet2.RuleComparer.ConditionRuleContainer.IconSetCategory.Middle;
            }

            /// <summary>
            /// The rule applies when at least one criterion reports IsValueResolved, and an empty
            /// list gives false.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal override bool IsApplicable(){
                for(
                    var i = 0;
                    i < this.CountCriteria();
                    i++
                )
                    if(
                        this.Criteria.ᜇ(i)
                            .IsValueResolved()
                    )
                        return
                            true;

                return
                    false;
            }

            /// <summary>
            /// Expects src to be a ColorScaleFormat. Count and flag are taken first, then src's
            /// list is forced to exist, and then a fresh criterion is created for each of src's
            /// criteria and overwritten from it, index included.
            /// </summary>
            internal override void CopyFrom(
                Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase src
            ){
                var csrc =
                    src as Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat;

                this.ChangeCriteriaCount(
                    csrc.CriteriaCount
                );

                this.IsNumericCriteria =
                    csrc.IsNumericCriteria;

                // src may still have a null list. This builds src's defaults so that there is
                // something to copy.
                csrc.EnsureCriteria();

                var criteria =
                    csrc.Criteria;

                var count =
                    criteria.ᜌ();

                this.Criteria = new ItemList<Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion>(
                    count
                );

                for(var i = 0; i < count; i++){
                    var c =
                        new Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion(
                            this,
                            i,
                            false
                        );

                    c.CopyFrom(
                        criteria.ᜇ(
                            i
                        )
                    );

                    Criteria.ᜀ(c);
                }
            }

            /// <summary>
            /// Expects other to be a ColorScaleFormat. The flag and declared count must match, and
            /// then the criteria are compared pairwise in index order through IsSameAs.
            /// </summary>
            internal override bool EqualsRule(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase other){
                var cother =
                    other as Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat;

                if(
                    this.IsNumericCriteria != cother.IsNumericCriteria ||
                    this.CriteriaCount != cother.CriteriaCount
                )
                    return false;

                var count =
                    this.CountCriteria();

                var other_count =
                    cother.CountCriteria();

                if(count == other_count){
                    for(
                        var i = 0;
                        i < count;
                        i++
                    )
                        if(
                            !this.Criteria
                                .ᜇ(i)
                                    .IsSameAs(
                                        cother.Criteria
                                            .ᜇ(i)
                                    )
                        )
                            return
                                false;
                
                    return
                        true;
                }

                return
                    false;
            }

            /// <summary>
            /// Mixes the built list's length, the declared count and the flag, coded as 3 or 2,
            /// then each criterion's hash in order. Rules that EqualsRule finds equal give the same
            /// hash.
            /// </summary>
            public override int GetHashCode(){
                var hash =
                    HashCombiner.ᜀ(
                        this.CountCriteria(),
                        this.CriteriaCount,
                        this.IsNumericCriteria ?
                            3 :
                            2
                    );

                for(
                    var i = 0;
                    i < this.CountCriteria();
                    i++
                )
                    hash =
                        HashCombiner.ᜀ(
                            hash,
                            this.Criteria
                                .ᜇ(i)
                                .GetHashCode()
                        );

                return
                    hash;
            }

            /// <summary>
            /// Computes the blended color for one cell and stores it in p.color. It returns false
            /// when the cell has no usable value or when a criterion cannot be resolved. The first
            /// two criteria form a low and a high end, and a third criterion narrows the blend to
            /// one half of the scale. Example with two criteria: thresholds 0 and 100 with colors
            /// (0,0,0) and (200,100,40), and value 25, give a percent of 0.25 and the color
            /// (50,25,10).
            /// </summary>
            internal override bool Evaluate(Worksheet2.RuleComparer.CellContext p){
                var addr_row_offset =
                    p.GetRow();

                var addr_col_offset =
                    p.GetColumn();

                var value =
                    0d;

                // The cell's own number is fetched first. Without one, no threshold is evaluated
                // and nothing is colored.
                if(
                    this.TryGetValue(
                        addr_row_offset,
                        addr_col_offset,
                        ref value
                    )
                ){
                    EnsureCriteria();

                    double c0_value, c1_value;
                    Color c0_color, c1_color;

                    if(
                        !this.TryGetCriterionValue(
                            0,
                            addr_row_offset,
                            addr_col_offset,
                            value,
                            out c0_value,
                            out c0_color
                        )
                    )
                        return
                            false;

                    if(
                        !this.TryGetCriterionValue(
                            1,
                            addr_row_offset,
                            addr_col_offset,
                            value,
                            out c1_value,
                            out c1_color
                        )
                    )
                        return
                            false;

                    // Puts the smaller of the first two thresholds in c0_value. Only the numbers
                    // are swapped.
                    if(c0_value > c1_value){
                        var t = c0_value;
                        c0_value = c1_value;
                        c1_value = t;
                    }

                    // With three criteria, the first two thresholds are kept as v and c, and
                    // criterion 2 becomes the new upper end.
                    switch(this.CriteriaCount){
                        case 3:
                        {
                            var v = c1_value;
                            var c = c1_color;

                            if(
                                !this.TryGetCriterionValue(
                                    2,
                                    addr_row_offset,
                                    addr_col_offset,
                                    value,
                                    out c1_value,
                                    out c1_color
                                )
                            )
                                return
                                    false;

                            // The two conditional swaps order the numbers so that c0_value ≤ v ≤
                            // c1_value. Example: 0, 100 and 50 become c0 0, v 50 and c1 100.
                            if(v > c1_value){
                                var t = v;
                                v = c1_value;
                                c1_value = t;
                            }

                            if(v < c0_value){
                                var t = v;
                                v = c0_value;
                                c0_value = t;
                            }

                            // Narrows to the half that holds the value. At or below the low end,
                            // the upper end collapses onto it, so c0_color is used. Below the
                            // midpoint the blend runs from c0 to v, and otherwise from v to c1.
                            // When c0 equals c1 there is no span, and nothing is narrowed.
                            if(c0_value < c1_value)
                                if(value <= c0_value){
                                    c1_value = c0_value;
                                    c1_color = c0_color;
                                }
                                else if(value < v){
                                    c1_value = v;
                                    c1_color = c;
                                }
                                else{
                                    c0_value = v;
                                    c0_color = c;
                                }

                            break;
                        }
                    }

                    // At or above the upper end the upper color wins, and this check comes first,
                    // so when both ends are equal and the value matches, the upper color is used.
                    if(value >= c1_value)
                        p.color = c1_color;
                    else if(value <= c0_value)
                        p.color = c0_color;
                    else{
                        // Reached only when c0_value < value < c1_value, so the divisor is
                        // positive. Example with three criteria: thresholds 0, 50 and 100 with
                        // value 75 blend from v to c1 at (75 - 50) / 50 = 0.5.
                        var percent =
                            (
                                (value - c0_value) /
                                (c1_value - c0_value)
                            );

                        var r =
                            Interpolate(
                                c0_color.R,
                                c1_color.R,
                                percent
                            );

                        var g =
                            Interpolate(
                                c0_color.G,
                                c1_color.G,
                                percent
                            );

                        var b =
                            Interpolate(
                                c0_color.B,
                                c1_color.B,
                                percent
                            );

                        // The blended color is built from R, G and B only, so the alpha of the
                        // criterion colors is not carried into the result.
                        p.color =
                            Color.FromArgb(
                                r,
                                g,
                                b
                            );
                    }

                    return
                        true;
                }

                return
                    false;
            }

            /// <summary>
            /// Linear blend of one color channel. The int cast truncates toward zero, so 0 to 255
            /// at 0.5 gives 127, not 128.
            /// </summary>
            private int Interpolate(
                int minValue,
                int maxValue,
                double percent
            ){
                return
                    (int)(
                        minValue +
                        (maxValue - minValue) * percent
                    );
            }

            /// <summary>
            /// Resolves one criterion's threshold and color. The color is read before the threshold
            /// is evaluated, so critColor is set even when this returns false.
            /// </summary>
            private bool TryGetCriterionValue(
                int index,
                int rowOffset,
                int colOffset,
                double value,
                out double critValue,
                out Color critColor
            ){
                var c =
                    this.Criteria.ᜇ(
                        index
                    );

                critColor = c.GetColor2();

                return
                    c.TryEvaluate(
                        this,
                        rowOffset,
                        colOffset,
                        value,
                        out critValue
                    );
            }

            /// <summary>
            /// Merges the color scale into a cell format being built. Flag ᜁ forces a solid
            /// pattern. Flag ᜂ takes p.color, set by Evaluate, and then clears that flag bit.
            /// </summary>
            internal void ApplyFormat(
                Worksheet2.RuleComparer.CellContext p,
                ref CellFormat2.ApplyFlags apply,
                ref Pattern pattern,
                ref Color f_i
            ){
                if(
                    (apply & CellFormat2.ApplyFlags.ᜁ) != 0
                )
                    pattern =
                        Pattern.Solid;

                if(
                    (apply & CellFormat2.ApplyFlags.ᜂ) != 0
                ){
                    f_i =
                        p.color;

                    apply =
                        apply & ~CellFormat2.ApplyFlags.ᜂ;
                }
            }

            /// <summary>
            /// The criteria formulas are released before the base class detaches the rule.
            /// </summary>
            internal override void Detach(){
                ReleaseCriteria();

                base.Detach();
            }

            /// <summary>
            /// Clears the formula of every criterion in the built list. The list itself stays, and
            /// a null list means there is nothing to release.
            /// </summary>
            private void ReleaseCriteria(){
                if(this.Criteria != null){
                    var cnt =
                        this.Criteria.ᜌ();

                    for(var i = 0; i < cnt; i++)
                        this.Criteria
                            .ᜇ(i)
                                .ClearCell();
                }
            }

            /// <summary>
            /// Does nothing when the count is unchanged. Otherwise it releases the current
            /// criteria, forgets the list so that EnsureCriteria rebuilds it, and records the new
            /// count.
            /// </summary>
            internal void ChangeCriteriaCount(int count){
                if(count != this.CriteriaCount){
                    ReleaseCriteria();

                    this.Criteria =
                        null;

                    this.CriteriaCount =
                        count;
                }
            }

            /// <summary>
            /// Reads a colorScale element. Scale attributes come first through reader.ReadScale,
            /// then child elements through reader.ReadCriterion into a fresh empty list. At most 3
            /// criteria are allowed, and the Index and ColorIndex counters start at 0.
            /// </summary>
            internal void ReadFromXml(IXmlReader r){
                var reader =
                    new Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleReader();

                reader.Owner =
                    this;

                reader.Reader =
                    r;

                reader.Reader.ᜀ(
                    new ReaderCallback(
                        reader.ReadScale
                    )
                );

                Criteria =
                    new ItemList<Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion>();

                var min_count =
                    2;

                reader.Limit =
                    3;

                reader.Index =
                    0;

                reader.ColorIndex =
                    0;

                reader.Reader.ᜂ(
                    new ReaderCallback(
                        reader.ReadCriterion
                    )
                );

                // After the children are read, a count below 2, a count above 3, or a mismatch
                // between reader.Index and reader.ColorIndex leads to reader.Reader.ᜑ().
                // CriteriaCount is still set to reader.Index in every case.
                if(
                    reader.Index < min_count ||
                    reader.Index > reader.Limit ||
                    reader.Index != reader.ColorIndex
                )
                    reader.Reader.ᜑ();

                this.CriteriaCount =
                    reader.Index;
            }

            #region Minor Helper Functions

            /// <summary>
            /// Passes the reader on to r.ᜧ().
            /// </summary>
            internal void ReadSkip(IXmlReader r){
                r.ᜧ();
            }

            #endregion

            #region Writing

            /// <summary>
            /// Writes a colorScale element. The list is built if needed, then each criterion's cfvo
            /// is written in index order, followed by each criterion's color in the same order.
            /// </summary>
            internal override void WriteRule(
                XmlWriter r
            ){
                this.EnsureCriteria();

                r.ᜁ(
                    "colorScale"
                );

                var count =
                    Criteria.ᜌ();

                for(
                    var i = 0;
                    i < count;
                    Criteria.ᜇ(i++).WriteXml(
                        r
                    )
                );

                for(
                    var i = 0;
                    i < count;
                    Criteria.ᜇ(i++).WriteColor(
                        r
                    )
                );

                r.ᜇ();
            }

            /// <summary>
            /// Left empty because WriteRule already writes everything for a color scale.
            /// </summary>
            internal override void WriteBody(
                XmlWriter r
            ){}

            #endregion

            #region Private Helper Methods

            /// <summary>
            /// Builds the list as a side effect, so even a read-only count can create the default
            /// criteria.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            private int CountCriteria(){
                EnsureCriteria();

                return
                    this.Criteria
                        .ᜌ();
            }

            [System.Runtime.CompilerServices.SpecialName]
            private Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion GetCriterion(
                int index
            ){
                EnsureCriteria();

                return
                    this.Criteria.ᜇ(
                        index
                    );
            }

            /// <summary>
            /// Creates default criteria only when the list is null. Each criterion is built with
            /// gte false, so it takes its type, threshold and color from its position. The rule's
            /// range epx() then runs once after the whole list is built.
            /// </summary>
            private void EnsureCriteria(){
                if(Criteria == null)
                {
                    var cnt =
                        this.CriteriaCount;

                    Criteria =
                        new ItemList<Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion>(
                            cnt
                        );

                    for(
                        var i = 0;
                        i < cnt;
                        i++
                    )
                        Criteria.ᜀ(
                            new Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion(
                                this,
                                i,
                                false
                            )
                        );

                    this.Rule()
                        .Range()
                        .epx();
                }
            }
            #endregion

                    internal partial class ColorScaleCriterion : Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ConditionValue, IColorScaleCriterion{
            /// <summary>
            /// The owning scale, through which Rule() and the default color are reached.
            /// </summary>
            private Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat colorScale;
            /// <summary>
            /// This criterion's color. It is shared only when a caller sets a SharedSource on it.
            /// </summary>
            private Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor FormatColor;
            /// <summary>
            /// Position in the scale. It is read by the Index property, compared by IsSameAs and
            /// overwritten by CopyFrom.
            /// </summary>
            private int criterionIndex;

            /// <summary>
            /// Builds one criterion for a scale. With gte true it only gets a color from
            /// ColorValue.ᜀ(0, 0, 0) and keeps the base's type and threshold. With gte false it
            /// takes a type by position, the default threshold for that type and the color from
            /// GetColor(). Example: in a three-criterion scale the middle one becomes Percentile
            /// with threshold 50.
            /// </summary>
            internal ColorScaleCriterion(
                Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat owner,
                int index,
                bool gte
            ){
                this.colorScale = owner;
                this.criterionIndex = index;

                if(gte)
                    FormatColor =
                        new Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor(
                            owner,
                            ColorValue.ᜀ(
                                0,
                                0,
                                0
                            )
                        );
                else{
                    this.SetValueType(
                        this.ResolveValueType()
                    );

                    // Runs after SetValueType, so Value2 sees the new type. For LowestValue and
                    // HighestValue, Value2 falls through to the current Threshold().
                    base.SetThreshold(
                        this.Value2()
                    );

                    FormatColor =
                        new Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.CriterionFormatColor(
                            owner,
                            this.GetColor()
                        );
                }
            }

            IFormatColor IColorScaleCriterion.FormatColor{
                get{
                    return
                        FormatColor;
                }
            }

            int IColorScaleCriterion.Index{
                get{
                    return
                        criterionIndex;
                }
            }

            /// <summary>
            /// Writes go through SetValueType2, so an invalid type for this position throws
            /// ArgumentException. Reading XML sets the type directly and bypasses that check.
            /// </summary>
            ConditionValueTypes IColorScaleCriterion.Type{
                get{
                    return
                        this.GetValueType();
                }
                set{
                    this.SetValueType2(
                        value
                    );
                }
            }

            /// <summary>
            /// Reads return formula text or a boxed double. Writes accept a string, int, double or
            /// float, as handled by the base SetValue.
            /// </summary>
            object IColorScaleCriterion.Value{
                get{
                    return
                        this.GetValue();
                }
                set{
                    base.SetValue(
                        value
                    );
                }
            }

            /// <summary>
            /// Resolves through FormatColor, so a shared criterion reports its source's color.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal Color GetColor2(){
                return
                    FormatColor.ToColor();
            }

            /// <summary>
            /// Copies index, own color and then the base threshold data from src. This criterion's
            /// SharedSource is left as it is.
            /// </summary>
            internal void CopyFrom(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion src){
                criterionIndex =
                    src.criterionIndex;

                FormatColor.CopyColorFrom(
                    src.FormatColor
                );

                base.CopyFrom(
                    src
                );
            }

            /// <summary>
            /// Two criteria match when their index, their own colors and their base threshold data
            /// all agree.
            /// </summary>
            internal bool IsSameAs(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ColorScaleFormat.ColorScaleCriterion other){
                return
                    (
                        this.criterionIndex ==
                        other.criterionIndex
                    ) &&
                    this.FormatColor
                        .SameColorAs(
                            other.FormatColor
                        ) &&
                    base.EqualsValue(
                        other
                    );
            }

            public override int GetHashCode(){
                return
                    HashCombiner.ᜀ(
                        base.GetHashCode(),
                        criterionIndex,
                        FormatColor.GetHashCode()
                    );
            }

            /// <summary>
            /// Replaces the color from XML and clears any shared source on it.
            /// </summary>
            internal void ReadColor(IXmlReader r){
                FormatColor.ReadColor(
                    r
                );
            }

            /// <summary>
            /// Writes the color as a "color" element with no prefix.
            /// </summary>
            internal void WriteColor(XmlWriter r){
                FormatColor.WriteColor(
                    r,
                    null,
                    "color"
                );
            }

            #region Private Helper Methods

            /// <summary>
            /// The rule is reached through the owning scale rather than through a reference stored
            /// on the criterion.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected override Worksheet2.RuleComparer.ConditionRuleContainer Rule(){
                return
                    colorScale.Rule();
            }

            /// <summary>
            /// Default threshold when the type changes or a criterion is created. Number gives 0.
            /// Percent gives 0, 50 or 100 and Percentile gives 10, 50 or 90 for first, middle and
            /// last. Any other type keeps the current Threshold(). Example: the last criterion
            /// switched to Percentile gets 90.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected override double Value2(){
                switch(this.ValueType2()){
                    case ConditionValueTypes.Number:
                        return 0;

                    case ConditionValueTypes.Percent:
                        // Last is checked before first, so a criterion that is both gets the
                        // last-position default.
                        if(this.IsLastCriterion())
                            return 100;

                        if(this.IsFirstCriterion())
                            return 0;

                        return 50;

                    case ConditionValueTypes.Percentile:
                        if(this.IsLastCriterion())
                            return 90;

                        if(this.IsFirstCriterion())
                            return 10;

                        return 50;
                }

                return
                    this.Threshold();
            }

            /// <summary>
            /// Default type by position: HighestValue for the last criterion, LowestValue for the
            /// first, and Percentile otherwise. Last is tested first, so one that is both becomes
            /// HighestValue.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            protected override ConditionValueTypes ResolveValueType(){
                if(this.IsLastCriterion())
                    return
                        ConditionValueTypes.HighestValue;

                if(this.IsFirstCriterion())
                    return
                        ConditionValueTypes.LowestValue;

                return
                    ConditionValueTypes.Percentile;
            }

            /// <summary>
            /// LowestValue is allowed only on the first criterion and HighestValue only on the
            /// last. Number, Percent, Formula and Percentile are allowed anywhere. AutomaticMin,
            /// AutomaticMax and any other value are rejected.
            /// </summary>
            protected override bool IsValueTypeValid(
                ConditionValueTypes t
            ){
                switch(t){
                    case ConditionValueTypes.LowestValue:
                        return this.IsFirstCriterion();

                    case ConditionValueTypes.HighestValue:
                        return this.IsLastCriterion();

                    case ConditionValueTypes.Number:
                    case ConditionValueTypes.Percent:
                    case ConditionValueTypes.Formula:
                    case ConditionValueTypes.Percentile:
                        return true;
                }

                return
                    false;
            }
            #endregion
                    }
                }
            }
        }
    }
}
