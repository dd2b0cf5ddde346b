/*
 * Reads a worksheet's binary record stream into the sheet: cell values and formulas, row and
 * column formats, window and pane state, print setup, calculation options, protection, filters,
 * merges and drawing objects. ReadRecords pulls one record at a time and switches on the low byte
 * of the record type, then checks the full type inside each case, so record kinds that share a low
 * byte are told apart there. Some state carries from one record to the next. This includes the
 * cached result of the last Formula record (a later String record may complete it), the last
 * non-Continue record type (it decides how a Continue record is used), whether a hyperlink was
 * just read (it gates its tooltip), the next column without a format, and the order of merges. The
 * loop stops at the sheet's Eof record. Merges are then sorted if they arrived out of order,
 * loading is finished, calculation settings are applied, and window and column flags are tidied.
 */
using RecordType = ChartBinaryReader.RecordType;

internal partial class Worksheet : BaseSheet, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, IWorksheetHost, SpreadsheetGear.ITab, IEquatable<Worksheet>
{
	internal void ReadRecords(ChartBinaryReader reader)
	{
		// These two persist across MergeCells records, so merges that arrive out of order are
		// detected even when they are split over several records, and the sort at the end runs
		// only when needed.
		CellRange2 previousMerge = default(CellRange2);
		bool mergesNeedSort = false;
		// isLoading stays true for the whole record loop and is cleared only at the very end,
		// after the post-load cleanup.
		isLoading = true;
		// Every column, 0 through 16383, starts with the default cell format; ColInfo records
		// later overwrite ranges of it.
		columnXfs.Initialize(WorkbookContext.GetDefaultXf(), WorkbookContext.GetDefaultStyle(), 16383);
		GetPageSetup().BeginLoad();
		// calcSettings is non-null only when this sheet's calculation records should take effect.
		// That is either a new object registered now, or the current global one when the
		// calculation source is 0. While it is null, CalcCount, CalcMode, RefMode, Delta,
		// Iteration and SaveRecalc are still read but their values are dropped.
		FeatureFlags.CalculationSettings calcSettings = null;
		if (Globals.ShouldReadCalculation())
		{
			Globals.SetCalculationSettings(calcSettings = new FeatureFlags.CalculationSettings());
		}
		else if (Globals.GetCalculationSource() == 0)
		{
			calcSettings = Globals.GetCalculationSettings();
		}
		// Tracks whether the most recent HLink record was accepted; an HLinkTooltip record is
		// attached only when it was.
		bool hyperlinkRead = false;
		WorkbookContext.GetDefaultXf();
		FormulaCompiler compiler = GetFormulaCompiler();
		// The reader is attached to the formula compiler only when it carries a formula context.
		if (((FunctionCallContext)reader).HasFormulaContext)
		{
			compiler.AttachReader(reader);
		}
		// Holds the cached result of the current Formula record. When that result is text, a
		// following String record fills it in and stores it again for the same cell.
		BondFunctions.CellValue2 cellValue = new BondFunctions.CellValue2(false);
		reader.SetSheet(this);
		// Remembers the type of the last record that was not a Continue, so a Continue record can
		// be routed to the record it extends.
		RecordType previousType = reader.GetRecordType();
		// Filled by the MsoDrawingSelection record and handed to the window only at Eof, once all
		// shapes exist.
		System.Collections.Generic.List<ShapeLibrary.ShapeImpl> selectedShapes = null;
		// The first column not yet covered by a ColInfo record; any gap before the next ColInfo is
		// reset to the default format.
		int nextColumn = 0;
		bool done = false;
		while (!done)
		{
			// Continue records leave previousType alone, so a chain of several Continues still
			// points back at the original record.
			if (reader.GetRecordType() != RecordType.Continue)
				previousType = reader.GetRecordType();
			reader.ReadNextRecord();
			// Only the low byte is switched on, and each case then compares the full type. A
			// record whose full type matches no check falls through to continue and is skipped.
			switch ((int)reader.GetRecordType() & 255)
			{
				case 0:
					{
						if (reader.GetRecordType() == RecordType.HLinkTooltip)
						{
							if (!hyperlinkRead)
								continue;
							hyperlinks.ReadTooltip(reader);
							continue;
						}
						if (reader.GetRecordType() != RecordType.Dimensions)
							continue;
						// Dimensions layout: the last row is a 32-bit value at offset 4, a 16-bit
						// value at 8 is read and ignored, and the last column is at 10.
						int lastRow = reader.ReadInt32At(4);
						reader.ReadInt16At(8);
						int lastColumn = reader.ReadInt16At(10);
						dimensionLastRow = lastRow;
						dimensionLastColumn = lastColumn;
						continue;
					}
				case 1:
					if (reader.GetRecordType() != RecordType.Blank)
						continue;
					// A Blank record only carries a position, so nothing is stored for the cell
					// here.
					reader.RequireLength(6);
					reader.ReadRowAndColumn(0);
					continue;
				case 3:
					if (reader.GetRecordType() != RecordType.Number)
						continue;
					reader.RequireLength(14);
					reader.ReadRowAndColumn(0);
					// If the 8-byte double at offset 6 cannot be taken as a valid number, the cell
					// gets a #NUM! error instead.
					if (reader.TryReadDoubleAt(6))
					{
						base.SetCellNumber(reader.Row(), reader.Column(), reader.DoubleValue, false);
						continue;
					}
					base.SetCellError(reader.Row(), reader.Column(), SpreadsheetGear.ValueError.Num);
					continue;
				case 4:
					if (reader.GetRecordType() != RecordType.Label)
						continue;
					reader.RequireLength(8);
					reader.ReadRowAndColumn(0);
					// The string starts after the 6-byte row, column and format header. If exactly
					// 2 bytes remain after it, they are consumed as a trailing 16-bit value.
					reader.Skip(6);
					reader.ReadString(ref reader.StringBuffer);
					SetStringIndex(reader.Row(), reader.Column(), WorkbookContext.GetStringTable().Add(ref reader.StringBuffer));
					if (reader.Length() != 2)
						continue;
					reader.ReadUInt16();
					continue;
				case 5:
					{
						if (reader.GetRecordType() != RecordType.BoolErr)
							continue;
						reader.RequireLength(8);
						reader.ReadRowAndColumn(0);
						// Byte 6 holds the value and byte 7 says which kind it is. Flag 0 means
						// boolean (for example value 1 with flag 0 gives TRUE); any other flag
						// makes byte 6 an error code.
						byte value = reader.ReadByteAt(6);
						if (reader.ReadByteAt(7) == 0)
						{
							SetBoolValue(reader.Row(), reader.Column(), value != 0);
							continue;
						}
						base.SetCellError(reader.Row(), reader.Column(), ToValueError((BiffErrorCode)(int)value));
						continue;
					}
				case 6:
					{
						if (reader.GetRecordType() != RecordType.Formula && reader.GetRecordType() != RecordType.Formula4)
							continue;
						reader.RequireLength(22);
						reader.ReadRowAndColumn(0);
						// The cached result at offset 6 is a plain double unless bytes 12 and 13
						// are both 255. In that case byte 6 gives the kind: 0 and 3 clear the
						// value, 1 is a boolean in byte 8, 2 is an error code in byte 8, and any
						// other kind is invalid.
						if (reader.GetByte(12) != 255 || reader.GetByte(13) != 255)
						{
							cellValue.ReadNumber(reader, 6);
						}
						else
						{
							switch (reader.GetByte(6))
							{
								case 0:
								case 3:
									cellValue.Clear();
									break;
								case 1:
									cellValue.SetBoolean(reader.GetByte(8) != 0);
									break;
								case 2:
									cellValue.SetError(ToValueError((BiffErrorCode)(int)reader.GetByte(8)));
									break;
								default:
									reader.ThrowInvalid();
									break;
							}
						}
						// Flags at offset 14 are read and discarded and the token length is at 20.
						// AdvanceBase(22) makes later offsets relative to the start of the formula
						// tokens.
						reader.ReadUInt16At(14);
						int formulaLength = reader.ReadUInt16At(20);
						reader.AdvanceBase(22);
						// A 5-byte formula whose first byte is 1 or 2 only names a master cell,
						// with its row at offset 1 and column at 3. Any other formula is compiled
						// directly from its tokens.
						if (formulaLength != 5 || reader.GetByte(0) != 1 && reader.GetByte(0) != 2)
						{
							SetFormula(reader.Row(), reader.Column(), compiler.ReadFormula(formulaLength, reader));
						}
						else
						{
							reader.RequireLength(5);
							int masterRow = reader.ReadUInt16At(1);
							int masterColumn = reader.ReadUInt16At(3);
							// When the master is another cell, its formula is reused through
							// GetSharedFormula, so that master must already have been loaded.
							if (masterRow != reader.Row() || masterColumn != reader.Column())
							{
								SetFormula(reader.Row(), reader.Column(), GetSharedFormula(masterRow, masterColumn));
							}
							else
							{
								// When the cell is its own master, the real formula is in the very
								// next record, which must be Array, Table or SharedFormula; any
								// other type is invalid.
								reader.ReadNextRecord();
								bool isArray = reader.GetRecordType() == RecordType.Array;
								bool isTable = reader.GetRecordType() == RecordType.Table;
								if (!isArray && !isTable && reader.GetRecordType() != RecordType.SharedFormula)
								{
									reader.ThrowInvalid();
								}
								CellRange2 range = default(CellRange2);
								// Array and SharedFormula records start with a 6-byte range: first
								// and last row as 16-bit values, then first and last column as
								// single bytes.
								if (!isTable)
								{
									reader.RequireLength(6);
									range.SetFirstRow(reader.ReadUInt16At(0));
									range.SetLastRow(reader.ReadUInt16At(2));
									range.SetFirstColumn((int)reader.ReadByteAt(4));
									range.SetLastColumn((int)reader.ReadByteAt(5));
									reader.AdvanceBase(6);
								}
								if (!range.IsValid())
								{
									reader.ThrowInvalid();
								}
								// Array records skip another 6 bytes before their token length,
								// while SharedFormula skips 2. Both then read the 16-bit token
								// length in the else branch below.
								if (isArray)
								{
									reader.RequireLength(6);
									reader.ReadUInt16At(0);
									reader.AdvanceBase(6);
								}
								else if (!isTable)
								{
									reader.Skip(2);
								}
								if (isTable)
								{
									// A Table record is at least 16 bytes: the range, a 16-bit
									// flags word at 6, and two input cells as row and column pairs
									// at 8 through 14.
									reader.RequireLength(16);
									int firstRow = reader.ReadUInt16At(0);
									int lastRow = reader.ReadUInt16At(2);
									int firstColumn = reader.ReadByteAt(4);
									int lastColumn = reader.ReadByteAt(5);
									range.Set(firstRow, firstColumn, lastRow, lastColumn);
									range.Origin.Set(-1, -1);
									if (!ArgumentValidator.IsValidRange(firstRow, firstColumn, lastRow, lastColumn))
									{
										reader.ThrowInvalid();
									}
									int tableFlags = reader.ReadUInt16At(6);
									// Worked values: flags 4 give rowInputUsed true and
									// columnInputUsed false, flags 12 or 8 give both true, and
									// flags 0 give only columnInputUsed.
									bool rowInputUsed = (tableFlags & 12) != 0;
									bool columnInputUsed = !((tableFlags & 12) == 4);
									bool firstInputDeleted = (tableFlags & 16) != 0;
									bool secondInputDeleted = (tableFlags & 32) != 0;
									int firstInputRow = reader.ReadUInt16At(8);
									int firstInputColumn = reader.ReadUInt16At(10);
									int secondInputRow = reader.ReadUInt16At(12);
									int secondInputColumn = reader.ReadUInt16At(14);
									FormulaRef firstInput;
									// An input column of 65535 means there is no input cell. The
									// reference stays default and that input is forced to count as
									// deleted.
									if (firstInputColumn != 65535)
									{
										firstInput = new FormulaRef(firstInputRow, firstInputColumn);
									}
									else
									{
										firstInput = default(FormulaRef);
										firstInputDeleted = true;
									}
									FormulaRef secondInput;
									if (secondInputColumn != 65535)
									{
										secondInput = new FormulaRef(secondInputRow, secondInputColumn);
									}
									else
									{
										secondInput = default(FormulaRef);
										secondInputDeleted = true;
									}
									SetFormula(reader.Row(), reader.Column(), compiler.CreateDataTable(this, reader.Row(), reader.Column(), firstRow, firstColumn, lastRow, lastColumn, firstInput, secondInput, rowInputUsed, columnInputUsed, firstInputDeleted, secondInputDeleted));
								}
								else
								{
									formulaLength = reader.ReadUInt16();
								}
								if (!isTable)
								{
									BondFunctions.Argument formula;
									if (isArray)
									{
										// An array formula is compiled together with the range it
										// covers; a shared formula is compiled without it.
										formula = compiler.ReadFormula(formulaLength, reader, range);
									}
									else
									{
										formula = compiler.ReadFormula(formulaLength, reader);
									}
									SetFormula(reader.Row(), reader.Column(), formula);
								}
							}
						}
						// The cached value is stored after the formula. For a text result it is
						// empty at this point until the String record replaces it.
						SetCellValue(reader.Row(), reader.Column(), cellValue);
						continue;
					}
				case 7:
					if (reader.GetRecordType() != RecordType.String)
						continue;
					// A String record reads no cell address. It relies on the reader's row and
					// column still pointing at the preceding Formula cell, and on cellValue still
					// holding that formula's result.
					reader.ReadString(ref cellValue.Format);
					cellValue.CommitString();
					SetCellValue(reader.Row(), reader.Column(), cellValue);
					continue;
				case 8:
					{
						if (reader.GetRecordType() != RecordType.Row)
							continue;
						reader.RequireLength(16);
						int row = reader.ReadUInt16At(0);
						int columnLimit = reader.ReadUInt16At(4);
						// The row and the column limit at offset 4 are both checked before
						// anything from this row is stored.
						if (!ArgumentValidator.IsValidRow(row) || !ArgumentValidator.IsValidColumnBound(columnLimit))
						{
							reader.ThrowInvalid();
						}
						// Only the low 15 bits give the height; for example a raw value of 32768 +
						// 300 yields 300.
						int height = reader.ReadUInt16At(6) & 32767;
						int rowOptions = reader.ReadUInt16At(12);
						int xfOptions = reader.ReadUInt16At(14);
						// The low three option bits are the outline level, and any nonzero level
						// marks the sheet as using row outline levels.
						RowFlags rowFlags = (RowFlags)(ushort)(rowOptions & 7);
						if ((ushort)rowFlags != 0)
						{
							outlineState.SetHasRowLevels(true);
						}
						if ((rowOptions & 16) != 0)
						{
							rowFlags |= RowFlags.Collapsed;
						}
						if ((rowOptions & 32) != 0)
						{
							rowFlags |= RowFlags.Hidden;
						}
						if ((rowOptions & 64) != 0)
						{
							rowFlags |= RowFlags.CustomHeight;
						}
						if ((xfOptions & 4096) != 0)
						{
							rowFlags |= RowFlags.ThickTop;
						}
						if ((xfOptions & 8192) != 0)
						{
							rowFlags |= RowFlags.ThickBottom;
						}
						// A height of 0 is replaced by the default row height and the row is
						// hidden.
						if (height == 0)
						{
							height = rowHeights.GetDefault();
							rowFlags |= RowFlags.Hidden;
						}
						rowStore.Set(row, (int)(ushort)rowFlags);
						rowHeights.Set(row, height);
						// Option bit 128 says the row carries its own format. Its index is in the
						// low 12 bits of the format word, and a style-level format is not applied
						// as a row format.
						if ((rowOptions & 128) == 0)
							continue;
						int xfIndex = xfOptions & 4095;
						CellXf xf = reader.Workbook.CellXfs.Get(xfIndex);
						if (xf.IsCellStyle())
							continue;
						rowXfs.Set(row, xf);
						continue;
					}
				case 9:
					{
						if (reader.GetRecordType() != RecordType.Bof)
							continue;
						// The version word must equal 1536. After that, only an embedded chart
						// substream is accepted here; any other substream type is invalid.
						if (reader.ReadUInt16() != 1536)
						{
							reader.ThrowInvalid();
						}
						FunctionCallContext.BofType substream = (FunctionCallContext.BofType)reader.ReadUInt16();
						if (substream == FunctionCallContext.BofType.Chart)
						{
							if (Globals.ReadObjects)
							{
								// If ReadChart does not take the chart, or objects are not being
								// read, its records are skipped up to the chart's Eof. A nested
								// Bof before that Eof is invalid.
								if (GetShapes().ReadChart(reader))
									continue;
							}
							RecordType skipped;
							do
							{
								reader.ReadNextRecord();
								skipped = reader.GetRecordType();
							}
							while (skipped != RecordType.Eof && skipped != RecordType.Bof);
							if (skipped == RecordType.Bof)
							{
								reader.ThrowInvalid();
							}
							continue;
						}
						reader.ThrowInvalid();
						done = true;
						break;
					}
				case 10:
					if (reader.GetRecordType() != RecordType.Eof)
						continue;
					// Selected shapes and the end of cell loading are applied only here, at the
					// sheet's own Eof, which also stops the loop.
					windowInfo.SetSelectedShapes(selectedShapes);
					EndCellLoad();
					done = true;
					break;
				case 12:
					{
						if (reader.GetRecordType() != RecordType.CalcCount)
							continue;
						ushort iterationCount = reader.ReadUInt16();
						if (calcSettings == null)
							continue;
						calcSettings.SetMaxIterations((int)iterationCount);
						continue;
					}
				case 13:
					{
						if (reader.GetRecordType() != RecordType.CalcMode)
							continue;
						// The mode is checked even when the settings will be discarded, so an
						// unknown mode is rejected either way.
						SpreadsheetGear.Calculation calculation = (SpreadsheetGear.Calculation)(short)reader.ReadUInt16();
						if (!ArgumentValidator.IsValid(calculation))
						{
							reader.ThrowInvalid();
						}
						if (calcSettings == null)
							continue;
						calcSettings.Calculation = calculation;
						// The calculation state is invalidated after the mode changes so the new
						// mode is picked up.
						Globals.InvalidateCalculation();
						continue;
					}
				case 15:
					{
						if (reader.GetRecordType() != RecordType.RefMode)
							continue;
						SpreadsheetGear.ReferenceStyle referenceStyle = (SpreadsheetGear.ReferenceStyle)reader.ReadInt16();
						if (!ArgumentValidator.IsValid(referenceStyle))
						{
							reader.ThrowInvalid();
						}
						if (calcSettings == null)
							continue;
						calcSettings.ReferenceStyle = referenceStyle;
						continue;
					}
				case 16:
					if (reader.GetRecordType() != RecordType.Delta)
						continue;
					if (calcSettings == null)
						continue;
					// Delta is stored straight on Globals.MaxChange, not on calcSettings, and only
					// when a double can be read.
					if (!reader.TryReadDouble())
						continue;
					Globals.MaxChange = reader.DoubleValue;
					continue;
				case 17:
					{
						if (reader.GetRecordType() != RecordType.Iteration)
							continue;
						bool iteration = reader.ReadBoolean();
						if (calcSettings == null)
							continue;
						calcSettings.Iteration = iteration;
						continue;
					}
				case 18:
					if (reader.GetRecordType() != RecordType.Protect)
						continue;
					protectContents = reader.ReadBoolean();
					continue;
				case 19:
					{
						if (reader.GetRecordType() != RecordType.Password)
							continue;
						ushort passwordHash = reader.ReadUInt16();
						// A hash of 0 is skipped, so the sheet's protection gets no password hash
						// from this record.
						if (passwordHash == 0)
							continue;
						GetProtection().SetPasswordHash(passwordHash);
						continue;
					}
				case 20:
					if (reader.GetRecordType() != RecordType.Header)
						continue;
					GetPageSetup().ReadHeader(reader);
					continue;
				case 21:
					if (reader.GetRecordType() != RecordType.Footer)
						continue;
					GetPageSetup().ReadFooter(reader);
					continue;
				case 26:
					if (reader.GetRecordType() != RecordType.VerticalPageBreaks)
						continue;
					verticalPageBreaks.Read(reader);
					continue;
				case 27:
					if (reader.GetRecordType() != RecordType.HorizontalPageBreaks)
						continue;
					horizontalPageBreaks.Read(reader);
					continue;
				case 28:
					if (reader.GetRecordType() != RecordType.Note)
						continue;
					if (!Globals.ReadObjects)
						continue;
					GetShapes().ReadNote(reader);
					continue;
				case 29:
					{
						if (reader.GetRecordType() != RecordType.Selection)
							continue;
						// Selection layout: a pane byte, the active row and column, the index of
						// the active area, the area count, and then each area as two 16-bit rows
						// and two byte-sized columns.
						SpanInfo window = windowInfo;
						SpanInfo.PaneType pane = (SpanInfo.PaneType)reader.ReadByte();
						int activeRow = reader.ReadUInt16();
						int activeColumn = reader.ReadUInt16();
						ushort activeIndex = reader.ReadUInt16();
						ushort areaCount = reader.ReadUInt16();
						// activeIndex must be below areaCount, so a record with zero areas is
						// always rejected.
						if (!SpanInfo.IsValidPane(pane) || !ArgumentValidator.IsValidCell(activeRow, activeColumn) || activeIndex >= areaCount)
						{
							reader.ThrowInvalid();
						}
						int firstRow = reader.ReadUInt16();
						int lastRow = reader.ReadUInt16();
						int firstColumn = reader.ReadByte();
						int lastColumn = reader.ReadByte();
						SaveSettings activeCell, selection;
						// A single one-cell area is stored as one object that serves as both the
						// active cell and the selection.
						if (areaCount == 1 && firstRow == lastRow && firstColumn == lastColumn)
						{
							selection = activeCell = new SaveSettings(this, firstRow, firstColumn);
						}
						else
						{
							CellRange2[] areas = new CellRange2[(int)areaCount];
							int areaIndex = 0;
							while (true)
							{
								// Full-row and full-column areas written at older sheet limits are
								// widened to the current ones. For example, rows 0 to 65535 become
								// 0 to 1048575, and columns 0 to 255 become 0 to 16383.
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
								if (!ArgumentValidator.IsValidRange(firstRow, firstColumn, lastRow, lastColumn))
								{
									reader.ThrowInvalid();
								}
								areas[areaIndex].Set(firstRow, firstColumn, lastRow, lastColumn);
								areaIndex++;
								if (areaIndex == areaCount)
									break;
								firstRow = reader.ReadUInt16();
								lastRow = reader.ReadUInt16();
								firstColumn = reader.ReadByte();
								lastColumn = reader.ReadByte();
							}
							selection = areaCount == 1 ? new SaveSettings(this, areas[0]) : new SaveSettings.MultiAreaRange(this, areas);
							// If the active cell lies outside every area, it is moved to the
							// top-left cell of the first area.
							if (!selection.Contains(activeRow, activeColumn))
							{
								activeRow = selection.Areas[0].Row;
								activeColumn = selection.Areas[0].Column;
							}
							activeCell = new SaveSettings(this, activeRow, activeColumn);
						}
						window.GetPane(pane).SetSelection(activeCell, (int)activeIndex, selection, false);
						continue;
					}
				case 33:
					if (reader.GetRecordType() != RecordType.Array)
						continue;
					// An Array record is only valid right after its master Formula record; one met
					// here on its own is invalid.
					reader.ThrowInvalid();
					continue;
				case 37:
					{
						if (reader.GetRecordType() != RecordType.DefaultRowHeight)
							continue;
						// Option bits 1, 2, 4 and 8 map to custom height, hidden, thick top and
						// thick bottom. These become the flags and height used for rows that have
						// no Row record.
						ushort options = reader.ReadUInt16();
						int height = reader.ReadUInt16();
						RowFlags defaultFlags = 0;
						if ((options & 1) != 0)
						{
							defaultFlags = RowFlags.CustomHeight;
						}
						if ((options & 2) != 0)
						{
							defaultFlags |= RowFlags.Hidden;
						}
						if ((options & 4) != 0)
						{
							defaultFlags |= RowFlags.ThickTop;
						}
						if ((options & 8) != 0)
						{
							defaultFlags |= RowFlags.ThickBottom;
						}
						// A default height of 0 falls back to 255 and marks default rows as
						// hidden.
						if (height == 0)
						{
							height = 255;
							defaultFlags |= RowFlags.Hidden;
						}
						rowStore.SetDefault((int)(ushort)defaultFlags);
						rowHeights.SetDefault(height);
						continue;
					}
				case 38:
					if (reader.GetRecordType() != RecordType.LeftMargin)
						continue;
					((FunctionCallContext)reader).ReadDouble(ref GetPageSetup().LeftMargin);
					continue;
				case 39:
					if (reader.GetRecordType() != RecordType.RightMargin)
						continue;
					((FunctionCallContext)reader).ReadDouble(ref GetPageSetup().RightMargin);
					continue;
				case 40:
					if (reader.GetRecordType() != RecordType.TopMargin)
						continue;
					((FunctionCallContext)reader).ReadDouble(ref GetPageSetup().TopMargin);
					continue;
				case 41:
					if (reader.GetRecordType() != RecordType.BottomMargin)
						continue;
					((FunctionCallContext)reader).ReadDouble(ref GetPageSetup().BottomMargin);
					continue;
				case 42:
					if (reader.GetRecordType() != RecordType.PrintHeaders)
						continue;
					GetPageSetup().PrintHeadings = reader.ReadBoolean();
					continue;
				case 43:
					if (reader.GetRecordType() != RecordType.PrintGridlines)
						continue;
					GetPageSetup().PrintGridlines = reader.ReadBoolean();
					continue;
				case 60:
					if (reader.GetRecordType() != RecordType.Continue)
						continue;
					// A Continue after MsoDrawing, Obj, Txo or Eof carries more drawing data, and
					// one after Pls carries more printer settings. Continues after any other
					// record are ignored.
					if (previousType == RecordType.MsoDrawing || previousType == RecordType.Obj || previousType == RecordType.Txo || previousType == RecordType.Eof)
					{
						if (!Globals.ReadObjects)
							continue;
						ShapeLibrary.ShapeImpl.ShapeCollection.DrawingReader.ReadDrawing(GetShapes(), reader.GetRecordData());
						continue;
					}
					if (previousType != RecordType.Pls)
						continue;
					GetPageSetup().ReadContinue(reader);
					continue;
				case 62:
					{
						if (reader.GetRecordType() != RecordType.Window2)
							continue;
						SpanInfo window = windowInfo;
						SpanInfo.WindowOptions windowOptions = (SpanInfo.WindowOptions)reader.ReadUInt16();
						// The Selected and Paged bits are removed before the window options are
						// stored.
						window.Options = windowOptions & ~(SpanInfo.WindowOptions.Selected | SpanInfo.WindowOptions.Paged);
						window.SetTopRow((int)reader.ReadUInt16());
						window.SetLeftColumn((int)reader.ReadUInt16());
						window.SetGridColor((int)reader.ReadInt16());
						// Two bytes between the grid color and the zoom values are skipped.
						reader.Skip(2);
						window.PageBreakZoom = reader.ReadUInt16();
						window.NormalZoom = reader.ReadUInt16();
						continue;
					}
				case 65:
					{
						if (reader.GetRecordType() != RecordType.Pane)
							continue;
						windowInfo.Pane.SplitX = reader.ReadUInt16();
						windowInfo.Pane.SplitY = reader.ReadUInt16();
						windowInfo.Pane.SetTopRow((int)reader.ReadUInt16());
						// The pane's left column is a single byte, followed by one skipped byte
						// before the active pane.
						windowInfo.Pane.SetLeftColumn((int)reader.ReadByte());
						reader.Skip(1);
						SpanInfo.PaneType activePane = (SpanInfo.PaneType)reader.ReadUInt16();
						if (!SpanInfo.IsValidPane(activePane))
						{
							reader.ThrowInvalid();
						}
						windowInfo.SetActivePane(activePane);
						continue;
					}
				case 77:
					if (reader.GetRecordType() != RecordType.Pls)
						continue;
					GetPageSetup().ReadPrinterSettings(reader);
					continue;
				case 85:
					{
						if (reader.GetRecordType() != RecordType.DefColWidth)
							continue;
						// Worked example: a width of 8 becomes 8 * 256 + 365 = 2413. A width of 0
						// is ignored and does not set hasDefaultColumnWidth.
						int width = reader.ReadUInt16();
						if (width == 0)
							continue;
						columnWidths.SetDefault(width * 256 + 365);
						hasDefaultColumnWidth = true;
						continue;
					}
				case 93:
					if (reader.GetRecordType() != RecordType.Obj)
						continue;
					// An Obj record that begins with the 16-bit values 21, 18 and 15 marks the
					// sheet as a dialog sheet, even when objects are not being read.
					if (reader.Length() > 6 && reader.ReadUInt16At(0) == 21 && reader.ReadUInt16At(2) == 18 && reader.ReadUInt16At(4) == 15)
					{
						isDialogSheet = true;
					}
					if (!Globals.ReadObjects)
						continue;
					GetShapes().ReadObject(reader);
					continue;
				case 95:
					{
						if (reader.GetRecordType() != RecordType.SaveRecalc)
							continue;
						bool recalculateBeforeSave = reader.ReadBoolean();
						if (calcSettings == null)
							continue;
						calcSettings.RecalculateBeforeSave = recalculateBeforeSave;
						continue;
					}
				case 98:
					if (reader.GetRecordType() != RecordType.SheetExt)
						continue;
					ReadSheetExtension(reader);
					continue;
				case 125:
					{
						if (reader.GetRecordType() != RecordType.ColInfo)
							continue;
						reader.RequireLength(10);
						int firstColumn = reader.ReadUInt16At(0);
						int lastColumn = reader.ReadUInt16At(2);
						int width = reader.ReadUInt16At(4);
						reader.Seek(6);
						var columnXf = reader.ReadXf();
						int options = reader.ReadUInt16At(8);
						// Columns between the last ColInfo and this one are reset to the default
						// format. For example, with nextColumn 3 and a record for columns 5 to 7,
						// columns 3 and 4 are reset and nextColumn becomes 8.
						if (firstColumn > nextColumn)
						{
							columnXfs.SetRange(nextColumn, firstColumn - 1, columnXfs.GetDefault());
						}
						// A last column of 256 also makes this format the default for all columns
						// and extends the span to 16383. A last column of 255 is extended only
						// after the span check below.
						if (lastColumn == 256)
						{
							columnXfs.SetDefault(columnXf);
							lastColumn = 16383;
						}
						if (!ArgumentValidator.IsValidColumnSpan(firstColumn, lastColumn))
						{
							reader.ThrowInvalid();
						}
						// Option bits 8 to 10 hold the outline level, and any nonzero level marks
						// the sheet as using column outline levels.
						ColumnFlags columnFlags = (ColumnFlags)(ushort)(options >> 8 & 7);
						if ((ushort)columnFlags != 0)
						{
							outlineState.SetHasColumnLevels(true);
						}
						if ((options & 1) != 0)
						{
							columnFlags |= ColumnFlags.Hidden;
						}
						if ((options & 2) != 0)
						{
							columnFlags |= ColumnFlags.CustomWidth;
						}
						if ((options & 4) != 0)
						{
							columnFlags |= ColumnFlags.BestFit;
						}
						if ((options & 8) != 0)
						{
							columnFlags |= ColumnFlags.Phonetic;
						}
						if ((options & 4096) != 0)
						{
							columnFlags |= ColumnFlags.Collapsed;
						}
						if (lastColumn == 255)
						{
							lastColumn = 16383;
						}
						columnXfs.SetRange(firstColumn, lastColumn, columnXf);
						// A width of 0 leaves the stored widths unchanged and hides the columns
						// instead.
						if (width != 0)
						{
							columnWidths.SetRange(firstColumn, lastColumn, width);
						}
						else
						{
							columnFlags |= ColumnFlags.Hidden;
						}
						columnStore.SetRange(firstColumn, lastColumn, (int)(ushort)columnFlags);
						nextColumn = lastColumn + 1;
						continue;
					}
				case 126:
					if (reader.GetRecordType() == RecordType.Rk)
					{
						reader.RequireLength(10);
						reader.ReadRowAndColumn(0);
						// DecodeRk returns 0 when the RK value decodes, and the number is then in
						// DoubleValue; any other result stores #NUM!.
						if ((int)reader.DecodeRk(6) == 0)
						{
							base.SetCellNumber(reader.Row(), reader.Column(), reader.DoubleValue, false);
							continue;
						}
						base.SetCellError(reader.Row(), reader.Column(), SpreadsheetGear.ValueError.Num);
						continue;
					}
					if (reader.GetRecordType() != RecordType.AutoFilter12)
						continue;
					// AutoFilter12 and AutoFilter records only take effect after an AutoFilterInfo
					// record has created the filter.
					if (autoFilter == null)
						continue;
					autoFilter.ReadAutoFilter12(reader);
					continue;
				case 128:
					if (reader.GetRecordType() != RecordType.Guts)
						continue;
					outlineState.ReadGuts(reader);
					continue;
				case 129:
					{
						if (reader.GetRecordType() != RecordType.WsBool)
							continue;
						ushort sheetOptions = reader.ReadUInt16();
						// WsBool bits: 1 is automatic page breaks, 32, 64 and 128 are outline
						// options, 256 is fit to pages, and 16384 and 32768 are the alternate
						// evaluation and entry modes.
						showAutomaticPageBreaks = (sheetOptions & 1) != 0;
						alternateExpressionEvaluation = (sheetOptions & 16384) != 0;
						alternateFormulaEntry = (sheetOptions & 32768) != 0;
						outlineState.AutomaticStyles = (sheetOptions & 32) != 0;
						outlineState.SummaryRowsBelow = (sheetOptions & 64) != 0;
						outlineState.SummaryColumnsRight = (sheetOptions & 128) != 0;
						GetPageSetup().FitToPages = (sheetOptions & 256) != 0;
						// Outline symbols show only when bits 1024 and 512 read exactly 1024; a
						// word of 1536 hides them.
						windowInfo.SetShowOutlineSymbols((sheetOptions & 1536) == 1024);
						continue;
					}
				case 130:
					if (reader.GetRecordType() != RecordType.GridSet)
						continue;
					GetPageSetup().GridSet = reader.ReadBoolean();
					continue;
				case 131:
					if (reader.GetRecordType() != RecordType.HCenter)
						continue;
					GetPageSetup().CenterHorizontally = reader.ReadBoolean();
					continue;
				case 132:
					if (reader.GetRecordType() != RecordType.VCenter)
						continue;
					GetPageSetup().CenterVertically = reader.ReadBoolean();
					continue;
				case 153:
					{
						if (reader.GetRecordType() != RecordType.StandardWidth)
							continue;
						ushort standardWidth = reader.ReadUInt16();
						// A nonzero standard width becomes the default column width. A zero width
						// instead sets flag 8 on the default column flags.
						if (standardWidth != 0)
						{
							columnWidths.SetDefault((int)standardWidth);
							hasDefaultColumnWidth = true;
							continue;
						}
						columnStore.SetDefault(columnStore.GetDefault() | 8);
						continue;
					}
				case 155:
					if (reader.GetRecordType() != RecordType.FilterMode)
						continue;
					filterMode = true;
					continue;
				case 157:
					{
						if (reader.GetRecordType() != RecordType.AutoFilterInfo)
							continue;
						int columnCount = reader.ReadUInt16();
						CellRange2 filterRange;
						BondFunctions.ResolvedReference filterName;
						// A filter is built only when a filter-database name exists and its range
						// has as many columns as the record says. Otherwise filter mode is turned
						// off and any leftover name is deleted.
						if (TryGetFilterDatabase(out filterName, out filterRange) && filterRange.ColumnCount() == columnCount)
						{
							autoFilter = new AutoFilterImpl(this, filterRange);
							continue;
						}
						filterMode = false;
						if (filterName == null)
							continue;
						filterName.Delete();
						continue;
					}
				case 158:
					if (reader.GetRecordType() != RecordType.AutoFilter)
						continue;
					if (autoFilter == null)
						continue;
					autoFilter.ReadAutoFilter(reader);
					continue;
				case 160:
					{
						if (reader.GetRecordType() != RecordType.Scl)
							continue;
						int numerator = reader.ReadUInt16();
						int denominator = reader.ReadUInt16();
						if (denominator == 0)
							continue;
						// The zoom is numerator * 100 / denominator, so 3 and 4 give 75. A
						// denominator of 0 is skipped, and a later Scl record overrides the zoom
						// set by Window2.
						windowInfo.NormalZoom = (ushort)(numerator * 100 / denominator);
						continue;
					}
				case 161:
					if (reader.GetRecordType() != RecordType.Setup)
						continue;
					GetPageSetup().ReadSetup(reader);
					continue;
				case 170:
					if (reader.GetRecordType() != RecordType.UserSViewBegin)
						continue;
					// Records of a custom view block are skipped entirely, up to and including the
					// UserSViewEnd record.
					do
					{
						reader.ReadNextRecord();
					}
					while (reader.GetRecordType() != RecordType.UserSViewEnd);
					continue;
				case 176:
					if (reader.GetRecordType() != RecordType.CondFmt)
						continue;
					conditionalFormats.Read(reader);
					continue;
				case 178:
					if (reader.GetRecordType() != RecordType.DVal)
						continue;
					dataValidations.ReadHeader(reader);
					continue;
				case 182:
					if (reader.GetRecordType() != RecordType.Txo)
						continue;
					if (!Globals.ReadObjects)
						continue;
					GetShapes().ReadTextObject(reader);
					continue;
				case 184:
					if (reader.GetRecordType() != RecordType.HLink)
						continue;
					hyperlinkRead = hyperlinks.ReadHyperlink(reader);
					continue;
				case 186:
					if (reader.GetRecordType() == RecordType.CodeName)
					{
						// The code name is kept only when VBA reading is enabled; otherwise the
						// record is skipped.
						if (Globals.ReadVBA)
						{
							reader.ReadString(ref codeName);
						}
					}
					continue;
				case 189:
					{
						if (reader.GetRecordType() != RecordType.MulRk)
							continue;
						reader.RequireLength(4);
						int row = reader.ReadUInt16At(0);
						int column = reader.ReadUInt16At(2);
						// Each cell takes 6 bytes: a 2-byte format plus a 4-byte RK value after
						// the 4-byte header. Integer division drops the 2-byte trailer, so a
						// 24-byte record starting at column 5 covers 5 + 20 / 6 - 1 = 7.
						int lastColumn = column + (reader.Length() - 4) / 6 - 1;
						if (!ArgumentValidator.IsValidRow(row) || !ArgumentValidator.IsValidColumnSpan(column, lastColumn))
						{
							reader.ThrowInvalid();
						}
						int offset = 4;
						while (column <= lastColumn)
						{
							reader.Seek(offset);
							SetCellXf(row, column, reader.ReadXf());
							if ((int)reader.DecodeRk(offset + 2) == 0)
							{
								base.SetCellNumber(row, column, reader.DoubleValue, false);
							}
							else
							{
								base.SetCellError(row, column, SpreadsheetGear.ValueError.Num);
							}
							column++;
							offset += 6;
						}
						continue;
					}
				case 190:
					{
						if (reader.GetRecordType() == RecordType.MulBlank)
						{
							reader.RequireLength(4);
							int row = reader.ReadUInt16At(0);
							int column = reader.GetByte(2);
							// Each blank cell takes 2 bytes after the 4-byte header, plus a 2-byte
							// trailer. For example, a 12-byte record at column 1 gives 1 + 4 - 2 =
							// 3, covering columns 1 to 3.
							int lastColumn = column + (reader.Length() - 4 >> 1) - 2;
							if (!ArgumentValidator.IsValidRow(row) || !ArgumentValidator.IsValidColumnSpan(column, lastColumn))
							{
								reader.ThrowInvalid();
							}
							int offset = 4;
							while (column <= lastColumn)
							{
								reader.Seek(offset);
								SetCellXf(row, column, reader.ReadXf());
								column++;
								offset += 2;
							}
							continue;
						}
						if (reader.GetRecordType() != RecordType.Dv)
							continue;
						dataValidations.ReadValidation(reader);
						continue;
					}
				case 214:
					{
						if (reader.GetRecordType() != RecordType.RString)
							continue;
						reader.RequireLength(8);
						reader.ReadRowAndColumn(0);
						reader.Skip(6);
						reader.ReadString(ref reader.StringBuffer);
						// Rich text: the string is wrapped with its formatting runs, whose count
						// is read first. The runs are checked against the text length before text
						// and runs go into the string table together.
						TagTable text = new TagTable(ref reader.StringBuffer);
						int runCount = reader.ReadUInt16();
						TagTable.TagRef[] runs = reader.ReadFormattingRuns(ref runCount, text.GetLength());
						int stringIndex = WorkbookContext.GetStringTable().Add(ref text, runs);
						SetStringIndex(reader.Row(), reader.Column(), stringIndex);
						continue;
					}
				case 229:
					{
						if (reader.GetRecordType() != RecordType.MergeCells)
							continue;
						// New merges are appended after any from earlier MergeCells records, and
						// capacity is reserved first for the whole batch.
						int index = mergedCells.GetCount();
						int end = index + reader.ReadUInt16();
						mergedCells.EnsureCapacity(end);
						CellRange2 area = default(CellRange2);
						for (; index < end; index++)
						{
							area.SetFirstRow((int)reader.ReadUInt16());
							area.SetLastRow((int)reader.ReadUInt16());
							area.SetFirstColumn((int)reader.ReadUInt16());
							area.SetLastColumn((int)reader.ReadUInt16());
							if (!area.IsValid())
							{
								reader.ThrowInvalid();
							}
							// The very first merge has nothing before it to compare; after that,
							// any area that sorts before its predecessor flags a final sort.
							if (index != 0 && previousMerge.CompareTo(area) > 0)
							{
								mergesNeedSort = true;
							}
							mergedCells.Add(area);
							previousMerge = area;
						}
						continue;
					}
				case 236:
					if (reader.GetRecordType() != RecordType.MsoDrawing)
						continue;
					if (!Globals.ReadObjects)
						continue;
					ShapeLibrary.ShapeImpl.ShapeCollection.DrawingReader.ReadDrawing(GetShapes(), reader.GetRecordData());
					continue;
				case 237:
					{
						if (reader.GetRecordType() != RecordType.MsoDrawingSelection)
							continue;
						if (!Globals.ReadObjects)
							continue;
						// Layout: 8 skipped bytes, a 32-bit shape count, 8 more skipped bytes,
						// then one 32-bit id per shape. Ids that match no loaded shape are
						// ignored.
						reader.Skip(8);
						int shapeCount = reader.ReadInt32();
						reader.Skip(8);
						ShapeLibrary.ShapeImpl.ShapeCollection shapes = GetShapes();
						for (int i = 0; i < shapeCount; i++)
						{
							int shapeId = reader.ReadInt32();
							ShapeLibrary.ShapeImpl shape = shapes.FindById(shapeId);
							if (shape != null)
							{
								if (selectedShapes == null)
								{
									selectedShapes = new System.Collections.Generic.List<ShapeLibrary.ShapeImpl>();
								}
								selectedShapes.Add(shape);
							}
						}
						continue;
					}
				case 253:
					{
						if (reader.GetRecordType() != RecordType.LabelSst)
							continue;
						reader.RequireLength(10);
						reader.ReadRowAndColumn(0);
						// The 32-bit index at offset 6 points into the shared string table. The
						// text is written straight into the cell block for this column.
						uint sharedStringIndex = reader.ReadUInt32At(6);
						GetCellBlocks(reader.Column())[reader.Column()].SetText(reader.Row(), reader.GetSharedString((int)sharedStringIndex), true);
						continue;
					}
				default:
					continue;
			}
		}
		// Sorting once here, after all MergeCells records, avoids re-sorting for every record.
		if (mergesNeedSort)
		{
			mergedCells.Sort();
		}
		FinishLoad();
		if (calcSettings != null)
		{
			Globals.SetCalculationSettings(calcSettings);
		}
		// A printer DevMode of exactly 8224 bytes is dropped after loading.
		if (printerSettings != null && printerSettings.DevMode != null && printerSettings.DevMode.Length == 8224)
		{
			printerSettings.DevMode = null;
		}
		// With no horizontal or vertical split, the Frozen option is cleared.
		if ((windowInfo.Pane.SplitX | windowInfo.Pane.SplitY) == 0)
		{
			windowInfo.Options &= ~SpanInfo.WindowOptions.Frozen;
		}
		// For each width segment that differs from the default width, the columns get UpdateFlags
		// with mask 65503 and value 32; the mask covers every low 16-bit flag except 32.
		for (int i = 0; i < columnWidths.GetSegmentCount(); i++)
		{
			DimensionStore.Segment segment = columnWidths.GetSegments()[i];
			if (segment.GetValue() != columnWidths.GetDefault())
			{
				columnStore.UpdateFlags(segment.GetFirst(), segment.GetLast(), 65503, 32);
			}
		}
		isLoading = false;
	}
}
