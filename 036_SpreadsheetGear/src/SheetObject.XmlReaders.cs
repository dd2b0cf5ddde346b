/*
 * Turns the elements and attributes of a worksheet XML part into state on SheetObject.
 * SheetContext.ReadElement routes each top-level child element by name to a reader method on Owner
 * or to a collection's own Read. It skips the element types it knows but does not load, and
 * reports any other name as unexpected. The small nested reader classes each hold the shared
 * XmlPartReader and the owning sheet. Their methods are handed to ReadAttributes or ReadChildren
 * as ReaderCallback, so each one runs once per attribute or child. Fields such as a column cursor,
 * a view index or the previous merge range carry state between those calls.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;

internal partial class SheetObject : IRecordVisitor, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, IWorkbookPart, ITab, IAttachable<SheetObject>
{
	#region Private types

	private sealed partial class SheetContext
	{
		/// <summary>
		/// Runs once per child element of the worksheet; every handled case returns at once, so no
		/// two handlers run for the same element.
		/// </summary>
		internal void ReadElement()
		{
			switch (Reader.GetElementName())
			{
				case "sheetPr":
					Owner.ReadSheetProperties(Reader);
					return;
				case "dimension":
					Owner.ReadDimension(Reader);
					return;
				case "sheetViews":
					Owner.ReadSheetViews(Reader);
					return;
				case "sheetFormatPr":
					Owner.ReadSheetFormat(Reader);
					return;
				case "cols":
					Owner.ReadColumns(Reader);
					return;
				case "sheetData":
					// An empty sheetData element reaches neither the reader nor OnSheetDataLoaded;
					// cell content is loaded only when Options includes ReadFlags.Cells.
					if (!Reader.GetXmlReader().IsEmptyElement)
					{
						Owner.ReadSheetData(Reader, (Options & GradientModel.ReadFlags.Cells) != 0);
						Owner.OnSheetDataLoaded();
					}
					return;
				case "sheetProtection":
					Owner.ReadSheetProtection(Reader);
					return;
				case "autoFilter":
					// The auto filter is parsed only once CalculationJob.staticInitDone is set;
					// otherwise the whole element is skipped and Owner.autoFilter is not touched
					// here.
					if (CalculationJob.staticInitDone)
					{
						Owner.ReadAutoFilter(Reader);
						return;
					}
					Reader.SkipElement();
					return;
				case "mergeCells":
					Owner.ReadMergeCells(Reader);
					return;
				case "conditionalFormatting":
					// Conditional formats and data validations both receive whether
					// ReadFlags.Rules is set in Options.
					Owner.conditionalFormats.Read(Reader, (Options & GradientModel.ReadFlags.Rules) != 0);
					return;
				case "dataValidations":
					Owner.dataValidations.Read(Reader, (Options & GradientModel.ReadFlags.Rules) != 0);
					return;
				case "hyperlinks":
					Owner.hyperlinks.Read(Reader);
					return;
				case "printOptions":
					Owner.GetPageSetup().ReadPrintOptions(Reader);
					return;
				case "pageMargins":
					Owner.ReadPageMargins(Reader);
					return;
				case "pageSetup":
					Owner.GetPageSetup().ReadPageSetup(Reader);
					return;
				case "headerFooter":
					Owner.GetPageSetup().ReadHeaderFooter(Reader);
					return;
				case "rowBreaks":
					// Row and column breaks use the same reader type; the boolean is true for rows
					// and false for columns.
					Owner.rowBreaks.Read(Reader, true);
					return;
				case "colBreaks":
					Owner.columnBreaks.Read(Reader, false);
					return;
				case "drawing":
					Owner.ReadDrawing(Reader);
					return;
				case "extLst":
					Owner.ReadExtensionList(Reader);
					return;
				// These element types are known but not loaded; SkipElement consumes each one
				// together with its subtree.
				case "sheetCalcPr":
				case "protectedRanges":
				case "scenarios":
				case "sortState":
				case "dataConsolidate":
				case "customSheetViews":
				case "phoneticPr":
				case "customProperties":
				case "cellWatches":
				case "ignoredErrors":
				case "smartTags":
				case "legacyDrawing":
				case "legacyDrawingHF":
				case "picture":
				case "oleObjects":
				case "controls":
				case "webPublishItems":
				case "tableParts":
					Reader.SkipElement();
					return;
				// Any element name not listed above is reported through UnexpectedElement.
				default:
					Reader.UnexpectedElement();
					break;
			}
		}
	}

	/// <summary>
	/// Handles the children of an extension list, where only an ext element whose uri attribute
	/// matches one fixed constant has its content read, and that content is taken as conditional
	/// formattings.
	/// </summary>
	private sealed class ExtensionListReader
	{
		public XmlPartReader Reader;
		public SheetObject Owner;

		internal void ReadExtensionList()
		{
			// A new uri reader is made and its state set to None on each call, so a match on one
			// ext element cannot carry over to the next.
			ExtensionUriReader uriReader = new ExtensionUriReader();
			uriReader.Parent = this;
			string name = Reader.GetElementName();
			if (name == "ext")
			{
				uriReader.ExtensionState = ExtensionFlag.None;
				Reader.ReadAttributes(new ReaderCallback(uriReader.ReadExtensionUri));
				// Only a matching uri leads to reading child elements in the ExtensionMain
				// namespace; every other ext element is skipped whole.
				if (uriReader.ExtensionState == ExtensionFlag.Found)
				{
					Reader.ReadChildren(XmlNamespaces.ExtensionMain, new ReaderCallback(this.ReadConditionalFormattings));
					return;
				}
				Reader.SkipElement();
				return;
			}
			Reader.UnexpectedElement();
		}

		/// <summary>
		/// Child callback for a matched ext element; only conditionalFormattings is accepted, and
		/// it is handed to the sheet's conditional format collection.
		/// </summary>
		internal void ReadConditionalFormattings()
		{
			string name = Reader.GetElementName();
			if (name == "conditionalFormattings")
			{
				Owner.conditionalFormats.ReadExtension(Reader);
				return;
			}
			Reader.UnexpectedChildElement();
		}
	}

	/// <summary>
	/// Attribute callback state for one ext element; ReadExtensionUri sets ExtensionState to Found
	/// and never to Rejected.
	/// </summary>
	private sealed class ExtensionUriReader
	{
		public ExtensionFlag ExtensionState;
		public ExtensionListReader Parent;

		internal void ReadExtensionUri()
		{
			string name = Parent.Reader.GetAttributeName();
			if (name == "uri")
			{
				string uri = Parent.Reader.GetAttributeValue();
				if (uri == "{78C0D931-6437-407d-A8EE-F0AAD7539E65}")
				{
					ExtensionState = ExtensionFlag.Found;
					return;
				}
				// A uri that does not match is ignored rather than reported; only an attribute
				// other than uri is unexpected.
				Parent.Reader.IgnoreAttribute();
				return;
			}
			Parent.Reader.UnexpectedAttribute();
		}
	}

	/// <summary>
	/// Attribute and child callbacks that accept a narrow set: the published attribute, the
	/// codeName attribute and a tabColor child.
	/// </summary>
	private sealed class SheetPropertiesReader
	{
		public XmlPartReader Reader;
		public SheetObject Owner;

		internal void ReadSheetPrAttributes()
		{
			string name = Reader.GetAttributeName();
			// published is accepted without being stored.
			if (name == "published")
			{
				return;
			}
			if (name == "codeName")
			{
				// The code name is read and stored only when the load options ask for VBA;
				// otherwise the attribute value is not read at all.
				if (Owner.loadOptions.ReadVBA)
				{
					Owner.vbaProperties.SetCodeName(Reader.GetAttributeValue());
				}
			}
			else
			{
				Reader.UnexpectedAttribute();
			}
		}

		internal void ReadSheetPrChildren()
		{
			string name = Reader.GetElementName();
			// tabColor is the only child accepted; the colour replaces Owner.tabColor.
			if (name == "tabColor")
			{
				Owner.tabColor = Reader.ReadColor(false, false);
				return;
			}
			Reader.UnexpectedChildElement();
		}
	}

	/// <summary>
	/// Accepts more attributes than SheetPropertiesReader: the transition settings and codeName are
	/// stored, and the children tabColor, outlinePr and pageSetUpPr are accepted.
	/// </summary>
	private sealed class SheetCalcPrReader
	{
		public XmlPartReader Reader;
		public SheetObject Owner;

		internal void ReadCalcPrAttributes()
		{
			switch (Reader.GetAttributeName())
			{
				case "transitionEvaluation":
					Owner.transitionEvaluation = Reader.GetAttributeBool();
					return;
				case "transitionEntry":
					Owner.transitionEntry = Reader.GetAttributeBool();
					return;
				case "codeName":
					if (Owner.loadOptions.ReadVBA)
					{
						Owner.vbaProperties.SetCodeName(Reader.GetAttributeValue());
					}
					return;
				// These attributes are accepted without storing anything, so they are not reported
				// as unexpected.
				case "syncHorizontal":
				case "syncVertical":
				case "syncRef":
				case "published":
				case "filterMode":
				case "enableFormatConditionsCalculation":
					return;
				default:
					Reader.UnexpectedAttribute();
					return;
			}
		}

		internal void ReadCalcPrChildren()
		{
			switch (Reader.GetElementName())
			{
				case "tabColor":
					Owner.tabColor = Reader.ReadColor(false, false);
					return;
				case "outlinePr":
					Owner.ReadOutlineProperties(Reader);
					return;
				case "pageSetUpPr":
					Owner.ReadPageSetupProperties(Reader);
					return;
				default:
					Reader.UnexpectedChildElement();
					return;
			}
		}
	}

	/// <summary>
	/// Sends autoPageBreaks to the sheet and fitToPage to its page setup; any other attribute is
	/// unexpected.
	/// </summary>
	private sealed class PageSetupPrReader
	{
		public XmlPartReader Reader;
		public SheetObject Owner;

		internal void ReadOutlinePrAttributes()
		{
			switch (Reader.GetAttributeName())
			{
				case "autoPageBreaks":
					Owner.autoPageBreaks = Reader.GetAttributeBool();
					return;
				case "fitToPage":
					Owner.GetPageSetup().fitToPage = Reader.GetAttributeBool();
					return;
				default:
					Reader.UnexpectedAttribute();
					return;
			}
		}
	}

	private sealed class OutlinePrReader
	{
		public XmlPartReader Reader;
		public SheetObject Owner;

		/// <summary>
		/// Three outline settings go to Owner.outline, while showOutlineSymbols goes to the window
		/// info.
		/// </summary>
		internal void ReadOutlinePr()
		{
			switch (Reader.GetAttributeName())
			{
				case "applyStyles":
					Owner.outline.applyStyles = Reader.GetAttributeBool();
					return;
				case "summaryBelow":
					Owner.outline.summaryBelow = Reader.GetAttributeBool();
					return;
				case "summaryRight":
					Owner.outline.summaryRight = Reader.GetAttributeBool();
					return;
				case "showOutlineSymbols":
					Owner.windowInfo.SetShowOutlineSymbols(Reader.GetAttributeBool());
					return;
				default:
					Reader.UnexpectedAttribute();
					return;
			}
		}
	}

	/// <summary>
	/// Collects the protection hash fields over several attribute callbacks; they are fields, so a
	/// caller can read them only after ReadAttributes has finished.
	/// </summary>
	private sealed class SheetProtectionReader
	{
		public XmlPartReader Reader;
		public ushort PasswordHash;
		public string AlgorithmName;
		public byte[] HashValue;
		public byte[] SaltValue;
		public uint SpinCount;
		public SheetObject Owner;

		internal void ReadProtectionAttributes()
		{
			switch (Reader.GetAttributeName())
			{
				case "password":
					// A password attribute marks the sheet protected; the content and sheet
					// attributes also assign isProtected, so whichever of these appears last
					// decides the result.
					Owner.isProtected = true;
					PasswordHash = XmlPartReader.ParsePasswordHash(Reader.GetAttributeValue());
					return;
				case "content":
				case "sheet":
					Owner.isProtected = Reader.GetAttributeBool();
					return;
				case "algorithmName":
					AlgorithmName = Reader.GetAttributeValueInterned();
					return;
				case "hashValue":
					// Hash and salt are base64 text; Convert.FromBase64String throws
					// FormatException if the text is not valid base64.
					HashValue = Convert.FromBase64String(Reader.GetAttributeValue());
					return;
				case "saltValue":
					SaltValue = Convert.FromBase64String(Reader.GetAttributeValue());
					return;
				case "spinCount":
					SpinCount = Reader.GetAttributeUInt();
					return;
				// The individual permission attributes are accepted and ignored; none of them is
				// stored.
				case "objects":
				case "scenarios":
				case "formatCells":
				case "formatColumns":
				case "formatRows":
				case "insertColumns":
				case "insertRows":
				case "insertHyperlinks":
				case "deleteColumns":
				case "deleteRows":
				case "selectLockedCells":
				case "sort":
				case "autoFilter":
				case "pivotTables":
				case "selectUnlockedCells":
					Reader.IgnoreAttribute();
					return;
				default:
					Reader.UnexpectedAttribute();
					return;
			}
		}
	}

	/// <summary>
	/// The ref attribute creates a new SheetAutoFilter over the parsed area, and filterColumn
	/// children are then added to whatever Owner.autoFilter holds, so attributes must be read
	/// before children.
	/// </summary>
	private sealed class AutoFilterReader
	{
		public XmlPartReader Reader;
		public SheetObject Owner;

		internal void ReadAutoFilterRef()
		{
			string name = Reader.GetAttributeName();
			if (name == "ref")
			{
				Area area;
				Reader.ReadArea(out area);
				Owner.autoFilter = new SheetAutoFilter(Owner, area);
				return;
			}
			Reader.UnexpectedAttribute();
		}

		internal void ReadAutoFilterChildren()
		{
			switch (Reader.GetElementName())
			{
				case "filterColumn":
					Owner.autoFilter.ReadFilterColumn(Reader);
					return;
				case "sortState":
				case "extLst":
					Reader.SkipElement();
					return;
				default:
					Reader.UnexpectedChildElement();
					return;
			}
		}
	}

	private sealed class PageMarginsReader
	{
		public XmlPartReader Reader;
		public SheetObject Owner;

		/// <summary>
		/// Each margin is stored in the page setup as the parsed double, without conversion.
		/// </summary>
		internal void ReadPageMargins()
		{
			switch (Reader.GetAttributeName())
			{
				case "left":
					Owner.GetPageSetup().leftMargin = Reader.GetAttributeDouble();
					return;
				case "right":
					Owner.GetPageSetup().rightMargin = Reader.GetAttributeDouble();
					return;
				case "top":
					Owner.GetPageSetup().topMargin = Reader.GetAttributeDouble();
					return;
				case "bottom":
					Owner.GetPageSetup().bottomMargin = Reader.GetAttributeDouble();
					return;
				case "header":
					Owner.GetPageSetup().headerMargin = Reader.GetAttributeDouble();
					return;
				case "footer":
					Owner.GetPageSetup().footerMargin = Reader.GetAttributeDouble();
					return;
				default:
					Reader.UnexpectedAttribute();
					return;
			}
		}
	}

	private sealed class DrawingReader
	{
		public XmlPartReader Reader;
		public SheetObject Owner;

		internal void ReadDrawingReference()
		{
			// The id names a related part; it is opened and loaded into the drawing context only
			// when the load options allow objects, and the using block disposes the part reader
			// after loading.
			if (Reader.GetAttributeName() == "id")
			{
				string id = Reader.GetAttributeValue();
				if (Owner.loadOptions.ReadObjects)
				{
					using (XmlPartReader partReader = Reader.OpenRelatedPart(id))
					{
						Drawing2.ShapeImpl.ShapeTable.Loader.Load(Owner.GetDrawingContext(), partReader);
					}
				}
			}
			else
			{
				Reader.UnexpectedAttribute();
			}
		}
	}

	/// <summary>
	/// Index counts the sheetView elements read so far, so each one fills the next view already
	/// present in Owner.sheetViews, in document order.
	/// </summary>
	private sealed class SheetViewsReader
	{
		public XmlPartReader Reader;
		public int Index;
		public SheetObject Owner;

		internal void ReadSheetView()
		{
			switch (Reader.GetElementName())
			{
				case "sheetView":
					// Once Index reaches the number of existing views, the switch breaks and Read
					// is not called for that element.
					if (Index >= Owner.sheetViews.Count())
					{
						break;
					}
					Owner.sheetViews.GetItem(Index++).Read(Reader);
					return;
				case "extLst":
					Reader.SkipElement();
					return;
				default:
					Reader.UnexpectedChildElement();
					break;
			}
		}
	}

	/// <summary>
	/// Besides storing default widths and heights, it builds DefaultColFlags and DefaultRowFlags
	/// for the caller; HasBaseColWidth makes a nonzero defaultColWidth win over baseColWidth
	/// whatever their order.
	/// </summary>
	private sealed class SheetFormatReader
	{
		public XmlPartReader Reader;
		public bool HasBaseColWidth;
		public ColumnFlags DefaultColFlags;
		public RowFlags DefaultRowFlags;
		public SheetObject Owner;

		internal void ReadSheetFormatAttributes()
		{
			switch (Reader.GetAttributeName())
			{
				// Skipped if a nonzero defaultColWidth was already seen. For example, baseColWidth
				// 8 gives (8 + 1.42578125) × 256 = 2413 as the default width.
				case "baseColWidth":
					if (HasBaseColWidth)
					{
						break;
					}
					Owner.columnWidths.SetDefault((int)Math.Round((Reader.GetAttributeDouble() + 1.42578125) * 256d));
					Owner.hasDefaultColumnWidth = true;
					return;
				case "defaultColWidth":
					// The width is stored in 1/256 units, so 8.43 gives 2158. A width of zero does
					// not store a width; it marks default columns as hidden instead.
					int width = (int)Math.Round(Reader.GetAttributeDouble() * 256d);
					if (width != 0)
					{
						Owner.columnWidths.SetDefault(width);
						Owner.hasDefaultColumnWidth = true;
						HasBaseColWidth = true;
						return;
					}
					DefaultColFlags |= ColumnFlags.Hidden;
					return;
				case "defaultRowHeight":
					// The height is stored in twentieths, so 15 gives 300; a zero height marks
					// default rows as hidden instead.
					int height = (int)Math.Round(Reader.GetAttributeDouble() * 20d);
					if (height != 0)
					{
						Owner.rowHeights.SetDefault(height);
						return;
					}
					DefaultRowFlags |= RowFlags.Hidden;
					return;
				case "customHeight":
					if (Reader.GetAttributeBool())
					{
						DefaultRowFlags |= RowFlags.CustomHeight;
					}
					return;
				case "zeroHeight":
					if (Reader.GetAttributeBool())
					{
						DefaultRowFlags |= RowFlags.Hidden;
					}
					return;
				case "thickTop":
					if (Reader.GetAttributeBool())
					{
						DefaultRowFlags |= RowFlags.ThickTop;
					}
					return;
				case "thickBottom":
					if (Reader.GetAttributeBool())
					{
						DefaultRowFlags |= RowFlags.ThickBottom;
					}
					return;
				case "outlineLevelRow":
					// The level is checked to be within 0..7 but then discarded; only the fact
					// that levels are present is recorded.
					Reader.GetAttributeIntInRange(0, 7);
					Owner.outline.SetRowLevelsPresent(true);
					return;
				case "outlineLevelCol":
					Reader.GetAttributeIntInRange(0, 7);
					Owner.outline.SetColumnLevelsPresent(true);
					return;
				default:
					Reader.UnexpectedAttribute();
					break;
			}
		}
	}

	/// <summary>
	/// NextColumnIndex is the first column after the previous col element; gaps before the next
	/// element are reset to the default style.
	/// </summary>
	private sealed class ColumnsReader
	{
		public XmlPartReader Reader;
		public int NextColumnIndex;
		public SheetObject Owner;

		internal void ReadColumn()
		{
			if (Reader.GetElementName() != "col")
			{
				Reader.UnexpectedChildElement();
				return;
			}
			// A value of -1 for MinIndex, MaxIndex and Width means the attribute was not given.
			ColumnInfo info = new ColumnInfo();
			info.Owner = this;
			info.MinIndex = -1;
			info.MaxIndex = -1;
			info.Width = -1;
			info.Flags = 0;
			info.StyleIndex = 0;
			Reader.ReadAttributes(new ReaderCallback(info.ReadColumnAttributes));
			RangeValidator.ValidateColumns(info.MinIndex, info.MaxIndex);
			// A zero width becomes the Hidden flag, and Width is reset to -1 so that no width is
			// stored.
			if (info.Width == 0)
			{
				info.Flags |= ColumnFlags.Hidden;
				info.Width = -1;
			}
			ElementBase style = Reader.GetWorkbookContext().Styles.CellFormats.GetFormat(info.StyleIndex);
			// For example, if the previous col ended at index 2, NextColumnIndex is 3, and a col
			// with min 6 (index 5) resets columns 3..4 to the default style.
			if (info.MinIndex > NextColumnIndex)
			{
				Owner.columnStyles.SetRange(NextColumnIndex, info.MinIndex - 1, Owner.columnStyles.GetDefault());
			}
			// A max of 16384 (index 16383) makes the style the column default instead of setting
			// it on a range.
			if (info.MaxIndex == 16383)
			{
				Owner.columnStyles.SetDefault(style);
			}
			else
			{
				Owner.columnStyles.SetRange(info.MinIndex, info.MaxIndex, style);
			}
			// A width is stored only if it is positive and differs from the current default width.
			if (info.Width > 0 && info.Width != Owner.columnWidths.GetDefault())
			{
				Owner.columnWidths.SetRange(info.MinIndex, info.MaxIndex, info.Width);
			}
			// Flags are stored only where they differ from the sheet's default column flags.
			if (info.Flags != Owner.GetDefaultColumnFlags())
			{
				Owner.columnFlags.SetRange(info.MinIndex, info.MaxIndex, (int)info.Flags);
			}
			NextColumnIndex = info.MaxIndex + 1;
		}
	}

	/// <summary>
	/// Attribute state for one col element. min and max are turned from 1-based into 0-based, and
	/// width is capped at 255 before scaling, so the largest stored width is 65280.
	/// </summary>
	private sealed class ColumnInfo
	{
		public int MinIndex;
		public int MaxIndex;
		public int Width;
		public int StyleIndex;
		public ColumnFlags Flags;
		public ColumnsReader Owner;

		internal void ReadColumnAttributes()
		{
			XmlPartReader reader = Owner.Reader;
			switch (reader.GetAttributeName())
			{
				case "min":
					MinIndex = reader.GetAttributeInt() - 1;
					return;
				case "max":
					MaxIndex = reader.GetAttributeInt() - 1;
					return;
				case "width":
					Width = (int)Math.Round(Math.Min(reader.GetAttributeDouble(), 255d) * 256d);
					return;
				case "style":
					StyleIndex = reader.GetAttributeInt();
					return;
				case "hidden":
					if (reader.GetAttributeBool())
					{
						Flags |= ColumnFlags.Hidden;
					}
					return;
				case "bestFit":
					if (reader.GetAttributeBool())
					{
						Flags |= ColumnFlags.BestFit;
					}
					return;
				case "customWidth":
					if (reader.GetAttributeBool())
					{
						Flags |= ColumnFlags.CustomWidth;
					}
					return;
				case "phonetic":
					if (reader.GetAttributeBool())
					{
						Flags |= ColumnFlags.Phonetic;
					}
					return;
				case "outlineLevel":
					// The outline level is ORed into the low three bits covered by
					// OutlineLevelMask; for example, level 3 sets bits 0 and 1.
					Flags |= (ColumnFlags)reader.GetAttributeIntInRange(0, 7);
					Owner.Owner.outline.SetColumnLevelsPresent(true);
					return;
				case "collapsed":
					if (reader.GetAttributeBool())
					{
						Flags |= ColumnFlags.Collapsed;
					}
					return;
				default:
					reader.UnexpectedAttribute();
					break;
			}
		}
	}

	/// <summary>
	/// Adds each merged area to the sheet and sets HasOverlap when an area compares lower than the
	/// one read just before it.
	/// </summary>
	private sealed class MergeCellsReader
	{
		public XmlPartReader Reader;
		public Area PreviousRange;
		public bool HasOverlap;
		public SheetObject Owner;

		internal void ReadMergeCell()
		{
			if (Reader.GetElementName() != "mergeCell")
			{
				Reader.UnexpectedChildElement();
				return;
			}
			// The reader is moved onto the ref attribute to parse it and then back to the element,
			// so that FinishElement can consume the element.
			Reader.GetXmlReader().MoveToAttribute("ref");
			Area area;
			Reader.ReadArea(out area);
			Reader.GetXmlReader().MoveToElement();
			// The comparison is skipped while the list is empty, because PreviousRange still holds
			// its default value before the first add.
			if (Owner.mergedCells.Count() != 0 && PreviousRange.CompareTo(area) > 0)
			{
				HasOverlap = true;
			}
			Owner.mergedCells.Add(area);
			PreviousRange = area;
			Reader.FinishElement();
		}
	}

	internal enum SheetState
	{
		Visible = 0,
		Hidden = 1,
		VeryHidden = 2
	}

	/// <summary>
	/// One bit for each print option; only the first two bits have descriptive names.
	/// </summary>
	[Flags]
	internal enum PrintFlags
	{
		PrintGridlines = (1 << 0),
		PrintHeadings = (1 << 1),
		PrintOptionFlag2 = (1 << 2),
		PrintOptionFlag3 = (1 << 3),
		PrintOptionFlag4 = (1 << 4),
		PrintOptionFlag5 = (1 << 5),
		PrintOptionFlag6 = (1 << 6),
		PrintOptionFlag7 = (1 << 7),
		PrintOptionFlag8 = (1 << 8),
		PrintOptionFlag9 = (1 << 9),
		PrintOptionFlag10 = (1 << 10),
		PrintOptionFlag11 = (1 << 11),
		PrintOptionFlag12 = (1 << 12)
	}

	[Flags]
	internal enum ProtectionFlags
	{
		None = 0,
		Enabled = (1 << 0)
	}

	internal enum PaneKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5
	}

	/// <summary>
	/// The low three bits hold an outline level from 0 to 7, and bits 3 to 7 are single flags;
	/// AllFlags sets bits 0 to 7, which is 255.
	/// </summary>
	[Flags]
	internal enum ColumnFlags : ushort
	{
		OutlineLevelMask = (1 << 0) | (1 << 1) | (1 << 2),
		Hidden = (1 << 3),
		Collapsed = (1 << 4),
		CustomWidth = (1 << 5),
		BestFit = (1 << 6),
		Phonetic = (1 << 7),
		AllFlags = (1 << 7) | (1 << 6) | (1 << 5) | (1 << 4) | (1 << 3) | (1 << 2) | (1 << 1) | (1 << 0)
	}

	/// <summary>
	/// Same layout as ColumnFlags, plus Phonetic in bit 8, so AllFlags is 511.
	/// </summary>
	[Flags]
	internal enum RowFlags : ushort
	{
		OutlineLevelMask = (1 << 0) | (1 << 1) | (1 << 2),
		Hidden = (1 << 3),
		Collapsed = (1 << 4),
		CustomHeight = (1 << 5),
		ThickTop = (1 << 6),
		ThickBottom = (1 << 7),
		Phonetic = (1 << 8),
		AllFlags = (1 << 8) | (1 << 7) | (1 << 6) | (1 << 5) | (1 << 4) | (1 << 3) | (1 << 2) | (1 << 1) | (1 << 0)
	}

	/// <summary>
	/// Result of matching an extension uri; only None and Found are assigned in this part of the
	/// class.
	/// </summary>
	internal enum ExtensionFlag
	{
		None = 0,
		Found = 1,
		Rejected = 2
	}

	private enum ObjectKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3
	}

	[Flags]
	private enum SheetFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 1 << 1,
		Flag4 = 1 << 2,
		Flag8 = 1 << 3,
		Flag16 = 1 << 4,
		Flag32 = 1 << 5,
		Flag64 = 1 << 6,
		Flag128 = 1 << 7,
		Flag256 = 1 << 8
	}

	/// <summary>
	/// Row and column bounds of a block of cells; LastColumn is a short, while the other three
	/// bounds are int.
	/// </summary>
	private struct CellRange
	{
		internal int FirstRow;
		internal int LastRow;
		internal int FirstColumn;
		internal short LastColumn;
	}

	private enum ScenarioKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5,
		Kind6 = 6
	}

	[Flags]
	private enum ViewFlags
	{
		Flag1 = (1 << 0),
		Flag2 = 1 << 1
	}

	#endregion
}
