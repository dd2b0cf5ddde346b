/*
 * Reads one worksheet from a record stream, one record per loop pass, until its Eof record is
 * reached. The switch looks at the low byte of each record type, and each case then checks the
 * full type, because several types share a low byte. Cell records write values, formats and
 * formulas into the sheet's cells. Row and column records fill run tables for heights, widths,
 * flags and styles, and the remaining records go to page setup, window, protection, filter,
 * validation and drawing helpers. Some state lives across records so that records which must
 * follow each other stay linked: the last non-Continue type, the pending formula result, the next
 * column without a ColInfo, the merge overlap flag, the selected shapes and the calculation
 * settings. After the loop the method tidies the merges, finishes the read, installs the settings
 * and adjusts window and column flags, and isReading stays true the whole time.
 */
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;

internal partial class SheetObject : IRecordVisitor, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, IWorkbookPart, ITab, IAttachable<SheetObject>
{
	/// <summary>
	/// The loop calls MoveNext before it looks at a type, so the record that is current on entry is
	/// never processed here; its type only seeds lastType.
	/// </summary>
	internal void ReadRecords(RecordReader reader)
	{
		// previousMerge persists across MergeCells records, and each new merge is compared only
		// with the one just before it; any overlap found sets mergesOverlap, which triggers
		// Normalize after the loop.
		Area previousMerge = default(Area);
		bool mergesOverlap = false;
		isReading = true;
		// The column style table starts from the workbook's default and default-column format
		// indexes and reaches column 16383, the same limit the ColInfo case widens whole-row
		// ranges to.
		columnStyles.Initialize(workbook.GetDefaultXfIndex(), workbook.GetDefaultColumnXfIndex(), 16383);
		GetPageSetup().Reset();
		CalculationJob.CalculationSettings settings = null;
		// settings is non-null only when the job still has default settings (a new settings object
		// is installed) or no workbook is counted yet; otherwise the calculation records below are
		// parsed but not applied.
		if (calculationJob.IsDefaultSettings())
		{
			calculationJob.SetCalculationSettings(settings = new CalculationJob.CalculationSettings());
		}
		else if (calculationJob.GetWorkbookCount() == 0)
		{
			settings = calculationJob.GetCalculationSettings();
		}
		bool hyperlinkRead = false;
		workbook.GetDefaultXfIndex();
		FormulaReader formulaReader = GetFormulaReader();
		// The formula reader is initialized from the stream only when the stream reports
		// extensions.
		if (((RecordStream)reader).HasExtensions)
		{
			formulaReader.Initialize(reader);
		}
		// result holds the cached value of the most recent formula cell; the String case fills in
		// its text later and sets it on the same cell again.
		SheetModel.ChangeTracker result = new SheetModel.ChangeTracker(false);
		reader.Attach(this);
		RecordReader.RecordType lastType = reader.GetRecordType();
		List<Drawing2.ShapeImpl> selectedShapes = null;
		// nextColumn is one past the last column covered by a ColInfo record; ColInfo uses it to
		// give any skipped columns the default style.
		int nextColumn = 0;
		bool reading = true;
		while (reading)
		{
			// Continue records do not replace lastType, so the Continue case can tell which record
			// type it extends.
			if (reader.GetRecordType() != RecordReader.RecordType.Continue)
			{
				lastType = reader.GetRecordType();
			}
			reader.MoveNext();
			RecordReader.RecordType type = reader.GetRecordType();
			// For example, low byte 0 covers both HyperlinkTooltip and Dimensions, and 126 covers
			// Rk and AutoFilter12; any type not matched falls to default and is skipped.
			switch ((int)type & 255)
			{
				case 0:
				{
					// A tooltip is applied only if the most recent Hyperlink record was read
					// successfully; tooltips seen before any hyperlink are dropped.
					if (type == RecordReader.RecordType.HyperlinkTooltip)
					{
						if (!hyperlinkRead)
							break;
						hyperlinks.ReadTooltip(reader);
						break;
					}
					if (type != RecordReader.RecordType.Dimensions)
						break;
					// The row limit is a 32-bit value at offset 4 and the column limit a 16-bit
					// value at offset 10; the word at offset 8 is read but not used.
					int rowLimit = reader.ReadInt32At(4);
					reader.ReadUInt16At(8);
					int columnLimit = reader.ReadUInt16At(10);
					dimensionRows = rowLimit;
					dimensionColumns = columnLimit;
					break;
				}
				case 1:
				{
					if (type != RecordReader.RecordType.Blank)
						break;
					// Only the cell header is read; this case stores no value.
					reader.Load(6);
					reader.ReadCellHeader(0);
					break;
				}
				case 3:
				{
					if (type != RecordReader.RecordType.Number)
						break;
					reader.Load(14);
					reader.ReadCellHeader(0);
					// A payload that TryGetDouble rejects becomes a #NUM! error in the cell
					// instead of a number.
					if (reader.TryGetDouble(6))
					{
						base.SetNumber(reader.GetRow(), reader.GetColumn(), reader.NumberValue, false);
						break;
					}
					base.SetError(reader.GetRow(), reader.GetColumn(), ValueError.Num);
					break;
				}
				case 4:
				{
					if (type != RecordReader.RecordType.Label)
						break;
					reader.Load(8);
					reader.ReadCellHeader(0);
					reader.Skip(6);
					reader.ReadString(ref reader.Text);
					// The text is added to the workbook's shared strings, and the cell keeps only
					// the index that Add returns.
					SetStringIndex(reader.GetRow(), reader.GetColumn(), workbook.GetSharedStrings().Add(ref reader.Text));
					// When exactly two bytes remain after the string, they are consumed here.
					if (reader.GetRemaining() != 2)
						break;
					reader.ReadUInt16();
					break;
				}
				case 5:
				{
					if (type != RecordReader.RecordType.BoolErr)
						break;
					reader.Load(8);
					reader.ReadCellHeader(0);
					// Byte 6 holds the value and byte 7 picks its kind: 0 means boolean (any
					// nonzero value is true); anything else makes byte 6 an error code.
					byte value = reader.GetByte(6);
					if (reader.GetByte(7) == 0)
					{
						SetBoolean(reader.GetRow(), reader.GetColumn(), value != 0);
						break;
					}
					base.SetError(reader.GetRow(), reader.GetColumn(), ToValueError((ErrorCode)value));
					break;
				}
				case 6:
				{
					if (type != RecordReader.RecordType.Formula && type != RecordReader.RecordType.Formula4)
						break;
					reader.Load(22);
					reader.ReadCellHeader(0);
					// The cached result is a number unless bytes 12 and 13 are both 255; in that
					// case byte 6 gives the kind and byte 8 the boolean or error value, and any
					// unknown kind is invalid.
					if (reader.PeekByte(12) != 255 || reader.PeekByte(13) != 255)
					{
						result.SetNumber(reader, 6);
					}
					else
					{
						switch (reader.PeekByte(6))
						{
							// Kinds 0 and 3 clear the pending text; a String record that follows
							// supplies text and sets the result again.
							case 0:
							case 3:
								result.ClearText();
								break;
							case 1:
								result.SetValue(reader.PeekByte(8) != 0);
								break;
							case 2:
								result.SetValue(ToValueError((ErrorCode)reader.PeekByte(8)));
								break;
							default:
								reader.ThrowInvalidRecord();
								break;
						}
					}
					reader.GetUInt16(14);
					// The formula length is at offset 20, and the body starts after the 22-byte
					// fixed part is consumed.
					int formulaLength = reader.GetUInt16(20);
					reader.Consume(22);
					// A 5-byte body whose first byte is 1 or 2 is not parsed as a formula; it
					// names an anchor cell through the UInt16 values at offsets 1 and 3.
					if (formulaLength != 5 || reader.PeekByte(0) != 1 && reader.PeekByte(0) != 2)
					{
						SetFormula(reader.GetRow(), reader.GetColumn(), formulaReader.ReadFormula(formulaLength, reader));
					}
					else
					{
						reader.Load(5);
						int anchorRow = reader.GetUInt16(1);
						int anchorColumn = reader.GetUInt16(3);
						// A cell that is not its own anchor just gets a shared reference to the
						// anchor's formula.
						if (anchorRow != reader.GetRow() || anchorColumn != reader.GetColumn())
						{
							SetFormula(reader.GetRow(), reader.GetColumn(), CreateSharedReference(anchorRow, anchorColumn));
						}
						else
						{
							// At the anchor cell, the next record (Array, Table or SharedFormula)
							// is pulled inside this case, and anything else is invalid; the outer
							// loop's MoveNext then moves past it.
							reader.MoveNext();
							bool isArray = reader.GetRecordType() == RecordReader.RecordType.Array;
							bool isTable = reader.GetRecordType() == RecordReader.RecordType.Table;
							if (!isArray && !isTable && reader.GetRecordType() != RecordReader.RecordType.SharedFormula)
							{
								reader.ThrowInvalidRecord();
							}
							Area formulaArea = default(Area);
							if (!isTable)
							{
								// Array and shared formula records open with a 6-byte area: rows
								// as UInt16, columns as single bytes.
								reader.Load(6);
								formulaArea.SetFirstRow(reader.GetUInt16(0));
								formulaArea.SetLastRow(reader.GetUInt16(2));
								formulaArea.SetFirstColumn(reader.GetByte(4));
								formulaArea.SetLastColumn(reader.GetByte(5));
								reader.Consume(6);
							}
							if (!formulaArea.IsValid())
							{
								reader.ThrowInvalidRecord();
							}
							if (isArray)
							{
								// An array record has a further 6-byte block, of which one word is
								// read but unused; a shared formula skips 2 bytes instead, and
								// both then read their own formula length.
								reader.Load(6);
								reader.GetUInt16(0);
								reader.Consume(6);
							}
							else if (!isTable)
							{
								reader.Skip(2);
							}
							if (isTable)
							{
								// The table area uses the same row/byte layout, and its anchor is
								// set to (-1, -1).
								reader.Load(16);
								int tableFirstRow = reader.GetUInt16(0);
								int tableLastRow = reader.GetUInt16(2);
								int tableFirstColumn = reader.GetByte(4);
								int tableLastColumn = reader.GetByte(5);
								formulaArea.Set(tableFirstRow, tableFirstColumn, tableLastRow, tableLastColumn);
								formulaArea.anchor.Set(-1, -1);
								if (!RangeValidator.IsValidArea(tableFirstRow, tableFirstColumn, tableLastRow, tableLastColumn))
								{
									reader.ThrowInvalidRecord();
								}
								int tableOptions = reader.GetUInt16(6);
								// Traced: options 0 gives row input false and column input true; 4
								// gives true and false; 8 or 12 gives both true.
								bool hasRowInput = (tableOptions & 12) != 0;
								bool hasColumnInput = !((tableOptions & 12) == 4);
								bool firstInputDeleted = (tableOptions & 16) != 0;
								bool secondInputDeleted = (tableOptions & 32) != 0;
								int firstInputRow = reader.GetUInt16(8);
								int firstInputColumn = reader.GetUInt16(10);
								int secondInputRow = reader.GetUInt16(12);
								int secondInputColumn = reader.GetUInt16(14);
								CellAddress firstInput;
								CellAddress secondInput;
								// An input column of 65535 stands for no input cell, so a default
								// address is used and that input is flagged deleted.
								if (firstInputColumn != 65535)
								{
									firstInput = new CellAddress(firstInputRow, firstInputColumn);
								}
								else
								{
									firstInput = default(CellAddress);
									firstInputDeleted = true;
								}
								if (secondInputColumn != 65535)
								{
									secondInput = new CellAddress(secondInputRow, secondInputColumn);
								}
								else
								{
									secondInput = default(CellAddress);
									secondInputDeleted = true;
								}
								// The table formula goes straight onto the current cell, so no
								// formula length is read for it.
								SetFormula(reader.GetRow(), reader.GetColumn(), formulaReader.CreateTable(this, reader.GetRow(), reader.GetColumn(), tableFirstRow, tableFirstColumn, tableLastRow, tableLastColumn, firstInput, secondInput, hasRowInput, hasColumnInput, firstInputDeleted, secondInputDeleted));
							}
							else
							{
								formulaLength = reader.ReadUInt16();
							}
							if (!isTable)
							{
								SheetModel.ObjectBinding binding;
								// An array formula is read together with its area; a shared
								// formula is read without one.
								if (isArray)
								{
									binding = formulaReader.ReadFormula(formulaLength, reader, formulaArea);
								}
								else
								{
									binding = formulaReader.ReadFormula(formulaLength, reader);
								}
								SetFormula(reader.GetRow(), reader.GetColumn(), binding);
							}
						}
					}
					// The cached result is attached only after the formula itself is set.
					SetFormulaResult(reader.GetRow(), reader.GetColumn(), result);
					break;
				}
				case 7:
				{
					if (type != RecordReader.RecordType.String)
						break;
					// No cell header is read here, so the target cell is the one from the reader's
					// last cell header, which the preceding Formula record set.
					reader.ReadString(ref result.text);
					result.CommitText();
					SetFormulaResult(reader.GetRow(), reader.GetColumn(), result);
					break;
				}
				case 8:
				{
					if (type != RecordReader.RecordType.Row)
						break;
					// The row index is at offset 0 and its last column at offset 4; both must be
					// valid or the record is rejected.
					reader.Load(16);
					int row = reader.GetUInt16(0);
					int lastColumn = reader.GetUInt16(4);
					if (!RangeValidator.IsValidRow(row) || !RangeValidator.IsValidColumn(lastColumn))
					{
						reader.ThrowInvalidRecord();
					}
					// Only the low 15 bits are the height: a raw 33056 gives 288.
					int height = reader.GetUInt16(6) & 32767;
					int options = reader.GetUInt16(12);
					int extra = reader.GetUInt16(14);
					// The low three option bits go into the flags as they are, and any nonzero
					// value marks the sheet as having a row outline.
					RowFlags flags = (RowFlags)(options & 7);
					if (flags != 0)
					{
						outline.SetHasRowOutline(true);
					}
					if ((options & 16) != 0)
						flags |= RowFlags.Collapsed;
					if ((options & 32) != 0)
						flags |= RowFlags.Hidden;
					if ((options & 64) != 0)
						flags |= RowFlags.CustomHeight;
					if ((extra & 4096) != 0)
						flags |= RowFlags.ThickTop;
					if ((extra & 8192) != 0)
						flags |= RowFlags.ThickBottom;
					// A zero height is replaced by the current default height, and the row is
					// marked hidden.
					if (height == 0)
					{
						height = rowHeights.GetDefault();
						flags |= RowFlags.Hidden;
					}
					rowFlags.SetValue(row, (int)flags);
					rowHeights.SetValue(row, height);
					// A row format is stored only when option bit 128 is set; the format index is
					// the low 12 bits of extra, and a default format is not stored.
					if ((options & 128) == 0)
						break;
					int xfIndex = extra & 4095;
					ElementBase format = reader.State.CellFormats.GetFormat(xfIndex);
					if (format.IsDefault())
						break;
					rowFormats.Set(row, format);
					break;
				}
				case 9:
				{
					if (type != RecordReader.RecordType.Bof)
						break;
					// Inside a sheet, a nested Bof is accepted only with version word 1536 and
					// chart kind; anything else is invalid.
					if (reader.ReadUInt16() != 1536)
					{
						reader.ThrowInvalidRecord();
					}
					RecordStream.BlockKind kind = (RecordStream.BlockKind)reader.ReadUInt16();
					if (kind == RecordStream.BlockKind.Chart)
					{
						// When objects are being read and ReadEmbeddedChart takes the chart,
						// nothing more is needed; otherwise the chart's records are skipped up to
						// its Eof, and reaching another Bof first is invalid.
						if (calculationJob.ReadObjects && GetShapes().ReadEmbeddedChart(reader))
							break;
						RecordReader.RecordType nestedType;
						do
						{
							reader.MoveNext();
							nestedType = reader.GetRecordType();
						}
						while (nestedType != RecordReader.RecordType.Eof && nestedType != RecordReader.RecordType.Bof);
						if (nestedType == RecordReader.RecordType.Bof)
						{
							reader.ThrowInvalidRecord();
						}
						break;
					}
					reader.ThrowInvalidRecord();
					reading = false;
					break;
				}
				case 10:
				{
					if (type != RecordReader.RecordType.Eof)
						break;
					// At Eof, shapes collected from MsoDrawingSelection records become the
					// window's selection, then CompleteSheet runs and the loop stops.
					windowInfo.SetSelectedShapes(selectedShapes);
					CompleteSheet();
					reading = false;
					break;
				}
				case 12:
				{
					if (type != RecordReader.RecordType.CalcCount)
						break;
					// The iteration count is always read, but it is stored only when settings
					// exist.
					ushort iterations = reader.ReadUInt16();
					if (settings == null)
						break;
					settings.SetMaxIterations(iterations);
					break;
				}
				case 13:
				{
					if (type != RecordReader.RecordType.CalcMode)
						break;
					// The mode is checked even when settings is null, so an out-of-range value
					// always rejects the record.
					Calculation mode = (Calculation)(short)reader.ReadUInt16();
					if (!RangeValidator.IsValid(mode))
					{
						reader.ThrowInvalidRecord();
					}
					if (settings == null)
						break;
					settings.calculationMode = mode;
					calculationJob.UpdateRequiresLock();
					break;
				}
				case 15:
				{
					if (type != RecordReader.RecordType.RefMode)
						break;
					ReferenceStyle style = (ReferenceStyle)reader.ReadInt16();
					if (!RangeValidator.IsValid(style))
					{
						reader.ThrowInvalidRecord();
					}
					if (settings == null)
						break;
					settings.referenceStyle = style;
					break;
				}
				case 16:
				{
					if (type != RecordReader.RecordType.Delta)
						break;
					if (settings == null)
						break;
					// Delta differs from the other calculation records: it reads a double only
					// when settings exist, writes the value to the job's MaxChange rather than to
					// settings, and leaves MaxChange as it was if the read fails.
					if (!reader.TryReadDouble())
						break;
					calculationJob.MaxChange = reader.NumberValue;
					break;
				}
				case 17:
				{
					if (type != RecordReader.RecordType.Iteration)
						break;
					bool iterate = reader.ReadBoolean();
					if (settings == null)
						break;
					settings.iteration = iterate;
					break;
				}
				case 18:
				{
					if (type != RecordReader.RecordType.Protect)
						break;
					isProtected = reader.ReadBoolean();
					break;
				}
				case 19:
				{
					if (type != RecordReader.RecordType.Password)
						break;
					ushort passwordHash = reader.ReadUInt16();
					// A zero hash is not stored, so the sheet gets no password hash.
					if (passwordHash == 0)
						break;
					GetProtection().SetPasswordHash(passwordHash);
					break;
				}
				case 20:
				{
					if (type != RecordReader.RecordType.Header)
						break;
					GetPageSetup().ReadHeader(reader);
					break;
				}
				case 21:
				{
					if (type != RecordReader.RecordType.Footer)
						break;
					GetPageSetup().ReadFooter(reader);
					break;
				}
				case 26:
				{
					if (type != RecordReader.RecordType.VerticalPageBreaks)
						break;
					verticalPageBreaks.Read(reader);
					break;
				}
				case 27:
				{
					if (type != RecordReader.RecordType.HorizontalPageBreaks)
						break;
					horizontalPageBreaks.Read(reader);
					break;
				}
				case 28:
				{
					if (type != RecordReader.RecordType.Note)
						break;
					// Note, Obj, Txo and the drawing records are parsed only when the job's
					// ReadObjects is set.
					if (!calculationJob.ReadObjects)
						break;
					GetShapes().ReadNote(reader);
					break;
				}
				case 29:
				{
					if (type != RecordReader.RecordType.Selection)
						break;
					WindowInfo selectionWindow = windowInfo;
					// The record holds the pane, the active row and column, the active area index
					// and the area count, followed by the areas (rows as UInt16, columns as
					// bytes).
					WindowInfo.PaneType pane = (WindowInfo.PaneType)reader.ReadByte();
					int activeRow = reader.ReadUInt16();
					int activeColumn = reader.ReadUInt16();
					ushort activeIndex = reader.ReadUInt16();
					ushort areaCount = reader.ReadUInt16();
					// Because activeIndex must be below areaCount, a record with zero areas is
					// always rejected.
					if (!WindowInfo.IsValidPane(pane) || !RangeValidator.IsValidCell(activeRow, activeColumn) || activeIndex >= areaCount)
					{
						reader.ThrowInvalidRecord();
					}
					int firstRow = reader.ReadUInt16();
					int lastRow = reader.ReadUInt16();
					int firstColumn = reader.ReadByte();
					int lastColumn = reader.ReadByte();
					RangeCore activeCell;
					RangeCore selection;
					// A single one-cell area uses one range for both the selection and the active
					// cell.
					if (areaCount == 1 && firstRow == lastRow && firstColumn == lastColumn)
					{
						selection = activeCell = new RangeCore(this, firstRow, firstColumn);
					}
					else
					{
						Area[] areas = new Area[areaCount];
						int areaIndex = 0;
						while (true)
						{
							// Whole-column and whole-row areas are widened to the full sheet: rows
							// 0..65535 become 0..1048575, and columns 0..255 become 0..16383.
							if (firstRow == 0)
							{
								if (lastRow == 16383 || lastRow == 65535)
								{
									lastRow = 1048575;
								}
							}
							if (firstColumn == 0 && lastColumn == 255)
							{
								lastColumn = 16383;
							}
							if (!RangeValidator.IsValidArea(firstRow, firstColumn, lastRow, lastColumn))
							{
								reader.ThrowInvalidRecord();
							}
							// areas is an array of structs, so Set fills each element in place.
							areas[areaIndex].Set(firstRow, firstColumn, lastRow, lastColumn);
							if (++areaIndex == areaCount)
							{
								break;
							}
							firstRow = reader.ReadUInt16();
							lastRow = reader.ReadUInt16();
							firstColumn = reader.ReadByte();
							lastColumn = reader.ReadByte();
						}
						selection = areaCount == 1 ? new RangeCore(this, areas[0]) : new RangeCore.MultiAreaRange(this, areas);
						// An active cell that lies outside the selection is moved to the top-left
						// of the first area.
						if (!selection.Contains(activeRow, activeColumn))
						{
							activeRow = selection.Areas[0].Row;
							activeColumn = selection.Areas[0].Column;
						}
						activeCell = new RangeCore(this, activeRow, activeColumn);
					}
					selectionWindow.GetPane(pane).SetSelection(activeCell, activeIndex, selection, false);
					break;
				}
				case 33:
				{
					if (type != RecordReader.RecordType.Array)
						break;
					// An Array record on its own is invalid, since the Formula case consumes every
					// valid one.
					reader.ThrowInvalidRecord();
					break;
				}
				case 37:
				{
					if (type != RecordReader.RecordType.DefaultRowHeight)
						break;
					ushort options = reader.ReadUInt16();
					int height = reader.ReadUInt16();
					RowFlags flags = 0;
					if ((options & 1) != 0)
						flags = RowFlags.CustomHeight;
					if ((options & 2) != 0)
						flags |= RowFlags.Hidden;
					if ((options & 4) != 0)
						flags |= RowFlags.ThickTop;
					if ((options & 8) != 0)
						flags |= RowFlags.ThickBottom;
					// A zero default height is replaced by 255, and the default row flags gain
					// Hidden.
					if (height == 0)
					{
						height = 255;
						flags |= RowFlags.Hidden;
					}
					rowFlags.SetDefault((int)flags);
					rowHeights.SetDefault(height);
					break;
				}
				case 38:
				{
					// The margin records read a double directly into the matching page setup field
					// through a ref.
					if (type != RecordReader.RecordType.LeftMargin)
						break;
					((RecordStream)reader).ReadDouble(ref GetPageSetup().leftMargin);
					break;
				}
				case 39:
				{
					if (type != RecordReader.RecordType.RightMargin)
						break;
					((RecordStream)reader).ReadDouble(ref GetPageSetup().rightMargin);
					break;
				}
				case 40:
				{
					if (type != RecordReader.RecordType.TopMargin)
						break;
					((RecordStream)reader).ReadDouble(ref GetPageSetup().topMargin);
					break;
				}
				case 41:
				{
					if (type != RecordReader.RecordType.BottomMargin)
						break;
					((RecordStream)reader).ReadDouble(ref GetPageSetup().bottomMargin);
					break;
				}
				case 42:
				{
					if (type != RecordReader.RecordType.PrintHeaders)
						break;
					GetPageSetup().printHeadings = reader.ReadBoolean();
					break;
				}
				case 43:
				{
					if (type != RecordReader.RecordType.PrintGridlines)
						break;
					GetPageSetup().printGridlines = reader.ReadBoolean();
					break;
				}
				case 60:
				{
					if (type != RecordReader.RecordType.Continue)
						break;
					// After MsoDrawing, Obj, Txo or Eof, a Continue carries more drawing data
					// (used only when objects are read); after PrinterSettings it goes to the page
					// setup; after anything else it is ignored.
					if (lastType == RecordReader.RecordType.MsoDrawing || lastType == RecordReader.RecordType.Obj || lastType == RecordReader.RecordType.Txo || lastType == RecordReader.RecordType.Eof)
					{
						if (!calculationJob.ReadObjects)
							break;
						Drawing2.ShapeImpl.ShapeTable.ShapeSerializer.Read(GetShapes(), reader.GetData());
						break;
					}
					if (lastType != RecordReader.RecordType.PrinterSettings)
						break;
					GetPageSetup().ReadPrinterSettingsContinue(reader);
					break;
				}
				case 62:
				{
					if (type != RecordReader.RecordType.Window2)
						break;
					WindowInfo info = windowInfo;
					// The window flags are stored with the bits cleared that the 63999 mask leaves
					// out; they are followed by top row, left column and gridline color, a skipped
					// word, then page-break zoom and normal zoom.
					WindowInfo.WindowFlags windowFlags = (WindowInfo.WindowFlags)reader.ReadUInt16();
					info.flags = windowFlags & (WindowInfo.WindowFlags)63999;
					info.SetTopRow(reader.ReadUInt16());
					info.SetLeftColumn(reader.ReadUInt16());
					info.SetGridlineColor(reader.ReadInt16());
					reader.Skip(2);
					info.pageBreakZoom = reader.ReadUInt16();
					info.zoom = reader.ReadUInt16();
					break;
				}
				case 65:
				{
					if (type != RecordReader.RecordType.Pane)
						break;
					// The Pane record gives the split positions, the top row, the left column as a
					// single byte, one skipped byte, and the active pane, which must be valid.
					windowInfo.split.horizontalPosition = reader.ReadUInt16();
					windowInfo.split.verticalPosition = reader.ReadUInt16();
					windowInfo.split.SetTopRow(reader.ReadUInt16());
					windowInfo.split.SetLeftColumn(reader.ReadByte());
					reader.Skip(1);
					WindowInfo.PaneType activePane = (WindowInfo.PaneType)reader.ReadUInt16();
					if (!WindowInfo.IsValidPane(activePane))
					{
						reader.ThrowInvalidRecord();
					}
					windowInfo.SetActivePane(activePane);
					break;
				}
				case 77:
				{
					if (type != RecordReader.RecordType.PrinterSettings)
						break;
					GetPageSetup().ReadPrinterSettings(reader);
					break;
				}
				case 85:
				{
					if (type != RecordReader.RecordType.DefColWidth)
						break;
					// A zero width is ignored; otherwise the stored default is width * 256 + 365,
					// so 8 gives 2413, and the default counts as custom.
					int width = reader.ReadUInt16();
					if (width == 0)
						break;
					columnWidths.SetDefault(width * 256 + 365);
					customDefaultWidth = true;
					break;
				}
				case 93:
				{
					if (type != RecordReader.RecordType.Obj)
						break;
					// A record of more than six bytes whose first three words are 21, 18 and 15
					// marks the sheet as a dialog sheet; this check runs even when objects are not
					// read.
					if (reader.GetRemaining() > 6 && reader.GetUInt16(0) == 21 && reader.GetUInt16(2) == 18 && reader.GetUInt16(4) == 15)
					{
						isDialogSheet = true;
					}
					if (!calculationJob.ReadObjects)
						break;
					GetShapes().ReadObject(reader);
					break;
				}
				case 95:
				{
					if (type != RecordReader.RecordType.SaveRecalc)
						break;
					bool calculateBeforeSave = reader.ReadBoolean();
					if (settings == null)
						break;
					settings.calculateBeforeSave = calculateBeforeSave;
					break;
				}
				case 98:
				{
					if (type != RecordReader.RecordType.SheetExt)
						break;
					ReadSheetExtension(reader);
					break;
				}
				case 125:
				{
					if (type != RecordReader.RecordType.ColInfo)
						break;
					// The columns are at offsets 0 and 2, the width at 4 and the options at 8, and
					// SetOffset(6) places the format index where ReadXfIndex reads it.
					reader.Load(10);
					int firstColumn = reader.GetUInt16(0);
					int lastColumn = reader.GetUInt16(2);
					int width = reader.GetUInt16(4);
					reader.SetOffset(6);
					int options = reader.GetUInt16(8);
					// Columns skipped between ColInfo records get the default style: if the last
					// record ended at column 3 (nextColumn 4) and this one starts at 7, columns 4
					// to 6 are reset.
					if (firstColumn > nextColumn)
					{
						columnStyles.SetRange(nextColumn, firstColumn - 1, columnStyles.GetDefault());
					}
					// A last column of 256 sets the sheet's default column style and extends the
					// range to 16383; the gap fill above has already used the old default.
					if (lastColumn == 256)
					{
						columnStyles.SetDefault(reader.ReadXfIndex());
						lastColumn = 16383;
					}
					if (!RangeValidator.IsValidColumnRange(firstColumn, lastColumn))
					{
						reader.ThrowInvalidRecord();
					}
					// Option bits 8 to 10 go into the flags, and any nonzero value marks the sheet
					// as having a column outline.
					ColumnFlags flags = (ColumnFlags)(options >> 8 & 7);
					if (flags != 0)
					{
						outline.SetHasColumnOutline(true);
					}
					if ((options & 1) != 0)
						flags |= ColumnFlags.Hidden;
					if ((options & 2) != 0)
						flags |= ColumnFlags.CustomWidth;
					if ((options & 4) != 0)
						flags |= ColumnFlags.BestFit;
					if ((options & 8) != 0)
						flags |= ColumnFlags.Phonetic;
					if ((options & 4096) != 0)
						flags |= ColumnFlags.Collapsed;
					// A last column of 255 is widened to 16383 only after the range check.
					if (lastColumn == 255)
					{
						lastColumn = 16383;
					}
					columnStyles.SetRange(firstColumn, lastColumn, reader.ReadXfIndex());
					// A zero width leaves the stored widths unchanged and hides the columns
					// instead.
					if (width != 0)
					{
						columnWidths.SetRange(firstColumn, lastColumn, width);
					}
					else
					{
						flags |= ColumnFlags.Hidden;
					}
					columnFlags.SetRange(firstColumn, lastColumn, (int)flags);
					nextColumn = lastColumn + 1;
					break;
				}
				case 126:
				{
					// DecodeRk returns 0 when it decodes a number; any other result stores #NUM!.
					if (type == RecordReader.RecordType.Rk)
					{
						reader.Load(10);
						reader.ReadCellHeader(0);
						if (reader.DecodeRk(6) == 0)
						{
							base.SetNumber(reader.GetRow(), reader.GetColumn(), reader.NumberValue, false);
							break;
						}
						base.SetError(reader.GetRow(), reader.GetColumn(), ValueError.Num);
						break;
					}
					if (type != RecordReader.RecordType.AutoFilter12)
						break;
					// AutoFilter12 and AutoFilter records apply only after an AutoFilterInfo
					// record has created the filter state.
					if (autoFilter == null)
						break;
					autoFilter.ReadAutoFilter12(reader);
					break;
				}
				case 128:
				{
					if (type != RecordReader.RecordType.Guts)
						break;
					outline.ReadGutters(reader);
					break;
				}
				case 129:
				{
					if (type != RecordReader.RecordType.WsBool)
						break;
					// Each option bit sets one sheet, outline or page setup field.
					ushort options = reader.ReadUInt16();
					showPageBreaks = (options & 1) != 0;
					alternateExpressionEvaluation = (options & 16384) != 0;
					alternateFormulaEntry = (options & 32768) != 0;
					outline.autoStyles = (options & 32) != 0;
					outline.summaryBelow = (options & 64) != 0;
					outline.summaryRight = (options & 128) != 0;
					GetPageSetup().fitToPage = (options & 256) != 0;
					// Outline symbols are shown only when the bits under mask 1536 equal 1024
					// exactly: 1024 gives true, and 512 or 1536 give false.
					windowInfo.SetShowOutlineSymbols((options & 1536) == 1024);
					break;
				}
				case 130:
				{
					if (type != RecordReader.RecordType.GridSet)
						break;
					GetPageSetup().gridlinesSet = reader.ReadBoolean();
					break;
				}
				case 131:
				{
					if (type != RecordReader.RecordType.HCenter)
						break;
					GetPageSetup().centerHorizontally = reader.ReadBoolean();
					break;
				}
				case 132:
				{
					if (type != RecordReader.RecordType.VCenter)
						break;
					GetPageSetup().centerVertically = reader.ReadBoolean();
					break;
				}
				case 153:
				{
					if (type != RecordReader.RecordType.StandardWidth)
						break;
					ushort standardWidth = reader.ReadUInt16();
					// A nonzero standard width is stored as it is and counts as custom; zero
					// instead ORs 8 into the default column flags.
					if (standardWidth != 0)
					{
						columnWidths.SetDefault(standardWidth);
						customDefaultWidth = true;
						break;
					}
					columnFlags.SetDefault(columnFlags.GetDefault() | 8);
					break;
				}
				case 155:
				{
					if (type != RecordReader.RecordType.FilterMode)
						break;
					filterMode = true;
					break;
				}
				case 157:
				{
					if (type != RecordReader.RecordType.AutoFilterInfo)
						break;
					int columnCount = reader.ReadUInt16();
					Area filterArea;
					SheetModel.AdjOwner filterName;
					// The filter state is created only when a filter range exists and its column
					// count matches the record; otherwise filter mode is cleared and any filter
					// name found is deleted.
					if (TryGetFilterRange(out filterName, out filterArea) && filterArea.GetColumnCount() == columnCount)
					{
						autoFilter = new AutoFilterState(this, filterArea);
						break;
					}
					filterMode = false;
					if (filterName == null)
						break;
					filterName.Delete();
					break;
				}
				case 158:
				{
					if (type != RecordReader.RecordType.AutoFilter)
						break;
					if (autoFilter == null)
						break;
					autoFilter.ReadAutoFilter(reader);
					break;
				}
				case 160:
				{
					if (type != RecordReader.RecordType.Scl)
						break;
					int numerator = reader.ReadUInt16();
					int denominator = reader.ReadUInt16();
					// Integer arithmetic: 3/4 gives a zoom of 75, and a zero denominator raises
					// DivideByZeroException.
					windowInfo.zoom = (ushort)(numerator * 100 / denominator);
					break;
				}
				case 161:
				{
					if (type != RecordReader.RecordType.Setup)
						break;
					GetPageSetup().ReadSetup(reader);
					break;
				}
				case 170:
				{
					if (type != RecordReader.RecordType.UserSViewBegin)
						break;
					// Every record up to UserSViewEnd is passed over without being read.
					do
					{
						reader.MoveNext();
					}
					while (reader.GetRecordType() != RecordReader.RecordType.UserSViewEnd);
					break;
				}
				case 176:
				{
					if (type != RecordReader.RecordType.CondFmt)
						break;
					conditionalFormats.Read(reader);
					break;
				}
				case 178:
				{
					if (type != RecordReader.RecordType.DataValidations)
						break;
					dataValidations.ReadHeader(reader);
					break;
				}
				case 182:
				{
					if (type != RecordReader.RecordType.Txo)
						break;
					if (!calculationJob.ReadObjects)
						break;
					GetShapes().ReadTextObject(reader);
					break;
				}
				case 184:
				{
					if (type != RecordReader.RecordType.Hyperlink)
						break;
					// hyperlinkRead holds the result of Read for the latest Hyperlink record, and
					// it gates the tooltip that follows.
					hyperlinkRead = hyperlinks.Read(reader);
					break;
				}
				case 186:
				{
					if (type == RecordReader.RecordType.CodeName)
					{
						// The code name is read only when the job's ReadVBA is set.
						if (calculationJob.ReadVBA)
						{
							reader.ReadString(ref codeName);
						}
					}
					break;
				}
				case 189:
				{
					if (type != RecordReader.RecordType.MulRk)
						break;
					reader.Load(4);
					int row = reader.GetUInt16(0);
					int column = reader.GetUInt16(2);
					// Each entry is 6 bytes (a format index, then an RK value), and integer
					// division drops the remainder: 24 remaining bytes give (24-4)/6 = 3 cells.
					int lastColumn = column + (reader.GetRemaining() - 4) / 6 - 1;
					if (!RangeValidator.IsValidRow(row) || !RangeValidator.IsValidColumnRange(column, lastColumn))
					{
						reader.ThrowInvalidRecord();
					}
					// offset moves 6 bytes per cell, so each cell's format and value are read at
					// fixed positions rather than one after another.
					int offset = 4;
					while (column <= lastColumn)
					{
						reader.SetOffset(offset);
						SetFormatIndex(row, column, reader.ReadXfIndex());
						if (reader.DecodeRk(offset + 2) == 0)
						{
							base.SetNumber(row, column, reader.NumberValue, false);
						}
						else
						{
							base.SetError(row, column, ValueError.Num);
						}
						column++;
						offset += 6;
					}
					break;
				}
				case 190:
				{
					if (type == RecordReader.RecordType.MulBlank)
					{
						reader.Load(4);
						int row = reader.GetUInt16(0);
						int column = reader.PeekByte(2);
						// The first column is a single byte and each entry is a 2-byte format
						// index: 12 remaining bytes give column + (8 >> 1) - 2 = column + 2, which
						// is three cells.
						int lastColumn = column + (reader.GetRemaining() - 4 >> 1) - 2;
						if (!RangeValidator.IsValidRow(row) || !RangeValidator.IsValidColumnRange(column, lastColumn))
						{
							reader.ThrowInvalidRecord();
						}
						int offset = 4;
						while (column <= lastColumn)
						{
							reader.SetOffset(offset);
							SetFormatIndex(row, column, reader.ReadXfIndex());
							column++;
							offset += 2;
						}
						break;
					}
					if (type != RecordReader.RecordType.DataValidation)
						break;
					dataValidations.ReadValidation(reader);
					break;
				}
				case 214:
				{
					if (type != RecordReader.RecordType.RString)
						break;
					reader.Load(8);
					reader.ReadCellHeader(0);
					reader.Skip(6);
					reader.ReadString(ref reader.Text);
					CharBuffer text = new CharBuffer(ref reader.Text);
					// The formatting runs follow the string and are read against its length; the
					// text and runs are stored together as one shared string.
					int runCount = reader.ReadUInt16();
					CharBuffer.FormatRun[] runs = reader.ReadFormatRuns(ref runCount, text.GetLength());
					int stringIndex = workbook.GetSharedStrings().Add(ref text, runs);
					SetStringIndex(reader.GetRow(), reader.GetColumn(), stringIndex);
					break;
				}
				case 229:
				{
					if (type != RecordReader.RecordType.MergeCells)
						break;
					// New merges are appended after the ones already stored, and capacity is
					// reserved for the record's full count first.
					int mergeIndex = mergedCells.GetCount();
					int mergeEnd = mergeIndex + reader.ReadUInt16();
					mergedCells.EnsureCapacity(mergeEnd);
					Area merge = default(Area);
					for (; mergeIndex < mergeEnd; mergeIndex++)
					{
						merge.SetFirstRow(reader.ReadUInt16());
						merge.SetLastRow(reader.ReadUInt16());
						merge.SetFirstColumn(reader.ReadUInt16());
						merge.SetLastColumn(reader.ReadUInt16());
						if (!merge.IsValid())
						{
							reader.ThrowInvalidRecord();
						}
						if (mergeIndex != 0 && previousMerge.OverlapCount(merge) > 0)
						{
							mergesOverlap = true;
						}
						mergedCells.Add(merge);
						previousMerge = merge;
					}
					break;
				}
				case 236:
				{
					if (type != RecordReader.RecordType.MsoDrawing)
						break;
					if (!calculationJob.ReadObjects)
						break;
					Drawing2.ShapeImpl.ShapeTable.ShapeSerializer.Read(GetShapes(), reader.GetData());
					break;
				}
				case 237:
				{
					if (type != RecordReader.RecordType.MsoDrawingSelection)
						break;
					if (!calculationJob.ReadObjects)
						break;
					// Only the shape count and the IDs are used; the 8-byte blocks on either side
					// of the count are skipped.
					reader.Skip(8);
					int shapeCount = reader.ReadInt32();
					reader.Skip(8);
					Drawing2.ShapeImpl.ShapeTable shapes = GetShapes();
					for (int shapeIndex = 0; shapeIndex < shapeCount; shapeIndex++)
					{
						int shapeId = reader.ReadInt32();
						// IDs that match no shape are ignored, and the list is created only on the
						// first match, so it stays null if none match.
						Drawing2.ShapeImpl shape = shapes.FindShape(shapeId);
						if (shape != null)
						{
							if (selectedShapes == null)
							{
								selectedShapes = new List<Drawing2.ShapeImpl>();
							}
							selectedShapes.Add(shape);
						}
					}
					break;
				}
				case 253:
				{
					if (type != RecordReader.RecordType.LabelSst)
						break;
					reader.Load(10);
					reader.ReadCellHeader(0);
					// The shared-string index at offset 6 is mapped through MapStringIndex and
					// written directly into the cell's column chunk.
					uint sharedIndex = reader.GetUInt32(6);
					GetColumnChunks(reader.GetColumn())[reader.GetColumn()].SetString(reader.GetRow(), reader.MapStringIndex((int)sharedIndex), true);
					break;
				}
				default:
					break;
			}
		}
		if (mergesOverlap)
		{
			// Normalize runs only when some merge overlapped the merge read just before it.
			mergedCells.Normalize();
		}
		FinishRead();
		if (settings != null)
		{
			// The settings collected during the loop are installed on the job after FinishRead.
			calculationJob.SetCalculationSettings(settings);
		}
		// An object data buffer whose length is exactly 8224 is released.
		if (objectData != null && objectData.buffer != null && objectData.buffer.Length == 8224)
		{
			objectData.buffer = null;
		}
		// When there is no split in either direction, the 65527 mask clears only the flag bit with
		// value 8.
		if ((windowInfo.split.horizontalPosition | windowInfo.split.verticalPosition) == 0)
		{
			windowInfo.flags &= (WindowInfo.WindowFlags)65527;
		}
		// Each column-width run that differs from the default width updates its columns' flags
		// with mask 65503 (every 16-bit flag except 32) and value 32.
		for (int runIndex = 0; runIndex < columnWidths.GetRunCount(); runIndex++)
		{
			RunTable.Run run = columnWidths.GetRuns()[runIndex];
			if (run.GetValue() != columnWidths.GetDefault())
			{
				columnFlags.Update(run.GetFirst(), run.GetLast(), 65503, 32);
			}
		}
		isReading = false;
	}
}
