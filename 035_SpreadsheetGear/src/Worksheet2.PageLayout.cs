/*
 * Reads and writes a worksheet's page-setup and odd header/footer settings as XML, and gives a
 * cell range its indexers, hyperlink access, formatting setters and navigation helpers. PageLayout
 * writes a pageSetup element and a headerFooter element, leaving out values that match the
 * SetDefaults values. The nested reader classes hand named callbacks to an IXmlReader and store
 * what they read back into the layout. Header and footer text is split into left, center and right
 * parts by ParseHeaderFooter. Header/footer reading and CellRange's string indexer both use the
 * worksheet's fgh.hss buffer for scratch text, so each must finish with the buffer before anything
 * else fills it.
 */
using System;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
    internal sealed partial class PageLayout : SpreadsheetGear.IPageSetup
    {
        /// <summary>
        /// Indexed by section position: 0 left, 1 center, 2 right. This matches the parts arrays
        /// that ParseHeaderFooter fills and WriteHeaderFooterItems reads, so the order must not
        /// change.
        /// </summary>
        private static readonly string[] SectionCodes = new string[] { "L", "C", "R" };

        /// <summary>
        /// Writes at most one pageSetup element and omits attributes whose values equal the
        /// SetDefaults values; PageSetupReader leaves those fields alone when the attribute is
        /// absent. In brief mode, fit-to sizes, scale, page order, comment placement, errors and
        /// usePrinterDefaults are never written.
        /// </summary>
        internal void WritePageSetup(XmlWriter writer, string prefix, bool brief)
        {
            // The first group of tests counts only when brief is false, while the second group can
            // trigger output in either mode. With brief true and only FitToWidth = 2, nothing is
            // written; with brief true and Copies = 2, the element is written.
            if (!brief && (FitToWidth != 1 || FitToHeight != 1 || (int) this.ᜈ() != 0 || this.ᜊ() != SpreadsheetGear.PrintLocation.NoComments || (int) this.ᜋ() != 0) || (!this.ᜇ() || this.ᜄ() || this.ᜅ() || this.ᜆ() || Copies > 1))
            {
                writer.ᜅ(prefix, "pageSetup");
                // Paper size and scale are written only when ᜇ() is false. Reset2 restores
                // SetDefaults only when ᜇ() is true.
                if (!this.ᜇ())
                {
                    // Letter is the SetDefaults paper size, so leaving it out round-trips back to
                    // Letter.
                    if (this.SheetPaperSize != SpreadsheetGear.PaperSize.Letter)
                    {
                        writer.ᜀ("paperSize", (int) this.SheetPaperSize);
                    }
                    // Scale 100 matches SetDefaults, and brief mode never writes scale, even when
                    // it differs.
                    if (this.Scale != 100 && !brief)
                    {
                        writer.ᜀ("scale", Scale);
                    }
                }
                // Written only when ᜆ() is true and the number is not 1. The reader accepts values
                // from 1 to 2147483647.
                if (this.ᜆ() && FirstPageNumber != 1)
                {
                    writer.ᜀ("firstPageNumber", FirstPageNumber);
                }
                if (!brief)
                {
                    // A fit value of 1 is omitted, so a sheet fitted to 1 by 1 page produces no
                    // fit attributes. The reader casts these values back to ushort.
                    if (this.FitToWidth != 1)
                    {
                        writer.ᜀ("fitToWidth", (int) this.FitToWidth);
                    }
                    if (this.FitToHeight != 1)
                    {
                        writer.ᜀ("fitToHeight", (int) this.FitToHeight);
                    }
                    // Any non-zero value from ᜈ() is written as overThenDown, and zero writes
                    // nothing. This matches the reader, which ignores downThenOver and calls
                    // ᜀ(Order.OverThenDown) for overThenDown.
                    if ((int) this.ᜈ() != 0)
                    {
                        writer.ᜁ("pageOrder", "overThenDown");
                    }
                }
                // The two branches are exclusive: when ᜇ() is true only usePrinterDefaults=false
                // can appear, and otherwise orientation is always written.
                if (this.ᜇ())
                {
                    if (!brief)
                    {
                        writer.ᜀ("usePrinterDefaults", false);
                    }
                }
                else
                {
                    // Value 0 maps to landscape and every other value to portrait. The reader maps
                    // both words back through ᜀ(PageOrientation).
                    writer.ᜁ("orientation", (int) this.ᜉ() == 0 ? "landscape" : "portrait");
                }
                // blackAndWhite, draft and useFirstPageNumber are passed to the writer on every
                // write, regardless of brief.
                writer.ᜂ("blackAndWhite", this.ᜄ());
                writer.ᜂ("draft", this.ᜅ());
                // NoComments writes nothing. Value 0 becomes asDisplayed and any other value
                // becomes atEnd, which the reader maps to InPlace and SheetEnd.
                if (this.ᜊ() != SpreadsheetGear.PrintLocation.NoComments && !brief)
                {
                    writer.ᜁ("cellComments", (int) this.ᜊ() == 0 ? "asDisplayed" : "atEnd");
                }
                writer.ᜂ("useFirstPageNumber", this.ᜆ());
                if (!brief)
                {
                    // AsDisplayed and any unlisted value leave errors null, so no attribute is
                    // written. The reader treats "displayed" as a no-op, keeping the round trip
                    // consistent.
                    string errors = null;
                    switch (this.ᜋ())
                    {
                        case SpreadsheetGear.PrintErrors.AsBlank:               errors = "blank";   break;
                        case SpreadsheetGear.PrintErrors.AsDash:                errors = "dash";  break;
                        case SpreadsheetGear.PrintErrors.AsNA:                  errors = "NA";   break;
                        case SpreadsheetGear.PrintErrors.AsDisplayed:         break;
                    }
                    if (errors != null)
                    {
                        writer.ᜁ("errors", errors);
                    }
                }
                if (!this.ᜇ())
                {
                    // A resolution of 0 or 600 is omitted, since 600 is the SetDefaults value for
                    // both axes.
                    if (this.HorizontalDpi != 0 && (int) this.HorizontalDpi != 600)
                    {
                        writer.ᜀ("horizontalDpi", (int) this.HorizontalDpi);
                    }
                    if (this.VerticalDpi != 0 && (int) this.VerticalDpi != 600)
                    {
                        writer.ᜀ("verticalDpi", (int) this.VerticalDpi);
                    }
                    // A single copy is the default, so only 2 or more copies are written.
                    if (Copies > 1)
                    {
                        writer.ᜀ("copies", (int) Copies);
                    }
                }
                writer.ᜇ();
            }
        }

        /// <summary>
        /// Binds a fresh HeaderFooterReader to this layout and the reader. ReadHeaderFooterOptions
        /// is passed to the reader's ᜀ and ReadHeaderFooterText to its ᜂ, so the layout is filled
        /// by those callbacks.
        /// </summary>
        internal void ReadHeaderFooter(IXmlReader reader)
        {
            HeaderFooterReader headerFooterReader = new HeaderFooterReader();
            headerFooterReader.PageSetup = this;
            headerFooterReader.Reader = reader;
            headerFooterReader.Reader.ᜀ(new ReaderCallback(headerFooterReader.ReadHeaderFooterOptions));
            headerFooterReader.Reader.ᜂ(new ReaderCallback(headerFooterReader.ReadHeaderFooterText));
        }

        /// <summary>
        /// Resets without notification, unlike Reset2(true).
        /// </summary>
        private void ResetDefault()
        {
            this.Reset2(false);
        }

        /// <summary>
        /// These are the values WritePageSetup compares against when it decides to omit attributes;
        /// changing one here without changing the writer would make saved files lose or add data.
        /// </summary>
        private void SetDefaults()
        {
            this.Copies = 1;
            this.ᜀ(SpreadsheetGear.PageOrientation.Portrait);
            this.SheetPaperSize = SpreadsheetGear.PaperSize.Letter;
            this.VerticalDpi = this.HorizontalDpi = (ushort) 600;
            this.Scale = 100;
        }

        /// <summary>
        /// Only the odd header and footer are written; the whole headerFooter element is skipped
        /// when both have no text. Inside it, each one gets its own child element only when it has
        /// text.
        /// </summary>
        internal void WriteHeaderFooter(XmlWriter writer, string prefix)
        {
            string[] oddHeader = this.OddHeader;
            string[] oddFooter = this.OddFooter;
            // The non-short-circuit | evaluates both HasText calls; the result is the same as with
            // ||.
            if (this.HasText(oddHeader) | this.HasText(oddFooter))
            {
                writer.ᜅ(prefix, "headerFooter");
                if (this.HasText(oddHeader))
                {
                    this.WriteHeaderFooterItems(writer, prefix, "oddHeader", oddHeader);
                }
                if (this.HasText(oddFooter))
                {
                    this.WriteHeaderFooterItems(writer, prefix, "oddFooter", oddFooter);
                }
                writer.ᜇ();
            }
        }

        /// <summary>
        /// Acts only when ᜇ() is true: it restores SetDefaults, then calls ᜃ(false). With notify
        /// set, any exception from the worksheet call is caught and discarded, so the reset still
        /// counts as done.
        /// </summary>
        internal void Reset2(bool notify)
        {
            if (this.ᜇ())
            {
                this.SetDefaults();
                this.ᜃ(false);
                if (notify)
                {
                    try
                    {
                        this.worksheet.ᜭ().ᢛ(this);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Passes ComponentAction.PageSetup to the worksheet after any stored page-setup value
        /// changes.
        /// </summary>
        private void MarkDirty()
        {
            this.worksheet.ᜀ(ComponentAction.PageSetup);
        }

        /// <summary>
        /// A null value is stored as "", so setting null over "" does not count as a change.
        /// MarkDirty runs only when the stored string actually changes.
        /// </summary>
        private void SetIfChanged(ref string target, string value)
        {
            if (value == null)
            {
                value = "";
            }
            if (!value.Equals(target))
            {
                target = value;
                this.MarkDirty();
            }
        }

        internal void SetHeader(ref SparseMap text)
        {
            this.ParseHeaderFooter(ref text, this.OddHeader);
        }

        /// <summary>
        /// Clears all three parts, then scans the text. Text before the first section code goes
        /// into the center part. An '&amp;' followed by a code that codeMap maps to L, C or R
        /// flushes the pending segment and switches to that part. If codes map to their own
        /// letters, "&amp;La&amp;Rb" gives left "a", center "" and right "b", and
        /// "&amp;La&amp;Rb&amp;Lc" gives left "ac", because a repeated section appends.
        /// </summary>
        internal void ParseHeaderFooter(ref SparseMap text, string[] parts)
        {
            parts[0] = parts[1] = parts[2] = "";
            TextCursor cursor = new TextCursor(this.worksheet.eia(), text);
            // Starting at 1 sends any leading text without a code, such as "Page 1", to the center
            // part.
            int current = 1;
            int start = 0;
            HeaderCodeMap codeMap = this.worksheet.eia();
            while (!cursor.ᜇ())
            {
                // The second test keeps a lone trailing '&' out of the code branch, so it is
                // treated as plain text.
                if (cursor.ᜀ(0) == '&' && cursor.ᜋ() > 1)
                {
                    int section;
                    switch (codeMap.ᜎ(cursor.ᜀ(1)))
                    {
                        case 'L':
                            section = 0;
                            break;

                        case 'C':
                            section = 1;
                            break;

                        case 'R':
                            section = 2;
                            break;

                        default:
                            section = -1;
                            break;
                    }
                    // Codes other than L, C and R skip two characters but leave start unchanged.
                    // They therefore stay inside the current segment and are kept in the part's
                    // text.
                    if (section < 0)
                    {
                        cursor.ᜃ(2);
                        continue;
                    }
                    // The text gathered so far belongs to the section that was active before this
                    // code, so it must be flushed before current changes.
                    AppendSegment(ref parts[current], ref cursor, start);
                    cursor.ᜃ(2);
                    // The new segment begins just after the two-character code, so the code itself
                    // is never copied into a part.
                    start = cursor.ᜊ();
                    current = section;
                }
                else
                {
                    cursor.hmw();
                }
            }
            // Flushes the text after the last code, which the loop never reaches on its own.
            AppendSegment(ref parts[current], ref cursor, start);
        }

        internal void SetFooter(ref SparseMap text)
        {
            this.ParseHeaderFooter(ref text, this.OddFooter);
        }

        /// <summary>
        /// Returns true as soon as one part is non-null and non-empty. An all-empty or zero-length
        /// array returns false.
        /// </summary>
        private bool HasText(string[] parts)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] != null && parts[i].Length != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each non-empty part is written with "&amp;" and its SectionCodes letter in front, in
        /// left, center, right order. Empty parts produce nothing, so ParseHeaderFooter rebuilds
        /// the same three parts. parts must have no more than three entries, one for each
        /// SectionCodes letter.
        /// </summary>
        private void WriteHeaderFooterItems(XmlWriter writer, string prefix, string elementName, string[] parts)
        {
            writer.ᜅ(prefix, elementName);
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (part != null && part.Length != 0)
                {
                    writer.ᜅ().WriteString("&");
                    writer.ᜅ().WriteString(SectionCodes[i]);
                    writer.ᜀ(part);
                }
            }
            writer.ᜇ();
        }

        /// <summary>
        /// Appends the '&amp;' and code only when part has text, so an empty section adds no stray
        /// code.
        /// </summary>
        private static void AppendCode(ref SparseMap text, string part, char code)
        {
            if (part.Length != 0)
            {
                text.ᜃ('&');
                text.ᜃ(code);
                text.ᜄ(part);
            }
        }

        /// <summary>
        /// Copies the span between start and the cursor's ᜊ() position. An empty span leaves part
        /// unchanged, and a non-empty part gets the new text appended rather than replaced.
        /// </summary>
        private static void AppendSegment(ref string part, ref TextCursor cursor, int start)
        {
            if (cursor.ᜊ() > start)
            {
                if (part.Length != 0)
                {
                    part = part + cursor.ᜁ(start, cursor.ᜊ() - start);
                }
                else
                {
                    part = cursor.ᜁ(start, cursor.ᜊ() - start);
                }
            }
        }

        /// <summary>
        /// Accepts 0 through 32767 inclusive. For example, -1 or 32768 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static void ValidateFitToPages(int pages)
        {
            if (pages < 0 || pages > 0x7fff)
            {
                throw new ArgumentOutOfRangeException(string.Format("Fit to pages value must be between 0 and {0}.", (int) 0x7fff));
            }
        }

        /// <summary>
        /// Callback holder that maps each print-option attribute name from byl() to a layout field,
        /// storing the value from bys(). Any other name goes to ᜯ().
        /// </summary>
        private sealed class PrintOptionsReader
        {
            public IXmlReader Reader;
            public PageLayout PageSetup;

            internal void ReadPrintOptions()
            {
                switch (this.Reader.byl())
                {
                    case "horizontalCentered":
                        this.PageSetup.evh = this.Reader.bys();
                        return;
                    case "verticalCentered":
                        this.PageSetup.evi = this.Reader.bys();
                        return;
                    case "headings":
                        this.PageSetup.evt = this.Reader.bys();
                        return;
                    case "gridLines":
                        this.PageSetup.evs = this.Reader.bys();
                        return;
                    case "gridLinesSet":
                        this.PageSetup.evl = this.Reader.bys();
                        return;
                    default:
                        this.Reader.ᜯ();
                        return;
                }
            }
        }

        /// <summary>
        /// Callback that reverses WritePageSetup one attribute at a time. An attribute that is
        /// absent or not recognized leaves the field as it was, so values left out on write keep
        /// their SetDefaults values.
        /// </summary>
        private sealed class PageSetupReader
        {
            public IXmlReader Reader;
            public PageLayout PageSetup;

            internal void ReadPageSetup()
            {
                string name = this.Reader.byl();
                switch (name)
                {
                    case "paperSize":
                        this.PageSetup.SheetPaperSize = (SpreadsheetGear.PaperSize) this.Reader.byv();
                        return;
                    case "scale":
                        this.PageSetup.Scale = this.Reader.byv();
                        return;
                    case "firstPageNumber":
                    {
                        // Read as a long so that out-of-range input can be rejected before the int
                        // cast. For example, 0 or 3000000000 is silently ignored and the previous
                        // number is kept.
                        long number = this.Reader.byw();
                        if (number >= 1L && number <= 0x7fffffffL)
                        {
                            this.PageSetup.FirstPageNumber = (int) number;
                        }
                        return;
                    }
                    case "fitToWidth":
                        // The ushort cast truncates large input; for example, 65537 becomes 1.
                        this.PageSetup.FitToWidth = (ushort) this.Reader.byv();
                        return;
                    case "fitToHeight":
                        this.PageSetup.FitToHeight = (ushort) this.Reader.byv();
                        return;
                    case "pageOrder":
                        // downThenOver needs no call, because only overThenDown is a non-zero
                        // order when written. Any other word is passed to ᜑ().
                        name = this.Reader.byz();
                        if (name == "downThenOver")
                        {
                            return;
                        }
                        if (name == "overThenDown")
                        {
                            this.PageSetup.ᜀ(SpreadsheetGear.Order.OverThenDown);
                            return;
                        }
                        this.Reader.ᜑ();
                        return;
                    case "orientation":
                        // "default" changes nothing; an unknown word is passed to ᜑ(), as with the
                        // other enumerated attributes.
                        switch (this.Reader.byz())
                        {
                            case "default":
                                return;
                            case "landscape":
                                this.PageSetup.ᜀ(SpreadsheetGear.PageOrientation.Landscape);
                                return;
                            case "portrait":
                                this.PageSetup.ᜀ(SpreadsheetGear.PageOrientation.Portrait);
                                return;
                            default:
                                this.Reader.ᜑ();
                                return;
                        }
                    case "usePrinterDefaults":
                        // The value is negated before it is stored, which mirrors the writer
                        // emitting usePrinterDefaults=false.
                        this.PageSetup.ᜃ(!this.Reader.bys());
                        return;
                    case "blackAndWhite":
                        this.PageSetup.ᜀ(this.Reader.bys());
                        return;
                    case "draft":
                        this.PageSetup.ᜁ(this.Reader.bys());
                        return;
                    case "cellComments":
                        switch (this.Reader.byz())
                        {
                            // "none" leaves the comment placement untouched. The writer never
                            // emits "none" because it leaves the attribute out for NoComments.
                            case "none":
                                return;
                            case "asDisplayed":
                                this.PageSetup.ᜀ(SpreadsheetGear.PrintLocation.InPlace);
                                return;
                            case "atEnd":
                                this.PageSetup.ᜀ(SpreadsheetGear.PrintLocation.SheetEnd);
                                return;
                            default:
                                this.Reader.ᜑ();
                                return;
                        }
                    case "useFirstPageNumber":
                        this.PageSetup.ᜂ(this.Reader.bys());
                        return;
                    case "errors":
                        switch (this.Reader.byz())
                        {
                            case "displayed":
                                return;
                            case "blank":
                                this.PageSetup.ᜀ(SpreadsheetGear.PrintErrors.AsBlank);
                                return;
                            case "dash":
                                this.PageSetup.ᜀ(SpreadsheetGear.PrintErrors.AsDash);
                                return;
                            case "NA":
                                this.PageSetup.ᜀ(SpreadsheetGear.PrintErrors.AsNA);
                                return;
                            default:
                                this.Reader.ᜑ();
                                return;
                        }
                    case "horizontalDpi":
                    {
                        ushort horizontalDpi;
                        // The DPI is assigned only when the unsigned read reports success, so
                        // unreadable text keeps the current resolution.
                        if (((IUnsignedValueReader) this.Reader).ᜀ(out horizontalDpi))
                        {
                            this.PageSetup.HorizontalDpi = horizontalDpi;
                        }
                        return;
                    }
                    case "verticalDpi":
                    {
                        ushort verticalDpi;
                        if (((IUnsignedValueReader) this.Reader).ᜀ(out verticalDpi))
                        {
                            this.PageSetup.VerticalDpi = verticalDpi;
                        }
                        return;
                    }
                    case "copies":
                        // Like the fit values, copies are truncated to ushort.
                        this.PageSetup.Copies = (ushort) this.Reader.byv();
                        return;
                    // id is accepted and ignored. Every case above returns, so only unmatched
                    // names reach the ᜯ() call below.
                    case "id":
                        return;
                }
                this.Reader.ᜯ();
            }
        }

        private sealed class HeaderFooterReader
        {
            public IXmlReader Reader;
            public PageLayout PageSetup;

            internal void ReadHeaderFooterOptions()
            {
                string name = this.Reader.byl();
                // The four option attributes are passed to ᜦ() and produce no layout change; every
                // other name goes to ᜯ().
                if (name == "differentOddEven" || name == "differentFirst" || name == "scaleWithDoc" || name == "alignWithMargins")
                {
                    this.Reader.ᜦ();
                    return;
                }
                this.Reader.ᜯ();
            }

            internal void ReadHeaderFooterText()
            {
                // The header or footer text is read into the shared fgh.hss buffer and parsed into
                // the odd arrays straight away, before anything else can reuse that buffer. Even
                // and first-page variants go to ᜧ(), and unknown elements to byo().
                switch (this.Reader.bym())
                {
                    case "oddHeader":
                        this.Reader.ᜀ(ref this.PageSetup.worksheet.fgh.hss);
                        PageSetup.SetHeader(ref this.PageSetup.worksheet.fgh.hss);
                        break;

                    case "oddFooter":
                        this.Reader.ᜀ(ref this.PageSetup.worksheet.fgh.hss);
                        PageSetup.SetFooter(ref this.PageSetup.worksheet.fgh.hss);
                        break;

                    case "evenHeader":
                    case "evenFooter":
                    case "firstHeader":
                    case "firstFooter":
                        this.Reader.ᜧ();
                        break;

                    default:
                        this.Reader.byo();
                        break;
                }
            }
        }
    }

    internal partial class CellRange : SpreadsheetGear.IRange, System.Collections.IEnumerable, SpreadsheetGear.IPrintable, SpreadsheetGear.IHyperlinks
    {
        /// <summary>
        /// Owning sheet. Disposal, protection, shapes, hyperlinks and cell data are all reached
        /// through it.
        /// </summary>
        private readonly Worksheet2 worksheet;
        private CellBlock rangeFormat;
        /// <summary>
        /// Primary area. Where GetAreas() returns an array, code here takes index 0 from this field
        /// and loops over the array from index 1.
        /// </summary>
        private AreaRef area;

        public bool IsDisposed
        {
            get
            {
                return this.worksheet.IsDisposed;
            }
        }

        /// <summary>
        /// Null means the range has a single area, and callers test for that null before using the
        /// array.
        /// </summary>
        internal virtual AreaRef[] GetAreas()
        {
            return null;
        }

        SpreadsheetGear.IHyperlink SpreadsheetGear.IHyperlinks.Add(SpreadsheetGear.IRange anchor, string address, string subAddress, string screenTip, string textToDisplay)
        {
            this.ᜆ();
            return this.worksheet.chartObjects.Add(anchor, address, subAddress, screenTip, textToDisplay);
        }

        /// <summary>
        /// index counts only the links whose ᜂ().ᜄ(area) test passes, in collection order. For
        /// example, index 1 returns the second matching link. When fewer links match,
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        SpreadsheetGear.IHyperlink SpreadsheetGear.IHyperlinks.this[int index]
        {
            get
            {
                this.ᜆ();
                NamedRange.IChartCollection links = this.worksheet.chartObjects;
                for (int count = links.ᜄ(), i = 0; i < count; i++)
                {
                    NamedRange link = links.ᜁ(i);
                    if (link.ᜂ().ᜄ(this.area))
                    {
                        if (index == 0)
                        {
                            return link;
                        }
                        index--;
                    }
                }
                throw new IndexOutOfRangeException();
            }
        }

        int SpreadsheetGear.IHyperlinks.Count
        {
            get
            {
                this.ᜆ();
                int count = this.worksheet.chartObjects.ᜄ();
                // Passes the full link count so that every stored link is checked against the
                // area.
                return this.worksheet.chartObjects.ᜀ(ref this.area, 0, count);
            }
        }

        /// <summary>
        /// Walks from the last index down to 0. This keeps the indices not yet visited stable if
        /// deleting a link removes its entry.
        /// </summary>
        void SpreadsheetGear.IHyperlinks.Delete()
        {
            this.ᜆ();
            NamedRange.IChartCollection links = this.worksheet.chartObjects;
            int index = links.ᜄ();
            while (index != 0)
            {
                NamedRange link = links.ᜁ(index = index - 1);
                if (link.ᜂ().ᜄ(this.area))
                {
                    link.Delete();
                }
            }
        }

        /// <summary>
        /// Two ranges are equal only when they share the same worksheet instance and area count,
        /// have the same ᜀ() value and have a matching primary area. The remaining areas are then
        /// compared by position from index 1.
        /// </summary>
        public override bool Equals(object obj)
        {
            CellRange other = obj as CellRange;
            if (((other != null) && object.ReferenceEquals(this.worksheet, other.worksheet)) && (this.__n3ca0fe71bcb2b7913c97637d() == other.__n3ca0fe71bcb2b7913c97637d()))
            {
                if (((int) this.ᜀ()) != ((int) other.ᜀ()))
                {
                    return false;
                }
                if (!this.area.ᜂ(other.area))
                {
                    return false;
                }
                for (int i = 1; i < this.__n3ca0fe71bcb2b7913c97637d(); i++)
                {
                    if (!this.GetAreas()[i].ᜂ(other.GetAreas()[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes only the worksheet, ᜀ() and the primary area. Extra areas are left out, which
            // still agrees with Equals, because equal ranges must share the primary area.
            return HashCombiner.ᜀ(HashCombiner.ᜀ(HashCombiner.ᜀ(HashCombiner.ᜀ(HashCombiner.ᜀ(this.worksheet.GetBaseHashCode(), (int) this.ᜀ()), this.area.ᜃ()), this.area.ᜄ()), this.area.ᜋ()), this.area.ᜌ());
        }

        public override string ToString()
        {
            // Prefixes the worksheet text and "!" only when fgh is set; otherwise only the bare
            // address is returned.
            if (this.worksheet.fgh != null)
            {
                return (this.worksheet.ToString() + "!" + this.Address);
            }
            return this.Address;
        }

        /// <summary>
        /// Returns the index of the first separator outside single quotes, or text.Length when
        /// there is none. A quote with no closing quote counts as an ordinary character. For
        /// example, "'a,b'!A1,B2" with ',' jumps from index 0 to the quote at 4 and returns 8.
        /// </summary>
        private static int IndexOfUnquoted(string text, int index, char separator)
        {
            while (index < text.Length)
            {
                char ch = text[index];
                if (ch == separator)
                {
                    break;
                }
                if (ch == '\'')
                {
                    int closing = text.IndexOf('\'', index + 1);
                    if (closing > index)
                    {
                        index = closing;
                    }
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Resolves each separator-delimited piece relative to this range's top-left cell. One
        /// piece gives a CellRange and several pieces give a MultiAreaRange. If parsing fails on
        /// the last piece, it is looked up as a defined name. Any other failure throws
        /// ArgumentException.
        /// </summary>
        public SpreadsheetGear.IRange this[string reference]
        {
            get
            {
                this.ᜆ();
                AreaRef parsed;
                CellContext context = this.worksheet.fgh;
                int rowOffset = this.area.ᜋ();
                int columnOffset = this.area.ᜃ();
                int index = 0;
                int position = 0;
                AreaRef[] areas = null;
                char separator = this.ᜠ().ᜃ();
                int separatorCount = 0;
                int scan = 0;
                // Counts separators outside quotes only, to size the areas array. For example,
                // "A1,B2:C3" gives 1 separator and an array of 2 areas; a single piece leaves
                // areas null.
                while ((scan = IndexOfUnquoted(reference, scan, separator)) < reference.Length)
                {
                    separatorCount++;
                    scan++;
                }
                if (separatorCount != 0)
                {
                    areas = new AreaRef[separatorCount + 1];
                }
                while (true)
                {
                    int end = (separatorCount == 0) ? reference.Length : IndexOfUnquoted(reference, position, separator);
                    // The piece is copied into the shared fgh.hss buffer, and the TextCursor below
                    // parses it from there.
                    context.hss.ᜂ(reference, position, end - position);
                    position = end;
                    TextCursor cursor = new TextCursor(this.ᜠ(), context.hss);
                    // The piece is rejected when A1 parsing fails, or when its rows or columns
                    // shifted by the offsets fall outside what ChangeTracker accepts. The column
                    // test is skipped when parsed.ᜊ() is true and the row test when parsed.ᜉ() is
                    // true.
                    if ((!cursor.ᜀ(rowOffset, columnOffset, out parsed, SpreadsheetGear.ReferenceStyle.A1, true, false) || (!parsed.ᜉ() && !ChangeTracker.ᜂ(parsed.ᜋ() + rowOffset, parsed.ᜌ() + rowOffset))) || (!parsed.ᜊ() && !ChangeTracker.ᜄ(parsed.ᜃ() + columnOffset, parsed.ᜄ() + columnOffset)))
                    {
                        // A failing piece that is not the last one ends the loop, so "bad,A1"
                        // throws. A name found for the final piece is returned alone, and no areas
                        // parsed earlier are included.
                        if (position != reference.Length)
                        {
                            break;
                        }
                        // The cursor-based lookup scoped to this worksheet is tried first, then
                        // the raw buffer text with no worksheet. A name with a null fup() counts
                        // as not found.
                        Calc.ᢉ name = this.worksheet.fgj.ᜠ().ᜀ(ref cursor, this.worksheet, true);
                        if (name == null)
                        {
                            name = this.worksheet.fgj.ᜠ().ᜀ(context.hss, (Worksheet2) null);
                        }
                        if (name == null || name.fup() == null)
                        {
                            break;
                        }
                        return name.ᜀ(this.worksheet);
                    }
                    parsed.ᜎ();
                    // The check is repeated on the offset corners of the whole rectangle after
                    // ᜎ(), before parsed is shifted by ᜂ(rowOffset, columnOffset).
                    if (!ChangeTracker.ᜀ(parsed.ᜋ() + rowOffset, parsed.ᜃ() + columnOffset, parsed.ᜌ() + rowOffset, parsed.ᜄ() + columnOffset))
                    {
                        break;
                    }
                    parsed.ᜂ(rowOffset, columnOffset);
                    if (areas != null)
                    {
                        areas[index] = parsed;
                    }
                    index++;
                    // After hmv(), a piece for which ᜇ() is false is rejected, so text left after
                    // a valid area makes the whole reference invalid.
                    cursor.hmv();
                    if (!cursor.ᜇ())
                    {
                        break;
                    }
                    if (position == reference.Length)
                    {
                        if (areas != null)
                        {
                            return new MultiAreaRange(this.worksheet, areas);
                        }
                        return new CellRange(this.worksheet, parsed);
                    }
                    // Steps past the separator that ended this piece, so the next IndexOfUnquoted
                    // search starts at the next piece.
                    position++;
                }
                throw new ArgumentException(context.hvl().hhf);
            }
        }

        /// <summary>
        /// Indices are offsets from the range's top-left cell. For a range starting at row 5,
        /// column 2, [0,0] gives (5,2) and [-1,0] gives (4,2), provided ChangeTracker accepts the
        /// cell; otherwise ArgumentException is thrown.
        /// </summary>
        public SpreadsheetGear.IRange this[int row, int col]
        {
            get
            {
                row += this.area.ᜋ();
                col += this.area.ᜃ();
                if (!ChangeTracker.ᜃ(row, col))
                {
                    throw new ArgumentException(this.worksheet.fgj.ᜩ().hhg);
                }
                return new CellRange(this.worksheet, row, col);
            }
        }

        /// <summary>
        /// All four indices are shifted by the top-left cell before the rectangle is checked, so
        /// [0,0,1,1] on a range at (5,2) gives rows 5 to 6 and columns 2 to 3.
        /// </summary>
        public SpreadsheetGear.IRange this[int row1, int column1, int row2, int column2]
        {
            get
            {
                row1 += this.area.ᜋ();
                row2 += this.area.ᜋ();
                column1 += this.area.ᜃ();
                column2 += this.area.ᜃ();
                if (!ChangeTracker.ᜀ(row1, column1, row2, column2))
                {
                    throw new ArgumentException(this.worksheet.fgj.ᜩ().hhg);
                }
                return new CellRange(this.worksheet, new AreaRef(row1, column1, row2, column2));
            }
        }

        public bool AddIndent
        {
            get
            {
                return this.ᜈ().IsBold();
            }
            set
            {
                this.ᜆ();
                // The value is then applied cell by cell. A cell is edited only when its value
                // differs or its hwt() flag is false, and editing also sets ᜉ(true).
                // ᜀ(CalcFlags.ᜃ) is raised only when at least one cell changed, so setting a value
                // that is already in place raises nothing.
                this.ᜀ(false, false, false, true);
                bool changed = false;
                RangeCursor cursor = new RangeCursor(this, false);
                while (cursor.CurrentCell() != null)
                {
                    if ((cursor.CurrentCell().ᜁ() != value) || !cursor.CurrentCell().hwt())
                    {
                        CellEditor editor = cursor.ResolveCell();
                        editor.ᜀ(value);
                        editor.ᜉ(true);
                        changed = true;
                    }
                    // Called for every cell, edited or not, to move the cursor forward; leaving it
                    // out would stop the loop from advancing.
                    cursor.FlushCell();
                }
                if (changed)
                {
                    this.ᜀ(CalcFlags.ᜃ);
                }
            }
        }

        public bool AddIndentDefined
        {
            get
            {
                return this.ᜈ().IsItalic();
            }
        }

        public string Address
        {
            get
            {
                return this.GetAddress(true, true, SpreadsheetGear.ReferenceStyle.A1, false, null);
            }
        }

        public bool AllowEdit
        {
            get
            {
                // Whenever sheet contents are not protected, every range is editable, whatever its
                // format.
                if (!this.worksheet.ProtectContents)
                {
                    return true;
                }
                CellBlock format = this.ᜈ();
                return (!format.IsFormatKnown() && format.IsNumberFormatKnown());
            }
        }

        public int AreaCount
        {
            get
            {
                return this.__n3ca0fe71bcb2b7913c97637d();
            }
        }

        public SpreadsheetGear.IAreas Areas
        {
            get
            {
                return new AreaCollection(this);
            }
        }

        public SpreadsheetGear.IBorders Borders
        {
            get
            {
                return this.ᜈ().Borders2();
            }
        }

        public SpreadsheetGear.IRange Cells
        {
            get
            {
                // default(AxisKind) yields a view with the default axis kind, using the same path
                // as Columns.
                return this.GetColumnWidth(default(AxisKind));
            }
        }

        public int Column
        {
            get
            {
                return this.area.ᜃ();
            }
        }

        public int ColumnCount
        {
            get
            {
                return this.area.ᜅ();
            }
        }

        /// <summary>
        /// Returns this when ᜀ() already equals kind. Otherwise it returns a new range over the
        /// same areas with the given kind: a CellRange for one area, or a MultiAreaRange for
        /// several.
        /// </summary>
        private CellRange GetColumnWidth(AxisKind kind)
        {
            if (this.ᜀ() == kind)
            {
                return this;
            }
            AreaRef[] areas = this.GetAreas();
            if (areas == null)
            {
                return new CellRange(this.worksheet, this.area, kind);
            }
            return new MultiAreaRange(this.worksheet, areas, kind);
        }

        public SpreadsheetGear.IRange Columns
        {
            get
            {
                return this.GetColumnWidth(AxisKind.ᜀ);
            }
        }

        public double ColumnWidth
        {
            get
            {
                this.ᜆ();
                bool defined;
                return this.ᜂ(out defined);
            }
            set
            {
                this.ᜆ();
                this.ᜁ(value);
            }
        }

        /// <summary>
        /// Uses the same call as the ColumnWidth getter and returns only its out flag, discarding
        /// the width.
        /// </summary>
        public bool ColumnWidthDefined
        {
            get
            {
                this.ᜆ();
                bool defined;
                this.ᜂ(out defined);
                return defined;
            }
        }

        public SpreadsheetGear.IComment Comment
        {
            get
            {
                this.ᜆ();
                // Only the range's top-left cell (Row, Column) is looked up, and the result is
                // null when the worksheet has no drawingShapes.
                this.ᜩ();
                DrawingShapes.ShapeImpl.ep shapes = this.worksheet.drawingShapes;
                if (shapes != null)
                {
                    return shapes.ᜀ(this.Row, this.Column);
                }
                return null;
            }
        }

        public int Count
        {
            get
            {
                // When ewv() is true the count comes from area.ᜍ(). When ewt() is true it is the
                // column count. Otherwise it is the cell total, and a total above Int32.MaxValue,
                // such as 3,000,000,000, throws so callers must use CellCount.
                if (this.ewv())
                {
                    return this.area.ᜍ();
                }
                if (this.ewt())
                {
                    return this.area.ᜅ();
                }
                long cellCount = this.CellCount;
                if (cellCount > 0x7fffffffL)
                {
                    throw new InvalidOperationException(string.Format("IRange.Count of {0} cannot be returned as an Int32, use IRange.CellCount.", cellCount));
                }
                return (int) cellCount;
            }
        }

        public long CellCount
        {
            get
            {
                // The primary area gives the first total, and the loop adds the other areas from
                // index 1. Overlapping areas are counted once per area.
                long count = this.area.ᜆ();
                AreaRef[] areas = this.GetAreas();
                if (areas != null)
                {
                    for (int i = 1; i < areas.Length; i++)
                    {
                        count += areas[i].ᜆ();
                    }
                }
                return count;
            }
        }

        public SpreadsheetGear.IRange CurrentArray
        {
            get
            {
                this.ᜆ();
                // Uses only the top-left cell. A non-null array result returns the array's full
                // area; otherwise the result is null.
                Calc.EvalResult result = this.worksheet.ᜣ(this.area.ᜋ(), this.area.ᜃ());
                if ((result != null) && Calc.EvalResult.ᜀ(result.ឲ()))
                {
                    return new CellRange(this.worksheet, result.ឰ());
                }
                return null;
            }
        }

        public SpreadsheetGear.IRange CurrentRegion
        {
            get
            {
                this.ᜆ();
                // Starts from the top-left cell alone and lets the worksheet widen it. If the
                // result equals this range's area, this is returned rather than a copy.
                AreaRef region = new AreaRef(this.area.ᜋ(), this.area.ᜃ());
                this.worksheet.ᜀ(ref region);
                if (!region.ᜂ(this.area))
                {
                    return new CellRange(this.worksheet, region);
                }
                return this;
            }
        }

        public SpreadsheetGear.IRange EndDown
        {
            get
            {
                this.ᜆ();
                // The search starts from area.fgw; 1 searches toward higher rows and -1 toward
                // lower rows, as in EndUp. The column stays fixed.
                return new CellRange(this.worksheet, this.worksheet.ᜀ(this.area.fgw.ᜇ(), this.area.fgw.ᜂ(), 1), this.area.fgw.ᜂ());
            }
        }

        public SpreadsheetGear.IRange EndLeft
        {
            get
            {
                this.ᜆ();
                // Keeps the row of area.fgw and moves the column; -1 here and 1 in EndRight give
                // the direction.
                return new CellRange(this.worksheet, this.area.fgw.ᜇ(), this.worksheet.ᜁ(this.area.fgw.ᜇ(), this.area.fgw.ᜂ(), -1));
            }
        }

        public SpreadsheetGear.IRange EndRight
        {
            get
            {
                this.ᜆ();
                return new CellRange(this.worksheet, this.area.fgw.ᜇ(), this.worksheet.ᜁ(this.area.fgw.ᜇ(), this.area.fgw.ᜂ(), 1));
            }
        }

        public SpreadsheetGear.IRange EndUp
        {
            get
            {
                this.ᜆ();
                return new CellRange(this.worksheet, this.worksheet.ᜀ(this.area.fgw.ᜇ(), this.area.fgw.ᜂ(), -1), this.area.fgw.ᜂ());
            }
        }

        public SpreadsheetGear.IRange EntireColumn
        {
            get
            {
                return this.ᜁ(AxisKind.ᜀ);
            }
        }

        /// <summary>
        /// For one area, this is returned unchanged unless the worksheet reports a merge. For
        /// several areas the array is copied only when the first merged area is found. Later
        /// expanded areas replace their entry, and areas that were not expanded keep their copied
        /// values. With no merges at all, this is returned.
        /// </summary>
        public SpreadsheetGear.IRange EntireMergeArea
        {
            get
            {
                this.ᜆ();
                AreaRef merged = this.area;
                bool isMerged = this.worksheet.ᜃ(ref merged);
                if (this.GetAreas() == null)
                {
                    if (!isMerged)
                    {
                        return this;
                    }
                    return new CellRange(this.worksheet, merged);
                }
                AreaRef[] result = null;
                int index = 0;
                while (true)
                {
                    if (isMerged)
                    {
                        if (result == null)
                        {
                            result = new AreaRef[this.GetAreas().Length];
                            ArrayCopy.ᜀ(this.GetAreas(), result, result.Length);
                        }
                        result[index] = merged;
                    }
                    if (++index == this.GetAreas().Length)
                    {
                        break;
                    }
                    merged = this.GetAreas()[index];
                    isMerged = this.worksheet.ᜃ(ref merged);
                }
                if (result == null)
                {
                    return this;
                }
                return new MultiAreaRange(this.worksheet, result);
            }
        }

        public SpreadsheetGear.IRange EntireRow
        {
            get
            {
                return this.ᜁ(AxisKind.ᜁ);
            }
        }

        public string Entry
        {
            get
            {
                this.ᜆ();
                // Reads only the top-left cell, whatever the range's size.
                return this.worksheet.ᜁ(this.area.ᜋ(), this.area.ᜃ(), false);
            }
        }

        public SpreadsheetGear.IFont Font
        {
            get
            {
                return this.ᜈ().Font2();
            }
        }

        public SpreadsheetGear.IFormatConditions FormatConditions
        {
            get
            {
                return new FormatConditionCollection(this);
            }
        }

        public bool FormatConditionsDefined
        {
            get
            {
                this.ᜆ();
                return this.worksheet.mergeAreas.ᜂ(this);
            }
        }

        public string Formula
        {
            get
            {
                this.ᜆ();
                // Reads the top-left cell's formula in the style returned by fgh.huv().
                return this.worksheet.ᜀ(this.area.ᜋ(), this.area.ᜃ(), this.worksheet.fgh.huv());
            }
            set
            {
                this.ᜆ();
                this.ᜀ(true, false, false, true);
                CalcFlags flags = CalcFlags.ᜁ;
                int row = this.area.ᜋ();
                int col = this.area.ᜃ();
                bool changed;
                // The formula is stored at the top-left cell first; text that the worksheet
                // rejects throws before any other cell is touched.
                if (!this.worksheet.ᜀ(row, col, value, this.worksheet.fgh.huv(), out changed, true))
                {
                    throw new ArgumentException("Invalid formula.");
                }
                // Unless ᜟ() is true, ApplyToAreas carries the result to the rest of the range and
                // may add to flags before they are raised.
                if (!this.ᜟ())
                {
                    this.ApplyToAreas(changed, ref flags);
                }
                this.ᜀ(flags);
            }
        }

        public string FormulaArray
        {
            get
            {
                return ((SpreadsheetGear.IRange) this).Formula;
            }
            // The whole rectangle from ᜋ(),ᜃ() to ᜌ(),ᜄ() is handed over as one block rather than
            // cell by cell, and CalcFlags.ᜀ is raised only after it succeeds.
            set
            {
                this.ᜆ();
                this.ᜀ(true, false, true, true);
                if (!this.worksheet.ᜀ(this.area.ᜋ(), this.area.ᜃ(), this.area.ᜌ(), this.area.ᜄ(), value))
                {
                    throw new ArgumentException("Invalid array formula.");
                }
                this.ᜀ(CalcFlags.ᜀ);
            }
        }

        public bool FormulaHidden
        {
            get
            {
                return this.ᜈ().IsUnderlined();
            }
            set
            {
                this.ᜆ();
                this.ᜀ(false, false, false, true);
                bool changed = false;
                RangeCursor cursor = new RangeCursor(this, false);
                // Same per-cell pattern as AddIndent: only cells that differ or have hww() false
                // are edited, setting ᜌ(true). CalcFlags.ᜃ is raised only if something changed.
                while (cursor.CurrentCell() != null)
                {
                    if ((cursor.CurrentCell().ᜅ() != value) || !cursor.CurrentCell().hww())
                    {
                        CellEditor editor = cursor.ResolveCell();
                        editor.ᜁ(value);
                        editor.ᜌ(true);
                        changed = true;
                    }
                    cursor.FlushCell();
                }
                if (changed)
                {
                    this.ᜀ(CalcFlags.ᜃ);
                }
            }
        }

        public bool FormulaHiddenDefined
        {
            get
            {
                return this.ᜈ().IsStrikethrough();
            }
        }

        public string FormulaR1C1
        {
            get
            {
                this.ᜆ();
                return this.worksheet.ᜀ(this.area.ᜋ(), this.area.ᜃ(), SpreadsheetGear.ReferenceStyle.R1C1);
            }
            set
            {
                this.ᜆ();
                this.ᜀ(true, false, false, true);
                CalcFlags flags = CalcFlags.ᜁ;
                bool changed;
                if (!this.worksheet.ᜀ(this.area.ᜋ(), this.area.ᜃ(), value, SpreadsheetGear.ReferenceStyle.R1C1, out changed, true))
                {
                    throw new ArgumentException("Invalid formula.");
                }
                // This setter tests area.ᜈ(), not ᜟ() as Formula does, before applying the result
                // to the rest of the range.
                if (!this.area.ᜈ())
                {
                    this.ApplyToAreas(changed, ref flags);
                }
                this.ᜀ(flags);
            }
        }

        public bool HasArray
        {
            get
            {
                return this.ᜈ().IsShrink();
            }
        }

        public bool HasArrayDefined
        {
            get
            {
                return this.ᜈ().IsWrapText();
            }
        }

        /// <summary>
        /// Checks the areas in order from index 0 and stops at the first that overlaps a shape. The
        /// do-while runs at least once, so a single-area range is checked, and a sheet without
        /// drawingShapes gives false.
        /// </summary>
        internal bool HasShapes()
        {
            this.ᜆ();
            DrawingShapes.ShapeImpl.ep shapes = this.worksheet.drawingShapes;
            if (shapes != null)
            {
                int index = 0;
                do
                {
                    AreaRef current = this.ᜂ(index);
                    if (shapes.ᜁ(current.ᜋ(), current.ᜃ(), current.ᜌ(), current.ᜄ()))
                    {
                        return true;
                    }
                }
                while (++index < this.__n3ca0fe71bcb2b7913c97637d());
            }
            return false;
        }

        public bool HasFormula
        {
            get
            {
                this.worksheet.ehy();
                return this.worksheet.ᜂ(this.area.ᜋ(), this.area.ᜃ());
            }
        }

        public bool HasFormulaDefined
        {
            get
            {
                return this.ᜈ().IsLocked();
            }
        }

        public bool HasValidation
        {
            get
            {
                this.ᜆ();
                bool found;
                return (this.worksheet.hyperlinks.ᜀ(this, out found) != null);
            }
        }

        public double Height
        {
            get
            {
                this.ᜆ();
                // Covers the rows from the area's first row ᜋ() to its last row ᜌ().
                return this.worksheet.ᜑ(this.area.ᜋ(), this.area.ᜌ());
            }
        }

        public bool Hidden
        {
            get
            {
                this.ᜆ();
                // A column-axis range reports only its first column, and a row-axis range only its
                // first row. A range with neither axis throws InvalidOperationException.
                if ((this.ᜀ() & AxisKind.ᜀ) != 0)
                {
                    return this.worksheet.__nb90eea43b1018d208bd0d121(this.area.ᜃ());
                }
                if ((this.ᜀ() & AxisKind.ᜁ) == 0)
                {
                    throw new InvalidOperationException(this.ᜠ().hhe);
                }
                return this.worksheet.ehs(this.area.ᜋ());
            }
            set
            {
                this.ᜆ();
                this.ᜁ();
                this.worksheet.ᜈ();
                bool columns = this.ewt();
                this.ᜀ(this.ewv(), columns, false);
                // ewt() picks column mode for both the enumerator and the per-area update. Each
                // area then has its whole column span or row span set to value, and CalcFlags.ᜆ is
                // raised once at the end.
                AreaEnumerator enumerator = new AreaEnumerator(this, columns);
                AreaRef current;
                while (enumerator.TryNextArea(out current))
                {
                    if (this.ewt())
                    {
                        this.worksheet.ᜃ(current.ᜃ(), current.ᜄ(), value);
                    }
                    else
                    {
                        this.worksheet.ᜆ(current.ᜋ(), current.ᜌ(), value);
                    }
                }
                this.ᜀ(CalcFlags.ᜆ);
            }
        }
    }
}
