/*
 * Walks the character runs of a text range and applies format edits to them one run at a time.
 * Runs are kept as an array of TagRef entries, each pairing a start offset (Id) with a format
 * (Target), in ascending offset order as the constructor's scan assumes; a run lasts until the
 * next entry's offset. The constructor places Index2 on the run holding Start, BeginEdit clones
 * that run's format into Pending, Update splices Pending over Start to End, and MoveNext steps to
 * the next run. Once the range is used up, MoveNext calls Compact to merge neighbours and hand the
 * array back to the source. Each array entry holds one reference on its format, so copies into the
 * array are paired with AddRef and dropped entries with Release.
 */
using System;
using SpreadsheetGear;

internal sealed partial class CharacterRuns : ICharacters {
    internal partial struct RunCursor {
        /// <summary>
        /// Finds the last run whose start is at or before Start, leaving Index2 on it and Current
        /// set to its format. If Start lies past every run, Index2 ends equal to SpanCount and
        /// Current holds the last run's format.
        /// </summary>
        internal RunCursor(RunContext context) {
            this.Context = context.Resolve();
            this.Start = this.Context.Start;
            this.End = this.Context.Start + this.Context.Length;
            this.SpanCount = 0;
            this.Pending = this.Current = null;
            this.Buffer = this.Spans = null;
            this.Context.Source.GetRuns(out this.Owner, out this.Spans);
            if (null != this.Spans) {
                this.SpanCount = this.Spans.Length;
            }
            // End is clamped so an edit range longer than the text never creates a run boundary
            // beyond the text's length.
            if (this.End > this.Owner.GetLength()) {
                this.End = this.Owner.GetLength();
            }
            for (this.Index2 = 0; this.Index2 < this.SpanCount; this.Index2++) {
                if (this.Spans[this.Index2].Id() <= this.Start) {
                    this.Current = this.Spans[this.Index2].Target();
                    if (this.Spans[this.Index2].Id() == this.Start) {
                        return;
                    }
                } else {
                    // Start lies before the first run, so Index2 stays 0 and Current stays null.
                    if (this.Index2 == 0) break;
                    this.Index2--;
                    return;
                }
            }
        }
        internal ChartLayout GetCurrent() {
            return this.Current;
        }
        /// <summary>
        /// Only acts after BeginEdit or Update has set Buffer. Neighbouring entries with the same
        /// format are merged, and the dropped entry's reference is released: 0P,5A,10A becomes
        /// 0P,5A. The array is then shrunk to fit and written back.
        /// </summary>
        internal void Compact() {
            if (null != this.Buffer) {
                int write = 0, read;
                for (read = 1; read < this.Buffer.Length; read++) {
                    TagTable.TagRef entry = this.Buffer[read];
                    // A duplicate offset equal to the text length is still kept even when the
                    // format matches.
                    bool atEnd = entry.Id() == this.Buffer[write].Id() &&
                               entry.Id() == this.Owner.GetLength();
                    if (entry.Target() != this.Buffer[write].Target() || atEnd) {
                        this.Buffer[++write] = entry;
                    } else {
                        entry.Target().Release();
                    }
                }
                // Here read becomes the number of kept entries, write + 1.
                if (this.Buffer.Length != (read = write + 1)) {
                    TagTable.TagRef[] newBuffer = new TagTable.TagRef[read];
                    ArrayHelper.Copy(this.Buffer, newBuffer, read);
                    this.Buffer = newBuffer;
                }
                // Buffer is cleared so a second Compact without a new edit writes nothing.
                this.Context.Source.SetRuns(ref this.Owner, this.Buffer);
                this.Buffer = null;
            }
        }
        /// <summary>
        /// Applies Pending to Start through End, splitting runs so the text outside the range keeps
        /// its old format. Pending is cleared on every exit, so Update must follow BeginEdit.
        /// </summary>
        internal void Update() {
            while (this.Pending != null) {
                // These are edits that start at offset 0 while no run begins at 0. A run carrying
                // Current is placed at End so the text after the edit is kept apart. If the edit
                // reaches the text's end, nothing is inserted.
                if (this.Start == 0) {
                    if (this.SpanCount == 0) {
                        if (this.End >= this.Owner.GetLength()) break;
                        this.Spans = this.Buffer =
                            new TagTable.TagRef[this.SpanCount = 1];
                        this.Spans[0].Set(this.End, this.Current);
                        this.Current.AddRef();
                        break;
                    } else if (this.Spans[0].Id() > this.End) {
                        this.Buffer = new TagTable.TagRef[this.SpanCount + 1];
                        ArrayHelper.Copy(this.Spans, 0, this.Buffer, 1, this.SpanCount);
                        this.Spans = this.Buffer;
                        this.Spans[0].Set(this.End, this.Current);
                        this.Current.AddRef();
                        this.SpanCount++;
                        break;
                    } else if (this.Spans[0].Id() != 0) {
                        break;
                    }
                }
                // Interning lets equal formats share one object, so the later identity compares
                // with Target() can detect runs that match.
                this.Pending = this.Context.Source.GetWorkbook().GetFormatCache().Intern(this.Pending);
                if (this.Index2 < this.SpanCount) {
                    // Start falls inside a run, so it is split. If the edit reaches the next run and
                    // that run already has the pending format, its start is simply moved back.
                    // Otherwise, with 0A,10B and an edit from 3 to 5, the result is 0A,3P,5A,10B.
                    if (this.Spans[this.Index2].Id() < this.Start) {
                        if (++this.Index2 < this.SpanCount &&
                            this.End >= this.Spans[this.Index2].Id() &&
                            this.Spans[this.Index2].Target() == this.Pending) {
                            this.Spans[this.Index2].Id(this.Start);
                        } else {
                            int extra = (this.End < this.Spans[this.Index2].Id() ? 1 : 0);
                            this.Buffer = new TagTable.TagRef[this.SpanCount + 1 + extra];
                            ArrayHelper.Copy(this.Spans, this.Buffer, this.Index2);
                            this.Buffer[this.Index2].Set(this.Start, this.Pending);
                            this.Pending.AddRef();
                            if (0 != extra) {
                                this.Buffer[this.Index2+1].Set(
                                    this.End, this.Current);
                                this.Current.AddRef();
                            }
                            if (this.Index2 < this.SpanCount) {
                                ArrayHelper.Copy(this.Spans, this.Index2, this.Buffer,
                                       this.Index2 + 1 + extra, this.SpanCount - this.Index2);
                            }
                            this.SpanCount += 1 + extra;
                            this.Spans = this.Buffer;
                        }
                    } else if (this.Spans[this.Index2].Id() > this.Start) {
                        // Start is before the first run. If the edit reaches that run and it
                        // already has the pending format, its start is moved back. Otherwise
                        // Pending is put in front, followed by a Current run at End when the edit
                        // stops short.
                        int extra = (this.End < this.Spans[this.Index2].Id() ? 1 : 0);
                        if (this.Spans[0].Target() == this.Pending && 0 == extra) {
                            this.Spans[0].Id(this.Start);
                        } else {
                            this.Buffer = new TagTable.TagRef[this.SpanCount + 1 + extra];
                            this.Buffer[0].Set(this.Start, this.Pending);
                            this.Pending.AddRef();
                            if (0 != extra) {
                                this.Buffer[1].Set(this.End, this.Current);
                                this.Current.AddRef();
                            }
                            ArrayHelper.Copy(this.Spans, 0, this.Buffer,
                                   1 + extra, this.SpanCount);
                            this.SpanCount += 1 + extra;
                            this.Spans = this.Buffer;
                        }
                    }
                }
                // Start is past every run, so Pending is appended. For example, with 0A, a length
                // of 20 and an edit from 12 to 15, the result is 0A,12P,15A.
                if (this.Index2 == this.SpanCount) {
                    int extra = ((this.End < this.Owner.GetLength()) ? 1 : 0);
                    this.Buffer = new TagTable.TagRef[this.SpanCount + 1 + extra];
                    if (null != this.Spans) {
                        ArrayHelper.Copy(this.Spans, this.Buffer, this.SpanCount);
                    }
                    this.Spans = this.Buffer;
                    this.Spans[this.SpanCount].Set(this.Start, this.Pending);
                    this.Pending.AddRef();
                    if (0 != extra) {
                        this.Spans[this.SpanCount + 1].Set(this.End, this.Current);
                        this.Current.AddRef();
                    }
                    this.SpanCount += 1 + extra;
                    this.Index2 = this.SpanCount;
                    break;
                } else if ((this.Index2 + 1 < this.SpanCount &&
                     this.Spans[this.Index2 + 1].Id() > this.End) ||
                    (this.Index2 + 1 == this.SpanCount &&
                     this.End < this.Owner.GetLength())) {
                    // The edit ends inside run Index2, so a copy of it is inserted at End and its
                    // format gains a reference for the new entry. For example, with 0A,10B and an
                    // edit from 0 to 5, this gives 0A,5A,10B, and the retarget below makes it
                    // 0P,5A,10B.
                    this.Buffer = new TagTable.TagRef[this.SpanCount + 1];
                    ArrayHelper.Copy(this.Spans, this.Buffer, this.Index2 + 1);
                    ArrayHelper.Copy(this.Spans, this.Index2, this.Buffer,
                           this.Index2 + 1, this.SpanCount - this.Index2);
                    this.Spans = this.Buffer;
                    this.Spans[this.Index2 + 1].Id(this.End);
                    this.Spans[this.Index2 + 1].Target().AddRef();
                    this.SpanCount++;
                }
                // Run Index2 is retargeted to Pending. The AddRef comes before the Release, so the
                // count stays correct when the old target is already Pending.
                this.Pending.AddRef();
                this.Spans[this.Index2].Target().Release();
                this.Spans[this.Index2].Target(this.Pending);

                break;
            }
            this.Pending = null;
        }
        /// <summary>
        /// Setting Buffer to Spans marks the runs for Compact to write back even if Update
        /// allocates nothing. The clone is returned so the caller can change it before Update.
        /// </summary>
        internal ChartLayout BeginEdit() {
            this.Buffer = this.Spans;
            return this.Pending = this.Context.Source.GetWorkbook().GetFormatCache().Clone(this.Current);
        }
        internal void MoveNext() {
            // Start is set to the next run's offset in the condition itself. The walk stops when
            // no run is left or the next run begins at or past End, and Current then becomes null.
            if (++this.Index2 >= this.SpanCount || (this.Start = this.Spans[this.Index2].Id()) >= this.End) {
                this.Compact();
                this.Current = null;
            } else {
                this.Current = this.Spans[this.Index2].Target();
            }
        }
    }
}
