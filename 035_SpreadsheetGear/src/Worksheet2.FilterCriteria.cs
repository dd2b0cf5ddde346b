/*
 * Defines the criteria that decide which rows an autofilter column keeps, and how they are read
 * from and written to XML and binary records. FilterList holds a column's filters and runs Apply
 * or Reset(true) on each in turn. DynamicFilter covers "relative" criteria such as today, this
 * quarter or above average. Its Resolve step must run before MatchesValue: it stores the bounds in
 * MinValue and MaxValue, from the local clock or a column average, and WriteXml and WriteBinary
 * also emit those bounds. IconFilter ignores cell values and matches on the icon that conditional
 * formatting shows in the cell.
 */
using System;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
internal partial class AutoFilter : SpreadsheetGear.IAutoFilter
{
    internal partial class Filter : SpreadsheetGear.IFilter
    {
        /// <summary>
        /// Each member has an explicit even number from 0 up to 14. Any code that stores or
        /// compares these numbers depends on the values as written, not on the order of the
        /// members.
        /// </summary>
        internal enum ValueStep
        {
            Undefined = 0,
            RkNumber = 2,
            Number = 4,
            Text = 6,
            BoolError = 8,
            Reserved = 10,
            Blanks = 12,
            NonBlanks = 14,
        };

        /// <summary>
        /// Comparison codes written as one byte per bound in DynamicFilter.WriteBinary. Only
        /// GreaterThan, LessThan, GreaterOrEqual and LessOrEqual are chosen there; Equal is just
        /// the starting value for bounds that are never written.
        /// </summary>
        internal enum DynamicValueKind
        {
            LessThan = 1,
            Equal = 2,
            LessOrEqual = 3,
            GreaterThan = 4,
            NotEqual = 5,
            GreaterOrEqual = 6,
        };

        /// <summary>
        /// Has the same member names and numbers as DynamicValueKind, so a cast between the two by
        /// number keeps its meaning.
        /// </summary>
        internal enum ComparisonKind
        {
            LessThan = 1,
            Equal = 2,
            LessOrEqual = 3,
            GreaterThan = 4,
            NotEqual = 5,
            GreaterOrEqual = 6,
        };

        /// <summary>
        /// List of Filter objects that also serves as the public IFilters collection, so callers
        /// outside get read-only indexed access while internal code uses the List methods directly.
        /// </summary>
        internal class FilterList : System.Collections.Generic.List<Filter>, SpreadsheetGear.IFilters
        {
            internal FilterList(int capacity)
                : base(capacity)
            {
            }

            // IFilters
            SpreadsheetGear.IFilter SpreadsheetGear.IFilters.this[int index]
            {
                get
                {
                    // The underlying list is typed as Filter, so the cast only restates the type.
                    // An index out of range throws from List before any cast.
                    return base[index] as Filter;
                }
            }

            /// <summary>
            /// Runs Apply on each filter in list order. The count is read once before the loop, so
            /// filters added during the loop are not applied.
            /// </summary>
            internal void ApplyAll()
            {
                for (int count = base.Count, index = 0; index < count; index++)
                {
                    base[index].Apply();
                }
            }

            /// <summary>
            /// Calls Reset(true) on each filter in list order. Like ApplyAll, it reads the count
            /// only once, at the start.
            /// </summary>
            internal void ResetAll()
            {
                for (int count = base.Count, index = 0; index < count; index++)
                {
                    base[index].Reset(true);
                }
            }
        }

        internal partial class DynamicFilter : FilterCriterion
        {
            /// <summary>
            /// Writes the criterion as a fixed header, then one continue part for each bound. The
            /// bound count is 0, 1 or 2, set by the switch. AllDatesInPeriod criteria and the zero
            /// criteria write no bounds, because the header alone, with its criteria code,
            /// describes them.
            /// </summary>
            internal override void WriteBinary(BiffWriter writer)
            {
                int valueCount = 0;
                DynamicValueKind firstKind = DynamicValueKind.Equal;
                DynamicValueKind secondKind = DynamicValueKind.Equal;
                // AboveAverage and BelowAverage write one bound, MinValue, which Resolve sets to
                // the column average. The relative date periods write two: MinValue with
                // GreaterOrEqual and MaxValue with LessOrEqual. All other criteria leave
                // valueCount at zero.
                switch (Criteria)
                {
                case SpreadsheetGear.DynamicFilterCriteria.AboveAverage:
                    firstKind = DynamicValueKind.GreaterThan; valueCount = 1;
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.BelowAverage:
                    firstKind = DynamicValueKind.LessThan; valueCount = 1;
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.Today:
                case SpreadsheetGear.DynamicFilterCriteria.Yesterday:
                case SpreadsheetGear.DynamicFilterCriteria.Tomorrow:
                case SpreadsheetGear.DynamicFilterCriteria.ThisWeek:
                case SpreadsheetGear.DynamicFilterCriteria.LastWeek:
                case SpreadsheetGear.DynamicFilterCriteria.NextWeek:
                case SpreadsheetGear.DynamicFilterCriteria.ThisMonth:
                case SpreadsheetGear.DynamicFilterCriteria.LastMonth:
                case SpreadsheetGear.DynamicFilterCriteria.NextMonth:
                case SpreadsheetGear.DynamicFilterCriteria.ThisQuarter:
                case SpreadsheetGear.DynamicFilterCriteria.LastQuarter:
                case SpreadsheetGear.DynamicFilterCriteria.NextQuarter:
                case SpreadsheetGear.DynamicFilterCriteria.ThisYear:
                case SpreadsheetGear.DynamicFilterCriteria.LastYear:
                case SpreadsheetGear.DynamicFilterCriteria.NextYear:
                case SpreadsheetGear.DynamicFilterCriteria.YearToDate:
                    firstKind = DynamicValueKind.GreaterOrEqual;
                    secondKind = DynamicValueKind.LessOrEqual;
                    valueCount = 2;
                    break;
                }

                // Header: a zero field, the criteria code from ToBiffCode, the bound count, then
                // fixed zero, padding and all-ones fields.
                writer.WriteInt(0);
                writer.WriteInt(AutoFilter.ToBiffCode(Criteria));
                writer.WriteInt(valueCount);
                writer.WriteInt(0);
                writer.WritePadding(8);
                writer.WriteInt(0);
                ((BiffSink)writer).WriteUInt(uint.MaxValue);

                writer.WriteReserved(16);
                // Index 0 writes MinValue with firstKind and index 1 writes MaxValue with
                // secondKind. A one-bound criterion therefore never writes MaxValue.
                for (int index = 0; index < valueCount; index++)
                {
                    writer.BeginContinue();
                    writer.BeginPart(BiffWriter.RecordPart.Continue);
                    writer.WriteShort(2175);
                    writer.WriteShort(1);
                    // Each bound part repeats the autofilter range's first and last row and
                    // column, written as shorts.
                    writer.WriteShort(Parent.Owner.Range.FirstRow());
                    writer.WriteShort(Parent.Owner.Range.LastRow());
                    writer.WriteShort(Parent.Owner.Range.FirstColumn());
                    writer.WriteShort(Parent.Owner.Range.LastColumn());
                    double value = index == 0 ? MinValue : MaxValue;
                    DynamicValueKind kind = index == 0 ? firstKind : secondKind;
                    writer.WriteByte(4);
                    writer.WriteByte((int)kind);
                    ((BiffSink)writer).WriteDouble(value);
                }
            }

            // filtering

            internal override bool MatchesValue(int row, int column, double value)
            {
                // Stays false for any criteria the switch does not handle, so such a criterion
                // hides every row.
                bool matched = false;

                switch (Criteria)
                {
                // The average criteria return at once against MinValue, so they skip the date-cell
                // check at the end. BelowAverage with value equal to the average fails, because
                // both tests are strict.
                case SpreadsheetGear.DynamicFilterCriteria.AboveAverage:
                    return value > MinValue;
                case SpreadsheetGear.DynamicFilterCriteria.BelowAverage:
                    return value < MinValue;
                // The zero criteria, written as "null" in XML, accepts every value with no date
                // check.
                case 0:
                    return true;
                case SpreadsheetGear.DynamicFilterCriteria.Today:
                case SpreadsheetGear.DynamicFilterCriteria.Yesterday:
                case SpreadsheetGear.DynamicFilterCriteria.Tomorrow:
                case SpreadsheetGear.DynamicFilterCriteria.ThisWeek:
                case SpreadsheetGear.DynamicFilterCriteria.LastWeek:
                case SpreadsheetGear.DynamicFilterCriteria.NextWeek:
                case SpreadsheetGear.DynamicFilterCriteria.ThisMonth:
                case SpreadsheetGear.DynamicFilterCriteria.LastMonth:
                case SpreadsheetGear.DynamicFilterCriteria.NextMonth:
                case SpreadsheetGear.DynamicFilterCriteria.ThisQuarter:
                case SpreadsheetGear.DynamicFilterCriteria.LastQuarter:
                case SpreadsheetGear.DynamicFilterCriteria.NextQuarter:
                case SpreadsheetGear.DynamicFilterCriteria.ThisYear:
                case SpreadsheetGear.DynamicFilterCriteria.LastYear:
                case SpreadsheetGear.DynamicFilterCriteria.NextYear:
                case SpreadsheetGear.DynamicFilterCriteria.YearToDate:
                    // The range is half-open: MinValue is included and MaxValue is not. For Today,
                    // with MinValue 45000 and MaxValue 45001, the value 45000.75 matches and 45001
                    // does not.
                    matched = value >= MinValue && value < MaxValue;
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter1:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter2:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter3:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter4:
                    {
                        // The workbook's 1904 flag picks the serial base. Serials that
                        // IsValidSerial rejects leave matched false, so the cell is filtered out.
                        bool date1904 = Parent.Owner.Worksheet.Book.Date1904;
                        if (DateSpan.IsValidSerial(value, date1904))
                        {
                            DateSpan date = default(DateSpan);
                            date.SetSerial(value, date1904);
                            // This relies on the four quarter members being consecutive in the
                            // enum. AllDatesInPeriodQuarter3 minus Quarter1 plus 1 gives 3, which
                            // is compared with the date's quarter.
                            matched = (date.Quarter() == (int)Criteria - (int)SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter1 + 1);
                        }
                    }
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJanuary:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodFebruary:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMarch:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodApril:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMay:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJune:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJuly:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodAugust:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodSeptember:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodOctober:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodNovember:
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodDecember:
                    {
                        bool date1904 = Parent.Owner.Worksheet.Book.Date1904;
                        if (DateSpan.IsValidSerial(value, date1904))
                        {
                            DateSpan date = default(DateSpan);
                            date.SetSerial(value, date1904);
                            // The same rule as for quarters, over twelve consecutive month
                            // members: AllDatesInPeriodMarch gives 3.
                            matched = (date.Month() == (int)Criteria - (int)SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJanuary + 1);
                        }
                    }
                    break;
                }

                // Date criteria also need the cell's info to report a date. A number that falls in
                // range but whose cell info is not a date does not match.
                return matched && Parent.Owner.Worksheet.GetCellInfo(row, column).IsDate();
            }

            /// <summary>
            /// Converts DateTime ticks to a serial in the workbook's date system. The floor drops
            /// the time of day, so each bound is the start of its day: 2:30 PM on a day whose
            /// serial is 45000 becomes 45000.
            /// </summary>
            private double ToSerial(DateTime date)
            {
                return Math.Floor(DateSpan.TicksToSerial(date.Ticks, Parent.Owner.Worksheet.Book.Date1904));
            }

            /// <summary>
            /// Moves the date forward by DaysInMonth(date.Month - 1, date.Year) minus its current
            /// day, then converts the result with ToSerial.
            /// </summary>
            private double ToMonthStartSerial(DateTime date)
            {
                int days = DateSpan.DaysInMonth(date.Month - 1, date.Year);
                date = date.AddDays(days - date.Day);
                return ToSerial(date);
            }

            /// <summary>
            /// Year has no case of its own in SetPeriod and is handled by the default branch.
            /// </summary>
            private enum DynamicPeriod
            {
                Day = 0,
                Week,
                Month,
                Quarter,
                Year,
            }

            /// <summary>
            /// Sets MinValue and MaxValue to the half-open serial range of the period, shifted by
            /// offset whole periods from DateTime.Now. The result depends on the local clock at the
            /// time of the call, so a filter resolved yesterday keeps yesterday's range until
            /// Resolve runs again.
            /// </summary>
            private void SetPeriod(DynamicPeriod period, int offset)
            {
                DateTime now = DateTime.Now;
                switch (period)
                {
                case DynamicPeriod.Day:
                    // For Day, offset -1 gives the start of yesterday, and MaxValue is one serial
                    // day later.
                    MinValue = ToSerial(now.AddDays(offset));
                    MaxValue = MinValue + 1;
                    break;

                case DynamicPeriod.Week:
                    {
                        // DayOfWeek counts Sunday as 0, so weeks start on Sunday. On a Wednesday
                        // (3) with offset 1, the shift is 7 - 3 = 4 days, to the next Sunday, and
                        // the range spans 7 days. On a Sunday, nothing is subtracted.
                        int dayOfWeek = (int)now.DayOfWeek;
                        offset *= 7;
                        if (dayOfWeek != 0) offset -= dayOfWeek;
                        MinValue = ToSerial(now.AddDays(offset));
                        MaxValue = MinValue + 7;
                        break;
                    }

                case DynamicPeriod.Month:
                    {
                        // Moving to the 1st before AddMonths keeps the day from being clamped. For
                        // example, January 31 plus one month would become the last day of February
                        // instead of a month start.
                        int dayOffset = now.Day - 1;
                        if (dayOffset != 0) now = now.AddDays(-dayOffset);
                        now = now.AddMonths(offset);
                        MinValue = ToSerial(now);
                        MaxValue = ToSerial(now.AddMonths(1));
                        break;
                    }

                case DynamicPeriod.Quarter:
                    {
                        int dayOffset = now.Day - 1;
                        if (dayOffset != 0) now = now.AddDays(-dayOffset);
                        offset *= 3;
                        // Steps back to the first month of the current quarter. In May, (5 - 1) %
                        // 3 = 1, so offset 0 lands on April 1 and MaxValue is July 1. Offset -1
                        // gives -3 - 1 = -4 months, which is January 1.
                        offset -= (now.Month - 1) % 3;
                        now = now.AddMonths(offset);
                        MinValue = ToSerial(now);
                        MaxValue = ToSerial(now.AddMonths(3));
                        break;
                    }

                default:
                    {
                        // Year range runs from January 1 of now.Year + offset to January 1 of the
                        // next year.
                        int year = now.Year + offset;
                        MinValue = ToSerial(new DateTime(year, 1, 1));
                        MaxValue = ToSerial(new DateTime(year + 1, 1, 1));
                        break;
                    }
                }
            }

            /// <summary>
            /// Must run before matching or serializing, because it fills the bounds those steps
            /// read. Criteria without a case here, such as the AllDatesInPeriod members, keep their
            /// bounds unchanged. MatchesValue tests those by quarter or month instead.
            /// </summary>
            internal override void Resolve()
            {
                AutoFilter autoFilter = Parent.Owner;
                Worksheet2 worksheet = autoFilter.Worksheet;
                switch (Criteria)
                {
                case SpreadsheetGear.DynamicFilterCriteria.AboveAverage:
                case SpreadsheetGear.DynamicFilterCriteria.BelowAverage:
                    // Averages the filter's own column, from the first column plus this filter's
                    // ColumnOffset, over rows FirstRow() + 1 through LastRow(). The first row of
                    // the range is left out of the average. MaxValue is left unchanged.
                    MinValue = worksheet.AverageColumn(autoFilter.Range.FirstColumn() + Parent.ColumnOffset, autoFilter.Range.FirstRow() + 1, autoFilter.Range.LastRow());
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.Tomorrow:
                    SetPeriod(DynamicPeriod.Day, 1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.Today:
                    SetPeriod(DynamicPeriod.Day, 0);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.Yesterday:
                    SetPeriod(DynamicPeriod.Day, -1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.NextWeek:
                    SetPeriod(DynamicPeriod.Week, 1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.ThisWeek:
                    SetPeriod(DynamicPeriod.Week, 0);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.LastWeek:
                    SetPeriod(DynamicPeriod.Week, -1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.NextMonth:
                    SetPeriod(DynamicPeriod.Month, 1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.ThisMonth:
                    SetPeriod(DynamicPeriod.Month, 0);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.LastMonth:
                    SetPeriod(DynamicPeriod.Month, -1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.NextQuarter:
                    SetPeriod(DynamicPeriod.Quarter, 1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.ThisQuarter:
                    SetPeriod(DynamicPeriod.Quarter, 0);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.LastQuarter:
                    SetPeriod(DynamicPeriod.Quarter, -1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.NextYear:
                    SetPeriod(DynamicPeriod.Year, 1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.ThisYear:
                    SetPeriod(DynamicPeriod.Year, 0);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.LastYear:
                    SetPeriod(DynamicPeriod.Year, -1);
                    break;
                case SpreadsheetGear.DynamicFilterCriteria.YearToDate:
                    {
                        DateTime now = DateTime.Now;
                        int year = now.Year;
                        MinValue = ToSerial(new DateTime(year, 1, 1));
                        // MaxValue is the start of tomorrow, so with the half-open test in
                        // MatchesValue today counts as part of the year to date.
                        MaxValue = ToSerial(now.AddDays(1));
                    }
                    break;
                }
            }

            /// <summary>
            /// Writes the type name from CriteriaToName. NaN marks an unset bound, so val and
            /// maxVal are omitted when NaN; an above-average filter, for example, has no maxVal
            /// after Resolve.
            /// </summary>
            internal override void WriteXml(XmlWriter writer)
            {
                writer.StartElement("dynamicFilter");
                writer.WriteAttribute("type", CriteriaToName(writer, Criteria));
                if (!double.IsNaN(MinValue))
                    writer.WriteDouble("val", MinValue);
                if (!double.IsNaN(MaxValue))
                    writer.WriteDouble("maxVal", MaxValue);
                writer.EndElement();
            }

            // parser

            private static SpreadsheetGear.DynamicFilterCriteria ReadCriteria(IXmlReader reader, string name)
            {
                // Maps the XML type attribute to a criteria value, and must stay the exact inverse
                // of CriteriaToName. "null" maps to the zero criteria. An unknown name is passed
                // to reader.Unexpected, and if that returns, the method also returns zero.
                switch (name)
                {
                case "null":
                    return 0;
                case "aboveAverage":
                    return SpreadsheetGear.DynamicFilterCriteria.AboveAverage;
                case "belowAverage":
                    return SpreadsheetGear.DynamicFilterCriteria.BelowAverage;
                case "tomorrow":
                    return SpreadsheetGear.DynamicFilterCriteria.Tomorrow;
                case "today":
                    return SpreadsheetGear.DynamicFilterCriteria.Today;
                case "yesterday":
                    return SpreadsheetGear.DynamicFilterCriteria.Yesterday;
                case "nextWeek":
                    return SpreadsheetGear.DynamicFilterCriteria.NextWeek;
                case "thisWeek":
                    return SpreadsheetGear.DynamicFilterCriteria.ThisWeek;
                case "lastWeek":
                    return SpreadsheetGear.DynamicFilterCriteria.LastWeek;
                case "nextMonth":
                    return SpreadsheetGear.DynamicFilterCriteria.NextMonth;
                case "thisMonth":
                    return SpreadsheetGear.DynamicFilterCriteria.ThisMonth;
                case "lastMonth":
                    return SpreadsheetGear.DynamicFilterCriteria.LastMonth;
                case "nextQuarter":
                    return SpreadsheetGear.DynamicFilterCriteria.NextQuarter;
                case "thisQuarter":
                    return SpreadsheetGear.DynamicFilterCriteria.ThisQuarter;
                case "lastQuarter":
                    return SpreadsheetGear.DynamicFilterCriteria.LastQuarter;
                case "nextYear":
                    return SpreadsheetGear.DynamicFilterCriteria.NextYear;
                case "thisYear":
                    return SpreadsheetGear.DynamicFilterCriteria.ThisYear;
                case "lastYear":
                    return SpreadsheetGear.DynamicFilterCriteria.LastYear;
                case "yearToDate":
                    return SpreadsheetGear.DynamicFilterCriteria.YearToDate;
                case "Q1":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter1;
                case "Q2":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter2;
                case "Q3":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter3;
                case "Q4":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter4;
                case "M1":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJanuary;
                case "M2":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodFebruary;
                case "M3":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMarch;
                case "M4":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodApril;
                case "M5":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMay;
                case "M6":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJune;
                case "M7":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJuly;
                case "M8":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodAugust;
                case "M9":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodSeptember;
                case "M10":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodOctober;
                case "M11":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodNovember;
                case "M12":
                    return SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodDecember;
                default:
                    reader.Unexpected();
                    break;
                }

                return 0;
            }

            /// <summary>
            /// Inverse of ReadCriteria. A value that is not listed is written as "null", which
            /// reads back as the zero criteria.
            /// </summary>
            private static string CriteriaToName(XmlWriter writer, SpreadsheetGear.DynamicFilterCriteria criteria)
            {
                switch (criteria)
                {
                case 0: return "null";
                case SpreadsheetGear.DynamicFilterCriteria.AboveAverage: return "aboveAverage";
                case SpreadsheetGear.DynamicFilterCriteria.BelowAverage: return "belowAverage";
                case SpreadsheetGear.DynamicFilterCriteria.Tomorrow: return "tomorrow";
                case SpreadsheetGear.DynamicFilterCriteria.Today: return "today";
                case SpreadsheetGear.DynamicFilterCriteria.Yesterday: return "yesterday";
                case SpreadsheetGear.DynamicFilterCriteria.NextWeek: return "nextWeek";
                case SpreadsheetGear.DynamicFilterCriteria.ThisWeek: return "thisWeek";
                case SpreadsheetGear.DynamicFilterCriteria.LastWeek: return "lastWeek";
                case SpreadsheetGear.DynamicFilterCriteria.NextMonth: return "nextMonth";
                case SpreadsheetGear.DynamicFilterCriteria.ThisMonth: return "thisMonth";
                case SpreadsheetGear.DynamicFilterCriteria.LastMonth: return "lastMonth";
                case SpreadsheetGear.DynamicFilterCriteria.NextQuarter: return "nextQuarter";
                case SpreadsheetGear.DynamicFilterCriteria.ThisQuarter: return "thisQuarter";
                case SpreadsheetGear.DynamicFilterCriteria.LastQuarter: return "lastQuarter";
                case SpreadsheetGear.DynamicFilterCriteria.NextYear: return "nextYear";
                case SpreadsheetGear.DynamicFilterCriteria.ThisYear: return "thisYear";
                case SpreadsheetGear.DynamicFilterCriteria.LastYear: return "lastYear";
                case SpreadsheetGear.DynamicFilterCriteria.YearToDate: return "yearToDate";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter1: return "Q1";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter2: return "Q2";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter3: return "Q3";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter4: return "Q4";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJanuary: return "M1";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodFebruary: return "M2";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMarch: return "M3";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodApril: return "M4";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMay: return "M5";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJune: return "M6";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJuly: return "M7";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodAugust: return "M8";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodSeptember: return "M9";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodOctober: return "M10";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodNovember: return "M11";
                case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodDecember: return "M12";
                }

                return "null";
            }
        }

        /// <summary>
        /// Keeps rows by the conditional-formatting icon shown in the filter column's cell. A null
        /// IconValue means the "no icon" filter.
        /// </summary>
        internal class IconFilter : FilterCriterion
        {
            /// <summary>
            /// Null when built with the one-argument constructor, or when the XML has no iconId.
            /// GetOperator then reports NoIcon.
            /// </summary>
            private IconRef IconValue;

            internal IconFilter(Filter filter)
                : base(filter)
            {
            }

            internal IconFilter(Filter filter, IconRef icon)
                : base(filter)
            {
                IconValue = icon;
            }

            /// <summary>
            /// Instead of sharing the source's IconRef, the copy looks it up again by set and index
            /// in the target filter's workbook. It then refers to that workbook's instance.
            /// </summary>
            internal override FilterCriterion Clone(Filter filter)
            {
                IconFilter copy = new IconFilter(filter);
                if (IconValue != null)
                {
                    copy.IconValue = filter.Owner.Worksheet.Book.GetIconRefs().GetIconRef(IconValue.GetIconSet(), IconValue.GetIndex());
                }
                return copy;
            }

            // filtering

            internal override RuleComparer.CellFlags GetKind()
            {
                return RuleComparer.CellFlags.Flag2;
            }

            internal override bool IsMultiValue()
            {
                return false;
            }

            /// <summary>
            /// The operator is derived only from whether IconValue is null, never stored on its
            /// own.
            /// </summary>
            internal override SpreadsheetGear.AutoFilterOperator GetOperator()
            {
                if (IconValue == null)
                    return SpreadsheetGear.AutoFilterOperator.NoIcon;
                return SpreadsheetGear.AutoFilterOperator.Icon;
            }

            internal override object GetValue()
            {
                return IconValue;
            }

            /// <summary>
            /// Every Matches method ignores the cell's value and type and defers to
            /// MatchesCellIcon, so numbers, text, booleans and errors are all judged by icon alone.
            /// </summary>
            internal override bool MatchesRow(int row, int column)
            {
                return MatchesCellIcon(row, column);
            }

            internal override bool MatchesRecord(int row, int column, SparseMap text)
            {
                return MatchesCellIcon(row, column);
            }

            internal override bool MatchesValue(int row, int column, double value)
            {
                return MatchesCellIcon(row, column);
            }

            internal override bool MatchesBool(int row, int column, bool value)
            {
                return MatchesCellIcon(row, column);
            }

            internal override bool MatchesError(int row, int column, SpreadsheetGear.ValueError value)
            {
                return MatchesCellIcon(row, column);
            }

            /// <summary>
            /// Asks the worksheet for the cell's conditional display. The bar and icon come back
            /// through ref parameters, and only the icon is used. Only the Icon values are
            /// compared, not the icon sets, so an equal icon from any set passes.
            /// </summary>
            private bool MatchesCellIcon(int row, int column)
            {
                Worksheet2 worksheet = Parent.Owner.Worksheet;
                BarGeometry bar = BarGeometry.Empty;
                CellIconInfo iconInfo = CellIconInfo.Empty;
                bool hasBar = false;
                bool hasIcon = false;
                worksheet.GetConditionalDisplay(row, column, ref bar, ref iconInfo, ref hasBar, ref hasIcon);
                if (GetOperator() == SpreadsheetGear.AutoFilterOperator.Icon)
                    return iconInfo.Icon == IconValue.GetIcon();
                else
                    return iconInfo.Icon == SpreadsheetGear.Icon.NoCellIcon;
            }

            // parser

            internal void ReadIconFilter(IXmlReader reader)
            {
                // The defaults mean that a missing iconId, left at -1, keeps IconValue as it was,
                // which is null for a new filter. A missing iconSet falls back to ThreeArrows. Any
                // other attribute goes to reader.Unexpected.
                SpreadsheetGear.IconSet iconSet = SpreadsheetGear.IconSet.ThreeArrows;
                int iconId = -1;

                reader.ReadAttributes(new ReaderCallback(
                    delegate {
                        switch (reader.LocalName())
                        {
                        case "iconSet":
                            iconSet = IconRef.IconSetView.FromName(reader.ReadString());
                            break;

                        case "iconId":
                            iconId = reader.ReadInt();
                            break;

                        default:
                            reader.Unexpected();
                            break;
                        }
                    }));

                if (iconId != -1)
                {
                    // Looks the icon up by set and index in the owning workbook's IconSets. The
                    // "as" cast yields null if the entry is not an IconRef, which turns this into
                    // a NoIcon filter.
                    IconValue = (object)OwnerWorkbook().IconSets[iconSet][iconId] as IconRef;
                }
            }

            // serialize

            internal override void WriteXml(XmlWriter writer)
            {
                // For NoIcon it writes ThreeArrows as the set and omits iconId. ReadIconFilter
                // reads this back as no icon, so the operator survives a round trip.
                writer.StartElement("iconFilter");
                SpreadsheetGear.IconSet iconSet;
                int iconId;
                if (GetOperator() == SpreadsheetGear.AutoFilterOperator.Icon)
                {
                    iconSet = IconValue.GetIconSet();
                    iconId = IconValue.GetIndex();
                }
                else
                {
                    iconSet = SpreadsheetGear.IconSet.ThreeArrows;
                    iconId = -1;
                }
                writer.WriteAttribute("iconSet", IconRef.IconSetView.ToName(iconSet));

                if (iconId != -1)
                    writer.WriteInt("iconId", iconId);

                writer.EndElement();
            }

            /// <summary>
            /// Workbook reached through Parent.Owner.Worksheet, the same path MatchesCellIcon uses
            /// for the worksheet.
            /// </summary>
            private SpreadsheetGear.IWorkbook OwnerWorkbook()
            {
                return Parent.Owner.Worksheet.Book;
            }
        }
    }
}
}
