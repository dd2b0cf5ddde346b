/*
 * Keeps the names that belong to one external link, and the references that point from formulas
 * into external books. ExternalLinkCollection fills its ParseOptions items from binary records or
 * from ddeItems, oleItems and definedNames XML elements, writes them back the same ways, and looks
 * items up by sheet index and name. ArrayAccessor pairs an ExternalLink with a first and last
 * DefinedName and a whole-sheet flag. It sends each evaluation call to the single DefinedName when
 * both ends are the same object, or to the book over the index range when they differ.
 * SheetReferenceCollection creates these accessors, reads them from a binary stream and keeps
 * startCache and endCache for empty references to sheet-based books. The XML readers hand small
 * state objects to the reader as callbacks, and each state object holds the reader and its owning
 * collection.
 */
using System;
using System.Runtime.CompilerServices;
using SpreadsheetGear;

internal partial class Calc
{
    internal sealed partial class ParseOptions : global::RecordBase<Calc.ParseOptions, Calc.ParseOptions.ExternalLinkCollection>, global::IComparableWorksheet<Calc.ParseOptions>
    {
        internal sealed partial class ExternalLinkCollection : global::RecordBase<Calc.ParseOptions, Calc.ParseOptions.ExternalLinkCollection>.gi
        {
            /// <summary>
            /// Looks up an item by name and sheet index using a key taken from the collection. If
            /// that misses and the index was not already -1, it tries again with -1. For example,
            /// sheet 2 with "Total" first looks for (2, "Total") and then for (-1, "Total"). The
            /// key goes to this.ᜃ whether or not a match was found. The result is null when both
            /// lookups miss.
            /// </summary>
            [SpecialName]
            internal ParseOptions FindOrCreate( int sheetIndex, global::TextCursor name )
            {
                ParseOptions key = this.ᜐ();
                name.ᜂ( ref key.itemName );
                key.sheetIndex = sheetIndex;
                ParseOptions found = this[key];
                if ( found == null && sheetIndex != -1 )
                {
                    key.sheetIndex = -1;
                    found = this[key];
                }
                this.ᜃ( key );
                return found;
            }

            /// <summary>
            /// Each new item is built with this collection as its owner.
            /// </summary>
            internal override ParseOptions CreateItem()
            {
                return new ParseOptions( this );
            }

            /// <summary>
            /// Reads one item from a binary record. The fields are read in this fixed order:
            /// options, sheet number, a two-unit step, then the start and length of the name. Any
            /// remaining bytes become parsed values or raw data, depending on the book.
            /// </summary>
            internal void ReadItem( global::BiffWriter reader )
            {
                if ( Count == 0 )
                {
                    // Only the first item read sets baseIndex. It is the count of reader.fya.ᜄ
                    // before this collection appends anything at the end of this method, so it
                    // marks where this collection's entries begin in that list.
                    baseIndex = reader.fya.ᜄ.Count;
                }
                ExternalLinkOptions options = ( ExternalLinkOptions )reader.ᜠ();
                // The stored sheet number is reduced by one, so a stored 0 becomes -1, the value
                // that FindOrCreate falls back to.
                int sheetIndex = reader.fzo() - 1;
                reader.fzh( 2 );
                int start = reader.fzk();
                int length = reader.fzk();
                EvalResult values = null;
                ParseOptions item = this.ᜐ();
                reader.ᜀ( start, length, ref item.itemName );
                this.ᜈ().ᜄ( ref item.itemName );
                byte[] data = null;
                // When the record holds more bytes, a book with a name reads them as a sized value
                // block, and a book without a name keeps them as a raw byte array.
                if ( reader.ᜍ() > 0 )
                {
                    if ( externalBook.HasBookName() )
                    {
                        int size = reader.ᜠ();
                        // A size of zero leaves values null. A positive size is parsed only when
                        // the reader's SaveLinkValues setting or the book's secondary flag is on;
                        // otherwise the size goes to fzh and values stays null.
                        if ( size > 0 )
                        {
                            if ( reader.fze().SaveLinkValues || externalBook.GetSecondaryFlag() )
                            {
                                values = reader.fzf().hsm.ᜀ( size, reader, item, false, true, global::ParseFlags.ᜁ, ( global::Worksheet2 )null, true, false, false, false );
                            }
                            else
                            {
                                reader.fzh( size );
                            }
                        }
                    }
                    else
                    {
                        data = reader.ᜉ( reader.ᜍ() );
                    }
                }
                // Only one of values and data can be non-null here, because they are filled on
                // different branches.
                item.InitializeFields( sheetIndex, values, options, data );
                // The RefreshOnOpen bit is copied onto the link source's fxr flag. Several items
                // with the bit set all set the same flag.
                if ( ( options & ExternalLinkOptions.RefreshOnOpen ) != 0 )
                {
                    externalBook.GetLinkSource().fxr = true;
                }
                // Only for a book with no link source: if the name parses as an R1C1 cell address
                // from position 0, '_' is applied at position 0, so the stored name no longer
                // reads as that address.
                if ( !externalBook.HasLinkSource() )
                {
                    global::TextCursor cursor = new global::TextCursor( this.ᜊ().hvl(), item.itemName );
                    global::CellAddress address;
                    if ( cursor.ᜀ( 0, 0, out address, ReferenceStyle.R1C1 ) )
                    {
                        item.itemName.ᜁ( 0, '_' );
                    }
                }
                // The object returned by this.ᜄ replaces the freshly built item. That returned
                // object is the one added to the reader's list, so the list and the collection
                // share the same instance.
                item = this.ᜄ( item );
                reader.fya.ᜄ.ᜀ( item );
            }

            /// <summary>
            /// Calls OnSheetRemoved with the given workbook on every item. Items are visited in no
            /// set order, so no item may depend on another being handled first.
            /// </summary>
            internal void WriteAll( global::Workbook2 workbook )
            {
                SaveContext state = new SaveContext();
                state.context = workbook;
                ForEachUnordered( new Action<ParseOptions>( state.WriteTo ) );
            }

            /// <summary>
            /// A non-null string name takes precedence over the cursor. The cursor is read only
            /// when name is null. No raw data is attached.
            /// </summary>
            internal ParseOptions AddItem( int sheetIndex, global::TextCursor nameCursor, string name, EvalResult values, ᢉ target, ExternalLinkOptions options )
            {
                ParseOptions item = this.ᜐ();
                if ( name != null )
                {
                    item.itemName.ᜅ( name );
                }
                else
                {
                    nameCursor.ᜂ( ref item.itemName );
                }
                item.InitializeFields( sheetIndex, values, options, null );
                // After the item passes through this.ᜄ, UpdateLink(false) runs when the item's ᝠ()
                // is 0 or its fke is a different object from target. A returned item that already
                // carries this target and a non-zero ᝠ() is left as it is.
                item = this.ᜄ( item );
                if ( item.ᝠ() == 0u || ( object )item.fke != ( object )target )
                {
                    item.UpdateLink( false );
                }
                return item;
            }

            /// <summary>
            /// Runs UpdateLink(true) on every item. The delegate is built on first use and stored
            /// in a static field, so later calls reuse it.
            /// </summary>
            internal void MarkAllForUpdate()
            {
                ForEachUnordered( AllowUpdateHandler.cachedAction ?? ( AllowUpdateHandler.cachedAction = new Action<ParseOptions>( AllowUpdateHandler.instance.ApplyUpdate ) ) );
            }

            /// <summary>
            /// Registers ReadItemsElement with the reader. That callback descends only into a
            /// ddeItems element and calls ReadDdeItem for each child.
            /// </summary>
            internal void ReadDdeItems( global::IXmlReader reader )
            {
                DdeItemsReader state = new DdeItemsReader();
                state.owner = this;
                state.reader = reader;
                state.reader.ᜂ( new global::ReaderCallback( state.ReadItemsElement ) );
            }

            /// <summary>
            /// Unlike WriteDefinedNames, this has no Count check, so the ddeItems wrapper is
            /// written even when the collection is empty.
            /// </summary>
            internal void WriteDdeItems( global::XmlWriter writer )
            {
                DdeItemsWriter state = new DdeItemsWriter();
                state.writer = writer;
                state.writer.ᜁ( "ddeItems" );
                this.ᜀ( new Action<ParseOptions>( state.WriteItem ) );
                state.writer.ᜇ();
            }

            /// <summary>
            /// Same two-level callback pattern as ReadDdeItems, but for an oleItems element and its
            /// oleItem children.
            /// </summary>
            internal void ReadOleItems( global::IXmlReader reader )
            {
                OleItemsReader state = new OleItemsReader();
                state.owner = this;
                state.reader = reader;
                state.reader.ᜂ( new global::ReaderCallback( state.ReadOleItemsElement ) );
            }

            /// <summary>
            /// Writes the oleItems wrapper even for an empty collection. Each item writes its own
            /// oleItem content.
            /// </summary>
            internal void WriteOleItems( global::XmlWriter writer )
            {
                OleItemsWriter state = new OleItemsWriter();
                state.writer = writer;
                state.writer.ᜁ( "oleItems" );
                this.ᜀ( new Action<ParseOptions>( state.WriteItem ) );
                state.writer.ᜇ();
            }

            /// <summary>
            /// Registers DefinedNamesReader directly on the children, with no outer-element check.
            /// The read is bracketed: this.ᜊ().ᜀ receives externalBook before it and null after it,
            /// so that setting holds only while the names are read.
            /// </summary>
            internal void ReadDefinedNames( global::IXmlReader reader )
            {
                DefinedNamesReader state = new DefinedNamesReader();
                state.owner = this;
                state.reader = reader;
                this.ᜊ().ᜀ( externalBook );
                state.reader.ᜁ( new global::ReaderCallback( state.ReadDefinedNamesItem ) );
                this.ᜊ().ᜀ( ( ExternalLink )null );
            }

            /// <summary>
            /// Writes nothing at all for an empty collection, not even the definedNames wrapper.
            /// Otherwise it uses the same externalBook/null bracketing as ReadDefinedNames around
            /// the items.
            /// </summary>
            internal void WriteDefinedNames( global::XmlWriter writer )
            {
                DefinedNamesWriter state = new DefinedNamesWriter();
                state.writer = writer;
                if ( Count != 0 )
                {
                    this.ᜊ().ᜀ( externalBook );
                    state.writer.ᜁ( "definedNames" );
                    this.ᜀ( new Action<ParseOptions>( state.WriteItem ) );
                    state.writer.ᜇ();
                    this.ᜊ().ᜀ( ( ExternalLink )null );
                }
            }

            /// <summary>
            /// Carries the workbook into the per-item delegate used by WriteAll.
            /// </summary>
            private sealed class SaveContext
            {
                public global::Workbook2 context;

                public SaveContext()
                {
                }

                internal void WriteTo( ParseOptions item )
                {
                    item.OnSheetRemoved( context );
                }
            }

            /// <summary>
            /// A single static instance and one cached delegate serve every MarkAllForUpdate call.
            /// </summary>
            [Serializable]
            internal sealed class AllowUpdateHandler
            {
                public static Action<ParseOptions> cachedAction;
                public static readonly AllowUpdateHandler instance = new AllowUpdateHandler();

                public AllowUpdateHandler()
                {
                }

                internal void ApplyUpdate( ParseOptions item )
                {
                    item.UpdateLink( true );
                }
            }

            /// <summary>
            /// State for reading ddeItems. The reader runs ReadItemsElement for the outer element
            /// and ReadDdeItem for each child.
            /// </summary>
            private sealed class DdeItemsReader
            {
                public global::IXmlReader reader;
                public ExternalLinkCollection owner;

                public DdeItemsReader()
                {
                }

                /// <summary>
                /// Any element other than ddeItems is handed to byo instead of being read.
                /// </summary>
                internal void ReadItemsElement()
                {
                    if ( reader.bym() == "ddeItems" )
                    {
                        reader.ᜁ( new global::ReaderCallback( this.ReadDdeItem ) );
                        return;
                    }
                    reader.byo();
                }

                /// <summary>
                /// Builds an item from the collection, loads it from the current element and passes
                /// it through owner.ᜄ. The returned object is added to reader.ᜇ().ckt.ᜄ, and then
                /// owner.ᜇ().ᜐ() runs. Elements not named ddeItem go to byo.
                /// </summary>
                internal void ReadDdeItem()
                {
                    if ( reader.bym() == "ddeItem" )
                    {
                        ParseOptions item = owner.ᜐ();
                        item.LoadDdeLink( reader );
                        item = owner.ᜄ( item );
                        reader.ᜇ().ckt.ᜄ.ᜀ( item );
                        owner.ᜇ().ᜐ();
                        return;
                    }
                    reader.byo();
                }
            }

            /// <summary>
            /// Adapts WriteDdeItem to the Action delegate that this.ᜀ takes.
            /// </summary>
            private sealed class DdeItemsWriter
            {
                public global::XmlWriter writer;

                public DdeItemsWriter()
                {
                }

                internal void WriteItem( ParseOptions item )
                {
                    item.WriteDdeItem( writer );
                }
            }

            /// <summary>
            /// State for reading oleItems. It mirrors DdeItemsReader, with the element names
            /// changed.
            /// </summary>
            private sealed class OleItemsReader
            {
                public global::IXmlReader reader;
                public ExternalLinkCollection owner;

                public OleItemsReader()
                {
                }

                internal void ReadOleItemsElement()
                {
                    if ( reader.bym() == "oleItems" )
                    {
                        reader.ᜁ( new global::ReaderCallback( this.ReadOleItem ) );
                        return;
                    }
                    reader.byo();
                }

                /// <summary>
                /// The same build, load, ᜄ and append sequence as ReadDdeItem, but loaded through
                /// LoadOleLink.
                /// </summary>
                internal void ReadOleItem()
                {
                    if ( reader.bym() == "oleItem" )
                    {
                        ParseOptions item = owner.ᜐ();
                        item.LoadOleLink( reader );
                        item = owner.ᜄ( item );
                        reader.ᜇ().ckt.ᜄ.ᜀ( item );
                        owner.ᜇ().ᜐ();
                        return;
                    }
                    reader.byo();
                }
            }

            /// <summary>
            /// Adapts WriteOleItem to the Action delegate that this.ᜀ takes.
            /// </summary>
            private sealed class OleItemsWriter
            {
                public global::XmlWriter writer;

                public OleItemsWriter()
                {
                }

                internal void WriteItem( ParseOptions item )
                {
                    item.WriteOleItem( writer );
                }
            }

            /// <summary>
            /// State for reading definedName children. ReadDefinedNames registers it directly, so
            /// there is no outer-element step.
            /// </summary>
            private sealed class DefinedNamesReader
            {
                public global::IXmlReader reader;
                public ExternalLinkCollection owner;

                public DefinedNamesReader()
                {
                }

                /// <summary>
                /// The same build, load, ᜄ and append sequence as the DDE and OLE readers, but
                /// loaded through LoadDefinedName. Other elements go to byo.
                /// </summary>
                internal void ReadDefinedNamesItem()
                {
                    if ( reader.bym() == "definedName" )
                    {
                        ParseOptions item = owner.ᜐ();
                        item.LoadDefinedName( reader );
                        item = owner.ᜄ( item );
                        reader.ᜇ().ckt.ᜄ.ᜀ( item );
                        owner.ᜇ().ᜐ();
                        return;
                    }
                    reader.byo();
                }
            }

            /// <summary>
            /// Adapts WriteDefinedName to the Action delegate that this.ᜀ takes.
            /// </summary>
            private sealed class DefinedNamesWriter
            {
                public global::XmlWriter writer;

                public DefinedNamesWriter()
                {
                }

                internal void WriteItem( ParseOptions item )
                {
                    item.WriteDefinedName( writer );
                }
            }
        }

        /// <summary>
        /// Attribute state for an external link item. The flag attributes only add bits, so a false
        /// value leaves any bit set earlier in place.
        /// </summary>
        private sealed class ExternalLinkAttributesReader
        {
            public global::IXmlReader reader;
            public ParseOptions item;

            public ExternalLinkAttributesReader()
            {
            }

            internal void ReadAttributes()
            {
                // "name" fills itemName. "ole", "advise" and "preferPic" OR their bit into
                // linkKind when true. Any other attribute goes to ᜯ.
                switch ( reader.byl() )
                {
                    case "name":
                        reader.ᜁ( ref item.itemName );
                        return;
                    case "ole":
                        if ( reader.bys() )
                        {
                            item.linkKind = item.linkKind | ExternalLinkOptions.Ole;
                        }
                        return;
                    case "advise":
                        if ( reader.bys() )
                        {
                            item.linkKind = item.linkKind | ExternalLinkOptions.Advise;
                        }
                        return;
                    case "preferPic":
                        if ( reader.bys() )
                        {
                            item.linkKind = item.linkKind | ExternalLinkOptions.PreferPic;
                        }
                        return;
                    default:
                        reader.ᜯ();
                        return;
                }
            }

            /// <summary>
            /// Only a values element is passed to ᜧ. Every other element goes to byo.
            /// </summary>
            internal void ReadValuesElement()
            {
                if ( reader.bym() == "values" )
                {
                    reader.ᜧ();
                    return;
                }
                reader.byo();
            }
        }

        /// <summary>
        /// Attribute state for an OLE link item. There is no "ole" case here, so reading these
        /// attributes never adds the Ole bit.
        /// </summary>
        private sealed class OleLinkAttributesReader
        {
            public global::IXmlReader reader;
            public ParseOptions item;

            public OleLinkAttributesReader()
            {
            }

            internal void ReadOleLinkAttributes()
            {
                switch ( reader.byl() )
                {
                    case "name":
                        reader.ᜁ( ref item.itemName );
                        return;
                    case "icon":
                        // Unlike the flag attributes, icon is assigned directly, so a false value
                        // clears hasIcon.
                        item.hasIcon = reader.bys();
                        return;
                    case "advise":
                        if ( reader.bys() )
                        {
                            item.linkKind = item.linkKind | ExternalLinkOptions.Advise;
                        }
                        return;
                    case "preferPic":
                        if ( reader.bys() )
                        {
                            item.linkKind = item.linkKind | ExternalLinkOptions.PreferPic;
                        }
                        return;
                    default:
                        reader.ᜯ();
                        return;
                }
            }
        }

        /// <summary>
        /// Attribute state for one definedName element. The sheet index and reference text are kept
        /// on this reader, not on the item.
        /// </summary>
        private sealed class DefinedNameReader
        {
            public global::IXmlReader reader;
            public int sheetIndex;
            public global::CellContext reference;
            public ParseOptions item;

            public DefinedNameReader()
            {
            }

            internal void ReadDefinedNameAttributes()
            {
                switch ( reader.byl() )
                {
                    case "name":
                        reader.ᜁ( ref item.itemName );
                        return;
                    case "sheetId":
                        // The sheetId value goes into this reader's sheetIndex field, not into the
                        // item. The call passes 0 and item.ᜊ().ᜍ() - 1 along with it.
                        sheetIndex = reader.ᜁ( 0, item.ᜊ().ᜍ() - 1 );
                        return;
                    case "refersTo":
                        // The refersTo text is handed to reference.hsr, where it is kept apart
                        // from the item's name.
                        reference.hsr.ᜅ( reader.cmv() );
                        return;
                    default:
                        reader.ᜯ();
                        return;
                }
            }
        }

        /// <summary>
        /// A 16-bit flag set. Hidden through RefreshOnOpen are single bits with values 1 to 16.
        /// ValueMask (32736) covers bits 5 to 14 and so overlaps none of those five. AdviseMask
        /// (32738) is ValueMask with the Advise bit (2) added.
        /// </summary>
        [Flags]
        internal enum ExternalLinkOptions : ushort
        {
            None = 0,
            Hidden = 1,
            Advise = 2,
            PreferPic = 4,
            Ole = 8,
            RefreshOnOpen = 16,
            ValueMask = 32736,
            AdviseMask = 32738,
        }
    }

    internal sealed partial class ArrayAccessor : global::RecordBase<Calc.ArrayAccessor, Calc.ArrayAccessor.SheetReferenceCollection>, global::IComparableWorksheet<Calc.ArrayAccessor>
    {
        /// <summary>
        /// When firstCell and lastCell are the same object, the reference covers one sheet. When
        /// both are null and this flag is false, the reference is empty.
        /// </summary>
        private bool isWholeSheet;
        private ExternalLink book;
        private ExternalLink.DefinedName firstCell;
        private ExternalLink.DefinedName lastCell;

        /// <summary>
        /// The fixed numbers 3/5 for the flag and 7/11 for a missing end keep a null end from
        /// hashing like any real DefinedName. book is called unconditionally, so it must be set
        /// before hashing. The fields match those compared by reference in ឭ, so equal references
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return global::HashCombiner.ᜀ( this.IsWholeSheet() ? 3 : 5, book.GetBaseHashCode(), this.GetFirstCell() != null ? this.GetFirstCell().GetIdentityHash() : 7, this.GetLastCell() != null ? this.GetLastCell().GetIdentityHash() : 11 );
        }

        private ArrayAccessor( SheetReferenceCollection collection ) : base( collection )
        {
        }

        /// <summary>
        /// True only when there are no ends and the whole-sheet flag is off. Register and
        /// Unregister use this to decide whether to touch the collection's caches.
        /// </summary>
        [SpecialName]
        internal bool IsEmpty()
        {
            return this.GetFirstCell() == null && this.GetLastCell() == null && !isWholeSheet;
        }

        [SpecialName]
        internal override ArrayAccessor AsReference()
        {
            return this;
        }

        /// <summary>
        /// Requires both ends to be the same object and that object's Formula() to be non-null. Two
        /// different objects never count, even if they denote the same sheet.
        /// </summary>
        [SpecialName]
        internal bool IsSingleCell()
        {
            return this.GetFirstCell() != null && ( object )this.GetFirstCell() == ( object )this.GetLastCell() && this.GetFirstCell().Formula() != null;
        }

        [SpecialName]
        internal bool IsWholeSheetRef()
        {
            return this.IsWholeSheet();
        }

        [SpecialName]
        internal ExternalLink GetBook()
        {
            return book;
        }

        [SpecialName]
        internal ExternalLink.DefinedName GetFirstCellRef()
        {
            return this.GetFirstCell();
        }

        [SpecialName]
        internal ExternalLink.DefinedName GetLastCellRef()
        {
            return this.GetLastCell();
        }

        /// <summary>
        /// Gives the first end's DefinitionValue, or null when there is no first end.
        /// LastRangeOrNull does the same for the last end.
        /// </summary>
        [SpecialName]
        internal global::Worksheet2 FirstRangeOrNull()
        {
            if ( this.GetFirstCell() == null )
            {
                return null;
            }
            return this.GetFirstCell().DefinitionValue();
        }

        [SpecialName]
        internal global::Worksheet2 LastRangeOrNull()
        {
            if ( this.GetLastCell() == null )
            {
                return null;
            }
            return this.GetLastCell().DefinitionValue();
        }

        /// <summary>
        /// For a sheet-based book and an empty reference, this accessor becomes the collection's
        /// startCache if the book has the secondary flag, or its endCache otherwise. GetCached then
        /// returns it. book.deh() runs for any non-null book.
        /// </summary>
        internal override void Register()
        {
            if ( book != null )
            {
                if ( book.GetSheetBasedFlag() && this.IsEmpty() )
                {
                    if ( book.GetSecondaryFlag() )
                    {
                        this.ᝪ().startCache = this;
                    }
                    else
                    {
                        this.ᝪ().endCache = this;
                    }
                }
                book.deh();
            }
        }

        /// <summary>
        /// Clears book and both ends after the base reset. isWholeSheet is left unchanged here.
        /// </summary>
        internal override void ResetState()
        {
            base.ResetState();
            book = null;
            this.SetFirstCell( null );
            this.SetLastCell( null );
        }

        /// <summary>
        /// Copies through Initialize so that dej() runs, just as it does for a newly built
        /// accessor.
        /// </summary>
        internal override void CopyFrom( ArrayAccessor source )
        {
            this.Initialize( source.book, source.GetFirstCell(), source.GetLastCell(), source.IsWholeSheet() );
        }

        /// <summary>
        /// Follows the dispatch used by most evaluation methods here. With no first end, it reports
        /// a Ref error. With one shared end, that DefinedName handles the call. Otherwise the book
        /// handles the index range, so Sheet2 to Sheet4 becomes book.FillCells with the indexes of
        /// Sheet2 and Sheet4.
        /// </summary>
        internal void GetValue( ref global::EvalContext.EvalArgs args )
        {
            if ( this.GetFirstCell() != null )
            {
                if ( ( object )this.GetFirstCell() == ( object )this.GetLastCell() )
                {
                    this.GetFirstCell().FillRange( ref args );
                }
                else
                {
                    book.FillCells( ref args, this.GetFirstCell().Index(), this.GetLastCell().Index() );
                }
            }
            else
            {
                args.ᜀ( ValueError.Ref );
            }
        }

        /// <summary>
        /// The same dispatch as GetValue, using the clear operations of the DefinedName and the
        /// book.
        /// </summary>
        internal void SetValue( ref global::EvalContext.EvalArgs args )
        {
            if ( this.GetFirstCell() != null )
            {
                if ( ( object )this.GetFirstCell() == ( object )this.GetLastCell() )
                {
                    this.GetFirstCell().ClearRange( ref args );
                }
                else
                {
                    book.ClearCells( ref args, this.GetFirstCell().Index(), this.GetLastCell().Index() );
                }
            }
            else
            {
                args.ᜀ( ValueError.Ref );
            }
        }

        /// <summary>
        /// Equality is by reference on book and both ends, plus the flag, which matches the fields
        /// that GetHashCode combines.
        /// </summary>
        bool global::IComparableWorksheet<ArrayAccessor>.ឭ( ArrayAccessor other )
        {
            return ( object )book == ( object )other.book && ( object )this.GetFirstCell() == ( object )other.GetFirstCell() && ( object )this.GetLastCell() == ( object )other.GetLastCell() && this.IsWholeSheet() == other.IsWholeSheet();
        }

        /// <summary>
        /// Writes the column into both gsg and gsi and the row into both gsh and gsj before
        /// recalculating.
        /// </summary>
        internal void SetCoordinates( ref global::EvalContext.EvalArgs args, int column, int row )
        {
            args.gsg = ( args.gsi = column );
            args.gsh = ( args.gsj = row );
            this.Recalculate( ref args );
        }

        /// <summary>
        /// Acts only for a book that has a source workbook, is not sheet-based and has a first end.
        /// When args.ᜫ() is set, it must be that same workbook. In every other case it does nothing
        /// and reports no error, unlike GetValue.
        /// </summary>
        internal void Recalculate( ref global::EvalContext.EvalArgs args )
        {
            if ( book.GetSourceWorkbook() != null && !book.GetSheetBasedFlag() && ( args.ᜫ() == null || ( object )book.GetSourceWorkbook() == ( object )args.ᜫ() ) && this.GetFirstCell() != null )
            {
                if ( ( object )this.GetFirstCell() == ( object )this.GetLastCell() )
                {
                    this.GetFirstCell().ApplyRangeFormat( ref args );
                }
                else
                {
                    book.ApplyCellFormats( ref args, this.GetFirstCell().Index(), this.GetLastCell().Index() );
                }
            }
        }

        /// <summary>
        /// Only a single-sheet reference can be handled here. A range across sheets reports a Value
        /// error, and a missing first end reports a Ref error.
        /// </summary>
        internal void GetValueFormatted( ref global::EvalContext.EvalArgs args, global::RawValues values )
        {
            if ( this.GetFirstCell() != null )
            {
                if ( ( object )this.GetFirstCell() == ( object )this.GetLastCell() )
                {
                    this.GetFirstCell().SetRangeOptions( ref args, values );
                }
                else
                {
                    args.ᜀ( ValueError.Value );
                }
            }
            else
            {
                args.ᜀ( ValueError.Ref );
            }
        }

        /// <summary>
        /// Returns false for a book that is not sheet-based, and leaves first and last untouched.
        /// For a sheet-based book or no book, a null last end falls back to first, so a first index
        /// of 3 with no last gives 3 and 3. It is also false when there is no first end.
        /// </summary>
        internal bool TryGetIndices( ref global::EvalContext.EvalArgs args, ref int first, ref int last )
        {
            if ( this.GetBook() != null )
            {
                if ( !this.GetBook().GetSheetBasedFlag() )
                {
                    return false;
                }
                if ( this.GetFirstCellRef() != null )
                {
                    first = this.GetFirstCellRef().Index();
                    last = ( ( this.GetLastCellRef() == null ) ? first : this.GetLastCellRef().Index() );
                    return true;
                }
            }
            else if ( this.GetFirstCellRef() != null )
            {
                first = this.GetFirstCellRef().Index();
                last = ( ( this.GetLastCellRef() == null ) ? first : this.GetLastCellRef().Index() );
                return true;
            }
            return false;
        }

        /// <summary>
        /// The whole-sheet flag is checked first, so it wins even when ends are set, and gives
        /// 65535 for both bounds. No first end gives 65534 for both bounds. Otherwise the indexes
        /// are cast to ushort, and the last end is assumed to be present.
        /// </summary>
        internal void GetIndexBounds( out ushort first, out ushort last )
        {
            ushort bound;
            if ( this.IsWholeSheet() )
            {
                bound = last = 65535;
            }
            else if ( this.GetFirstCellRef() == null )
            {
                bound = last = 65534;
            }
            else
            {
                bound = ( ushort )this.GetFirstCellRef().Index();
                last = ( ushort )this.GetLastCellRef().Index();
            }
            first = bound;
        }

        /// <summary>
        /// For a missing first end, the Ref error goes both into args and to the options sink. A
        /// range across sheets sends its Value error only to the sink.
        /// </summary>
        internal void FormatValue( ref global::EvalContext.EvalArgs args, ReadOptions options )
        {
            if ( this.GetFirstCell() != null )
            {
                if ( ( object )this.GetFirstCell() == ( object )this.GetLastCell() )
                {
                    this.GetFirstCell().SetRangeData( ref args, options );
                }
                else
                {
                    ( ( IResultSink )options ).ᜁ( ref args, ValueError.Value );
                }
            }
            else
            {
                args.ᜀ( ValueError.Ref );
                ( ( IResultSink )options ).ᜁ( ref args, ValueError.Ref );
            }
        }

        /// <summary>
        /// All four fields are set before dej() runs, so it sees the complete new state.
        /// </summary>
        internal void Initialize( ExternalLink link, ExternalLink.DefinedName first, ExternalLink.DefinedName last, bool wholeSheet )
        {
            book = link;
            this.SetFirstCell( first );
            this.SetLastCell( last );
            this.SetWholeSheet( wholeSheet );
            dej();
        }

        /// <summary>
        /// True for no book or a sheet-based book, the same cases in which TryGetIndices can
        /// succeed.
        /// </summary>
        internal bool IsValidBook()
        {
            return this.GetBook() == null || this.GetBook().GetSheetBasedFlag();
        }

        /// <summary>
        /// A reference with no first end returns true, so an empty reference counts as nothing left
        /// to visit rather than as a failure.
        /// </summary>
        internal bool TryEnumerate( ref global::EvalContext.EvalArgs args, ReadOptions options )
        {
            if ( this.GetFirstCell() != null )
            {
                if ( ( object )this.GetFirstCell() == ( object )this.GetLastCell() )
                {
                    return this.GetFirstCell().TryMatchDefinition( ref args, options );
                }
                return book.TryVisitSheets( ref args, this.GetFirstCell().Index(), this.GetLastCell().Index(), options );
            }
            return true;
        }

        /// <summary>
        /// The cache slot is cleared before the fields are nulled, because IsEmpty and the book's
        /// flags must still give the same answer they gave in Register.
        /// </summary>
        internal override void Unregister()
        {
            if ( book != null )
            {
                if ( book.GetSheetBasedFlag() && this.IsEmpty() )
                {
                    if ( book.GetSecondaryFlag() )
                    {
                        this.ᝪ().startCache = null;
                    }
                    else
                    {
                        this.ᝪ().endCache = null;
                    }
                }
                book.dei();
            }
            book = null;
            this.SetLastCell( null );
            this.SetFirstCell( null );
        }

        /// <summary>
        /// ᝯ() is read before the fields change and handed to base.ᜀ afterwards, so the base sees
        /// the value from the old state. The book is not changed here.
        /// </summary>
        internal void Reset( bool wholeSheet, ExternalLink.DefinedName first, ExternalLink.DefinedName last )
        {
            uint hash = this.ᝯ();
            this.SetWholeSheet( wholeSheet );
            this.SetFirstCell( first );
            this.SetLastCell( last );
            base.ᜀ( hash );
        }

        /// <summary>
        /// For a single sheet, the result comes from that sheet's DefinitionValue, or false when it
        /// is null. For a range, the book evaluates the index range. With no first end, it is
        /// false.
        /// </summary>
        internal bool Evaluate( ref global::EvalContext.EvalArgs args, EvalResult result, ValueKind kind )
        {
            if ( this.GetFirstCell() != null )
            {
                if ( ( object )this.GetFirstCell() == ( object )this.GetLastCell() )
                {
                    if ( this.GetFirstCell().DefinitionValue() != null )
                    {
                        return this.GetFirstCell().DefinitionValue().ᜀ( ref args, result, kind );
                    }
                    return false;
                }
                return book.ᜀ( ref args, this.GetFirstCell().Index(), this.GetLastCell().Index(), result, kind );
            }
            return false;
        }

        /// <summary>
        /// The same dispatch as GetValue, using ClearCells for one sheet and ApplyCellBorders for a
        /// range.
        /// </summary>
        internal void GetTextRange( ref global::EvalContext.EvalArgs args )
        {
            if ( this.GetFirstCell() != null )
            {
                if ( ( object )this.GetFirstCell() == ( object )this.GetLastCell() )
                {
                    this.GetFirstCell().ClearCells( ref args );
                }
                else
                {
                    book.ApplyCellBorders( ref args, this.GetFirstCell().Index(), this.GetLastCell().Index() );
                }
            }
            else
            {
                args.ᜀ( ValueError.Ref );
            }
        }

        /// <summary>
        /// Writes the full prefix for the stored ends. Passing -1 keeps those ends, and false means
        /// a whole-sheet reference still writes the Ref error text.
        /// </summary>
        internal bool AppendTo( ref global::EvalContext.EvalArgs args, ref global::SparseMap text )
        {
            return this.AppendFormula( ref args, -1, ref text, false );
        }

        /// <summary>
        /// When args.gtf.huu() is null, the link source writes the prefix. Otherwise the text is
        /// '[', then book.ᝥ(), then "]!", so a value of 7 gives "[7]!".
        /// </summary>
        internal bool AppendExternalPrefix( ref global::EvalContext.EvalArgs args, ref global::SparseMap text )
        {
            if ( args.gtf.huu() == null )
            {
                return book.GetLinkSource().ᜀ( this.ᝨ(), ref text );
            }
            text.ᜃ( '[' );
            text.ᜆ( book.ᝥ() );
            text.ᜄ( "]!" );
            return true;
        }

        /// <summary>
        /// Appends the book and sheet prefix to text, adds brackets and quotes where needed and
        /// ends with codes.hgx. It returns true except in the whole-sheet case when args.gtf.huu()
        /// is set.
        /// </summary>
        internal bool AppendFormula( ref global::EvalContext.EvalArgs args, int sheetIndex, ref global::SparseMap text, bool ignoreWholeSheet )
        {
            bool hasWorkbook = book.GetSourceWorkbook() != null;
            global::HeaderCodeMap codes = args.gvg();
            // A whole-sheet reference writes only the Ref error text and skips the rest, including
            // the closing codes.hgx.
            if ( this.IsWholeSheet() && !ignoreWholeSheet )
            {
                text.ᜄ( codes.ᜀ( ValueError.Ref ) );
                return args.gtf.huu() == null;
            }
            // start marks where this prefix begins in text, so that later brackets, quotes and
            // inserted paths apply only to this prefix.
            int start = text.ᜇ();
            int bookEnd = start;
            bool bracketBook = false;
            int sheetStart;
            ExternalLink.DefinedName first = this.GetFirstCell();
            ExternalLink.DefinedName last = this.GetLastCell();
            // A sheetIndex of zero or more replaces both ends with that one sheet of the book, so
            // the prefix names a single sheet.
            if ( sheetIndex >= 0 )
            {
                first = ( last = book.ᜀ( sheetIndex ) );
            }
            bool needsQuotes = false;
            if ( first != null )
            {
                // A book name is written only for a link that is not sheet-based and is not
                // args.gtf.hut(). Whichever form is written, bracketBook is set so that brackets
                // are added later.
                if ( !book.GetSheetBasedFlag() && ( object )book != ( object )args.gtf.hut() )
                {
                    bracketBook = true;
                    if ( args.gtf.huu() == null )
                    {
                        // Whether the book has a source workbook decides between the ᜂ and ᜄ forms
                        // of its name.
                        global::SparseMap bookName = ( hasWorkbook ? book.GetBookName().ᜂ() : book.GetBookName().ᜄ() );
                        text.ᜁ( ref bookName );
                        needsQuotes |= Calc.TryMatchWhole( codes, ref bookName, true );
                    }
                    else
                    {
                        text.ᜆ( book.ᝥ() );
                    }
                }
                sheetStart = text.ᜇ();
                global::SparseMap sheetName = first.Address2();
                text.ᜁ( ref sheetName );
                // The first sheet name is checked in place inside text, from sheetStart. The last
                // sheet name is checked separately with TryMatchWhole. Either check can set
                // needsQuotes.
                needsQuotes |= args.ᜀ( codes, ref text, sheetStart, sheetName.ᜇ() );
                // For a range across sheets, codes.hgv separates the two names, so Sheet1 and
                // Sheet3 are written as Sheet1, the separator, then Sheet3.
                if ( ( object )last != ( object )first )
                {
                    text.ᜃ( codes.hgv );
                    sheetName = last.Address2();
                    text.ᜁ( ref sheetName );
                    needsQuotes |= Calc.TryMatchWhole( codes, ref sheetName, false );
                }
            }
            else
            {
                // With no ends, only the book is written. In this branch bracketBook is set only
                // when book.ᝥ() is used, so a plain book name gets no brackets.
                if ( args.gtf.huu() == null )
                {
                    global::SparseMap bookName = ( hasWorkbook ? book.GetBookName().ᜂ() : book.GetBookName().ᜄ() );
                    text.ᜁ( ref bookName );
                    needsQuotes |= Calc.TryMatchWhole( codes, ref bookName, false );
                }
                else
                {
                    bracketBook = true;
                    text.ᜆ( book.ᝥ() );
                }
                sheetStart = text.ᜇ();
            }
            // Walks back from sheetStart toward start to find the last '\\', ':' or '/' in the
            // book part. A find forces quotes and moves bookEnd just past it. For C:\Data\Book.xls
            // followed by Sheet1, bookEnd lands on the B, so brackets later give
            // 'C:\Data\[Book.xls]Sheet1'.
            if ( !book.GetSheetBasedFlag() && args.gtf.huu() == null )
            {
                bool noSeparator = false;
                int position = sheetStart;
                while ( true )
                {
                    if ( --position >= start )
                    {
                        if ( text.ᜄ( position ) != '\\' && ( text.ᜄ( position ) != ':' && text.ᜄ( position ) != '/' ) )
                        {
                            continue;
                        }
                        needsQuotes = true;
                        bookEnd = position + 1;
                    }
                    else
                    {
                        // No separator was found before start, so the book part is a bare name
                        // with no path.
                        noSeparator = true;
                    }
                    break;
                }
                // This applies only to a link without a source workbook, not embedded, with its
                // source available. When a separator was found, a forward scan decides whether the
                // path is relative. A ':' reached before any slash (C:\x) keeps it absolute. A
                // slash reached after other characters (sub\x) makes it relative. A leading slash
                // (\share) keeps it absolute.
                if ( !hasWorkbook && !book.GetEmbeddedFlag() && book.IsSourceAvailable() )
                {
                    if ( !noSeparator )
                    {
                        position = start;
                        while ( position < bookEnd )
                        {
                            char c = text.ᜄ( position );
                            if ( c == ':' )
                            {
                                noSeparator = false;
                                break;
                            }
                            if ( c == '\\' || c == '/' )
                            {
                                break;
                            }
                            noSeparator = true;
                            position++;
                        }
                    }
                    // For a bare or relative name, the path from args.ᜑ().fgj.ᜬ() is written at
                    // start. bookEnd and sheetStart then move by the path's length so that they
                    // still point at the same characters.
                    if ( noSeparator )
                    {
                        string path = args.ᜑ().fgj.ᜬ();
                        text.ᜀ( start, path );
                        int pathLength = path.Length;
                        needsQuotes |= Calc.TryMatchRange( codes, ref text, start, pathLength, true );
                        bookEnd += pathLength;
                        sheetStart += pathLength;
                    }
                }
            }
            // The '[' goes in first at bookEnd. That shifts the sheet text right by one, which is
            // why the ']' goes at sheetStart + 1 rather than at sheetStart.
            if ( bracketBook )
            {
                text.ᜁ( bookEnd, '[' );
                text.ᜁ( sheetStart + 1, ']' );
            }
            else if ( !needsQuotes )
            {
                global::TextCursor cursor = new global::TextCursor( codes, text, start, text.ᜇ() );
                global::AreaRef area;
                needsQuotes = cursor.ᜀ( 0, 0, out area, args.gua, false, false );
            }
            // The single quotes wrap everything from start to the current end, so they enclose the
            // book and sheet part, including any inserted path and brackets.
            if ( needsQuotes )
            {
                text.ᜀ( start, text.ᜇ() - start, '\'' );
            }
            text.ᜃ( codes.hgx );
            return true;
        }

        /// <summary>
        /// These private accessors are the route that most members take to the fields. IsEmpty
        /// reads isWholeSheet directly.
        /// </summary>
        [SpecialName]
        private ExternalLink.DefinedName GetFirstCell()
        {
            return firstCell;
        }

        [SpecialName]
        private void SetFirstCell( ExternalLink.DefinedName value )
        {
            firstCell = value;
        }

        [SpecialName]
        private ExternalLink.DefinedName GetLastCell()
        {
            return lastCell;
        }

        [SpecialName]
        private void SetLastCell( ExternalLink.DefinedName value )
        {
            lastCell = value;
        }

        [SpecialName]
        private bool IsWholeSheet()
        {
            return isWholeSheet;
        }

        [SpecialName]
        private void SetWholeSheet( bool value )
        {
            isWholeSheet = value;
        }

        internal sealed partial class SheetReferenceCollection : global::RecordBase<Calc.ArrayAccessor, Calc.ArrayAccessor.SheetReferenceCollection>.gi
        {
            /// <summary>
            /// These are set and cleared by ArrayAccessor.Register and Unregister for empty
            /// references to sheet-based books: startCache when the book has the secondary flag,
            /// endCache otherwise. GetCached reads them.
            /// </summary>
            internal ArrayAccessor startCache;
            internal ArrayAccessor endCache;

            internal SheetReferenceCollection( global::Workbook2 workbook ) : base( workbook, 1 )
            {
                // Equal accessors may be held more than once.
                AllowDuplicates = true;
            }

            /// <summary>
            /// For each reference whose first end belongs to the given workbook, the two ends are
            /// swapped when the first index is greater than the last. For example, 5 and 2 become 2
            /// and 5. The swap goes through Reset, so the hash bookkeeping stays consistent. Reset
            /// also clears the whole-sheet flag.
            /// </summary>
            internal void PruneBook( global::Workbook2 workbook, int first, int last )
            {
                ReferenceCollectionFilter filter = new ReferenceCollectionFilter();
                filter.workbook = workbook;
                if ( Count != 0 )
                {
                    ForEachUnordered( new Action<ArrayAccessor>( filter.AdjustRange ) );
                }
            }

            /// <summary>
            /// Carries the workbook and the first and last indexes into a state object whose ᜀ is
            /// applied to every item.
            /// </summary>
            internal void ShiftAll( global::Workbook2 workbook, int first, int last )
            {
                ReferenceShiftArgs shift = new ReferenceShiftArgs();
                shift.book = workbook;
                shift.FirstIndex = first;
                shift.LastIndex = last;
                ForEachUnordered( new Action<ArrayAccessor>( shift.ᜀ ) );
            }

            /// <summary>
            /// The accessor that callers must keep is the one returned by this.ᜄ, not the scratch
            /// item.
            /// </summary>
            internal ArrayAccessor GetOrAdd( ExternalLink link, ExternalLink.DefinedName first, ExternalLink.DefinedName last, bool wholeSheet )
            {
                ArrayAccessor item = this.ᜐ();
                item.Initialize( link, first, last, wholeSheet );
                return this.ᜄ( item );
            }

            /// <summary>
            /// Uses the sheet's own workbook, with the sheet as both ends, so the result is a
            /// single-sheet reference.
            /// </summary>
            internal ArrayAccessor GetOrAddRange( global::Worksheet2 sheet )
            {
                return this.GetOrAddFromBook( sheet.fgj, sheet, sheet, false, false );
            }

            /// <summary>
            /// The result has no ends and a false whole-sheet flag, so IsEmpty is true for it.
            /// </summary>
            internal ArrayAccessor GetOrAddName( LinkSource source )
            {
                ExternalLink link = this.ᜉ().ᜯ().ᜀ( source );
                return this.GetOrAdd( link, null, null, false );
            }

            /// <summary>
            /// isOwnBook is true only when the workbook is the same object as this.ᜉ(). With no
            /// firstSheet, both ends stay null and only the wholeSheet value is kept.
            /// </summary>
            internal ArrayAccessor GetOrAddFromBook( global::Workbook2 workbook, global::Worksheet2 firstSheet, global::Worksheet2 lastSheet, bool option, bool wholeSheet )
            {
                bool isOwnBook = ( object )workbook == ( object )this.ᜉ();
                ExternalLink link = this.ᜉ().ᜯ().ᜀ( workbook, isOwnBook, option, false, true );
                if ( firstSheet != null )
                {
                    ExternalLink.DefinedName first = link.ᜀ( firstSheet );
                    ExternalLink.DefinedName last = link.ᜀ( lastSheet );
                    return this.GetOrAdd( link, first, last, wholeSheet );
                }
                return this.GetOrAdd( link, null, null, wholeSheet );
            }

            /// <summary>
            /// Returns the matching cache slot when it is set. Otherwise it builds an empty
            /// reference for the link given by this.ᜉ().ᜄ(useStart).
            /// </summary>
            internal ArrayAccessor GetCached( bool useStart )
            {
                ArrayAccessor cached = useStart ? startCache : endCache;
                if ( cached == null )
                {
                    return this.GetOrAdd( this.ᜉ().ᜄ( useStart ), null, null, false );
                }
                return cached;
            }

            internal override ArrayAccessor CreateInstance()
            {
                return new ArrayAccessor( this );
            }

            /// <summary>
            /// Reads a count, then for each entry a link index and two sheet indexes. Entries are
            /// appended to reader.fya.ᜋ in file order, so an entry's position there matches its
            /// order in the stream.
            /// </summary>
            internal void ReadItems( global::BiffWriter reader, ExternalLink.ExternalLinkCodec codec )
            {
                int count = reader.ᜠ();
                reader.fya.ᜋ.Capacity = count;
                for ( int index = 0; index < count; index++ )
                {
                    int linkIndex = reader.ᜠ();
                    // A link index at or beyond the number of links read so far triggers
                    // reader.ៜ() before the lookup.
                    if ( linkIndex >= reader.fya.ᜅ.Count )
                    {
                        reader.ៜ();
                    }
                    ExternalLink link = reader.fya.ᜅ.ᜀ( linkIndex );
                    ExternalLink.DefinedName first = null;
                    ExternalLink.DefinedName last = null;
                    int firstIndex = reader.ᜇ();
                    int lastIndex = reader.ᜇ();
                    // Either index being -1 makes a whole-sheet reference, and ends are resolved
                    // only when both indexes are zero or more. So 0 and 2 give sheets 0 to 2, -1
                    // and 3 give a whole-sheet reference with no ends, and -2 and -2 give an empty
                    // reference.
                    bool wholeSheet = firstIndex == -1 || lastIndex == -1;
                    if ( firstIndex >= 0 && lastIndex >= 0 )
                    {
                        first = link.ᜀ( firstIndex );
                        last = link.ᜀ( lastIndex );
                    }
                    ArrayAccessor item = this.GetOrAdd( link, first, last, wholeSheet );
                    reader.fya.ᜋ.ᜀ( item );
                }
            }

            internal void ResetAll()
            {
                ForEachUnordered( xn.fll ?? ( xn.fll = new Action<ArrayAccessor>( xn.flk.ᜀ ) ) );
            }

            /// <summary>
            /// Writes nothing for an empty collection. Otherwise the count is written before the
            /// items are visited, and the record is finished after the last one.
            /// </summary>
            internal void WriteItems( global::BiffWriter writer )
            {
                xp state = new xp();
                state.ᜀ = writer;
                if ( Count != 0 )
                {
                    xo record = new xo();
                    record.ᜁ = state;
                    record.ᜁ.ᜀ.ᜀ( global::BiffWriter.RecordPart.ᜭ );
                    record.ᜁ.ᜀ.fzn( Count );
                    record.flm = 0;
                    this.ᜀ( new Action<ArrayAccessor>( record.ᜀ ) );
                    record.ᜁ.ᜀ.ᜊ();
                }
            }

            /// <summary>
            /// Holds the workbook whose references AdjustRange reorders.
            /// </summary>
            private sealed class ReferenceCollectionFilter
            {
                public global::Workbook2 workbook;

                public ReferenceCollectionFilter()
                {
                }

                /// <summary>
                /// Assumes that a reference with a first end also has a last end, since
                /// last.Index() is called without a null check.
                /// </summary>
                internal void AdjustRange( ArrayAccessor item )
                {
                    ExternalLink.DefinedName first = item.GetFirstCell();
                    if ( first != null && ( object )first.Link2().GetSourceWorkbook() == ( object )workbook )
                    {
                        ExternalLink.DefinedName last = item.GetLastCell();
                        if ( first.Index() > last.Index() )
                        {
                            item.Reset( false, last, first );
                        }
                    }
                }
            }

            private sealed partial class ReferenceShiftArgs
            {
                /// <summary>
                /// Carries the workbook and the index range passed to ShiftAll into the per-item
                /// call.
                /// </summary>
                public global::Workbook2 book;
                public int FirstIndex;
                public int LastIndex;

                public ReferenceShiftArgs()
                {
                }
            }
        }
    }
}
