/*
 * Holds the settings of a data-bar conditional format rule: min and max points, five colours, axis
 * position, fill and border flags, negative-bar options and bar length percentages. Property
 * setters on the three implemented interfaces call Recalculate first and call Invalidate only when
 * the stored value changes. Evaluate turns a cell value into bar start and end fractions stored on
 * the CellContext. FillBarGeometry later copies those fractions, with the colours, into a
 * BarGeometry, so Evaluate must run first on the same context. Two nested readers load the plain
 * and the x14 XML forms, which WriteRule and WriteBody write back.
 */
using System;
using SpreadsheetGear;

internal partial class Worksheet2
{
	internal partial class RuleComparer
	{
		internal partial class ConditionRuleContainer
		{
			internal abstract partial class ConditionRuleBase
			{
				internal class DataBarFormat : ConditionRuleBase, IDatabar, IDataBarBorder, INegativeBarFormat
				{
					private DataBarValue minPoint;
					private DataBarValue maxPoint;
					private qa axisColor;
					private qa barColor;
					private qa borderColor;
					private qa negativeBarColor;
					private qa negativeBorderColor;
					private DataBarAxisPosition axisPosition;
					private bool negativeSameAsPositive;
					private bool negativeBorderSameAsPositive;
					private bool showValue;
					private bool hasBorder;
					private bool isGradient;
					/// <summary>
					/// Bar lengths are kept in percent as ushort. The setters keep 0 &lt;=
					/// percentMin &lt;= percentMax &lt;= 100. The constructor starts them at 0 and
					/// 100, while ReadDataBar presets 10 and 90.
					/// </summary>
					private ushort percentMin;
					private ushort percentMax;

					internal DataBarFormat(ConditionRuleContainer rule) : base(rule)
					{
						// The isMax flag given to each point decides its default value type, the
						// types it accepts and the default values it returns from Value2.
						minPoint = new DataBarValue(this, false);
						maxPoint = new DataBarValue(this, true);
						axisColor = new qa(this, ColorValue.ᜀ(0, 0, 0));
						barColor = new qa(this, ColorValue.ᜀ(99, 142, 198));
						borderColor = new qa(this, ColorValue.ᜀ(0, 0, 0));
						// The negative colours are built from the positive colour objects.
						// ApplyColorFallbacks later passes them the positive colour or null,
						// depending on the SameAsPositive flags.
						negativeBarColor = new qa(this, barColor);
						negativeBorderColor = new qa(this, borderColor);
						axisPosition = DataBarAxisPosition.None;
						negativeSameAsPositive = true;
						negativeBorderSameAsPositive = true;
						showValue = true;
						isGradient = true;
						percentMin = 0;
						percentMax = 100;
					}

					#region IDatabar Members
					IFormatColor IDatabar.AxisColor { get { return axisColor; } }

					DataBarAxisPosition IDatabar.AxisPosition
					{
						get { return axisPosition; }
						set
						{
							// Every setter follows this pattern: Recalculate runs before the
							// stored value is read, and Invalidate runs only when the value
							// actually changes. Assigning the current value therefore triggers
							// only the Recalculate call.
							Recalculate();
							if (axisPosition != value)
							{
								axisPosition = value;
								Invalidate();
							}
						}
					}

					IDataBarBorder IDatabar.BarBorder { get { return this; } }
					IFormatColor IDatabar.BarColor { get { return barColor; } }

					DataBarFillType IDatabar.BarFillType
					{
						get { return isGradient ? DataBarFillType.Gradient : DataBarFillType.Solid; }
						set
						{
							Recalculate();
							bool bGradient = (value == DataBarFillType.Gradient);
							if (isGradient != bGradient)
							{
								isGradient = bGradient;
								Invalidate();
							}
						}
					}

					string IDatabar.Formula
					{
						get
						{
							Recalculate();
							// The formula text is produced by the rule from the two parts of its
							// area reference.
							AreaRef addr = Rule().ᜂ();
							return Rule().ᜀ(addr.ᜋ(), addr.ᜃ());
						}
						set
						{
							Recalculate();
							CellRange tokens = Rule().ᜁ();
							// The new formula is handed to the rule together with the rule's
							// current token range and a null second argument.
							Rule().ᜀ(value, null, tokens);
							Invalidate();
						}
					}

					IConditionValue IDatabar.MaxPoint { get { return maxPoint; } }
					IConditionValue IDatabar.MinPoint { get { return minPoint; } }
					INegativeBarFormat IDatabar.NegativeBarFormat { get { return this; } }

					int IDatabar.PercentMax
					{
						get { return percentMax; }
						set
						{
							Recalculate();
							if (percentMax != value)
							{
								// The range check runs only when the value differs from the stored
								// one. Values outside 0..100, or below percentMin, throw. For
								// example, with percentMin at 10, setting 5 throws even though 5
								// lies within 0..100.
								if (value < 0 || value > 100 || value < percentMin)
									throw new ArgumentException("Percent max must be between 0 and 100.");

								percentMax = (ushort)value;
								Invalidate();
							}
						}
					}

					int IDatabar.PercentMin
					{
						get { return percentMin; }
						set
						{
							Recalculate();
							if (percentMin != value)
							{
								// The range check mirrors PercentMax: values outside 0..100, or
								// above percentMax, throw. For example, with percentMax at 90,
								// setting 95 throws.
								if (value < 0 || value > 100 || value > percentMax)
									throw new ArgumentException("Percent min must be between 0 and 100.");

								percentMin = (ushort)value;
								Invalidate();
							}
						}
					}

					bool IDatabar.ShowValue
					{
						get { return showValue; }
						set
						{
							Recalculate();
							if (showValue != value)
							{
								showValue = value;
								Invalidate();
							}
						}
					}
					#endregion IDatabar Members

					#region IDataBarBorder Members
					IFormatColor IDataBarBorder.Color { get { return borderColor; } }

					DataBarBorderType IDataBarBorder.Type
					{
						get { return hasBorder ? DataBarBorderType.Solid : DataBarBorderType.None; }
						set
						{
							Recalculate();
							bool bVisible = (value == DataBarBorderType.Solid);
							if (hasBorder !=  bVisible)
							{
								hasBorder = bVisible;
								Invalidate();
							}
						}
					}
					#endregion IDataBarBorder Members

					#region INegativeBarFormat Members

					IFormatColor INegativeBarFormat.BorderColor { get { return negativeBorderColor; } }

					DataBarNegativeColorType INegativeBarFormat.BorderColorType
					{
						get { return negativeBorderSameAsPositive ? DataBarNegativeColorType.SameAsPositive : DataBarNegativeColorType.Color; }
						set
						{
							Recalculate();
							bool bSame = value == DataBarNegativeColorType.SameAsPositive;
							if (negativeBorderSameAsPositive != bSame)
							{
								negativeBorderSameAsPositive = bSame;
								// The fallback links are refreshed before Invalidate so that the
								// negative border colour follows the new flag.
								ApplyColorFallbacks();
								Invalidate();
							}
						}
					}

					IFormatColor INegativeBarFormat.Color { get { return negativeBarColor; } }

					DataBarNegativeColorType INegativeBarFormat.ColorType
					{
						get { return negativeSameAsPositive ? DataBarNegativeColorType.SameAsPositive : DataBarNegativeColorType.Color; }
						set
						{
							Recalculate();
							bool bSame = value == DataBarNegativeColorType.SameAsPositive;
							if (negativeSameAsPositive != bSame)
							{
								negativeSameAsPositive = bSame;
								ApplyColorFallbacks();
								Invalidate();
							}
						}
					}
					#endregion INegativeBarFormat Members

					/// <summary>
					/// Each negative colour receives its positive counterpart when its
					/// SameAsPositive flag is set, and null otherwise. This runs after either flag
					/// changes and at the end of CopyFrom.
					/// </summary>
					private void ApplyColorFallbacks()
					{
						negativeBarColor.ᜀ(negativeSameAsPositive ? barColor : null);
						negativeBorderColor.ᜀ(negativeBorderSameAsPositive ? borderColor : null);
					}

					internal override IconSetCategory RuleKind()
					{
						// The result starts as Middle, and End is added when any listed condition
						// holds. The constructor defaults percentMin 0 and percentMax 100 already
						// meet two of these conditions, so a freshly constructed rule reports
						// Middle plus End.
						IconSetCategory eResult = IconSetCategory.Middle;

						if (hasBorder ||
							!isGradient ||
							!negativeSameAsPositive ||
							axisPosition != DataBarAxisPosition.None ||
							percentMin == 0 ||
							percentMax == 100 ||
							minPoint.ValueType2() == ConditionValueTypes.AutomaticMin ||
							maxPoint.ValueType2() == ConditionValueTypes.AutomaticMax)
						{
							eResult |= IconSetCategory.End;
						}

						return eResult;
					}

					internal override bool IsApplicable()
					{
						// The rule applies when at least one of the two points can resolve its
						// value.
						return minPoint.IsValueResolved() || maxPoint.IsValueResolved();
					}

					internal override void CopyFrom(ConditionRuleBase other)
					{
						// other must be a DataBarFormat: the as cast yields null for any other
						// type, and the field reads below would then throw.
						DataBarFormat rhs = other as DataBarFormat;

						axisPosition = rhs.axisPosition;
						negativeSameAsPositive = rhs.negativeSameAsPositive;
						negativeBorderSameAsPositive = rhs.negativeBorderSameAsPositive;
						showValue = rhs.showValue;
						hasBorder = rhs.hasBorder;
						isGradient = rhs.isGradient;
						percentMin = rhs.percentMin;
						percentMax = rhs.percentMax;

						minPoint.CopyFrom(rhs.minPoint);
						maxPoint.CopyFrom(rhs.maxPoint);

						axisColor.ᜁ(rhs.axisColor);
						barColor.ᜁ(rhs.barColor);
						borderColor.ᜁ(rhs.borderColor);
						negativeBarColor.ᜁ(rhs.negativeBarColor);
						negativeBorderColor.ᜁ(rhs.negativeBorderColor);

						// After the colours are copied, the fallbacks are re-applied so that the
						// negative colours point at this rule's own barColor and borderColor,
						// according to the copied flags.
						ApplyColorFallbacks();
					}

					internal override bool EqualsRule(ConditionRuleBase other)
					{
						// other must be a DataBarFormat, as in CopyFrom. The comparison covers the
						// same fields that CopyFrom copies, so a copy compares equal to its
						// source.
						DataBarFormat rhs = other as DataBarFormat;

						return axisPosition == rhs.axisPosition &&
							negativeSameAsPositive == rhs.negativeSameAsPositive &&
							negativeBorderSameAsPositive == rhs.negativeBorderSameAsPositive &&
							showValue == rhs.showValue &&
							hasBorder == rhs.hasBorder &&
							isGradient == rhs.isGradient &&
							percentMin == rhs.percentMin &&
							percentMax == rhs.percentMax &&
							minPoint.IsEqualTo(rhs.minPoint) &&
							maxPoint.IsEqualTo(rhs.maxPoint) &&
							axisColor.ᜂ(rhs.axisColor) &&
							barColor.ᜂ(rhs.barColor) &&
							borderColor.ᜂ(rhs.borderColor) &&
							negativeBarColor.ᜂ(rhs.negativeBarColor) &&
							negativeBorderColor.ᜂ(rhs.negativeBorderColor);
					}

					public override int GetHashCode()
					{
						// Each flag is mapped to its own pair of distinct numbers (3/2, 7/5,
						// 13/11, 19/17, 29/23), so equal flag values in different fields feed
						// different inputs. The fields hashed are those compared in EqualsRule.
						return HashCombiner.ᜀ(
							HashCombiner.ᜀ(
								HashCombiner.ᜀ(
									HashCombiner.ᜀ(negativeSameAsPositive ? 3 : 2, negativeBorderSameAsPositive ? 7 : 5,
										showValue ? 13 : 11, hasBorder ? 19 : 17, isGradient ? 29 : 23),
									(int)axisPosition, (int)percentMin, (int)percentMax),
								minPoint.GetHashCode(), maxPoint.GetHashCode(),
								axisColor.GetHashCode(), barColor.GetHashCode()),
							borderColor.GetHashCode(), negativeBarColor.GetHashCode(), negativeBorderColor.GetHashCode());
					}

					/// <summary>
					/// Computes the bar's start (dMinLengthPercent) and end (dMaxLengthPercent) as
					/// fractions on a 0..1 scale. It returns false without touching the context
					/// when either point cannot be resolved. When the cell has no value, zeros are
					/// still written to the context.
					/// </summary>
					internal override bool Evaluate(CellContext context)
					{
						double dMinLengthPercent = 0;
						double dMaxLengthPercent = 0;
						bool bValueShowsNegative = false;
						bool bValueIsNegative = false;

						int iRow = context.GetRow();
						int iCol = context.GetColumn();
						double v = 0;
						if (TryGetValue(iRow, iCol, ref v))
						{
							bValueIsNegative = v < 0;

							double low;
							// An unresolved min or max point aborts here, before any context field
							// is written.
							if (!minPoint.ᜀ(this, iRow, iCol, v, out low))
							return false;

							double high;
							if (!maxPoint.ᜀ(this, iRow, iCol, v, out high))
							return false;

							bool bAutomaticAxis = false;
							if (axisPosition == DataBarAxisPosition.Automatic)
							{
								// The bounds are swapped so that low <= high even when the min
								// point resolves above the max point.
								if (low > high)
								{
									double swap = low;
									low = high;
									high = swap;
								}

								double lowerBound;
								// With an AutomaticMin point, the base class lower bound decides
								// whether an axis is drawn; otherwise the resolved low value
								// decides. An axis is used only when that bound is not above 0. An
								// all-positive range under Automatic falls through to the final
								// no-axis branch, because axisPosition is not Midpoint.
								if (minPoint.ValueType2() == ConditionValueTypes.AutomaticMin)
								lowerBound = base.LowerBound();
								else
								lowerBound = low;

								bAutomaticAxis = !(lowerBound > 0);
							}

							if (bAutomaticAxis)
							{
								double clamped = v;
								if (clamped < low)
								clamped = low;
								else
								if (clamped > high)
								clamped = high;

								// The axis sits at value 0, or at high when every value is
								// negative.
								double axisValue = Math.Min(high, 0);
								double minLength = percentMin / 100.0;
								double maxLength = percentMax / 100.0;

								double rangeStart = low;
								double rangeEnd = high;

								double ratio;
								// The ratio places the axis within the range. Example with
								// low=-50, high=150, percentMin 10, percentMax 90: axisValue=0,
								// ratio=50/200=0.25, and axis=0.1+0.25*0.8=0.3.
								if (rangeEnd != rangeStart)
								ratio = (axisValue - rangeStart) / (rangeEnd - rangeStart);
								else
								if (rangeStart > 0)
								ratio = 0;
								else
								if (rangeStart < 0)
								ratio = 1;
								else
								ratio = 0.5;

								double axis = minLength + ratio * (maxLength - minLength);
								if (axis < minLength)
								axis = minLength;
								else
								if (axis > maxLength)
								axis = maxLength;

								bool bPositive;
								bPositive = clamped >= 0;
								// Continuing the example for v=75: minLength is halved to 0.05,
								// endGap=(1-0.9)*0.5=0.05, available=1-0.3=0.7, maxLength=0.65,
								// and available shrinks to 0.6.
								minLength *= 0.5;
								double endGap = (1.0 - maxLength) * 0.5;
								double available = bPositive ? 1.0 - axis : axis;
								maxLength = available - endGap;
								available -= minLength;
								available -= endGap;

								// The value is then measured from the axis toward the matching
								// end. For v=75: rangeStart=0, rangeEnd=150, ratio=0.5,
								// length=0.05+0.5*0.6=0.35, so the bar runs from 0.3 to 0.65.
								rangeStart = Math.Abs(axisValue);
								rangeEnd = bPositive ? high : Math.Abs(low);
								clamped = Math.Abs(clamped);
								if (rangeEnd != rangeStart)
								ratio = (clamped - rangeStart) / (rangeEnd - rangeStart);
								else
								{
									// When the range is degenerate, a zero start gives no extra
									// length. Otherwise the side of v relative to low and high
									// picks 0, 1 or 0.5, and the pick is mirrored for negative
									// values.
									if (rangeStart == 0)
									ratio = 0;
									else
									{
										if (v < low)
										ratio = 0;
										else if (v > high)
										ratio = 1;
										else
										ratio = 0.5;

										if (!bPositive)
										ratio = 1 - ratio;
									}
								}

								double length = minLength + ratio * available;
								if (length < minLength)
								length = minLength;
								else
								if (length > maxLength)
								length = maxLength;

								dMinLengthPercent = axis;
								if (bPositive)
								dMaxLengthPercent = axis + length;
								else
								dMaxLengthPercent = axis - length;

								// The axis counts as shown only when it lies strictly between 0
								// and 1.
								bValueShowsNegative = axis > 0 && axis < 1;
							}
							else if (axisPosition == DataBarAxisPosition.Midpoint)
							{
								if (low > high)
								{
									double swap = low;
									low = high;
									high = swap;
								}

								double clamped;
								clamped = v;
								if (clamped < low)
								clamped = low;
								else
								if (clamped > high)
								clamped = high;

								double minLength, maxLength, rangeStart, rangeEnd, length, axis, ratio;
								// With a midpoint axis, each side spans half the scale, hence the
								// division by 200. Example with low=-20, high=80, v=-20,
								// percentMin 0, percentMax 100: maxLength=0.5, rangeEnd=80,
								// ratio=0.25, length=0.125, so the bar runs from 0.5 to 0.375.
								minLength = percentMin / 200.0;
								maxLength = percentMax / 200.0;
								rangeStart = 0.0;
								rangeEnd = Math.Max(Math.Abs(low), Math.Abs(high));

								if (rangeEnd != rangeStart)
								ratio = (Math.Abs(clamped) - rangeStart) / (rangeEnd - rangeStart);
								else
								ratio = 0;

								length = minLength + (ratio * (maxLength - minLength));
								if (length < minLength)
								length = minLength;
								else
								if (length > maxLength)
								length = maxLength;

								axis = 0.5;
								dMinLengthPercent = axis;
								if (clamped >= 0)
									dMaxLengthPercent = axis + length;
								else
									dMaxLengthPercent = axis - length;
								bValueShowsNegative = true;
							}
							else
							{
								// Without an axis, the bar starts at 0 and v is not clamped; only
								// the length is clamped. Example with low=0, high=200, v=50,
								// percentMin 10, percentMax 90: ratio=0.25,
								// length=0.1+0.25*0.8=0.3. When high equals low, v below gives 0,
								// above gives 1 and equal gives 0.5.
								double minLength = percentMin / 100.0;
								double maxLength = percentMax / 100.0;

								double ratio;
								if (high != low)
								ratio = (v - low) / (high - low);
								else
								if (v < low)
								ratio = 0;
								else
								if (v > low)
								ratio = 1;
								else
								ratio = 0.5;

								double length = minLength + ratio * (maxLength - minLength);
								if (length < minLength)
								length = minLength;
								else
								if (length > maxLength)
								length = maxLength;

								dMaxLengthPercent = length;
							}
						}

						// Both ends are rounded to four decimals before they are stored for
						// FillBarGeometry.
						dMinLengthPercent = Math.Round(dMinLengthPercent, 4);
						dMaxLengthPercent = Math.Round(dMaxLengthPercent, 4);

						context.lowValue = dMinLengthPercent;
						context.highValue = dMaxLengthPercent;
						// isTop records whether an axis is shown, and isBottom records whether the
						// cell value is negative. FillBarGeometry uses isBottom to choose the
						// negative colours.
						context.isTop = bValueShowsNegative;
						context.isBottom = bValueIsNegative;

						// A rule with showValue off always returns true, whatever BarGeometry.ᜀ
						// yields.
						return BarGeometry.ᜀ(bValueShowsNegative, dMinLengthPercent, dMaxLengthPercent) || !showValue;
					}

					/// <summary>
					/// This reads the four context fields written by Evaluate, so Evaluate must
					/// have run on the same context. showText is only and-ed, so this method can
					/// clear it but never set it.
					/// </summary>
					internal void FillBarGeometry(CellContext context, ref BarGeometry geometry, ref bool showText)
					{
						geometry.jgm = context.lowValue;
						geometry.jgn = context.highValue;
						geometry.ᜃ = context.isTop;

						geometry.ᜄ = hasBorder;
						geometry.ᜅ = isGradient;

						geometry.ᜉ = ((IFormatColor)axisColor).Color;
						if (context.isBottom)
						{
							geometry.ᜇ = ((IFormatColor)negativeBarColor).Color;
							geometry.ᜈ = ((IFormatColor)negativeBorderColor).Color;
						}
						else
						{
							geometry.ᜇ = ((IFormatColor)barColor).Color;
							geometry.ᜈ = ((IFormatColor)borderColor).Color;
						}

						showText &= showValue;
					}

					/// <summary>
					/// The reset state differs from the constructor defaults: the axis becomes
					/// Automatic, the fill becomes solid, and both points take the automatic types.
					/// </summary>
					internal override void ResetState()
					{
						base.ResetState();

						axisPosition = DataBarAxisPosition.Automatic;
						isGradient = false;
						minPoint.SetValueType(ConditionValueTypes.AutomaticMin);
						maxPoint.SetValueType(ConditionValueTypes.AutomaticMax);
					}

					/// <summary>
					/// Both points are detached before the base class detaches the rule itself.
					/// </summary>
					internal override void Detach()
					{
						minPoint.ᜐ();
						maxPoint.ᜐ();

						base.Detach();
					}

					/// <summary>
					/// Presetting 10 and 90 means a missing minLength or maxLength attribute leaves
					/// those values, which WriteRule relies on when it omits them. Count2 counts
					/// the cfvo children, and any total other than 2 leads to the Reader.ᜑ() call.
					/// </summary>
					internal void ReadDataBar(IXmlReader xmlReader)
					{
						DataBarLegacyReader reader = new DataBarLegacyReader();
						reader.Owner = this;
						reader.Reader = xmlReader;
						percentMin = 10;
						percentMax = 90;
						reader.Reader.ᜀ(new ReaderCallback(reader.ReadLegacyAttribute));
						reader.Count2 = 0;
						reader.Reader.ᜂ(new ReaderCallback(reader.ReadLegacyChild));
						if (reader.Count2 != 2)
						reader.Reader.ᜑ();
					}

					/// <summary>
					/// Presetting negativeSameAsPositive to false and the axis to Automatic covers
					/// absent attributes; WriteBody omits axisPosition when it is Automatic. The
					/// percent lengths are not preset here and keep their current values.
					/// </summary>
					internal void ReadExtDataBar(IXmlReader xmlReader)
					{
						DataBarExtReader reader = new DataBarExtReader();
						reader.Owner = this;
						reader.Reader = xmlReader;
						negativeSameAsPositive = false;
						axisPosition = DataBarAxisPosition.Automatic;
						reader.Reader.ᜀ(new ReaderCallback(reader.ReadExtAttribute));
						reader.Count3 = 0;
						reader.Reader.ᜀ(new string[] { XmlNames.cky }, new ReaderCallback(reader.ReadExtChild));
						if (reader.Count3 != 2)
						reader.Reader.ᜑ();
					}

					/// <summary>
					/// An unrecognised value leaves axisPosition unchanged and calls xmlReader.ᜑ().
					/// </summary>
					private void ReadAxisPosition(IXmlReader xmlReader)
					{
						switch (xmlReader.byz())
						{
							case "automatic":
							{
								axisPosition = DataBarAxisPosition.Automatic;
								break;
							}
							case "middle":
							{
								axisPosition = DataBarAxisPosition.Midpoint;
								break;
							}
							case "none":
							{
								axisPosition = DataBarAxisPosition.None;
								break;
							}
							default:
							{
								xmlReader.ᜑ();
								break;
							}
						}
					}

					internal override void WriteRule(XmlWriter writer)
					{
						writer.ᜁ("dataBar");
						// The lengths are written only when the pair is not 0/100, and each one is
						// skipped when it equals 10 or 90. For example, 0/100 writes neither,
						// 10/100 writes only maxLength, and 0/90 writes only minLength.
						bool bTest = percentMin != 0 || percentMax != 100;
						if (bTest && percentMin != 10)
						writer.ᜀ("minLength", (int)percentMin);

						if (bTest && percentMax != 90)
						writer.ᜀ("maxLength", (int)percentMax);

						// showValue is written only when it is false.
						if (!showValue)
						writer.ᜀ("showValue", showValue);

						minPoint.ᜁ(writer);
						maxPoint.ᜁ(writer);

						// Only the bar colour goes into this form; the border, negative and axis
						// colours appear only in WriteBody.
						barColor.ᜀ(writer, null, "color");

						writer.ᜇ();
					}

					internal override void WriteBody(XmlWriter writer)
					{
						writer.ᜄ("x14", "dataBar");

						// Unlike WriteRule, each length here is compared only against its own 10
						// or 90 default.
						if (percentMin != 10)
						writer.ᜀ("minLength", (int)percentMin);

						if (percentMax != 90)
						writer.ᜀ("maxLength", (int)percentMax);

						writer.ᜂ("border", hasBorder);
						writer.ᜁ("gradient", isGradient);

						writer.ᜂ("negativeBarColorSameAsPositive", negativeSameAsPositive);
						// The negative border flag is written only when a border exists, as are
						// the border colour and the negative border colour below.
						if (hasBorder)
						writer.ᜁ("negativeBarBorderColorSameAsPositive", negativeBorderSameAsPositive);
						if (axisPosition != DataBarAxisPosition.Automatic)
						WriteAxisPosition(writer);

						minPoint.ᜂ(writer);
						maxPoint.ᜂ(writer);

						if (hasBorder)
						borderColor.ᜀ(writer, "x14", "borderColor");

						if (!negativeSameAsPositive)
						negativeBarColor.ᜀ(writer, "x14", "negativeFillColor");

						if (hasBorder && !negativeBorderSameAsPositive)
						negativeBorderColor.ᜀ(writer, "x14", "negativeBorderColor");

						// The axis colour is written whenever an axis is drawn, including the
						// Automatic case.
						if (axisPosition != DataBarAxisPosition.None)
						axisColor.ᜀ(writer, "x14", "axisColor");

						writer.ᜇ();
					}

					private void WriteAxisPosition(XmlWriter writer)
					{
						string sAxisPos;
						switch (axisPosition)
						{
							case DataBarAxisPosition.Midpoint:
							sAxisPos = "middle";
							break;
							case DataBarAxisPosition.None:
							sAxisPos = "none";
							break;
							default:
							ArgumentGuard.ᜀ(axisPosition == DataBarAxisPosition.Automatic);
							sAxisPos = "automatic";
							break;
						}

						writer.ᜁ("axisPosition", sAxisPos);
					}

					#region Class DataBarValue
					/// <summary>
					/// A point of a data bar. isMaximum decides its default type (HighestValue or
					/// LowestValue), which types it accepts and the defaults returned by Value2.
					/// </summary>
					internal class DataBarValue : ConditionValue, IConditionValue
					{
						private bool isMaximum;
						private DataBarFormat owner;

						internal DataBarValue(DataBarFormat format, bool isMax)
						{
							owner = format;
							isMaximum = isMax;

							// The type is set first so that Value2 takes its default branch and
							// seeds the threshold from the current Threshold() value.
							this.SetValueType(ResolveValueType());
							this.SetThreshold(this.Value2());
						}

						#region IConditionValue Members
						ConditionValueTypes IConditionValue.Type
						{
							get { return eqq(); }
						}

						object IConditionValue.Value
						{
							get { return eqr(); }
						}

						void IConditionValue.Modify(ConditionValueTypes type, object value)
						{
							this.ᜂ(type);
							base.ᜁ(value);
						}
						#endregion IConditionValue Members

						#region Protected Members
						protected override ConditionRuleContainer Rule()
						{
							return owner.Rule();
						}

						/// <summary>
						/// Default values per type: Number gives 0, Percent gives 0 or 100,
						/// Percentile gives 10 or 90, and any other type returns the stored
						/// threshold.
						/// </summary>
						protected override double Value2()
						{
							switch (this.ValueType2())
							{
								case ConditionValueTypes.Number:
								return 0;

								case ConditionValueTypes.Percent:
								return isMaximum ? 100 : 0;

								case ConditionValueTypes.Percentile:
								return isMaximum ? 90 : 10;

								default:
								return this.Threshold();
							}
						}

						protected override ConditionValueTypes ResolveValueType()
						{
							if (isMaximum)
							return ConditionValueTypes.HighestValue;
							else
							return ConditionValueTypes.LowestValue;
						}

						/// <summary>
						/// The min point accepts LowestValue and AutomaticMin, and the max point
						/// accepts HighestValue and AutomaticMax. Both accept Number, Percent,
						/// Formula and Percentile, and every other type is rejected.
						/// </summary>
						protected override bool IsValueTypeValid(ConditionValueTypes type)
						{
							switch (type)
							{
								case ConditionValueTypes.LowestValue:
								case ConditionValueTypes.AutomaticMin:
								return !isMaximum;

								case ConditionValueTypes.HighestValue:
								case ConditionValueTypes.AutomaticMax:
								return isMaximum;

								case ConditionValueTypes.Number:
								case ConditionValueTypes.Percent:
								case ConditionValueTypes.Formula:
								case ConditionValueTypes.Percentile:
								return true;

								default:
								return false;
							}
						}
						#endregion Protected Members

						/// <summary>
						/// isMaximum is copied as well, so the point adopts the source point's
						/// role.
						/// </summary>
						internal void CopyFrom(DataBarValue other)
						{
							isMaximum = other.isMaximum;
							base.CopyFrom(other);
						}

						internal bool IsEqualTo(DataBarValue other)
						{
							return isMaximum == other.isMaximum && base.EqualsValue(other);
						}

						/// <summary>
						/// isMaximum is mixed into the hash to match IsEqualTo, which also compares
						/// it.
						/// </summary>
						public override int GetHashCode()
						{
							return HashCombiner.ᜀ(base.GetHashCode(), isMaximum ? 3 : 2);
						}
					}
					#endregion Class DataBarValue

					/// <summary>
					/// Count2 counts the cfvo children: the first goes to minPoint and the second
					/// to maxPoint. Later ones are counted but not read, which makes ReadDataBar
					/// see a count other than 2.
					/// </summary>
					private sealed class DataBarLegacyReader
					{
						public IXmlReader Reader;
						public int Count2;
						public DataBarFormat Owner;

						internal void ReadLegacyAttribute()
						{
							switch (Reader.byl())
							{
								case "minLength":
								{
									Owner.percentMin = Reader.byy();
									break;
								}
								case "maxLength":
								{
									Owner.percentMax = Reader.byy();
									break;
								}
								case "showValue":
								{
									Owner.showValue = Reader.bys();
									break;
								}
								default:
								{
									Reader.ᜑ();
									break;
								}
							}
						}

						internal void ReadLegacyChild()
						{
							switch (Reader.bym())
							{
								case "cfvo":
								{
									if (Count2 == 0)
									{
										Owner.minPoint.__nd1f2cb680a51d3612e08c2e9(Reader);
									}
									else
									if (Count2 == 1)
									Owner.maxPoint.__nd1f2cb680a51d3612e08c2e9(Reader);
									++Count2;
									break;
								}
								case "color":
								{
									Owner.barColor.ᜀ(Reader);
									break;
								}
								default:
								{
									Reader.ᜑ();
									break;
								}
							}
						}
					}

					private sealed class DataBarExtReader
					{
						public IXmlReader Reader;
						public int Count3;
						public DataBarFormat Owner;

						internal void ReadExtAttribute()
						{
							switch (Reader.byl())
							{
								case "minLength":
								{
									Owner.percentMin = Reader.byy();
									break;
								}
								case "maxLength":
								{
									Owner.percentMax = Reader.byy();
									break;
								}
								case "showValue":
								{
									Owner.showValue = Reader.bys();
									break;
								}
								case "border":
								{
									Owner.hasBorder = Reader.bys();
									break;
								}
								case "gradient":
								{
									Owner.isGradient = Reader.bys();
									break;
								}
								case "negativeBarColorSameAsPositive":
								{
									Owner.negativeSameAsPositive = Reader.bys();
									break;
								}
								case "negativeBarBorderColorSameAsPositive":
								{
									Owner.negativeBorderSameAsPositive = Reader.bys();
									break;
								}
								case "axisPosition":
								{
									Owner.ReadAxisPosition(Reader);
									break;
								}
								// direction is accepted and ignored, without the Reader.ᜑ() call
								// that unknown attributes get.
								case "direction":
								{
									break;
								}
								default:
								{
									Reader.ᜑ();
									break;
								}
							}
						}

						/// <summary>
						/// Works like the legacy child reader, but cfvo children go through the
						/// points' other read method. Count3 tells ReadExtDataBar whether exactly
						/// two were seen.
						/// </summary>
						internal void ReadExtChild()
						{
							switch (Reader.bym())
							{
								case "cfvo":
								{
									if (Count3 == 0)
									{
										Owner.minPoint.__n7a9ae1a3a5905061ad0211bc(Reader);
									}
									else
									if (Count3 == 1)
									Owner.maxPoint.__n7a9ae1a3a5905061ad0211bc(Reader);
									++Count3;
									break;
								}
								case "fillColor":
								{
									Owner.barColor.ᜀ(Reader);
									break;
								}
								case "borderColor":
								{
									Owner.borderColor.ᜀ(Reader);
									break;
								}
								case "negativeFillColor":
								{
									Owner.negativeBarColor.ᜀ(Reader);
									break;
								}
								case "negativeBorderColor":
								{
									Owner.negativeBorderColor.ᜀ(Reader);
									break;
								}
								case "axisColor":
								{
									Owner.axisColor.ᜀ(Reader);
									break;
								}
								default:
								{
									Reader.ᜑ();
									break;
								}
							}
						}
					}
				}
			}
		}
	}
}
