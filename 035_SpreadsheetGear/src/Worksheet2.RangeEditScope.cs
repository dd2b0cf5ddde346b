/*
 * Saves the parts of a worksheet that a range covers, chosen by RangeState flags, into buffers
 * owned by RangeEditScope, and can later write those buffers back over the same areas. The
 * constructor takes the snapshots and adds the scope to the worksheet's ehk list. While the scope
 * is open, callers can queue deferred work with AddRunFormat, AddHyperlink, AddCellChange,
 * TrackFormat and TrackObject. Apply writes the snapshots back area by area, replays the queued
 * work, hands saved state back to chart listeners, runs range.ᜀ with derived CalcFlags and then
 * calls Dispose. Dispose on its own drops the buffers, completes the queued items and removes the
 * scope from ehk. The FormatConditionCollection members below call ᜀ(1) before they read the
 * condition list, and every Add overload calls mergeAreas.ᜀ before it creates a condition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;

internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2>
{
	internal partial class CellRange : IRange, IEnumerable, IPrintable, IHyperlinks
	{
		internal partial class RangeEditScope : IDisposable
		{
			/// <summary>
			/// Pairs one saved column block from cellBatch with the WorksheetTarget of the current
			/// Apply call, so SpanFormatter can compare spans against the saved block.
			/// </summary>
			private sealed class EditContext
			{
				public global::CellBlock block;

				public WorksheetTarget target;
			}

			/// <summary>
			/// Callback state passed as a CellAction2 while Apply walks the rows it copied into
			/// targetBlock.
			/// </summary>
			private sealed class SpanFormatter
			{
				public global::CellBlock targetBlock;

				public EditContext context;

				/// <summary>
				/// Rebinds only cells whose span still refers to the saved block in the context,
				/// passing the scope's rowIndex, and then reports the cursor depth to the
				/// worksheet's fgv(). Cells whose span points at any other block are left
				/// unchanged.
				/// </summary>
				internal void ApplyToSpan(ref global::CellBlock.CellCursor cursor)
				{
					Cell[] cells = cursor.Cells();
					int slot = cursor.Slot();
					int span = cells[slot].ᜉ();
					if (cursor.Spans()[span].Block == this.context.block)
					{
						cells[slot].ᜀ(targetBlock, this.context.target.scope.rowIndex);
						this.context.target.worksheet.fgv().ᜀ(cursor.Depth());
					}
				}
			}

			/// <summary>
			/// A single instance is shared by every EditContext created in one Apply call, so all
			/// formatters see the same worksheet and scope.
			/// </summary>
			private sealed class WorksheetTarget
			{
				public Worksheet2 worksheet;

				public RangeEditScope scope;
			}

			/// <summary>
			/// Each observer gets one entry. The constructor fills it through listener.ᜀ(out, out),
			/// and Apply passes both values back unchanged.
			/// </summary>
			private struct SavedCellState
			{
				internal ChartListener listener;

				internal ChartListener.SheetOptions options;

				internal ChartListener.te paneState;
			}

			/// <summary>
			/// A queued run of count cells, starting at address, that should end up with style.
			/// AddRunFormat calls style.ឨ() once per binding, and Complete makes the matching
			/// style.ឬ call when the scope is disposed.
			/// </summary>
			internal class CellBinding
			{
				private ajx address;

				private int count;

				private EvalContext evalContext;

				private Worksheet2 worksheet;

				private Calc.EvalResult style;

				/// <summary>
				/// The eval context is captured here, so Complete and ApplyRuns use the fgv()
				/// instance that existed when the run was queued.
				/// </summary>
				internal CellBinding(Worksheet2 sheet, int row, int column, int length, Calc.EvalResult runStyle)
				{
					worksheet = sheet;
					evalContext = worksheet.fgv();
					address = new ajx(row, column);
					count = length;
					style = runStyle;
				}

				internal void Complete()
				{
					style.ឬ(evalContext);
				}

				/// <summary>
				/// Walks the run from its start and advances result by the number of cells handled
				/// at each step, until count cells are covered. Cells whose style differs are
				/// rewritten in blocks through cells[slot].ᜀ. Cells that already carry the style
				/// are skipped up to the end of their span.
				/// </summary>
				internal void ApplyRuns()
				{
					int result = 0;
					while (result < count)
					{
						global::CellBlock.CellCursor cursor = worksheet.ᜢ(address.ᜇ() + result, address.ᜂ());
						if ((object)cursor.Style() != style)
						{
							Cell[] cells = cursor.Cells();
							int slot = cursor.Slot();
							// Receives the remaining length (count - result) and returns how many
							// cells it actually applied, so one call may cover only part of the
							// run.
							int applied = cells[slot].ᜀ(worksheet.fgh, cells, slot, cursor.Position(), count - result, style);
							cursor.GetTable().ᜄ(cursor.Depth());
							for (int i = 0; i < applied; i++)
							{
								cells[slot + i].ems();
							}
							evalContext.ᜀ(cursor.Depth());
							result += applied;
						}
						else
						{
							global::CellBlock.BlockEntry[] spans = cursor.Spans();
							int depth = cursor.Depth();
							int end = spans[depth].End;
							int position = cursor.Position();
							// Example: with count 10, a cursor at position 3 and a span End of 7,
							// length is 5, so result goes from 0 to 5 without changing those
							// cells.
							int length = end - position + 1;
							result += length;
						}
					}
				}
			}

			/// <summary>
			/// A deferred target.ᜀ(context.hsm, value) call. value may be null.
			/// </summary>
			internal class HyperlinkChange
			{
				private CellContext context;

				private Calc.xv target;

				private Calc.EvalResult value;

				internal HyperlinkChange(CellContext cellContext, Calc.xv link, Calc.EvalResult linkValue)
				{
					context = cellContext;
					target = link;
					value = linkValue;
				}

				/// <summary>
				/// Calls ឬ only when value is non-null. This mirrors AddHyperlink, which calls ឨ
				/// under the same condition.
				/// </summary>
				internal void Finish()
				{
					if (value != null)
					{
						value.ឬ(context.hsm);
					}
				}

				internal void Apply()
				{
					target.ᜀ(context.hsm, value);
				}
			}

			/// <summary>
			/// Captures a single cell's content at construction so Flush can write it back later.
			/// The kind decides which field holds the data.
			/// </summary>
			internal class ColumnBinding
			{
				/// <summary>
				/// Stores the number for Numbers, the string index for Strings and Index() for
				/// Flags. The ReadStored helpers cast it back to int.
				/// </summary>
				private double value;

				private Worksheet2 worksheet;

				private Calc.EvalResult formula;

				private ajx address;

				private global::CellBlock.CellKind kind;

				internal ColumnBinding(Worksheet2 sheet, int row, int column, ref global::CellBlock.CellValue2 cellValue)
				{
					worksheet = sheet;
					address = new ajx(row, column);
					// For Strings, ᜅ is called on this block's ᜃ() with the index. Commit makes
					// the matching ᜉ call through the same sheet.ᜟ(column) path.
					global::CellBlock block = sheet.ᜟ(column);
					kind = cellValue.kind;
					switch (kind)
					{
					case global::CellBlock.CellKind.Numbers:
						value = cellValue.number;
						break;
					case global::CellBlock.CellKind.Formulas:
						// The resolved formula gets ឨ here. Commit balances it with ឬ.
						formula = cellValue.ResolveFormula(sheet.fgu());
						formula.ឨ();
						break;
					case global::CellBlock.CellKind.Strings:
					{
						int index = cellValue.index;
						WriteStoredCount(index);
						block.ᜃ().ᜅ(index);
						break;
					}
					case global::CellBlock.CellKind.Flags:
						WriteStoredInt(cellValue.Index());
						break;
					}
				}

				/// <summary>
				/// Releases the per-kind holds taken in the constructor, then sets kind to Codes.
				/// Codes has no case in this switch, so a second Commit does nothing. This matters
				/// because Apply's Flush commits and the following Dispose commits again.
				/// </summary>
				internal void Commit()
				{
					switch (kind)
					{
					case global::CellBlock.CellKind.Formulas:
						formula.ឬ(worksheet.fgv());
						break;
					case global::CellBlock.CellKind.Strings:
						worksheet.ᜟ(address.ᜂ()).ᜃ().ᜉ(ReadStoredCount());
						break;
					}
					kind = global::CellBlock.CellKind.Codes;
				}

				/// <summary>
				/// Writes the captured value back to its cell according to kind, then calls Commit
				/// and worksheet.ᜂ(row, column, false).
				/// </summary>
				internal void Flush()
				{
					int row = address.ᜇ();
					int column = address.ᜂ();
					switch (kind)
					{
					case global::CellBlock.CellKind.Numbers:
						((IWorksheetBase)worksheet).ᜀ(row, column, value, false);
						break;
					case global::CellBlock.CellKind.Formulas:
						worksheet.ᜀ(row, column, formula);
						break;
					case global::CellBlock.CellKind.Strings:
					{
						// The stored index is written to the cell first and then passed to fgi.ᜀ
						// along with the column block and row.
						int index = ReadStoredCount();
						((IWorksheetBase)worksheet).ᜆ(row, column, index);
						worksheet.fgi.ᜀ(index, worksheet.ᜟ(column), row);
						break;
					}
					case global::CellBlock.CellKind.Flags:
						worksheet.ᜇ(row, column, ReadStoredInt());
						break;
					// Covers Codes, which is the state after Commit, and any kind the constructor
					// did not capture.
					default:
						((IWorksheetBase)worksheet).ᜀ(row, column, 1, true);
						break;
					}
					Commit();
					worksheet.ᜂ(row, column, false);
				}

				private int ReadStoredCount()
				{
					return (int)value;
				}

				private void WriteStoredCount(int count)
				{
					value = count;
				}

				private int ReadStoredInt()
				{
					return (int)value;
				}

				private void WriteStoredInt(int stored)
				{
					value = stored;
				}
			}

			/// <summary>
			/// Each bit selects one part of the sheet to save and write back. ReverseOrder is the
			/// exception: it replaces the range with range.ᜤ() before anything is read.
			/// </summary>
			[Flags]
			internal enum RangeState
			{
				None = 0,
				Values = 1,
				Styles = 2,
				Hyperlinks2 = 4,
				Notes = 8,
				RowHeights = 0x10,
				ColumnWidths = 0x20,
				ReverseOrder = 0x40,
				Validations = 0x80,
				Names = 0x100,
				Shapes = 0x200,
				ListObjects = 0x400,
				ConditionalFormats = 0x800
			}

			/// <summary>
			/// The order matters. The range is fixed first, so that rowIndex, firstRow and every
			/// offset are computed against the range that Apply later replays.
			/// </summary>
			internal RangeEditScope(IRange source, RangeState flags)
			{
				// The cast throws InvalidCastException if source is not a CellRange.
				range = (CellRange)source;
				Reset4();
				if ((flags & RangeState.ReverseOrder) != 0)
				{
					range = range.ᜤ();
				}
				kinds = flags;
				Worksheet2 worksheet = range.worksheet;
				AreaRef area = range.area;
				AreaRef[] areas = range.GetAreas();
				// These start from range.area and are lowered to the minimum over areas[1..].
				// Example: if area starts at ᜋ 5 and another area at 2, rowIndex is 2, and the
				// first area gets startOffset 3.
				rowIndex = area.ᜋ();
				firstRow = area.ᜃ();
				savedCells = new SavedCellState[worksheet.observers.ᜀ()];
				for (int i = 0; i < worksheet.observers.ᜀ(); i++)
				{
					ChartListener listener = worksheet.observers.ᜁ(i);
					savedCells[i].listener = listener;
					listener.ᜀ(out savedCells[i].options, out savedCells[i].paneState);
				}
				if (areas != null)
				{
					for (int j = 1; j < areas.Length; j++)
					{
						if (areas[j].ᜋ() < rowIndex)
						{
							rowIndex = areas[j].ᜋ();
						}
						if (areas[j].ᜃ() < firstRow)
						{
							firstRow = areas[j].ᜃ();
						}
					}
				}
				if ((flags & RangeState.ConditionalFormats) != 0 && worksheet.changeTracker != null)
				{
					shapeCollection = new AutoFilter(worksheet, worksheet.changeTracker);
					// The copied AutoFilter and the RowHeights branch both save cellFormats into
					// mergeStart.
					SyncCells(ref worksheet.cellFormats, ref mergeStart, shapeCollection.ᜃ(), shapeCollection.ᜄ(), 1048575);
				}
				if ((flags & RangeState.ListObjects) != 0)
				{
					worksheet.mergeAreas.ᜀ(range, ref listObjectEdits);
				}
				if ((flags & RangeState.Names) != 0)
				{
					worksheet.hyperlinks.ᜀ(range, ref tableEdits);
				}
				// If areas is null, the loop runs once for the single area.
				int areaIndex = 0;
				while (true)
				{
					int startOffset = area.ᜋ() - rowIndex;
					int endOffset = area.ᜌ() - rowIndex;
					if ((flags & RangeState.Values) != 0)
					{
						// saved is the current length of fbf. Example: with firstRow 3, column 7
						// and fbf of length 2, offset is 4, so fbf grows to 5 and entries 2 to 4
						// are initialised with limit 1048575.
						int saved = ((fbf != null) ? fbf.Length : 0);
						// Columns beyond efp are skipped. Visiting columns in descending order
						// means the first column has the largest offset, so fbf usually grows at
						// most once per area.
						for (int column = Math.Min(area.ᜄ(), worksheet.efp.Length - 1); column >= area.ᜃ(); column--)
						{
							// Columns for which efp[column].ᜈ over this area's bounds returns true
							// are not saved. Apply skips the matching fbf entries by the same
							// test.
							if (worksheet.efp[column].ᜈ(area.ᜋ(), area.ᜌ()))
							{
								continue;
							}
							int offset = column - firstRow;
							if (offset >= saved)
							{
								at[] grown = new at[offset + 1];
								if (saved != 0)
								{
									ArrayCopy.ᜀ(fbf, grown, saved);
								}
								while (saved < grown.Length)
								{
									grown[saved++].ᜀ(worksheet.fgj.ecs(), (CellEditor)null, 1048575);
								}
								fbf = grown;
							}
							fbf[offset].ᜀ(ref worksheet.efp[column], area.ᜋ(), area.ᜌ(), startOffset, endOffset);
						}
						// SyncValues copies nothing unless range.ewv()/ewt() or the area's ᜊ()/ᜉ()
						// flag is true.
						SyncValues(range.ewv(), area.ᜊ(), ref worksheet.egn, ref fbo, area.ᜋ(), area.ᜌ(), 1048575);
						SyncValues(range.ewt(), area.ᜉ(), ref worksheet.efs, ref fbj, area.ᜃ(), area.ᜄ(), 16383);
					}
					if ((flags & RangeState.Shapes) != 0 && worksheet.drawingShapes != null)
					{
						worksheet.drawingShapes.ᜀ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ(), ref shapeEdits);
					}
					if ((flags & RangeState.Styles) != 0)
					{
						// Blocks are stored in cellBatch at offsets relative to rowIndex and
						// firstRow. Apply's column = i + firstRow reverses this mapping.
						worksheet.ᜀ(area.ᜋ(), area.ᜃ(), ref cellBatch, area.ᜋ() - rowIndex, area.ᜃ() - firstRow, area.ᜍ(), area.ᜅ());
					}
					if ((flags & RangeState.RowHeights) != 0)
					{
						SyncCells(ref worksheet.cellFormats, ref mergeStart, area.ᜋ(), area.ᜌ(), 1048575);
						SyncCells(ref worksheet.cellComments, ref mergeEnd, area.ᜋ(), area.ᜌ(), 1048575);
					}
					if ((flags & RangeState.ColumnWidths) != 0)
					{
						SyncCells(ref worksheet.cellFlags, ref startAddress, area.ᜃ(), area.ᜄ(), 16383);
						SyncCells(ref worksheet.cellContents, ref endAddress, area.ᜃ(), area.ᜄ(), 16383);
					}
					if ((flags & RangeState.Notes) != 0)
					{
						// The last argument is false only for the first area.
						worksheet.dimensions.ᜀ(ref options, area, areaIndex != 0);
					}
					if ((flags & RangeState.Hyperlinks2) != 0)
					{
						// Collects every entry of chartObjects whose ᜀ test passes for this area.
						// For areas after the first, an entry whose ᜂ() already matches a
						// collected one is skipped, so an overlap is recorded once.
						NamedRange.IChartCollection charts = worksheet.chartObjects;
						for (int k = 0; k < charts.ᜄ(); k++)
						{
							NamedRange chart = charts.ᜁ(k);
							if (!chart.ᜀ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ()))
							{
								continue;
							}
							if (hyperlinkChanges == null)
							{
								hyperlinkChanges = new List<NamedRange>();
							}
							if (areaIndex != 0)
							{
								bool found = false;
								for (int l = 0; l < hyperlinkChanges.Count; l++)
								{
									if (hyperlinkChanges[l].ᜀ(chart.ᜂ()))
									{
										found = true;
										break;
									}
								}
								if (found)
								{
									continue;
								}
							}
							hyperlinkChanges.Add(new NamedRange(charts, chart.ᜂ(), chart));
						}
					}
					int next = ++areaIndex;
					if (areas == null || next == areas.Length)
					{
						break;
					}
					area = areas[next];
				}
				// The list is created on first use. Dispose removes this scope from it again.
				if (worksheet.ehk == null)
				{
					worksheet.ehk = new LinkedList<RangeEditScope>();
				}
				worksheet.ehk.AddLast(this);
			}

			/// <summary>
			/// Calls range.ᜆ(). The constructor, Apply and Dispose all call this before touching
			/// the range.
			/// </summary>
			internal void Reset4()
			{
				range.ᜆ();
			}

			/// <summary>
			/// The range != null guard, together with range = null at the end, makes a second
			/// Dispose (for example after Apply) do nothing.
			/// </summary>
			public void Dispose()
			{
				if (range != null)
				{
					Reset4();
					if (fbf != null)
					{
						for (int i = 0; i < fbf.Length; i++)
						{
							fbf[i].ᜈ();
						}
						fbf = null;
					}
					if (cellBatch != null)
					{
						for (int j = 0; j < cellBatch.Length; j++)
						{
							global::CellBlock block = cellBatch[j];
							// Each saved block is filled over its whole length before the batch is
							// dropped.
							block.FillRange(0, block.Length(), true);
						}
						cellBatch = null;
					}
					fbj.ᜈ();
					fbo.ᜈ();
					options = null;
					hyperlinkChanges = null;
					// After Apply these lists still hold their items, so Complete, Finish and
					// Commit run here. Commit's reset to Codes keeps the already-flushed bindings
					// from releasing twice.
					if (cellBindings != null)
					{
						for (int k = 0; k < cellBindings.Count; k++)
						{
							cellBindings[k].Complete();
						}
						cellBindings = null;
					}
					if (hyperlinkEntries != null)
					{
						for (int l = 0; l < hyperlinkEntries.Count; l++)
						{
							hyperlinkEntries[l].Finish();
						}
						hyperlinkEntries = null;
					}
					if (columnBindings != null)
					{
						for (int m = 0; m < columnBindings.Count; m++)
						{
							columnBindings[m].Commit();
						}
						columnBindings = null;
					}
					if (shapeEdits != null)
					{
						for (int n = 0; n < shapeEdits.Count; n++)
						{
							shapeEdits[n].ᜀ();
						}
						shapeEdits = null;
					}
					// After a successful Apply this is null, so the tracker installed on the
					// worksheet is not passed to ᜎ.
					if (shapeCollection != null)
					{
						shapeCollection.ᜎ();
						shapeCollection = null;
					}
					if (listObjectEdits != null)
					{
						for (int p = 0; p < listObjectEdits.Count; p++)
						{
							listObjectEdits[p].ResetAll();
						}
						listObjectEdits = null;
					}
					if (tableEdits != null)
					{
						for (int q = 0; q < tableEdits.Count; q++)
						{
							tableEdits[q].eue();
						}
						tableEdits = null;
					}
					range.worksheet.ehk.Remove(this);
					range = null;
				}
			}

			/// <summary>
			/// When range.ᜊ() is true, the range is re-inserted instead. Any non-zero direction
			/// maps to InsertShiftDirection value 1 and zero maps to 0. Otherwise the work goes to
			/// range.ᜀ with the mergeStart buffer.
			/// </summary>
			internal void DeleteCells(bool shift, DeleteShiftDirection direction)
			{
				if (range.ᜊ())
				{
					if (shift)
					{
						GetRange().Insert((InsertShiftDirection)((direction != 0) ? 1 : 0));
					}
					else
					{
						GetRange().Insert();
					}
					return;
				}
				range.ᜀ(ref mergeStart, shift, direction);
			}

			/// <summary>
			/// Writes the saved snapshots back area by area in the order they were saved, replays
			/// queued items, then recalculates and disposes the scope.
			/// </summary>
			internal void Apply()
			{
				WorksheetTarget target = new WorksheetTarget();
				target.scope = this;
				Reset4();
				target.worksheet = range.worksheet;
				int areaIndex = 0;
				AreaRef area;
				// For Styles, every area is first passed to worksheet.ᜀ(..., false) before any
				// data is written back. areaIndex is then reset for the main loop.
				if ((kinds & RangeState.Styles) != 0)
				{
					do
					{
						area = range.ᜂ(areaIndex);
						target.worksheet.ᜀ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ(), false);
					}
					while (++areaIndex < range.__n3ca0fe71bcb2b7913c97637d());
					areaIndex = 0;
				}
				CalcFlags calcFlags;
				// The comparisons use the full kinds value, extra bits included. Example:
				// Values|ReverseOrder is neither exact match, so it takes ᜉ.
				if (kinds == RangeState.Values)
				{
					calcFlags = CalcFlags.ᜂ;
				}
				else if (kinds == RangeState.Styles || kinds == (RangeState.Values | RangeState.Styles))
				{
					calcFlags = CalcFlags.ᜁ;
				}
				else
				{
					calcFlags = CalcFlags.ᜉ;
				}
				do
				{
					area = range.ᜂ(areaIndex);
					int startOffset = area.ᜋ() - rowIndex;
					int endOffset = area.ᜌ() - rowIndex;
					if ((kinds & RangeState.Values) != 0)
					{
						target.worksheet.ᜀ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ(), false, false, false, false, false);
						if (fbf != null)
						{
							// The upper bound is the last column fbf covers, fbf.Length + firstRow
							// - 1. efp is grown through worksheet.ᜀ(column) when a saved column
							// lies past its end.
							for (int column = Math.Min(area.ᜄ(), fbf.Length + firstRow - 1); column >= area.ᜃ(); column--)
							{
								if (!fbf[column - firstRow].ᜈ(startOffset, endOffset))
								{
									if (column >= target.worksheet.efp.Length)
									{
										target.worksheet.ᜀ(column);
									}
									target.worksheet.efp[column].ᜀ(ref fbf[column - firstRow], startOffset, endOffset, area.ᜋ(), area.ᜌ());
								}
							}
						}
						SyncValues(range.ewv(), area.ᜊ(), ref fbo, ref target.worksheet.egn, area.ᜋ(), area.ᜌ(), 1048575);
						SyncValues(range.ewt(), area.ᜉ(), ref fbj, ref target.worksheet.efs, area.ᜃ(), area.ᜄ(), 16383);
					}
					// cellBatch is nulled after the first pass, so styles are copied back once
					// even when the range has several areas.
					if ((kinds & RangeState.Styles) != 0 && cellBatch != null)
					{
						for (int i = 0; i < cellBatch.Length; i++)
						{
							EditContext context = new EditContext();
							context.target = target;
							context.block = cellBatch[i];
							int column = i + firstRow;
							int length = context.block.Length();
							if (length == 0)
							{
								continue;
							}
							SpanFormatter formatter = new SpanFormatter();
							formatter.context = context;
							formatter.targetBlock = formatter.context.target.worksheet.ᜠ(column)[column];
							// Copies length rows from the saved block into the live column block
							// at rowIndex. The next line then walks rows rowIndex to rowIndex +
							// length - 1; for example, rowIndex 4 and length 3 gives rows 4 to 6.
							formatter.targetBlock.CopyRangeFrom(formatter.context.block, 0, rowIndex, length, length, false, true, null, true, false, false);
							formatter.targetBlock.ᜀ(rowIndex, rowIndex + length - 1, new CellAction2(formatter.ApplyToSpan));
						}
						cellBatch = null;
					}
					if ((kinds & RangeState.RowHeights) != 0)
					{
						// The full-width call (columns 0 to 16383) runs before the saved tables
						// are copied back. displayOptions.ᜁ(true) runs between the two copies.
						target.worksheet.ᜀ(area.ᜋ(), 0, area.ᜌ(), 16383, true, false, false);
						SyncCells(ref mergeStart, ref target.worksheet.cellFormats, area.ᜋ(), area.ᜌ(), 1048575);
						target.worksheet.displayOptions.ᜁ(true);
						SyncCells(ref mergeEnd, ref target.worksheet.cellComments, area.ᜋ(), area.ᜌ(), 1048575);
					}
					if ((kinds & RangeState.ColumnWidths) != 0)
					{
						// This mirrors the RowHeights branch over the full row span up to 1048575,
						// with displayOptions.ᜀ(true) between the two copies.
						target.worksheet.ᜀ(0, area.ᜃ(), 1048575, area.ᜄ(), false, true, false);
						SyncCells(ref startAddress, ref target.worksheet.cellFlags, area.ᜃ(), area.ᜄ(), 16383);
						target.worksheet.displayOptions.ᜀ(true);
						SyncCells(ref endAddress, ref target.worksheet.cellContents, area.ᜃ(), area.ᜄ(), 16383);
					}
					if ((kinds & RangeState.Notes) != 0)
					{
						target.worksheet.ᜆ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ());
					}
					if ((kinds & RangeState.Hyperlinks2) != 0)
					{
						target.worksheet.chartObjects.ᜀ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ());
					}
					if ((kinds & RangeState.Shapes) != 0)
					{
						target.worksheet.ᜃ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ());
					}
					if ((kinds & RangeState.ListObjects) != 0)
					{
						target.worksheet.mergeAreas.ᜀ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ());
					}
					if ((kinds & RangeState.Names) != 0)
					{
						target.worksheet.ᜅ(area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ());
					}
				}
				while (++areaIndex < range.__n3ca0fe71bcb2b7913c97637d());
				// Entries gathered by dimensions.ᜀ in the constructor are applied once, after
				// every area has been handled.
				if (options != null)
				{
					for (int j = 0; j < options.ᜁ(); j++)
					{
						target.worksheet.ᜁ(options.ᜁ(j));
					}
					options = null;
				}
				if (hyperlinkChanges != null)
				{
					for (int k = 0; k < hyperlinkChanges.Count; k++)
					{
						target.worksheet.chartObjects.ᜀ(hyperlinkChanges[k]);
					}
					hyperlinkChanges = null;
				}
				// Queued items are replayed in a fixed order: run formats, then hyperlinks, then
				// cell changes. The lists are left in place so Dispose can release them.
				if (cellBindings != null)
				{
					for (int l = 0; l < cellBindings.Count; l++)
					{
						cellBindings[l].ApplyRuns();
					}
				}
				if (hyperlinkEntries != null)
				{
					for (int m = 0; m < hyperlinkEntries.Count; m++)
					{
						hyperlinkEntries[m].Apply();
					}
				}
				if (columnBindings != null)
				{
					for (int n = 0; n < columnBindings.Count; n++)
					{
						columnBindings[n].Flush();
					}
				}
				if (shapeEdits != null)
				{
					for (int p = 0; p < shapeEdits.Count; p++)
					{
						shapeEdits[p].ᜁ();
					}
					shapeEdits = null;
				}
				if ((kinds & RangeState.ConditionalFormats) != 0)
				{
					// shapeCollection is non-null only if a tracker existed at construction. In
					// that case the saved formats are copied back and the current tracker gets ᜆ
					// and ᜎ before the copy replaces it.
					if (shapeCollection != null)
					{
						SyncCells(ref mergeStart, ref target.worksheet.cellFormats, shapeCollection.ᜃ(), shapeCollection.ᜄ(), 1048575);
						if (target.worksheet.changeTracker != null)
						{
							target.worksheet.changeTracker.ᜆ();
							target.worksheet.changeTracker.ᜎ();
						}
						target.worksheet.changeTracker = shapeCollection;
						shapeCollection.ᜅ();
						target.worksheet.ᜐ();
						shapeCollection.ᜆ();
						// Clearing it stops Dispose from calling ᜎ on the tracker now installed on
						// the worksheet.
						shapeCollection = null;
					}
					else if (target.worksheet.changeTracker != null)
					{
						target.worksheet.ᜁ(true);
					}
				}
				if (listObjectEdits != null)
				{
					target.worksheet.mergeAreas.ᜀ(listObjectEdits);
					listObjectEdits = null;
				}
				if (tableEdits != null)
				{
					target.worksheet.hyperlinks.ᜀ(tableEdits);
					tableEdits = null;
				}
				// Saved state is handed back only to listeners that worksheet.ᜀ(listener) accepts.
				for (int q = 0; q < savedCells.Length; q++)
				{
					ChartListener listener = savedCells[q].listener;
					if (target.worksheet.ᜀ(listener))
					{
						listener.ᜀ(savedCells[q].options, savedCells[q].paneState);
					}
				}
				range.ᜀ(calcFlags);
				// Dispose runs last, so queued items are completed after they have been replayed.
				Dispose();
			}

			/// <summary>
			/// Returns the range as possibly replaced by ReverseOrder. After Dispose it returns
			/// null.
			/// </summary>
			internal CellRange GetRange()
			{
				return range;
			}

			/// <summary>
			/// With ListObjects set, the item's area first gets ᜅ(range). If the item has no cells
			/// left, its rule states are cleared and it is not tracked. Tracked items later go to
			/// mergeAreas.ᜀ in Apply, or get ResetAll in Dispose.
			/// </summary>
			internal void TrackFormat(RuleComparer.ConditionRuleContainer.PivotItem item)
			{
				if ((kinds & RangeState.ListObjects) != 0)
				{
					item.Area().ᜅ(range);
					if (!item.HasCells())
					{
						item.ClearRuleStates();
						return;
					}
				}
				if (listObjectEdits == null)
				{
					listObjectEdits = new List<RuleComparer.ConditionRuleContainer.PivotItem>();
				}
				listObjectEdits.Add(item);
			}

			/// <summary>
			/// Works like TrackFormat, but under the Names flag, with tableEdits and hyperlinks.ᜀ.
			/// </summary>
			internal void TrackObject(DataValidationSet.TableItem item)
			{
				if ((kinds & RangeState.Names) != 0)
				{
					item.ᜈ().ᜅ(range);
					if (!item.ᜍ())
					{
						item.euf();
						return;
					}
				}
				if (tableEdits == null)
				{
					tableEdits = new List<DataValidationSet.TableItem>();
				}
				tableEdits.Add(item);
			}

			internal void AddRunFormat(Worksheet2 sheet, int row, int column, int length, Calc.EvalResult style)
			{
				if (cellBindings == null)
				{
					cellBindings = new List<CellBinding>();
				}
				CellBinding item = new CellBinding(sheet, row, column, length, style);
				cellBindings.Add(item);
				// style.ឨ() is called once per queued run and is balanced by CellBinding.Complete.
				style.ឨ();
			}

			internal void AddHyperlink(CellContext context, Calc.xv link, Calc.EvalResult value)
			{
				if (hyperlinkEntries == null)
				{
					hyperlinkEntries = new List<HyperlinkChange>();
				}
				HyperlinkChange item = new HyperlinkChange(context, link, value);
				hyperlinkEntries.Add(item);
				// A null value is queued as well, but gets neither ឨ here nor ឬ in Finish.
				if (value != null)
				{
					value.ឨ();
				}
			}

			internal void AddCellChange(Worksheet2 sheet, int row, int column, ref global::CellBlock.CellValue2 cellValue)
			{
				if (columnBindings == null)
				{
					columnBindings = new List<ColumnBinding>();
				}
				ColumnBinding item = new ColumnBinding(sheet, row, column, ref cellValue);
				columnBindings.Add(item);
			}

			/// <summary>
			/// Used in both directions: the constructor copies from the worksheet, and Apply copies
			/// back into it. An empty target (ᜄ() == 0) is initialised from source.ᜅ() with limit
			/// before positions first to last are copied.
			/// </summary>
			private void SyncCells(ref CellFlagTable source, ref CellFlagTable target, int first, int last, int limit)
			{
				if (target.ᜄ() == 0)
				{
					target.ᜅ(source.ᜅ(), limit);
				}
				target.ᜀ(ref source, first, last, first, last);
			}

			/// <summary>
			/// When both flags are false this does nothing and target stays as it was.
			/// </summary>
			private void SyncValues(bool wholeRows, bool wholeArea, ref at source, ref at target, int first, int last, int limit)
			{
				if (wholeRows || wholeArea)
				{
					if (target.ᜄ() == 0)
					{
						target.ᜀ(range.worksheet.fgj.ecs(), source.ᜅ(), limit);
					}
					target.ᜀ(ref source, first, last, first, last);
				}
			}
		}

		internal partial class FormatConditionCollection : IFormatConditions
		{
			private ItemList<RuleComparer.ConditionRuleContainer> conditions;

			private RuleComparer.ConditionRuleContainer.PivotItem ownerFormat;

			private bool isLoaded;

			private long sheetId;

			private CellRange owner;

			/// <summary>
			/// Throws IndexOutOfRangeException for a negative index or one at or beyond Count. Each
			/// access builds a new sp from the rule's container item and the rule's position within
			/// it.
			/// </summary>
			public IFormatCondition this[int index]
			{
				get
				{
					ᜀ(1);
					if (index < 0 || index >= conditions.ᜌ())
					{
						throw new IndexOutOfRangeException("Invalid conditional format index.");
					}
					RuleComparer.ConditionRuleContainer rule = conditions.ᜇ(index);
					RuleComparer.ConditionRuleContainer.PivotItem item = rule.ᜉ();
					return new sp(this, item, item.IndexOfRule(rule), index);
				}
			}

			public int Count
			{
				get
				{
					ᜀ(1);
					return conditions.ᜌ();
				}
			}

			/// <summary>
			/// Passes 2 as the final argument. AddColorScale is the only method that passes
			/// anything else.
			/// </summary>
			public IFormatCondition Add(FormatConditionType type)
			{
				ᜃ().mergeAreas.ᜀ(type);
				return ᜀ(type, FormatConditionOperator.None, ContainsOperator.None, TimePeriods.None, null, null, null, 2);
			}

			public IFormatCondition Add(FormatConditionType type, FormatConditionOperator op, string formula1, string formula2)
			{
				ᜃ().mergeAreas.ᜀ(type, ref op, formula1, formula2);
				return ᜀ(type, op, ContainsOperator.None, TimePeriods.None, formula1, formula2, null, 2);
			}

			public IFormatCondition Add(FormatConditionType type, ContainsOperator textOperator, string comparisonText)
			{
				ᜃ().mergeAreas.ᜀ(type, textOperator, comparisonText);
				return ᜀ(type, FormatConditionOperator.None, textOperator, TimePeriods.None, null, null, comparisonText, 2);
			}

			public IFormatCondition Add(FormatConditionType type, TimePeriods periodOperator)
			{
				ᜃ().mergeAreas.ᜀ(type, periodOperator);
				return ᜀ(type, FormatConditionOperator.None, ContainsOperator.None, periodOperator, null, null, null, 2);
			}

			/// <summary>
			/// The parameterless Add shortcuts below forward a fixed type to
			/// Add(FormatConditionType).
			/// </summary>
			public IFormatCondition AddAboveAverage()
			{
				return Add(FormatConditionType.AboveAverageCondition);
			}

			/// <summary>
			/// Only 2 or 3 are accepted. The check runs after mergeAreas.ᜀ has already been called
			/// for the type.
			/// </summary>
			public IFormatCondition AddColorScale(int colorScaleType)
			{
				FormatConditionType type = FormatConditionType.ColorScale;
				ᜃ().mergeAreas.ᜀ(type);
				if (colorScaleType != 2 && colorScaleType != 3)
				{
					throw new ArgumentException("Invalid color scale type.");
				}
				return ᜀ(type, FormatConditionOperator.None, ContainsOperator.None, TimePeriods.None, null, null, null, colorScaleType);
			}

			public IFormatCondition AddDatabar()
			{
				return Add(FormatConditionType.Databar);
			}

			public IFormatCondition AddIconSetCondition()
			{
				return Add(FormatConditionType.IconSets);
			}

			public IFormatCondition AddTop10()
			{
				return Add(FormatConditionType.Top10);
			}

			public IFormatCondition AddUniqueValues()
			{
				return Add(FormatConditionType.UniqueValues);
			}
		}
	}
}
