/*
 * Implements two conditional-format rule kinds, top/bottom ranking and unique/duplicate values,
 * each exposing public properties, building an equivalent worksheet formula, writing its XML
 * attributes and evaluating a single cell. The sealed reader classes are callback holders: a
 * caller fills their reader and rule fields, then an XML reader invokes their methods once per
 * attribute or child element. As the names arrive, they set the rule's type, priority, format and
 * formulas. The extension readers follow an ext element down to an id and register the rule with
 * the reader context. CellContext is a per-cell record pooled by row and column, and
 * ConditionalFormattingReader hands each conditionalFormatting element to its owning object.
 */
using System.Collections.Generic;
using SpreadsheetGear;

// Member types
internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, SpreadsheetGear.Advanced.Cells.IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2> {
	// Nested types
	internal partial class RuleComparer : System.Collections.Generic.IComparer<Worksheet2.RuleComparer.ConditionRuleContainer> {
		// Nested types
		internal partial class ConditionRuleContainer {
			// Nested types
			internal abstract partial class ConditionRuleBase {
				// Nested types
				internal partial class Top10Rule : ConditionRuleBase, SpreadsheetGear.ITop10 {
					// Instance constructors
					internal Top10Rule(ConditionRuleContainer owner) : base(owner) {
						// New rules default to the top 10 by count, not by percent.
						topBottom = SpreadsheetGear.TopBottom.Top;
						isPercent = false;
						rank = 10;
					}

					bool SpreadsheetGear.ITop10.Percent {
						get {
							return GetPercent();
						}
						set {
							// Each public setter runs Recalculate before comparing and calls
							// Invalidate only when the value actually changes, so setting the same
							// value does nothing further.
							Recalculate();
							if (GetPercent() != value) {
								SetPercent(value);
								Invalidate();
							}
						}
					}

					int SpreadsheetGear.ITop10.Rank {
						get {
							return GetRank();
						}
						set {
							Recalculate();
							// The allowed rank depends on the current percent flag: 1 to 100 as a
							// percent, 1 to 1000 as a count. An out-of-range value throws before
							// anything changes.
							if (GetPercent()) {
								if (value < 1 || value > 100) {
									throw new System.ArgumentException("Rank must be between 1 and 100.");
								}
							} else if (value < 1 || value > 1000) {
								throw new System.ArgumentException("Rank must be between 1 and 1000.");
							}
							if (GetRank() != value) {
								SetRank(value);
								Invalidate();
							}
						}
					}

					SpreadsheetGear.TopBottom SpreadsheetGear.ITop10.TopBottom {
						get {
							return GetTopBottom();
						}
						set {
							Recalculate();
							if (GetTopBottom() != value) {
								SetTopBottom(value);
								Invalidate();
							}
						}
					}

					internal bool GetPercent() {
						return isPercent;
					}
					internal void SetPercent(bool value) {
						// Turning percent on clamps an existing rank above 100 to 100, so 250
						// becomes 100; turning it off leaves the rank as it is.
						if ((isPercent = value) && rank > 100) {
							rank = 100;
						}
					}
					internal int GetRank() {
						return rank;
					}
					internal void SetRank(int value) {
						// Unlike the Rank property, this stores the value without range checks;
						// the XML readers set the rank this way.
						rank = value;
					}
					internal SpreadsheetGear.TopBottom GetTopBottom() {
						return topBottom;
					}
					internal void SetTopBottom(SpreadsheetGear.TopBottom value) {
						topBottom = value;
					}
					internal override bool IsApplicable() {
						return true;
					}
					internal override void CopyFrom(ConditionRuleBase other) {
						// Expects other to be a Top10Rule; the as cast yields null for any other
						// kind.
						Top10Rule source = other as Top10Rule;
						isPercent = source.isPercent;
						rank = source.rank;
						topBottom = source.topBottom;
					}
					internal override bool EqualsRule(ConditionRuleBase other) {
						Top10Rule source = other as Top10Rule;
						return isPercent == source.isPercent && rank == source.rank && topBottom == source.topBottom;
					}
					public override int GetHashCode() {
						// The percent flag enters the combined hash as 3 or 2.
						return HashCombiner.Combine((int)topBottom, rank, isPercent ? 3 : 2);
					}
					/// <summary>
					/// Compares a ranked value with the cell at the range's Row and Column: Top
					/// uses LARGE and matches when that value is &lt;= the cell, Bottom uses SMALL
					/// with &gt;=. A count rank uses MIN(rank, COUNT), so rank 10 over 6 numbers
					/// takes the 6th. A percent rank uses INT(COUNT*rank%), so 20 numbers at 10%
					/// take the 2nd. When that rounds to 0, as 5 numbers at 10% do, it falls back
					/// to MAX or MIN.
					/// </summary>
					internal override void BuildFormula(CellRange range, ref SparseMap formula) {
						string cell = ownerRule.OwnerSheet().workbook.GetAddress(range.Row, range.Column);
						string address = range.GetAddress(true, true, SpreadsheetGear.ReferenceStyle.A1, false, null);
						if (topBottom == SpreadsheetGear.TopBottom.Bottom) {
							if (isPercent) {
								formula.Append(string.Concat(new object[] { "=IF(INT(COUNT(", address, ")*", rank, "%)>0,SMALL(", address, ",INT(COUNT(", address, ")*", rank, "%)),MIN( ", address, "))>=", cell }));
								return;
							}
							formula.Append(string.Concat(new object[] { "=SMALL((", address, "),MIN( ", rank, ",COUNT(", address, ")))>=", cell }));
							return;
						}
						if (isPercent) {
							formula.Append(string.Concat(new object[] { "=IF(INT(COUNT(", address, ")*", rank, "%)>0,LARGE(", address, ",INT(COUNT(", address, ")*", rank, "%)),MAX( ", address, "))<=", cell }));
							return;
						}
						formula.Append(string.Concat(new object[] { "=LARGE((", address, "),MIN( ", rank, ",COUNT(", address, ")))<=", cell }));
					}
					internal override void WriteRule(XmlWriter writer) {
						// Only set flags are written: bottom and percent appear when they apply,
						// while rank is always written.
						if (topBottom == SpreadsheetGear.TopBottom.Bottom) {
							writer.WriteAttribute("bottom", true);
						}
						writer.WriteAttribute("rank", rank);
						if (isPercent) {
							writer.WriteAttribute("percent", true);
						}
					}
					internal override bool Evaluate(CellContext context) {
						double value = 0d;
						// Only cells that yield a value from TryGetValue are tested, and others
						// never match. The threshold comes from the shared value cache; Top
						// matches values at or above it and Bottom matches values at or below it.
						if (TryGetValue(context.GetRow(), context.GetColumn(), ref value)) {
							double threshold = ValueCache().GetThreshold(GetRank(), isPercent, topBottom == SpreadsheetGear.TopBottom.Top);
							if (topBottom != SpreadsheetGear.TopBottom.Top) {
								return value <= threshold;
							}
							return value >= threshold;
						}
						return false;
					}
				}
				internal class UniqueVariant : ConditionRuleBase, SpreadsheetGear.IUniqueValues {
					// Fields
					private SpreadsheetGear.DupeUnique uniqueMode;
					/// <summary>
					/// Reused across Evaluate calls for cells without a value from TryGetValue;
					/// Reset points it at a new cell each time.
					/// </summary>
					private readonly CellValueCounter valueCounter = new CellValueCounter();

					// Instance constructors
					internal UniqueVariant(ConditionRuleContainer owner) : base(owner) {
						uniqueMode = SpreadsheetGear.DupeUnique.Unique;
					}

					SpreadsheetGear.DupeUnique SpreadsheetGear.IUniqueValues.DupeUnique {
						get {
							return GetDupeUnique();
						}
						set {
							Recalculate();
							if (GetDupeUnique() != value) {
								SetDupeUnique(value);
								Invalidate();
							}
						}
					}

					internal SpreadsheetGear.DupeUnique GetDupeUnique() {
						return uniqueMode;
					}
					internal void SetDupeUnique(SpreadsheetGear.DupeUnique value) {
						uniqueMode = value;
					}
					internal override bool IsApplicable() {
						return true;
					}
					internal override void CopyFrom(ConditionRuleBase other) {
						UniqueVariant source = other as UniqueVariant;
						uniqueMode = source.uniqueMode;
					}
					internal override bool EqualsRule(ConditionRuleBase other) {
						UniqueVariant source = other as UniqueVariant;
						return uniqueMode == source.uniqueMode;
					}
					public override int GetHashCode() {
						return HashCombiner.Combine((int)uniqueMode);
					}
					/// <summary>
					/// Builds =AND(COUNTIF(area1, cell)+COUNTIF(area2, cell)=1,NOT(ISBLANK(cell)))
					/// with one COUNTIF per area joined by +, and &gt;1 in place of =1 for
					/// Duplicate, so blank cells never match.
					/// </summary>
					internal override void BuildFormula(CellRange range, ref SparseMap formula) {
						string cell = ownerRule.OwnerSheet().workbook.GetAddress(range.Row, range.Column);
						formula.Append("=AND(");
						int areaCount = range.AreaCount;
						for (int i = 0; i < areaCount; i++) {
							if (i > 0) {
								formula.Append("+");
							}
							string areaAddress = range.GetArea(i).GetAddress(true, true, SpreadsheetGear.ReferenceStyle.A1, false, null);
							formula.Append(string.Concat(new string[] { "COUNTIF(", areaAddress, ", ", cell, ")" }));
						}
						string comparison = uniqueMode == SpreadsheetGear.DupeUnique.Duplicate ? ">" : "=";
						formula.Append(string.Concat(comparison, "1,NOT(ISBLANK(", cell, ")))"));
					}
					internal override bool Evaluate(CellContext context) {
						double value = 0d;
						int row = context.GetRow();
						int column = context.GetColumn();
						if (TryGetValue(row, column, ref value)) {
							ItemList<double> values = GetValues(true);
							// The values list is sorted, so equal values sit next to each other.
							// The value is unique unless the previous or next entry equals it, as
							// the search may land anywhere in a run of equal values.
							int index = ArrayCopy.BinarySearch(values, value);
							bool isUnique = (index + 1 == values.Count() || !(values.Get(index + 1) == value)) && (index == 0 || !(values.Get(index - 1) == value));
							// Any mode other than Unique is treated as Duplicate here.
							if (uniqueMode != SpreadsheetGear.DupeUnique.Unique) {
								return !isUnique;
							}
							return isUnique;
						}
						// Without a value from TryGetValue, the cell's value is counted across the
						// rule group's area instead. A blank cell never matches, and a count of
						// exactly 1 means unique.
						PivotItem group = ownerRule.Group();
						valueCounter.Reset(group.Sheet(), row, column);
						if (valueCounter.IsBlank()) {
							return false;
						}
						Sheet().CountValues(group.Area(), valueCounter);
						// Comparing the two booleans gives true when uniqueness agrees with the
						// mode: a count of 1 in Unique mode, or any other count in Duplicate mode.
						return (valueCounter.Count() == 1) == (uniqueMode == SpreadsheetGear.DupeUnique.Unique);
					}
				}
			}
			/// <summary>
			/// Attribute and child callbacks for one rule element. The caller sets reader and rule,
			/// and formulaIndex counts formula children across ReadChild calls.
			/// </summary>
			private sealed class CfRuleAttributeReader {
				// Fields
				public IXmlReader reader;
				/// <summary>
				/// Combined with &amp;=, so one failing type attribute turns it off for good, and
				/// ReadChild then skips every child.
				/// </summary>
				public bool typeMatched;
				public int formulaIndex;
				public int firstFormulaStart;
				public int secondFormulaStart;
				public ConditionRuleContainer rule;

				// Instance constructors
				public CfRuleAttributeReader() {
				}

				// Methods
				internal void ReadAttribute() {
					string name = reader.GetAttributeName();
					switch (name) {
					case "type":
						typeMatched &= rule.ReadTypeAttribute(reader);
						return;
					case "dxfId":
						// dxfId picks a style from the workbook's list by index; the style is
						// frozen before UpdateFlags refreshes the rule from it.
						rule.ruleFormat = reader.GetWorkbook().Styles.DxfList.Get(reader.GetIntValue());
						rule.ruleFormat.Freeze();
						rule.UpdateFlags();
						return;
					case "priority":
						// The priority is stored on the rule and reported to TrackPriority in the
						// same step.
						rule.worksheetAccessor.TrackPriority(rule.priority = reader.GetIntValue());
						return;
					case "stopIfTrue":
						// stopIfTrue is kept in hasFormat.
						rule.hasFormat = reader.GetBoolValue();
						return;
					case "aboveAverage":
						// Each type-specific attribute sets the rule type first, then fills the
						// part for that type.
						rule.SetType(SpreadsheetGear.FormatConditionType.AboveAverageCondition);
						rule.GetAboveAverage().SetIsAbove(reader.GetBoolValue());
						return;
					case "percent":
						rule.SetType(SpreadsheetGear.FormatConditionType.Top10);
						rule.GetTop10().SetPercent(reader.GetBoolValue());
						return;
					case "bottom":
						rule.SetType(SpreadsheetGear.FormatConditionType.Top10);
						rule.GetTop10().SetTopBottom(SpreadsheetGear.TopBottom.Bottom);
						return;
					case "operator":
						rule.ReadOperatorAttribute(reader);
						return;
					case "text":
						rule.ReadTextAttribute(reader);
						return;
					case "timePeriod":
						rule.ReadTimePeriodAttribute(reader);
						return;
					case "rank":
						rule.SetType(SpreadsheetGear.FormatConditionType.Top10);
						// rank is read unsigned and cast to int, with no 1 to 1000 check here.
						rule.GetTop10().SetRank((int)reader.GetUIntValue());
						return;
					case "stdDev":
						rule.SetType(SpreadsheetGear.FormatConditionType.AboveAverageCondition);
						// stdDev forces IncludesEqual on; an equalAverage attribute read after it
						// overrides that.
						rule.GetAboveAverage().SetIncludesEqual(true);
						rule.GetAboveAverage().SetStdDevCount((int)reader.GetUIntValue());
						return;
					case "equalAverage":
						rule.SetType(SpreadsheetGear.FormatConditionType.AboveAverageCondition);
						rule.GetAboveAverage().SetIncludesEqual(reader.GetBoolValue());
						return;
					default:
						reader.SkipAttribute();
						return;
					}
				}
				internal void ReadChild() {
					// Once typeMatched is false, every child is skipped whole.
					if (typeMatched) {
						string name = reader.GetElementName();
						switch (name) {
						case "formula":
							int index = formulaIndex;
							formulaIndex = index + 1;
							// The first formula child becomes formula 1 and the second becomes
							// formula 2. A third turns typeMatched off, so it and every later
							// child are skipped.
							switch (index) {
							case 0:
								rule.ReadFormula(reader, 1, firstFormulaStart, secondFormulaStart);
								return;
							case 1:
								rule.ReadFormula(reader, 2, firstFormulaStart, secondFormulaStart);
								return;
							case 2:
								typeMatched = false;
								reader.SkipElement();
								return;
							default:
								reader.SkipInvalidElement();
								return;
							}
						case "colorScale":
							rule.GetColorScale().ReadColorScale(reader);
							return;
						case "dataBar":
							rule.GetDataBar().ReadDataBar(reader);
							return;
						case "iconSet":
							rule.GetIconSet().ReadCriteria(reader);
							return;
						case "extLst":
							rule.ReadExtensionList(reader);
							return;
						default:
							reader.SkipUnknownElement();
							return;
						}
					}
					reader.SkipElement();
				}
			}
			/// <summary>
			/// Attribute callback like CfRuleAttributeReader's, but it also records whether a
			/// priority was seen and takes the id attribute. Here stdDev sets only the count, not
			/// IncludesEqual.
			/// </summary>
			private sealed class CfRulePriorityReader {
				// Fields
				public IXmlReader reader;
				public bool typeMatched;
				/// <summary>
				/// Set when a priority attribute arrives; nothing in this class resets it.
				/// </summary>
				public bool prioritySeen;
				public ConditionRuleContainer rule;

				// Instance constructors
				public CfRulePriorityReader() {
				}

				// Methods
				internal void ReadPriorityAttribute() {
					string name = reader.GetAttributeName();
					switch (name) {
					case "type":
						typeMatched &= rule.ReadTypeAttribute(reader);
						return;
					case "priority":
						prioritySeen = true;
						rule.worksheetAccessor.TrackPriority(rule.priority = reader.GetIntValue());
						return;
					case "stopIfTrue":
						rule.hasFormat = reader.GetBoolValue();
						return;
					case "aboveAverage":
						rule.SetType(SpreadsheetGear.FormatConditionType.AboveAverageCondition);
						rule.GetAboveAverage().SetIsAbove(reader.GetBoolValue());
						return;
					case "percent":
						rule.SetType(SpreadsheetGear.FormatConditionType.Top10);
						rule.GetTop10().SetPercent(reader.GetBoolValue());
						return;
					case "bottom":
						rule.SetType(SpreadsheetGear.FormatConditionType.Top10);
						rule.GetTop10().SetTopBottom(SpreadsheetGear.TopBottom.Bottom);
						return;
					case "operator":
						rule.ReadOperatorAttribute(reader);
						return;
					case "text":
						rule.ReadTextAttribute(reader);
						return;
					case "timePeriod":
						rule.ReadTimePeriodAttribute(reader);
						return;
					case "rank":
						rule.SetType(SpreadsheetGear.FormatConditionType.Top10);
						rule.GetTop10().SetRank((int)reader.GetUIntValue());
						return;
					case "stdDev":
						rule.SetType(SpreadsheetGear.FormatConditionType.AboveAverageCondition);
						rule.GetAboveAverage().SetStdDevCount((int)reader.GetUIntValue());
						return;
					case "equalAverage":
						rule.SetType(SpreadsheetGear.FormatConditionType.AboveAverageCondition);
						rule.GetAboveAverage().SetIncludesEqual(reader.GetBoolValue());
						return;
					case "id":
						// id goes straight into extensionId.
						rule.extensionId = reader.GetStringValue();
						return;
					case "activePresent":
						break;
					default:
						reader.SkipAttribute();
						break;
					}
				}
			}
			/// <summary>
			/// Child callback for a rule whose formulas arrive as f elements and whose style sits
			/// inline in a dxf element. Formula text is kept in firstFormula and secondFormula
			/// rather than applied to the rule.
			/// </summary>
			private sealed class CfRuleFormulaReader {
				// Fields
				public bool formulaPending;
				public IXmlReader reader;
				public int formulaIndex;
				public string firstFormula;
				public string secondFormula;
				public ConditionRuleContainer rule;

				// Instance constructors
				public CfRuleFormulaReader() {
				}

				// Methods
				internal void ReadFormulaElement() {
					if (formulaPending) {
						string name = reader.GetElementName();
						DxfStyle style;
						switch (name) {
						// Counts like ReadChild: the first two f elements are kept, and a third
						// clears formulaPending so the rest are skipped.
						case "f":
							int index = formulaIndex;
							formulaIndex = index + 1;
							switch (index) {
							case 0:
								firstFormula = reader.ReadFormula();
								return;
							case 1:
								secondFormula = reader.ReadFormula();
								return;
							case 2:
								formulaPending = false;
								reader.SkipElement();
								return;
							default:
								reader.SkipInvalidElement();
								return;
							}
						case "dxf":
							// The inline style is created, read and passed through InternDxf; only
							// the style InternDxf returns is frozen and attached to the rule.
							style = rule.OwnerWorkbook().Styles().CreateDxf();
							style.Read(reader);
							style = rule.OwnerWorkbook().Styles().InternDxf(style);
							style.Freeze();
							rule.ruleFormat = style;
							rule.UpdateFlags();
							return;
						case "colorScale":
							rule.GetColorScale().ReadExtColorScale(reader);
							return;
						case "dataBar":
							rule.GetDataBar().ReadExtDataBar(reader);
							return;
						case "iconSet":
							rule.GetIconSet().ReadIconSetXml(reader);
							return;
						case "extLst":
							// Nested extension lists are skipped here.
							reader.SkipElement();
							return;
						default:
							reader.SkipUnknownElement();
							return;
						}
					}
					reader.SkipElement();
				}
			}
			private sealed class CfRuleExtReader {
				// Fields
				public IXmlReader reader;
				public ConditionRuleContainer rule;

				// Instance constructors
				public CfRuleExtReader() {
				}

				// Methods
				internal void ReadExtElement() {
					// A fresh uri reader per element starts with no match, so a uri seen on an
					// earlier ext element cannot carry over.
					CfRuleExtUriReader uriReader = new CfRuleExtUriReader();
					uriReader.parent = this;
					string name = reader.GetElementName();
					if (name == "ext") {
						uriReader.extUri = ExtUriKind.None;
						reader.ReadAttributes(new ReaderCallback(uriReader.ReadExtUri));
						// Only an ext whose uri matches the conditional-formatting value has its
						// children read, and only children in the extension namespace. Other ext
						// elements are skipped whole, and non-ext elements go to
						// SkipInvalidElement.
						if (uriReader.extUri == ExtUriKind.ConditionalFormatting) {
							reader.ReadChildrenOf(XmlNames.ExtensionNamespace, new ReaderCallback(ReadExtId));
							return;
						}
						reader.SkipElement();
						return;
					}
					reader.SkipInvalidElement();
				}
				internal void ReadExtId() {
					string name = reader.GetElementName();
					if (name == "id") {
						// extensionId is assigned before the rule is passed to RegisterRule.
						rule.extensionId = reader.ReadText();
						reader.GetContext().RegisterRule(rule);
						return;
					}
					reader.SkipUnknownElement();
				}
			}
			private sealed class CfRuleExtUriReader {
				// Fields
				public ExtUriKind extUri;
				public CfRuleExtReader parent;

				// Instance constructors
				public CfRuleExtUriReader() {
				}

				// Methods
				internal void ReadExtUri() {
					// Only a uri attribute equal to the fixed value sets the kind; any other uri
					// value is read and ignored, and other attributes are skipped.
					string name = parent.reader.GetAttributeName();
					if (name == "uri") {
						string uri = parent.reader.GetStringValue();
						if (uri == "{B025F937-C7B1-47D3-B67F-A62EFF666E3E}") {
							extUri = ExtUriKind.ConditionalFormatting;
						}
					} else {
						parent.reader.SkipAttribute();
					}
				}
			}

			// Nested types
			internal enum IconSetCategory : int {
				Start = 0,
				Middle = 1,
				End = 2,
			}
		}
		/// <summary>
		/// Per-cell record keyed by row and column, carrying result fields such as color, icon and
		/// low and high values, plus the rules that apply to the cell.
		/// </summary>
		internal class CellContext : PoolEntry, IComparableWorksheet<CellContext> {
			// Fields
			private int row;
			private short column;
			internal bool hasFormat;
			internal SpreadsheetGear.Color color;
			internal double lowValue;
			internal double highValue;
			internal bool isTop;
			internal bool isBottom;
			internal SpreadsheetGear.Icon icon;
			private ItemList<ConditionRuleContainer> rules;

			// Instance constructors
			internal CellContext() {
			}
			internal CellContext(int row, int column) {
				SetPosition(row, column);
			}

			// Methods
			internal int GetRow() {
				return row;
			}
			internal int GetColumn() {
				return column;
			}
			internal ItemList<ConditionRuleContainer> GetRules() {
				return rules;
			}
			internal void AddRule(ConditionRuleContainer rule) {
				if (rules == null) {
					// The list is created on the first add with room for one rule, so a cell with
					// no rules has no list and GetRules returns null for it.
					rules = new ItemList<ConditionRuleContainer>(1);
				}
				rules.Add(rule);
			}
			public override int GetHashCode() {
				// The column is scaled by 1048576 and the row added, so row 5 in column 2 hashes
				// to 2097157.
				return column * 1048576 + row;
			}
			public bool EqualsKey(CellContext other) {
				return row == other.row && column == other.column;
			}
			internal void SetPosition(int row, int column) {
				this.row = row;
				// The column is stored as a short, so only values within short range come back
				// unchanged from GetColumn.
				this.column = (short)column;
			}

			// Nested types
			internal class CellKeyPool : HashPool<CellContext>.Table {
				// Fields
				private CellContext probe = new CellContext();

				// Instance constructors
				internal CellKeyPool() : base(7) {
				}

				// Methods
				internal CellContext GetOrAdd(int row, int column) {
					// Moves the probe to the cell and indexes the table with it; the next call
					// changes the probe again.
					probe.SetPosition(row, column);
					return this[probe];
				}
			}
		}
		internal struct RuleSet {
			// Fields
			internal ItemList<ConditionRuleContainer> ruleList;
			internal ObjectCache<CellContext.CellKeyPool> cellKeys;
			internal CellContext.CellKeyPool keyPool;
			internal CellFlags firstFlags;
			internal CellFlags secondFlags;

			// Methods
			[System.Diagnostics.ConditionalAttribute("DEBUG")]
			internal void CheckPosition(int row, int column) {
			}
			internal bool IsFlagged() {
				// Only firstFlags is checked; secondFlags plays no part.
				return firstFlags != CellFlags.None;
			}
		}

		// Nested types
		[System.FlagsAttribute()]
		internal enum CellFlags : ushort {
			None = 0,
			Flag1 = 1,
			Flag2 = 2,
			Flag4 = 4,
			Flag8 = 8,
			Flag16 = 16,
			Flag32 = 32,
			Flag64 = 64,
			Flag128 = 128,
			Flag256 = 256,
			FlagMixed129 = 129,
			FlagMask96 = 96,
			FlagMask496 = 496,
			LowNibble = 15,
			AllBits = 65535,
		}
		private enum ReadState : uint {
			Idle = 0,
			Reading = 1,
			Done = 2,
		}
		private sealed class ConditionalFormattingReader {
			// Fields
			public IXmlReader reader;
			public RuleComparer worksheet;

			// Instance constructors
			public ConditionalFormattingReader() {
			}

			// Methods
			internal void ReadElement() {
				// conditionalFormatting elements go to the owning object's
				// ReadConditionalFormatting, and any other child is skipped as unknown.
				string name = reader.GetElementName();
				if (name == "conditionalFormatting") {
					worksheet.ReadConditionalFormatting(reader);
					return;
				}
				reader.SkipUnknownElement();
			}
		}
	}
}
