/*
 * Decides whether a cell passes an autofilter criterion based on its fill or font color, and
 * stores numeric bounds for dynamic criteria. The color criterion keeps a reference-counted
 * differential style (dxfStyle) plus filterOperator. MatchesCell compares a cell's resolved colors
 * against that style. Edits made through IInterior and the gradient wrappers all go through
 * ApplyFormat, which copies the style, mutates the copy, interns it and swaps references. The
 * criterion is written to binary and OpenXML output and read back through an attribute handler.
 * DynamicFilter uses NaN for an absent bound.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Themes;

internal partial class Worksheet2
{
	internal partial class AutoFilter
	{
		internal partial class Filter
		{
			internal partial class CellColorFilter
			{
				/// <summary>
				/// For font filters, the cell's font color is passed through ResolveFont, which may
				/// replace it. For fill filters, the cell's pattern must equal the style's pattern,
				/// and then the colors or gradient are compared depending on that pattern.
				/// </summary>
				private bool MatchesCell(int row, int col)
				{
					// The worksheet is reached through the parent filter's autofilter, so the
					// criterion has no worksheet reference of its own.
					Worksheet2 worksheet = parent.autoFilter.worksheet;
					Workbook2 workbook = worksheet.workbook;
					CellEditor cell = worksheet.GetCell(row, col);

					if (IsFontFilter())
					{
						var fontKind = FontData.FillKind.Default;
						var cellFontUnderlineStyle = UnderlineStyle.None;
						var cellForeColorData = cell.GetFont().GetColor();
						var cellForeColorRGB = cellForeColorData.ToColor(workbook, true);
						var cellFontIsUnderlined = false;
						var cellFontIsStruckthrough = false;
						worksheet.ResolveFont(row, col,
							ref fontKind,
							ref cellFontUnderlineStyle,
							ref cellForeColorRGB,
							ref cellFontIsUnderlined,
							ref cellFontIsStruckthrough);
						if (filterOperator == AutoFilterOperator.FontColor)
						{
							var dxfForeColorData = GetPattern().GetPatternColor();
							return dxfForeColorData.ToArgb(workbook, true) == cellForeColorRGB.ToArgb();
						}
						// Any font operator other than FontColor passes only an unthemed font
						// whose resolved color equals the system window-text color.
						return !cellForeColorData.IsThemed() && cellForeColorRGB == SpreadsheetGear.SystemColors.WindowText;
					}

					var format = cell.GetFormat();
					var pattern = format.GetPattern();
					var interiorColorData = format.GetColor();
					var patternColorData = format.GetPatternColor();
					// Automatic colors are replaced by the system Window and WindowText colors
					// before resolution, so the comparisons below always see concrete colors.
					var cellInteriorColorRGB = interiorColorData.IsAutomatic()
						? SpreadsheetGear.SystemColors.Window
						: interiorColorData.ToColor(workbook, false);
					var cellPatternColorRGB = patternColorData.IsAutomatic()
						? SpreadsheetGear.SystemColors.WindowText
						: patternColorData.ToColor(workbook, true);
					var cellGradient = format.GetGradient();
					var isGradientHorizontal = false;
					worksheet.ResolveInterior(row, col,
						ref pattern,
						ref cellInteriorColorRGB,
						ref cellPatternColorRGB,
						ref cellGradient,
						ref isGradientHorizontal);
					var dxfInterior = GetPattern();
					// A pattern mismatch rejects the cell whatever the operator, so a hatched cell
					// never matches a solid criterion of the same color.
					if (pattern == dxfInterior.GetPattern())
					{
						if (filterOperator == AutoFilterOperator.CellColor)
						{
							switch (pattern)
							{
								case SpreadsheetGear.Pattern.Solid:
									// A solid fill keeps its color in the style's pattern-color
									// slot, which is why it is compared with the cell's interior
									// color.
									var dxfSolidColor = dxfInterior.GetPatternColor();
									return dxfSolidColor.ToArgb(workbook, false) == cellInteriorColorRGB.ToArgb();

								case SpreadsheetGear.Pattern.LinearGradient:
								case SpreadsheetGear.Pattern.RectangularGradient:
									return dxfInterior.GetGradient().IsSameAs(cellGradient);

								// Hatched patterns must match in both colors. For example, equal
								// background but a different hatch color returns false.
								default:
									var dxfIntColor = dxfInterior.GetColor();
									if (dxfIntColor.ToArgb(workbook, false) == cellInteriorColorRGB.ToArgb())
									{
										var dxfPatColor = dxfInterior.GetPatternColor();
										return dxfPatColor.ToArgb(workbook, true) == cellPatternColorRGB.ToArgb();
									}
									return false;
							}
						}
						// For NoFill or any other non-CellColor operator, reaching here means the
						// patterns are equal, so the cell passes only when both are None.
						return pattern == SpreadsheetGear.Pattern.None;
					}
					return false;
				}

				internal override void WriteBinary(BiffWriter w)
				{
					// The first byte is 2 for a font filter and 1 for a fill filter. The fields
					// that follow are written as constants whatever the filter's state, and the
					// dxf is appended last.
					int nullibilityByte = IsFontFilter() ? 2 : 1;
					w.WriteByte(nullibilityByte);
					w.WriteByte(0);
					w.WriteByte(0);
					w.WriteByte(0);
					w.WriteShort(8);
					w.WriteByte(0);
					w.WriteUInt32(uint.MaxValue);
					w.WriteReserved(16);
					dxfStyle.Write(w);
				}

				internal override void WriteToOpenXml(XmlWriter w)
				{
					w.WriteStartElement("colorFilter");
					w.WriteAttribute("dxfId", dxfStyle.GetIndex());
					// cellColor is true for both CellColor and NoFill and false for FontColor.
					w.WriteAttribute("cellColor", filterOperator == AutoFilterOperator.CellColor || filterOperator == AutoFilterOperator.NoFill);
					w.WriteEndElement();
				}

				/// <summary>
				/// Returns the format of the interned style, which other holders of the style may
				/// share. Callers only read it, and changes go through ApplyFormat.
				/// </summary>
				private CellFormat2 GetPattern()
				{
					return dxfStyle.GetFormat();
				}

				private Workbook2 GetWorkbookRef()
				{
					return dxfStyle.GetWorkbook();
				}

				private void EnsureLoaded()
				{
					GetWorkbookRef().VerifyAccess();
				}

				/// <summary>
				/// Copy-on-write edit. The action mutates a private copy, and Intern then returns
				/// the stored style for that content. If Intern returns the old style, nothing is
				/// released or invalidated. Otherwise the old reference is released, the new one is
				/// added, and the autofilter is invalidated and marked dirty.
				/// </summary>
				private void ApplyFormat(Action<CellFormat2> action)
				{
					EnsureLoaded();
					DxfStyle.Collection styles = GetWorkbookRef().GetDxfStyles();
					DxfStyle oldDxf = dxfStyle;
					DxfStyle copy = styles.CreateCopy(oldDxf);
					action(copy.GetFormat());
					DxfStyle newDxf = styles.Intern(copy);
					if (!ReferenceEquals(newDxf, oldDxf))
					{
						oldDxf.Release();
						newDxf.AddRef();
						dxfStyle = newDxf;
						parent.autoFilter.Invalidate();
						parent.autoFilter.MarkDirty();
					}
				}

				/// <summary>
				/// The flag picks which slot is read, where false means fill color and true means
				/// pattern color. Pattern None yields ColorValue.Empty. Solid swaps the slots. For
				/// example, with Solid, GetFill(false) flips the flag to true and returns
				/// GetPatternColor.
				/// </summary>
				private ColorValue GetFill(bool pattern)
				{
					EnsureLoaded();
					CellFormat2 format = GetPattern();
					switch (format.GetPattern())
					{
						case SpreadsheetGear.Pattern.None:
							return ColorValue.Empty;
						case SpreadsheetGear.Pattern.Solid:
							pattern = !pattern;
							break;
					}
					if (!pattern)
						return format.GetColor();
					return format.GetPatternColor();
				}

				/// <summary>
				/// For None, Solid and both gradients the flag is flipped, so setting Color on a
				/// solid criterion writes the pattern-color slot that MatchesCell and GetFill read.
				/// Only hatched patterns write Color to the color slot. The operator is then
				/// recomputed.
				/// </summary>
				private void SetFill(CellFormat2 interior, ColorValue data, bool pattern)
				{
					switch (interior.GetPattern())
					{
						case SpreadsheetGear.Pattern.None:
						case SpreadsheetGear.Pattern.Solid:
						case SpreadsheetGear.Pattern.LinearGradient:
						case SpreadsheetGear.Pattern.RectangularGradient:
							pattern = !pattern;
							break;
					}
					if (pattern)
						interior.SetPatternColor(data, true);
					else
						interior.SetColor(data, true);
					UpdateFilterOperator(interior);
				}

				/// <summary>
				/// When the pattern becomes Solid, the two colors are exchanged so the existing
				/// fill color lands in the slot solid fills use. Choosing a gradient resets its
				/// gradient data.
				/// </summary>
				private void SetPattern(CellFormat2 interior, SpreadsheetGear.Pattern pattern)
				{
					interior.SetPattern(pattern, true);
					switch (pattern)
					{
						case SpreadsheetGear.Pattern.Solid:
							var t = interior.GetColor();
							interior.SetColor(interior.GetPatternColor());
							interior.SetPatternColor(t);
							break;

						case SpreadsheetGear.Pattern.LinearGradient:
						case SpreadsheetGear.Pattern.RectangularGradient:
							interior.GetGradient().Reset();
							break;
					}
					UpdateFilterOperator(interior);
				}

				/// <summary>
				/// Any interior edit sets the operator to NoFill or CellColor, even if it was
				/// FontColor. Pattern None also restores the default interior and pattern colors so
				/// equal empty styles intern to one entry.
				/// </summary>
				private void UpdateFilterOperator(CellFormat2 interior)
				{
					if (interior.GetPattern() == SpreadsheetGear.Pattern.None)
					{
						filterOperator = AutoFilterOperator.NoFill;
						interior.SetColor(ColorValue.DefaultInterior);
						interior.SetPatternColor(ColorValue.DefaultPattern);
						return;
					}
					filterOperator = AutoFilterOperator.CellColor;
				}

				SpreadsheetGear.Color IInterior.Color
				{
					get { return GetFill(false).ToColor(GetWorkbookRef(), false); }
					set { ApplyFormat(format => SetFill(format, ColorValue.FromColor(value), false)); }
				}

				bool IInterior.ColorDefined { get { return true; } }

				/// <summary>
				/// The index is validated and mapped through the workbook palette. What is stored
				/// is that palette color, not the index.
				/// </summary>
				int IInterior.ColorIndex
				{
					get { return GetFill(false).ToColorIndex(GetWorkbookRef(), false); }
					set
					{
						ApplyFormat(format =>
						{
							int index = ColorIndexValidator.ValidateInteriorIndex(value);
							SpreadsheetGear.Color color = GetWorkbookRef().GetPaletteColor(index);
							SetFill(format, ColorValue.FromColor(color), false);
						});
					}
				}

				/// <summary>
				/// A new wrapper is created on each call, and it is null unless the pattern is a
				/// gradient. The wrappers recheck the pattern on every use, so one obtained before
				/// the pattern changes later throws InvalidOperationException.
				/// </summary>
				IGradient IInterior.Gradient
				{
					get
					{
						EnsureLoaded();
						switch (GetPattern().GetPattern())
						{
							case SpreadsheetGear.Pattern.LinearGradient: return new GradientBase.LinearGradientImpl(this);
							case SpreadsheetGear.Pattern.RectangularGradient: return new GradientBase.RectangularGradientImpl(this);
							default: return null;
						}
					}
				}

				bool IInterior.GradientDefined { get { return true; } }

				SpreadsheetGear.Pattern IInterior.Pattern
				{
					get
					{
						EnsureLoaded();
						return GetPattern().GetPattern();
					}
					set { ApplyFormat(format => SetPattern(format, value)); }
				}

				bool IInterior.PatternDefined { get { return true; } }

				SpreadsheetGear.Color IInterior.PatternColor
				{
					get { return GetFill(true).ToColor(GetWorkbookRef(), true); }
					set { ApplyFormat(format => SetFill(format, ColorValue.FromColor(value), true)); }
				}

				bool IInterior.PatternColorDefined { get { return true; } }

				int IInterior.PatternColorIndex
				{
					get { return GetFill(true).ToColorIndex(GetWorkbookRef(), true); }
					set
					{
						ApplyFormat(format =>
						{
							int index = ColorIndexValidator.ValidatePatternIndex(value);
							SpreadsheetGear.Color color = GetWorkbookRef().GetPaletteColor(index);
							SetFill(format, ColorValue.FromColor(color), true);
						});
					}
				}

				/// <summary>
				/// The theme color is resolved to the theme's current RGB and stored as a plain
				/// color.
				/// </summary>
				ColorSchemeIndex IInterior.PatternThemeColor
				{
					get { return GetFill(true).GetThemeColor(); }
					set
					{
						ApplyFormat(format =>
						{
							SpreadsheetGear.Color color = GetWorkbookRef().GetTheme().GetColor(value).RGB;
							SetFill(format, ColorValue.FromColor(color), true);
						});
					}
				}

				double IInterior.PatternTintAndShade
				{
					get { return GetFill(true).GetTintAndShade(); }
					set { }
				}

				ColorSchemeIndex IInterior.ThemeColor
				{
					get { return GetFill(false).GetThemeColor(); }
					set
					{
						ApplyFormat(format =>
						{
							SpreadsheetGear.Color color = GetWorkbookRef().GetTheme().GetColor(value).RGB;
							SetFill(format, ColorValue.FromColor(color), false);
						});
					}
				}

				double IInterior.TintAndShade
				{
					get { return GetFill(false).GetTintAndShade(); }
					set { }
				}

				CellFormat2.FillEffect InteriorBase.GetFillEffect()
				{
					return GetPattern().GetGradient();
				}

				ColorValue InteriorBase.GetCachedColor()
				{
					throw new NotSupportedException();
				}

				void InteriorBase.SetCachedColor(ColorValue value)
				{
					throw new NotSupportedException();
				}

				ColorValue InteriorBase.GetCachedPatternColor()
				{
					throw new NotSupportedException();
				}

				void InteriorBase.SetCachedPatternColor(ColorValue value)
				{
					throw new NotSupportedException();
				}

				void InteriorBase.ApplyFill(InteriorRenderer.State state)
				{
					throw new NotSupportedException();
				}

				/// <summary>
				/// Keeps only the owning filter and reads the gradient afresh on every access, so
				/// it always reflects the currently interned style.
				/// </summary>
				internal abstract class GradientBase : IGradient, IColorStops
				{
					private CellColorFilter owner;

					protected abstract SpreadsheetGear.Pattern GetPatternKind();

					internal GradientBase(CellColorFilter owner)
					{
						this.owner = owner;
					}

					/// <summary>
					/// GetGradientData is called only to validate the wrapper before handing out
					/// this object as the stop collection.
					/// </summary>
					IColorStops IGradient.ColorStops
					{
						get
						{
							GetGradientData();
							return this;
						}
					}

					IColorStop IColorStops.this[int index]
					{
						get
						{
							if (index < 0 || index >= GetGradientData().GetCount())
								throw new IndexOutOfRangeException("Invalid color stop index.");
							return GetColorStop(index);
						}
					}

					int IColorStops.Count
					{
						get { return GetGradientData().GetCount(); }
					}

					/// <summary>
					/// The stop index is captured inside the ApplyFormat closure, because the stop
					/// is added to the copy and not to the old style. The returned wrapper refers
					/// to that index in the newly interned style.
					/// </summary>
					IColorStop IColorStops.Add(double position)
					{
						GetGradientData();
						int index = -1;
						owner.ApplyFormat(pattern => { index = pattern.GetGradient().AddStop(position); pattern.GetGradient().UpdateStop(index); });
						return GetColorStop(index);
					}

					void IColorStops.Clear()
					{
						GetGradientData();
						owner.ApplyFormat(pattern => pattern.GetGradient().ClearStops());
					}

					private ColorStop GetColorStop(int index)
					{
						return new ColorStop(this, index);
					}

					/// <summary>
					/// Throws when the style has no gradient or its pattern no longer matches this
					/// wrapper's kind, for example after switching the criterion from linear to
					/// rectangular.
					/// </summary>
					private CellFormat2.FillEffect GetGradientData()
					{
						owner.EnsureLoaded();
						CellFormat2 format = owner.GetPattern();
						if (format.GetGradient() == null || format.GetPattern() != GetPatternKind())
							throw new InvalidOperationException("Invalid gradient object.");
						return format.GetGradient();
					}

					/// <summary>
					/// Identifies a stop only by its index in the owner's gradient, not by holding
					/// the stop data.
					/// </summary>
					internal class ColorStop : IColorStop
					{
						private GradientBase gradient;
						private int stopIndex;

						internal ColorStop(GradientBase gradient, int stopIndex)
						{
							this.gradient = gradient;
							this.stopIndex = stopIndex;
						}

						SpreadsheetGear.Color IColorStop.Color
						{
							get { return GetStopGradient().GetStopColor(stopIndex); }
							set
							{
								// Validation runs before ApplyFormat so an invalid stop throws
								// before a style copy is made.
								GetStopGradient();
								gradient.owner.ApplyFormat(pattern => pattern.GetGradient().SetStopColor(stopIndex, ColorValue.FromColor(value)));
							}
						}

						double IColorStop.Position
						{
							get { return GetStopGradient().GetStopPosition(stopIndex); }
							set
							{
								GetStopGradient();
								CellFormat2.FillEffect.ValidatePosition(value);
								// SetStopPosition returns the stop's index after the move, and it
								// is stored back so this wrapper keeps referring to the same stop.
								gradient.owner.ApplyFormat(pattern => stopIndex = pattern.GetGradient().SetStopPosition(stopIndex, value));
							}
						}

						ColorSchemeIndex IColorStop.ThemeColor
						{
							get { return GetStopGradient().GetStopColorValue(stopIndex).GetThemeColor(); }
							set
							{
								GetStopGradient();
								gradient.owner.ApplyFormat(pattern =>
								{
									SpreadsheetGear.Color color = GetWorkbook().GetTheme().GetColor(value).RGB;
									pattern.GetGradient().SetStopColor(stopIndex, ColorValue.FromColor(color));
								});
							}
						}

						double IColorStop.TintAndShade
						{
							get { return GetStopGradient().GetStopColorValue(stopIndex).GetTintAndShade(); }
							set { }
						}

						/// <summary>
						/// After removal the gradient reference is cleared, so every later use of
						/// this wrapper throws "Invalid color stop."
						/// </summary>
						void IColorStop.Delete()
						{
							GetStopGradient();
							gradient.owner.ApplyFormat(ApplyStopIndex);
							gradient = null;
						}

						internal Workbook2 GetWorkbook()
						{
							return gradient.owner.GetWorkbookRef();
						}

						/// <summary>
						/// Checks, in order, that the stop has not been deleted, that the gradient
						/// kind still matches, and that the index is within the current count. For
						/// example, index 0 throws after Clear leaves zero stops.
						/// </summary>
						private CellFormat2.FillEffect GetStopGradient()
						{
							if (gradient == null)
								throw new InvalidOperationException("Invalid color stop.");
							var gradientData = gradient.GetGradientData();
							if (stopIndex >= gradientData.GetCount())
								throw new InvalidOperationException("Invalid color stop index.");
							return gradientData;
						}

						private void ApplyStopIndex(CellFormat2 pattern)
						{
							pattern.GetGradient().RemoveStop(stopIndex);
						}
					}

					/// <summary>
					/// Supplies LinearGradient as the kind that GetGradientData checks against.
					/// </summary>
					internal class LinearGradientImpl : GradientBase, ILinearGradient, IGradient
					{
						internal LinearGradientImpl(CellColorFilter owner) : base(owner) { }

						double ILinearGradient.Degree
						{
							get { return base.GetGradientData().GetDegree(); }
							set
							{
								// The wrapper is validated before the degree is written through
								// ApplyFormat.
								base.GetGradientData();
								owner.ApplyFormat(pattern => pattern.GetGradient().SetDegree(value));
							}
						}

						protected override SpreadsheetGear.Pattern GetPatternKind()
						{
							return SpreadsheetGear.Pattern.LinearGradient;
						}
					}

					/// <summary>
					/// Supplies RectangularGradient as the kind, and validates each rectangle edge
					/// value before writing it.
					/// </summary>
					internal class RectangularGradientImpl : GradientBase, IRectangularGradient, IGradient
					{
						internal RectangularGradientImpl(CellColorFilter owner) : base(owner) { }

						double IRectangularGradient.RectangleBottom
						{
							get { return base.GetGradientData().GetRectangleBottom(); }
							set
							{
								base.GetGradientData();
								// The value is checked before ApplyFormat, so a rejected value
								// leaves the style and reference counts untouched.
								CellFormat2.FillEffect.ValidateRectangleValue(value);
								owner.ApplyFormat(pattern => pattern.GetGradient().SetRectangleBottom(value));
							}
						}

						double IRectangularGradient.RectangleLeft
						{
							get { return base.GetGradientData().GetRectangleLeft(); }
							set
							{
								base.GetGradientData();
								CellFormat2.FillEffect.ValidateRectangleValue(value);
								owner.ApplyFormat(pattern => pattern.GetGradient().SetRectangleLeft(value));
							}
						}

						double IRectangularGradient.RectangleRight
						{
							get { return base.GetGradientData().GetRectangleRight(); }
							set
							{
								base.GetGradientData();
								CellFormat2.FillEffect.ValidateRectangleValue(value);
								owner.ApplyFormat(pattern => pattern.GetGradient().SetRectangleRight(value));
							}
						}

						double IRectangularGradient.RectangleTop
						{
							get { return base.GetGradientData().GetRectangleTop(); }
							set
							{
								base.GetGradientData();
								CellFormat2.FillEffect.ValidateRectangleValue(value);
								owner.ApplyFormat(pattern => pattern.GetGradient().SetRectangleTop(value));
							}
						}

						protected override SpreadsheetGear.Pattern GetPatternKind()
						{
							return SpreadsheetGear.Pattern.RectangularGradient;
						}
					}
				}

				/// <summary>
				/// Attribute callback for the colorFilter element. dxfId is looked up by index in
				/// the workbook's dxf style collection. cellColor true maps to CellColor and false
				/// to FontColor. Other attributes are skipped.
				/// </summary>
				private sealed class ColorFilterReader
				{
					public IXmlReader reader;
					public CellColorFilter owner;

					internal void ReadElement()
					{
						switch (reader.GetAttributeName())
						{
							case "dxfId":
								owner.dxfStyle = reader.GetContext().workbook.dxfStyles.GetAt(reader.ReadInt());
								return;
							case "cellColor":
								owner.filterOperator = reader.ReadBool() ? AutoFilterOperator.CellColor : AutoFilterOperator.FontColor;
								return;
							default:
								reader.SkipAttribute();
								return;
						}
					}
				}
			}

			internal partial class DynamicFilter : CustomFilter
			{
				/// <summary>
				/// MinValue and MaxValue hold NaN when a bound is absent.
				/// </summary>
				private DynamicFilterCriteria Criteria;
				private double MinValue;
				private double MaxValue;

				internal DynamicFilter(Filter parent) : base(parent)
				{
					MinValue = double.NaN;
					MaxValue = double.NaN;
				}

				internal DynamicFilter(Filter parent, DynamicFilterCriteria criteria) : base(parent)
				{
					Criteria = criteria;
					MinValue = double.NaN;
					MaxValue = double.NaN;
				}

				/// <summary>
				/// Only numeric results become bounds. A null or non-numeric value leaves the NaN
				/// set by the chained constructor.
				/// </summary>
				internal DynamicFilter(Filter parent, DynamicFilterCriteria criteria, Calc.IResultSink value1, Calc.IResultSink value2)
					: this(parent, criteria)
				{
					if (value1 != null && value1.IsNumber())
						MinValue = value1.GetNumber();
					if (value2 != null && value2.IsNumber())
						MaxValue = value2.GetNumber();
				}

				internal override CustomFilter Clone(Filter parent)
				{
					// The clone takes the new parent and copies the criteria and both bounds,
					// including NaN ones.
					return new DynamicFilter(parent, Criteria) { MinValue = MinValue, MaxValue = MaxValue };
				}

				/// <summary>
				/// Registers the handler's Apply as the attribute callback before ReadAttributes,
				/// so each attribute of the element is routed to Apply with this filter as owner.
				/// </summary>
				internal void Load(IXmlReader r)
				{
					DynamicFilterReader handler = new DynamicFilterReader();
					handler.Owner = this;
					handler.Reader = r;
					handler.Reader.SetAttributeHandler(new ReaderCallback(handler.Apply));
					handler.Reader.ReadAttributes();
				}

				internal override bool IsDynamic()
				{
					return true;
				}

				internal override AutoFilterOperator GetOperator()
				{
					return AutoFilterOperator.Dynamic;
				}

				/// <summary>
				/// Returns the criteria boxed as object, or its default value if the criteria were
				/// never set.
				/// </summary>
				internal override object GetCriteria()
				{
					return Criteria;
				}
			}
		}
	}
}
