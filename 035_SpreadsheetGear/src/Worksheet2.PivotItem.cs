/*
 * Keeps conditional-format rules together with the block of cells they apply to, and caches the
 * bounding range and numeric statistics for that block. Each PivotItem owns an ordered rule array
 * and an AreaSet, and the sheet's mergeAreas comparer holds the collection of these objects. Area
 * changes reset the cached range, rule additions mark a cached flag stale, and reads and writes
 * move the same header and rule layout through binary records or XML. Formula reference rewrites
 * can split runs of cells off into cloned objects that are handed back to the comparer.
 * ConditionRuleBase and ConditionValue give each rule kind access to its container's statistics
 * and store threshold data for a rule's values.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
  #region RuleComparer
  internal partial class RuleComparer : IComparer<Worksheet2.RuleComparer.ConditionRuleContainer>
  {
    internal partial class ConditionRuleContainer
    {
      #region PivotItem
      /// <summary>
      /// Pairs one cell area with an ordered rule array. Rules get a back reference to this object
      /// through their constructors and Clone calls, and the sheet's comparer removes the object
      /// when its rule list or area is emptied through RemoveRuleAt or RemoveRange.
      /// </summary>
      internal class PivotItem : IndexedBase<PivotItem>, IComparableWorksheet<PivotItem>
      {
        /// <summary>
        /// The lazily built range and its bounding box are filled together by EnsureRangeLoaded and
        /// cleared together by ResetRange. Every method that edits area resets them afterwards, so
        /// stale bounds are never returned.
        /// </summary>
        private Worksheet2.CellRange rangeCache;
        private AreaRef addressCache;
        /// <summary>
        /// Largest number of rectangles written in one record block by SaveRecords. A bigger area
        /// is split into several blocks, and each block has its own bounds.
        /// </summary>
        private const int maxBatchSize = 1026;
        #region nonEmptyCached
        /// <summary>
        /// Cached answer of HasNonEmptyRules, valid only while needsRefresh is false.
        /// </summary>
        private bool nonEmptyCached;
        #endregion // nonEmptyCached

        #region needsRefresh
        /// <summary>
        /// Set when a rule is added or rules are read, so the next HasNonEmptyRules call recomputes
        /// nonEmptyCached.
        /// </summary>
        private bool needsRefresh;
        #endregion // needsRefresh

        #region rules
        /// <summary>
        /// Never null. It starts as the shared empty array and is replaced by a new array on every
        /// append or removal rather than edited in place.
        /// </summary>
        private ConditionRuleContainer[] rules;
        #endregion // rules

        #region area
        private AreaSet area;
        #endregion // area

        #region parentSheet
        private Worksheet2 parentSheet;
        #endregion // parentSheet

        /// <summary>
        /// Statistics over the numeric values in area, read by rule kinds through
        /// ConditionRuleBase. They change only when UpdateValueCache runs.
        /// </summary>
        internal readonly RangeStatistics valueCache = new RangeStatistics();
        internal PivotItem(Worksheet2 sheet)
        {
          parentSheet = sheet;
          // The same row and column limits are passed to every AreaSet built in this class.
          area = new AreaSet(16383, 1048575);
          // Sharing the static empty array is harmless because AppendRule and RemoveRuleAt always
          // build a fresh array instead of writing into the old one.
          rules = noRules;
        }

        #region Item
        /// <summary>
        /// The index is not checked here, so an out-of-range value throws the runtime's default
        /// IndexOutOfRangeException. CheckRuleIndex throws the same type with its own message.
        /// </summary>
        internal ConditionRuleContainer this[int index]
        {
          get
          {
            return rules[index];
          }
        }
        #endregion // Item

        #region CellRange
        /// <summary>
        /// Both accessors build the caches on first use after any area change.
        /// </summary>
        internal Worksheet2.CellRange CellRange()
        {
          EnsureRangeLoaded();
          return rangeCache;
        }
        #endregion // CellRange

        #region CellAddress
        internal AreaRef CellAddress()
        {
          EnsureRangeLoaded();
          return addressCache;
        }
        #endregion // CellAddress

        #region UpdateValueCache
        internal void UpdateValueCache()
        {
          valueCache.Update(Sheet(), this.Area());
        }
        #endregion // UpdateValueCache

        #region EnsureRangeLoaded
        /// <summary>
        /// Only rangeCache is tested, so addressCache is assumed current whenever rangeCache is
        /// non-null. That holds because both are set here and cleared together in ResetRange.
        /// </summary>
        private void EnsureRangeLoaded()
        {
          if (rangeCache == null)
          {
            rangeCache = Worksheet2.CellRange.Create(Sheet(), area);
            area.GetBounds(ref addressCache);
          }
        }
        #endregion // EnsureRangeLoaded

        #region ResetRange
        private void ResetRange()
        {
          rangeCache = null;
          addressCache = default(AreaRef);
        }
        #endregion // ResetRange

        #region RuleCount
        internal int RuleCount()
        {
          return rules.Length;
        }
        #endregion // RuleCount

        #region Area
        internal AreaSet Area()
        {
          return area;
        }
        #endregion // Area

        /// <summary>
        /// Stops at the first rule whose IsActive is true. An empty rule list gives false.
        /// </summary>
        internal bool AnyRuleApplies()
        {
          for (int index = 0; index < RuleCount(); index++)
          {
            if (rules[index].IsActive())
              return true;
          }
          return false;
        }

        #region ResetRules
        internal void ResetRules()
        {
          for (int index = 0; index < RuleCount(); index++)
            rules[index].Reset();
        }
        #endregion // ResetRules

        #region HasCells
        internal bool HasCells()
        {
          return !area.IsEmpty();
        }
        #endregion // HasCells

        #region AddRule
        /// <summary>
        /// Parses both formulas through the sheet's comparer and builds a rule bound to this
        /// object. It then marks the non-empty flag stale and appends the rule, so the new rule
        /// takes the last index.
        /// </summary>
        internal ConditionRuleContainer AddRule(FormatConditionType type, FormatConditionOperator conditionOperator, ContainsOperator containsOperator, TimePeriods timePeriod, string firstFormula, string secondFormula, string text, Worksheet2.CellRange range)
        {
          Worksheet2 sheet = Sheet();
          Calc.EvalResult first = null;
          Calc.EvalResult second = null;
          try
          {
            // first and second are out parameters. The finally block releases whichever of them is
            // non-null against the sheet's eval context, both on success and when parsing or
            // construction throws.
            sheet.mergeAreas.ParseFormulas(type, conditionOperator, containsOperator, timePeriod, firstFormula, secondFormula, text, range, out first, out second);
            ConditionRuleContainer rule = new ConditionRuleContainer(this, type, conditionOperator, containsOperator, timePeriod, first, second);
            MarkNeedsRefresh();
            AppendRule(rule);
            return rule;
          }
          finally
          {
            if (first != null) first.Release(sheet.GetEvalContext());
            if (second != null) second.Release(sheet.GetEvalContext());
          }
        }
        #endregion // AddRule

        #region OffsetArea
        /// <summary>
        /// Adds the rectangle to the area; it does not move existing cells. AreaSet takes the
        /// column before the row, so the arguments are reordered here.
        /// </summary>
        internal void OffsetArea(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
          area.Add(firstColumn, firstRow, lastColumn, lastRow);
          NotifyAreaChanged();
          ResetRange();
        }
        #endregion // OffsetArea

        /// <summary>
        /// Adds the range to the current area instead of replacing it. ReplaceRange clears the area
        /// first.
        /// </summary>
        internal void SetRange(Worksheet2.CellRange range)
        {
          area.Add(range);
          NotifyAreaChanged();
          ResetRange();
        }

        /// <summary>
        /// Merges the other object's cells into this area. The other object's rules are not
        /// touched.
        /// </summary>
        internal void UnionWith(PivotItem other)
        {
          area.Union(other.area);
          NotifyAreaChanged();
          ResetRange();
        }

        /// <summary>
        /// Grows by copying. For example, two rules become a new three-slot array with the appended
        /// rule at index 2, so every append costs a full copy of the array.
        /// </summary>
        internal void AppendRule(ConditionRuleContainer rule)
        {
          int count = rules.Length;
          ConditionRuleContainer[] grown = new ConditionRuleContainer[count + 1];
          ArrayCopy.Copy(rules, grown, count);
          grown[count] = rule;
          rules = grown;
        }

        /// <summary>
        /// Throws when the area holds no cells.
        /// </summary>
        internal void ThrowIfEmpty()
        {
          if (!HasCells())
            throw new InvalidOperationException("Invalid conditional format.");
        }

        /// <summary>
        /// Accepts only 0 through rules.Length - 1.
        /// </summary>
        internal void CheckRuleIndex(int index)
        {
          if (index < 0 || index >= this.rules.Length)
            throw new IndexOutOfRangeException("Invalid conditional format index.");
        }

        internal void NotifyStateChanged()
        {
        }

        #region NotifyAreaChanged
        internal void NotifyAreaChanged()
        {
        }
        #endregion // NotifyAreaChanged

        #region SubtractArea
        /// <summary>
        /// Removes the rectangle, passing the column first. Unlike the adding methods, it does not
        /// call NotifyAreaChanged, and it leaves the object registered even if the area becomes
        /// empty.
        /// </summary>
        internal void SubtractArea(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
          area.Remove(firstColumn, firstRow, lastColumn, lastRow);
          ResetRange();
        }
        #endregion // SubtractArea

        #region SetArea
        /// <summary>
        /// Removes every cell found in other from this area through Exclude, then drops the cached
        /// range.
        /// </summary>
        internal void SetArea(AreaSet other)
        {
          area.Exclude(other);
          ResetRange();
        }
        #endregion // SetArea

        #region RemoveRange
        /// <summary>
        /// Keeps only the cells that lie inside range. If none remain, the object removes itself
        /// from the sheet's comparer, and the caches are reset either way.
        /// </summary>
        internal void RemoveRange(Worksheet2.CellRange range)
        {
          area.IntersectWith(range);
          if (!HasCells())
            parentSheet.mergeAreas.Remove(this);
          ResetRange();
        }
        #endregion // RemoveRange

        #region OverlapsRange
        internal bool OverlapsRange(Worksheet2.CellRange range)
        {
          return area.Overlaps(range);
        }
        #endregion // OverlapsRange

        internal bool OverlapsCell(AreaRef cell)
        {
          return area.Overlaps(cell);
        }

        #region ContainsPoint
        /// <summary>
        /// AreaSet.Contains takes the column before the row.
        /// </summary>
        internal bool ContainsPoint(int row, int column)
        {
          return area.Contains(column, row);
        }
        #endregion // ContainsPoint

        #region CopyFrom
        /// <summary>
        /// Takes the flags and rules from source, cloning each rule deeply with this object as
        /// owner and the given calc context. The area is copied only when copyArea is true;
        /// otherwise the current cells stay.
        /// </summary>
        internal void CopyFrom(Calc.CalcContext context, PivotItem source, bool copyArea)
        {
          nonEmptyCached = source.nonEmptyCached;
          needsRefresh = source.needsRefresh;
          int count = source.rules.Length;
          rules = new ConditionRuleContainer[count];
          for (int index = 0; index < count; index++)
            rules[index] = source.rules[index].Clone(this, context, true);
          if (copyArea)
            area.Assign(source.area);
          ResetRange();
        }
        #endregion // CopyFrom

        #region Clone
        /// <summary>
        /// Copies the rules and the cached flags but not the cells, so the copy starts with an
        /// empty area. PersistState and CollectGroupsForRange add cells to the copy afterwards. The
        /// rule clones receive a null calc context.
        /// </summary>
        internal PivotItem Clone(bool deep)
        {
          PivotItem copy = new PivotItem(parentSheet);
          int count = RuleCount();
          copy.rules = new ConditionRuleContainer[count];
          for (int index = 0; index < count; index++)
            copy.rules[index] = rules[index].Clone(copy, null, deep);
          copy.nonEmptyCached = nonEmptyCached;
          copy.needsRefresh = needsRefresh;
          return copy;
        }
        #endregion // Clone

        #region MoveFrom
        /// <summary>
        /// Passes source's area and the four coordinate pairs, swapped to column-first order, to
        /// AreaSet.Move along with the sheet limits. The result lands in this object's area.
        /// </summary>
        internal void MoveFrom(PivotItem source, int row1, int column1, int row2, int column2, int row3, int column3, int row4, int column4)
        {
          area.Move(source.area, column1, row1, column2, row2, column3, row3, column4, row4, 16383, 1048575);
          NotifyAreaChanged();
          ResetRange();
        }
        #endregion // MoveFrom

        #region RecalculateRules
        /// <summary>
        /// Only resets each rule's format; nothing is evaluated here.
        /// </summary>
        internal void RecalculateRules()
        {
          for (int count = RuleCount(), index = 0; index < count; index++)
            rules[index].ResetFormat();
        }
        #endregion // RecalculateRules

        #region RemoveRuleAt
        /// <summary>
        /// Removing the only rule removes the whole object from the comparer instead of leaving an
        /// empty rule list. Otherwise the rule's resources are released and the survivors are
        /// copied around the gap. For example, with count 4 and index 1, slot 0 is kept and slots
        /// 2–3 move to 1–2.
        /// </summary>
        internal void RemoveRuleAt(int index)
        {
          int count = RuleCount();
          if (count == 1)
          {
            parentSheet.mergeAreas.Remove(this);
            return;
          }
          rules[index].ReleaseResources();
          ConditionRuleContainer[] remaining = new ConditionRuleContainer[count - 1];
          ArrayCopy.Copy(rules, remaining, index);
          if (index + 1 < count)
            ArrayCopy.Copy(rules, index + 1, remaining, index, count - (index + 1));
          rules = remaining;
        }
        #endregion // RemoveRuleAt

        #region UpdateArea
        /// <summary>
        /// AreaSet.Update returns a new set that replaces area, and the six arguments are passed
        /// through unchanged.
        /// </summary>
        internal void UpdateArea(int first, int second, int third, int fourth, int fifth, int sixth)
        {
          area = area.Update(first, second, third, fourth, fifth, sixth);
          NotifyAreaChanged();
          ResetRange();
        }
        #endregion // UpdateArea

        /// <summary>
        /// Equal only when both have the same count and each pair at the same position is
        /// equivalent, so rule order matters.
        /// </summary>
        internal bool EqualsRules(PivotItem other, bool strict)
        {
          int count = RuleCount();
          if (count == other.RuleCount())
          {
            for (int index = 0; index < count; index++)
            {
              if (!rules[index].IsEquivalent(other.rules[index], strict))
                return false;
            }
            return true;
          }
          return false;
        }
        /// <summary>
        /// Mixes the count and then each rule's hash in order, walking the rules by position as
        /// EqualsRules does.
        /// </summary>
        public override int GetHashCode()
        {
          int hash = HashCombiner.Combine(RuleCount());
          for (int index = 0; index < RuleCount(); index++)
            hash = HashCombiner.Combine(hash, rules[index].GetHashCode());
          return hash;
        }

        #region AreAllRulesResolved
        /// <summary>
        /// Returns false while any rule still has a rankingSource set.
        /// </summary>
        internal bool AreAllRulesResolved()
        {
          for (int index = 0, count = RuleCount(); index < count; index++)
            if (rules[index].rankingSource != null)
              return false;
          return true;
        }
        #endregion // AreAllRulesResolved

        /// <summary>
        /// Applies a reference transform to both formulas of every rule. If no rule has a relative
        /// formula, each formula is transformed once for the whole area and replaced in place.
        /// Otherwise the area, limited to remaining when that is given, is walked cell column by
        /// cell column. Each run of rows whose formulas change is split into a clone registered
        /// with the comparer.
        /// </summary>
        internal void RewriteReferences(Calc.ReferenceTransform transform, ref AreaSet remaining)
        {
          int count = RuleCount();
          bool hasRelative = false;
          EvalContext evalContext = parentSheet.GetEvalContext();
          for (int index = 0; index < count; index++)
          {
            if (rules[index].HasRelativeFormula())
            {
              hasRelative = true;
              break;
            }
          }
          // Fast path: without relative formulas, one transform per formula covers every cell, so
          // the area never needs splitting.
          if (!hasRelative)
          {
            for (int ruleIndex = 0; ruleIndex < count; ruleIndex++)
            {
              ConditionRuleContainer rule = rules[ruleIndex];
              Calc.EvalResult oldFirst = rule.formula1.Value();
              Calc.EvalResult oldSecond = rule.formula2.Value();
              Calc.EvalResult newFirst = TransformFormula(oldFirst, transform);
              Calc.EvalResult newSecond = TransformFormula(oldSecond, transform);
              // A changed formula is detected when Transform returns a different result than it
              // was given. The state is persisted before each changed rule here, whereas the split
              // path below persists only once.
              if (newFirst != oldFirst || newSecond != oldSecond)
              {
                PersistState();
                rule.formula1.Set(evalContext, newFirst);
                rule.formula2.Set(evalContext, newSecond);
              }
            }
            return;
          }
          // pending is a copy of area, so SubtractArea calls inside the loop shrink area without
          // disturbing the set being walked.
          AreaSet pending = new AreaSet(16383, 1048575);
          pending.Assign(area);
          bool persisted = false;
          // When no remaining set is passed in, a full-sheet set is created and handed back
          // through the ref parameter. Otherwise only cells still listed in remaining are
          // processed.
          if (remaining == null)
          {
            remaining = new AreaSet(16383, 1048575);
            remaining.Add(0, 0, 16383, 1048575);
          }
          else
            pending.IntersectWith(remaining);
          AreaSet.Walker walker = new AreaSet.Walker(pending);
          Worksheet2.RuleComparer comparer = parentSheet.mergeAreas;
          while (walker.MoveNext())
          {
            AreaRef current;
            walker.Current(out current);
            // Each column is handled separately. For example, rows 2–9 of one column start with
            // SpanLength 8; row then advances by SpanLength as it stands after the rules are
            // transformed, so any change the transform makes sets the run length.
            for (int column = current.FirstColumn(); column <= current.LastColumn(); column++)
            {
              int row = current.FirstRow();
              while (row <= current.LastRow())
              {
                PivotItem split = null;
                transform.SpanLength = current.LastRow() - row + 1;
                for (int ruleIndex = 0; ruleIndex < count; ruleIndex++)
                {
                  ConditionRuleContainer rule = rules[ruleIndex];
                  Calc.EvalResult oldFirst = rule.formula1.Value();
                  Calc.EvalResult oldSecond = rule.formula2.Value();
                  Calc.EvalResult newFirst = TransformFormulaAt(oldFirst, row, column, transform);
                  Calc.EvalResult newSecond = TransformFormulaAt(oldSecond, row, column, transform);
                  if (newFirst != oldFirst || newSecond != oldSecond)
                  {
                    if (!persisted)
                    {
                      PersistState();
                      persisted = true;
                    }
                    // One deep clone per run holds every changed formula. Rules that did not
                    // change keep their original formulas in the clone.
                    if (split == null)
                      split = Clone(true);
                    ConditionRuleContainer splitRule = split[ruleIndex];
                    splitRule.formula1.Set(evalContext, newFirst);
                    splitRule.formula2.Set(evalContext, newSecond);
                  }
                }
                if (split != null)
                {
                  // The run leaves this object's area, and the clone is handed to the comparer
                  // with its starting cell and row count.
                  SubtractArea(row, column, row + transform.SpanLength - 1, column);
                  comparer.AddSplit(split, row, column, transform.SpanLength);
                }
                row += transform.SpanLength;
              }
            }
            // Processed cells are removed from remaining, so a later object sharing the same set
            // skips them.
            remaining.Exclude(pending);
          }
        }

        #region CollectMatchingRules
        /// <summary>
        /// Works only when the rectangle touches the area. The first pass ORs the shared flag bits
        /// into foundFlags and records the highest priority among rules sharing any bit. The second
        /// pass adds rules that carry the flags, plus stop-if-true rules with a lower priority. For
        /// example, a flagged rule at priority 5 also pulls in a stop-if-true rule at priority 3.
        /// The list is created lazily and stays null when nothing matches.
        /// </summary>
        internal void CollectMatchingRules(int firstRow, int firstColumn, int lastRow, int lastColumn, ref ItemList<ConditionRuleContainer> matches, Worksheet2.RuleComparer.CellFlags flags, ref Worksheet2.RuleComparer.CellFlags foundFlags)
        {
          if (IntersectsArea(firstRow, firstColumn, lastRow, lastColumn))
          {
            int count = RuleCount();
            int highestPriority = int.MinValue;
            for (int index = 0; index < count; index++)
            {
              ConditionRuleContainer rule = rules[index];
              Worksheet2.RuleComparer.CellFlags shared = flags & rule.ruleFlags;
              // The cast tests the shared bits as an unsigned 16-bit value.
              if ((ushort)shared != 0)
              {
                foundFlags |= shared;
                if (rule.priority > highestPriority)
                  highestPriority = rule.priority;
              }
            }
            // int.MinValue here means no rule shared any flag, so nothing is collected.
            if (highestPriority > int.MinValue)
            {
              for (int candidateIndex = 0; candidateIndex < count; candidateIndex++)
              {
                ConditionRuleContainer candidate = rules[candidateIndex];
                if (candidate.HasFlag(flags) || candidate.StopIfTrue() && candidate.priority < highestPriority)
                {
                  if (matches == null)
                    matches = new ItemList<ConditionRuleContainer>();
                  matches.Add(candidate);
                }
              }
            }
          }
        }
        #endregion // CollectMatchingRules

        #region CollectRulesForRange
        /// <summary>
        /// Adds each rule to list only when collect is true. maxPriority is raised to the largest
        /// Priority seen and is never lowered, so one variable can be carried across several
        /// objects.
        /// </summary>
        internal void CollectRulesForRange(Worksheet2.CellRange range, ItemList<ConditionRuleContainer> list, bool collect, ref int maxPriority)
        {
          for (int count = RuleCount(), index = 0; index < count; index++)
          {
            ConditionRuleContainer rule = rules[index];
            if (collect)
              list.Add(rule);
            int priority = rule.Priority();
            if (priority > maxPriority)
              maxPriority = priority;
          }
        }
        #endregion // CollectRulesForRange

        #region ShiftPriorities
        /// <summary>
        /// Moves every rule at or above startPriority up by one, leaving int.MaxValue as it is so
        /// the increment cannot overflow. For example, with start 3, priorities 2, 3 and 7 become
        /// 2, 4 and 8.
        /// </summary>
        internal void ShiftPriorities(int startPriority)
        {
          for (int count = RuleCount(), index = 0; index < count; index++)
          {
            ConditionRuleContainer rule = rules[index];
            int priority = rule.Priority();
            if (priority >= startPriority && priority < int.MaxValue)
              rule.SetPriority(rule.Priority() + 1);
          }
        }
        #endregion // ShiftPriorities

        /// <summary>
        /// Matches by reference identity, not equivalence, and returns -1 when the rule is absent.
        /// </summary>
        internal int IndexOfRule(ConditionRuleContainer rule)
        {
          for (int count = RuleCount(), index = 0; index < count; index++)
          {
            if ((object)rules[index] == (object)rule)
              return index;
          }
          return -1;
        }

        #region ReprioritizeRule
        /// <summary>
        /// Reprioritizing is done by the sheet's comparer, not by this object.
        /// </summary>
        internal void ReprioritizeRule(int index)
        {
          parentSheet.mergeAreas.Reprioritize(index);
        }
        #endregion // ReprioritizeRule

        #region GetFormatCount
        internal int GetFormatCount()
        {
          return parentSheet.mergeAreas.FormatCount();
        }
        #endregion // GetFormatCount

        /// <summary>
        /// When reorder is true, sorts the array with the sheet's comparer as the IComparer. Every
        /// rule is refreshed either way.
        /// </summary>
        internal void SortRules(bool reorder = false)
        {
          int count = RuleCount();
          if (reorder)
            SortHelper.Sort<ConditionRuleContainer>(rules, 0, count, parentSheet.mergeAreas, true);
          for (int index = 0; index < count; index++)
            rules[index].Refresh();
        }

        #region PersistState
        /// <summary>
        /// Acts only while an edit scope is open, recording a snapshot made of a deep rule clone.
        /// Clone leaves the area empty, so UnionWith supplies the current cells before the snapshot
        /// is tracked.
        /// </summary>
        private void PersistState()
        {
          var scope = parentSheet.editTracker.CurrentScope();
          if (scope != null)
          {
            var copy = Clone(true);
            copy.UnionWith(this);
            scope.TrackFormat(copy);
          }
        }
        #endregion // PersistState

        /// <summary>
        /// Whole-area transform: anchored at row 0, column 0 with span 1, and the flag passed is
        /// false where TransformFormulaAt passes true. A null formula passes through as null.
        /// </summary>
        internal Calc.EvalResult TransformFormula(Calc.EvalResult formula, Calc.ReferenceTransform transform)
        {
          if (formula != null)
            formula = transform.Transform(parentSheet, 0, 0, 1, false, ParseFlags.Relative, formula);
          return formula;
        }

        #region TransformFormulaAt
        /// <summary>
        /// Per-cell transform at the given row and column, using the transform's current
        /// SpanLength. A null formula passes through as null.
        /// </summary>
        internal Calc.EvalResult TransformFormulaAt(Calc.EvalResult formula, int row, int column, Calc.ReferenceTransform transform)
        {
          if (formula != null)
            formula = transform.Transform(parentSheet, row, column, transform.SpanLength, true, ParseFlags.Relative, formula);
          return formula;
        }
        #endregion // TransformFormulaAt

        #region ShiftArea
        /// <summary>
        /// AreaSet.Shift returns a new set that replaces area, and the caches are reset.
        /// </summary>
        internal void ShiftArea(int first, int second, int third, int fourth, int fifth, int sixth)
        {
          area = area.Shift(first, second, third, fourth, fifth, sixth);
          NotifyAreaChanged();
          ResetRange();
        }
        #endregion // ShiftArea

        #region IntersectsArea
        /// <summary>
        /// Swaps the arguments into the column-first order AreaSet expects.
        /// </summary>
        internal bool IntersectsArea(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
          return area.Intersects(firstColumn, firstRow, lastColumn, lastRow);
        }
        #endregion // IntersectsArea

        #region ContainsRange
        internal bool ContainsRange(Worksheet2.CellRange range)
        {
          return area.ContainsRange(range);
        }
        #endregion // ContainsRange

        /// <summary>
        /// True when the cell and the area share any cell, using the same intersection test as
        /// CoversRange.
        /// </summary>
        internal bool ContainsCell(AreaRef cell)
        {
          return area.Intersects(cell);
        }

        #region MarkNeedsRefresh
        internal void MarkNeedsRefresh()
        {
          needsRefresh = true;
        }
        #endregion // MarkNeedsRefresh

        #region CoversRange
        internal bool CoversRange(Worksheet2.CellRange range)
        {
          return area.Intersects(range);
        }
        #endregion // CoversRange

        /// <summary>
        /// Clears the area and adds the range, so only the given cells remain.
        /// </summary>
        internal void ReplaceRange(Worksheet2.CellRange range)
        {
          area.Clear();
          area.Add(range);
          ResetRange();
        }

        #region ReadFrom
        /// <summary>
        /// Reads the header in the order WriteRecordBlock writes it: rule count, a flag that is
        /// read and not stored, bounds, then the area count and the areas. The bounds values are
        /// overwritten as each area is read, and the first area's top-left cell is marked on the
        /// reader.
        /// </summary>
        internal void ReadFrom(BiffWriter reader)
        {
          int ruleCount = reader.ReadInt();
          reader.ReadInt();
          needsRefresh = true;
          int firstRow = reader.ReadInt();
          int lastRow = reader.ReadInt();
          int firstColumn = reader.ReadInt();
          int lastColumn = reader.ReadInt();
          for (int areaCount = reader.ReadInt(), areaIndex = 0; areaIndex < areaCount; areaIndex++)
          {
            firstRow = reader.ReadInt();
            lastRow = reader.ReadInt();
            firstColumn = reader.ReadInt();
            lastColumn = reader.ReadInt();
            area.Add(firstColumn, firstRow, lastColumn, lastRow);
            if (areaIndex == 0)
            {
              ((BiffSink)reader).MarkCell(firstRow, firstColumn);
            }
          }
          rules = new ConditionRuleContainer[ruleCount];
          for (int ruleIndex = 0; ruleIndex < ruleCount; ruleIndex++)
          {
            // Each rule sits in its own record. When the current record is not a rule record it is
            // skipped, and the rule is then read from the reader.
            reader.NextRecord();
            if (reader.CurrentRecord() != BiffWriter.RecordPart.CfRule)
              reader.SkipRecord();
            (rules[ruleIndex] = new ConditionRuleContainer(this)).ReadRule(reader);
          }
          // Closes the block opened by the header record.
          reader.EndBlock();
        }
        #endregion // ReadFrom

        /// <summary>
        /// Reads one XML block. sqref is an attribute, so it is parsed before the child rules, and
        /// the cursorRow and cursorColumn it sets serve as the origin for each rule's ReadXml. A
        /// pivot attribute marks the block invalid, but reading continues. A rule is appended
        /// before it is read, so it stays in the list even if its read fails. The result is also
        /// false when no rule was read.
        /// </summary>
        internal bool ReadFormatting(IXmlReader reader, bool allowOverlap)
        {
          bool valid = true;
          needsRefresh = true;
          valid = true;
          int cursorRow = 0;
          int cursorColumn = 0;
          reader.ReadAttributes(new ReaderCallback(delegate()
          {
            switch (reader.AttributeName())
            {
              case "pivot":
                {
                  valid = false;
                  break;
                }
              case "sqref":
                {
                  area.ParseSqref(Sheet().GetWorkbook(), reader.Context(), reader.AttributeValue(), ref cursorRow, ref cursorColumn, allowOverlap);
                  break;
                }
              default:
                {
                  reader.SkipAttribute();
                  break;
                }
            }
          }));
          reader.ReadElements(new ReaderCallback(delegate()
          {
            string name = reader.ElementName();
            switch (name)
            {
              case "cfRule":
                {
                  ConditionRuleContainer rule = new ConditionRuleContainer(this);
                  AppendRule(rule);
                  valid &= rule.ReadXml(reader, cursorRow, cursorColumn);
                  break;
                }
              case "extLst":
                {
                  reader.SkipElement();
                  break;
                }
              default:
                {
                  reader.SkipUnknownElement();
                  break;
                }
            }
          }));
          return valid && RuleCount() > 0;
        }

        /// <summary>
        /// Extension form of the reader. sqref arrives as element text and overlap is not allowed,
        /// and elements are accepted only from the two listed namespaces. The cursor set by sqref
        /// is passed to Resolve once at the end, after every rule has been registered.
        /// </summary>
        internal bool ReadFormattingRules(IXmlReader reader)
        {
          bool valid = true;
          reader.BeginExtension();
          needsRefresh = true;
          valid = true;
          int cursorRow = 0;
          int cursorColumn = 0;
          reader.ReadAttributes(new ReaderCallback(delegate()
          {
            switch (reader.AttributeName())
            {
              case "pivot":
                {
                  valid = false;
                  break;
                }
              case "xm":
                {
                  reader.ReadNamespaceDeclaration();
                  break;
                }
              default:
                {
                  reader.SkipAttribute();
                  break;
                }
            }
          }));
          reader.ReadElements((new string[] { XmlNames.X14Namespace, XmlNames.XmNamespace }), new ReaderCallback(delegate()
          {
            string name = reader.ElementName();
            switch (name)
            {
              case "sqref":
                {
                  area.ParseSqref(Sheet().GetWorkbook(), reader.Context(), reader.ElementText(), ref cursorRow, ref cursorColumn, false);
                  break;
                }
              case "cfRule":
                {
                  ConditionRuleContainer rule = new ConditionRuleContainer(this);
                  bool isExtension;
                  valid &= rule.ReadExtAttributes(reader, out isExtension);
                  // Once valid is false, later cfRule elements are skipped instead of read.
                  if (valid)
                  {
                    if (isExtension)
                    {
                      // A rule flagged as an extension is looked up by its id in the reader's
                      // registry, and the found rule is used in place of the new one, which is not
                      // appended. A missing id makes the block invalid.
                      rule = reader.Extensions().Find(rule.extensionId);
                      valid = rule != null;
                    }
                    else
                    {
                      AppendRule(rule);
                    }
                    if (valid)
                    {
                      string firstFormula;
                      string secondFormula;
                      valid &= rule.ReadExtFormulas(reader, out firstFormula, out secondFormula);
                      if (valid)
                        reader.Extensions().Register(rule, firstFormula, secondFormula);
                    }
                  }
                  else
                  {
                    reader.SkipElement();
                  }
                  break;
                }
              case "extLst":
                {
                  reader.SkipElement();
                  break;
                }
              default:
                {
                  reader.SkipUnknownElement();
                  break;
                }
            }
          }));
          if (valid)
            reader.Extensions().Resolve(reader, cursorRow, cursorColumn);
          return valid && RuleCount() > 0;
        }

        #region WriteXml
        /// <summary>
        /// Each rule's Category bits decide where it is written. The End bit adds it to an
        /// extension block begun on first need, and the Middle bit writes it inside a
        /// conditionalFormatting element. That element and its sqref are opened only when the first
        /// Middle rule appears. A rule with both bits goes to both places, and with no Middle rule
        /// no element is written.
        /// </summary>
        internal void WriteXml(XmlWriter writer)
        {
          if (RuleCount() > 0)
          {
            ExtensionListWriter.FormattingBlock extensionBlock = null;
            bool openTagPending = true;    // True if we haven't written the opening conditionalFormatting tag yet.
            int firstRow = 0;
            int firstColumn = 0;
            for (int index = 0; index < RuleCount(); index++)
            {
              ConditionRuleContainer rule = this[index];
              var category = rule.Category();
              if ((category & ConditionRuleContainer.IconSetCategory.End) != 0)
              {
                if (extensionBlock == null)
                  extensionBlock = writer.Extensions().BeginFormatting(this);
                extensionBlock.Add(rule, category);
              }
              if ((category & ConditionRuleContainer.IconSetCategory.Middle) != 0)
              {
                if (openTagPending)
                {
                  writer.StartElement("conditionalFormatting");
                  writer.Writer().WriteStartAttribute("sqref");
                  // WriteSqref reports the first cell of the area, which is passed to each rule as
                  // the origin for its relative formulas.
                  area.WriteSqref(writer, out firstRow, out firstColumn);
                  writer.Writer().WriteEndAttribute();
                  openTagPending = false;
                }
                rule.WriteXml(writer, category, firstRow, firstColumn);
              }
            }
            if (!openTagPending)
              writer.EndElement();
          }
        }
        #endregion // WriteXml

        #region CollectGroupsForRange
        /// <summary>
        /// Only when this area contains range: a clone is given the cells of range that lie inside
        /// area and is added to a list created on first use.
        /// </summary>
        internal void CollectGroupsForRange(Worksheet2.CellRange range, ref List<ConditionRuleContainer.PivotItem> groups)
        {
          if (ContainsRange(range))
          {
            var copy = Clone(true);
            copy.area.Add(range);
            copy.area.IntersectWith(area);
            if (groups == null)
              groups = new List<ConditionRuleContainer.PivotItem>();
            groups.Add(copy);
          }
        }
        #endregion // CollectGroupsForRange

        #region ResetAll
        /// <summary>
        /// Delegates to ClearRuleStates, which releases each rule's resources but keeps the rules
        /// in the array.
        /// </summary>
        internal void ResetAll()
        {
          ClearRuleStates();
        }
        #endregion // ResetAll

        #region ClearRuleStates
        internal void ClearRuleStates()
        {
          for (int index = 0; index < rules.Length; index++)
            rules[index].ReleaseResources();
        }
        #endregion // ClearRuleStates

        #region SaveRecords
        /// <summary>
        /// Walks the area's rectangles, skipping invalid ones, and batches them with their union
        /// bounds. A full batch is written at once and the last partial batch at the end. For
        /// example, 2500 valid rectangles produce blocks of 1026, 1026 and 448.
        /// </summary>
        internal void SaveRecords(BiffWriter writer)
        {
          AreaRef bounds;
          bounds = default(AreaRef);
          List<AreaRef> batch = new List<AreaRef>();
          AreaSet.Walker walker = new AreaSet.Walker(area);
          while (walker.MoveNext())
          {
            AreaRef current;
            walker.Current(out current);
            if (current.IsValid())
            {
              // The first rectangle in a batch starts the bounds, and later ones widen them.
              if (batch.Count != 0)
                bounds.Include(current);
              else
                bounds = current;
              batch.Add(current);
              if (batch.Count == maxBatchSize)
              {
                WriteRecordBlock(writer, batch, bounds);
                batch.Clear();
              }
            }
          }
          if (batch.Count != 0)
            WriteRecordBlock(writer, batch, bounds);
        }
        #endregion // SaveRecords

        #region WriteRecordBlock
        /// <summary>
        /// Counts and writes only the rules that support this batch's area count. When none do, the
        /// header and rules are skipped, but EndBlock is still written.
        /// </summary>
        internal void WriteRecordBlock(BiffWriter writer, List<AreaRef> areas, AreaRef bounds)
        {
          int areaCount = areas.Count;
          int ruleCount = 0;
          for (int index = 0; index < rules.Length; index++)
          {
            if (rules[index].SupportsAreaCount(areaCount))
              ruleCount++;
          }
          if (ruleCount != 0)
          {
            writer.BeginRecord(BiffWriter.RecordPart.BeginConditionalFormatting);
            writer.WriteInt(ruleCount);
            // HasNonEmptyRules may recompute the cached flag before it is written.
            writer.WriteInt(HasNonEmptyRules() ? 1 : 0);
            writer.WriteInt(bounds.FirstRow());
            writer.WriteInt(bounds.LastRow());
            writer.WriteInt(bounds.FirstColumn());
            writer.WriteInt(bounds.LastColumn());
            writer.WriteInt(areaCount);
            for (int areaIndex = 0; areaIndex < areaCount; areaIndex++)
            {
              AreaRef current = areas[areaIndex];
              writer.WriteInt(current.FirstRow());
              writer.WriteInt(current.LastRow());
              writer.WriteInt(current.FirstColumn());
              writer.WriteInt(current.LastColumn());
              if (areaIndex == 0)
              {
                ((BiffSink)writer).MarkCell(current.FirstRow(), current.FirstColumn());
              }
            }
            writer.EndRecord();
            for (int ruleIndex = 0; ruleIndex < rules.Length; ruleIndex++)
            {
              ConditionRuleContainer rule = rules[ruleIndex];
              if (rule.SupportsAreaCount(areaCount))
              {
                rule.WriteRule(writer);
              }
            }
          }
          writer.EndBlock();
        }
        #endregion // WriteRecordBlock

        #region HasNonEmptyRules
        /// <summary>
        /// Recomputes only when needsRefresh is set and otherwise returns the cached value.
        /// </summary>
        internal bool HasNonEmptyRules()
        {
          if (needsRefresh)
            RefreshNonEmptyFlag();
          return nonEmptyCached;
        }
        #endregion // HasNonEmptyRules

        #region RefreshNonEmptyFlag
        private void RefreshNonEmptyFlag()
        {
          nonEmptyCached = ComputeHasNonEmptyRules();
          needsRefresh = false;
        }
        #endregion // RefreshNonEmptyFlag

        #region ComputeHasNonEmptyRules
        /// <summary>
        /// True as soon as any rule reports IsExpensive.
        /// </summary>
        private bool ComputeHasNonEmptyRules()
        {
          for (int index = 0; index < rules.Length; index++)
          {
            if (rules[index].IsExpensive())
              return true;
          }
          return false;
        }
        #endregion // ComputeHasNonEmptyRules

        int IComparableWorksheet<PivotItem>.GetBaseHashCode()
        {
          return GetBaseHashCode();
        }

        /// <summary>
        /// Keys compare rules only, in strict mode, and ignore the cells.
        /// </summary>
        bool IComparableWorksheet<PivotItem>.EqualsKey(PivotItem other)
        {
          return EqualsRules(other, true);
        }

        #region noRules
        /// <summary>
        /// One shared empty array serves as the starting rule list for every new object.
        /// </summary>
        private static ConditionRuleContainer[] noRules = new ConditionRuleContainer[0];
        #endregion // noRules

        #region Sheet
        internal Worksheet2 Sheet()
        {
          return parentSheet;
        }
        #endregion // Sheet
      }
      #endregion
      #region ConditionRuleBase
      internal abstract partial class ConditionRuleBase
      {
        /// <summary>
        /// Set by the constructor and cleared by Detach. Rule, Sheet, BuildFormula and the
        /// statistics helpers all reach the sheet and container through it.
        /// </summary>
        private ConditionRuleContainer ownerRule;

        #region IsApplicable
        internal abstract bool IsApplicable();
        #endregion // IsApplicable

        internal abstract void CopyFrom(ConditionRuleBase other);

        internal abstract bool EqualsRule(ConditionRuleBase other);

        #region Evaluate
        internal abstract bool Evaluate(Worksheet2.RuleComparer.CellContext context);
        #endregion // Evaluate

        #region ValueCache
        /// <summary>
        /// Statistics come from the container of the owner rule, so every rule in one container
        /// reads the same numbers.
        /// </summary>
        private RangeStatistics ValueCache()
        {
          return ownerRule.Container().valueCache;
        }
        #endregion // ValueCache

        #region LowerBound
        /// <summary>
        /// This helper and the four after it each read one statistic from the shared cache without
        /// refreshing it. The container's UpdateValueCache must run first for the values to reflect
        /// the cells.
        /// </summary>
        private double LowerBound()
        {
          return ValueCache().Minimum();
        }
        #endregion // LowerBound

        #region UpperBound
        private double UpperBound()
        {
          return ValueCache().Maximum();
        }
        #endregion // UpperBound

        #region Percent
        private double Percent()
        {
          return ValueCache().Percent();
        }
        #endregion // Percent

        #region PercentileValue
        private double PercentileValue()
        {
          return ValueCache().Percentile();
        }
        #endregion // PercentileValue

        #region Threshold
        private double Threshold()
        {
          return ValueCache().Threshold();
        }
        #endregion // Threshold

        #region TryGetValue
        /// <summary>
        /// Reads a cell as a number through the sheet and reports whether it succeeded, forwarding
        /// the true flag unchanged.
        /// </summary>
        private bool TryGetValue(int row, int column, ref double value)
        {
          return Sheet().TryGetNumber(row, column, ref value, true);
        }
        #endregion // TryGetValue

        #region GetValues
        /// <summary>
        /// The values come from the shared cache in the order requested.
        /// </summary>
        private ItemList<double> GetValues(bool ascending)
        {
          return ValueCache().GetValues(ascending);
        }
        #endregion // GetValues

        #region Rule
        internal ConditionRuleContainer Rule()
        {
          return ownerRule;
        }
        #endregion // Rule

        #region Sheet
        internal Worksheet2 Sheet()
        {
          return Rule().OwnerSheet();
        }
        #endregion // Sheet

        #region Recalculate
        internal void Recalculate()
        {
          // Invalidates calculation for the whole sheet, not just this rule.
          Sheet().InvalidateCalc();
        }
        #endregion // Recalculate

        #region Invalidate
        internal void Invalidate()
        {
          Rule().Invalidate();
        }
        #endregion // Invalidate

        /// <summary>
        /// Returns Middle unless overridden.
        /// </summary>
        internal virtual ConditionRuleContainer.IconSetCategory RuleKind()
        {
          return ConditionRuleContainer.IconSetCategory.Middle;
        }

        /// <summary>
        /// Adds nothing by default. Subclasses fill the map that BuildFormula turns into formula
        /// text.
        /// </summary>
        internal virtual void BuildFormulaText(Worksheet2.CellRange range, ref SparseMap text)
        {
        }

        internal virtual void ResetState()
        {
        }

        #region Detach
        internal virtual void Detach()
        {
          ownerRule = null;
        }
        #endregion // Detach

        internal virtual void WriteRule(XmlWriter writer)
        {
        }

        internal virtual void WriteBody(XmlWriter writer)
        {
        }

        #region BuildFormula
        /// <summary>
        /// Builds the text for the owner's range, then parses it with the owner's condition type
        /// and no operator. The formula is anchored at the range's top-left cell and uses the
        /// sheet's calc options.
        /// </summary>
        internal Calc.EvalResult BuildFormula()
        {
          Worksheet2 sheet = ownerRule.OwnerSheet();
          Worksheet2.CellRange range = ownerRule.Range();
          SparseMap formulaText = SparseMap.Empty2;
          BuildFormulaText(range, ref formulaText);
          string text = formulaText.ToString();
          return sheet.mergeAreas.ParseFormula(ownerRule.ConditionType(), FormatConditionOperator.None, text, 1, range.Row, range.Column, false, true, sheet.GetCalcOptions());
        }
        #endregion // BuildFormula

        #region ConditionRuleBase
        internal ConditionRuleBase(ConditionRuleContainer rule)
        {
          ownerRule = rule;
        }
        #endregion // ConditionRuleBase

        #region ConditionValue
        internal abstract partial class ConditionValue
        {
          /// <summary>
          /// Enabled flag, numeric threshold, value type and formula holder together make up a
          /// value's state, and all four are compared in EqualsValue.
          /// </summary>
          private bool isEnabled;
          private double thresholdValue;
          private ConditionValueTypes valueType;
          private Calc.FormulaHolder formulaRef;
          protected abstract ConditionRuleContainer Rule();
          protected abstract double Value2();
          protected abstract ConditionValueTypes ResolveValueType();
          protected abstract bool IsValueTypeValid(ConditionValueTypes type);

          /// <summary>
          /// Starts enabled with an empty formula holder.
          /// </summary>
          internal ConditionValue()
          {
            isEnabled = true;
            formulaRef = new Calc.FormulaHolder();
          }

          internal bool IsEnabled()
          {
            return isEnabled;
          }

          /// <summary>
          /// The six listed types are computed from the data and never need a formula. Any other
          /// type counts as resolved only when its formula exists and is constant.
          /// </summary>
          internal bool IsValueResolved()
          {
            switch (valueType)
            {
              case ConditionValueTypes.LowestValue:
              case ConditionValueTypes.HighestValue:
              case ConditionValueTypes.Percent:
              case ConditionValueTypes.Percentile:
              case ConditionValueTypes.AutomaticMin:
              case ConditionValueTypes.AutomaticMax:
                {
                  return true;
                }
              default:
                {
                  return formulaRef.Value() != null && formulaRef.Value().IsConstant();
                }
            }
          }

          internal double Threshold()
          {
            return thresholdValue;
          }

          internal void SetThreshold(double value)
          {
            thresholdValue = value;
          }

          #region ValueType2
          internal ConditionValueTypes ValueType2()
          {
            return valueType;
          }
          #endregion // ValueType2
          #region SetValueType
          internal void SetValueType(ConditionValueTypes type)
          {
            valueType = type;
          }
          #endregion // SetValueType

          #region CopyFrom
          /// <summary>
          /// Copies all four fields, setting the formula through the sheet's eval context.
          /// </summary>
          internal void CopyFrom(ConditionValue other)
          {
            valueType = other.valueType;
            isEnabled = other.isEnabled;
            thresholdValue = other.thresholdValue;
            formulaRef.Set(Sheet().GetEvalContext(), other.formulaRef.Value());
          }
          #endregion // CopyFrom

          /// <summary>
          /// All four fields must match, and the formula results are compared with the == operator.
          /// </summary>
          internal bool EqualsValue(ConditionValue other)
          {
            return valueType == other.valueType && isEnabled == other.isEnabled && thresholdValue == other.thresholdValue && formulaRef.Value() == other.formulaRef.Value();
          }
          public override int GetHashCode()
          {
            // The enabled flag maps to 3 or 2 so it changes the hash, and the threshold is passed
            // to the combiner by reference.
            int hash = HashCombiner.Combine(HashCombiner.Combine((int)valueType, isEnabled ? 3 : 2), ref thresholdValue);
            // A null formula leaves the hash unchanged.
            if (formulaRef.Value() != null)
              hash = HashCombiner.Combine(hash, formulaRef.Value().GetHashCode());
            return hash;
          }
        }
        #endregion // ConditionValue
      }
      #endregion // ConditionRuleBase
    }
  }
  #endregion // RuleComparer
}
