/*
 * Exposes a fixed table of icon sets through the IIconSets, IIconSet and IIcon interfaces.
 * IconSetCatalog owns the static table, whose rows are sets and whose entries are icons, and it
 * hands out IconSetView objects keyed by a row number. Each view reads its row from the catalog on
 * demand and hands out IconRef objects, which hold a view plus a position in that row. Every
 * lookup goes back to the same static row arrays through catalog, row and position, so the icons
 * are never copied. ToName and FromName translate between IconSet values and their short text
 * names.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SpreadsheetGear;

#pragma warning disable 414

/// <summary>
/// Light handle to one icon, named by its set and its position in that set; the Icon value itself
/// is only looked up when GetIcon is called.
/// </summary>
internal class IconRef : IIcon
{
    #region Implementation

    /// <summary>
    /// Position within the set's row, counted from 0; GetIconAt builds references without checking
    /// it against the row length.
    /// </summary>
    private int index;
    private IconSetView iconSet;

    int IIcon.Index
    {
        get { return this.GetIndex(); }
    }
    internal Icon GetIcon()
    {
        // Goes through the view to the shared row, so an index past the row's end shows up here as
        // the array's IndexOutOfRangeException.
        return iconSet.GetIcon(this.GetIndex());
    }
    internal IconSet GetIconSet()
    {
        return iconSet.GetIconSetType();
    }
    internal int GetIndex()
    {
        return index;
    }
    /// <summary>
    /// Two references match when set type and position agree, even if they were built from
    /// different view objects; a null other fails on its GetIndex call.
    /// </summary>
    internal bool IsSameAs(IconRef other)
    {
        return this.GetIndex() == other.GetIndex() && this.GetIconSet() == other.GetIconSet();
    }
    /// <summary>
    /// Built from the same two values IsSameAs compares, so references that IsSameAs treats as
    /// equal give equal hash codes.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCombiner.Combine((int)this.GetIconSet(), this.GetIndex());
    }

    internal IconRef(IconSetView iconSet, int index)
    {
        this.iconSet = iconSet;
        this.index = index;
    }

    #endregion

    #region Nested class member implementations

    /// <summary>
    /// View of one row of the catalog's table; setId is both the row number and, when cast, the
    /// IconSet value reported as ID.
    /// </summary>
    internal class IconSetView : IIconSet
    {
        #region Implementation

        private int setId;
        private IconSetCatalog catalog;

        SpreadsheetGear.IIcon IIconSet.this[int index]
        {
            get
            {
                // Valid positions run from 0 to Count - 1; for example, ThreeFlags has three
                // icons, so 0, 1 and 2 are accepted and 3 throws.
                if (index < 0 || index >= this.GetCount())
                {
                    throw new System.IndexOutOfRangeException("Invalid icon index.");
                }
                // Each read builds a new IconRef, so two reads of the same position give distinct
                // objects that IsSameAs still treats as the same.
                return new IconRef(this, index);
            }
        }
        int IIconSet.Count
        {
            get { return this.GetCount(); }
        }
        SpreadsheetGear.IconSet IIconSet.ID
        {
            get { return this.GetIconSetType(); }
        }
        internal int GetCount()
        {
            // The count is the row length: 3, 4 or 5 for the named sets, and 1 for row 0.
            return this.GetIcons().Length;
        }
        internal IconSet GetIconSetType()
        {
            return (IconSet)this.GetSetId();
        }
        internal int GetSetId()
        {
            return setId;
        }
        internal Icon GetIcon(int index)
        {
            return this.GetIcons()[index];
        }
        internal Icon[] GetIcons()
        {
            // Fetched from the catalog on every call rather than stored, so the view holds only
            // the catalog and the row number.
            return catalog.GetIconRow(this.GetSetId());
        }

        /// <summary>
        /// Values without a case here, such as Custom, give null rather than a name.
        /// </summary>
        internal static string ToName(IconSet iconSet)
        {
            switch (iconSet)
            {
                case IconSet.ThreeArrows:
                    return "3Arrows";    //No I18N
                case IconSet.ThreeArrowsGray:
                    return "3ArrowsGray";    //No I18N
                case IconSet.ThreeFlags:
                    return "3Flags";    //No I18N
                case IconSet.ThreeTrafficLights1:
                    return "3TrafficLights1";    //No I18N
                case IconSet.ThreeTrafficLights2:
                    return "3TrafficLights2";    //No I18N
                case IconSet.ThreeSigns:
                    return "3Signs";    //No I18N
                case IconSet.ThreeSymbols:
                    return "3Symbols";    //No I18N
                case IconSet.ThreeSymbols2:
                    return "3Symbols2";    //No I18N
                case IconSet.FourArrows:
                    return "4Arrows";    //No I18N
                case IconSet.FourArrowsGray:
                    return "4ArrowsGray";    //No I18N
                case IconSet.FourRedToBlack:
                    return "4RedToBlack";    //No I18N
                case IconSet.FourCRV:
                    // FourCRV and FiveCRV map to the names 4Rating and 5Rating, not to a spelling
                    // of the enum member.
                    return "4Rating";    //No I18N
                case IconSet.FourTrafficLights:
                    return "4TrafficLights";    //No I18N
                case IconSet.FiveArrows:
                    return "5Arrows";    //No I18N
                case IconSet.FiveArrowsGray:
                    return "5ArrowsGray";    //No I18N
                case IconSet.FiveCRV:
                    return "5Rating";    //No I18N
                case IconSet.FiveQuarters:
                    return "5Quarters";    //No I18N
                case IconSet.ThreeStars:
                    return "3Stars";    //No I18N
                case IconSet.ThreeTriangles:
                    return "3Triangles";    //No I18N
                case IconSet.FiveBoxes:
                    return "5Boxes";    //No I18N
                default:
                    return null;
            }
        }
        /// <summary>
        /// Inverse of ToName; matching is exact and case-sensitive, and any other string, null
        /// included, yields Custom.
        /// </summary>
        internal static IconSet FromName(string name)
        {
            switch (name)
            {
                case "3Arrows":
                    return IconSet.ThreeArrows;    //No I18N
                case "3ArrowsGray":
                    return IconSet.ThreeArrowsGray;    //No I18N
                case "3Flags":
                    return IconSet.ThreeFlags;    //No I18N
                case "3TrafficLights1":
                    return IconSet.ThreeTrafficLights1;    //No I18N
                case "3TrafficLights2":
                    return IconSet.ThreeTrafficLights2;    //No I18N
                case "3Signs":
                    return IconSet.ThreeSigns;    //No I18N
                case "3Symbols":
                    return IconSet.ThreeSymbols;    //No I18N
                case "3Symbols2":
                    return IconSet.ThreeSymbols2;    //No I18N
                case "4Arrows":
                    return IconSet.FourArrows;    //No I18N
                case "4ArrowsGray":
                    return IconSet.FourArrowsGray;    //No I18N
                case "4RedToBlack":
                    return IconSet.FourRedToBlack;    //No I18N
                case "4Rating":
                    return IconSet.FourCRV;    //No I18N
                case "4TrafficLights":
                    return IconSet.FourTrafficLights;    //No I18N
                case "5Arrows":
                    return IconSet.FiveArrows;    //No I18N
                case "5ArrowsGray":
                    return IconSet.FiveArrowsGray;    //No I18N
                case "5Rating":
                    return IconSet.FiveCRV;    //No I18N
                case "5Quarters":
                    return IconSet.FiveQuarters;    //No I18N
                case "3Stars":
                    return IconSet.ThreeStars;    //No I18N
                case "3Triangles":
                    return IconSet.ThreeTriangles;    //No I18N
                case "5Boxes":
                    return IconSet.FiveBoxes;    //No I18N
                default:
                    return IconSet.Custom;
            }
        }

        internal IconSetView(IconSetCatalog catalog, int setId)
        {
            this.catalog = catalog;
            this.setId = setId;
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Owns the static icon table and is the entry point for building views and references into
        /// it.
        /// </summary>
        internal class IconSetCatalog : IIconSets
        {
            #region Implementation

            SpreadsheetGear.IIconSet IIconSets.this[SpreadsheetGear.IconSet iconSet]
            {
                get
                {
                    // Custom has no row in the table, so it is refused; any other value is cast
                    // and used unchecked as the row number.
                    if (iconSet == SpreadsheetGear.IconSet.Custom)
                    {
                        throw new ArgumentException("Invalid icon set type.");
                    }
                    return new IconSetView(this, (int)iconSet);
                }
            }
            int IIconSets.Count
            {
                // Row 0 holds only NoCellIcon and is not counted as a set: the table's 21 rows
                // give a Count of 20.
                get { return IconTable.Length - 1; }
            }

            internal Icon[] GetIconRow(int setId)
            {
                // Returns the shared row array itself, not a copy, so every view of the same row
                // sees the same array.
                return IconTable[setId];
            }
            internal IconRef FindIcon(Icon icon)
            {
                // Scans rows in table order and positions left to right, row 0 included, so a
                // match on NoCellIcon gives row 0, position 0.
                for (int setIndex = 0; setIndex < IconTable.Length; setIndex++)
                {
                    Icon[] icons = IconTable[setIndex];
                    for (int iconIndex = 0; iconIndex < icons.Length; iconIndex++)
                    {
                        // Several icons appear in more than one row, and the first hit wins;
                        // GreenCircle, for example, is found at position 2 of ThreeTrafficLights1
                        // (row 4), never in ThreeSigns or FourTrafficLights.
                        if (icons[iconIndex] == icon) { return new IconRef(new IconSetView(this, setIndex), iconIndex); }
                    }
                }
                // Null means the icon is in no row of the table.
                return null;
            }
            internal IconRef GetIconAt(IconSet iconSet, int index)
            {
                // Neither the set nor the index is checked here; a bad index only fails later when
                // GetIcon reads the row.
                return new IconRef(new IconSetView(this, (int)iconSet), index);
            }

            #endregion

            #region Icon Specifications

            /// <summary>
            /// The row for a set is found by casting its IconSet value to int, so this order has to
            /// follow those values. Within each row, icons are listed in the set's fixed order,
            /// from position 0 to the last.
            /// </summary>
            private static readonly Icon[][] IconTable = new Icon[][]
            {
                // NoIcon
                new Icon[]{ Icon.NoCellIcon },

                // ThreeArrows
                new Icon[]{ Icon.RedDownArrow, Icon.YellowSideArrow, Icon.GreenUpArrow },

                // ThreeArrowsGray
                new Icon[]{ Icon.GrayDownArrow, Icon.GraySideArrow, Icon.GrayUpArrow },

                // ThreeFlags
                new Icon[]{ Icon.RedFlag, Icon.YellowFlag, Icon.GreenFlag },

                // ThreeTrafficLights1
                new Icon[]{ Icon.RedCircleWithBorder, Icon.YellowCircle, Icon.GreenCircle },

                // ThreeTrafficLights2
                new Icon[]{ Icon.RedTrafficLight, Icon.YellowTrafficLight, Icon.GreenTrafficLight },

                // ThreeSigns
                new Icon[]{ Icon.RedDiamond, Icon.YellowTriangle, Icon.GreenCircle },

                // ThreeSymbols
                new Icon[]{ Icon.RedCrossSymbol, Icon.YellowExclamationSymbol, Icon.GreenCheckSymbol },

                // ThreeSymbols2
                new Icon[]{ Icon.RedCross, Icon.YellowExclamation, Icon.GreenCheck },

                // FourArrows
                new Icon[]{ Icon.RedDownArrow, Icon.YellowDownInclineArrow, Icon.YellowUpInclineArrow, Icon.GreenUpArrow },

                // FourArrowsGray
                new Icon[]{ Icon.GrayDownArrow, Icon.GrayDownInclineArrow, Icon.GrayUpInclineArrow, Icon.GrayUpArrow },

                // FourRedToBlack
                new Icon[]{ Icon.BlackCircle, Icon.GrayCircle, Icon.PinkCircle, Icon.RedCircle },

                // FourCRV
                new Icon[]{ Icon.OneBar, Icon.TwoBars, Icon.ThreeBars, Icon.FourBars },

                // FourTrafficLights
                new Icon[]{ Icon.BlackCircleWithBorder, Icon.RedCircleWithBorder, Icon.YellowCircle, Icon.GreenCircle },

                // FiveArrows
                new Icon[]{ Icon.RedDownArrow, Icon.YellowDownInclineArrow, Icon.YellowSideArrow, Icon.YellowUpInclineArrow, Icon.GreenUpArrow },

                // FiveArrowsGray
                new Icon[]{ Icon.GrayDownArrow, Icon.GrayDownInclineArrow, Icon.GraySideArrow, Icon.GrayUpInclineArrow, Icon.GrayUpArrow },

                // FiveCRV
                new Icon[]{ Icon.ZeroBars, Icon.OneBar, Icon.TwoBars, Icon.ThreeBars, Icon.FourBars },

                // FiveQuarters
                new Icon[]{ Icon.WhiteCircleAllWhiteQuarters, Icon.CircleWithThreeWhiteQuarters, Icon.CircleWithTwoWhiteQuarters, Icon.CircleWithOneWhiteQuarter, Icon.BlackCircle },

                // ThreeStars
                new Icon[]{ Icon.SilverStar, Icon.HalfGoldStar, Icon.GoldStar },    

                // ThreeTriangles
                new Icon[]{ Icon.RedDownTriangle, Icon.YellowDash, Icon.GreenUpTriangle },    

                // FiveBoxes
                new Icon[]{ Icon.ZeroFilledBoxes, Icon.OneFilledBox, Icon.TwoFilledBoxes, Icon.ThreeFilledBoxes, Icon.FourFilledBoxes }
            };

            #endregion
        }

        #endregion
    }

    #endregion
}
