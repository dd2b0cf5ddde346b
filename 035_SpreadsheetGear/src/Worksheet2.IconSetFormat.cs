/*
 * Implements the icon set conditional format rule and the above-or-below-average rule. An icon set
 * rule holds a built-in icon set, an optional custom icon list that overrides it, one criterion
 * per icon, and the reverse and show-value flags. Criteria are built lazily by EnsureCriteria,
 * which also falls back to the default traffic-light set. Public members call Recalculate first
 * and Invalidate only on a real change. Evaluate picks a criterion per cell, and ApplyToFormat
 * then copies that criterion's icon into the cell format. Small callback classes carry the state
 * for reading the base and extended XML forms, and two writers emit those forms back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SpreadsheetGear;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
    internal partial class RuleComparer : IComparer<Worksheet2.RuleComparer.ConditionRuleContainer>
    {
        internal partial class ConditionRuleContainer
        {
            internal abstract partial class ConditionRuleBase
            {
                internal partial class IconSetFormat : Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase, SpreadsheetGear.IIconSetCondition, SpreadsheetGear.IIconCriteria, SpreadsheetGear.IIconSet
                {
                    bool SpreadsheetGear.IIconSetCondition.ReverseOrder
                    {
                        get
                        {
                            // Returns the stored flag only. GetIcon reads the same flag to map
                            // criterion indexes onto icons in reverse.
                            return this.GetReverseOrder();
                        }

                        set
                        {
                            // Refreshes the rule before reading its state, so the check and the
                            // comparison below see current values.
                            Recalculate();
                            if (this.IsCustom())
                            {
                                // Custom icon lists are stored in final order; a reversed flag
                                // would have no icon order to flip.
                                throw new InvalidOperationException("Reverse order not valid when using custom icons.");
                            }

                            // Invalidates only on an actual change, so setting the same value does
                            // not trigger a redraw.
                            if (this.GetReverseOrder() != value)
                            {
                                // The criteria and their thresholds stay in place. Only the icon
                                // each one resolves to through GetIcon changes, so the display
                                // flips at once.
                                this.SetReverseOrder(value);
                                Invalidate();
                            }
                        }
                    }

                    bool SpreadsheetGear.IIconSetCondition.ShowIconOnly
                    {
                        get
                        {
                            // ApplyToFormat reads showValue to decide whether the cell text stays
                            // visible beside the icon.
                            return this.GetShowIconOnly();
                        }

                        set
                        {
                            Recalculate();
                            if (this.GetShowIconOnly() != value)
                            {
                                // Setting true stores showValue false. WriteRule and WriteBody
                                // then emit it as an explicit showValue attribute.
                                this.SetShowIconOnly(value);
                                Invalidate();
                            }
                        }
                    }

                    SpreadsheetGear.IIconCriterion SpreadsheetGear.IIconCriteria.this[int index]
                    {
                        get
                        {
                            Recalculate();
                            // Counted from the current criteria, which are created lazily to match
                            // the icon set size.
                            if (index < 0 || index >= this.GetCount())
                            {
                                throw new IndexOutOfRangeException("Invalid criterion index.");
                            }

                            // The same IconCriterion instance is returned on each call until the
                            // criteria list is dropped by a change of icon count.
                            return this.GetCriterion(index);
                        }
                    }

                    int SpreadsheetGear.IIconCriteria.Count
                    {
                        get
                        {
                            Recalculate();
                            // GetCount builds the criteria if they are missing, so a fresh rule
                            // reports the icon count of its current set rather than zero.
                            return this.GetCount();
                        }
                    }

                    SpreadsheetGear.IIcon SpreadsheetGear.IIconSet.this[int index]
                    {
                        get
                        {
                            Recalculate();
                            if (index < 0 || index >= this.GetCount())
                            {
                                throw new IndexOutOfRangeException("Invalid icon index.");
                            }

                            // Each criterion also serves as the icon at its index, so the same
                            // object is returned for both interfaces.
                            return this.GetCriterion(index);
                        }
                    }

                    int SpreadsheetGear.IIconSet.Count
                    {
                        get
                        {
                            Recalculate();
                            // Counts the criteria, not iconSet.Count. SetIconSetSource is what
                            // keeps the two in step when a built-in set is chosen.
                            return this.GetCount();
                        }
                    }

                    SpreadsheetGear.IconSet SpreadsheetGear.IIconSet.ID
                    {
                        get
                        {
                            Recalculate();
                            if (!this.IsCustom())
                            {
                                // GetIconSetId also ensures criteria exist, so reading the ID of a
                                // new rule settles it on the default set.
                                return this.GetIconSetId();
                            }

                            // A custom list may mix icons from several sets, so no single built-in
                            // ID describes it.
                            return IconSet.Custom;
                        }
                    }

                    [SpecialName]
                    internal bool IsCustom()
                    {
                        // A rule is custom exactly while it holds its own icon list.
                        // ResetToCustomIcons creates that list, and SetIconSetSource clears it.
                        return customIcons != null;
                    }

                    [SpecialName]
                    override internal Worksheet2.RuleComparer.ConditionRuleContainer.IconSetCategory RuleKind()
                    {
                        // Custom sets and these three built-in sets are sorted into a different
                        // category from all other icon sets.
                        if (this.IsCustom())
                        {
                            // A custom rule lands in End whichever built-in set is still stored
                            // underneath it.
                            return Worksheet2.RuleComparer.ConditionRuleContainer.IconSetCategory.End;
                        }

                        // GetIconSetId may build default criteria and mark the group dirty as a
                        // side effect of this check.
                        switch (this.GetIconSetId())
                        {
                            case IconSet.ThreeStars:
                            case IconSet.ThreeTriangles:
                            case IconSet.FiveBoxes:
                                return Worksheet2.RuleComparer.ConditionRuleContainer.IconSetCategory.End;

                            default:
                                // Every other built-in set, including the default traffic lights,
                                // is placed in Middle.
                                return Worksheet2.RuleComparer.ConditionRuleContainer.IconSetCategory.Middle;
                        }
                    }

                    [SpecialName]
                    override internal bool IsApplicable()
                    {
                        // The rule applies if at least one criterion has a resolved value.
                        for (int a = 0; a < this.GetCount(); a++)
                        {
                            // GetCount in the loop condition builds missing criteria before the
                            // first Get, so the criteria field is set here. With no criteria at
                            // all the method returns false.
                            if (criteria.Get(a).IsValueResolved())
                            {
                                return true;
                            }
                        }

                        return false;
                    }

                    [SpecialName]
                    internal bool GetReverseOrder()
                    {
                        return reverseOrder;
                    }

                    [SpecialName]
                    internal void SetReverseOrder(bool value)
                    {
                        // Stores the flag without the custom check or Invalidate. The public
                        // setter adds both, while CopyFrom and the XML readers write the field
                        // directly.
                        reverseOrder = value;
                    }

                    [SpecialName]
                    internal bool GetShowIconOnly()
                    {
                        // Stored inverted as showValue, which is the form written to the file.
                        return !showValue;
                    }

                    [SpecialName]
                    internal void SetShowIconOnly(bool value)
                    {
                        // Only flips the stored field. Refreshing and invalidating are left to the
                        // public ShowIconOnly setter.
                        showValue = !value;
                    }

                    override internal void CopyFrom(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase other)
                    {
                        // Assumes the source is an IconSetFormat; any other rule type makes this a
                        // null reference.
                        IconSetFormat a = other as IconSetFormat;
                        // Loading the set first may drop the current criteria when the icon count
                        // changes; they are rebuilt from the source below.
                        this.LoadIconSet(a.GetIconSetId());
                        // The flags are unaffected by LoadIconSet, so copying them after it keeps
                        // the source's values.
                        reverseOrder = a.reverseOrder;
                        showValue = a.showValue;
                        // customIcons must be assigned after LoadIconSet, because SetIconSetSource
                        // always nulls it.
                        ItemList<IconRef> b = a.customIcons;
                        if (b != null)
                        {
                            int d = b.Count();
                            // The new list is sized to the source's count and filled in order, so
                            // position i here holds the same icon as position i in the source.
                            customIcons = new ItemList<IconRef>(d);
                            for (int e = 0; e < d; e++)
                            {
                                // Icon references are shared with the source rather than
                                // duplicated.
                                customIcons.Add(a.customIcons.Get(e));
                            }
                        }
                        else
                        {
                            // A built-in source gives a built-in copy.
                            customIcons = null;
                        }

                        // The criteria list is rebuilt from the source's list, replacing whatever
                        // LoadIconSet kept or dropped.
                        ItemList<IconCriterion> source = a.criteria;
                        int count = source.Count();
                        criteria = new ItemList<IconCriterion>(count);
                        for (int i = 0; i < count; i++)
                        {
                            // New criteria are bound to this rule so that their icons and
                            // thresholds resolve against it, not the source.
                            IconCriterion criterion = new IconCriterion(this, i);
                            // IconCriterion.CopyFrom copies the index and the base value, so type
                            // and threshold match the source criterion at the same position.
                            criterion.CopyFrom(source.Get(i));
                            criteria.Add(criterion);
                        }
                    }

                    override internal bool EqualsRule(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase other)
                    {
                        IconSetFormat a = other as IconSetFormat;
                        // Custom and built-in rules never compare equal, even with the same icons.
                        if (reverseOrder == a.reverseOrder && showValue == a.showValue && this.IsCustom() == a.IsCustom() && this.GetIconSetId() == a.GetIconSetId())
                        {
                            // Criteria are compared pairwise by position. Different counts make
                            // the rules unequal without looking further.
                            int b = criteria.Count();
                            int d = a.criteria.Count();
                            if (b == d)
                            {
                                for (int e = 0; e < b; e++)
                                {
                                    // EqualsCriterion checks both the index and the base value, so
                                    // two criteria with the same threshold at different positions
                                    // differ.
                                    if (!criteria.Get(e).EqualsCriterion(a.criteria.Get(e)))
                                    {
                                        return false;
                                    }
                                }

                                // Custom icons are compared only when both rules are custom, which
                                // the first test already requires. IsSameAs decides whether two
                                // icon references match.
                                if (this.IsCustom())
                                {
                                    // Both lists have the criteria count here, since custom lists
                                    // are built with one icon per criterion.
                                    b = customIcons.Count();
                                    d = a.customIcons.Count();
                                    for (int f = 0; f < b; f++)
                                    {
                                        if (!customIcons.Get(f).IsSameAs(a.customIcons.Get(f)))
                                        {
                                            return false;
                                        }
                                    }
                                }

                                return true;
                            }
                        }

                        return false;
                    }

                    override public int GetHashCode()
                    {
                        // Distinct small primes keep rules that differ only in one flag from
                        // hashing alike.
                        int a = HashCombiner.Combine((int)this.GetIconSetId(), this.GetCount(), this.IsCustom() ? 3 : 2, reverseOrder ? 7 : 5, showValue ? 13 : 11);
                        // GetCount builds criteria if they are missing, so criteria.Get is not
                        // reached on a null list.
                        for (int b = 0; b < this.GetCount(); b++)
                        {
                            a = HashCombiner.Combine(a, criteria.Get(b).GetHashCode());
                        }

                        if (this.IsCustom())
                        {
                            for (int c = 0; c < customIcons.Count(); c++)
                            {
                                a = HashCombiner.Combine(a, customIcons.Get(c).GetHashCode());
                            }
                        }

                        return a;
                    }

                    override internal bool Evaluate(Worksheet2.RuleComparer.CellContext context)
                    {
                        // The same row and column are used to read the cell value, each
                        // criterion's threshold and the range statistics.
                        int a = context.GetRow();
                        int b = context.GetColumn();
                        IconCriterion d = null;
                        // e stays 0 unless TryGetValue fills it. When the read fails, d stays
                        // null, no icon is set and false is returned.
                        double e = 0d;
                        if (this.TryGetValue(a, b, ref e))
                        {
                            bool f = false;
                            bool g = false;
                            // Cached percent and percentile positions of the current value. f and
                            // g record whether each one has been computed for this cell.
                            double percent = 0d;
                            double j = 0d;
                            // Walks criteria from the highest index down to 1 and stops at the
                            // first whose threshold the value meets; criterion 0 is never tested
                            // and serves as the fallback below. With one criterion the loop body
                            // never runs.
                            for (int k = this.GetCount(); (k = k - 1) > 0;)
                            {
                                // Example with the default thresholds 0, 33 and 67 percent and an
                                // inclusive comparison: a value at 75 percent stops at criterion
                                // 2, one at 50 stops at criterion 1, and one at 10 passes neither
                                // and falls back to criterion 0.
                                IconCriterion m = criteria.Get(k);
                                double threshold;
                                if (!m.TryGetThresholdAt(a, b, out threshold))
                                {
                                    // A threshold that cannot be resolved for this cell makes the
                                    // whole rule not apply to it, rather than skipping to a lower
                                    // criterion.
                                    return false;
                                }

                                double o;
                                // ValueType2 decides what the cell value is measured as before it
                                // is compared with the threshold.
                                switch (m.ValueType2())
                                {
                                    case ConditionValueTypes.Percent:
                                        // The percent and percentile positions depend only on the
                                        // cell value, so each is computed at most once per cell
                                        // and reused by every criterion of that type.
                                        if (!f)
                                        {
                                            double lower = base.LowerBound();
                                            double upper = base.UpperBound();
                                            // Position of the value within the range as 0..100.
                                            // Example: lower 10, upper 30, value 25 gives
                                            // (25-10)/(30-10)*100 = 75. When all values are equal
                                            // the range is zero, so 0 is used to avoid dividing by
                                            // zero.
                                            percent = lower != upper ? (e - lower) / (upper - lower) * 100d : 0d;
                                            f = true;
                                        }

                                        o = percent;
                                        break;

                                    case ConditionValueTypes.Percentile:
                                        if (!g)
                                        {
                                            // The index is found with ArrayCopy.FindIndex and then
                                            // scanned forward over equal neighbours, which relies
                                            // on equal values sitting together in the list.
                                            ItemList<double> n = base.GetValues(true);
                                            int p = n.Count();
                                            // A single value, or none, has no spread to rank
                                            // within, so its percentile is 0; this also keeps p-1
                                            // from being zero.
                                            if (p > 1)
                                            {
                                                // Moves to the last of any run of equal values, so
                                                // ties get the highest percentile. Example: sorted
                                                // values 1, 2, 2, 5 and value 2 give position 2, and
                                                // 2*100/3 is about 66.7.
                                                int position = ArrayCopy.FindIndex(n, e);
                                                while (position + 1 < p && n.Get(position + 1) == e)
                                                {
                                                    position++;
                                                }

                                                // With p values, the first position maps to 0 and
                                                // the last, p-1, maps to 100. Example: five values
                                                // with the cell at position 3 give 3*100/4 = 75.
                                                j = position * 100d / (p - 1);
                                            }
                                            else
                                            {
                                                j = 0d;
                                            }

                                            g = true;
                                        }

                                        o = j;
                                        break;

                                    default:
                                        // Number, Formula and any other type compare the raw cell
                                        // value directly with the threshold.
                                        o = e;
                                        break;
                                }

                                // The criterion's flag picks between an inclusive and a strict
                                // comparison with its threshold.
                                if (m.IsEnabled() ? o >= threshold : o > threshold)
                                {
                                    // The first match from the top wins, so higher criteria take
                                    // precedence over lower ones whose thresholds are also met.
                                    d = m;
                                    break;
                                }
                            }

                            // Nothing at or above any higher threshold, so the cell gets the first
                            // criterion's icon.
                            if (d == null)
                            {
                                d = criteria.Get(0);
                            }
                        }

                        if (d != null)
                        {
                            // GetIconValue resolves through the owner's GetIcon, so reverse order
                            // and custom icons take effect here, not in the loop above.
                            context.icon = d.GetIconValue();
                        }

                        // False only when the cell value could not be read; then no icon is stored
                        // on the context.
                        return d != null;
                    }

                    internal void ApplyToFormat(Worksheet2.RuleComparer.CellContext context, ref CellIconInfo info, ref bool showText)
                    {
                        // Takes the icon that Evaluate stored on the same context, so Evaluate
                        // must run for this cell first.
                        info.icon = context.icon;
                        // Values are shown only if both the incoming flag and this rule allow it,
                        // so a rule can hide a value but never force it back on.
                        showText = showText & showValue;
                    }

                    override internal void Detach()
                    {
                        // Releases criteria before the base detach so they stop referencing the
                        // rule while it is still attached.
                        this.ClearCriteria();
                        base.Detach();
                    }

                    private void ClearCriteria()
                    {
                        // Releases each criterion but leaves the list object in place.
                        // SetIconSetSource nulls it afterwards when the set size changes.
                        if (criteria != null)
                        {
                            for (int a = criteria.Count(), b = 0; b < a; b++)
                            {
                                criteria.Get(b).Release();
                            }
                        }
                    }

                    private void LoadIconSet(IconSet iconSetId)
                    {
                        // Looks up the built-in set by ID in the owning workbook's IconSets and
                        // hands it to SetIconSetSource, so the count check there applies.
                        this.SetIconSetSource(this.GetWorkbookStyles().IconSets[iconSetId]);
                    }

                    private void SetIconSetSource(SpreadsheetGear.IIconSet newSet)
                    {
                        // Criteria are kept only when the new set has the same icon count;
                        // otherwise they are dropped and recreated on next use with default
                        // thresholds.
                        if (iconSet != null && iconSet.Count != newSet.Count)
                        {
                            this.ClearCriteria();
                            criteria = null;
                        }

                        // When no set was held before, the count check is skipped and any existing
                        // criteria are kept.
                        iconSet = newSet;
                        // Choosing a built-in set always discards custom icons.
                        customIcons = null;
                    }

                    internal void ReadCriteria(IXmlReader reader)
                    {
                        // Reads the base iconSet element: attributes first, then one cfvo child
                        // per criterion. Unknown attributes, a custom flag, cfIcon children or a
                        // wrong cfvo count mark the reader invalid.
                        IconSetAttributeReader a = new IconSetAttributeReader();
                        a.owner = this;
                        a.reader = reader;
                        // The callback writes the set name and both flags straight into this
                        // rule's fields, without Invalidate.
                        a.reader.ReadAttributes(new ReaderCallback(a.OnAttribute));
                        // Attributes may have changed the icon set, so criteria are created after
                        // them to match its count.
                        this.EnsureCriteria();
                        // The callback compares cfvoIndex with this count, so it can reject a cfvo
                        // beyond the last criterion while reading.
                        a.cfvoCount = criteria.Count();
                        a.cfvoIndex = 0;
                        a.reader.ReadChildElements(new ReaderCallback(a.OnChildElement));
                        // The file must give exactly one cfvo per icon; fewer or more marks the
                        // input invalid.
                        if (a.cfvoIndex != a.cfvoCount)
                        {
                            a.reader.MarkInvalid();
                        }
                    }

                    internal void ReadIconSetXml(IXmlReader reader)
                    {
                        // Reads the extended iconSet element. Unlike ReadCriteria, it accepts a
                        // custom attribute and cfIcon children that replace single icons.
                        IconSetXmlReader a = new IconSetXmlReader();
                        a.owner = this;
                        a.reader = reader;
                        // custom starts false, so an element without the attribute stays a
                        // built-in set unless cfIcon children turn it custom.
                        a.custom = false;
                        a.reader.ReadAttributes(new ReaderCallback(a.OnAttribute));
                        this.EnsureCriteria();
                        // Custom icons are seeded from the loaded set, so cfIcon elements below
                        // only replace the entries they name.
                        if (a.custom)
                        {
                            this.ResetToCustomIcons();
                        }

                        a.cfvoCount = criteria.Count();
                        a.cfvoIndex = 0;
                        // iconIndex counts cfIcon children separately from cfvo, and each cfIcon
                        // fills the next custom slot.
                        a.iconIndex = 0;
                        a.reader.ReadChildElements(new string[]{XmlNames.IconSetChild}, new ReaderCallback(a.OnChildElement));
                        if (a.cfvoIndex != a.cfvoCount)
                        {
                            a.reader.MarkInvalid();
                        }

                        // A custom set needs one cfIcon per criterion; a built-in set must have
                        // none.
                        if (this.IsCustom() ? !(a.iconIndex == a.cfvoCount) : a.iconIndex > 0)
                        {
                            a.reader.MarkInvalid();
                        }
                    }

                    private void ReadIconSetName(IXmlReader reader)
                    {
                        // Assigns the field directly, leaving existing criteria in place;
                        // EnsureCriteria later builds them if they are missing.
                        IconSet number = IconRef.IconSetView.FromName(reader.ReadString());
                        // Unlike LoadIconSet, this neither releases criteria of a different count
                        // nor clears custom icons.
                        iconSet = this.GetWorkbookStyles().IconSets[number];
                    }

                    override internal void WriteRule(XmlWriter writer)
                    {
                        // Ensures criteria exist so that a rule never written to before still
                        // produces one cfvo per icon.
                        this.EnsureCriteria();
                        // Writes the base-format element. Custom icon choices are never written
                        // here; only WriteBody carries them.
                        writer.WriteStartElement("iconSet");
                        this.WriteIconSetAttribute(writer);
                        // Only non-default values are written; showValue true and reverse false
                        // are the defaults and are left out.
                        if (!showValue)
                        {
                            writer.WriteAttribute("showValue", showValue);
                        }

                        if (reverseOrder)
                        {
                            writer.WriteAttribute("reverse", reverseOrder);
                        }

                        // One cfvo per criterion in index order, matching the exact count that
                        // ReadCriteria expects.
                        for (int a = criteria.Count(), b = 0; b < a; b++)
                        {
                            criteria.Get(b).WriteCfvo(writer);
                        }

                        writer.WriteEndElement();
                    }

                    override internal void WriteBody(XmlWriter writer)
                    {
                        this.EnsureCriteria();
                        // Writes the extended x14 element, which carries the custom flag and the
                        // cfIcon list in addition to the base attributes.
                        writer.WriteStartElement("x14", "iconSet");
                        this.WriteIconSetAttribute(writer);
                        if (!showValue)
                        {
                            writer.WriteAttribute("showValue", showValue);
                        }

                        // The extended form writes custom or reverse but never both, matching the
                        // setter that forbids reverse on custom sets.
                        if (this.IsCustom())
                        {
                            writer.WriteAttribute("custom", this.IsCustom());
                        }
                        else if (reverseOrder)
                        {
                            writer.WriteAttribute("reverse", reverseOrder);
                        }

                        int a = criteria.Count();
                        for (int b = 0; b < a; b++)
                        {
                            criteria.Get(b).WriteExtCfvo(writer);
                        }

                        if (this.IsCustom())
                        {
                            // Loops over the criteria count. Custom lists hold one icon per
                            // criterion, as ResetToCustomIcons builds them from GetCount.
                            for (int c = 0; c < a; c++)
                            {
                                IconRef entry = customIcons.Get(c);
                                writer.WriteStartElement("x14", "cfIcon");
                                string setName;
                                Icon icon = entry.GetIcon();
                                // An empty icon slot is written with the special set name NoIcons,
                                // which the reader maps back to NoCellIcon.
                                if (icon == Icon.NoCellIcon)
                                {
                                    setName = "NoIcons";
                                }
                                else
                                {
                                    setName = IconRef.IconSetView.ToName(entry.GetIconSet());
                                }

                                writer.WriteAttribute("iconSet", setName);
                                // iconId is the icon's index within its set as GetIndex reports
                                // it. CustomIconReader reads it back and SetIconFromSet uses it to
                                // index that set.
                                writer.WriteAttribute("iconId", entry.GetIndex());
                                writer.WriteEndElement();
                            }
                        }

                        writer.WriteEndElement();
                    }

                    private void WriteIconSetAttribute(XmlWriter writer)
                    {
                        // The default set is implied when the attribute is absent, which matches
                        // the fallback in EnsureCriteria.
                        if (this.GetIconSetId() != IconSet.ThreeTrafficLights1)
                        {
                            // ToName gives the text that ReadIconSetName later passes to FromName,
                            // so the name round-trips.
                            string nd = IconRef.IconSetView.ToName(this.GetIconSetId());
                            writer.WriteAttribute("iconSet", nd);
                        }
                    }

                    [SpecialName]
                    private int GetCount()
                    {
                        this.EnsureCriteria();
                        // Every read of count, criterion or ID goes through EnsureCriteria, so
                        // these helpers never see a null list or set.
                        return criteria.Count();
                    }

                    [SpecialName]
                    private IconCriterion GetCriterion(int index)
                    {
                        this.EnsureCriteria();
                        return criteria.Get(index);
                    }

                    [SpecialName]
                    private IconSet GetIconSetId()
                    {
                        this.EnsureCriteria();
                        // Reports the underlying built-in set even while custom icons are in use.
                        // The public ID property substitutes Custom.
                        return iconSet.ID;
                    }

                    [SpecialName]
                    private Workbook2 GetWorkbookStyles()
                    {
                        // Returns the workbook that owns the rule, whose IconSets and IconCache
                        // supply every icon this rule uses.
                        return Rule().OwnerWorkbook();
                    }

                    /// <summary>
                    /// Lazily picks the default icon set and creates one criterion per icon.
                    /// Creating them marks the group dirty since it changes the stored rule.
                    /// </summary>
                    private void EnsureCriteria()
                    {
                        if (iconSet == null)
                        {
                            iconSet = this.GetWorkbookStyles().IconSets[IconSet.ThreeTrafficLights1];
                        }

                        if (criteria == null)
                        {
                            // One criterion per icon of the current set, each given its index so
                            // that its default threshold and icon can be derived from it.
                            int a = iconSet.Count;
                            criteria = new ItemList<IconCriterion>(a);
                            for (int b = 0; b < a; b++)
                            {
                                criteria.Add(new IconCriterion(this, b));
                            }

                            // This also runs when reached from a read such as Count, ID or
                            // Evaluate.
                            Rule().Group().MarkDirty();
                        }
                    }

                    private IconRef GetIcon(int index)
                    {
                        // Custom icons are indexed directly, without reversal, since
                        // ResetToCustomIcons already stored them in shown order.
                        if (customIcons != null)
                        {
                            return customIcons.Get(index);
                        }

                        if (reverseOrder)
                        {
                            // Reversal maps index i to count-1-i. Example: with 3 icons, criterion
                            // 0 shows icon 2.
                            index = iconSet.Count - index - 1;
                        }

                        // Indexes the built-in set with the possibly reversed index. The entry is
                        // cast to IconRef with as.
                        return iconSet[index] as IconRef;
                    }

                    /// <summary>
                    /// Runs on every custom icon edit. When a custom list already exists it keeps
                    /// that list and only clears the reverse flag.
                    /// </summary>
                    private void ResetToCustomIcons()
                    {
                        // Custom icons are stored already in final order, so the reverse flag is
                        // cleared after they are copied.
                        if (customIcons == null)
                        {
                            // GetCount may build default criteria first, so the new list always
                            // has one icon per criterion.
                            int a = this.GetCount();
                            ItemList<IconRef> icons = new ItemList<IconRef>(a);
                            for (int b = 0; b < a; b++)
                            {
                                // Copies the icons as currently shown, so a reversed layout is
                                // carried into the custom list.
                                icons.Add(this.GetIcon(b));
                            }

                            customIcons = icons;
                        }

                        reverseOrder = false;
                    }

                    private void SetCustomIcon(int index, Icon icon)
                    {
                        this.ResetToCustomIcons();
                        // Looks up the icon's IconRef in the workbook's IconCache and stores it in
                        // this criterion's slot, leaving the other slots as they were.
                        customIcons.Set(index, this.GetWorkbookStyles().IconCache().GetIcon(icon));
                    }

                    private void SetIconFromSet(int index, IconSet iconSetId, int iconIndex, bool noIcon)
                    {
                        this.ResetToCustomIcons();
                        if (noIcon)
                        {
                            // noIcon wins over the set and index; in that case the reader leaves
                            // those at their defaults.
                            this.SetCustomIcon(index, Icon.NoCellIcon);
                        }
                        else
                        {
                            // Takes the icon at iconIndex from the named built-in set, so a custom
                            // list can mix icons from several sets.
                            customIcons.Set(index, this.GetWorkbookStyles().IconSets[iconSetId][iconIndex] as IconRef);
                        }
                    }

                    /// <summary>
                    /// Each criterion acts both as a threshold, through ConditionValue, and as the
                    /// icon shown at its index, which it resolves through its owner.
                    /// </summary>
                    internal class IconCriterion : Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.ConditionValue, SpreadsheetGear.IIconCriterion, SpreadsheetGear.IIcon
                    {
                        private Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.IconSetFormat owner;
                        private int index;
                        internal IconCriterion(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase.IconSetFormat format, int criterionIndex)
                        {
                            owner = format;
                            index = criterionIndex;
                            // New criteria default to percent, with thresholds spread evenly over
                            // the icons.
                            this.SetValueType(ResolveValueType());
                            // The stored threshold starts at the value Value2 computes for the
                            // Percent type at this index.
                            base.SetThreshold(this.Value2());
                        }

                        SpreadsheetGear.Icon SpreadsheetGear.IIconCriterion.Icon
                        {
                            get
                            {
                                this.EnsureLoaded();
                                return this.GetIconValue();
                            }

                            set
                            {
                                this.EnsureLoaded();
                                // Assigning a different icon turns the whole rule custom through
                                // SetCustomIcon, which first copies all current icons. Assigning
                                // the same icon changes nothing.
                                if (this.GetIconValue() != value)
                                {
                                    owner.SetCustomIcon(index, value);
                                    this.NotifyChanged();
                                }
                            }
                        }

                        int SpreadsheetGear.IIconCriterion.Index
                        {
                            get
                            {
                                // The criterion position doubles as the icon position, so
                                // IIconCriterion.Index and IIcon.Index always report the same
                                // number.
                                return index;
                            }
                        }

                        SpreadsheetGear.FormatConditionOperator SpreadsheetGear.IIconCriterion.Operator
                        {
                            get
                            {
                                return this.GetOperator();
                            }

                            set
                            {
                                this.SetOperator(value);
                            }
                        }

                        SpreadsheetGear.ConditionValueTypes SpreadsheetGear.IIconCriterion.Type
                        {
                            get
                            {
                                return GetConditionType();
                            }

                            set
                            {
                                // Criterion 0 has no threshold of its own; it is the fallback for
                                // values below all others, so its type and value are fixed.
                                if (index > 0)
                                {
                                    // The same index rule guards Type and Value, so criterion 0
                                    // keeps the type and threshold set in its constructor.
                                    this.SetConditionType(value);
                                }
                                else
                                {
                                    throw new InvalidOperationException("Value cannot be set on first criterion.");
                                }
                            }
                        }

                        object SpreadsheetGear.IIconCriterion.Value
                        {
                            get
                            {
                                return GetConditionValue();
                            }

                            set
                            {
                                if (index > 0)
                                {
                                    base.SetConditionValue(value);
                                }
                                else
                                {
                                    throw new InvalidOperationException("Value cannot be set on first criterion.");
                                }
                            }
                        }

                        int SpreadsheetGear.IIcon.Index
                        {
                            get
                            {
                                return index;
                            }
                        }

                        [SpecialName]
                        internal Icon GetIconValue()
                        {
                            // The icon follows the owner's current state, so changing reverse
                            // order or custom icons changes this result without touching the
                            // criterion.
                            return this.GetIconEntry().GetIcon();
                        }

                        private IconRef GetIconEntry()
                        {
                            return owner.GetIcon(index);
                        }

                        internal void CopyFrom(IconCriterion other)
                        {
                            // In the rule's CopyFrom, the new criterion is already built at the
                            // same position, so this keeps the index unchanged there.
                            index = other.index;
                            base.CopyFrom(other);
                        }

                        internal bool EqualsCriterion(IconCriterion other)
                        {
                            return index == other.index && base.EqualsValue(other);
                        }

                        override public int GetHashCode()
                        {
                            // Mixes the index into the base hash, matching EqualsCriterion, which
                            // compares both.
                            return HashCombiner.Combine(base.GetHashCode(), index);
                        }

                        override internal void ReadCriterionValue(IXmlReader reader)
                        {
                            if (index > 0)
                            {
                                base.ReadCriterionValue(reader);
                            }
                            else
                            {
                                // The first cfvo is consumed but ignored, matching the rule that
                                // criterion 0 holds no value.
                                reader.SkipElement();
                            }
                        }

                        override internal void ReadCriterionFromXml(IXmlReader reader)
                        {
                            if (index > 0)
                            {
                                base.ReadCriterionFromXml(reader);
                            }
                            else
                            {
                                // The extended-format first cfvo is skipped in the same way, so
                                // criterion 0 keeps its defaults.
                                reader.SkipElement();
                            }
                        }

                        [SpecialName]
                        override protected Worksheet2.RuleComparer.ConditionRuleContainer Rule()
                        {
                            // Criteria use the owning format's rule container as their own.
                            return owner.Rule();
                        }

                        [SpecialName]
                        override protected double Value2()
                        {
                            switch (this.ValueType2())
                            {
                                case ConditionValueTypes.Percent:
                                case ConditionValueTypes.Percentile:
                                    // Even split by position. Example: 3 icons give 0, 33 and 67;
                                    // 4 icons give 0, 25, 50 and 75.
                                    return global::System.Math.Round(index * (100d / owner.iconSet.Count));

                                case ConditionValueTypes.Number:
                                    // A Number threshold defaults to 0 at every index.
                                    return 0d;
                            }

                            // Formula and other types keep whatever threshold is already stored.
                            return this.Threshold();
                        }

                        [SpecialName]
                        override protected ConditionValueTypes ResolveValueType()
                        {
                            // Every new criterion starts as Percent, which the constructor passes
                            // to SetValueType.
                            return ConditionValueTypes.Percent;
                        }

                        override protected bool IsValueTypeValid(ConditionValueTypes type)
                        {
                            switch (type)
                            {
                                case ConditionValueTypes.Number:
                                case ConditionValueTypes.Percent:
                                case ConditionValueTypes.Formula:
                                case ConditionValueTypes.Percentile:
                                    return true;

                                // Lowest and highest are not accepted as icon thresholds.
                                case ConditionValueTypes.LowestValue:
                                case ConditionValueTypes.HighestValue:
                                    return false;

                                default:
                                    return false;
                            }
                        }

                        private void EnsureLoaded()
                        {
                            // Criterion changes refresh through the owner, so the whole rule is
                            // recalculated before an icon is read or compared.
                            owner.Recalculate();
                        }

                        private void NotifyChanged()
                        {
                            // Invalidates the whole owning rule, since a changed icon can alter
                            // every cell it covers.
                            owner.Invalidate();
                        }
                    }

                    private sealed class IconSetAttributeReader
                    {
                        /// <summary>
                        /// Holds the state for one ReadCriteria call, so the argument-free
                        /// callbacks can reach the reader, the owning rule and the running cfvo
                        /// count.
                        /// </summary>
                        public IXmlReader reader;
                        public int cfvoIndex;
                        public int cfvoCount;
                        public IconSetFormat owner;
                        internal void OnAttribute()
                        {
                            switch (reader.AttributeName())
                            {
                                case "iconSet":
                                    this.owner.ReadIconSetName(reader);
                                    return;
                                case "showValue":
                                    // Writes the owner's field directly, so nothing is invalidated
                                    // while reading.
                                    this.owner.showValue = reader.ReadBoolean();
                                    return;
                                case "reverse":
                                    this.owner.reverseOrder = reader.ReadBoolean();
                                    return;
                                case "custom":
                                    // The custom flag has no meaning in the base format, so it
                                    // falls through and marks the input invalid.
                                    break;
                                case "percent":
                                    // percent is accepted and ignored.
                                    return;
                            }
                            reader.MarkInvalid();
                        }

                        internal void OnChildElement()
                        {
                            switch (reader.ElementName())
                            {
                                case "cfvo":
                                    // Each cfvo fills the next criterion. Once cfvoIndex reaches
                                    // the count, a further cfvo breaks out to MarkInvalid.
                                    if (cfvoIndex < this.cfvoCount)
                                    {
                                        ItemList<IconCriterion> d = this.owner.criteria;
                                        int b = cfvoIndex;
                                        cfvoIndex = b + 1;
                                        d.Get(b).ReadCriterionValue(reader);
                                        return;
                                    }
                                    break;

                                // Custom icons belong only to the extended format, so cfIcon is
                                // invalid here.
                                case "cfIcon":
                                default:
                                    reader.MarkInvalid();
                                    return;
                            }
                            reader.MarkInvalid();
                        }
                    }

                    private sealed class IconSetXmlReader
                    {
                        /// <summary>
                        /// Per-call state for ReadIconSetXml. It adds the custom flag from
                        /// attributes and iconIndex for cfIcon children.
                        /// </summary>
                        public IXmlReader reader;
                        public bool custom;
                        public int cfvoIndex;
                        public int cfvoCount;
                        public int iconIndex;
                        public IconSetFormat owner;
                        internal void OnAttribute()
                        {
                            switch (reader.AttributeName())
                            {
                                case "iconSet":
                                    this.owner.ReadIconSetName(reader);
                                    return;
                                case "showValue":
                                    this.owner.showValue = reader.ReadBoolean();
                                    return;
                                case "reverse":
                                    this.owner.reverseOrder = reader.ReadBoolean();
                                    return;
                                case "custom":
                                    // Only recorded here. ReadIconSetXml acts on it after all
                                    // attributes are read and criteria exist.
                                    custom = reader.ReadBoolean();
                                    return;
                                case "percent":
                                    // percent is accepted and ignored, without MarkInvalid.
                                    break;
                                default:
                                    reader.MarkInvalid();
                                    break;
                            }
                        }

                        internal void OnChildElement()
                        {
                            string a = reader.ElementName();
                            int b;
                            switch (a)
                            {
                                case "cfvo":
                                    if (this.cfvoIndex < this.cfvoCount)
                                    {
                                        ItemList<IconCriterion> e = this.owner.criteria;
                                        b = this.cfvoIndex;
                                        this.cfvoIndex = b + 1;
                                        e.Get(b).ReadCriterionFromXml(reader);
                                        return;
                                    }
                                    break;

                                case "cfIcon":
                                    // More cfIcon elements than criteria are invalid.
                                    if (this.iconIndex >= this.cfvoCount)
                                    {
                                        // Leaves the switch to reach MarkInvalid below without
                                        // reading the element's attributes.
                                        break;
                                    }

                                    CustomIconReader c = new CustomIconReader();
                                    c.parent = this;
                                    // Defaults stand in for attributes the element leaves out.
                                    c.iconSet = IconSet.ThreeTrafficLights1;
                                    c.iconId = 0;
                                    c.noIcons = false;
                                    reader.ReadAttributes(new ReaderCallback(c.OnAttribute));
                                    IconSetFormat g = this.owner;
                                    b = this.iconIndex;
                                    this.iconIndex = b + 1;
                                    // SetIconFromSet turns the rule custom even if the custom
                                    // attribute was absent, and ReadIconSetXml then checks the
                                    // cfIcon count as for a custom set.
                                    g.SetIconFromSet(b, c.iconSet, c.iconId, c.noIcons);
                                    return;

                                default:
                                    reader.MarkInvalid();
                                    return;
                            }
                            reader.MarkInvalid();
                        }
                    }

                    private sealed class CustomIconReader
                    {
                        /// <summary>
                        /// Collects one cfIcon element's attributes. The defaults set by
                        /// IconSetXmlReader stand for any that are left out.
                        /// </summary>
                        public bool noIcons;
                        public IconSet iconSet;
                        public int iconId;
                        public IconSetXmlReader parent;
                        internal void OnAttribute()
                        {
                            string a = this.parent.reader.AttributeName();
                            string name;
                            switch (a)
                            {
                                case "iconSet":
                                    name = this.parent.reader.ReadString();
                                    // NoIcons names no real set, so it is flagged here instead of
                                    // being looked up by name.
                                    if (name == "NoIcons")
                                    {
                                        noIcons = true;
                                        return;
                                    }
                                    // Any other set name leaves the switch and is resolved with
                                    // FromName below.
                                    break;

                                case "iconId":
                                    // Any integer is stored here. SetIconFromSet later uses it as
                                    // an index into the chosen set.
                                    this.iconId = this.parent.reader.ReadInt32();
                                    return;

                                default:
                                    this.parent.reader.MarkInvalid();
                                    return;
                            }
                            // Only reached from the iconSet case with a name other than NoIcons.
                            this.iconSet = IconRef.IconSetView.FromName(name);
                        }
                    }
                }

                /// <summary>
                /// Matches cells above or below the range's mean, optionally offset by standard
                /// deviations. Its three fields are mapped to and from the six AboveBelow values by
                /// GetAboveBelow and SetAboveBelow.
                /// </summary>
                internal class AboveAverageRule : Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase, SpreadsheetGear.IAboveAverage
                {
                    private bool isAbove;
                    private bool includesEqual;
                    /// <summary>
                    /// 0 means no deviation is used. The public setter allows 1 to 3.
                    /// </summary>
                    private int stdDevCount;
                    internal AboveAverageRule(ConditionRuleContainer rule) : base(rule)
                    {
                        // Starts as above average, strictly greater, with no standard deviation.
                        this.SetAboveBelow(SpreadsheetGear.AboveBelow.AboveAverage);
                    }

                    SpreadsheetGear.AboveBelow SpreadsheetGear.IAboveAverage.AboveBelow
                    {
                        get
                        {
                            return this.GetAboveBelow();
                        }

                        set
                        {
                            Recalculate();
                            if (this.GetAboveBelow() != value)
                            {
                                this.SetAboveBelow(value);
                                Invalidate();
                            }
                        }
                    }

                    int SpreadsheetGear.IAboveAverage.NumStdDev
                    {
                        get
                        {
                            if (!this.HasStdDev())
                            {
                                // Reports 1 when no deviation is in use, the value a deviation
                                // rule starts with.
                                return 1;
                            }

                            return this.GetStdDevCount();
                        }

                        set
                        {
                            Recalculate();
                            if (!this.HasStdDev())
                            {
                                // A deviation count applies only to AboveStdDev or BelowStdDev, so
                                // AboveBelow must be switched to one of those first.
                                throw new InvalidOperationException("Invalid AboveBelow type.");
                            }

                            // Only 1 to 3 standard deviations are accepted.
                            if (value < 1 || value > 3)
                            {
                                throw new ArgumentException("Value must be between 1 and 3.");
                            }

                            if (this.GetStdDevCount() != value)
                            {
                                // Changing the count keeps the direction and the equal flag, and
                                // moves the cutoff by whole deviations.
                                this.SetStdDevCount(value);
                                Invalidate();
                            }
                        }
                    }

                    [SpecialName]
                    internal SpreadsheetGear.AboveBelow GetAboveBelow()
                    {
                        if (isAbove)
                        {
                            // A deviation count takes precedence over includesEqual, which
                            // SetAboveBelow sets true for both deviation kinds.
                            if (this.HasStdDev())
                            {
                                return SpreadsheetGear.AboveBelow.AboveStdDev;
                            }

                            if (includesEqual)
                            {
                                return SpreadsheetGear.AboveBelow.EqualAboveAverage;
                            }

                            return SpreadsheetGear.AboveBelow.AboveAverage;
                        }

                        // The same precedence applies below the mean: deviation first, then the
                        // equal flag.
                        if (this.HasStdDev())
                        {
                            return SpreadsheetGear.AboveBelow.BelowStdDev;
                        }

                        if (includesEqual)
                        {
                            return SpreadsheetGear.AboveBelow.EqualBelowAverage;
                        }

                        return SpreadsheetGear.AboveBelow.BelowAverage;
                    }

                    [SpecialName]
                    internal void SetAboveBelow(SpreadsheetGear.AboveBelow value)
                    {
                        // Resets every flag first, so each case only sets what differs from plain
                        // above average.
                        isAbove = true;
                        includesEqual = false;
                        stdDevCount = 0;
                        switch (value)
                        {
                            // Unlisted values, AboveAverage among them, keep the reset state:
                            // above, strict, with no deviation.
                            default:
                                return;
                            case SpreadsheetGear.AboveBelow.BelowAverage:
                                isAbove = false;
                                return;
                            case SpreadsheetGear.AboveBelow.EqualAboveAverage:
                                includesEqual = true;
                                return;
                            case SpreadsheetGear.AboveBelow.EqualBelowAverage:
                                isAbove = false;
                                includesEqual = true;
                                return;
                            case SpreadsheetGear.AboveBelow.AboveStdDev:
                                // Deviation rules always include the boundary value.
                                includesEqual = true;
                                // A deviation kind starts at one deviation. NumStdDev can change
                                // it to 2 or 3 afterwards.
                                stdDevCount = 1;
                                return;
                            case SpreadsheetGear.AboveBelow.BelowStdDev:
                                isAbove = false;
                                includesEqual = true;
                                stdDevCount = 1;
                                return;
                        }
                    }

                    [SpecialName]
                    internal bool IsAbove()
                    {
                        return isAbove;
                    }

                    [SpecialName]
                    internal void SetIsAbove(bool value)
                    {
                        isAbove = value;
                    }

                    [SpecialName]
                    internal bool IncludesEqual()
                    {
                        return includesEqual;
                    }

                    [SpecialName]
                    internal void SetIncludesEqual(bool value)
                    {
                        includesEqual = value;
                    }

                    [SpecialName]
                    internal bool HasStdDev()
                    {
                        return this.GetStdDevCount() > 0;
                    }

                    [SpecialName]
                    internal int GetStdDevCount()
                    {
                        return stdDevCount;
                    }

                    [SpecialName]
                    internal void SetStdDevCount(int value)
                    {
                        // Stores any count. Range checks exist only in the public NumStdDev
                        // setter.
                        stdDevCount = value;
                    }

                    [SpecialName]
                    override internal bool IsApplicable()
                    {
                        // Always applicable; whether a cell matches is decided in Evaluate.
                        return true;
                    }

                    override internal void CopyFrom(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase other)
                    {
                        AboveAverageRule a = other as AboveAverageRule;
                        isAbove = a.isAbove;
                        includesEqual = a.includesEqual;
                        // Copies all three fields, so the copy reports the same AboveBelow kind
                        // and deviation count.
                        stdDevCount = a.stdDevCount;
                    }

                    override internal bool EqualsRule(Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase other)
                    {
                        AboveAverageRule a = other as AboveAverageRule;
                        return isAbove == a.isAbove && includesEqual == a.includesEqual && stdDevCount == a.stdDevCount;
                    }

                    override public int GetHashCode()
                    {
                        // Hashes the same three fields that EqualsRule compares, so equal rules
                        // hash alike.
                        return HashCombiner.Combine(isAbove ? 3 : 2, includesEqual ? 7 : 5, stdDevCount);
                    }

                    override internal void BuildFormula(Worksheet2.CellRange range, ref SparseMap formula)
                    {
                        // The address is taken from the sheet's cellAddresses at the range's Row
                        // and Column, and the whole formula compares that cell.
                        string cellAddress = ownerRule.OwnerSheet().cellAddresses.GetAddress(range.Row, range.Column);
                        string rangeAddress;
                        string comparison;
                        int factor;
                        if (this.HasStdDev())
                        {
                            // Built once and used for both AVERAGE and STDEVP, so both aggregate
                            // over the same range.
                            rangeAddress = range.GetAddress(true, true, ReferenceStyle.A1, false, null);
                            comparison = isAbove ? ">=" : "<=";
                            factor = isAbove ? stdDevCount : -stdDevCount;
                            // Builds a test like (A1-AVERAGE(r))>=STDEVP(r)*(2); below-deviation
                            // rules use <= with a negative factor, so 2 becomes *(-2).
                            formula.Append("=(" + cellAddress + "-AVERAGE(" + rangeAddress + "))" + comparison + "STDEVP(" + rangeAddress + ")*(" + factor + ")");
                            return;
                        }

                        string op = isAbove ? ">" : "<";
                        // Example: above and inclusive gives =A1>=AVERAGE( …, while below and
                        // strict gives =A1<AVERAGE( ….
                        formula.Append("=" + cellAddress + op);
                        if (includesEqual)
                        {
                            formula.Append("=");
                        }

                        formula.Append("AVERAGE( ");
                        // Each area of a multi-area range becomes its own AVERAGE argument,
                        // separated by commas.
                        int areaCount = range.AreaCount;
                        for (int i = 0; i < areaCount; i++)
                        {
                            if (i > 0)
                            {
                                formula.Append(", ");
                            }

                            string area = range.GetArea(i).GetAddress(true, true, ReferenceStyle.A1, false, null);
                            // Each area is wrapped so error and blank cells become empty text,
                            // which AVERAGE ignores, keeping them out of the mean.
                            formula.Append("IF(ISERROR(" + area + "), \"\", IF(ISBLANK(" + area + "), \"\", " + area + "))");
                        }

                        // Closes the AVERAGE call opened above after the last area argument.
                        formula.Append(")");
                    }

                    override internal void WriteRule(XmlWriter writer)
                    {
                        // Only non-defaults are written. When a deviation is set the equal flag is
                        // implied, so equalAverage is left out.
                        if (!isAbove)
                        {
                            // aboveAverage is written only when it is false.
                            writer.WriteAttribute("aboveAverage", false);
                        }

                        if (this.HasStdDev())
                        {
                            // The count is written as the stdDev attribute. Readers treat its
                            // presence as a deviation rule.
                            writer.WriteAttribute("stdDev", stdDevCount);
                        }
                        else if (includesEqual)
                        {
                            writer.WriteAttribute("equalAverage", true);
                        }
                    }

                    override internal bool Evaluate(Worksheet2.RuleComparer.CellContext context)
                    {
                        double value = 0d;
                        if (this.TryGetValue(context.GetRow(), context.GetColumn(), ref value))
                        {
                            // The range statistics supply the count, mean and sum of squares used
                            // below.
                            RangeStatistics a = base.ValueCache();
                            double b = a.Count();
                            // An empty range has no mean, so no cell matches.
                            if (b < 1d)
                            {
                                return false;
                            }

                            double num = a.Mean();
                            double c;
                            if (this.HasStdDev())
                            {
                                // The factor is negative for below rules, so the cutoff moves
                                // below the mean.
                                int num2 = isAbove ? stdDevCount : -stdDevCount;
                                // Population deviation, dividing by the count n and not n-1, to
                                // match STDEVP in the built formula. Example: mean 10, deviation 2
                                // and two deviations above give a cutoff of 14.
                                c = num + Math.Sqrt(a.SumOfSquares() / b) * num2;
                            }
                            else
                            {
                                // Without a deviation the cutoff is the mean itself.
                                c = num;
                            }

                            // Example with mean 10: above-or-equal matches 10 but not 9.9, while
                            // strict above excludes 10 as well.
                            if (isAbove)
                            {
                                if (!includesEqual)
                                {
                                    return value > c;
                                }

                                return value >= c;
                            }

                            if (!includesEqual)
                            {
                                return value < c;
                            }

                            return value <= c;
                        }

                        // A cell whose value cannot be read never matches.
                        return false;
                    }
                }

                internal partial class Top10Rule : Worksheet2.RuleComparer.ConditionRuleContainer.ConditionRuleBase, SpreadsheetGear.ITop10
                {
                    /// <summary>
                    /// Declares the percent mode, rank and top-or-bottom choice that the ITop10
                    /// members of this partial class work on.
                    /// </summary>
                    private bool isPercent;
                    private int rank;
                    private SpreadsheetGear.TopBottom topBottom;
                }
            }
        }
    }
}
