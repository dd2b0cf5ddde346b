/*
 * Declares a small value type holding an offset, two float channels and a ColorValue, plus
 * standalone int-backed enumerations that do not refer to each other. In the [Flags] enums, All is
 * the bitwise OR of every named bit, which gives 15 in both PatternOptions and PrintFlags.
 */
using System;
using System.ComponentModel.Design;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal struct GradientStop
{
    internal float Offset;
    internal float Red;
    internal float Green;
    internal ColorValue Color;
}

internal enum LineStyle
{
    Normal = 0,
    Page = 1,
    Layout = 2,
}

[Flags]
internal enum PatternOptions
{
    None = 0,
    Header = 1,
    Footer = 2,
    Grid = 4,
    Titles = 8,
    All = None | Header | Footer | Grid | Titles,
}

internal enum AlignMode
{
    Left = 0,
    Center = 1,
    Right = 2,
    Justify = 3,
}

internal enum ChartTypePickerLayout
{
    Black = 0,
    White = 1,
    Red = 2,
    Green = 3,
    Blue = 4,
    Yellow = 5,
    Magenta = 6,
    Cyan = 7,
    Gray = 8,
    Silver = 9,
    Maroon = 10,
    Olive = 11,
}

internal enum ParseState
{
    Up = 2,
    Down = 3,
}

[Flags]
internal enum ViewOptions
{
    None = 0,
    MatchCase = 1,
    WholeWord = 2,
    MatchCase2 = MatchCase,
}

internal enum ToggleMode
{
    Off = 0,
    On = 1,
}

internal enum ZoomLevel
{
    None = 0,
    Solid = 1,
    Gray50 = 2,
    Gray25 = 3,
    Checker = 4,
}

[Flags]
internal enum PrintFlags : int
{
    None = 0,
    Visible = 1,
    Enabled = 2,
    Locked = 4,
    Hidden = 8,
    All = ((((None | Visible) | Enabled) | Locked) | Hidden),
}

[Flags]
internal enum SaveMode
{
    None = 0,
    Bold = 1,
    Italic = 2,
    /// <summary>
    /// Underline is 3, the bits of Bold | Italic, so a test such as (mode &amp; SaveMode.Bold) != 0
    /// is true for it.
    /// </summary>
    Underline = 3,
}
