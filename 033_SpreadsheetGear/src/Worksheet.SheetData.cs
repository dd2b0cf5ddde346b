/*
 * Reads a worksheet's sheetData XML into this sheet row by row and cell by cell, and also holds
 * the write paths that put text, formulas and formats into cells and hide rows or columns.
 * ReadSheetData keeps parser state across cells: one tokenizer, one value buffer, the last ref
 * range, and the shared formulas listed by si. A shared formula's first cell therefore has to be
 * read before the cells that reuse it. Each formula parse through eqx() is followed by eqx().ᜐ().
 * SetRowsHidden and SetColumnsHidden first move each SpanInfo's ends with AdjustForHidden, then
 * change the store, and only then write the ends back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SpreadsheetGear;

internal partial class Worksheet : BaseSheet, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, IWorksheetHost, SpreadsheetGear.ITab, IEquatable<Worksheet>
{
	/// <summary>
	/// With sharedAsRange true, a shared formula that has a ref is laid over its whole range with
	/// SetFormulaRange, and later cells that only give si get no formula. With it false, each cell
	/// gets its own formula and the first one is stored by si for reuse.
	/// </summary>
	private void ReadSheetData(ChartXmlReader source, bool sharedAsRange)
	{
		XmlReader reader = source.ᜠ();
		int stringIndex = 0;
		// Starting at -1 lets the row++ below give 0 to a first row without an r attribute; every
		// later row without r takes the index after the previous one.
		int row = -1;
		CellRange2 range = default(CellRange2);
		FormulaKind formulaKind = FormulaKind.ᜀ;
		FormulaRef input1 = default(FormulaRef);
		FormulaRef input2 = default(FormulaRef);
		// One buffer is reused for every cell, which is why each <c> calls value.fxp() before the
		// buffer is filled.
		BondFunctions.CellValue2 value = new BondFunctions.CellValue2(false);
		FormulaTokenizer tokenizer = new FormulaTokenizer(source.ᜆ(), 31);
		List<BondFunctions.Argument> sharedFormulas = null;
		int sharedIndex = 0;
		while (!reader.EOF)
		{
			source.ᜩ();
			// Nodes other than row are skipped until the closing sheetData tag ends the loop.
			if (source.ᜟ() != "row")
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "sheetData")
				{
					break;
				}
				continue;
			}
			// IsEmptyElement must be read while the reader is still on the element, because after
			// MoveToFirstAttribute it reports false for the attribute node.
			bool isEmptyElement = reader.IsEmptyElement;
			row++;
			int column = -1;
			CellXf rowXf = null;
			RowFlags rowFlags = (RowFlags)0;
			bool hasHeight = false;
			if (reader.MoveToFirstAttribute())
			{
				bool customFormat = false;
				int height = 0;
				int xfIndex = 0;
				do
				{
					switch (source.cen())
					{
					case "r":
						row = source.ctp();
						break;
					case "s":
						xfIndex = source.ᜁ(0, 65534);
						break;
					case "ht":
						hasHeight = true;
						// ht is in points and is stored times 20, so ht="15" gives 300. ht="0.02"
						// rounds to 0 and sets RowFlags.ᜁ, the same flag hidden="1" sets.
						if ((height = (int)Math.Round(source.cew() * 20.0)) == 0)
						{
							rowFlags |= RowFlags.ᜁ;
						}
						break;
					case "outlineLevel":
						// outlineLevel is read with bounds 0 and 7 and ORed into the flags.
						rowFlags = (RowFlags)(ushort)((ushort)rowFlags | (ushort)source.ᜁ(0, 7));
						ent.ᜁ(true);
						break;
					case "collapsed":
						if (source.ceu())
						{
							rowFlags |= RowFlags.ᜂ;
						}
						break;
					case "customFormat":
						customFormat = source.ceu();
						break;
					case "customHeight":
						hasHeight = true;
						if (source.ceu())
						{
							rowFlags |= RowFlags.ᜃ;
						}
						break;
					case "hidden":
						if (source.ceu())
						{
							rowFlags |= RowFlags.ᜁ;
						}
						break;
					case "thickBot":
						if (source.ceu())
						{
							rowFlags |= RowFlags.ᜅ;
						}
						break;
					case "thickTop":
						if (source.ceu())
						{
							rowFlags |= RowFlags.ᜄ;
						}
						break;
					}
				}
				while (reader.MoveToNextAttribute());
				// A zero height is never written to rowHeights, so only the flag above records it.
				if (height != 0)
				{
					rowHeights.ᜌ(row, height);
				}
				// A style index past the end of the style list leaves rowXf null, so the row's
				// cells fall back to eng.ᜅ(column).
				if (customFormat && xfIndex < source.ᜇ().crk.ᜈ.Count)
				{
					eob.ᜁ(row, rowXf = source.ᜇ().crk.ᜈ.ᜀ(xfIndex));
				}
			}
			if (!hasHeight)
			{
				// When the row has neither ht nor customHeight, only bit 0x20 of eny.ᜅ() is copied
				// into its flags.
				rowFlags = (RowFlags)(ushort)((ushort)rowFlags | (ushort)(eny.ᜅ() & 0x20));
			}
			eny.ᜌ(row, (int)(ushort)rowFlags);
			// An empty <row/> still gets its flags stored but has no cells.
			if (isEmptyElement)
			{
				continue;
			}
			while (!reader.EOF)
			{
				source.ᜩ();
				if (source.ᜟ() == "c")
				{
					// Cells without r take the next column; an r attribute replaces both row and
					// column.
					column++;
					isEmptyElement = reader.IsEmptyElement;
					int cellXfIndex = 0;
					CellType cellType = CellType.ᜀ;
					FormulaFlags formulaFlags = FormulaFlags.ᜀ;
					bool hasRef = false;
					value.fxp();
					if (reader.MoveToFirstAttribute())
					{
						do
						{
							switch (source.cen())
							{
							case "r":
								source.ᜀ(ref row, ref column);
								break;
							case "t":
								cellType = ᜀ(source, value);
								break;
							case "s":
								cellXfIndex = source.ᜁ(0, 65534);
								break;
							}
						}
						while (reader.MoveToNextAttribute());
					}
					// A cell's style is stored only when it differs from the default, which is the
					// row's style if the row set one and otherwise the column's style.
					CellXf defaultXf = rowXf;
					if (defaultXf == null)
					{
						defaultXf = eng.ᜅ(column);
					}
					CellXf cellXf = source.ᜇ().crk.ᜈ.ᜀ(cellXfIndex);
					if (cellXf != defaultXf)
					{
						ᜀ(row, column, cellXf);
					}
					// An empty <c/> carries only a style.
					if (isEmptyElement)
					{
						continue;
					}
					// The children are checked in the fixed order f, v, is, extLst, each one
					// advancing the reader past the last.
					source.ᜩ();
					if (source.ᜟ() == "f")
					{
						isEmptyElement = reader.IsEmptyElement;
						formulaFlags = FormulaFlags.ᜁ;
						// The kind is reset at every <f>, so a formula without t is treated like
						// t="normal".
						formulaKind = FormulaKind.ᜀ;
						tokenizer.hxh();
						if (reader.MoveToFirstAttribute())
						{
							do
							{
								switch (source.cen())
								{
								case "t":
									switch (reader.Value)
									{
									case "shared":
										formulaKind = FormulaKind.ᜁ;
										break;
									case "array":
										formulaKind = FormulaKind.ᜂ;
										break;
									case "dataTable":
										formulaKind = FormulaKind.ᜃ;
										break;
									case "normal":
										formulaKind = FormulaKind.ᜀ;
										break;
									default:
										source.ᜐ();
										break;
									}
									break;
								case "aca":
									if (source.ceu())
									{
										formulaFlags |= FormulaFlags.ᜂ;
									}
									break;
								case "ref":
									hasRef = true;
									source.ᜀ(out range);
									break;
								case "dt2D":
									if (source.ceu())
									{
										formulaFlags |= FormulaFlags.ᜃ;
									}
									break;
								case "dtr":
									if (source.ceu())
									{
										formulaFlags |= FormulaFlags.ᜄ;
									}
									break;
								case "del1":
									if (source.ceu())
									{
										formulaFlags |= FormulaFlags.ᜅ;
									}
									break;
								case "del2":
									if (source.ceu())
									{
										formulaFlags |= FormulaFlags.ᜆ;
									}
									break;
								case "r1":
									source.ᜀ(out input1);
									break;
								case "r2":
									source.ᜀ(out input2);
									break;
								case "ca":
									if (source.ceu())
									{
										formulaFlags |= FormulaFlags.ᜇ;
									}
									break;
								case "si":
									sharedIndex = source.cex();
									formulaFlags |= FormulaFlags.ᜉ;
									break;
								case "bx":
									source.ctk();
									break;
								}
							}
							while (reader.MoveToNextAttribute());
						}
						// Formula text is read into the tokenizer only when <f> has a body; shared
						// followers usually have none.
						if (!isEmptyElement && source.ᜭ())
						{
							source.ᜀ(ref tokenizer);
							source.ᜪ();
						}
						source.ᜩ();
					}
					if (source.ᜟ() == "v" && !reader.IsEmptyElement)
					{
						if (source.ᜭ())
						{
							switch (cellType)
							{
							case CellType.ᜀ:
							{
								double number = source.cev();
								double magnitude = Math.Abs(number);
								// NaN and infinity fail the first test and become #NUM!. Zero and
								// values smaller than the smallest normal double become type ᜁ and
								// are later written as 0.0, so 1E-310 is stored as 0.
								if (magnitude <= double.MaxValue)
								{
									if (magnitude >= 2.2250738585072014E-308)
									{
										value.ᜁ(number);
									}
									else
									{
										value.Reset();
										cellType = CellType.ᜁ;
									}
								}
								else
								{
									value.ᜃ(ValueError.Num);
									cellType = CellType.ᜃ;
								}
								break;
							}
							case CellType.ᜅ:
								stringIndex = reader.ReadContentAsInt();
								break;
							case CellType.ᜂ:
								value.ᜃ(reader.ReadContentAsBoolean());
								break;
							case CellType.ᜃ:
								source.ᜀ(false);
								// Error text that is not recognized is stored as #N/A.
								if (!((ValueParser)source).ᜈ.ᜀ(out ValueError error))
								{
									error = ValueError.NA;
								}
								value.ᜃ(error);
								source.ᜪ();
								break;
							case CellType.ᜆ:
								source.ᜁ(ref value.Format);
								value.fxs();
								source.ᜪ();
								break;
							default:
								source.ᜐ();
								return;
							}
						}
						source.ᜩ();
					}
					if (source.ᜟ() == "is" && !reader.IsEmptyElement)
					{
						// An inline string is expected only for a cell with no formula and type ᜄ.
						if (formulaFlags != 0 || cellType != CellType.ᜄ)
						{
							source.ᜐ();
						}
						WorkbookContext.ᜣ().ᜁ(source, ref value.Format, out TagTable.TagRef[] tags);
						int inlineIndex = WorkbookContext.ᜮ().ᜀ(ref value.Format, tags);
						ᜈ(row, column, inlineIndex);
						// An inline-string cell stops here and skips both the formula step and the
						// typed store below.
						continue;
					}
					if (source.ᜟ() == "extLst")
					{
						source.ᜧ();
					}
					if (formulaFlags != 0)
					{
						// This branch runs when formula text was read; the else branches cover a
						// data table and a shared follower that has only si.
						if (!tokenizer.ᜇ())
						{
							switch (formulaKind)
							{
							case FormulaKind.ᜀ:
							{
								BondFunctions.Argument formula = eqx().ᜀ(ref tokenizer, this, row, column, ReferenceStyle.A1);
								if (formula == null)
								{
									source.ᜐ();
								}
								ᜀ(row, column, formula);
								eqx().ᜐ();
								break;
							}
							case FormulaKind.ᜁ:
								if ((formulaFlags & FormulaFlags.ᜉ) == 0)
								{
									source.ᜐ();
								}
								// A shared formula with ref is the first cell of its group and the
								// only one parsed.
								if (hasRef)
								{
									BondFunctions.Argument formula = eqx().ᜀ(ref tokenizer, this, row, column, ReferenceStyle.A1);
									if (formula == null)
									{
										source.ᜐ();
									}
									if (sharedAsRange)
									{
										SetFormulaRange(formula, row, column, range.ᜋ(), range.ᜃ(), range.ᜌ(), range.ᜄ(), isArray: false);
									}
									else
									{
										ᜀ(row, column, formula);
										if (sharedIndex < 0)
										{
											source.ᜐ();
										}
										else
										{
											if (sharedFormulas == null)
											{
												sharedFormulas = new List<BondFunctions.Argument>();
											}
											// Gaps are padded with null, so si="3" with one stored
											// entry adds nulls at 1 and 2 and the formula at 3; a
											// repeated si replaces its slot.
											while (sharedFormulas.Count < sharedIndex)
											{
												sharedFormulas.Add(null);
											}
											if (sharedFormulas.Count == sharedIndex)
											{
												sharedFormulas.Add(formula);
											}
											else
											{
												sharedFormulas[sharedIndex] = formula;
											}
										}
									}
									eqx().ᜐ();
								}
								else if (!sharedAsRange && (formulaFlags & FormulaFlags.ᜉ) != 0)
								{
									// A follower takes the formula stored under its si, parsed at
									// the first cell's position.
									if (!TryGetSharedFormula(sharedFormulas, sharedIndex, out BondFunctions.Argument shared))
									{
										source.ᜐ();
									}
									ᜀ(row, column, shared);
								}
								break;
							case FormulaKind.ᜂ:
								if (hasRef)
								{
									// The array formula is parsed against the whole ref, and
									// range.ᜋ() and range.ᜃ() serve as both the anchor and the
									// first cell.
									BondFunctions.Argument formula = eqx().ᜀ(ref tokenizer, this, range, ReferenceStyle.A1);
									if (formula == null)
									{
										source.ᜐ();
									}
									SetFormulaRange(formula, range.ᜋ(), range.ᜃ(), range.ᜋ(), range.ᜃ(), range.ᜌ(), range.ᜄ(), isArray: true);
									eqx().ᜐ();
								}
								break;
							default:
								source.ᜐ();
								break;
							}
						}
						else if (formulaKind == FormulaKind.ᜃ)
						{
							// A data table is accepted only when it has a ref whose first cell,
							// range.ᜋ() and range.ᜃ(), is this cell.
							if (!hasRef || row != range.ᜋ() || column != range.ᜃ())
							{
								source.ᜐ();
							}
							// The first flag is true if dt2D or dtr is set. The second is true if
							// dt2D is set or dtr is clear: dtr alone gives (true, false), neither
							// gives (false, true), and dt2D gives (true, true).
							BondFunctions.Argument formula = eqx().ᜀ(this, row, column, row, column, range.ᜌ(), range.ᜄ(), input1, input2, (formulaFlags & FormulaFlags.ᜃ) != 0 || (formulaFlags & FormulaFlags.ᜄ) != 0, (formulaFlags & FormulaFlags.ᜃ) != 0 || (formulaFlags & FormulaFlags.ᜄ) == 0, (formulaFlags & FormulaFlags.ᜅ) != 0, (formulaFlags & FormulaFlags.ᜆ) != 0);
							SetFormulaRange(formula, row, column, row, column, range.ᜌ(), range.ᜄ(), isArray: true);
						}
						else if (!sharedAsRange && (formulaFlags & FormulaFlags.ᜉ) != 0)
						{
							if (!TryGetSharedFormula(sharedFormulas, sharedIndex, out BondFunctions.Argument shared))
							{
								source.ᜐ();
							}
							ᜀ(row, column, shared);
						}
						// The cached result from <v> is kept next to the formula unless value.ᜩ()
						// is true.
						if (!value.ᜩ())
						{
							ᜀ(row, column, value);
						}
						continue;
					}
					Row cells = ᜠ(column)[column];
					BondFunctions.Argument existing = cells.ᜍ(row);
					// Typed stores run only when the cell has no entry or its evaluation flags are
					// zero; otherwise the whole buffer is passed to cells.ᜀ.
					if (existing == null || !BondFunctions.Argument.IsNonZero(existing.GetEvaluationFlags()))
					{
						switch (cellType)
						{
						case CellType.ᜀ:
							if (value.ᜫ())
							{
								cells.ᜀ(row, value.NumberValue, true);
							}
							break;
						case CellType.ᜁ:
							// Type ᜁ comes only from the tiny-number case above, so it is written
							// as 0.0.
							cells.ᜀ(row, 0.0, true);
							break;
						case CellType.ᜅ:
							// stringIndex was read from <v>, and source.ᜀ turns it into the value
							// passed on.
							ᜈ(row, column, source.ᜀ(stringIndex));
							break;
						case CellType.ᜂ:
							cells.ᜀ(row, value.ᜰ(), true);
							break;
						case CellType.ᜃ:
							cells.ᜀ(row, value.ᜧ(), true);
							break;
						case CellType.ᜆ:
						{
							int sharedString = WorkbookContext.ᜮ().ᜀ(ref value.Format);
							ᜈ(row, column, sharedString);
							break;
						}
						default:
							source.ᜐ();
							return;
						}
					}
					else
					{
						cells.ᜀ(row, value);
					}
					continue;
				}
				if (source.ᜟ() == "extLst")
				{
					source.ᜧ();
					continue;
				}
				if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "row")
				{
					break;
				}
			}
		}
	}

	private static bool TryGetSharedFormula(List<BondFunctions.Argument> sharedFormulas, int sharedIndex, out BondFunctions.Argument formula)
	{
		// A null list, a negative si or one past the end returns false; a padded slot returns true
		// with a null formula.
		if (sharedFormulas == null || sharedIndex < 0 || sharedIndex >= sharedFormulas.Count)
		{
			formula = null;
			return false;
		}
		formula = sharedFormulas[sharedIndex];
		return true;
	}

	/// <summary>
	/// The anchor cell (row, column) holds the formula. Every column from firstColumn to lastColumn
	/// then gets a reference to that anchor, covering firstRow to lastRow, with isArray passed
	/// through.
	/// </summary>
	internal void SetFormulaRange(BondFunctions.Argument formula, int row, int column, int firstRow, int firstColumn, int lastRow, int lastColumn, bool isArray)
	{
		// ᜠ(lastColumn) is called before eqn is indexed at up to lastColumn.
		ᜠ(lastColumn);
		eqn[column].ᜀ(row, formula, true);
		for (int i = firstColumn; i <= lastColumn; i++)
		{
			eqn[i].ᜀ(formula, row, column, isArray, firstRow, lastRow);
		}
	}

	internal void Accept(ChartBinaryReader reader)
	{
		reader.ᜀ(this);
		ᝌ().ᜀ(reader);
	}

	public void SaveAs(string path, FileFormat fileFormat)
	{
		// The three save methods differ only in their target (path, byte array or stream) and all
		// pass null as the second argument.
		WorkbookContext.ᜀ(this, null, path, fileFormat);
	}

	public byte[] SaveToMemory(FileFormat fileFormat)
	{
		return WorkbookContext.ᜀ(this, null, fileFormat);
	}

	public void SaveToStream(Stream stream, FileFormat fileFormat)
	{
		WorkbookContext.ᜀ(this, null, stream, fileFormat);
	}

	internal void SetFormulaCells(int row, int column, ref TagTable text, TagTable.TagRef[] tags, int count)
	{
		// A count of 0 passes null tags. A count below the array length passes a copy of the first
		// count entries, so count 2 with 5 tags passes 2.
		if (count == 0)
		{
			tags = null;
		}
		else if (count != tags.Length)
		{
			TagTable.TagRef[] array = new TagTable.TagRef[count];
			ArrayHelper.ᜀ(tags, array, count);
			tags = array;
		}
		int value = WorkbookContext.ᜮ().ᜀ(ref text, tags);
		ᜈ(row, column, value);
	}

	internal void SetColumnsHidden(int first, int last, bool hidden)
	{
		// New span ends are worked out from the store before it changes, because AdjustForHidden
		// reads the current hidden bit.
		for (int i = 0; i < eok.ᜀ(); i++)
		{
			SpanInfo span = eok.ᜁ(i);
			int start = AdjustForHidden(ref ene, first, last, hidden, span.ᜂ());
			int end = AdjustForHidden(ref ene, first, last, hidden, span.ᜃ());
			if (end >= 0 && end < span.ᜅ())
			{
				end = span.ᜅ();
			}
			span.fmx = start;
			span.fmy = end;
		}
		int width = -41;
		// 40 is 32 plus 8, so hiding adds bit 8, the same bit AdjustForHidden tests.
		int flags = (hidden ? 40 : 32);
		// Only the full column range, 0 to 16383 as ClearAll passes it, also updates ene's own
		// flags: 0xFFF7 clears bit 8, and 0x20 is always set.
		if (first == 0 && last == 16383)
		{
			ColumnFlags columnFlags = (ColumnFlags)(ushort)ene.ᜅ();
			if (hidden)
			{
				columnFlags |= ColumnFlags.ᜁ;
			}
			else
			{
				columnFlags &= (ColumnFlags)0xFFF7;
			}
			ene.ᜇ((ushort)columnFlags | 0x20);
		}
		ene.ᜁ(first, last, width, flags);
		// The second pass writes the stored ends back only after the store has been updated.
		for (int j = 0; j < eok.ᜀ(); j++)
		{
			SpanInfo span2 = eok.ᜁ(j);
			span2.ᜅ(span2.fmx);
			span2.ᜆ(span2.fmy);
		}
		ent.ᜀ(false);
		ᜊ();
	}

	internal static bool NeedsQuotePrefix(char value)
	{
		// A space, an apostrophe or a digit needs a leading apostrophe to stay text.
		return value switch
		{
			' ' => true, 
			'\'' => true, 
			'0' => true, 
			'1' => true, 
			'2' => true, 
			'3' => true, 
			'4' => true, 
			'5' => true, 
			'6' => true, 
			'7' => true, 
			'8' => true, 
			'9' => true, 
			_ => false, 
		};
	}

	internal void SetCharValue(int row, int column, char value)
	{
		if (NeedsQuotePrefix(value))
		{
			// For '7', the text built is "'7", and the apostrophe test at the start of
			// TrySetCellInput sees it.
			Globals.idb.ᜄ('\'');
			Globals.idb.ᜃ(value);
			TrySetCellInput(row, column, Globals.idb, ReferenceStyle.A1, false, false, out var _, false);
		}
		else if (value == '\0')
		{
			// '\0' makes the same base.ᜀ(row, column, 1, true) call that TrySetCellInput makes
			// when tokenizer.ᜇ() is true.
			base.ᜀ(row, column, 1, true);
		}
		else
		{
			Globals.idb.ᜄ(value);
			ᜀ(row, column, ref Globals.idb);
		}
	}

	internal bool SetTextValue(int row, int column, string text, ReferenceStyle referenceStyle, out bool formatChanged, bool skipIfBlocked)
	{
		ArgumentValidator.ᜉ(text.Length);
		bool wrapText = false;
		bool allowNumbers = false;
		// wrapText and allowNumbers are set from the text here; SetCharValue always passes false
		// for both.
		Globals.idb.ᜀ(text, ref wrapText, ref allowNumbers);
		return TrySetCellInput(row, column, Globals.idb, referenceStyle, wrapText, allowNumbers, out formatChanged, skipIfBlocked);
	}

	internal void SetCellFormatRange(int firstRow, int lastRow, int column, Format format)
	{
		while (firstRow <= lastRow)
		{
			// The loop walks style spans: ᜀ returns the xf at firstRow and the span's last row in
			// spanEnd.
			CellXf xf = ᜀ(firstRow, lastRow, column, out var spanEnd);
			if (xf.NumberFormat() != format)
			{
				CellXf defaultXf = epg(firstRow, column);
				CellXf newXf = null;
				// If the default xf already has the format, null is stored so that cells fall back
				// to the default; a copy equal to the default is also replaced by null.
				if (defaultXf.NumberFormat() != format)
				{
					CellXf copy = WorkbookContext.ekf().ᜂ(xf);
					copy.NumberFormat(format);
					newXf = WorkbookContext.ekf().ᜄ(copy);
					if (newXf == defaultXf)
					{
						newXf = null;
					}
				}
				ᜀ(firstRow, column, spanEnd, newXf);
			}
			// For rows 0 to 9 split into spans ending at 3 and 9, the loop runs twice, starting at
			// 0 and then at 4.
			firstRow = spanEnd + 1;
		}
	}

	internal void SetCellFormat(int row, int column, CellXf xf, Format format)
	{
		if (xf.NumberFormat() != format)
		{
			CellXf copy = WorkbookContext.ekf().ᜂ(xf);
			copy.NumberFormat(format);
			xf = WorkbookContext.ekf().ᜄ(copy);
		}
		// An xf equal to epg(row, column) is stored as null, like the ranged version above.
		if (xf == epg(row, column))
		{
			xf = null;
		}
		ᜀ(row, column, xf);
	}

	internal void SetCellLocked(int row, int column, bool value)
	{
		CellXf xf = eph(row, column);
		// A new xf is built only when the value actually changes.
		if (xf.ᜎ() != value)
		{
			CellXf copy = WorkbookContext.ekf().ᜂ(xf);
			copy.SetIsCell(value);
			ᜀ(row, column, WorkbookContext.ekf().ᜄ(copy));
		}
	}

	internal bool TrySetCellInput(int row, int column, TagTable text, ReferenceStyle referenceStyle, bool wrapText, bool allowNumbers, out bool formatChanged, bool skipIfBlocked)
	{
		formatChanged = false;
		CellXf xf = eph(row, column);
		int formatIndex = xf.NumberFormat().ᜅ();
		bool wrap = false;
		bool isFormula = false;
		FormulaTokenizer tokenizer = new FormulaTokenizer(epo(), text);
		// When skipIfBlocked is set and ᜡ(row, column) is true, the method returns true without
		// writing; TrySetRangeInput reaches this through SetTextValue with skipIfBlocked true.
		if (skipIfBlocked && ᜡ(row, column))
		{
			return true;
		}
		try
		{
			bool quoted = tokenizer.ᜄ('\'');
			Format format = xf.NumberFormat();
			Format.FormatFlags flags = format.ᜏ();
			// The order of checks decides the type: a leading apostrophe or format flags ᜇ means
			// text, then '=' means a formula, then the tokenizer.ᜇ() case, then number, date,
			// boolean and error, and finally plain text.
			if (quoted || flags == Format.FormatFlags.ᜇ)
			{
				if (quoted)
				{
					text.ᜉ(0);
				}
				ᜈ(row, column, WorkbookContext.ᜮ().ᜀ(ref text));
				wrap = wrapText;
			}
			else if (tokenizer.ᜉ() > 1 && tokenizer.ᜄ('='))
			{
				BondFunctions.Argument formula = eqx().ᜀ(ref tokenizer, this, row, column, referenceStyle);
				if (formula == null)
				{
					// A formula that fails to parse returns false without any format change, and
					// the finally block still calls eqx().ᜐ().
					return false;
				}
				ᜀ(row, column, formula);
				isFormula = true;
			}
			else if (tokenizer.ᜇ())
			{
				base.ᜀ(row, column, 1, true);
			}
			else
			{
				bool stored = false;
				// When allowNumbers is true, the number parse is tried first and then the date
				// parse with Date1904; the boolean parse is never tried on this path.
				if (allowNumbers)
				{
					double number = 0.0;
					if (tokenizer.ᜀ(ref number, ref formatIndex, !format.ᜈ() && !(flags == Format.FormatFlags.ᜁ), false))
					{
						base.ᜀ(row, column, number, true);
						stored = true;
					}
					else if (tokenizer.ᜀ(ref number, ref formatIndex, WorkbookContext.Date1904, -1, false))
					{
						base.ᜀ(row, column, number, true);
						stored = true;
					}
				}
				else if (tokenizer.ᜀ(out bool boolValue))
				{
					// A boolean is accepted only if tokenizer.ᜇ() holds after hxa(), so extra
					// characters after the word leave it as text.
					tokenizer.hxa();
					if (tokenizer.ᜇ())
					{
						ᜇ(row, column, boolValue);
						stored = true;
					}
				}
				if (!stored && tokenizer.ᜀ(out ValueError error))
				{
					tokenizer.hxa();
					if (tokenizer.ᜇ())
					{
						base.ᜁ(row, column, error);
						stored = true;
					}
				}
				if (!stored)
				{
					ᜈ(row, column, WorkbookContext.ᜮ().ᜀ(ref text));
					wrap = wrapText;
				}
			}
			CellXf newXf = null;
			// A new xf is made when the apostrophe state differs from xf.ᜎ(), the same pair
			// SetCellLocked uses, or when wrapping is needed and not yet set.
			if (quoted != xf.ᜎ() || (wrap && !xf.WrapText()))
			{
				newXf = WorkbookContext.ekf().ᜂ(xf);
				newXf.SetIsCell(quoted);
				if (wrap)
				{
					newXf.WrapText(true);
				}
			}
			// formatIndex changes only when a number or date parse proposed a format through its
			// ref argument.
			if (formatIndex != format.ᜅ())
			{
				Format parsedFormat = WorkbookContext.ᜤ().ᜁ(formatIndex);
				Format.FormatFlags parsedFlags = parsedFormat.ᜏ();
				// These cases let ᜈ and ᜈ|ᜉ count as the same kind, so, for example, a cell with
				// flags ᜈ|ᜉ does not take a parsed ᜈ format.
				switch (parsedFlags)
				{
				case Format.FormatFlags.ᜈ:
					if (flags == (Format.FormatFlags.ᜈ | Format.FormatFlags.ᜉ))
					{
						flags = parsedFlags;
					}
					break;
				case Format.FormatFlags.ᜈ | Format.FormatFlags.ᜉ:
					if (flags == Format.FormatFlags.ᜈ || flags == Format.FormatFlags.ᜉ)
					{
						flags = parsedFlags;
					}
					break;
				}
				// The parsed format replaces the cell's own only if the current format passes ᜆ(),
				// the flags differ within mask 0x1FB, the flags are not ᜂ, and they are non-zero
				// or format.ᜄ() is false.
				if (xf.NumberFormat().ᜆ() && ((ushort)parsedFlags & 0x1FB) != ((ushort)flags & 0x1FB) && flags != Format.FormatFlags.ᜂ && (flags != 0 || !format.ᜄ()))
				{
					if (newXf == null)
					{
						newXf = WorkbookContext.ekf().ᜂ(xf);
					}
					newXf.NumberFormat(parsedFormat);
				}
			}
			if (newXf != null)
			{
				ᜀ(row, column, WorkbookContext.ekf().ᜄ(newXf));
				// formatChanged tells the caller that the style changed; TrySetRangeInput passes
				// it on when it spreads the input.
				formatChanged = true;
			}
			SetRowHidden(column, isFormula);
		}
		finally
		{
			eqx().ᜐ();
		}
		return true;
	}

	internal bool TrySetRangeInput(int row, int column, int lastRow, int lastColumn, string text)
	{
		// The length check keeps an empty string from indexing text[0].
		if (text.Length > 0 && text[0] == '=')
		{
			eph(row, column);
			TagTable tagTable = new TagTable(text);
			FormulaTokenizer tokenizer = new FormulaTokenizer(epo(), tagTable);
			tokenizer.ᜄ('=');
			try
			{
				BondFunctions.Argument formula = eqx().ᜀ(ref tokenizer, this, new CellRange2(row, column, lastRow, lastColumn), Globals.ifg());
				if (formula == null)
				{
					return false;
				}
				// This is the same layout SetFormulaRange uses with isArray true, anchored at
				// (row, column) and spanning row to lastRow.
				ᜠ(column)[column].ᜀ(row, formula, true);
				for (int i = column; i <= lastColumn; i++)
				{
					ᜠ(i)[i].ᜀ(formula, row, column, true, row, lastRow);
				}
				SetRowRangeHidden(column, lastColumn, true);
			}
			finally
			{
				eqx().ᜐ();
			}
		}
		else
		{
			if (!SetTextValue(row, column, text, Globals.ifg(), out var formatChanged, true))
			{
				return false;
			}
			// A single-cell range stops after the first cell. For larger ranges the call sits
			// between WorkbookContext.ᝃ() and ᝄ(), and the finally block makes ᝄ() run even if it
			// throws.
			if (row != lastRow || column != lastColumn)
			{
				WorkbookContext.ᝃ();
				try
				{
					NameChangeKind nameChange = NameChangeKind.ᜁ;
					ᜀ(this, row, column, row, column, row, column, lastRow, lastColumn, false, formatChanged, false, true, true, false, false, PasteOperation.None, false, ref nameChange, false, false, false, false, false);
					SetRowRangeHidden(column, lastColumn, false);
				}
				finally
				{
					WorkbookContext.ᝄ();
				}
			}
		}
		return true;
	}

	internal void SetSheetIndex(int index)
	{
		enn = index;
	}

	internal void ClearAll()
	{
		// The bounds 0 to 1048575 rows and 0 to 16383 columns cover every cell this class
		// addresses.
		ClearRangeFormats(0, 0, 1048575, 16383);
	}

	internal void ClearRangeFormats(int firstRow, int firstColumn, int lastRow, int lastColumn)
	{
		epq();
		Row[] array = eqn;
		// Only lastColumn is clamped, to the last index of eqn; the rows are passed on as given.
		if (lastColumn > array.Length - 1)
		{
			lastColumn = array.Length - 1;
		}
		for (int i = firstColumn; i <= lastColumn; i++)
		{
			array[i].ᜆ(firstRow, lastRow);
		}
		SetRowRangeHidden(firstColumn, lastColumn, false);
	}

	internal void ShowRow(int index)
	{
		// An index at or past ᝠ() skips the entry update, but ᝫ() still runs.
		if (index < ᝠ())
		{
			ᝢ()[index].ᜁ(false);
		}
		ᝫ();
	}

	internal void SetRowHidden(int index, bool value)
	{
		if (index < ᝠ())
		{
			ᝢ()[index].ᜃ(value);
		}
		base.ᜅ(value);
	}

	internal void SetRowRangeHidden(int first, int last, bool value)
	{
		if (last >= ᝠ())
		{
			// last is clamped to ᝠ() - 1, so a range that starts past the end changes no entries
			// but still calls base.ᜅ.
			last = ᝠ() - 1;
		}
		RowInfo[] array = ᝢ();
		for (int i = first; i <= last; i++)
		{
			array[i].ᜃ(value);
		}
		base.ᜅ(value);
	}

	internal void SetRowsHidden(int first, int last, bool hidden)
	{
		for (int i = 0; i < eok.ᜀ(); i++)
		{
			SpanInfo span = eok.ᜁ(i);
			int start = AdjustForHidden(ref eny, first, last, hidden, span.ᜄ());
			int end = AdjustForHidden(ref eny, first, last, hidden, span.ᜇ());
			if (end >= 0 && end < span.ᜆ())
			{
				end = span.ᜆ();
			}
			span.fmx = start;
			span.fmy = end;
		}
		// Only the full row range, 0 to 1048575, also updates eny's own flags, with 0xFFF7
		// clearing bit 8.
		if (first == 0 && last == 1048575)
		{
			RowFlags rowFlags = (RowFlags)(ushort)eny.ᜅ();
			if (hidden)
			{
				rowFlags |= RowFlags.ᜁ;
			}
			else
			{
				rowFlags &= (RowFlags)0xFFF7;
			}
			eny.ᜇ((int)(ushort)rowFlags);
		}
		eny.ᜀ(first, last, 8, hidden);
		for (int j = 0; j < eok.ᜀ(); j++)
		{
			SpanInfo span2 = eok.ᜁ(j);
			span2.ᜇ(span2.fmx);
			span2.ᜈ(span2.fmy);
		}
		ent.ᜁ(false);
		ᜋ();
	}

	private int AdjustForHidden(ref DimensionStore store, int first, int last, bool hidden, int position)
	{
		// When hiding, a span end inside first..last on an entry without bit 8 moves past the
		// range. For example, hiding 5 to 9 moves 7 to 10, then across runs that already have bit
		// 8, stopping at store.ᜇ() at most.
		if (hidden)
		{
			if (first <= position && position <= last)
			{
				store.ᜀ(position, out var _, out var spanEnd, out var flags);
				if ((flags & 8) == 0)
				{
					position = last + 1;
					while (true)
					{
						if (position >= store.ᜇ())
						{
							position = store.ᜇ();
							break;
						}
						store.ᜀ(position, out var _, out spanEnd, out flags);
						if ((flags & 8) == 0)
						{
							break;
						}
						position = spanEnd + 1;
					}
				}
			}
		}
		else if (first < position && position <= last + 1)
		{
			// When unhiding, an end in first+1..last+1 whose previous entry has bit 8 moves back
			// to the start of that run, but never below first; unhiding 5 to 9 with 3 to 8 hidden
			// moves 9 back to 5.
			store.ᜀ(position - 1, out var spanStart, out var _, out var flags);
			if ((flags & 8) != 0)
			{
				position = spanStart;
				while (true)
				{
					if (position <= first)
					{
						position = first;
						break;
					}
					store.ᜀ(position - 1, out spanStart, out var _, out flags);
					if ((flags & 8) == 0)
					{
						break;
					}
					position = spanStart;
				}
			}
		}
		return position;
	}

	internal void SetCellText(int row, int column, string text)
	{
		// The text skips the tokenizer that TrySetCellInput uses, so "=1+2" or "12" is never read
		// as a formula or number here.
		Globals.idb.ᜅ(text);
		ᜈ(row, column, WorkbookContext.ᜮ().ᜀ(ref Globals.idb));
		SetRowHidden(column, false);
	}
}
