internal partial class Worksheet2
{
	internal partial class RuleComparer
	{
		internal partial class ConditionRuleContainer
		{
			internal abstract partial class ConditionRuleBase
			{
				internal partial class ColorScaleFormat
				{
					#region Class ColorScaleCriterion
					internal partial class ColorScaleCriterion
					{
						/// <summary>
						/// GetColor picks a default colour by the criterion's position. On a
						/// three-colour scale, the first, last and middle criteria each get their
						/// own value. On a two-colour scale, the last criterion gets one value and
						/// every other index gets the other.
						/// </summary>
						private ColorValue GetColor()
						{
							if (this.IsThreeColor())
							{
								if (this.IsLastCriterion())
								return ColorValue.ᜀ(99, 190, 123);

								else if (this.IsFirstCriterion())
								return ColorValue.ᜀ(248, 105, 107);

								else
								return ColorValue.ᜀ(255, 235, 132);
							}
							else
							{
								if (this.IsLastCriterion())
								return ColorValue.ᜀ(255, 239, 156);

								else
								return ColorValue.ᜀ(255, 113, 40);
							}
						}

						private bool IsThreeColor()
						{
							// The scale counts as three-colour only when colorScale.eqz is exactly
							// 3; any other count takes the two-colour branches of GetColor and
							// IsLastCriterion.
							return colorScale.eqz == 3;
						}

						private bool IsMidpoint()
						{
							return this.IsThreeColor() && criterionIndex == 1;
						}

						private bool IsFirstCriterion()
						{
							return criterionIndex == 0;
						}

						private bool IsLastCriterion()
						{
							// The last index depends on the scale kind: 2 for three-colour, 1
							// otherwise. On a two-colour scale, index 2 is therefore neither first
							// nor last.
							return criterionIndex == (this.IsThreeColor() ? 2 : 1);
						}

						private void RaiseBeforeChange()
						{
							colorScale.Recalculate();
						}

						private void RaiseAfterChange()
						{
							colorScale.Invalidate();
						}
					}
					#endregion Class ColorScaleCriterion

					/// <summary>
					/// Index counts the cfvo elements turned into criteria, up to Limit. ColorIndex
					/// trails Index, so each color element lands on a criterion that already
					/// exists.
					/// </summary>
					private sealed class ColorScaleReader
					{
						public IXmlReader Reader;
						public int Index;
						public int Limit;
						public int ColorIndex;
						public ColorScaleFormat Owner;

						internal void ReadScale()
						{
							Reader.byl();
							Reader.ᜑ();
						}

						internal void ReadCriterion()
						{
							string name;
							name = Reader.bym();
							switch (name)
							{
								case "cfvo":
								{
									// A cfvo past Limit is not built and falls through to the
									// Reader.ᜑ() call after the switch, the same as an
									// unrecognised element name.
									if (Index < this.Limit)
									{
										ColorScaleCriterion criterion;
										criterion = new ColorScaleCriterion(this.Owner, Index, true);
										this.Owner.era.ᜀ(criterion);
										criterion.__nd1f2cb680a51d3612e08c2e9(Reader);
										Index++;
										return;
									}
									break;
								}
								case "color":
								{
									// A color is applied only while ColorIndex is below Index. For
									// example, after two cfvo elements Index is 2, colours 0 and 1
									// are applied, and a third color falls through to Reader.ᜑ().
									if (this.ColorIndex < Index)
									{
										this.Owner.era.ᜇ(this.ColorIndex++).ᜀ(Reader);
										return;
									}
									break;
								}
							}
							Reader.ᜑ();
						}
					}
				}
			}
		}
	}
}
