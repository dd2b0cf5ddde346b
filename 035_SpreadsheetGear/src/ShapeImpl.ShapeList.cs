/*
 * Provides the shape-side helpers behind a worksheet's drawing layer. A proxy spreads form-control
 * property writes across every shape in a shape set. ShapeList is a doubly linked list that holds
 * the shapes of a sheet or group and keeps a cached cursor for indexed access. A group view
 * exposes nested shapes through one flattened index, and there are picture-format and two-corner
 * anchor helpers. Shapes link through _prev and _next, and leaf counts propagate up parentList to
 * enclosing lists. Bulk comment and bounds operations walk a list from head to tail and delegate
 * to each ShapeImpl.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

internal partial class DrawingShapes : ShapeBase
{
    internal partial class ShapeImpl : IShape, IDrawingShape, IShapeWriter, ShapeBase, TextBody.IShapeSerializable, IShapeContainer
    {
        internal partial class ControlFormatProxy : IControlFormat
        {
            /// <summary>
            /// Like the other control properties, the getter reads only the first shape in the set.
            /// The setter writes the value to every shape and then raises a single change
            /// notification for the whole set.
            /// </summary>
            public int DropDownLines
            {
                get
                {
                    // The sheet is loaded first so the control object read below reflects current
                    // data.
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    // The getter also passes the object through EnsureWritable, so a read has the
                    // same preparation step as a write unless skipUpdate is set.
                    this.EnsureWritable(control2017);
                    return control2017.ᜁ();
                }
                set
                {
                    this.EnsureLoaded();
                    // Count is captured once, so the loop runs over the shapes present when the
                    // setter starts.
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜀ(value);
                    }
                    // The notification is sent once after the loop rather than per shape. With an
                    // empty set the loop does nothing, but the notification is still sent.
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            public string LinkedCell
            {
                get
                {
                    // This follows the same pattern as DropDownLines: load, take shape 0, prepare
                    // it, then read.
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    this.EnsureWritable(control2017);
                    return control2017.dwk();
                }
                set
                {
                    // Every shape in the set receives the same string, so a multi-shape selection
                    // ends up with one shared value.
                    this.EnsureLoaded();
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜁ(value);
                    }
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            public string ListFillRange
            {
                get
                {
                    // As with LinkedCell, only the first shape answers the read.
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    this.EnsureWritable(control2017);
                    return control2017.dwo();
                }
                set
                {
                    this.EnsureLoaded();
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜂ(value);
                    }
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            /// <summary>
            /// The list comes straight from the first shape. No EnsureWritable step is taken here,
            /// unlike the other getters.
            /// </summary>
            public string[] List
            {
                get
                {
                    this.EnsureLoaded();
                    return shapeList.ᜁ(0)._obj.ᜂ();
                }
            }

            public int ListCount
            {
                get
                {
                    this.EnsureLoaded();
                    // Reading List calls EnsureLoaded a second time. ListCount is the length of
                    // the first shape's list, not a total across the set.
                    return List.Length;
                }
            }

            /// <summary>
            /// The setter calls the int overload ᜁ on each object, the same name that LinkedCell
            /// uses with a string. Overload resolution on the argument type picks which one runs.
            /// </summary>
            public int ListIndex
            {
                get
                {
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    this.EnsureWritable(control2017);
                    return control2017.ᜈ();
                }
                set
                {
                    this.EnsureLoaded();
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜁ(value);
                    }
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            /// <summary>
            /// Min and Max share the pattern of the int properties but carry doubles, and they
            /// route through different overloads of the same member names.
            /// </summary>
            public double Min
            {
                get
                {
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    this.EnsureWritable(control2017);
                    return control2017.ᜄ();
                }
                set
                {
                    this.EnsureLoaded();
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜁ(value);
                    }
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            public double Max
            {
                get
                {
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    this.EnsureWritable(control2017);
                    return control2017.ᜃ();
                }
                set
                {
                    this.EnsureLoaded();
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜀ(value);
                    }
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            public double LargeChange
            {
                get
                {
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    this.EnsureWritable(control2017);
                    return control2017.ᜅ();
                }
                set
                {
                    this.EnsureLoaded();
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜂ(value);
                    }
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            public double SmallChange
            {
                get
                {
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    this.EnsureWritable(control2017);
                    return control2017.ᜆ();
                }
                set
                {
                    this.EnsureLoaded();
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜃ(value);
                    }
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            /// <summary>
            /// Value passes true as an extra argument to both the read and the write overloads,
            /// unlike the other numeric properties.
            /// </summary>
            public double Value
            {
                get
                {
                    this.EnsureLoaded();
                    DrawingObject control2017 = shapeList.ᜁ(0)._obj;
                    this.EnsureWritable(control2017);
                    return control2017.ᜀ(true);
                }
                set
                {
                    this.EnsureLoaded();
                    int count2017 = shapeList.Count;
                    for (int i = 0; i < count2017; i++)
                    {
                        DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                        this.EnsureWritable(control2017);
                        control2017.ᜀ(value, true);
                    }
                    shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
                }
            }

            /// <summary>
            /// The proxy holds the shape set it was built for. skipCheck, stored as skipUpdate,
            /// turns off the per-object preparation in EnsureWritable for every property and
            /// method.
            /// </summary>
            internal ControlFormatProxy(IDrawingShape shapes, bool skipCheck)
            {
                shapeList = shapes;
                skipUpdate = skipCheck;
            }

            /// <summary>
            /// Returns element 0 of the set, the same shape that every getter reads from.
            /// </summary>
            internal ShapeImpl FirstShape()
            {
                return shapeList.ᜁ(0);
            }

            /// <summary>
            /// The first shape is asked for a worksheet, row and column through out parameters.
            /// When that call returns true the matching cell range on that sheet is returned,
            /// otherwise null.
            /// </summary>
            internal IRange GetFirstCell()
            {
                if (shapeList.ᜁ(0)._obj.ᜀ(out Worksheet2 worksheet, out int row, out int column))
                {
                    return worksheet.Cells[row, column];
                }
                return null;
            }

            /// <summary>
            /// Lets callers raise a change notification of their own choice on the whole set, where
            /// the setters always use ShapeChange.ᜇ.
            /// </summary>
            internal void ApplyChange(ShapeChange change)
            {
                shapeList.__nf49f21b85715087a7275ff65(change);
            }

            /// <summary>
            /// Goes through the set to its worksheet-level object and calls ehy on it. Every public
            /// member calls this before touching any control object.
            /// </summary>
            internal void EnsureLoaded()
            {
                shapeList.__n844e20388dd97f9e974f1348().ehy();
            }

            /// <summary>
            /// When skipUpdate is false, each control object gets dws called on it before it is
            /// read or written.
            /// </summary>
            private void EnsureWritable(DrawingObject drawingObject)
            {
                if (!skipUpdate)
                {
                    drawingObject.dws();
                }
            }

            /// <summary>
            /// The item is appended to every shape in the set, so all controls receive the same new
            /// entry.
            /// </summary>
            public void AddItem(string text)
            {
                this.EnsureLoaded();
                int count2017 = shapeList.Count;
                for (int i = 0; i < count2017; i++)
                {
                    DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                    this.EnsureWritable(control2017);
                    control2017.ᜀ(text);
                }
                shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
            }

            /// <summary>
            /// Inserts the text at the given index in each shape's list. The index is passed
            /// through unchanged, so its range rules are those of the control object.
            /// </summary>
            public void AddItem(string text, int index)
            {
                this.EnsureLoaded();
                int count2017 = shapeList.Count;
                for (int i = 0; i < count2017; i++)
                {
                    DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                    this.EnsureWritable(control2017);
                    control2017.ᜀ(text, index);
                }
                shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
            }

            /// <summary>
            /// Clears the item list of every shape, then notifies once.
            /// </summary>
            public void RemoveAllItems()
            {
                this.EnsureLoaded();
                int count2017 = shapeList.Count;
                for (int i = 0; i < count2017; i++)
                {
                    DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                    this.EnsureWritable(control2017);
                    control2017.ᜇ();
                }
                shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
            }

            /// <summary>
            /// Removes count items starting at index from every shape's list. A local named count2
            /// holds the shape count so it does not clash with the parameter.
            /// </summary>
            public void RemoveItem(int index, int count)
            {
                this.EnsureLoaded();
                int count2 = shapeList.Count;
                for (int i = 0; i < count2; i++)
                {
                    DrawingObject control2017 = shapeList.ᜁ(i)._obj;
                    this.EnsureWritable(control2017);
                    control2017.ᜀ(index, count);
                }
                shapeList.__nf49f21b85715087a7275ff65(ShapeChange.ᜇ);
            }
        }

        /// <summary>
        /// Holds the two corners of a group's placement, fromAnchor and toAnchor. Each accessor
        /// forwards to one member of the corresponding CellRange.
        /// </summary>
        internal class GroupAnchor
        {
            private CellRange fromAnchor;
            private CellRange toAnchor;

            /// <summary>
            /// FromColumn, FromRow and their offsets read fromAnchor. The matching To methods read
            /// the same members from toAnchor.
            /// </summary>
            internal int FromColumn()
            {
                return fromAnchor.ᜇ();
            }

            internal int FromRow()
            {
                return fromAnchor.ᜃ();
            }

            internal int FromColumnOffset()
            {
                return fromAnchor.ᜅ();
            }

            internal int FromRowOffset()
            {
                return fromAnchor.ᜂ();
            }

            internal int FromLeft()
            {
                return fromAnchor.ᜀ();
            }

            internal int FromTop()
            {
                return fromAnchor.ᜁ();
            }

            internal int ToColumn()
            {
                return toAnchor.ᜇ();
            }

            internal int ToRow()
            {
                return toAnchor.ᜃ();
            }

            internal int ToColumnOffset()
            {
                return toAnchor.ᜅ();
            }

            internal int ToRowOffset()
            {
                return toAnchor.ᜂ();
            }

            internal int ToLeft()
            {
                return toAnchor.ᜀ();
            }

            internal int ToTop()
            {
                return toAnchor.ᜁ();
            }

            /// <summary>
            /// Takes both corners from another anchor.
            /// </summary>
            internal void CopyFrom(GroupAnchor other)
            {
                fromAnchor = other.fromAnchor;
                toAnchor = other.toAnchor;
            }

            /// <summary>
            /// Reads a pair of values from the reader, with true as the third argument. The isTo
            /// flag chooses which corner receives them, and both values are narrowed with an int
            /// cast before they are stored.
            /// </summary>
            internal void SetTopLeft(IXmlReader reader, bool isTo)
            {
                reader.ᜀ(out var x, out var y, true);
                if (isTo)
                {
                    toAnchor.ᜀ((int)x);
                    toAnchor.ᜁ((int)y);
                }
                else
                {
                    fromAnchor.ᜀ((int)x);
                    fromAnchor.ᜁ((int)y);
                }
            }

            /// <summary>
            /// This mirrors SetTopLeft. It reads the other coordinate pair through reader.ᜁ and
            /// stores it through the ᜂ and ᜃ setters instead of ᜀ and ᜁ.
            /// </summary>
            internal void SetBottomRight(IXmlReader reader, bool isTo)
            {
                reader.ᜁ(out var x, out var y, true);
                if (isTo)
                {
                    toAnchor.ᜂ((int)x);
                    toAnchor.ᜃ((int)y);
                }
                else
                {
                    fromAnchor.ᜂ((int)x);
                    fromAnchor.ᜃ((int)y);
                }
            }

            /// <summary>
            /// Replaces the from corner with a new CellRange built from the four edges, in the
            /// order left, top, right, bottom.
            /// </summary>
            internal void SetFromRect(int left, int top, int right, int bottom)
            {
                fromAnchor = new CellRange(left, top, right, bottom);
            }

            internal void SetToRect(int left, int top, int right, int bottom)
            {
                toAnchor = new CellRange(left, top, right, bottom);
            }
        }

        /// <summary>
        /// Presents a group's nested shapes as one flat collection. Count and the int indexer both
        /// use the leaf-based childCount numbering, so they agree with each other, and every access
        /// refreshes the sheet first.
        /// </summary>
        internal class GroupShapeCollection : IGroupShapes
        {
            private readonly ShapeList shapeList;

            public int Count
            {
                get
                {
                    this.Refresh();
                    // childCount counts leaf shapes at every depth, not only the group's direct
                    // members. For example, a group holding one picture and a sub-group of two
                    // shapes reports 3.
                    return shapeList.ChildCount();
                }
            }

            public IShape this[int index]
            {
                get
                {
                    this.Refresh();
                    return shapeList.GetShapeByIndex(index);
                }
            }

            public IShape this[string index]
            {
                get
                {
                    this.Refresh();
                    // Name lookup only matches leaf shapes; the names of sub-groups themselves are
                    // never compared.
                    return shapeList.FindChildByName(index);
                }
            }

            internal GroupShapeCollection(ShapeList shapes)
            {
                shapeList = shapes;
            }

            /// <summary>
            /// Forwards to the list, which calls ehy on its worksheet.
            /// </summary>
            internal void Refresh()
            {
                shapeList.Refresh();
            }
        }

        /// <summary>
        /// DefaultMember marks Item as the type's default member for reflection-based callers.
        /// </summary>
        [DefaultMember("Item")]
        internal class ShapeList
        {
            /// <summary>
            /// Number of direct members linked into this list. Nested group members are not
            /// included.
            /// </summary>
            private int count;

            /// <summary>
            /// currentIndex and currentShape form a cursor that is kept in step. GetAt, FindShape
            /// and IndexOf use it to avoid walking from the head each time, and currentIndex is -1
            /// when the list is empty.
            /// </summary>
            private int currentIndex;

            private ShapeImpl currentShape;

            private ShapeImpl firstShape;

            /// <summary>
            /// Leaf-shape count including all nesting. A group member contributes its own
            /// childCount and any other shape contributes 1, and changes are pushed up to every
            /// parent list.
            /// </summary>
            private int childCount;

            /// <summary>
            /// Adjusted only through AdjustNestedCount, which also propagates the change up the
            /// parent chain.
            /// </summary>
            private int nestedCount;

            private ShapeImpl lastShape;

            /// <summary>
            /// The enclosing list when this list belongs to a group, or null at sheet level. It
            /// lets count changes reach the top.
            /// </summary>
            private ShapeList parentList;

            private Worksheet2 worksheet;

            internal int Count4()
            {
                return count;
            }

            internal int ChildCount()
            {
                return childCount;
            }

            internal int NestedCount()
            {
                return nestedCount;
            }

            /// <summary>
            /// Valid indices are 0 through Count4() - 1. Anything else, including any index on an
            /// empty list, throws before the cursor moves.
            /// </summary>
            internal ShapeImpl GetAt(int index)
            {
                if (index >= 0 && index < this.Count4())
                {
                    this.SeekTo(index);
                    return currentShape;
                }
                throw new IndexOutOfRangeException("Invalid shape index.");
            }

            /// <summary>
            /// Appends this list's direct members to the caller's list in head-to-tail order. It
            /// does not recurse into groups.
            /// </summary>
            internal void CollectShapes(List<ShapeImpl> shapes)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapes.Add(shapeImpl);
                }
            }

            /// <summary>
            /// Walks with the shared cursor, so after a match the cursor rests on the found shape.
            /// After a miss it rests on the last shape, or is reset to -1 when the list is empty.
            /// </summary>
            internal ShapeImpl FindShape(string name)
            {
                if (this.TryStart())
                {
                    do
                    {
                        if (currentShape.IsNameTaken(name))
                        {
                            return currentShape;
                        }
                    }
                    while (this.TryAdvance());
                }
                return null;
            }

            /// <summary>
            /// The new instance is written to the caller's ref variable before the other fields are
            /// set. CopyInto relies on this: it fills the list through that variable instead of
            /// keeping the constructor's result.
            /// </summary>
            internal ShapeList(Worksheet2 sheet, ShapeList parent, ref ShapeList created)
            {
                created = this;
                worksheet = sheet;
                parentList = parent;
            }

            internal Worksheet2 Sheet2()
            {
                return worksheet;
            }

            /// <summary>
            /// Reads one note record: row, column, note kind, object id, then an optional text. It
            /// attaches them to the comment shape in this list whose ObjID matches.
            /// </summary>
            internal void ReadFrom(BiffWriter record)
            {
                int row = record.ᜠ();
                int column = record.ᜠ();
                CommentImpl.NoteKind kind = (CommentImpl.NoteKind)record.ᜠ();
                int objectId = record.ᜠ();
                // The record's shared buffer fyh is reset before any text is read into it, so text
                // left from an earlier record cannot leak into this one.
                record.fyh.ᜅ(0);
                string text = "";
                // A zero here means the record carries no text, and the note is then applied with
                // an empty string.
                if (record.ᜍ() != 0)
                {
                    int length = record.ᜠ();
                    int options = record.fzk();
                    record.ᜀ(length, options, ref record.fyh);
                    text = record.fyh.ToString();
                }
                // The search runs backward from the tail and stops at the first shape with the
                // right ObjID whose text object is a CommentImpl. If no shape matches, the record
                // is dropped silently.
                ShapeImpl shapeImpl = lastShape;
                while (shapeImpl != null && (shapeImpl.ObjID != objectId || !(shapeImpl._text is CommentImpl)))
                {
                    shapeImpl = shapeImpl.Prev;
                }
                if (shapeImpl != null)
                {
                    CommentImpl comment = shapeImpl._text as CommentImpl;
                    if (!ChangeTracker.ᜃ(row, column) || comment == null)
                    {
                        record.ៜ();
                    }
                    comment.ᜀ(row, column, kind, text);
                }
            }

            /// <summary>
            /// Appends at the tail and moves the cursor onto the new shape, using the pre-increment
            /// count as its index. Adding a group shape raises childCount by the group's own leaf
            /// count, and adding any other shape raises it by 1.
            /// </summary>
            internal void Add(ShapeImpl shape)
            {
                if (firstShape != null)
                {
                    lastShape._next = shape;
                    shape._prev = lastShape;
                    lastShape = shape;
                }
                else
                {
                    firstShape = (lastShape = shape);
                }
                currentIndex = count;
                currentShape = shape;
                count++;
                this.AdjustChildCount((shape._childShapes != null) ? shape._childShapes.ChildCount() : 1);
            }

            /// <summary>
            /// The loop steps index positions from the head. For an index of count or more it runs
            /// off the end, leaving null, so LinkBefore appends. For zero or a negative index it
            /// leaves the head, so the shape becomes first. With A,B,C and index 1 the shape goes
            /// between A and B.
            /// </summary>
            internal void InsertAt(ShapeImpl shape, int index)
            {
                ShapeImpl shapeImpl;
                for (shapeImpl = firstShape; index > 0 && shapeImpl != null; index--, shapeImpl = shapeImpl._next)
                {
                }
                // count is raised before LinkBefore because LinkBefore sets the cursor index to
                // count - 1, which must be the new tail index.
                count++;
                this.AdjustChildCount((shape._childShapes != null) ? shape._childShapes.ChildCount() : 1);
                this.LinkBefore(shape, shapeImpl);
            }

            /// <summary>
            /// Swaps a shape one step toward the tail. With A,B,C and shape A, before is C, so
            /// unlinking and relinking gives B,A,C. If the successor is the tail, before is null
            /// and the shape is appended.
            /// </summary>
            internal void MoveAfterNext(ShapeImpl shape)
            {
                if (shape._next != null)
                {
                    ShapeImpl before = shape._next._next;
                    this.Unlink(shape);
                    this.LinkBefore(shape, before);
                }
            }

            /// <summary>
            /// If the shape is already last, nothing happens. Otherwise it is relinked after the
            /// current tail.
            /// </summary>
            internal void MoveToEnd(ShapeImpl shape)
            {
                if (shape._next != null)
                {
                    this.Unlink(shape);
                    this.LinkBefore(shape, null);
                }
            }

            internal void Refresh()
            {
                this.Sheet2().ehy();
            }

            internal void CollectMatching(ᝰ filter, ShapeImpl[] result, ref int resultCount)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    if (filter.ᜀ(shapeImpl))
                    {
                        result[resultCount++] = shapeImpl;
                    }
                }
            }

            /// <summary>
            /// This fast path answers from the cursor. Otherwise the position is found by counting
            /// _prev links back to the head, which costs one step per earlier shape. The shape is
            /// assumed to belong to this list.
            /// </summary>
            internal int IndexOf(ShapeImpl shape)
            {
                if (shape == currentShape)
                {
                    return currentIndex;
                }
                int index = 0;
                while ((shape = shape._prev) != null)
                {
                    index++;
                }
                return index;
            }

            /// <summary>
            /// Moves a shape one step toward the head. With A,B,C and shape C, before is B, so the
            /// result is A,C,B. A shape that is already first is left alone.
            /// </summary>
            internal void MoveBeforePrev(ShapeImpl shape)
            {
                if (shape._prev != null)
                {
                    ShapeImpl before = shape._prev;
                    this.Unlink(shape);
                    this.LinkBefore(shape, before);
                }
            }

            internal void MoveToStart(ShapeImpl shape)
            {
                if (shape._prev != null)
                {
                    this.Unlink(shape);
                    this.LinkBefore(shape, firstShape);
                }
            }

            /// <summary>
            /// Both sides are cast to object, so this is a reference-identity test even if an ==
            /// operator is defined for these types.
            /// </summary>
            internal bool BelongsTo(ShapeImpl shape)
            {
                return (object)shape.ParentShapes == (object)this;
            }

            /// <summary>
            /// Builds a new list for the target in result and appends a clone of each member,
            /// skipping shapes flagged IsInternalControl. parentShape is handed to each clone as
            /// its parent.
            /// </summary>
            internal ShapeList CopyInto(ShapeList2 target, ShapeList parent, ShapeImpl parentShape, ref ShapeList result)
            {
                new ShapeList(target.ᜉ(), parent, ref result);
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    if (!shapeImpl.IsInternalControl)
                    {
                        result.Add(shapeImpl.CloneShape(target.ᜉ(), target, parentShape, false));
                    }
                }
                return result;
            }

            /// <summary>
            /// Collects the note shapes whose anchor cell lies inside the inclusive rectangle. For
            /// each one it stores the original, a clone and the original's position in this list.
            /// </summary>
            internal void FindNotesInRange(int firstRow, int firstColumn, int lastRow, int lastColumn, ref List<ShapeEntry> entries)
            {
                int index = 0;
                // index advances for every shape, noted or not, so it records the true list
                // position that ShapeEntry.Reinsert later uses.
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next, index++)
                {
                    CommentImpl note = shapeImpl.Note;
                    if (note != null)
                    {
                        int row = note.ᜂ();
                        int column = note.ᜁ();
                        if (firstRow <= row && row <= lastRow && firstColumn <= column && column <= lastColumn)
                        {
                            ShapeImpl shapeImpl2 = shapeImpl.CloneShape(this.Sheet2(), null, null, false);
                            // Note is read on the clone and the value is discarded; the getter is
                            // called only for its effect.
                            _ = shapeImpl2.Note;
                            // The list is created on the first hit, so the caller's variable stays
                            // null when nothing is in range.
                            if (entries == null)
                            {
                                entries = new List<ShapeEntry>();
                            }
                            entries.Add(new ShapeEntry(shapeImpl, shapeImpl2, index));
                        }
                    }
                }
            }

            /// <summary>
            /// Tiles copies of one note across the destination area. Row and column start at the
            /// note's first destination cell and advance by the source range's height and width
            /// until they pass lastRow and lastColumn.
            /// </summary>
            internal void FillCells(ShapeList2 target, ShapeImpl parent, ShapeImpl source, CommentImpl sourceNote, int rowStep, int columnStep, int row, int column, int destRow, int destColumn, int lastRow, int lastColumn)
            {
                int startColumn = column;
                ShapeList shapes = target.ᜏ();
                while (row <= lastRow)
                {
                    // The offset is the destination row minus the source note's row. For example,
                    // a source range of rows 2–3 with the note on row 3, pasted at row 10 through
                    // row 15, places copies on rows 11, 13 and 15, and the first offset is 8.
                    int rowOffset = row - sourceNote.ᜂ();
                    while (column <= lastColumn)
                    {
                        ShapeImpl shapeImpl = source.CloneShape(target.ᜉ(), target, parent, true);
                        // Each copy has its hidden flag cleared, whatever the state of the source.
                        shapeImpl.SetHiddenFlag(false);
                        CommentImpl note = shapeImpl.Note;
                        note.ᜁ(note.ᜂ() + rowOffset);
                        int columnOffset = column - sourceNote.ᜁ();
                        note.ᜀ(note.ᜁ() + columnOffset);
                        double left, top, width, height;
                        // The cell rectangle of the shifted note position supplies left and top,
                        // and also a default width and height.
                        shapeImpl.Worksheet.ᜀ(note.ᜂ(), note.ᜁ(), out left, out top, out width, out height);
                        if (source._clientAnchor != null)
                        {
                            width = source._clientAnchor.czx();
                            height = source._clientAnchor.ᜊ();
                        }
                        // When the source has a client anchor, its width and height replace the
                        // cell-derived size, so copies keep the source note's box size while
                        // moving to their own cells.
                        shapeImpl._clientAnchor.ᜀ(left, top, width, height);
                        shapes.Add(shapeImpl);
                        shapeImpl.__nf49f21b85715087a7275ff65(ShapeChange.ᜃ);
                        column += columnStep;
                    }
                    column = startColumn;
                    row += rowStep;
                }
            }

            /// <summary>
            /// For each note inside the source rectangle, fills every matching destination position
            /// through FillCells. With transpose set, rows and columns trade roles in both the step
            /// sizes and the starting position.
            /// </summary>
            internal void ApplyToNotes(ShapeList2 target, ShapeImpl parent, int firstRow, int firstColumn, int lastRow, int lastColumn, int destRow, int destColumn, int destLastRow, int destLastColumn, bool transpose)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    CommentImpl note = shapeImpl.Note;
                    if (note == null)
                    {
                        continue;
                    }
                    int row = note.ᜂ();
                    int column = note.ᜁ();
                    if (firstRow <= row && row <= lastRow && firstColumn <= column && column <= lastColumn)
                    {
                        if (!transpose)
                        {
                            // The step equals the source size. For example, a 2×3 source with a
                            // note at offset (1,2) from its corner starts at destRow+1,
                            // destColumn+2 and repeats every 2 rows and every 3 columns.
                            this.FillCells(target, parent, shapeImpl, note, lastRow - firstRow + 1, lastColumn - firstColumn + 1, destRow + row - firstRow, destColumn + column - firstColumn, destRow, destColumn, destLastRow, destLastColumn);
                        }
                        else
                        {
                            // Transposed: the note's column offset becomes the row offset and the
                            // row offset becomes the column offset, and the steps swap too. The
                            // same note at offset (1,2) starts at destRow+2, destColumn+1,
                            // stepping 3 rows and 2 columns.
                            this.FillCells(target, parent, shapeImpl, note, lastColumn - firstColumn + 1, lastRow - firstRow + 1, destRow + column - firstColumn, destColumn + row - firstRow, destRow, destColumn, destLastRow, destLastColumn);
                        }
                    }
                }
            }

            /// <summary>
            /// The successor is saved before the call because, if the call removes the shape,
            /// Unlink clears its _next and the walk could not continue.
            /// </summary>
            internal void DeleteAll()
            {
                ShapeImpl next;
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = next)
                {
                    next = shapeImpl._next;
                    shapeImpl.ValidateShape();
                }
            }

            /// <summary>
            /// Returns the first match in list order. Each member runs its own FindByObjectId, so a
            /// group member can return one of its children.
            /// </summary>
            internal ShapeImpl FindById(int id)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    ShapeImpl shapeImpl2 = shapeImpl.FindByObjectId(id);
                    if (shapeImpl2 != null)
                    {
                        return shapeImpl2;
                    }
                }
                return null;
            }

            /// <summary>
            /// Same first-match walk as FindById, but through FindByMsoId.
            /// </summary>
            internal ShapeImpl FindByOrdinal(int id)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    ShapeImpl shapeImpl2 = shapeImpl.FindByMsoId(id);
                    if (shapeImpl2 != null)
                    {
                        return shapeImpl2;
                    }
                }
                return null;
            }

            /// <summary>
            /// ApplyVisitor, ResetAll, FinalizeAll and ForEach each pass one call to every direct
            /// member in order. Any descent into groups is left to ShapeImpl.
            /// </summary>
            internal void ApplyVisitor(Calc.IShapeVisitor visitor)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.ApplyVisitor(visitor);
                }
            }

            internal void ResetAll()
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.DetachObjects();
                }
            }

            internal void FinalizeAll()
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.AttachObjects();
                }
            }

            internal void ForEach(Action<ShapeImpl> action)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.ForEachShape(action);
                }
            }

            /// <summary>
            /// Returns the first comment found by any member for that cell, or null.
            /// </summary>
            internal IComment FindComment(int row, int column)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    IComment comment = shapeImpl.FindComment(row, column);
                    if (comment != null)
                    {
                        return comment;
                    }
                }
                return null;
            }

            /// <summary>
            /// Stops at the first member reporting a comment inside the inclusive rectangle.
            /// </summary>
            internal bool Intersects(int firstRow, int firstColumn, int lastRow, int lastColumn)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    if (shapeImpl.IsCommentInRect(firstRow, firstColumn, lastRow, lastColumn))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Uses the same saved-successor walk as DeleteAll, since a member may unlink itself
            /// while its comments are deleted.
            /// </summary>
            internal void DeleteInRange(int firstRow, int firstColumn, int lastRow, int lastColumn)
            {
                ShapeImpl next;
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = next)
                {
                    next = shapeImpl._next;
                    shapeImpl.DeleteCommentsInRect(firstRow, firstColumn, lastRow, lastColumn);
                }
            }

            internal void UpdateInRange(int firstRow, int firstColumn, int lastRow, int lastColumn, bool visible)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.SetCommentVisibility(firstRow, firstColumn, lastRow, lastColumn, visible);
                }
            }

            /// <summary>
            /// Both flags are passed by reference to every member in turn, so the results
            /// accumulate across the whole list.
            /// </summary>
            internal void UpdateFlagsInRange(int firstRow, int firstColumn, int lastRow, int lastColumn, ref bool anyVisible, ref bool anyHidden)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.CheckCommentVisibility(firstRow, firstColumn, lastRow, lastColumn, ref anyVisible, ref anyHidden);
                }
            }

            /// <summary>
            /// The dictionary is passed by reference so members can fill it or create it.
            /// includeHidden is handed through unchanged.
            /// </summary>
            internal void CollectNotes(ref AreaRef area, ref Dictionary<CellAddress, CommentImpl> notes, bool includeHidden)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.CollectComments(ref area, ref notes, includeHidden);
                }
            }

            /// <summary>
            /// Every member receives the same ref areas in turn, so a change made by one member is
            /// seen by the ones after it.
            /// </summary>
            internal void Reposition(IRangeSource source, ChangeLog changeLog, bool flag, ref AreaRef from, ref AreaRef to)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.ᜀ(source, changeLog, flag, ref from, ref to);
                }
            }

            /// <summary>
            /// bounds is threaded through each member in list order, letting each one update the
            /// shared rectangle.
            /// </summary>
            internal void ComputeBounds(IRangeSource source, ChangeLog changeLog, ref CellRange bounds)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.ᜀ(source, changeLog, ref bounds);
                }
            }

            internal void Normalize(ref AreaRef area)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.ᜀ(ref area);
                }
            }

            /// <summary>
            /// The four edges are ref parameters shared across all members, so the caller's
            /// starting values take part in the result.
            /// </summary>
            internal void GetBounds(ref int firstRow, ref int firstColumn, ref int lastRow, ref int lastColumn)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.ᜀ(ref firstRow, ref firstColumn, ref lastRow, ref lastColumn);
                }
            }

            /// <summary>
            /// Returns true as soon as any member's HasDataAttached reports true.
            /// </summary>
            internal bool AnyMatches()
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    if (shapeImpl.HasDataAttached())
                    {
                        return true;
                    }
                }
                return false;
            }

            internal void ApplyFormat(int firstRow, int firstColumn, int lastRow, int lastColumn, bool flag1, bool flag2, bool flag3)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    shapeImpl.SetChildFlags(firstRow, firstColumn, lastRow, lastColumn, flag1, flag2, flag3);
                }
            }

            /// <summary>
            /// Maps a flat leaf index onto the tree. A plain shape uses one slot, and a group
            /// either contains the index, which then recurses with the remainder, or skips past its
            /// leaf count. With members A, group G (3 leaves) and B, index 3 becomes 2 at G, giving
            /// G's third leaf; index 4 skips G and returns B.
            /// </summary>
            internal ShapeImpl GetShapeByIndex(int index)
            {
                if (index >= 0 && index < childCount)
                {
                    for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                    {
                        if (shapeImpl._childShapes == null)
                        {
                            if (index == 0)
                            {
                                return shapeImpl;
                            }
                            index--;
                            continue;
                        }
                        if (index < shapeImpl._childShapes.childCount)
                        {
                            return shapeImpl._childShapes.GetShapeByIndex(index);
                        }
                        index -= shapeImpl._childShapes.childCount;
                    }
                }
                // This is reached for out-of-range indices. It is ArgumentOutOfRangeException,
                // unlike GetAt's IndexOutOfRangeException.
                throw new ArgumentOutOfRangeException("Invalid group shape index.");
            }

            /// <summary>
            /// Depth-first search in list order. Group members are searched through their child
            /// lists rather than by their own name.
            /// </summary>
            internal ShapeImpl FindChildByName(string name)
            {
                for (ShapeImpl shapeImpl = firstShape; shapeImpl != null; shapeImpl = shapeImpl._next)
                {
                    if (shapeImpl._childShapes == null)
                    {
                        if (shapeImpl.IsNameTaken(name))
                        {
                            return shapeImpl;
                        }
                    }
                    else
                    {
                        ShapeImpl shapeImpl2 = shapeImpl._childShapes.FindChildByName(name);
                        if (shapeImpl2 != null)
                        {
                            return shapeImpl2;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Puts the cursor on the head when the list has members. Otherwise it clears it to
            /// null and -1.
            /// </summary>
            private bool TryStart()
            {
                if (this.Count4() != 0)
                {
                    currentShape = firstShape;
                    currentIndex = 0;
                    return true;
                }
                currentShape = null;
                currentIndex = -1;
                return false;
            }

            /// <summary>
            /// Adds the delta here and then recursively in every enclosing list. For example,
            /// adding a single shape to a group inside a group raises childCount by 1 at all three
            /// levels.
            /// </summary>
            internal void AdjustChildCount(int delta)
            {
                childCount += delta;
                ShapeList parent = parentList;
                if (parent != null)
                {
                    parent.AdjustChildCount(delta);
                }
            }

            internal void AdjustNestedCount(int delta)
            {
                nestedCount += delta;
                ShapeList parent = parentList;
                if (parent != null)
                {
                    parent.AdjustNestedCount(delta);
                }
            }

            /// <summary>
            /// The cursor advances only while a next index exists, so it stays on the last shape
            /// when the walk ends.
            /// </summary>
            private bool TryAdvance()
            {
                if (currentIndex + 1 < this.Count4())
                {
                    currentIndex++;
                    currentShape = currentShape._next;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Moves the cursor from its current index by walking _next or _prev. When the target
            /// is the last or the first index it jumps straight there. For example, with 10 shapes
            /// and the cursor at 3, index 9 jumps to lastShape and index 6 takes three _next steps.
            /// It expects a valid cursor, which GetAt's range check and the other cursor updates
            /// provide.
            /// </summary>
            private ShapeImpl SeekTo(int index)
            {
                if (index > currentIndex)
                {
                    if (index + 1 != this.Count4())
                    {
                        do
                        {
                            currentShape = currentShape._next;
                        }
                        while (++currentIndex != index);
                    }
                    else
                    {
                        currentIndex = index;
                        currentShape = lastShape;
                    }
                }
                else if (index < currentIndex)
                {
                    if (index != 0)
                    {
                        do
                        {
                            currentShape = currentShape._prev;
                        }
                        while (--currentIndex != index);
                    }
                    else
                    {
                        currentIndex = 0;
                        currentShape = firstShape;
                    }
                }
                return currentShape;
            }

            /// <summary>
            /// Unlinks the shape and subtracts what Add contributed: the group's leaf count for a
            /// group member, or 1 otherwise.
            /// </summary>
            internal void Remove(ShapeImpl shape)
            {
                this.Unlink(shape);
                count--;
                this.AdjustChildCount((shape._childShapes != null) ? (-shape._childShapes.ChildCount()) : (-1));
            }

            /// <summary>
            /// Repairs the neighbours, or firstShape and lastShape when the shape is at an end,
            /// then clears the shape's own links so it carries no stale references.
            /// </summary>
            internal void Unlink(ShapeImpl shape)
            {
                if (firstShape == shape)
                {
                    firstShape = shape._next;
                }
                else
                {
                    shape._prev._next = shape._next;
                }
                if (lastShape == shape)
                {
                    lastShape = shape._prev;
                }
                else
                {
                    shape._next._prev = shape._prev;
                }
                shape._prev = (shape._next = null);
                // The cursor always goes back to the head after an unlink, because its cached
                // index may no longer be right. If the list is now empty, currentShape is null and
                // currentIndex becomes -1.
                if ((currentIndex = 0) == 0 && (currentShape = firstShape) == null)
                {
                    currentIndex = -1;
                }
            }

            /// <summary>
            /// A null before means append at the tail; this also covers an empty list, where the
            /// shape becomes both head and tail. Otherwise the shape is spliced in front of before,
            /// and becomes the head if before had no predecessor.
            /// </summary>
            internal void LinkBefore(ShapeImpl shape, ShapeImpl before)
            {
                if (before == null)
                {
                    shape._prev = lastShape;
                    if (lastShape != null)
                    {
                        lastShape._next = shape;
                    }
                    lastShape = shape;
                    if (firstShape == null)
                    {
                        firstShape = shape;
                    }
                }
                else
                {
                    shape._prev = before._prev;
                    shape._next = before;
                    before._prev = shape;
                    if (shape._prev != null)
                    {
                        shape._prev._next = shape;
                    }
                    else
                    {
                        firstShape = shape;
                    }
                }
                // The cursor is parked on the tail at index count - 1. Callers that change count
                // must update it before this call, as InsertAt does.
                currentIndex = count - 1;
                currentShape = lastShape;
            }
        }

        /// <summary>
        /// Picture settings are read and written as entries in the owning shape's property set,
        /// keyed by PropertyId. Each access first calls MarkChanged.
        /// </summary>
        internal class PictureFormatImpl : IPictureFormat
        {
            private ShapeImpl shape;

            public double CropLeft
            {
                get
                {
                    // The read also goes through EnsureCurrent, so a get has the same side effect
                    // on the shape as a set.
                    this.MarkChanged();
                    return shape._properties.ᜄ(PropertySet.PropertyId.CropFromLeft);
                }
                set
                {
                    this.MarkChanged();
                    shape._properties.ᜀ(PropertySet.PropertyId.CropFromLeft, value);
                }
            }

            public double CropTop
            {
                get
                {
                    this.MarkChanged();
                    return shape._properties.ᜄ(PropertySet.PropertyId.CropFromTop);
                }
                set
                {
                    this.MarkChanged();
                    shape._properties.ᜀ(PropertySet.PropertyId.CropFromTop, value);
                }
            }

            public double CropRight
            {
                get
                {
                    this.MarkChanged();
                    return shape._properties.ᜄ(PropertySet.PropertyId.CropFromRight);
                }
                set
                {
                    this.MarkChanged();
                    shape._properties.ᜀ(PropertySet.PropertyId.CropFromRight, value);
                }
            }

            public double CropBottom
            {
                get
                {
                    this.MarkChanged();
                    return shape._properties.ᜄ(PropertySet.PropertyId.CropFromBottom);
                }
                set
                {
                    this.MarkChanged();
                    shape._properties.ᜀ(PropertySet.PropertyId.CropFromBottom, value);
                }
            }

            public double Brightness
            {
                get
                {
                    this.MarkChanged();
                    return shape._properties.ᜄ(PropertySet.PropertyId.PictureBrightness);
                }
                set
                {
                    this.MarkChanged();
                    shape._properties.ᜀ(PropertySet.PropertyId.PictureBrightness, value);
                }
            }

            public double Contrast
            {
                get
                {
                    this.MarkChanged();
                    return shape._properties.ᜄ(PropertySet.PropertyId.PictureContrast);
                }
                set
                {
                    this.MarkChanged();
                    shape._properties.ᜀ(PropertySet.PropertyId.PictureContrast, value);
                }
            }

            public PictureColorType ColorType
            {
                get
                {
                    return PictureColorType.Automatic;
                }
                set
                {
                }
            }

            public Color TransparencyColor
            {
                get
                {
                    this.MarkChanged();
                    // The colour is read through the worksheet's fgj object, and on write it is
                    // converted by PropertySet.ᜀ before being stored.
                    return shape._properties.ᜀ(shape.Worksheet.fgj, PropertySet.PropertyId.PictureTransparent);
                }
                set
                {
                    this.MarkChanged();
                    shape._properties.ᜀ(PropertySet.PropertyId.PictureTransparent, PropertySet.ᜀ(value));
                }
            }

            internal PictureFormatImpl(ShapeImpl owner)
            {
                shape = owner;
            }

            /// <summary>
            /// Looks up the Pib property and returns the image it holds, or null when the shape has
            /// no such property.
            /// </summary>
            internal PictureImage PictureData()
            {
                PropertySet property = shape._properties.ᜁ(PropertySet.PropertyId.Pib);
                if (property != null)
                {
                    return property.ᜁ();
                }
                return null;
            }

            internal void MarkChanged()
            {
                shape.EnsureCurrent();
            }
        }

        /// <summary>
        /// Records a shape moved out by FindNotesInRange: the original, its clone, and the position
        /// the original held. The clone can then be put back later.
        /// </summary>
        internal class ShapeEntry
        {
            private ShapeImpl movedShape;

            private ShapeImpl targetShape;

            private int insertIndex;

            internal ShapeEntry(ShapeImpl moved, ShapeImpl target, int index)
            {
                movedShape = moved;
                targetShape = target;
                insertIndex = index;
            }

            /// <summary>
            /// Calls RemoveShape(false) on the clone.
            /// </summary>
            internal void ResetVisibility()
            {
                targetShape.RemoveShape(false);
            }

            /// <summary>
            /// Deletes the original shape, then rehomes the clone: it takes the worksheet's shape
            /// collection, sets the parent group that collection reports, calls ᜂ(1) on it, and
            /// inserts the clone at the original's old position. InsertAt appends if that position
            /// is now past the end.
            /// </summary>
            internal void Reinsert()
            {
                movedShape.Delete();
                ShapeList2 shapes = targetShape.Worksheet.ᝌ();
                targetShape._shapes = shapes;
                targetShape._parentGroup = shapes.ᜎ();
                shapes.ᜂ(1);
                shapes.ᜏ().InsertAt(targetShape, insertIndex);
            }
        }

        /// <summary>
        /// A flags enum in which several names share a value: HiddenAndLocked, Combined and
        /// Everything are all 0x3, LockedOnly and Locked2 are both 0x2, and None and Default are
        /// both 0.
        /// </summary>
        [Flags]
        internal enum EditAsType : short
        {
            None = 0x0,
            Hidden2 = 0x1,
            LockedOnly = 0x2,
            HiddenAndLocked = 0x3,
            Combined = 0x3,
            Locked2 = 0x2,
            Default = 0x0,
            Everything = 0x3
        }

        /// <summary>
        /// The three members take the default values 0, 1 and 2 in declaration order.
        /// </summary>
        internal enum PlacementMode
        {
            Auto,
            Manual,
            Fixed
        }
    }

    internal partial class IndexPair
    {
        /// <summary>
        /// Only row has an accessor here; column is stored alongside it.
        /// </summary>
        private int row;

        private int column;

        internal int Row()
        {
            return row;
        }
    }
}
