/*
 * Extends a series of cells along one row or column for an auto-fill or data-series request. A
 * FillState is set up by Initialize and fed one cell at a time through Advance. Advance groups
 * neighbouring cells into a run that shares one FillOutcome. When the run breaks, it closes the
 * old run with FinishSeries and returns a new state seeded with the current cell, so callers must
 * keep the returned object. FinishSeries derives start, step and counter from the run's collected
 * values. FillRange then reads those fields and writes the fill cells, either by projecting
 * numbers, dates, weekdays, numbered text or list items, or by copying the run's block.
 */
using SSG = SpreadsheetGear;
using System;
using System.Collections.Generic;

internal partial class SheetObject : IRecordVisitor, SSG.IWorksheet, SSG.ISheet, SSG.IPrintable, SSG.Advanced.Cells.IValues, SSG.IWorksheetWindowInfos, IWorkbookPart, SSG.ITab, IAttachable<SheetObject>
{
    private partial struct FillRequest
    {
        private partial class FillState
        {
            /// <summary>
            /// Holds the run's text with the number taken out, so that textStart splits it into the
            /// part before the number and the part after it. For a Sequence run it holds the
            /// matched list text instead. Advance parses later cells into the job's scratch buffer
            /// so this stays intact.
            /// </summary>
            private CharBuffer text = CharBuffer.hvj;

            /// <summary>
            /// Highest index covered by the run. It assumes firstIndex is the low end, which
            /// FinishSeries ensures for backward runs.
            /// </summary>
            private int LastIndex()
            {
                return firstIndex + runLength - 1;
            }

            /// <summary>
            /// Must run before the first Advance; the forward flag is kept in the field foo and
            /// sets the sign of the default steps.
            /// </summary>
            internal void Initialize(FillRequest request, int fixedIndex, bool isRowWise, bool forward)
            {
                this.request = request;
                this.fixedIndex = fixedIndex;
                this.isRowWise = isRowWise;
                this.foo = forward;
            }

            /// <summary>
            /// Two formats are compatible when their categories are equal, or when one has flag ᜁ
            /// and the other has ᜂ. Failing both, matching is decided by which mask bits either
            /// side carries. Advance uses this to decide whether a cell may extend the current run.
            /// </summary>
            private bool AreCompatible(FormatCollection first, FormatCollection second)
            {
                FormatCollection.FormatCategory firstCategory = first.ᜏ();
                FormatCollection.FormatCategory secondCategory = second.ᜏ();
                if (firstCategory == secondCategory)
                {
                    return true;
                }
                if ((firstCategory & FormatCollection.FormatCategory.ᜁ) != 0)
                {
                    if ((secondCategory & FormatCollection.FormatCategory.ᜂ) != 0)
                    {
                        return true;
                    }
                }
                else if ((secondCategory & FormatCollection.FormatCategory.ᜁ) != 0)
                {
                    if ((firstCategory & FormatCollection.FormatCategory.ᜂ) != 0)
                    {
                        return true;
                    }
                }
                else
                {
                    // If either category has a bit in mask 384, both must agree on whether ᜈ or ᜉ
                    // is set.
                    if ((((ushort)firstCategory | (ushort)secondCategory) & 384) != 0)
                    {
                        return ((firstCategory & (FormatCollection.FormatCategory.ᜈ | FormatCollection.FormatCategory.ᜉ)) != 0)
                            == ((secondCategory & (FormatCollection.FormatCategory.ᜈ | FormatCollection.FormatCategory.ᜉ)) != 0);
                    }
                    // Otherwise, if either has bit 64, both must agree on that bit alone.
                    if ((((ushort)firstCategory | (ushort)secondCategory) & 64) != 0)
                    {
                        return ((ushort)firstCategory & 64) == ((ushort)secondCategory & 64);
                    }
                }
                return false;
            }

            /// <summary>
            /// Consumes one cell at index and returns the state that now owns it: this when the
            /// cell extends the run, or a fresh state when it breaks the run. The first call on an
            /// empty run only records the seed cell and its parse result.
            /// </summary>
            internal FillState Advance(int index, គ cell, ref គ.afx location, ref គ.agd entry, FormatCollection formats)
            {
                // When request.ᜈ is set, cells join the run whatever their format, and every
                // non-Failed seed is treated as Failed.
                bool copyOnly = request.ᜈ;
                if (runLength == 0)
                {
                    firstIndex = index;
                    runLength = 1;
                    this.range = formats;
                    numericStep = foo ? 1 : -1;
                    // The seed's pieces (text, textStart, textDigits, numericValue, listItems,
                    // listIndex) become the reference that later cells are compared against.
                    outcome = ParseCell(cell, ref location, ref entry, ref this.text, out textStart, out textDigits, out numericValue, out listItems, out listIndex);
                    if (outcome == FillOutcome.Failed)
                    {
                        // Failed seeds contribute their value at run position 1, which is the
                        // first entry of steps.
                        AddValue(entry.ᜅ());
                    }
                    else if (copyOnly)
                    {
                        outcome = FillOutcome.Failed;
                    }
                    else if (outcome == FillOutcome.Sequence)
                    {
                        // The list step starts at ±1 and is replaced once a second list cell is
                        // seen.
                        listStep = numericStep;
                        ClassifyCase(ref this.text);
                    }
                    return this;
                }
                if (AreCompatible(formats, this.range) | copyOnly)
                {
                    int prefixLength, digitCount;
                    long number;
                    List<string> list;
                    int listPosition;
                    CalculationJob job = this.ᜂ().era;
                    // Parsed into the shared scratch buffer so the run's stored text is not
                    // overwritten before the comparison.
                    FillOutcome cellOutcome = ParseCell(cell, ref location, ref entry, ref this.ᜂ().era.scratchBuffer, out prefixLength, out digitCount, out number, out list, out listPosition);
                    if (cellOutcome == outcome)
                    {
                        switch (cellOutcome)
                        {
                            case FillOutcome.Unchanged:
                            case FillOutcome.Invalid:
                                runLength++;
                                return this;
                            case FillOutcome.Failed:
                                runLength++;
                                AddValue(entry.ᜅ());
                                return this;
                            case FillOutcome.Sequence:
                                // List cells extend the run only when they resolve to the same
                                // list object; reference equality is used.
                                if (listItems == list)
                                {
                                    runLength++;
                                    if (runLength == 2)
                                    {
                                        // Two equal list items in a row make the run a plain copy
                                        // instead of a sequence.
                                        if (listIndex == listPosition)
                                        {
                                            outcome = FillOutcome.Unchanged;
                                            return this;
                                        }
                                        if (listIndex < listPosition)
                                        {
                                            // The step is the forward distance in the list,
                                            // wrapping around the end. For example, with 7 items,
                                            // a move from index 5 to index 1 gives 7 − (5 − 1) =
                                            // 3.
                                            listStep = listPosition - listIndex;
                                        }
                                        else
                                        {
                                            listStep = list.Count - (listIndex - listPosition);
                                        }
                                    }
                                    // Each further item must sit exactly one step after the
                                    // previous one, modulo the list length; otherwise the run
                                    // falls back to copying.
                                    if ((listIndex + listStep) % list.Count == listPosition)
                                    {
                                        listIndex = listPosition;
                                        // In a backward run the cell reached last becomes the
                                        // template, so its case pattern replaces the seed's.
                                        if (!foo)
                                        {
                                            ClassifyCase(ref this.ᜂ().era.scratchBuffer);
                                        }
                                        return this;
                                    }
                                    outcome = FillOutcome.Unchanged;
                                    return this;
                                }
                                break;
                            default:
                                // Numbered text continues the run only when the text around the
                                // number matches per ᜆ and the number starts at the same offset.
                                if (job.scratchBuffer.ᜆ(ref this.text) && prefixLength == textStart)
                                {
                                    runLength++;
                                    if (runLength == 2)
                                    {
                                        // The step is set by the first two numbers and cast to
                                        // int. For example, "Item 3" then "Item 5" gives a step of
                                        // 2.
                                        numericStep = (int)(number - numericValue);
                                    }
                                    // Later numbers must keep that same step, or the run degrades
                                    // to copying while still growing.
                                    if (number == numericValue + numericStep)
                                    {
                                        numericValue = number;
                                        return this;
                                    }
                                    outcome = FillOutcome.Unchanged;
                                    return this;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // A numbered-text cell may join an Unchanged run if the run's stored text
                        // or digit count is non-empty.
                        if (cellOutcome == FillOutcome.Textual && outcome == FillOutcome.Unchanged && this.text.ᜇ() + textDigits != 0)
                        {
                            runLength++;
                            return this;
                        }
                        // Cells whose entry reports ᜂ join a Failed run without adding a value, so
                        // steps and runLength drift apart. FinishSeries checks for that gap.
                        if (outcome == FillOutcome.Failed && entry.ᜂ())
                        {
                            runLength++;
                            return this;
                        }
                        if (outcome == FillOutcome.Failed & copyOnly)
                        {
                            runLength++;
                            return this;
                        }
                    }
                }
                // Any other mismatch closes this run and starts a new one at the current cell. The
                // new state's first Advance cannot fail, because its runLength is zero.
                FinishSeries(false);
                FillState next = new FillState();
                next.Initialize(request, fixedIndex, isRowWise, foo);
                next.Advance(index, cell, ref location, ref entry, formats);
                return next;
            }

            /// <summary>
            /// Picks how list items are cased from how many characters satisfy locale.ᜋ. If all do,
            /// Capitalize is chosen; if only the first does, ToUpper; otherwise ToLower. An empty
            /// value counts as all-matching.
            /// </summary>
            private void ClassifyCase(ref CharBuffer value)
            {
                bool firstMatches = false;
                int matchCount = 0;
                int length = value.ᜇ();
                ParserContext locale = this.ᜂ().era.GetLocaleInfo();
                for (int i = 0; i < length; i++)
                {
                    if (locale.ᜋ(value.ᜄ(i)))
                    {
                        matchCount++;
                        if (i == 0)
                        {
                            firstMatches = true;
                        }
                    }
                }
                if (matchCount == length)
                {
                    caseMode = ListCase.Capitalize;
                    return;
                }
                if (firstMatches)
                {
                    caseMode = ListCase.ToUpper;
                    return;
                }
                caseMode = ListCase.ToLower;
            }

            /// <summary>
            /// Writes cells from position toward end and advances position past the last cell
            /// written. It returns false when the run is Invalid or a stop value is crossed, which
            /// tells the caller to stop.
            /// </summary>
            internal bool FillRange(ref int position, int end, int count)
            {
                if (outcome == FillOutcome.Invalid)
                {
                    return false;
                }
                int direction;
                if (foo)
                {
                    direction = 1;
                    // With several runs, or with a run that is not a plain copy, each call covers
                    // at most runLength cells. For example, position 10, end 20 and runLength 3
                    // clamp end to 12. A lone Unchanged run may fill the whole span in one paste.
                    if (end - position + 1 > runLength && (count > 1 || outcome != FillOutcome.Unchanged))
                    {
                        end = position + runLength - 1;
                    }
                }
                else
                {
                    direction = -1;
                    if (position - end + 1 > runLength)
                    {
                        if (count > 1 || outcome != FillOutcome.Unchanged)
                        {
                            end = position - runLength + 1;
                        }
                    }
                }
                int sourceRow, sourceColumn, originRow, originColumn;
                // Copy runs are written with a single block paste instead of cell by cell.
                if (outcome == FillOutcome.Unchanged)
                {
                    Area source, target;
                    if (isRowWise)
                    {
                        source = new Area(firstIndex, fixedIndex, LastIndex(), fixedIndex);
                        if (foo)
                        {
                            target = new Area(position, fixedIndex, end, fixedIndex);
                        }
                        else
                        {
                            target = new Area(end, fixedIndex, position, fixedIndex);
                            // When filling backward into a span shorter than the source per ᜍ, the
                            // source start is moved to ᜌ − target.ᜍ + 1, so that the trailing
                            // cells nearest the target are copied.
                            if (target.ᜍ() < source.ᜍ())
                            {
                                source.ᜂ(source.ᜌ() - target.ᜍ() + 1);
                            }
                        }
                    }
                    else
                    {
                        source = new Area(fixedIndex, firstIndex, fixedIndex, LastIndex());
                        if (foo)
                        {
                            target = new Area(fixedIndex, position, fixedIndex, end);
                        }
                        else
                        {
                            target = new Area(fixedIndex, end, fixedIndex, position);
                            if (target.ᜅ() < source.ᜅ())
                            {
                                source.ᜀ(source.ᜄ() - target.ᜅ() + 1);
                            }
                        }
                    }
                    aiy pasteState = aiy.ᜀ;
                    this.ᜂ().ᜀ(this.ᜂ(), source.ᜋ(), source.ᜃ(), source.ᜌ(), source.ᜄ(), target.ᜋ(), target.ᜃ(), target.ᜌ(), target.ᜄ(), true, false, false, true, true, false, false, SSG.PasteOperation.None, false, ref pasteState, false, false, false, false, false);
                    // Position jumps past the whole pasted span in one step.
                    position = end + direction;
                    return true;
                }
                // The template cell starts at the run end nearest the fill direction and then
                // cycles through the run, one cell per written cell.
                sourceRow = foo ? firstIndex : LastIndex();
                sourceColumn = fixedIndex;
                if (!isRowWise)
                {
                    sourceColumn = sourceRow;
                    sourceRow = fixedIndex;
                }
                originRow = sourceRow;
                originColumn = sourceColumn;
                // Both bounds are inclusive; the comparison flips with direction.
                while (foo ? position <= end : position >= end)
                {
                    int row = position;
                    int column = fixedIndex;
                    if (!isRowWise)
                    {
                        row = fixedIndex;
                        column = position;
                    }
                    CalculationJob job = this.ᜂ().era;
                    switch (outcome)
                    {
                        case FillOutcome.Failed:
                        case FillOutcome.Dated:
                        case FillOutcome.Weekdays:
                        {
                            // In a patterned run, source cells that fail the ᜦ check leave their
                            // target handled by ᜀ(..., false) instead of a projected value. A
                            // linear-fit run still advances counter so later values stay in
                            // position.
                            if (isPatterned && !this.ᜂ().ᜦ(sourceRow, sourceColumn))
                            {
                                if (isLinearFit)
                                {
                                    counter++;
                                }
                                this.ᜂ().ᜀ(row, column, row, column, false);
                            }
                            else
                            {
                                double value = NextValue();
                                // Values rejected by SortMath.ᜃ are written as a #NUM! error
                                // instead of a number.
                                if (!SortMath.ᜃ(ref value))
                                {
                                    ((IRecordVisitor)this.ᜂ()).ᜁ(row, column, SSG.ValueError.Num);
                                }
                                else
                                {
                                    // Crossing the request's stop value, request.ᜇ, in the
                                    // direction of step ends the whole fill without writing the
                                    // cell.
                                    if (step >= 0d ? value > request.ᜇ : value < request.ᜇ)
                                    {
                                        return false;
                                    }
                                    ((IRecordVisitor)this.ᜂ()).ᜀ(row, column, value, true);
                                }
                            }
                            break;
                        }
                        case FillOutcome.Sequence:
                        {
                            // Negative steps can make the remainder negative, which the loop below
                            // wraps back into range.
                            listIndex = (listIndex + listStep) % listItems.Count;
                            while (listIndex < 0)
                            {
                                listIndex += listItems.Count;
                            }
                            string item = listItems[listIndex];
                            job.scratchBuffer.ᜅ(item);
                            char first = job.scratchBuffer.ᜄ(0);
                            ParserContext locale = job.GetLocaleInfo();
                            bool firstMatches = locale.ᜋ(first);
                            // The stored case mode is applied to the item's first character, or to
                            // the whole buffer for Capitalize.
                            switch (caseMode)
                            {
                                case ListCase.ToLower:
                                    if (firstMatches)
                                    {
                                        job.scratchBuffer.ᜀ(0, locale.ᜏ(first));
                                    }
                                    break;
                                case ListCase.ToUpper:
                                    if (!firstMatches)
                                    {
                                        job.scratchBuffer.ᜀ(0, locale.ᜎ(first));
                                    }
                                    break;
                                case ListCase.Capitalize:
                                    job.scratchBuffer.ᜂ(locale);
                                    break;
                            }
                            this.ᜂ().ᜀ(row, column, ref job.scratchBuffer);
                            break;
                        }
                        default:
                        {
                            // Each numbered cell is rebuilt as prefix + number + suffix, starting
                            // from the prefix of the run's text.
                            job.scratchBuffer.ᜁ(ref this.text, 0, textStart);
                            // Positive steps stop adding once the next step would pass
                            // long.MaxValue, which leaves the number unchanged.
                            if (numericStep > 0)
                            {
                                if (numericValue <= long.MaxValue - numericStep)
                                {
                                    numericValue += numericStep;
                                }
                            }
                            else
                            {
                                numericValue += numericStep;
                                // Falling below zero flips the step and bounces back. For example,
                                // value 1 with step −2 gives −1, then the step becomes 2 and the
                                // value becomes 3.
                                if (numericValue < 0L)
                                {
                                    numericStep = Math.Abs(numericStep);
                                    numericValue += numericStep * 2;
                                }
                            }
                            job.scratchBuffer.ᜀ(numericValue);
                            // The number is left-padded with zeros to the seed's digit count. For
                            // example, prefix "A", 3 digits and value 7 give "A" + "007".
                            int padding = textDigits - (job.scratchBuffer.ᜇ() - textStart);
                            if (padding > 0)
                            {
                                job.scratchBuffer.ᜀ(textStart, '0', padding);
                            }
                            // The suffix, the text after textStart, is appended after the number.
                            job.scratchBuffer.ᜀ(ref this.text, textStart, this.text.ᜇ() - textStart);
                            this.ᜂ().ᜀ(row, column, ref job.scratchBuffer);
                            // The source cell's ᜎ flag is carried to the target through ᜄ.
                            if (this.ᜂ().eqb(sourceRow, sourceColumn).ᜎ())
                            {
                                this.ᜂ().ᜄ(row, column, true);
                            }
                            break;
                        }
                    }
                    // When request.ᜄ is 0, the format comes from the cycling source cell;
                    // otherwise every target takes the run's first cell's format together with the
                    // run's format collection.
                    if (request.ᜄ == 0)
                    {
                        this.ᜂ().ᜀ(row, column, this.ᜂ().eqb(sourceRow, sourceColumn));
                    }
                    else
                    {
                        this.ᜂ().ᜀ(row, column, this.ᜂ().eqb(originRow, originColumn), this.range);
                    }
                    // The template advances along the run and wraps to the other end, so a 3-cell
                    // pattern repeats every 3 targets.
                    if (isRowWise)
                    {
                        if (foo)
                        {
                            if (++sourceRow > LastIndex())
                            {
                                sourceRow = firstIndex;
                            }
                        }
                        else if (--sourceRow < firstIndex)
                        {
                            sourceRow = LastIndex();
                        }
                    }
                    else if (foo)
                    {
                        if (++sourceColumn > LastIndex())
                        {
                            sourceColumn = firstIndex;
                        }
                    }
                    else if (--sourceColumn < firstIndex)
                    {
                        sourceColumn = LastIndex();
                    }
                    position = position + direction;
                }
                return true;
            }

            /// <summary>
            /// Turns a closed run into projection parameters. For Failed runs it derives start,
            /// step and counter from the collected values and the request. Other outcomes are left
            /// unchanged, except that Chronological requests make them Invalid. allowCopy lets a
            /// lone AutoFill value that is neither date nor pattern become a copy.
            /// </summary>
            internal void FinishSeries(bool allowCopy)
            {
                // If the run was visited from its high end, firstIndex is rebased to the low end
                // so LastIndex and the Area spans cover it. For example, 10 with runLength 3
                // becomes 8.
                if (!foo)
                {
                    firstIndex = firstIndex - runLength + 1;
                }
                if (outcome == FillOutcome.Failed)
                {
                    // A Failed run with no collected values has nothing to project.
                    if (values == null)
                    {
                        outcome = FillOutcome.Invalid;
                        return;
                    }
                    start = values[0];
                    step = request.ᜆ;
                    counter = values.Count;
                    // With one value there is nothing to fit, so the step comes from request.ᜆ.
                    // Start is pre-shifted back one step, because NextValue increments counter
                    // before use. For example, seed 5, step 1 and counter 1 first yield 2·1 + 4 =
                    // 6.
                    if (counter == 1)
                    {
                        // For linear series whose first value was not at run position 1, start is
                        // moved back to align with the run start.
                        if (steps != null && request.ᜄ == SSG.DataSeriesType.DataSeriesLinear)
                        {
                            start -= steps[0] - 1;
                        }
                        switch (request.ᜄ)
                        {
                            case SSG.DataSeriesType.AutoFill:
                                if (range.ᜈ())
                                {
                                    if (range.ᜎ())
                                    {
                                        // For formats where range reports ᜈ and ᜎ, the default
                                        // step is one hour, that is ±1/24 of a day, with the sign
                                        // following the fill direction.
                                        step = foo ? 0.041666666666666664 : -0.041666666666666664;
                                    }
                                }
                                else if (runLength > 1 && request.ᜄ == 0)
                                {
                                    // A single value inside a longer run under request kind 0 is
                                    // repeated as a pattern rather than stepped.
                                    isPatterned = true;
                                }
                                else if (allowCopy)
                                {
                                    outcome = FillOutcome.Unchanged;
                                }
                                start -= step;
                                break;
                            case SSG.DataSeriesType.Chronological:
                                // The seed serial is split into date parts using the workbook's
                                // 1904 setting, and the result is kept in date for NextValue.
                                date.ᜃ(start, this.ᜂ().erc.Date1904);
                                switch (request.ᜅ)
                                {
                                    case SSG.DataSeriesDate.Day:
                                        start -= step;
                                        break;
                                    case SSG.DataSeriesDate.Month:
                                        outcome = FillOutcome.Dated;
                                        // The time of day is rounded to whole seconds and kept as
                                        // a day fraction, while start becomes a month index, so
                                        // that months are stepped as whole numbers.
                                        timeFraction = Math.Round((start - Math.Floor(start)) * 24d * 60d * 60d) / 86400d;
                                        start = MonthIndex(ref date) - step;
                                        break;
                                    case SSG.DataSeriesDate.Weekday:
                                        // Weekday stepping is used only when start is in [0, 1) or
                                        // ធ.ᜂ accepts it; otherwise it falls back to plain day
                                        // steps.
                                        if ((start >= 0d && start < 1d) || ធ.ᜂ(start, this.ᜂ().erc.Date1904))
                                        {
                                            start += WeekdayBias;
                                            outcome = FillOutcome.Weekdays;
                                            weekCount = (int)(start / 7d);
                                            weekday = (int)start % 7;
                                            // Positions past 4 in the 7-day cycle snap to 4 going
                                            // forward, or to 0 of the following week going
                                            // backward.
                                            if (weekday > 4)
                                            {
                                                if (step >= 0d)
                                                {
                                                    weekday = 4;
                                                }
                                                else
                                                {
                                                    weekday = 0;
                                                    weekCount++;
                                                }
                                            }
                                            // The weekday counter restarts at 0 because NextValue
                                            // counts workdays from the seed.
                                            counter = 0;
                                        }
                                        else
                                        {
                                            start -= step;
                                        }
                                        break;
                                    case SSG.DataSeriesDate.Year:
                                        outcome = FillOutcome.Dated;
                                        timeFraction = Math.Round((start - Math.Floor(start)) * 24d * 60d * 60d) / 86400d;
                                        step *= 12d;
                                        start = MonthIndex(ref date) - step;
                                        break;
                                }
                                break;
                            default:
                                start -= step;
                                break;
                        }
                    }
                    else
                    {
                        // For date-formatted runs, the values are tested for a constant month step
                        // with matching days, or with both days at month end, or failing that a
                        // constant time delta.
                        if (!request.ᜈ && range.ᜈ())
                        {
                            bool date1904 = this.ᜂ().erc.Date1904;
                            date.ᜃ(values[0], date1904);
                            ធ current = default(ធ);
                            current.ᜃ(values[1], date1904);
                            int monthStep = 0;
                            int dayDelta = current.ᜆ() - date.ᜆ();
                            // When both of the first two dates satisfy ᜈ, the run is treated as
                            // month-end stepping and day differences are ignored.
                            isMonthEnd = current.ᜈ() && date.ᜈ();
                            if (isMonthEnd)
                            {
                                dayDelta = 0;
                            }
                            double timeDelta = current.gwa() - date.gwa();
                            if (dayDelta == 0)
                            {
                                monthStep = MonthIndex(ref current) - MonthIndex(ref date);
                            }
                            for (int i = 2; i < values.Count; i++)
                            {
                                int previousMonth = MonthIndex(ref current);
                                int previousDay = current.ᜆ();
                                double previousTime = current.gwa();
                                current.ᜃ(values[i], date1904);
                                if (monthStep != 0)
                                {
                                    // A value keeps month stepping only if its day matches, or it
                                    // is again month-end, and its month index moves by the same
                                    // amount; the first mismatch drops back to delta checks.
                                    if ((current.ᜆ() == previousDay || (isMonthEnd && current.ᜈ())) && MonthIndex(ref current) - previousMonth == monthStep)
                                    {
                                        continue;
                                    }
                                    monthStep = 0;
                                }
                                // Any uneven delta makes the run a plain copy and ends processing.
                                if (current.gwa() - previousTime != timeDelta)
                                {
                                    outcome = FillOutcome.Unchanged;
                                    return;
                                }
                            }
                            // Surviving month steps are fitted on month indices, and NextValue
                            // converts them back to dates because the outcome is Dated.
                            if (monthStep != 0)
                            {
                                for (int i = 0; i < values.Count; i++)
                                {
                                    current.ᜃ(values[i], date1904);
                                    values[i] = (double)MonthIndex(ref current);
                                }
                                outcome = FillOutcome.Dated;
                            }
                        }
                        // Growth series are fitted on logarithms and converted back after the fit.
                        if (request.ᜄ == SSG.DataSeriesType.Growth)
                        {
                            for (int i = 0; i < values.Count; i++)
                            {
                                values[i] = Math.Log(values[i]);
                            }
                        }
                        // The fit uses each value's run position from steps as x.
                        SortMath.ᜀ(steps, values, out step, out start);
                        if (request.ᜄ == SSG.DataSeriesType.Growth)
                        {
                            step = Math.Exp(step);
                            // Start is placed one step before the first value, matching the
                            // pre-increment in NextValue.
                            start = Math.Exp(start) * step - step;
                        }
                        else if (request.ᜄ == 0 && runLength != steps.Count)
                        {
                            // When some run cells had no value, the fit over run positions is
                            // compared against a fit over consecutive positions 1..n.
                            List<int> positions = new List<int>(steps.Count);
                            double slope, intercept;
                            int fitWins, positionWins;
                            bool fitIsWhole, positionIsWhole;
                            for (int i = 1; i <= steps.Count; i++)
                            {
                                positions.Add(i);
                            }
                            SortMath.ᜀ(positions, values, out slope, out intercept);
                            fitWins = 0;
                            positionWins = 0;
                            // Exact ties credit whichever fit has whole-number coefficients,
                            // possibly both.
                            fitIsWhole = Math.Floor(step) == step && Math.Floor(start) == start;
                            positionIsWhole = Math.Floor(slope) == slope && Math.Floor(intercept) == intercept;
                            for (int i = 0; i < positions.Count; i++)
                            {
                                double fitValue = start + steps[i] * step;
                                double positionValue = intercept + positions[i] * slope;
                                double actual = values[i];
                                // A fit whose prediction fails SortMath.ᜃ loses that value to the
                                // other fit.
                                if (SortMath.ᜃ(ref fitValue))
                                {
                                    if (SortMath.ᜃ(ref positionValue))
                                    {
                                        double difference = Math.Abs(fitValue - actual) - Math.Abs(positionValue - actual);
                                        if (difference < 0d)
                                        {
                                            fitWins++;
                                        }
                                        else if (difference > 0d)
                                        {
                                            positionWins++;
                                        }
                                        else
                                        {
                                            if (fitIsWhole)
                                            {
                                                fitWins++;
                                            }
                                            if (positionIsWhole)
                                            {
                                                positionWins++;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        fitWins++;
                                    }
                                }
                                else if (SortMath.ᜃ(ref positionValue))
                                {
                                    positionWins++;
                                }
                            }
                            isPatterned = true;
                            // The consecutive-position fit wins only with strictly more wins;
                            // otherwise the run-position fit is kept, and counter starts at
                            // runLength so projection continues past the run.
                            if (positionWins > fitWins)
                            {
                                step = slope;
                                start = intercept;
                            }
                            else
                            {
                                isLinearFit = true;
                                counter = runLength;
                            }
                        }
                        // A step or start that fails SortMath.ᜃ makes the run unusable.
                        if (!SortMath.ᜃ(ref step) || !SortMath.ᜃ(ref start))
                        {
                            outcome = FillOutcome.Invalid;
                            return;
                        }
                    }
                    // With request.ᜈ the projection restarts from counter 0.
                    if (request.ᜈ)
                    {
                        counter = 0;
                    }
                    // For growth, the first factor is folded into start, lastStep keeps the
                    // per-cell factor, and step is recomputed from counter through SortMath.ᜁ for
                    // NextValue.
                    if (request.ᜄ == SSG.DataSeriesType.Growth)
                    {
                        start += step;
                        lastStep = step;
                        step = SortMath.ᜁ(step, (double)counter);
                    }
                }
                else if (request.ᜄ == SSG.DataSeriesType.Chronological)
                {
                    outcome = FillOutcome.Invalid;
                }
            }

            /// <summary>
            /// Linear month number: year·12 plus the zero-based month. NextValue reverses it with %
            /// 12 and / 12.
            /// </summary>
            internal static int MonthIndex(ref ធ value)
            {
                return value.gwd() * 12 + value.ᜎ() - 1;
            }

            /// <summary>
            /// Collects a run value. steps is created only for request kind 0 or request.ᜈ, and
            /// records the run position of each value.
            /// </summary>
            internal void AddValue(double value)
            {
                if (values == null)
                {
                    values = new List<double>();
                    if (request.ᜄ == 0 || request.ᜈ)
                    {
                        steps = new List<int>();
                    }
                }
                values.Add(value);
                if (steps != null)
                {
                    steps.Add(runLength);
                }
            }

            /// <summary>
            /// Classifies one cell's content for filling and fills the out parameters with its
            /// parts. The results are: Failed for entry kinds 0 and 1; Textual for text containing
            /// a number; Sequence for text matched to a list; Invalid for text under non-zero
            /// request kinds; Unchanged otherwise.
            /// </summary>
            private FillOutcome ParseCell(គ cell, ref គ.afx location, ref គ.agd entry, ref CharBuffer prefix, out int prefixLength, out int digitCount, out long number, out List<string> list, out int listPosition)
            {
                prefixLength = 0;
                digitCount = 0;
                number = 0L;
                list = null;
                listPosition = 0;
                // Entries reporting ᜂ are always Unchanged.
                if (!entry.ᜂ())
                {
                    // Under request kind 0, a location reporting ᜁ is left as Unchanged; otherwise
                    // the location is re-resolved through the cell before the entry kind is read.
                    if (location.ᜁ())
                    {
                        if (request.ᜄ == 0)
                        {
                            return FillOutcome.Unchanged;
                        }
                        location.ᜂ(cell);
                        cell.ᜀ(location.gqh, ref location, ref entry);
                    }
                    PaneKind kind = entry.ᜄ();
                    switch (kind)
                    {
                        case PaneKind.Kind0:
                        case PaneKind.Kind1:
                            return FillOutcome.Failed;
                        case PaneKind.Kind2:
                        {
                            if (request.ᜄ != 0)
                            {
                                return FillOutcome.Invalid;
                            }
                            CharBuffer content = entry.ᜀ(cell, ref location, ref this.ᜂ().era.addressBuffer, false);
                            ReferenceParser parser = new ReferenceParser(this.ᜂ().eqi(), content, 0, content.ᜇ());
                            // First try: a number at the start of the text, skipping whatever hwc
                            // skips, followed by the end or a space.
                            int numberStart = parser.hwc();
                            if (parser.ᜀ(out number))
                            {
                                // digitCount is set only when nothing follows the number after
                                // whitespace, so "007" pads to 3 digits but "007 items" is not
                                // padded.
                                if (parser.ᜇ() || parser.ᜈ() == ' ')
                                {
                                    int numberEnd = parser.ᜊ();
                                    parser.hwc();
                                    if (parser.ᜇ())
                                    {
                                        digitCount = numberEnd - numberStart;
                                    }
                                    else
                                    {
                                        parser.ᜂ(numberEnd);
                                    }
                                    // The text before the number becomes the prefix, and parser.ᜀ
                                    // appends what follows it, forming prefix + suffix with the
                                    // number removed.
                                    prefix.ᜁ(ref content, 0, prefixLength = numberStart);
                                    parser.ᜀ(ref prefix);
                                    return FillOutcome.Textual;
                                }
                            }
                            // Second try: scan from the end, skipping trailing whitespace, for a
                            // final run of characters accepted by ParserContext.ᜅ.
                            int i = content.ᜇ();
                            while ((i = i - 1) >= 0)
                            {
                                char ch = content.ᜄ(i);
                                // The digit run is widened leftward to its first character so that
                                // the whole number is parsed.
                                if (ParserContext.ᜅ(ch))
                                {
                                    prefixLength = i;
                                    while (prefixLength > 0 && ParserContext.ᜅ(content.ᜄ(prefixLength - 1)))
                                    {
                                        prefixLength = prefixLength - 1;
                                    }
                                    parser = new ReferenceParser(this.ᜂ().eqi(), content, prefixLength, i + 1);
                                    if (parser.ᜀ(out number))
                                    {
                                        digitCount = parser.ᜊ() - prefixLength;
                                        prefix.ᜁ(ref content, 0, prefixLength);
                                        return FillOutcome.Textual;
                                    }
                                }
                                else if (!char.IsWhiteSpace(ch))
                                {
                                    break;
                                }
                            }
                            // Finally, non-empty text is looked up in the sheet's lists; a hit
                            // records the list and the item's position.
                            if (content.ᜇ() != 0)
                            {
                                this.ᜂ().ᜦ().ResolveNameReference(ref content, out list, out listPosition);
                                if (list != null)
                                {
                                    prefix.ᜅ(ref content);
                                    return FillOutcome.Sequence;
                                }
                            }
                            return FillOutcome.Unchanged;
                        }
                    }
                }
                return FillOutcome.Unchanged;
            }

            /// <summary>
            /// Returns the next projected value and advances counter, or NaN when the value cannot
            /// be represented.
            /// </summary>
            private double NextValue()
            {
                bool date1904 = this.ᜂ().erc.Date1904;
                double value, offset, result;
                // Weekday steps count only 5 of every 7 days. For example, with weekday 3,
                // weekCount 10 and step 1, counter 1 gives 10·7 + 4, and counter 2 carries into
                // week 11 at offset 0, which skips offsets 5 and 6.
                if (outcome == FillOutcome.Weekdays)
                {
                    counter = counter + 1;
                    offset = counter * step;
                    if (offset >= 0d)
                    {
                        double weeks = Math.Floor(offset / 5d);
                        offset = offset - weeks * 5d + weekday;
                        weeks += weekCount;
                        if (offset >= 5d)
                        {
                            weeks++;
                            offset -= 5d;
                        }
                        // The seed's time fraction is re-added and the bias added in FinishSeries
                        // is removed.
                        result = weeks * 7d + offset + (start - Math.Floor(start)) - WeekdayBias;
                    }
                    else
                    {
                        // Backward steps mirror the forward case and borrow a week when the offset
                        // goes negative.
                        offset = -offset;
                        double weeks = Math.Floor(offset / 5d);
                        offset = -(offset - weeks * 5d) + weekday;
                        weeks = weekCount - weeks;
                        if (offset < 0d)
                        {
                            weeks--;
                            offset += 5d;
                        }
                        result = weeks * 7d + offset + (start - Math.Floor(start)) - WeekdayBias;
                    }
                    return result;
                }
                // Linear series are computed from counter directly, so rounding does not
                // accumulate. Growth series multiply by a factor that itself grows by lastStep
                // each call.
                if (request.ᜄ != SSG.DataSeriesType.Growth)
                {
                    counter = counter + 1;
                    value = counter * step + start;
                }
                else
                {
                    value = start * step;
                    step *= lastStep;
                }
                if (!SortMath.ᜃ(ref value))
                {
                    return double.NaN;
                }
                // Dated values are month indices, which are turned back into serial dates with the
                // seed's day and time of day.
                if (outcome == FillOutcome.Dated)
                {
                    if (ធ.ᜂ(value, date1904))
                    {
                        // Month-end runs use the day given by ធ.ᜀ(month, year) for the target
                        // month instead of the seed's day.
                        int day = Math.Max(date.ᜆ(), 1);
                        int months = (int)Math.Round(value);
                        int month = months % 12;
                        int year = months / 12;
                        if (isMonthEnd)
                        {
                            day = ធ.ᜀ(month, year);
                        }
                        int serial = ធ.ᜀ(year, month + 1, day, date1904, true);
                        // Days that fail to form a date are lowered one at a time down to 28; for
                        // example, day 31 into a 30-day month retries with 30.
                        while (serial < 0 && day > 28)
                        {
                            day--;
                            serial = ធ.ᜀ(year, month + 1, day, date1904, true);
                        }
                        if (serial >= 0)
                        {
                            return serial + timeFraction;
                        }
                    }
                    return double.NaN;
                }
                // Values that are not in date-like formats are passed through SortMath.ᜀ.
                if (!range.ᜈ())
                {
                    return SortMath.ᜀ(value);
                }
                // With a −1/24 step in formats reporting ᜎ, a negative result wraps forward by one
                // day; for example, −1/24 becomes 23/24.
                if (value < 0d && range.ᜎ() && step == -0.041666666666666664)
                {
                    value++;
                }
                return value;
            }

            /// <summary>
            /// Failed marks a run of values to be projected; Dated and Weekdays are only set by
            /// FinishSeries.
            /// </summary>
            private enum FillOutcome : byte
            {
                Unchanged,
                Failed,
                Dated,
                Weekdays,
                Textual,
                Sequence,
                Invalid,
            }

            private enum ListCase : byte
            {
                ToUpper,
                ToLower,
                Capitalize,
                Keep,
            }
        }

        internal enum FillAxis
        {
            None,
            Up,
            Down,
            Both,
        }
    }

    /// <summary>
    /// Forwards a change item to the sheet and then raises the stored callback.
    /// </summary>
    private sealed class SheetHandler
    {
        public anw sheet;
        public ActionHolder callbacks;

        internal void Handle(pb item)
        {
            // The item is cast through object to pd, which throws if it is some other pb.
            pd change = (pd)(object)item;
            // The change is applied before OnChanged runs, so handlers see the updated sheet.
            sheet.ᜀ(change);
            this.callbacks.OnChanged(sheet);
        }
    }

    private sealed class ActionHolder
    {
        public Action<anw> OnChanged;
    }

    /// <summary>
    /// Checks that an operation's bounds do not cut through an array formula or data table at the
    /// target.
    /// </summary>
    private sealed class ArrayFormulaGuard
    {
        public int firstRow;
        public int firstColumn;
        public int lastRow;
        public int lastColumn;

        internal void Validate(CalculationJob job, ref pg target)
        {
            SheetModel.ObjectBinding binding = target.ᜄ(job);
            SheetModel.ObjectBinding.yf kind = binding.ឲ();
            if (SheetModel.ObjectBinding.ᜀ(kind))
            {
                Area area = binding.ឰ();
                // For bindings flagged ᜁ, the area's start edges read through ᜋ and ᜃ are moved in
                // by one before the check.
                if ((kind & SheetModel.ObjectBinding.yf.ᜁ) != 0)
                {
                    int edge = area.ᜋ();
                    area.ᜂ(edge + 1);
                    edge = area.ᜃ();
                    area.ᜀ(edge + 1);
                }
                // The operation is rejected unless ᜁ accepts the guard's four bounds for the bound
                // area.
                if (!area.ᜁ(firstRow, this.firstColumn, this.lastRow, this.lastColumn))
                {
                    throw new InvalidOperationException("Operation is not valid for a partial array formula or data table.");
                }
            }
        }
    }

    /// <summary>
    /// Routes each worksheet XML child element by the name from reader.cgv to the owner's reader
    /// for that part.
    /// </summary>
    private sealed class SheetXmlReader
    {
        public ᜥ reader;
        public SheetObject owner;

        internal void ReadElement()
        {
            switch (reader.cgv())
            {
                case "sheetPr": this.owner.ᜎ(reader); return;
                case "sheetViews": this.owner.ᜍ(reader); return;
                case "sheetProtection": this.owner.ᜌ(reader); return;
                // These elements are passed to ᜧ and not read into the sheet.
                case "customSheetViews": reader.ᜧ(); return;
                case "pageMargins": this.owner.ᜅ(reader); return;
                case "pageSetup": this.owner.ᜍ().ᜁ(reader); return;
                case "headerFooter": this.owner.ᜍ().ᜂ(reader); return;
                case "drawing": this.owner.ᜄ(reader); return;
                case "legacyDrawing": reader.ᜧ(); return;
                case "legacyDrawingHF": reader.ᜧ(); return;
                case "picture": reader.ᜧ(); return;
                case "webPublishItems": reader.ᜧ(); return;
                case "extLst": reader.ᜧ(); return;
                // Unknown element names are passed to ᜑ.
                default: reader.ᜑ(); return;
            }
        }
    }

    private sealed partial class SheetContext
    {
        public ᜥ Reader;
        public GradientModel.mc Options;
        public SheetObject Owner;
    }
}
