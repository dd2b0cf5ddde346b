/*
 * Keeps a worksheet's data validation rules (TableItem objects) in a growable array with a
 * separate live count, along with window position fields, a last object id and one claimed drawing
 * shape. Rules enter through AddRule, MergeRule or the readers. The edit passes (shift, update,
 * transform, recalculate) change every rule's areas and then drop rules left without cells through
 * RemoveRuleAt. CopyFrom and CopyRange clone rules into this set through a Calc.CalcContext bound
 * to both owning sheets, and WriteXml emits the set only when it holds rules.
 */
using System.Collections.Generic;

internal partial class Worksheet2 {
	// Member types
	internal partial class DataValidationSet {
		// Constants
		private const int MaxRules = 512;
		private const int NoIndex = -1;

		// Fields
		private WindowState mode;
		private int xWindow;
		private int yWindow;
		/// <summary>
		/// Object id a shape must carry for TryClaimShape to accept it; it starts at NoIndex and is
		/// set by ReadHeader or CopyFrom.
		/// </summary>
		private int lastObjId;
		private DrawingShapes.ShapeImpl activeShape;
		/// <summary>
		/// Only the first ruleCount slots of rules are live; the array can be longer, and the loops
		/// never read past the count.
		/// </summary>
		private int ruleCount;
		private TableItem[] rules;
		private Worksheet2 owner;

		// Instance constructors
		internal DataValidationSet(Worksheet2 owner) {
			this.owner = owner;
			mode = WindowState.Pinned;
			lastObjId = NoIndex;
		}

		// Methods
		internal void ClearRules() {
			// Resets each live rule but keeps all of them in the set, so the count does not
			// change.
			for (int i = 0; i < ruleCount; i++) {
				rules[i].Reset();
			}
		}
		internal void AddRule(TableItem rule) {
			// Grows by about 1.7 times with a floor of three slots: an empty set gets 3, then 3
			// becomes 5, 5 becomes 8 and 10 becomes 17. A zero-length array left by ReadHeader
			// also takes this path.
			if (rules == null || ruleCount == rules.Length) {
				TableItem[] grown = new TableItem[System.Math.Max(3, ruleCount * 17 / 10)];
				if (rules != null) {
					ArrayCopy.Copy(rules, grown, ruleCount);
				}
				rules = grown;
			}
			rules[ruleCount++] = rule;
		}
		internal void ReleaseShape(DrawingShapes.ShapeImpl shape) {
			// Clears the claim only when the given shape is the one held; any other shape leaves
			// it untouched.
			if (activeShape == shape) {
				activeShape = null;
			}
		}
		internal bool TryClaimShape(DrawingShapes.ShapeImpl shape) {
			// Succeeds only for a shape whose ObjID equals lastObjId while no shape is held, so at
			// most one shape is held until ReleaseShape.
			if (lastObjId == shape.ObjID && activeShape == null) {
				activeShape = shape;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Takes the given area out of every rule and drops rules left with no cells.
		/// </summary>
		internal void ShiftRowsColumns(int firstRow, int firstColumn, int lastRow, int lastColumn) {
			for (int i = 0; i < ruleCount; i++) {
				TableItem rule = rules[i];
				rule.SubtractArea(firstRow, firstColumn, lastRow, lastColumn);
				if (!rule.HasCells()) {
					RemoveRuleAt(i);
					// Stepping i back after a removal makes the loop visit the rule that
					// RemoveRuleAt shifted into this slot; the other edit passes below rely on the
					// same step.
					i--;
				}
			}
		}
		/// <summary>
		/// Removes the given areas from every rule and drops emptied ones; ReapplyRules uses this
		/// before merging an incoming rule.
		/// </summary>
		internal void RecalculateRules(AreaList areas) {
			for (int i = 0; i < ruleCount; i++) {
				TableItem rule = rules[i];
				rule.RemoveAreas(areas);
				if (!rule.HasCells()) {
					RemoveRuleAt(i);
					i--;
				}
			}
		}
		internal void DisposeRules(Worksheet2 sheet) {
			// Releases rules from last to first and leaves the count at zero; the array itself is
			// kept.
			while (ruleCount != 0) {
				rules[--ruleCount].Release();
			}
		}
		internal void CopyFrom(DataValidationSet source) {
			mode = source.mode;
			xWindow = source.xWindow;
			yWindow = source.yWindow;
			lastObjId = source.lastObjId;
			// The new array is exactly as long as the source's live count, and ruleCount rises
			// once per copied rule.
			rules = new TableItem[source.ruleCount];
			if (source.ruleCount != 0) {
				AreaRef wholeSheet = new AreaRef(0, 0, 1048575, 16383);
				// The context is bound to the source's owner and this set's owner, and it uses the
				// same fixed area as both source and target.
				Calc.CalcContext context = new Calc.CalcContext(source.owner, owner, false, wholeSheet, wholeSheet, true, false);
				for (int i = 0; i < source.ruleCount; i++) {
					rules[i] = new TableItem(owner);
					rules[i].CopyFrom(context, source.rules[i], true);
					ruleCount++;
				}
			}
		}
		internal void CopyRange(Calc.CalcContext context, DataValidationSet source, int sourceFirstRow, int sourceFirstColumn, int sourceLastRow, int sourceLastColumn, int targetFirstRow, int targetFirstColumn, int targetLastRow, int targetLastColumn) {
			int count = source.ruleCount;
			if (count != 0) {
				// A context supplied by the caller is used as is; otherwise one is built from the
				// two areas.
				if (context == null) {
					context = new Calc.CalcContext(source.owner, owner, false, new AreaRef(sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn), new AreaRef(targetFirstRow, targetFirstColumn, targetLastRow, targetLastColumn), false, false);
				}
				for (int i = 0; i < count; i++) {
					TableItem rule = source.rules[i];
					if (rule.IntersectsArea(sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn)) {
						TableItem target = rule;
						// Within the same set the rule itself is moved. Across sets, a copy bound
						// to this owner is added first and then moved.
						if (source != this) {
							target = new TableItem(owner);
							target.CopyFrom(context, rule, false);
							AddRule(target);
						}
						target.MoveFrom(rule, sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn, targetFirstRow, targetFirstColumn, targetLastRow, targetLastColumn);
					}
				}
			}
		}
		internal void RemoveRuleAt(int index) {
			// Releases the rule first, then shifts later rules left by one and nulls the freed
			// last slot. For example, removing index 1 of 4 moves slots 2 and 3 to 1 and 2 and
			// clears slot 3.
			rules[index].Release();
			if (index + 1 < ruleCount) {
				ArrayCopy.Copy(rules, index + 1, rules, index, ruleCount - (index + 1));
			}
			rules[--ruleCount] = null;
		}
		internal void UpdateRules(int value1, int value2, int value3, int value4, int value5, int value6) {
			for (int i = 0; i < ruleCount; i++) {
				TableItem rule = rules[i];
				rule.UpdateArea(value1, value2, value3, value4, value5, value6);
				if (!rule.HasCells()) {
					RemoveRuleAt(i);
					i--;
				}
			}
		}
		internal void TransformFormulas(Calc.FormulaTransform transform) {
			// Starts null and is passed by reference, so each rule's RewriteReferences can fill or
			// reuse the same list across the loop.
			AreaList areas = null;
			for (int i = 0; i < ruleCount; i++) {
				TableItem rule = rules[i];
				rule.RewriteReferences(transform, ref areas);
				if (!rule.HasCells()) {
					RemoveRuleAt(i);
					i--;
				}
			}
		}
		internal TableItem FindRule(CellRange range, out bool covers) {
			// Returns the first rule overlapping the range and sets covers to whether that rule
			// covers the whole range. With no overlap it returns null and covers stays true.
			covers = true;
			for (int i = 0; i < ruleCount; i++) {
				TableItem rule = rules[i];
				if (rule.OverlapsRange(range)) {
					covers = rule.CoversRange(range);
					return rule;
				}
			}
			return null;
		}
		internal void ShiftRules(int value1, int value2, int value3, int value4, int value5, int value6) {
			for (int i = 0; i < ruleCount; i++) {
				TableItem rule = rules[i];
				rule.ShiftArea(value1, value2, value3, value4, value5, value6);
				if (!rule.HasCells()) {
					RemoveRuleAt(i);
					i--;
				}
			}
		}
		internal bool IntersectsAny(int firstRow, int firstColumn, int lastRow, int lastColumn) {
			for (int i = 0; i < ruleCount; i++) {
				if (rules[i].IntersectsArea(firstRow, firstColumn, lastRow, lastColumn)) {
					return true;
				}
			}
			return false;
		}
		internal bool CoversAll(CellRange range) {
			// True when every overlapping rule covers the whole range, and also when no rule
			// overlaps; the loop does not stop at the first failure.
			bool result = true;
			for (int i = 0; i < ruleCount; i++) {
				TableItem rule = rules[i];
				if (rule.OverlapsRange(range) && !rule.CoversRange(range)) {
					result = false;
				}
			}
			return result;
		}
		internal void AddRange(TableItem rule, CellRange range) {
			// Adds the range to an equal rule already in the set if there is one, otherwise to the
			// given rule after adding it.
			MergeRule(rule).AddRange(range);
		}
		internal void AddRowSpan(TableItem rule, int row, int column, int rowCount) {
			// The area spans rowCount rows in one column: row 4 with rowCount 3 covers rows 4 to
			// 6.
			MergeRule(rule).AddArea(row, column, row + rowCount - 1, column);
		}
		/// <summary>
		/// If an equal rule exists, the passed rule is released and the existing one returned, so
		/// callers must keep using the returned rule.
		/// </summary>
		internal TableItem MergeRule(TableItem rule) {
			for (int i = 0; i < ruleCount; i++) {
				TableItem existing = rules[i];
				if (existing.SameRule(rule)) {
					rule.Release();
					return existing;
				}
			}
			AddRule(rule);
			return rule;
		}
		internal void ReadHeader(BiffWriter reader) {
			// Reads nothing when the workbook is not enabled. The stored count only sizes the
			// array, clamped from 0 to MaxRules (900 gives 512, -5 gives 0). ruleCount is left
			// untouched, and later AddRule calls can still grow the array past MaxRules.
			if (reader.Workbook().IsEnabled()) {
				mode = (WindowState)reader.ReadInt16();
				xWindow = reader.ReadInt32();
				yWindow = reader.ReadInt32();
				lastObjId = reader.ReadInt32();
				int count = reader.ReadInt32();
				rules = new TableItem[System.Math.Min(System.Math.Max(count, 0), MaxRules)];
			}
		}
		internal void ReadDataValidations(IXmlReader reader, bool append) {
			// The handler carries this set, the reader and the append flag into the attribute and
			// child callbacks.
			DataValidationsReader handler = new DataValidationsReader();
			handler.owner = this;
			handler.reader = reader;
			handler.append = append;
			if (owner.workbook.IsEnabled()) {
				handler.reader.ReadAttributes(new ReaderCallback(handler.ReadAttribute));
				handler.reader.ReadChildren(new ReaderCallback(handler.ReadChild));
				// After the children are read, an element that yielded no rule is passed to
				// SkipInvalidElement.
				if (ruleCount < 1) {
					handler.reader.SkipInvalidElement();
				}
			} else {
				handler.reader.SkipElement();
			}
		}
		internal void WriteXml(XmlWriter writer) {
			int count = ruleCount;
			if (count != 0) {
				writer.StartElement("dataValidations");
				// The OR is nonzero when either coordinate is, so both coordinates are written
				// together or neither is.
				if ((xWindow | yWindow) != 0) {
					writer.WriteAttribute("xWindow", xWindow);
					writer.WriteAttribute("yWindow", yWindow);
				}
				writer.WriteAttribute("count", count);
				for (int i = 0; i < count; i++) {
					rules[i].WriteXml(writer);
				}
				writer.EndElement();
			}
		}
		internal void ReadRule(BiffWriter reader) {
			if (reader.Workbook().IsEnabled()) {
				// Each record becomes one rule bound to this owner and is appended without
				// merging.
				TableItem rule = new TableItem(owner);
				rule.Read(reader);
				AddRule(rule);
			}
		}
		internal void ReapplyRules(System.Collections.Generic.List<TableItem> pending) {
			for (int count = pending.Count, i = 0; i < count; i++) {
				TableItem rule = pending[i];
				// Each pending rule first clears its own areas out of the existing rules, then
				// merges with an equal rule if one remains. An equal rule takes the pending rule's
				// data through MergeFrom before Commit.
				RecalculateRules(rule.Areas());
				TableItem merged = MergeRule(rule);
				if (merged != rule) {
					merged.MergeFrom(rule);
				}
				merged.Commit();
			}
		}
		internal void CollectRules(CellRange range, ref System.Collections.Generic.List<TableItem> found) {
			for (int i = 0; i < ruleCount; i++) {
				// Each rule adds its own matches for the range to found, which is passed by
				// reference and may be created along the way.
				rules[i].CollectRules(range, ref found);
			}
		}
	}
}
