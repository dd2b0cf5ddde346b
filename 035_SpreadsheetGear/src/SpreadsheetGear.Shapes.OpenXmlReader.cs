/*
 * Reads and writes the SpreadsheetDrawing and DrawingML XML for worksheet shapes: group shapes,
 * transforms, preset geometry, pictures, chart graphic frames and the anchors that place them.
 * Each Read method creates a small handler that holds the IXmlReader and the target ShapeImpl. It
 * passes the handler's HandleAttribute and HandleElement methods as callbacks to ForEachAttribute
 * and ForEachElement. Handlers dispatch on names and call further Read methods, so the call chain
 * mirrors the nesting of the XML, filling _obj, _type, _properties, anchors and flip flags, and
 * marking shapes unsupported for content they cannot model. Writing starts at WriteShapeAnchor,
 * which emits the wsDr root and one anchor per qualifying shape, then recurses into children; the
 * picture and chart writers also add package relationships and parts. Handlers depend on order:
 * the cNvPr id attribute creates _obj, which the geometry, text box and picture handlers later
 * retype.
 */
using System;
using System.IO;
using SpreadsheetGear;
using SpreadsheetGear.IO.Packaging;
using SpreadsheetGear.Shapes;

internal partial class DrawingShapes
{
    internal partial class ShapeImpl
    {
        internal partial class ShapeSerializer
        {
            #region Group shape properties

            /// <summary>
            /// Reads grpSpPr into the group shape. Attributes are visited first, while the reader
            /// still sits on the start element, and only then are the children walked; the other
            /// Read methods here that use a HandleAttribute callback follow the same two steps in
            /// the same order.
            /// </summary>
            internal static void ReadGroupShapeProperties(ShapeImpl shape, IXmlReader reader)
            {
                GroupSpPrReader groupSpPrReader = new GroupSpPrReader();
                groupSpPrReader.Reader = reader;
                groupSpPrReader.Shape = shape;
                groupSpPrReader.Reader.ForEachAttribute(new ReaderCallback(groupSpPrReader.HandleAttribute));
                // Only children in the DrawingML namespace reach HandleElement; GroupSpPrReader
                // then handles xfrm and fills and skips anything else.
                groupSpPrReader.Reader.ForEachElement(XmlNames.DrawingMLNamespace, new ReaderCallback(groupSpPrReader.HandleElement));
            }

            /// <summary>
            /// Writes grpSpPr with useClientAnchor set, so a top-level group's off and ext come
            /// from its client anchor rather than zeros. The transform is written before the
            /// property set's output because xfrm must come first inside grpSpPr.
            /// </summary>
            internal static void WriteGroupShapeProperties(ShapeImpl shape, XmlWriter writer)
            {
                writer.WriteStartElement("xdr", "grpSpPr");
                WriteTransform(shape, writer, "a", true);
                shape._properties.Write(writer);
                writer.WriteEndElement();
            }

            #endregion

            #region Style

            /// <summary>
            /// Any earlier style object is replaced, not extended. Merge runs against the property
            /// set that spPr has already filled, because style follows spPr in both sp and pic, the
            /// two elements whose handlers call this.
            /// </summary>
            internal static void ReadStyle(ShapeImpl shape, IXmlReader reader)
            {
                shape._style = new ShapeStyle();
                shape._style.Read(reader);
                shape._style.Merge(shape._properties);
            }

            #endregion

            #region Transform

            /// <summary>
            /// Handles both a:xfrm inside spPr or grpSpPr and xdr:xfrm inside a graphic frame. The
            /// flips come from attributes and the positions from child elements, which are in the
            /// DrawingML namespace in both cases.
            /// </summary>
            internal static void ReadTransform(ShapeImpl shape, IXmlReader reader)
            {
                TransformReader transformReader = new TransformReader();
                transformReader.Reader = reader;
                transformReader.Shape = shape;
                transformReader.Reader.ForEachAttribute(new ReaderCallback(transformReader.HandleAttribute));
                transformReader.Reader.ForEachElement(XmlNames.DrawingMLNamespace, new ReaderCallback(transformReader.HandleElement));
            }

            /// <summary>
            /// Always writes off and ext, even when they are zero. chOff and chExt follow only for
            /// groups, which keeps the off, ext, chOff, chExt order that xfrm requires. The prefix
            /// argument lets the same code serve a:xfrm in shapes and xdr:xfrm in graphic frames.
            /// </summary>
            internal static void WriteTransform(ShapeImpl shape, XmlWriter writer, string prefix, bool useClientAnchor)
            {
                writer.WriteStartElement(prefix, "xfrm");
                // The flip attributes are written only when set; an absent attribute reads back as
                // false in TransformReader because the field is never assigned.
                if (shape.horizontalFlip)
                {
                    writer.WriteAttribute("flipH", true);
                }
                if (shape.verticalFlip)
                {
                    writer.WriteAttribute("flipV", true);
                }
                // The zeros remain when the shape is neither a group child nor useClientAnchor is
                // true. WriteGraphicFrame passes false, so a top-level chart frame writes off 0,0
                // and ext 0,0, and its placement comes solely from the enclosing anchor element.
                double x = 0d;
                double y = 0d;
                double width = 0d;
                double height = 0d;
                if (shape.IsChild)
                {
                    // A group child keeps its offset and size in the group anchor, in the parent's
                    // child coordinate space, so these values are written without any scaling.
                    GroupAnchor groupAnchor = shape._groupAnchor;
                    x = groupAnchor.GetOffsetX();
                    y = groupAnchor.GetOffsetY();
                    width = groupAnchor.GetWidth();
                    height = groupAnchor.GetHeight();
                }
                else if (useClientAnchor)
                {
                    ClientAnchor clientAnchor = shape._clientAnchor;
                    // Client anchor values are scaled by 12700 before rounding. For example, a
                    // left of 10 and a width of 72.5 become x 127000 and cx 920750.
                    x = clientAnchor.GetLeft() * 12700d;
                    y = clientAnchor.GetTop() * 12700d;
                    width = clientAnchor.GetWidth() * 12700d;
                    height = clientAnchor.GetHeight() * 12700d;
                }
                // OffX and OffY
                writer.WriteStartElement("a", "off");
                // Math.Round without a MidpointRounding argument rounds halves to even, so 2.5 is
                // written as 2 and 3.5 as 4.
                writer.WriteAttribute("x", Math.Round(x));
                writer.WriteAttribute("y", Math.Round(y));
                writer.WriteEndElement();
                // W and H
                writer.WriteStartElement("a", "ext");
                writer.WriteAttribute("cx", Math.Round(width));
                writer.WriteAttribute("cy", Math.Round(height));
                writer.WriteEndElement();
                // A group also writes the coordinate space of its children. A child read through
                // GroupShapeReader stores its off and ext against that space, so chOff and chExt
                // must round-trip for the children to keep their placement inside the group.
                if (shape.IsGroup)
                {
                    GroupAnchor groupAnchor = shape._groupAnchor;
                    writer.WriteStartElement("a", "chOff");
                    writer.WriteAttribute("x", (double)groupAnchor.GetChildOffsetX());
                    writer.WriteAttribute("y", (double)groupAnchor.GetChildOffsetY());
                    writer.WriteEndElement();
                    writer.WriteStartElement("a", "chExt");
                    writer.WriteAttribute("cx", (double)groupAnchor.GetChildWidth());
                    writer.WriteAttribute("cy", (double)groupAnchor.GetChildHeight());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            #endregion

            #region Geometry

            /// <summary>
            /// The prst attribute decides the geometry and the object type. The children are then
            /// visited in any namespace, so an avLst is routed to HandleElement whatever namespace
            /// it uses.
            /// </summary>
            internal static void ReadGeometry(ShapeImpl shape, IXmlReader reader)
            {
                GeometryReader geometryReader = new GeometryReader();
                geometryReader.Reader = reader;
                geometryReader.Shape = shape;
                geometryReader.Reader.ForEachAttribute(new ReaderCallback(geometryReader.HandleAttribute));
                geometryReader.Reader.ForEachElementInAnyNamespace(new ReaderCallback(geometryReader.HandleElement));
            }

            /// <summary>
            /// Line is tested before any other mapping and goes straight to ObjType.Line without
            /// passing through AutoShapeType. Every other preset is converted first to an
            /// AutoShapeType and then to the ObjType that the drawing object records.
            /// </summary>
            private static void ResolvePresetGeometry(ShapeImpl shape, string presetName, out PresetGeometry geometry, out DrawingObject.ObjType objType)
            {
                geometry = DrawingShapes.GetPresetGeometry(shape, presetName);
                if (geometry == PresetGeometry.Line)
                {
                    objType = DrawingObject.ObjType.Line;
                    return;
                }
                AutoShapeType autoShapeType = DrawingShapes.ToAutoShapeType(geometry);
                objType = DrawingShapes.ToObjType(autoShapeType);
            }

            #endregion

            #region Anchors

            /// <summary>
            /// Decides whether a shape gets an anchor element of its own. The type comes from the
            /// drawing object when one exists, otherwise from _type. Charts and groups always
            /// qualify and callouts never do. AutoShapes whose _type is NotPrimitive, and pictures
            /// without an image or image URI, are excluded. Every other case qualifies only if
            /// _type has a preset name, so even a picture with a valid image still needs
            /// GetPresetName to return non-null.
            /// </summary>
            private static bool ShouldWriteAnchor(ShapeImpl shape)
            {
                ShapeType shapeType = shape._obj != null ? DrawingShapes.ToShapeType(shape._obj.GetObjType()) : DrawingShapes.ToShapeType(shape._type);
                switch (shapeType)
                {
                    case ShapeType.Chart:
                    case ShapeType.Group:
                        return true;
                    case ShapeType.Callout:
                        return false;
                    case ShapeType.AutoShape:
                        // NotPrimitive has nothing a preset geometry could express, so such
                        // AutoShapes are never given an anchor.
                        if (shape._type == PresetGeometry.NotPrimitive)
                            return false;
                        break;
                    case ShapeType.Canvas:
                        break;
                    case ShapeType.Picture:
                    {
                        // Uses Find because the BlipImage property may be missing. Without an
                        // image URI, WritePicture would have no part to point a relationship at,
                        // so the shape is left out entirely.
                        PictureImage image = shape._properties.Find(PropertySet.PropertyId.BlipImage).AsPicture();
                        if (image == null || image.GetUri() == null)
                            return false;
                        break;
                    }
                }
                return DrawingShapes.GetPresetName(shape._type) != null;
            }

            /// <summary>
            /// Writes the drawing tree recursively. The patriarch opens xdr:wsDr, and each
            /// qualifying shape with a client anchor gets an anchor element that wraps the shape
            /// XML and its client data. Because that element is closed before the recursion, child
            /// anchors are written after their parent's anchor and never inside it.
            /// </summary>
            internal static void WriteShapeAnchor(ShapeImpl shape, XmlWriter writer)
            {
                // HasChildren is read up front and controls the recursion whether or not this
                // shape wrote an anchor itself. The patriarch writes no anchor of its own but
                // still recurses into all of its children.
                bool writeChildren = (shape._flags & ShapeFlags.HasChildren) != 0;
                if (shape.IsPatriarch)
                {
                    writer.WriteStartElement("xdr", "wsDr", XmlNames.SpreadsheetDrawingNamespace);
                    // Declares the a prefix once on the root, so every DrawingML element written
                    // below with prefix a resolves to it without repeating the declaration.
                    writer.GetInnerWriter().WriteAttributeString("xmlns", "a", null, XmlNames.DrawingMLNamespace);
                }
                else if (ShouldWriteAnchor(shape))
                {
                    ClientAnchor anchor = shape._clientAnchor;
                    // A shape without a client anchor writes no element of its own, although its
                    // children are still visited below.
                    if (anchor != null)
                    {
                        // Chart sheets have no cell grid to anchor to, so they use absoluteAnchor
                        // with an absolute position. Worksheets use twoCellAnchor with from and to
                        // cell positions.
                        if (shape.Worksheet.Type != SheetType.Chart)
                        {
                            writer.WriteStartElement("xdr", "twoCellAnchor");
                            // editAs is written only for OneCell and Absolute; any other value
                            // omits the attribute and leaves the schema default in effect.
                            switch (anchor.GetEditAs())
                            {
                                case EditAsType.OneCell:
                                    writer.WriteAttribute("editAs", "oneCell");
                                    break;
                                case EditAsType.Absolute:
                                    writer.WriteAttribute("editAs", "absolute");
                                    break;
                            }
                            anchor.WriteTwoCellPosition(writer);
                        }
                        else
                        {
                            writer.WriteStartElement("xdr", "absoluteAnchor");
                            anchor.WriteAbsolutePosition(writer);
                        }
                        // The order inside the anchor is fixed: position first, then the shape
                        // element, then clientData, as the anchor schema requires.
                        WriteShape(shape, writer);
                        anchor.WriteClientData(writer);
                        writer.WriteEndElement();
                    }
                }
                if (writeChildren)
                {
                    // count is read once before the loop, so the children present at entry are the
                    // ones written, in list order.
                    for (int count = shape._childShapes.GetCount(), i = 0; i < count; i++)
                    {
                        WriteShapeAnchor(shape._childShapes.GetShape(i), writer);
                    }
                }
                if (shape.IsPatriarch)
                {
                    writer.WriteEndElement();
                }
            }

            #endregion

            #region Graphic frame

            /// <summary>
            /// Reads xdr:graphicFrame. fPublished is kept on the shape. Children are accepted only
            /// from the SpreadsheetDrawing and DrawingML namespaces, and GraphicFrameReader tells
            /// them apart by namespace.
            /// </summary>
            internal static void ReadGraphicFrame(ShapeImpl shape, IXmlReader reader)
            {
                GraphicFrameReader graphicFrameReader = new GraphicFrameReader();
                graphicFrameReader.Reader = reader;
                graphicFrameReader.Shape = shape;
                graphicFrameReader.Reader.ForEachAttribute(new ReaderCallback(graphicFrameReader.HandleAttribute));
                graphicFrameReader.Reader.ForEachElement(new string[] { XmlNames.SpreadsheetDrawingNamespace, XmlNames.DrawingMLNamespace }, new ReaderCallback(graphicFrameReader.HandleElement));
            }

            /// <summary>
            /// Writes a chart frame: an empty macro attribute, the non-visual properties, an
            /// xdr-prefixed transform without client anchor values, and then the chart reference.
            /// The chart part itself is produced by WriteChartGraphic.
            /// </summary>
            internal static void WriteGraphicFrame(ShapeImpl shape, XmlWriter writer)
            {
                writer.WriteStartElement("xdr", "graphicFrame");
                writer.WriteAttribute("macro", "");
                WriteNonVisualGraphicFrame(shape, writer);
                WriteTransform(shape, writer, "xdr", false);
                WriteChartGraphic(shape, writer);
                writer.WriteEndElement();
            }

            #endregion

            #region Picture

            /// <summary>
            /// Reads xdr:pic. _type is set to PictureFrame before any child is read, so SpPrReader
            /// skips prstGeom and the geometry cannot overwrite the picture type. If no cNvPr id
            /// created _obj, the element is reported unsupported.
            /// </summary>
            internal static void ReadPicture(ShapeImpl shape, IXmlReader reader)
            {
                PictureReader pictureReader = new PictureReader();
                pictureReader.Reader = reader;
                pictureReader.Shape = shape;
                pictureReader.Shape._type = PresetGeometry.PictureFrame;
                pictureReader.Reader.ForEachAttribute(new ReaderCallback(pictureReader.HandleAttribute));
                pictureReader.Reader.ForEachElementInAnyNamespace(new ReaderCallback(pictureReader.HandleElement));
                if (pictureReader.Shape._obj == null)
                {
                    pictureReader.Reader.Unsupported();
                }
            }

            /// <summary>
            /// Writes xdr:pic: the non-visual properties, then blipFill with the embedded image
            /// reference and a stretch with an empty fillRect, then spPr. It uses Get rather than
            /// Find, so the BlipImage property has to exist, which ShouldWriteAnchor checks before
            /// an anchor is written.
            /// </summary>
            internal static void WritePicture(ShapeImpl shape, XmlWriter writer)
            {
                writer.WriteStartElement("xdr", "pic");
                WriteNonVisualPicProperties(shape, writer);
                writer.WriteStartElement("xdr", "blipFill");
                writer.WriteStartElement("a", "blip");
                writer.GetInnerWriter().WriteAttributeString("xmlns", "r", null, XmlNames.RelationshipsNamespace);
                PictureImage image = shape._properties.Get(PropertySet.PropertyId.BlipImage).AsPicture();
                string relationshipId = image.GetRelationshipId();
                // Relationship ids belong to the drawing part of a single sheet, so an id cached
                // for another sheet index cannot be reused. For an image used on sheets 0 and 1,
                // writing sheet 0 stores a new id with index 0. Sheet 1 sees the mismatch, adds
                // its own relationship and stores index 1. A second picture of the same image on
                // sheet 1 then reuses that id.
                if (relationshipId == null || shape.Worksheet.Index != image.GetSheetIndex())
                {
                    relationshipId = writer.NextRelationshipId();
                    writer.AddRelationship(image.GetUri(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", relationshipId);
                    image.SetRelationshipId(relationshipId);
                    image.SetSheetIndex(shape.Worksheet.Index);
                }
                // The attribute goes through the inner writer so it carries the r prefix that was
                // declared on this same blip element above.
                writer.GetInnerWriter().WriteAttributeString("r", "embed", null, relationshipId);
                writer.WriteEndElement();
                writer.WriteStartElement("a", "stretch");
                writer.WriteStartElement("a", "fillRect");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                WriteShapeProperties(shape, writer);
                writer.WriteEndElement();
            }

            /// <summary>
            /// Reads a:blipFill. The dpi and rotWithShape attributes are consumed without effect,
            /// and the blip child's attributes load the image onto the shape.
            /// </summary>
            internal static void ReadBlipFill(ShapeImpl shape, IXmlReader reader)
            {
                BlipFillReader blipFillReader = new BlipFillReader();
                blipFillReader.Reader = reader;
                blipFillReader.Shape = shape;
                blipFillReader.Reader.ForEachAttribute(new ReaderCallback(blipFillReader.HandleAttribute));
                blipFillReader.Reader.ForEachElement(XmlNames.DrawingMLNamespace, new ReaderCallback(blipFillReader.HandleElement));
            }

            /// <summary>
            /// No namespace filter is passed, so every child of nvPicPr reaches
            /// PicturePropertiesReader. Attributes on nvPicPr are not visited.
            /// </summary>
            internal static void ReadPictureProperties(ShapeImpl shape, IXmlReader reader)
            {
                PicturePropertiesReader picturePropertiesReader = new PicturePropertiesReader();
                picturePropertiesReader.Reader = reader;
                picturePropertiesReader.Shape = shape;
                picturePropertiesReader.Reader.ForEachElement(new ReaderCallback(picturePropertiesReader.HandleElement));
            }

            /// <summary>
            /// cNvPr must precede cNvPicPr inside nvPicPr, and this order is fixed here.
            /// </summary>
            internal static void WriteNonVisualPicProperties(ShapeImpl shape, XmlWriter writer)
            {
                writer.WriteStartElement("xdr", "nvPicPr");
                WriteNonVisualDrawingProperties(shape, writer);
                WriteNonVisualPicPr(shape, writer);
                writer.WriteEndElement();
            }

            /// <summary>
            /// Reads cNvPicPr: its attributes and DrawingML children are handed to NvPicPrReader.
            /// </summary>
            internal static void ReadNonVisualPicPr(ShapeImpl shape, IXmlReader reader)
            {
                NvPicPrReader nvPicPrReader = new NvPicPrReader();
                nvPicPrReader.Reader = reader;
                nvPicPrReader.Shape = shape;
                nvPicPrReader.Reader.ForEachAttribute(new ReaderCallback(nvPicPrReader.HandleAttribute));
                nvPicPrReader.Reader.ForEachElement(XmlNames.DrawingMLNamespace, new ReaderCallback(nvPicPrReader.HandleElement));
            }

            /// <summary>
            /// Turns picLocks attributes into two property values. LockFlags starts from a fixed
            /// mask, and ShapeBooleans starts from the current property, or 0 when it is unset. The
            /// applier's attribute callback adjusts both, and both are then stored back. isPicture
            /// is handed to the applier unchanged.
            /// </summary>
            private static void ReadPictureLocks(ShapeImpl shape, IXmlReader reader, bool isPicture)
            {
                PictureLocksApplier locksApplier = new PictureLocksApplier();
                locksApplier.Reader = reader;
                locksApplier.IsPicture = isPicture;
                locksApplier.LockFlags = 8388608u;
                locksApplier.ShapeBooleans = shape._properties.GetUInt(PropertySet.PropertyId.ShapeBooleans, 0u);
                locksApplier.Reader.ForEachAttribute(new ReaderCallback(locksApplier.HandleAttribute));
                shape._properties.Set(PropertySet.PropertyId.LockFlags, locksApplier.LockFlags);
                shape._properties.Set(PropertySet.PropertyId.ShapeBooleans, locksApplier.ShapeBooleans);
            }

            /// <summary>
            /// Inverse of reading: each tested bit of LockFlags becomes one boolean attribute, and
            /// shape.LockDefault applies when the property is absent. noChangeShapeType comes from
            /// bit 8 of ShapeBooleans instead. For example, locks of 65 (64 + 1) write noGrp and
            /// noMove and nothing else.
            /// </summary>
            private static void WritePictureLocks(ShapeImpl shape, XmlWriter writer)
            {
                uint locks = shape._properties.GetUInt(PropertySet.PropertyId.LockFlags, shape.LockDefault);
                if ((locks & 1u) != 0u)
                {
                    writer.WriteAttribute("noGrp", true);
                }
                if ((locks & 32u) != 0u)
                {
                    writer.WriteAttribute("noSelect", true);
                }
                if ((locks & 256u) != 0u)
                {
                    writer.WriteAttribute("noRot", true);
                }
                if ((locks & 128u) != 0u)
                {
                    writer.WriteAttribute("noChangeAspect", true);
                }
                if ((locks & 64u) != 0u)
                {
                    writer.WriteAttribute("noMove", true);
                }
                if ((locks & 8u) != 0u)
                {
                    writer.WriteAttribute("noEditPoints", true);
                }
                if ((locks & 2u) != 0u)
                {
                    writer.WriteAttribute("noAdjustHandles", true);
                }
                if ((shape._properties.GetUInt(PropertySet.PropertyId.ShapeBooleans, 0u) & 8u) != 0u)
                {
                    writer.WriteAttribute("noChangeShapeType", true);
                }
                if ((locks & 16u) != 0u)
                {
                    writer.WriteAttribute("noCrop", true);
                }
            }

            /// <summary>
            /// picLocks is always written, even when no bit is set, in which case it is empty.
            /// </summary>
            internal static void WriteNonVisualPicPr(ShapeImpl shape, XmlWriter writer)
            {
                writer.WriteStartElement("xdr", "cNvPicPr");
                writer.WriteStartElement("a", "picLocks");
                WritePictureLocks(shape, writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            #endregion

            #region Graphic frame properties

            /// <summary>
            /// Reads nvGraphicFramePr. Any attribute at all makes the reader report unsupported
            /// content. Children in the SpreadsheetDrawing namespace then go to
            /// DrawingContainerReader.
            /// </summary>
            internal static void ReadDrawingContainer(ShapeImpl shape, IXmlReader reader)
            {
                DrawingContainerReader containerReader = new DrawingContainerReader();
                containerReader.Reader = reader;
                containerReader.Shape = shape;
                if (containerReader.Reader.GetXmlReader().AttributeCount != 0)
                {
                    containerReader.Reader.Unsupported();
                }
                containerReader.Reader.ForEachElement(XmlNames.SpreadsheetDrawingNamespace, new ReaderCallback(containerReader.HandleElement));
            }

            /// <summary>
            /// cNvPr comes before cNvGraphicFramePr inside nvGraphicFramePr, as the schema
            /// requires.
            /// </summary>
            internal static void WriteNonVisualGraphicFrame(ShapeImpl shape, XmlWriter writer)
            {
                writer.WriteStartElement("xdr", "nvGraphicFramePr");
                WriteNonVisualDrawingProperties(shape, writer);
                WriteGraphicFrameProperties(shape, writer);
                writer.WriteEndElement();
            }

            /// <summary>
            /// Reads the graphic frame locks container. Any attribute is reported unsupported, and
            /// its DrawingML children go to GraphicFrameLocksReader.
            /// </summary>
            internal static void ReadGraphicFrameLocks(ShapeImpl shape, IXmlReader reader)
            {
                GraphicFrameLocksReader locksReader = new GraphicFrameLocksReader();
                locksReader.Reader = reader;
                if (locksReader.Reader.GetXmlReader().AttributeCount != 0)
                {
                    locksReader.Reader.Unsupported();
                }
                locksReader.Reader.ForEachElement(XmlNames.DrawingMLNamespace, new ReaderCallback(locksReader.HandleElement));
            }

            /// <summary>
            /// cNvGraphicFramePr is always written. Only on chart sheets does it carry
            /// graphicFrameLocks with noGrp; on other sheets it is empty.
            /// </summary>
            internal static void WriteGraphicFrameProperties(ShapeImpl shape, XmlWriter writer)
            {
                writer.WriteStartElement("xdr", "cNvGraphicFramePr");
                if (shape.Worksheet.Type == SheetType.Chart)
                {
                    writer.WriteStartElement("a", "graphicFrameLocks");
                    writer.WriteAttribute("noGrp", true);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            #endregion

            #region Chart

            /// <summary>
            /// Reads a:graphic. When the handler produces no chart, the shape is marked unsupported
            /// rather than failing the load, so other shapes on the sheet still read.
            /// </summary>
            internal static void ReadChartFrame(ShapeImpl shape, IXmlReader reader)
            {
                ChartFrameReader chartFrameReader = new ChartFrameReader();
                chartFrameReader.Reader = reader;
                chartFrameReader.Shape = shape;
                chartFrameReader.Reader.ForEachElement(XmlNames.DrawingMLNamespace, new ReaderCallback(chartFrameReader.HandleElement));
                if (chartFrameReader.Shape._chart == null)
                {
                    chartFrameReader.Shape.MarkUnsupported();
                }
            }

            /// <summary>
            /// Writes a:graphic/a:graphicData with the chart namespace as its uri and a c:chart
            /// that references a new relationship id. That same id is then used for the chart part,
            /// which WritePart fills by calling the shape's chart Write method, so _chart must be
            /// set.
            /// </summary>
            internal static void WriteChartGraphic(ShapeImpl shape, XmlWriter writer)
            {
                writer.WriteStartElement("a", "graphic");
                writer.WriteStartElement("a", "graphicData");
                writer.WriteAttribute("uri", XmlNames.ChartNamespace);
                writer.WriteStartElement("c", "chart", XmlNames.ChartNamespace);
                writer.GetInnerWriter().WriteAttributeString("xmlns", "r", null, XmlNames.RelationshipsNamespace);
                // The id is taken once and shared by the r:id attribute and the WritePart call
                // below; allocating it twice would leave the reference pointing at no part.
                string relationshipId = writer.NextRelationshipId();
                writer.GetInnerWriter().WriteAttributeString("r", "id", null, relationshipId);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                // NextChartPartUri gives each chart a part of its own, and the relationship type
                // and content type mark that part as a DrawingML chart.
                writer.WritePart(writer.GetPackageWriter().NextChartPartUri(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart", "application/vnd.openxmlformats-officedocument.drawingml.chart+xml", relationshipId, new Action<XmlWriter>(shape._chart.Write));
            }

            #endregion

            #region Element readers

            /// <summary>
            /// Handles an xdr:sp element. The four listed attributes are consumed without effect,
            /// and any other attribute goes to UnknownAttribute.
            /// </summary>
            private sealed class SpElementReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleAttribute()
                {
                    switch (Reader.AttributeName())
                    {
                        case "macro":
                            Reader.SkipAttribute();
                            return;
                        case "textlink":
                            Reader.SkipAttribute();
                            return;
                        case "fLocksText":
                            Reader.SkipAttribute();
                            return;
                        case "fPublished":
                            Reader.SkipAttribute();
                            return;
                        default:
                            Reader.UnknownAttribute();
                            return;
                    }
                }

                /// <summary>
                /// nvSpPr, spPr, style and txBody delegate to their own readers. spPr precedes
                /// style in the element, which ReadStyle relies on when it merges.
                /// </summary>
                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        case "nvSpPr":
                            ShapeSerializer.ReadNonVisualShapeProperties(Shape, Reader);
                            return;
                        case "spPr":
                            ShapeSerializer.ReadShapeProperties(Shape, Reader);
                            return;
                        case "style":
                            ShapeSerializer.ReadStyle(Shape, Reader);
                            return;
                        case "txBody":
                            // The text body is read into the object that GetTextBody returns for
                            // the shape.
                            Shape.GetTextBody().Read(Reader);
                            return;
                        default:
                            Reader.UnknownElement();
                            return;
                    }
                }
            }

            /// <summary>
            /// Reads the children of grpSp. Context, IdAllocator and ShapeList are handed to every
            /// child, so nested groups share one allocator and one list.
            /// </summary>
            private sealed class GroupShapeReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;
                public Worksheet2 Context;
                public ShapeIdAllocator IdAllocator;
                public ShapeList ShapeList;

                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        case "nvGrpSpPr":
                            ShapeSerializer.ReadNonVisualGroupProperties(this.Shape, Reader);
                            return;
                        case "grpSpPr":
                            ShapeSerializer.ReadGroupShapeProperties(this.Shape, Reader);
                            return;
                        case "sp":
                        case "grpSp":
                        case "graphicFrame":
                        case "cxnSp":
                        case "pic":
                        {
                            // The child is built with this group as its parent and gets a fresh
                            // id. IsChild makes TransformReader store its off and ext in the group
                            // anchor. The flags are OR-ed onto whatever the constructor set.
                            ShapeImpl childShape = new ShapeImpl(this.Context, this.IdAllocator, this.Shape);
                            childShape._id = this.IdAllocator.AllocateId();
                            childShape._flags |= ShapeFlags.IsPlaceholder | ShapeFlags.SkipClientData | ShapeFlags.IsChild;
                            // Called ahead of ReadShape, because the xfrm handling for a child
                            // writes into its group anchor.
                            childShape.GetGroupAnchor();
                            // The child is added before its content is read, so it is in the list
                            // even if reading later marks it unsupported.
                            this.ShapeList.Add(childShape);
                            ShapeSerializer.ReadShape(childShape, Reader);
                            // Only supported, non-group children are counted; a nested group adds
                            // nothing itself, but its own leaves are counted when its reader runs.
                            // For example, a group holding two plain sp shapes and one custGeom sp
                            // adds 2.
                            if (!childShape.IsUnsupported && !childShape.IsGroup)
                                this.ShapeList.IncrementSupportedCount(1);
                            return;
                        }
                        default:
                            Reader.UnknownElement();
                            return;
                    }
                }
            }

            /// <summary>
            /// Reads nvSpPr: cNvPr supplies id, name and visibility, and cNvSpPr supplies the text
            /// box flag.
            /// </summary>
            private sealed class NvSpPrReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        case "cNvPr":
                            ShapeSerializer.ReadNonVisualDrawingProperties(this.Shape, Reader);
                            return;
                        case "cNvSpPr":
                            ShapeSerializer.ReadNonVisualShapeDrawingProperties(this.Shape, Reader);
                            return;
                        default:
                            Reader.UnknownElement();
                            return;
                    }
                }
            }

            /// <summary>
            /// Reads nvGrpSpPr: cNvPr as for any shape, plus the group-specific cNvGrpSpPr.
            /// </summary>
            private sealed class NvGrpSpPrReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        case "cNvPr":
                            ShapeSerializer.ReadNonVisualDrawingProperties(this.Shape, Reader);
                            return;
                        case "cNvGrpSpPr":
                            ShapeSerializer.ReadNonVisualGroupDrawingProperties(this.Shape, Reader);
                            return;
                        default:
                            Reader.UnknownElement();
                            return;
                    }
                }
            }

            /// <summary>
            /// Reads cNvPr attributes and skips the hyperlink and extension children.
            /// </summary>
            private sealed class NvPrReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleAttribute()
                {
                    switch (Reader.AttributeName())
                    {
                        // The id attribute is what creates _obj: a Rectangle drawing object with a
                        // new client anchor and default flags, plus empty move-and-size client
                        // data. Later handlers retype that object; a cNvPr without an id leaves
                        // _obj null.
                        case "id":
                            Shape._shapeID = Reader.ReadUIntValue();
                            // The worksheet is told about the id read from the file before the
                            // drawing object is built.
                            Shape.Worksheet.ReregisterShapeID(Shape._shapeID);
                            Shape._obj = new DrawingObject(Shape, DrawingObject.ObjType.Rectangle, Shape.Worksheet.CreateClientAnchor(), DrawingObject.DrawingObjectFlags.Locked | DrawingObject.DrawingObjectFlags.Print | DrawingObject.DrawingObjectFlags.AutoFill | DrawingObject.DrawingObjectFlags.AutoLine);
                            Shape._clientData = new ClientData.ClientDataRecord(0, ClientData.ClientDataKind.MoveSize, new byte[0], 0);
                            return;
                        case "name":
                            Shape._properties.Set(PropertySet.PropertyId.Name, Reader.ReadStringValue());
                            return;
                        case "descr":
                            Shape._properties.Set(PropertySet.PropertyId.Description, Reader.ReadStringValue());
                            return;
                        case "hidden":
                            // Only a true value changes visibility; hidden="0" leaves the shape as
                            // it is.
                            if (Reader.ReadBooleanValue())
                                Shape.SetVisible(false);
                            return;
                        case "title":
                            Reader.SkipAttribute();
                            return;
                        default:
                            Reader.UnknownAttribute();
                            return;
                    }
                }

                internal void HandleElement()
                {
                    string elementName = Reader.ElementName();
                    // Hyperlinks and extension lists are skipped without effect; any other child
                    // is reported as unknown.
                    if (elementName == "hlinkClick" || elementName == "hlinkHover" || elementName == "extLst")
                    {
                        Reader.SkipElement();
                        return;
                    }
                    Reader.UnknownElement();
                }
            }

            /// <summary>
            /// Reads cNvSpPr. txBox="1" makes the shape a TextBox and retypes _obj to Text, while
            /// txBox="0" changes nothing. Because nvSpPr precedes spPr, the TextBox type is set
            /// before prstGeom, which SpPrReader then skips.
            /// </summary>
            private sealed class TextBoxReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleAttribute()
                {
                    string attributeName = Reader.AttributeName();
                    if (attributeName == "txBox")
                    {
                        if (Reader.ReadBooleanValue())
                        {
                            Shape._type = PresetGeometry.TextBox;
                            // _obj exists only when the preceding cNvPr carried an id.
                            if (Shape._obj != null)
                                Shape._obj.SetObjType(DrawingObject.ObjType.Text);
                        }
                    }
                    else
                    {
                        Reader.UnknownAttribute();
                    }
                }

                internal void HandleElement()
                {
                    string elementName = Reader.ElementName();
                    // spLocks and extLst are skipped without effect.
                    if (elementName == "spLocks" || elementName == "extLst")
                    {
                        Reader.SkipElement();
                        return;
                    }
                    Reader.UnknownElement();
                }
            }

            /// <summary>
            /// Reads cNvGrpSpPr children: grpSpLocks and extLst are skipped, and anything else is
            /// reported as unknown.
            /// </summary>
            private sealed class GroupLocksReader
            {
                public IXmlReader Reader;

                internal void HandleElement()
                {
                    string elementName = Reader.ElementName();
                    if (elementName == "grpSpLocks" || elementName == "extLst")
                    {
                        Reader.SkipElement();
                        return;
                    }
                    Reader.UnknownElement();
                }
            }

            /// <summary>
            /// Reads spPr. HasFill and HasLine record whether a fill element or an ln element
            /// appeared, since their absence is otherwise invisible once reading ends.
            /// </summary>
            private sealed class SpPrReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;
                public bool HasFill;
                public bool HasLine;

                internal void HandleAttribute()
                {
                    if (Reader.AttributeName() == "bwMode")
                    {
                        Reader.SkipAttribute();
                        return;
                    }
                    Reader.UnknownAttribute();
                }

                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        case "xfrm":
                            ShapeSerializer.ReadTransform(Shape, Reader);
                            return;
                        case "prstGeom":
                            // Picture frames and text boxes keep the type they already have, so
                            // their prstGeom is skipped; only other shapes take their type from
                            // the preset.
                            if (Shape._type != PresetGeometry.PictureFrame && Shape._type != PresetGeometry.TextBox)
                            {
                                ShapeSerializer.ReadGeometry(Shape, Reader);
                                return;
                            }
                            Reader.SkipElement();
                            return;
                        case "noFill":
                        case "solidFill":
                        case "gradFill":
                        case "blipFill":
                        case "pattFill":
                        case "grpFill":
                            // All six fill kinds go to the same property-set reader, which tells
                            // them apart by element name.
                            this.HasFill = true;
                            Shape._properties.ReadFill(Reader);
                            return;
                        case "ln":
                            this.HasLine = true;
                            Shape._properties.ReadLine(Reader, 25400);
                            return;
                        // Custom geometry cannot be represented, so the shape is marked
                        // unsupported and the element's content is skipped.
                        case "custGeom":
                            Shape.MarkUnsupported();
                            Reader.SkipElement();
                            return;
                        case "extLst":
                            Reader.SkipElement();
                            return;
                        // Elements that are not listed are skipped without being reported as
                        // unknown.
                        default:
                            Reader.SkipElement();
                            return;
                    }
                }
            }

            /// <summary>
            /// Reads grpSpPr. It works like SpPrReader without geometry or line handling, and it
            /// records no fill flag.
            /// </summary>
            private sealed class GroupSpPrReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleAttribute()
                {
                    if (Reader.AttributeName() == "bwMode")
                    {
                        Reader.SkipAttribute();
                        return;
                    }
                    Reader.UnknownAttribute();
                }

                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        case "xfrm":
                            ShapeSerializer.ReadTransform(Shape, Reader);
                            return;
                        case "noFill":
                        case "solidFill":
                        case "gradFill":
                        case "blipFill":
                        case "pattFill":
                        case "grpFill":
                            Shape._properties.ReadFill(Reader);
                            return;
                        case "extLst":
                            Reader.SkipElement();
                            return;
                        default:
                            Reader.SkipElement();
                            return;
                    }
                }
            }

            /// <summary>
            /// Reads xfrm. Rotation is consumed and dropped, while the flips are stored on the
            /// shape for WriteTransform to write back.
            /// </summary>
            private sealed class TransformReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleAttribute()
                {
                    switch (Reader.AttributeName())
                    {
                        case "rot":
                            Reader.SkipAttribute();
                            return;
                        case "flipH":
                            Shape.horizontalFlip = Reader.ReadBooleanValue();
                            return;
                        case "flipV":
                            Shape.verticalFlip = Reader.ReadBooleanValue();
                            return;
                        default:
                            Reader.UnknownAttribute();
                            return;
                    }
                }

                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        case "off":
                            // OffX and OffY
                            if (Shape.IsChild)
                            {
                                Shape.GetGroupAnchor().ReadOffset(Reader, false);
                                return;
                            }
                            Reader.SkipElement();
                            return;
                        case "ext":
                            // W and H
                            if (Shape.IsChild)
                            {
                                Shape.GetGroupAnchor().ReadExtent(Reader, false);
                                return;
                            }
                            Reader.SkipElement();
                            return;
                        case "chOff":
                            // chOff and chExt are read for any shape with the true flag, which
                            // marks the child coordinate space a group gives its children.
                            Shape.GetGroupAnchor().ReadOffset(Reader, true);
                            return;
                        case "chExt":
                            Shape.GetGroupAnchor().ReadExtent(Reader, true);
                            return;
                        default:
                            Reader.SkipElement();
                            return;
                    }
                }
            }

            private sealed class GeometryReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleAttribute()
                {
                    // Relies on _obj having been created by the cNvPr id attribute, because _obj
                    // is retyped here without a null check. DeserializeAutoShape then runs with
                    // the new geometry already in _type.
                    if (Reader.AttributeName() == "prst")
                    {
                        PresetGeometry geometry;
                        DrawingObject.ObjType objType;
                        ShapeSerializer.ResolvePresetGeometry(Shape, Reader.GetXmlReader().Value, out geometry, out objType);
                        Shape._type = geometry;
                        Shape._obj.SetObjType(objType);
                        Shape.DeserializeAutoShape(true);
                        return;
                    }
                    Reader.UnknownAttribute();
                }

                internal void HandleElement()
                {
                    // Each child of avLst is routed to FinishGeometry. An empty avLst makes no
                    // calls and leaves the shape supported, but a single adjust value inside it
                    // marks the shape unsupported.
                    if (Reader.ElementName() == "avLst")
                    {
                        Reader.ForEachElementInAnyNamespace(new ReaderCallback(this.FinishGeometry));
                        return;
                    }
                    Reader.UnknownElement();
                }

                /// <summary>
                /// Marks the shape unsupported and skips the child element.
                /// </summary>
                internal void FinishGeometry()
                {
                    Shape.MarkUnsupported();
                    Reader.SkipElement();
                }
            }

            /// <summary>
            /// Dispatches graphicFrame children by namespace first, then by name.
            /// </summary>
            private sealed class GraphicFrameReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                internal void HandleAttribute()
                {
                    switch (Reader.AttributeName())
                    {
                        case "fPublished":
                            Shape._published = Reader.ReadBooleanValue();
                            return;
                        case "macro":
                            Reader.SkipAttribute();
                            return;
                        default:
                            Reader.UnknownAttribute();
                            return;
                    }
                }

                internal void HandleElement()
                {
                    // SpreadsheetDrawing children: nvGraphicFramePr and the xdr:xfrm transform are
                    // handled, and anything else is reported as unknown.
                    if (Reader.IsInNamespace(XmlNames.SpreadsheetDrawingNamespace))
                    {
                        switch (Reader.ElementName())
                        {
                            case "nvGraphicFramePr":
                                ShapeSerializer.ReadDrawingContainer(Shape, Reader);
                                return;
                            case "xfrm":
                                ShapeSerializer.ReadTransform(Shape, Reader);
                                return;
                            default:
                                Reader.UnknownElement();
                                return;
                        }
                    }
                    if (Reader.IsInNamespace(XmlNames.DrawingMLNamespace))
                    {
                        // In DrawingML only graphic is expected, and it goes to the chart reader;
                        // any other DrawingML element is reported unsupported.
                        if (Reader.ElementName() == "graphic")
                        {
                            ShapeSerializer.ReadChartFrame(Shape, Reader);
                            return;
                        }
                        Reader.Unsupported();
                    }
                }
            }

            private sealed class PictureReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                /// <summary>
                /// macro is skipped; fPublished is matched and left without effect; other
                /// attributes are reported as unknown.
                /// </summary>
                internal void HandleAttribute()
                {
                    switch (Reader.AttributeName())
                    {
                        case "macro":
                            Reader.SkipAttribute();
                            return;
                        case "fPublished":
                            break;
                        default:
                            Reader.UnknownAttribute();
                            break;
                    }
                }

                /// <summary>
                /// nvPicPr, blipFill, spPr and style each go to their reader. PictureFrame is
                /// already set as _type, so the prstGeom inside spPr is skipped.
                /// </summary>
                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        case "nvPicPr":
                            ShapeSerializer.ReadPictureProperties(Shape, Reader);
                            // The type is set only when nvPicPr contained cNvPr with an id, because
                            // that is what creates _obj.
                            if (Shape._obj != null)
                                Shape._obj.SetObjType(DrawingObject.ObjType.Picture);
                            return;
                        case "blipFill":
                            ShapeSerializer.ReadBlipFill(Shape, Reader);
                            return;
                        case "spPr":
                            ShapeSerializer.ReadShapeProperties(Shape, Reader);
                            return;
                        case "style":
                            ShapeSerializer.ReadStyle(Shape, Reader);
                            return;
                        default:
                            Reader.UnknownElement();
                            return;
                    }
                }
            }

            private sealed class BlipFillReader
            {
                public IXmlReader Reader;
                public ShapeImpl Shape;

                /// <summary>
                /// dpi and rotWithShape are consumed without effect.
                /// </summary>
                internal void HandleAttribute()
                {
                    switch (Reader.AttributeName())
                    {
                        case "dpi":
                            Reader.SkipAttribute();
                            return;
                        case "rotWithShape":
                            Reader.SkipAttribute();
                            return;
                        default:
                            Reader.UnknownAttribute();
                            return;
                    }
                }

                internal void HandleElement()
                {
                    switch (Reader.ElementName())
                    {
                        // The blip's attributes load the image. The element's content is then
                        // skipped, so nothing nested inside blip is read.
                        case "blip":
                            Reader.ForEachAttribute(new ReaderCallback(this.ReadBlipImage));
                            Reader.SkipElement();
                            return;
                        case "srcRect":
                            Reader.SkipElement();
                            return;
                        default:
                            Reader.SkipElement();
                            return;
                    }
                }

                /// <summary>
                /// Handles blip attributes: embed loads or reuses the image, link marks the shape
                /// unsupported, and cstate is accepted with no effect.
                /// </summary>
                internal void ReadBlipImage()
                {
                    switch (Reader.AttributeName())
                    {
                        case "embed":
                        {
                            // The relationship id is resolved to the image part's URI. The picture
                            // cache is keyed by that URI, so a part referenced by several pictures
                            // is loaded once per package.
                            Uri uri = Reader.ResolveRelationship(Reader.ReadStringValue());
                            PictureImage image;
                            if (!Reader.GetPackage().GetPictureCache().TryGetValue(uri, out image))
                            {
                                IPackagePart imagePart = Reader.GetPackage().GetPart(uri);
                                ImageFormat format;
                                // The part's content type decides the image format. Any other type
                                // marks the shape unsupported and returns before an image is
                                // created or attached.
                                switch (imagePart.ContentType)
                                {
                                    case "image/png":
                                        format = ImageFormat.Png;
                                        break;
                                    case "image/jpeg":
                                        format = ImageFormat.Jpeg;
                                        break;
                                    case "image/x-emf":
                                        format = ImageFormat.Emf;
                                        break;
                                    case "image/x-wmf":
                                        format = ImageFormat.Wmf;
                                        break;
                                    default:
                                        Shape.MarkUnsupported();
                                        return;
                                }
                                // The new image is created from the workbook drawing group's image
                                // collection; the same collection interns it below.
                                PictureImage.ImageEntry images = Reader.GetPackage().GetWorkbook().GetDrawingGroup(true).Images;
                                image = images.CreateImage();
                                Stream stream = imagePart.GetStreamReader();
                                byte[] imageData;
                                using (stream)
                                {
                                    // The buffer is sized from the stream length. Read may return
                                    // fewer bytes than asked, so the loop repeats until the buffer
                                    // is full or Read returns 0.
                                    imageData = new byte[stream.Length];
                                    int offset = 0;
                                    while (offset < imageData.Length)
                                    {
                                        int read = stream.Read(imageData, offset, imageData.Length - offset);
                                        if (read <= 0)
                                            break;
                                        offset += read;
                                    }
                                }
                                image.Load(Shape.Worksheet, imageData, format);
                                // The object returned by Intern replaces the local one, and that
                                // object is what gets cached and attached.
                                image = images.Intern(image);
                                Reader.GetPackage().GetPictureCache().Add(uri, image);
                            }
                            // AddRef runs once for each shape that refers to the image, on a cache
                            // hit as well as after a fresh load.
                            image.AddRef();
                            Shape._properties.Add(new PropertySet(PropertySet.PropertyId.BlipImage, image));
                            // An invalid image is still attached, but the shape is marked
                            // unsupported.
                            if (image.IsInvalid())
                                Shape.MarkUnsupported();
                            return;
                        }
                        // A linked image, stored outside the package, marks the shape unsupported
                        // and attaches nothing.
                        case "link":
                            Shape.MarkUnsupported();
                            return;
                        case "cstate":
                            return;
                        default:
                            Reader.UnknownAttribute();
                            return;
                    }
                }
            }

            #endregion
        }
    }
}
