// Public API declarations that the rest of the API layer and the app parts name but that are
// absent from the commit. Each carries only the members that callers use.
namespace SpreadsheetGear
{
    using System;

    /// <summary>Something that can be printed: a range, a sheet or a workbook.</summary>
    public interface IPrintable
    {
    }

    /// <summary>A named cell style of a workbook.</summary>
    public interface IStyle
    {
        string Name { get; }

        IFont Font { get; }

        IInterior Interior { get; }
    }

    /// <summary>The page setup of a worksheet.</summary>
    public interface IPageSetup
    {
        PageOrientation Orientation { get; set; }
    }

    /// <summary>Window settings that apply to a whole workbook.</summary>
    public interface IWorkbookWindowInfo
    {
        bool DisplayHorizontalScrollBar { get; set; }

        bool DisplayVerticalScrollBar { get; set; }

        bool DisplayWorkbookTabs { get; set; }
    }

    /// <summary>A sort key of IRange.Sort.</summary>
    public class SortKey
    {
    }

    /// <summary>The system colours, as known colours resolved when read.</summary>
    public sealed class SystemColors
    {
        private SystemColors()
        {
        }

        public static readonly Color Window = Color.FromKnownColor(Color.KnownColor.Window);

        public static readonly Color WindowText = Color.FromKnownColor(Color.KnownColor.WindowText);
    }

    /// <summary>Arguments of IWorkbookSet's end-of-calculation event.</summary>
    public class EndCalculateEventArgs : EventArgs
    {
    }
}

namespace SpreadsheetGear.Themes
{
    public interface ITheme
    {
    }

    public enum ColorSchemeIndex
    {
        None = -1
    }
}

namespace SpreadsheetGear.Data
{
    [System.Flags]
    public enum GetDataFlags
    {
        None = 0
    }

    [System.Flags]
    public enum SetDataFlags
    {
        None = 0
    }
}

namespace SpreadsheetGear.CustomFunctions
{
    /// <summary>Base of a user-defined worksheet function.</summary>
    public abstract class Function
    {
    }
}

namespace SpreadsheetGear.Advanced.Cells
{
    /// <summary>Raw cell-value access of a worksheet.</summary>
    public interface IValues
    {
    }
}
