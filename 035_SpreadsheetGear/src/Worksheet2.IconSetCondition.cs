/*
 * Exposes the icon set condition's formula and icon set through the public interface. Every read
 * or write first calls Recalculate so it sees current rule state, and every change ends with
 * Invalidate. The formula getter reads an AreaRef from the rule and passes two of its values back
 * to the rule to produce text. The setter hands the new text, with the rule's current tokens, back
 * to the rule. IconCriteria and IconSet both return this same object.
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
				[System.Reflection.DefaultMemberAttribute("Item")]
				internal partial class IconSetFormat : ConditionRuleBase, IIconSetCondition, IIconCriteria, SpreadsheetGear.IIconSet
				{
					private SpreadsheetGear.IIconSet iconSet;
					private ItemList<IconRef> customIcons;
					private ItemList<IconCriterion> criteria;
					private bool reverseOrder, showValue;
					internal IconSetFormat(ConditionRuleContainer rule) : base(rule)
					{
						// The value is shown beside the icon until ShowIconOnly is set to true.
						showValue = true;
					}
					string IIconSetCondition.Formula
					{
						get
						{
							Recalculate();
							AreaRef addr = Rule().ᜂ();

							return Rule().ᜀ(addr.ᜋ(), addr.ᜃ());
						}
						set
						{
							Recalculate();
							CellRange tokens = Rule().ᜁ();
							Rule().ᜀ(value, null, tokens);
							Invalidate();
						}
					}

					IIconCriteria IIconSetCondition.IconCriteria { get { return this; } }

					SpreadsheetGear.IIconSet IIconSetCondition.IconSet
					{
						get { return this; }
						set
						{
							Recalculate();
							// Custom cannot be assigned here, and null is rejected before the ID
							// is read.
							if (value == null)
							throw new ArgumentException("Icon set cannot be null.");

							SpreadsheetGear.IconSet eIconSet = value.ID;
							if (eIconSet == SpreadsheetGear.IconSet.Custom)
							throw new ArgumentException("Invalid icon set type.");

							// LoadIconSet keeps the current criteria only when the new set has the
							// same icon count, and always drops any custom icons.
							LoadIconSet(eIconSet);
							Invalidate();
						}
					}
				}
			}
		}
	}
}
