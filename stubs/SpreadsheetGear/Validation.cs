// Stand-in for the spreadsheet library's engine (absent from the commit): data validation of cells.
// The rules of a sheet are read from NPOI when the sheet is first asked for them, kept here, checked
// here (IValidation.Value) and written back to NPOI when the workbook is saved.
namespace SpreadsheetGear
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;

    internal sealed class ValidationRule
    {
        internal List<Area> Areas = new List<Area>();
        internal ValidationType Type;
        internal ValidationAlertStyle AlertStyle;
        internal ValidationOperator Operator;
        internal string Formula1 = "", Formula2 = "";
        internal bool IgnoreBlank = true, ShowError = true, ShowInputMessage = true, InCellDropdown = true;
        internal string InputMessage = "", InputTitle = "", ErrorMessage = "", ErrorTitle = "";
    }

    internal sealed partial class Worksheet
    {
        private List<ValidationRule> _rules;

        internal List<ValidationRule> Rules
        {
            get
            {
                if (_rules == null)
                {
                    _rules = new List<ValidationRule>();
                    foreach (IDataValidation dv in Sheet.GetDataValidations())
                        _rules.Add(ReadRule(dv));
                }
                return _rules;
            }
        }

        private ValidationRule ReadRule(IDataValidation dv)
        {
            IDataValidationConstraint c = dv.ValidationConstraint;
            var rule = new ValidationRule
            {
                Type = (ValidationType)c.GetValidationType(),
                Operator = (ValidationOperator)c.Operator,
                AlertStyle = dv.ErrorStyle == ERRORSTYLE.WARNING ? ValidationAlertStyle.Warning : dv.ErrorStyle == ERRORSTYLE.INFO ? ValidationAlertStyle.Information : ValidationAlertStyle.Stop,
                IgnoreBlank = dv.EmptyCellAllowed,
                ShowError = dv.ShowErrorBox,
                ShowInputMessage = dv.ShowPromptBox,
                InputMessage = dv.PromptBoxText ?? "",
                InputTitle = dv.PromptBoxTitle ?? "",
                ErrorMessage = dv.ErrorBoxText ?? "",
                ErrorTitle = dv.ErrorBoxTitle ?? "",
            };
            string[] list = c.ExplicitListValues;
            rule.Formula1 = list != null ? string.Join(Book.Set.Culture.TextInfo.ListSeparator, list) : "=" + c.Formula1;
            rule.Formula2 = string.IsNullOrEmpty(c.Formula2) ? "" : "=" + c.Formula2;
            foreach (CellRangeAddress a in dv.Regions.CellRangeAddresses)
                rule.Areas.Add(new Area(a.FirstRow, a.FirstColumn, a.LastRow, a.LastColumn));
            return rule;
        }

        /// <summary>Replaces the sheet's NPOI validations by the rules kept here.</summary>
        internal void WriteRules()
        {
            if (_rules == null)
                return;
            foreach (IDataValidation dv in Sheet.GetDataValidations())
                Sheet.RemoveDataValidation(dv);
            IDataValidationHelper helper = Sheet.GetDataValidationHelper();
            string separator = Book.Set.Culture.TextInfo.ListSeparator;
            foreach (ValidationRule rule in _rules.Where(r => r.Areas.Count > 0))
            {
                IDataValidationConstraint constraint;
                string f1 = rule.Formula1.StartsWith("=") ? rule.Formula1.Substring(1) : rule.Formula1;
                string f2 = rule.Formula2.StartsWith("=") ? rule.Formula2.Substring(1) : rule.Formula2;
                switch (rule.Type)
                {
                    case ValidationType.List:
                        constraint = rule.Formula1.StartsWith("=") ? helper.CreateFormulaListConstraint(f1) : helper.CreateExplicitListConstraint(rule.Formula1.Split(new[] { separator }, StringSplitOptions.None));
                        break;
                    case ValidationType.Decimal:
                    case ValidationType.WholeNumber:
                        constraint = helper.CreateNumericConstraint((int)rule.Type, (int)rule.Operator, f1, f2.Length == 0 ? null : f2);
                        break;
                    case ValidationType.TextLength:
                        constraint = helper.CreateTextLengthConstraint((int)rule.Operator, f1, f2.Length == 0 ? null : f2);
                        break;
                    case ValidationType.Custom:
                        constraint = helper.CreateCustomConstraint(f1);
                        break;
                    // Rules whose type has no case here, such as date, time and any-value rules,
                    // are left out of what this stub writes back to NPOI, so they are lost on
                    // save; SpreadsheetGear keeps every validation type when a workbook is saved.
                    default:
                        continue;
                }
                var regions = new CellRangeAddressList();
                foreach (Area a in rule.Areas)
                    regions.AddCellRangeAddress(a.Row1, a.Col1, a.Row2, a.Col2);
                IDataValidation dv = helper.CreateValidation(constraint, regions);
                dv.ErrorStyle = rule.AlertStyle == ValidationAlertStyle.Warning ? ERRORSTYLE.WARNING : rule.AlertStyle == ValidationAlertStyle.Information ? ERRORSTYLE.INFO : ERRORSTYLE.STOP;
                dv.EmptyCellAllowed = rule.IgnoreBlank;
                dv.ShowErrorBox = rule.ShowError;
                dv.ShowPromptBox = rule.ShowInputMessage;
                dv.CreatePromptBox(rule.InputTitle, rule.InputMessage);
                dv.CreateErrorBox(rule.ErrorTitle, rule.ErrorMessage);
                Sheet.AddValidationData(dv);
            }
        }
    }

    internal sealed partial class Range
    {
        private ValidationRule Rule { get { return Sheet.Rules.FirstOrDefault(r => r.Areas.Any(a => a.Contains(Area.Row1, Area.Col1))); } }

        public bool HasValidation { get { return Rule != null; } }

        public IValidation Validation { get { return new Validation(this); } }

        internal ValidationRule ValidationRule { get { return Rule; } }
    }

    /// <summary>The validation of a range: the rule of its top-left cell.</summary>
    internal sealed partial class Validation : IValidation
    {
        private readonly Range _range;

        internal Validation(Range range)
        {
            _range = range;
        }

        private ValidationRule Rule
        {
            get
            {
                ValidationRule rule = _range.ValidationRule;
                if (rule == null)
                    throw new InvalidOperationException("The range " + _range.Address + " has no validation.");
                return rule;
            }
        }

        public void Add(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, string formula1, string formula2)
        {
            Delete();
            var rule = new ValidationRule { Type = type, AlertStyle = alertStyle, Operator = validationOperator, Formula1 = formula1 ?? "", Formula2 = formula2 ?? "" };
            rule.Areas.AddRange(_range.AreaList);
            _range.Sheet.Rules.Add(rule);
            _range.Sheet.Book.Changed();
        }

        /// <summary>Takes the range's cells out of every rule; a rule split by this keeps the rest of its cells.</summary>
        public void Delete()
        {
            foreach (ValidationRule rule in _range.Sheet.Rules)
            {
                var rest = new List<Area>();
                foreach (Area a in rule.Areas)
                    rest.AddRange(Subtract(a, _range.AreaList));
                rule.Areas = rest;
            }
            _range.Sheet.Rules.RemoveAll(r => r.Areas.Count == 0);
            _range.Sheet.Book.Changed();
        }

        private static IEnumerable<Area> Subtract(Area a, List<Area> cut)
        {
            var pieces = new List<Area> { a };
            foreach (Area c in cut)
            {
                var next = new List<Area>();
                foreach (Area p in pieces)
                {
                    Area common;
                    if (!p.Intersect(c, out common))
                    {
                        next.Add(p);
                        continue;
                    }
                    if (p.Row1 < common.Row1) next.Add(new Area(p.Row1, p.Col1, common.Row1 - 1, p.Col2));
                    if (p.Row2 > common.Row2) next.Add(new Area(common.Row2 + 1, p.Col1, p.Row2, p.Col2));
                    if (p.Col1 < common.Col1) next.Add(new Area(common.Row1, p.Col1, common.Row2, common.Col1 - 1));
                    if (p.Col2 > common.Col2) next.Add(new Area(common.Row1, common.Col2 + 1, common.Row2, p.Col2));
                }
                pieces = next;
            }
            return pieces;
        }

        public ValidationType Type { get { return Rule.Type; } }

        public ValidationAlertStyle AlertStyle { get { return Rule.AlertStyle; } }

        public ValidationOperator Operator { get { return Rule.Operator; } }

        public string Formula1 { get { return Rule.Formula1; } }

        public string Formula2 { get { return Rule.Formula2; } }

        public bool IgnoreBlank
        {
            get { return Rule.IgnoreBlank; }
            set { Rule.IgnoreBlank = value; }
        }

        public bool ShowError
        {
            get { return Rule.ShowError; }
            set { Rule.ShowError = value; }
        }

        public bool ShowInputMessage
        {
            get { return Rule.ShowInputMessage; }
            set { Rule.ShowInputMessage = value; }
        }

        public string InputMessage
        {
            get { return Rule.InputMessage; }
            set { Rule.InputMessage = value ?? ""; }
        }

        /// <summary>Whether the top-left cell's value satisfies the rule; true without a rule.</summary>
        public bool Value
        {
            get
            {
                ValidationRule rule = _range.ValidationRule;
                if (rule == null)
                    return true;
                object value = _range[0, 0].Value;
                if (value == null || (value as string) == "")
                    return rule.IgnoreBlank;
                switch (rule.Type)
                {
                    case ValidationType.List:
                        return ListEntries(rule).Any(e => string.Equals(e, _range[0, 0].Text, StringComparison.OrdinalIgnoreCase));
                    case ValidationType.Decimal:
                    case ValidationType.WholeNumber:
                        if (!(value is double) || (rule.Type == ValidationType.WholeNumber && Math.Floor((double)value) != (double)value))
                            return false;
                        return Compare(rule, (double)value);
                    case ValidationType.TextLength:
                        return Compare(rule, _range[0, 0].Text.Length);
                    // Custom, date and time rules always count as satisfied in this stub, whatever
                    // the cell holds; SpreadsheetGear evaluates these rules against the top-left
                    // cell's value.
                    default:
                        return true;
                }
            }
        }

        /// <summary>The items of a list rule: the separated texts of Formula1, or the texts of the cells its formula stands for.</summary>
        internal List<string> ListEntries(ValidationRule rule)
        {
            if (!rule.Formula1.StartsWith("="))
                return rule.Formula1.Split(new[] { _range.Sheet.Book.Set.Culture.TextInfo.ListSeparator }, StringSplitOptions.None).ToList();
            IRange list = Resolve(rule.Formula1);
            var entries = new List<string>();
            if (list != null)
                foreach (IRange cell in list.Cells)
                    entries.Add(cell.Text);
            return entries;
        }

        /// <summary>The range a list formula stands for: a reference, a name, or OFFSET(start, rows, cols, height, width).</summary>
        private IRange Resolve(string formula)
        {
            string text = formula.Substring(1).Trim();
            if (text.StartsWith("OFFSET(", StringComparison.OrdinalIgnoreCase))
            {
                string[] args = text.Substring(7).TrimEnd(')').Split(new[] { ',', ';' });
                IRange start = _range.Sheet.Book.Resolve(args[0], _range.Sheet, 0, 0);
                if (start == null)
                    return null;
                // The OFFSET arguments after the first must be integer literals here, and anything
                // else makes int.Parse throw; SpreadsheetGear evaluates each argument as a
                // formula.
                int rows = int.Parse(args[1], CultureInfo.InvariantCulture), cols = int.Parse(args[2], CultureInfo.InvariantCulture);
                int height = args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : start.RowCount;
                int width = args.Length > 4 ? int.Parse(args[4], CultureInfo.InvariantCulture) : start.ColumnCount;
                return start.Offset(rows, cols)[0, 0, height - 1, width - 1];
            }
            return _range.Sheet.Book.Resolve(text, _range.Sheet, 0, 0);
        }

        private double Number(string formula)
        {
            string text = formula.StartsWith("=") ? formula.Substring(1) : formula;
            double number;
            if (double.TryParse(text, NumberStyles.Float, _range.Sheet.Book.Set.Culture, out number) || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            object value = _range.Sheet.EvaluateRange(text)?.Value;
            return value is double ? (double)value : double.NaN;
        }

        private bool Compare(ValidationRule rule, double value)
        {
            double a = Number(rule.Formula1), b = rule.Formula2.Length == 0 ? double.NaN : Number(rule.Formula2);
            switch (rule.Operator)
            {
                case ValidationOperator.Between: return value >= a && value <= b;
                case ValidationOperator.NotBetween: return value < a || value > b;
                case ValidationOperator.Equal: return value == a;
                case ValidationOperator.NotEqual: return value != a;
                case ValidationOperator.Greater: return value > a;
                case ValidationOperator.GreaterEqual: return value >= a;
                case ValidationOperator.Less: return value < a;
                default: return value <= a;
            }
        }
    }
}
