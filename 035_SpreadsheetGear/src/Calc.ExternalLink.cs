/*
 * Reads and writes external workbook references in both a binary record form and an XML part form.
 * ReadExternalLink turns an encoded character sequence into a target path or a LinkSource, builds
 * one DefinedName per external sheet and records the resulting link on the stream;
 * ExternalBookWriter.WriteSheetData emits the reverse encoding, the link cache items and, when
 * SaveLinkValues is set, cached sheet values. Small nested classes carry arguments or reader state
 * so one instance method can be passed as an Action<ExternalLink> to ForEachUnordered or as a
 * ReaderCallback, letting XML elements and attributes reach the codec, a link or a sheet entry.
 * DefinedName is one external sheet: either bound to a local Worksheet2 or holding an address plus
 * its own value grid, with range operations forwarded to that grid or answered with a #REF! error
 * when no grid exists.
 */
using System;
using System.Collections.Generic;

internal partial class Calc
{
    internal sealed partial class ExternalLink : RecordBase<ExternalLink, ExternalLink.ExternalLinkCodec>, IComparableWorksheet<ExternalLink>
    {
        internal sealed partial class ExternalLinkCodec : RecordBase<ExternalLink, ExternalLink.ExternalLinkCodec>.gi
        {
            /// <summary>
            /// Decodes one external link record and returns the instance registered for it. Two
            /// values are read first: a sheet count and a marker; depending on ᜍ() the marker then
            /// becomes a character count. The path characters decide among three results: a
            /// LinkSource, a file path with named sheet entries, or an empty path whose sheets come
            /// from stream.fze(). The scratch buffer is the context's shared hss, so anything kept
            /// must leave it before the next use.
            /// </summary>
            internal ExternalLink ReadExternalLink(BiffWriter stream)
            {
                ExternalLink link;
                CellContext context = stream.fzf();
                int sheetCount = stream.ᜠ();
                int marker = stream.ᜠ();
                // With marker 1025 the sheet count is raised to fze().ᜰ() when that is larger,
                // never lowered.
                if (marker == 1025 && stream.fze().ᜰ() > sheetCount)
                {
                    sheetCount = stream.fze().ᜰ();
                }
                int remaining = 0;
                char current = '\0';
                int encoding = 0;
                // In this branch the marker holds the character count including the first
                // character, which is read here, so remaining counts only those still unread: a
                // marker of 5 leaves remaining at 4. Zeroing the marker means the 14849 test
                // further down can only succeed when this branch did not run.
                if (stream.ᜍ() >= 2)
                {
                    remaining = marker - 1;
                    marker = 0;
                    encoding = stream.fzk();
                    current = stream.ᜌ(encoding);
                }
                bool hasLongVolume = false;
                LinkSource source = null;
                SparseMap path = context.hss;
                path.ᜅ(0);

                if (current == '\u0001')
                {
                    while (remaining > 0)
                    {
                        remaining--;
                        current = stream.ᜌ(encoding);
                        switch (current)
                        {
                            case '\u0001':
                                remaining--;
                                current = stream.ᜌ(encoding);
                                if (current != '@')
                                {
                                    path.ᜃ(current);
                                    path.ᜄ(":\\");
                                }
                                else
                                {
                                    path.ᜄ("\\\\");
                                }
                                break;
                            // Copies only the root prefix of the fze().ᜬ() string. "C:\dir\b"
                            // stops at the colon and takes "C:\" (length 3); "\dir\b" takes "\"
                            // (length 1); "\\srv\share\b" skips the doubled slash, passes the
                            // server separator and stops after the share, taking "\\srv\share\".
                            // With no colon or backslash the length stays 0 and nothing is
                            // appended.
                            case '\u0002':
                                {
                                    int prefixLength = 0;
                                    string bookPath = stream.fze().ᜬ();
                                    bool inUncPrefix = false;
                                    for (int index = 0; index < bookPath.Length; index++)
                                    {
                                        char c = bookPath[index];
                                        if (c == ':')
                                        {
                                            prefixLength = index + 1;
                                            if (index + 1 < bookPath.Length && bookPath[index + 1] == '\\')
                                            {
                                                prefixLength++;
                                            }
                                            break;
                                        }
                                        if (c != '\\')
                                        {
                                            continue;
                                        }
                                        if (index + 1 < bookPath.Length && bookPath[index + 1] == '\\')
                                        {
                                            // The index is advanced past the second slash so the
                                            // loop does not see it again as a single separator.
                                            inUncPrefix = true;
                                            index++;
                                        }
                                        else
                                        {
                                            prefixLength = index + 1;
                                            // Inside a UNC prefix the first single backslash only
                                            // ends the server part; the loop keeps going to the
                                            // share separator.
                                            if (!inUncPrefix)
                                            {
                                                break;
                                            }
                                            inUncPrefix = false;
                                        }
                                    }
                                    if (prefixLength > 0)
                                    {
                                        path.ᜁ(bookPath, 0, prefixLength);
                                    }
                                    break;
                                }
                            case '\u0003':
                                path.ᜃ('\\');
                                break;
                            case '\u0004':
                                path.ᜄ("..\\");
                                break;
                            // The next character's code is a length, then that many characters are
                            // copied verbatim, each one lowering remaining.
                            case '\u0005':
                                {
                                    remaining--;
                                    int volumeLength = stream.ᜌ(encoding);
                                    while (volumeLength > 0)
                                    {
                                        volumeLength--;
                                        remaining--;
                                        path.ᜃ(stream.ᜌ(encoding));
                                    }
                                    hasLongVolume = true;
                                    break;
                                }
                            case '\u0006':
                                path.ᜄ(context.StartupPath);
                                if (path.ᜇ() > 0 && path.ᜄ(path.ᜇ() - 1) != '\\')
                                {
                                    path.ᜃ('\\');
                                }
                                break;
                            case '\u0007':
                                path.ᜄ(context.AltStartupPath);
                                if (path.ᜇ() > 0 && path.ᜄ(path.ᜇ() - 1) != '\\')
                                {
                                    path.ᜃ('\\');
                                }
                                break;
                            case '\u0008':
                                path.ᜄ(context.LibraryPath);
                                if (path.ᜇ() > 0 && path.ᜄ(path.ᜇ() - 1) != '\\')
                                {
                                    path.ᜃ('\\');
                                }
                                break;
                            // Any other character is part of a file or directory name and is
                            // copied as is.
                            default:
                                path.ᜃ(current);
                                break;
                        }
                    }
                }
                else if (current != '\0' && current != '\u0002')
                {
                    while (true)
                    {
                        if (current == '\u0003' && source == null)
                        {
                            source = new LinkSource();
                            source.ᜀ(ref path);
                            path.ᜅ(0);
                        }
                        else
                        {
                            path.ᜃ(current);
                        }
                        if (remaining == 0)
                        {
                            break;
                        }
                        remaining--;
                        current = stream.ᜌ(encoding);
                    }
                    // The text after the split is handed to the LinkSource through ᜁ.
                    if (source != null)
                    {
                        source.ᜁ(ref path);
                    }
                }

                // Exactly one of the three branches below fills the link obtained from ᜐ().
                link = this.ᜐ();
                if (source != null)
                {
                    link.SetLinkSource(source);
                }
                else if (path.ᜇ() != 0)
                {
                    // File-path case: sheetCount entries are read into the same shared buffer one
                    // after another, and each DefinedName receives it through its SparseMap-taking
                    // constructor with its position as index.
                    link.SetTarget(path.ToString(), null, false, false, hasLongVolume);
                    DefinedName[] sheets = new DefinedName[sheetCount];
                    link.sheetLinks = sheets;
                    for (int index = 0; index < sheetCount; index++)
                    {
                        stream.ᜀ(ref path);
                        sheets[index] = new DefinedName(link, path, index);
                    }
                    stream.fzf().hsm.gpo();
                }
                else
                {
                    // Empty-path case: the sheets come from fze().ᜄ(index). The fourth argument is
                    // true only for marker 14849, the value the writer stores for links whose
                    // GetSecondaryFlag is set.
                    link.SetTarget(null, stream.fze(), true, marker == 14849, false);
                    DefinedName[] sheets = new DefinedName[sheetCount];
                    link.sheetLinks = sheets;
                    for (int index = 0; index < sheets.Length; index++)
                    {
                        sheets[index] = new DefinedName(link, stream.fze().ᜄ(index), index);
                    }
                }
                // The value returned by ᜄ, not link itself, is what gets appended to stream.fya.ᜅ
                // and returned, so callers must use the result.
                ExternalLink added = this.ᜄ(link);
                stream.fya.ᜅ.ᜀ(added);
                return added;
            }

            /// <summary>
            /// Uses the entry at Count - 1 of stream.fya.ᜅ, which ReadExternalLink appends to, so
            /// it must follow a successful ReadExternalLink on the same stream; the link cache is
            /// created on demand and handed the stream.
            /// </summary>
            internal void WriteExternalLink(BiffWriter stream)
            {
                stream.fya.ᜅ.ᜀ(stream.fya.ᜅ.Count - 1).GetOrCreateLinkCache().ReadItem(stream);
            }

            /// <summary>
            /// Runs ReplaceWorkbook on every link with one workbook; Changed starts false and is
            /// passed by reference, so any link can set it for the whole pass.
            /// </summary>
            internal void WriteSheetValues(Workbook2 workbook)
            {
                ExternalNameWriter writer = new ExternalNameWriter();
                writer.Name = workbook;
                writer.Changed = false;
                ForEachUnordered(new Action<ExternalLink>(writer.WriteName));
            }

            /// <summary>
            /// The delegate is created once and kept in a static field, so later calls reuse it
            /// instead of allocating a new Action.
            /// </summary>
            internal void RefreshAll()
            {
                ForEachUnordered(ExternalLinkActions.RefreshCachedAction ?? (ExternalLinkActions.RefreshCachedAction = new Action<ExternalLink>(ExternalLinkActions.Instance.RefreshCache)));
            }

            /// <summary>
            /// Same lazy caching as RefreshAll, kept in ReleaseCachedAction.
            /// </summary>
            internal void ReleaseAll()
            {
                ForEachUnordered(ExternalLinkActions.ReleaseCachedAction ?? (ExternalLinkActions.ReleaseCachedAction = new Action<ExternalLink>(ExternalLinkActions.Instance.RefreshFormulas)));
            }

            /// <summary>
            /// Position starts at 0 and WriteSheetData post-increments it, so links visited through
            /// ᜀ get consecutive numbers 0, 1, 2 in visit order.
            /// </summary>
            internal void WriteBook(BiffWriter stream)
            {
                ExternalBookWriter writer = new ExternalBookWriter();
                writer.Owner = this;
                writer.Context = stream;
                writer.Context.fzf();
                writer.Position = 0;
                this.ᜀ(new Action<ExternalLink>(writer.WriteSheetData));
            }

            /// <summary>
            /// Collects the result of a search over links by book name against Criteria. Only links
            /// with a book name take part, and once Match is set every later link is ignored.
            /// </summary>
            private sealed class SheetMatcher
            {
                public ExternalLink Match;
                public TextCursor Criteria;
                public ExternalLink FallbackMatch;

                internal void FindMatch(ExternalLink link)
                {
                    if (link.HasBookName() && Match == null)
                    {
                        // The comparison passing true wins outright; the one passing false only
                        // fills FallbackMatch, and only the first such link is kept.
                        if (Workbook2.ᜀ(this.Criteria, link.GetBookName().ᜄ(), true))
                        {
                            Match = link;
                            return;
                        }
                        if (this.FallbackMatch == null && Workbook2.ᜀ(this.Criteria, link.GetBookName().ᜂ(), false))
                        {
                            this.FallbackMatch = link;
                        }
                    }
                }
            }

            /// <summary>
            /// Holds the arguments so AddSheet can run for each link as an
            /// Action&lt;ExternalLink&gt;.
            /// </summary>
            private sealed class ExternalNameApplier
            {
                public Workbook2 Name;
                public int Index;

                internal void ApplyName(ExternalLink link)
                {
                    link.AddSheet(Name, this.Index);
                }
            }

            /// <summary>
            /// Argument holder for MoveSheet over each link; FirstIndex and LastIndex are passed
            /// unchanged.
            /// </summary>
            private sealed class ExternalCellApplier
            {
                public Workbook2 Range;
                public int FirstIndex;
                public int LastIndex;

                internal void ApplyCellRange(ExternalLink link)
                {
                    link.MoveSheet(Range, this.FirstIndex, this.LastIndex);
                }
            }

            /// <summary>
            /// Argument holder for RemoveSheets over each link with a FirstRow..LastRow pair.
            /// </summary>
            private sealed class ExternalRangeApplier
            {
                public Workbook2 Cells;
                public int FirstRow;
                public int LastRow;

                internal void ApplyCellValues(ExternalLink link)
                {
                    link.RemoveSheets(Cells, this.FirstRow, this.LastRow);
                }
            }

            /// <summary>
            /// Static delegate slots are filled lazily by callers and all point at methods of the
            /// single Instance, so no per-call state is kept here.
            /// </summary>
            internal sealed class ExternalLinkActions
            {
                public static Action<ExternalLink> RefreshAction;
                public static Action<ExternalLink> ReleaseAction;
                public static Action<ExternalLink> ClearAction;
                public static Action<ExternalLink> ResetAction;
                public static Action<ExternalLink> RefreshCachedAction;
                public static Action<ExternalLink> ReleaseCachedAction;
                public static readonly ExternalLinkActions Instance = new ExternalLinkActions();

                /// <summary>
                /// Only links with a source workbook that are not sheet-based have their per-sheet
                /// CachedValue grids dropped; the others are left untouched.
                /// </summary>
                internal void ClearSheetCaches(ExternalLink link)
                {
                    if (link.sourceWorkbook != null && !link.GetSheetBasedFlag())
                    {
                        for (int index = 0; index < link.GetSheetCount(); index++)
                        {
                            link.ᜀ(index).ClearCachedValue();
                        }
                    }
                }

                /// <summary>
                /// These one-line methods exist so a link operation can be stored as an
                /// Action&lt;ExternalLink&gt; in the static slots above.
                /// </summary>
                internal void ResetLink(ExternalLink link)
                {
                    link.ReleaseLinkCache();
                }

                internal void ReloadLink(ExternalLink link)
                {
                    link.ReloadLinkCache();
                }

                internal void RefreshLink(ExternalLink link)
                {
                    link.NotifySheets();
                }

                internal void RefreshCache(ExternalLink link)
                {
                    link.RefreshSheets();
                }

                internal void RefreshFormulas(ExternalLink link)
                {
                    link.__n8e460346e8391531988bbcb9();
                }
            }

            /// <summary>
            /// Registered makes the registration below run at most once per iteration, for the
            /// first link that has a source workbook and is not sheet-based.
            /// </summary>
            private sealed class ReferenceRegistrar
            {
                public bool Registered;
                public ExternalLinkCodec Owner;

                internal void RegisterLink(ExternalLink link)
                {
                    if (!Registered && link.sourceWorkbook != null && !link.GetSheetBasedFlag())
                    {
                        this.Owner.ᜊ().hsm.gpq().ᜀ.ᜀ(this.Owner.ᜉ(), (Workbook2)null);
                        Registered = true;
                    }
                }
            }

            /// <summary>
            /// Walks the externalReferences list: each externalReference element has its attributes
            /// read, and every other element goes to byo().
            /// </summary>
            private sealed class ExternalReferenceReader
            {
                public IXmlReader Reader;
                public ExternalLinkCodec Target;

                internal void ReadExternalReference()
                {
                    if (Reader.bym() == "externalReference")
                    {
                        Reader.ᜀ(new ReaderCallback(this.ReadReferenceId));
                        return;
                    }
                    Reader.byo();
                }

                /// <summary>
                /// An "id" attribute names a related part; it is opened through ᜂ, read by
                /// LoadExternalLinks and disposed by the using block even if loading fails. Other
                /// attributes go to ᜯ().
                /// </summary>
                internal void ReadReferenceId()
                {
                    string name = Reader.byl();
                    if (name == "id")
                    {
                        string id = Reader.byz();
                        using (IXmlReader part = Reader.ᜂ(id))
                        {
                            Target.LoadExternalLinks(part);
                        }
                    }
                    else
                    {
                        Reader.ᜯ();
                    }
                }
            }

            /// <summary>
            /// Writes one externalReference per link that is not sheet-based. Index is shared
            /// across calls, and the container element is opened when Index is 1.
            /// </summary>
            private sealed class ExternalReferencesWriter
            {
                public int Index;
                public XmlWriter Writer;

                internal void WriteExternalReference(ExternalLink link)
                {
                    // Sheet-based links get number 0 and no element or part.
                    if (link.sheetBasedFlag)
                    {
                        link.ᜈ(0);
                        return;
                    }
                    if (Index == 1)
                    {
                        this.Writer.ᜁ("externalReferences");
                    }
                    // Index grows only for written links, so part names stay consecutive: with
                    // Index starting at 1 and links [sheet-based, A, B], A gets externalLink1.xml
                    // and B externalLink2.xml.
                    link.ᜈ(Index);
                    this.Writer.ᜁ("externalReference");
                    // The relationship id from ᜆ() is used both as the r:id attribute and when the
                    // part is registered, which ties the element to its part;
                    // link.WriteExternalLink supplies the part content.
                    string relationshipId = this.Writer.ᜆ();
                    this.Writer.ᜅ().WriteAttributeString("r", "id", null, relationshipId);
                    this.Writer.ᜀ(XmlNames.cks + "externalLinks/externalLink" + Index + ".xml", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLink", "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml", relationshipId, new Action<XmlWriter>(link.WriteExternalLink));
                    this.Writer.ᜇ();
                    Index++;
                }
            }

            /// <summary>
            /// Dispatches each child element of an external link part by name; extLst goes to ᜧ()
            /// and unknown elements to ᜑ().
            /// </summary>
            private sealed class ExternalLinkElementReader
            {
                public IXmlReader Reader;
                public ExternalLinkCodec Handler;

                internal void ReadLinkElement()
                {
                    switch (Reader.bym())
                    {
                        case "externalBook":
                            this.Handler.ReadLinkTargets(Reader);
                            return;
                        case "ddeLink":
                            this.Handler.ReadOleLinks(Reader);
                            return;
                        case "oleLink":
                            this.Handler.ReadDdeLinks(Reader);
                            return;
                        case "extLst":
                            Reader.ᜧ();
                            return;
                        default:
                            Reader.ᜑ();
                            return;
                    }
                }
            }

            /// <summary>
            /// Routes ddeService and ddeTopic attributes to the owning LinkSource; any other
            /// attribute goes to ᜯ().
            /// </summary>
            private sealed class DdeLinkReader
            {
                public IXmlReader Reader;
                public LinkSource Owner;

                internal void ReadDdeLink()
                {
                    switch (Reader.byl())
                    {
                        case "ddeService":
                            this.Owner.ᜀ(Reader);
                            return;
                        case "ddeTopic":
                            this.Owner.ᜁ(Reader);
                            return;
                        default:
                            Reader.ᜯ();
                            return;
                    }
                }
            }

            private sealed class OleLinkReader
            {
                public IXmlReader Reader;
                public LinkSource Owner;

                /// <summary>
                /// Handles the attributes of an OLE link element.
                /// </summary>
                internal void ReadOleLink()
                {
                    string name = Reader.byl();
                    switch (name)
                    {
                        case "id":
                            {
                                // When ᜋ(XmlNames.clc) is false, ᜑ() is called before the
                                // relationship lookup.
                                if (!Reader.ᜋ(XmlNames.clc))
                                {
                                    Reader.ᜑ();
                                }
                                SpreadsheetGear.IO.Packaging.IPackageRelationship relationship = Reader.ᜅ(Reader.byz());
                                string target = relationship.TargetUri.OriginalString;
                                name = relationship.RelationshipType;
                                if (name == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject")
                                {
                                    if (target.StartsWith("file:///"))
                                    {
                                        target = target.Substring(8);
                                    }
                                }
                                else
                                {
                                    Reader.ᜑ();
                                }
                                this.Owner.ᜁ(target);
                                return;
                            }
                        // progId is handed to the owner with the reader still positioned on it.
                        case "progId":
                            this.Owner.ᜀ(Reader);
                            return;
                        default:
                            Reader.ᜯ();
                            return;
                    }
                }
            }

            private sealed class ExternalBookReader
            {
                public IXmlReader Reader;
                public ExternalLink Owner;

                /// <summary>
                /// Routes the three child elements of externalBook to the link: sheet names, cached
                /// sheet data and defined names, the last through the cache from
                /// GetOrCreateLinkCache. Other elements go to byo().
                /// </summary>
                internal void ReadExternalBook()
                {
                    switch (Reader.bym())
                    {
                        case "sheetNames":
                            this.Owner.LoadSheetLinks(Reader);
                            return;
                        case "sheetDataSet":
                            this.Owner.LoadDefinedNames(Reader);
                            return;
                        case "definedNames":
                            this.Owner.GetOrCreateLinkCache().ReadDefinedNames(Reader);
                            return;
                        default:
                            Reader.byo();
                            return;
                    }
                }
            }

            /// <summary>
            /// Changed is a field passed by reference so every link in one pass updates the same
            /// flag.
            /// </summary>
            private sealed class ExternalNameWriter
            {
                public Workbook2 Name;
                public bool Changed;

                internal void WriteName(ExternalLink link)
                {
                    link.ReplaceWorkbook(Name, ref this.Changed);
                }
            }

            private sealed class ExternalBookWriter
            {
                public int Position;
                public BiffWriter Context;
                public ExternalLinkCodec Owner;

                /// <summary>
                /// Writes one link as a record and its follow-up records. The link gets the next
                /// Position, then the sheet count is written; sheet-based links add only a marker,
                /// 14849 or 1025, which ReadExternalLink recognises, while other links add the
                /// encoded path and the sheet names.
                /// </summary>
                internal void WriteSheetData(ExternalLink link)
                {
                    link.ᜈ(Position++);
                    int sheetCount = link.sheetLinks.Length;
                    this.Context.ᜀ(BiffWriter.RecordPart.ឃ);
                    this.Context.fzn(sheetCount);
                    if (link.GetSheetBasedFlag())
                    {
                        this.Context.fzn(link.GetSecondaryFlag() ? 14849 : 1025);
                    }
                    else
                    {
                        // fyh is the stream's shared buffer that collects the encoded path before
                        // it is written.
                        this.Context.fyh.ᜅ(0);
                        bool encoded = false;
                        SparseMap path;
                        int length;
                        int encoding;
                        if (link.HasLinkSource())
                        {
                            link.linkSource.ᜂ(ref this.Context.fyh);
                        }
                        else
                        {
                            path = link.GetBookName().ᜄ();
                            length = path.ᜇ();
                            int position = 0;
                            // encoded starts as IsSourceAvailable() and becomes true once any
                            // control code is emitted; it decides whether a leading 1 is written.
                            encoded = link.IsSourceAvailable();
                            // The first character goes through ᜎ before the drive test, which
                            // accepts only results from 'A' to 'Z'.
                            char current = length == 0 ? '\0' : this.Owner.ᜈ().ᜎ(path.ᜄ(0));
                            char separator = '\\';
                            char driveSeparator = ':';
                            if (length >= 3 && current >= 'A' && current <= 'Z' && path.ᜄ(1) == driveSeparator && path.ᜄ(2) == separator)
                            {
                                this.Context.fyh.ᜃ('\u0001');
                                this.Context.fyh.ᜃ(current);
                                position = 3;
                                encoded = true;
                            }
                            else if (length >= 2 && path.ᜄ(0) == separator && path.ᜄ(1) == separator)
                            {
                                this.Context.fyh.ᜃ('\u0001');
                                this.Context.fyh.ᜃ('@');
                                encoded = true;
                                position = 2;
                            }
                            while (position < length)
                            {
                                current = path.ᜄ(position++);
                                if (current == separator)
                                {
                                    this.Context.fyh.ᜃ('\u0003');
                                    encoded = true;
                                }
                                else if (current == '.' && position + 2 <= length && path.ᜄ(position) == '.' && path.ᜄ(position + 1) == separator)
                                {
                                    this.Context.fyh.ᜆ(4);
                                    position += 2;
                                    encoded = true;
                                }
                                else
                                {
                                    this.Context.fyh.ᜃ(current);
                                }
                            }
                        }
                        path = this.Context.fyh;
                        length = path.ᜇ();
                        // The encoding value comes from ᜄ() on the buffer and is written after the
                        // count so the reader knows how to read each character.
                        encoding = path.ᜄ() ? 0 : 1;
                        this.Context.fzn(length + (encoded ? 1 : 0));
                        this.Context.fzj(encoding);
                        if (encoded)
                        {
                            if (encoding == 0)
                            {
                                this.Context.fzj(1);
                            }
                            else
                            {
                                this.Context.fzn(1);
                            }
                        }
                        this.Context.ᜀ(ref path, length, encoding);
                        // Sheet names follow the path in index order, one per DefinedName, taken
                        // from Address2.
                        for (int index = 0; index < sheetCount; index++)
                        {
                            path = link.ᜀ(index).Address2;
                            this.Context.ᜁ(ref path);
                        }
                    }
                    this.Context.ᜊ();
                    // Link cache items, if any, are written after the main record with indexes 0,
                    // 1, 2 in cache order.
                    ParseOptions.ExternalLinkCollection names = link.GetLinkCache();
                    if (names != null)
                    {
                        DefinedNameWriter nameWriter = new DefinedNameWriter();
                        nameWriter.Writer = this;
                        nameWriter.Index = 0;
                        names.ᜀ(new Action<ParseOptions>(nameWriter.WriteDefinedName));
                    }
                    // Cached values are written only for links that are not sheet-based and only
                    // when SaveLinkValues is on; sheets whose ResolvedFormula is null are skipped.
                    if (!link.GetSheetBasedFlag() && this.Owner.ᜉ().SaveLinkValues)
                    {
                        for (int index = 0; index < sheetCount; index++)
                        {
                            IWorksheetBase values = link.ᜀ(index).ResolvedFormula;
                            if (values != null)
                            {
                                this.Context.ᜀ(BiffWriter.RecordPart.ឳ);
                                // The position is taken before the first value is written and
                                // later passed back to ᜀ with the result of values.ᜅ, so the
                                // earlier part of this record is completed after the values are
                                // written.
                                uint recordPosition = this.Context.ᜄ();
                                this.Context.fzn(0);
                                this.Context.fzn(index);
                                this.Context.ᜊ();
                                this.Context.ᜀ(recordPosition, values.ᜅ(this.Context));
                            }
                        }
                    }
                }
            }

            private sealed class DefinedNameWriter
            {
                public int Index;
                public ExternalBookWriter Writer;

                /// <summary>
                /// Index is post-incremented so each item gets the next number starting at 0.
                /// </summary>
                internal void WriteDefinedName(ParseOptions item)
                {
                    item.WriteBinary(this.Writer.Context, Index++);
                }
            }
        }

        /// <summary>
        /// One sheet of an external link. When Definition is set the sheet is bound to a local
        /// worksheet, Address is empty and the grid is the definition itself; otherwise Address
        /// names the sheet and the grid, if any, belongs to this entry.
        /// </summary>
        internal sealed class DefinedName
        {
            /// <summary>
            /// ToIndex maps the raw 16-bit values 65535 and 65534 to these negative sentinels.
            /// </summary>
            internal const int UnboundIndex = -1;
            internal const int UnboundIndexRaw = 65535;
            internal const int DeletedIndex = -2;
            internal const int DeletedIndexRaw = 65534;
            /// <summary>
            /// The grid that GetFormula and SetFormula read and write; every range operation goes
            /// through it.
            /// </summary>
            private IWorksheetBase CachedRange;
            /// <summary>
            /// A separate grid used while bound: EnsureFormula fills it, ResolvedFormula prefers
            /// it, and it becomes the main grid again when the binding is removed.
            /// </summary>
            private IWorksheetBase CachedValue;
            private Worksheet2 Definition;
            private ExternalLink Link;
            private SparseMap Address;
            private int Position;

            internal void Reset()
            {
                // fgr() is called only on a grid this entry owns; when bound, the grid is the
                // local definition and must not be touched. All references are then cleared and
                // Address becomes Empty2.
                if (this.GetFormula() != null && Definition == null)
                {
                    this.GetFormula().fgr();
                }
                this.SetFormula(null);
                CachedValue = null;
                Definition = null;
                Link = null;
                Address = SparseMap.Empty2;
            }

            internal int GetIdentityHash()
            {
                // Gives the default object hash, so two entries with equal addresses still hash
                // differently.
                return base.GetHashCode();
            }

            /// <summary>
            /// The address argument is wrapped in a new SparseMap because callers pass a buffer
            /// they reuse for the next sheet.
            /// </summary>
            internal DefinedName(ExternalLink link, SparseMap address, int position)
            {
                Link = link;
                Address = new SparseMap(ref address);
                Position = position;
            }

            internal DefinedName(ExternalLink link, string address, int position)
            {
                Link = link;
                Address = new SparseMap(address);
                Position = position;
            }

            /// <summary>
            /// Binding at creation: the grid is the definition itself and Address stays empty.
            /// </summary>
            internal DefinedName(ExternalLink link, Worksheet2 definition, int position)
            {
                Link = link;
                Definition = definition;
                Position = position;
                Address = SparseMap.Empty2;
                this.SetFormula(definition);
            }

            /// <summary>
            /// Takes the row block of the grid and the requested column through args.grv; with no
            /// grid the result is a #REF! error.
            /// </summary>
            internal CellBlock GetCell(ref EvalContext.EvalArgs args, int column, int row)
            {
                if (this.GetFormula() != null)
                {
                    return args.grv.ᜀ(this.GetFormula().ᜟ(row), column);
                }
                return IWorksheetBase.ᜀ(ref args, SpreadsheetGear.ValueError.Ref);
            }

            internal IWorksheetBase Formula
            {
                get
                {
                    return this.GetFormula();
                }
            }

            /// <summary>
            /// Returns CachedValue when present, otherwise the grid only if unbound; a bound entry
            /// with no cached copy gives null, so WriteSheetData skips its values.
            /// </summary>
            internal IWorksheetBase ResolvedFormula
            {
                get
                {
                    if (CachedValue != null)
                    {
                        return CachedValue;
                    }
                    if (Definition == null)
                    {
                        return this.GetFormula();
                    }
                    return null;
                }
            }

            internal int Index
            {
                get
                {
                    return Position;
                }
                set
                {
                    Position = value;
                }
            }

            /// <summary>
            /// Bound entries report the definition's eid() instead of the stored Address, which is
            /// empty while bound.
            /// </summary>
            internal SparseMap Address2
            {
                get
                {
                    if (Definition == null)
                    {
                        return Address;
                    }
                    return Definition.eid();
                }
            }

            internal ExternalLink Link2
            {
                get
                {
                    return Link;
                }
            }

            internal Worksheet2 DefinitionValue
            {
                get
                {
                    return Definition;
                }
            }

            internal void ClearCachedValue()
            {
                CachedValue = null;
            }

            /// <summary>
            /// This and the similar forwarding methods below apply the operation to the grid when
            /// one exists and otherwise report #REF! through args or the data sink.
            /// </summary>
            internal void FillRange(ref EvalContext.EvalArgs args)
            {
                if (this.GetFormula() != null)
                {
                    this.GetFormula().ᜂ(ref args);
                    return;
                }
                args.ᜀ(SpreadsheetGear.ValueError.Ref);
            }

            internal void ClearRange(ref EvalContext.EvalArgs args)
            {
                if (this.GetFormula() != null)
                {
                    this.GetFormula().ᜁ(ref args);
                    return;
                }
                args.ᜀ(SpreadsheetGear.ValueError.Ref);
            }

            /// <summary>
            /// Rows run from args.gsh to the smaller of args.gsj and fgq() - 1, so rows past the
            /// grid's end are skipped. For each row where ᜂ holds for columns gsg..gsi, those
            /// columns are copied into EnsureFormula; gsg 2 and gsi 5 copy 4 columns. There is no
            /// null check on the grid here.
            /// </summary>
            internal void ApplyRangeFormat(ref EvalContext.EvalArgs args)
            {
                for (int lastRow = Math.Min(args.gsj, this.GetFormula().fgq() - 1), row = args.gsh; row <= lastRow; row++)
                {
                    CellBlock block = this.GetFormula().ᜟ(row);
                    if (block.ᜂ(args.gsg, args.gsi))
                    {
                        this.EnsureFormula.ᜠ(row)[row].CopyTo(block, args.gsg, args.gsg, args.gsi - args.gsg + 1, false);
                    }
                }
            }

            internal void SetRangeOptions(ref EvalContext.EvalArgs args, RawValues values)
            {
                if (this.GetFormula() != null)
                {
                    this.GetFormula().ᜀ(ref args, values);
                    return;
                }
                args.ᜀ(SpreadsheetGear.ValueError.Ref);
            }

            internal void SetRangeData(ref EvalContext.EvalArgs args, ReadOptions data)
            {
                if (this.GetFormula() != null)
                {
                    this.GetFormula().ᜁ(ref args, data);
                    return;
                }
                ((IResultSink)data).ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
            }

            /// <summary>
            /// A non-null definition binds the entry, clearing Address and using the definition as
            /// grid. Null unbinds only a bound entry: Address is given the definition's Name
            /// through ᜅ, the cached copy becomes the grid and CachedValue is cleared. Null on an
            /// unbound entry changes nothing.
            /// </summary>
            internal void SetDefinition(Worksheet2 definition)
            {
                if (definition != null)
                {
                    Definition = definition;
                    Address = SparseMap.Empty2;
                    this.SetFormula(definition);
                    return;
                }
                if (Definition != null)
                {
                    Address.ᜅ(Definition.Name);
                    Definition = null;
                    this.SetFormula(CachedValue);
                    CachedValue = null;
                }
            }

            /// <summary>
            /// Returns true only when it created the grid, so a caller can tell a first read from a
            /// repeated one; an existing grid is kept.
            /// </summary>
            internal bool TryCreateFormula(BiffWriter stream)
            {
                if (this.GetFormula() != null)
                {
                    return false;
                }
                this.SetFormula(new IWorksheetBase(stream.fze(), (mu)null));
                return true;
            }

            /// <summary>
            /// Like Reset, calls fgs() only on a grid owned by this entry, never on a bound
            /// definition.
            /// </summary>
            internal void Recalculate()
            {
                if (this.GetFormula() != null && Definition == null)
                {
                    this.GetFormula().fgs();
                }
            }

            /// <summary>
            /// Reads one row of cached cells into the grid. The last column comes before the first,
            /// so values 4 then 2 read cells 2, 3 and 4 of the row. Each cell starts with a type
            /// code; an unknown code goes to ៜ().
            /// </summary>
            internal void ReadCells(BiffWriter stream)
            {
                if (this.GetFormula() == null || this.GetFormula().GetType() != this.Formula.GetType())
                {
                    stream.ៜ();
                }
                int lastColumn = stream.fzk();
                int column = stream.fzk();
                int row = stream.ᜠ();
                for (; column <= lastColumn; column++)
                {
                    int cellType = stream.fzk();
                    switch (cellType)
                    {
                        // Code 1 holds a number in a fixed 8-unit payload; depending on ᜋ(0) it is
                        // stored as a number or as #NUM!.
                        case 1:
                            stream.ᜈ(8);
                            if (stream.ᜋ(0))
                            {
                                this.GetFormula().ᜀ(row, column, stream.fyf, false);
                            }
                            else
                            {
                                this.GetFormula().ᜁ(row, column, SpreadsheetGear.ValueError.Num);
                            }
                            stream.fzi(8);
                            continue;
                        // Code 2 holds a string with its own length and encoding; it is read into
                        // the shared fyh buffer and stored as an index into the grid's string
                        // table fgi.
                        case 2:
                            {
                                int length = stream.ᜠ();
                                int encoding = stream.fzk();
                                stream.ᜀ(length, encoding, ref stream.fyh);
                                int stringIndex = this.GetFormula().fgi.ᜀ(ref stream.fyh);
                                this.GetFormula().ᜆ(row, column, stringIndex);
                                continue;
                            }
                        // Code 16 is an error, code 4 a boolean (any nonzero value is true) and
                        // code 0 an empty cell; each skips the rest of its fixed payload so the
                        // next cell starts aligned.
                        case 16:
                            this.GetFormula().ᜁ(row, column, Worksheet2.ToValueError((ByteCode)stream.ᜅ(0)));
                            stream.fzh(8);
                            continue;
                        case 4:
                            this.GetFormula().ᜇ(row, column, stream.ᜅ(0) != 0);
                            stream.fzh(8);
                            continue;
                        case 0:
                            stream.fzh(8);
                            continue;
                    }
                    stream.ៜ();
                }
            }

            /// <summary>
            /// Reads one sheetData element into a fresh grid built from Link.ᝫ(). An existing grid
            /// sends the reader to ᜑ() first; attributes are handled by ReadSheetElement and child
            /// rows by ReadRowElement.
            /// </summary>
            internal void ReadSheetXml(IXmlReader reader)
            {
                ExternalSheetReader sheetReader = new ExternalSheetReader();
                sheetReader.Owner = this;
                sheetReader.Reader = reader;
                sheetReader.Cell = default(AreaRef);
                if (this.GetFormula() != null)
                {
                    sheetReader.Reader.ᜑ();
                }
                this.SetFormula(new IWorksheetBase(Link.ᝫ(), (mu)null));
                sheetReader.Reader.ᜀ(new ReaderCallback(sheetReader.ReadSheetElement));
                sheetReader.Reader.ᜂ(new ReaderCallback(sheetReader.ReadRowElement));
            }

            /// <summary>
            /// Unbound entries always match; bound ones leave the decision to Definition.ᜂ.
            /// </summary>
            internal bool TryMatchDefinition(ref EvalContext.EvalArgs args, ReadOptions data)
            {
                return Definition == null || Definition.ᜂ(ref args, data);
            }

            internal void SetLink(ExternalLink link)
            {
                Link = link;
            }

            internal void ClearCells(ref EvalContext.EvalArgs args)
            {
                if (this.GetFormula() != null)
                {
                    this.GetFormula().ᜅ(ref args);
                    return;
                }
                args.ᜀ(SpreadsheetGear.ValueError.Ref);
            }

            /// <summary>
            /// Creates CachedValue on first use from Definition.fgj, so Definition must be set
            /// whenever no cached copy exists yet.
            /// </summary>
            private IWorksheetBase EnsureFormula
            {
                get
                {
                    if (CachedValue != null)
                    {
                        return CachedValue;
                    }
                    return CachedValue = new IWorksheetBase(Definition.fgj, (mu)null);
                }
            }

            /// <summary>
            /// 65535 gives UnboundIndex (-1), 65534 gives DeletedIndex (-2), and any other value,
            /// for example 3, is returned unchanged.
            /// </summary>
            internal static int ToIndex(ushort value)
            {
                if (value == UnboundIndexRaw)
                {
                    return UnboundIndex;
                }
                if (value == DeletedIndexRaw)
                {
                    return DeletedIndex;
                }
                return value;
            }

            private IWorksheetBase GetFormula()
            {
                return CachedRange;
            }

            private void SetFormula(IWorksheetBase value)
            {
                CachedRange = value;
            }

            /// <summary>
            /// State shared while one sheetData element is read: Cell holds the reference of the
            /// current cell and Owner receives the values.
            /// </summary>
            private sealed class ExternalSheetReader
            {
                public IXmlReader Reader;
                public AreaRef Cell;
                public DefinedName Owner;

                /// <summary>
                /// sheetId and refreshError attributes go to ᜦ(); others go to ᜯ().
                /// </summary>
                internal void ReadSheetElement()
                {
                    switch (Reader.byl())
                    {
                        case "sheetId":
                            Reader.ᜦ();
                            return;
                        case "refreshError":
                            Reader.ᜦ();
                            return;
                        default:
                            Reader.ᜯ();
                            return;
                    }
                }

                /// <summary>
                /// Accepts a row only when its sole attribute is "r"; the row number comes from
                /// cmw() and the reader is moved back to the element before its children are read.
                /// Any other child goes to ᜑ().
                /// </summary>
                internal void ReadRowElement()
                {
                    if (Reader.bym() == "row" && Reader.ᜠ().AttributeCount == 1 && Reader.ᜠ().MoveToFirstAttribute() && Reader.byl() == "r")
                    {
                        ExternalCellReader cellReader = new ExternalCellReader();
                        cellReader.Owner = this;
                        cellReader.RowIndex = Reader.cmw();
                        // ColumnIndex starts at 0 for each row and changes only through a cell's r
                        // attribute, so a cell without one reuses the previous column.
                        cellReader.ColumnIndex = 0;
                        Reader.ᜠ().MoveToElement();
                        Reader.ᜂ(new ReaderCallback(cellReader.ReadCellElement));
                        return;
                    }
                    Reader.ᜑ();
                }
            }

            private sealed class ExternalCellReader
            {
                public int RowIndex;
                public int ColumnIndex;
                public ExternalSheetReader Owner;

                /// <summary>
                /// Stores one cell of the current row. Non-cell elements go to byo(), and an empty
                /// cell element stores nothing.
                /// </summary>
                internal void ReadCellElement()
                {
                    if (this.Owner.Reader.bym() == "cell")
                    {
                        if (!this.Owner.Reader.ᜠ().IsEmptyElement)
                        {
                            // Cells without a t attribute are read as numbers.
                            string cellType = "n";
                            if (this.Owner.Reader.ᜠ().MoveToFirstAttribute())
                            {
                                do
                                {
                                    switch (this.Owner.Reader.byl())
                                    {
                                        case "r":
                                            this.Owner.Reader.ᜀ(out this.Owner.Cell);
                                            // The cell reference must be in the row being read and
                                            // pass ᜈ(); otherwise ᜑ() is called.
                                            if (this.Owner.Cell.ᜋ() != RowIndex || !this.Owner.Cell.ᜈ())
                                            {
                                                this.Owner.Reader.ᜑ();
                                            }
                                            this.ColumnIndex = this.Owner.Cell.ᜃ();
                                            break;
                                        case "t":
                                            cellType = this.Owner.Reader.ᜠ().Value;
                                            break;
                                    }
                                } while (this.Owner.Reader.ᜠ().MoveToNextAttribute());
                                this.Owner.Reader.ᜠ().MoveToElement();
                            }
                            // A cell without a v descendant goes to ᜑ(); an empty v leaves text as
                            // "".
                            if (!this.Owner.Reader.ᜠ().ReadToDescendant("v"))
                            {
                                this.Owner.Reader.ᜑ();
                            }
                            string text = "";
                            if (!this.Owner.Reader.ᜠ().IsEmptyElement && this.Owner.Reader.ᜭ())
                            {
                                text = this.Owner.Reader.ᜠ().Value;
                            }
                            IWorksheetBase values = this.Owner.Owner.GetFormula();
                            switch (cellType)
                            {
                                // Numbers come from byt() on the reader rather than from text.
                                case "n":
                                    {
                                        double number = this.Owner.Reader.byt();
                                        values.ᜁ(RowIndex, this.ColumnIndex, number, false);
                                        return;
                                    }
                                // String text goes through the grid's shared buffer into the
                                // string table and the cell keeps the returned index.
                                case "str":
                                    {
                                        values.fgh.hss.ᜅ(text);
                                        int stringIndex = values.fgi.ᜀ(values.fgh.hss);
                                        values.ᜆ(RowIndex, this.ColumnIndex, stringIndex);
                                        return;
                                    }
                                // Only "1" and "0" are booleans; any other text stores #N/A.
                                case "b":
                                    switch (text)
                                    {
                                        case "1":
                                            values.ᜇ(RowIndex, this.ColumnIndex, true);
                                            return;
                                        case "0":
                                            values.ᜇ(RowIndex, this.ColumnIndex, false);
                                            return;
                                        default:
                                            values.ᜁ(RowIndex, this.ColumnIndex, SpreadsheetGear.ValueError.NA);
                                            return;
                                    }
                                // The error text is parsed by the reader's ᜈ helper; text it does
                                // not recognise is stored as #N/A.
                                case "e":
                                    {
                                        ((IUnsignedValueReader)this.Owner.Reader).ᜈ.ᜁ(text);
                                        SpreadsheetGear.ValueError error;
                                        if (!((IUnsignedValueReader)this.Owner.Reader).ᜈ.ᜀ(out error))
                                        {
                                            error = SpreadsheetGear.ValueError.NA;
                                        }
                                        values.ᜁ(RowIndex, this.ColumnIndex, error);
                                        return;
                                    }
                                // Any other type goes to ᜑ() and nothing is stored.
                                default:
                                    this.Owner.Reader.ᜑ();
                                    return;
                            }
                        }
                    }
                    else
                    {
                        this.Owner.Reader.byo();
                    }
                }
            }
        }

        private sealed partial class ExternalSheetState
        {
            /// <summary>
            /// Holds the reader, the sheet list being built and the owning link for code that reads
            /// one external link.
            /// </summary>
            public IXmlReader Reader;
            public List<DefinedName> Sheets;
            public ExternalLink Link;
        }
    }
}
