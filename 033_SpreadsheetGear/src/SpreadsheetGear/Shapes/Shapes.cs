// Public API of namespace SpreadsheetGear.Shapes, absent from the commit: only the members that
// the API layer and the app parts use.
namespace SpreadsheetGear.Shapes
{
    using System.Collections;

    /// <summary>The shapes (charts, text boxes, form controls, comments) of a worksheet.</summary>
    public interface IShapes : IEnumerable
    {
        IShape this[string name] { get; }

        int Count { get; }
    }

    public interface IShape
    {
        string Name { get; set; }

        SpreadsheetGear.Charts.IChart Chart { get; }

        bool HasChart { get; }

        ITextFrame TextFrame { get; }

        IRange TopLeftCell { get; }

        bool Visible { get; set; }

        double Width { get; set; }

        double Height { get; set; }
    }

    /// <summary>A selection of shapes.</summary>
    public interface IShapeRange : IEnumerable
    {
        int Count { get; }

        IShape this[int index] { get; }
    }

    public interface ITextFrame
    {
        ICharacters Characters { get; }
    }

    public interface IColorFormat
    {
        Color RGB { get; set; }
    }

    public interface IFillFormat
    {
        IColorFormat ForeColor { get; }

        double Transparency { get; set; }
    }

    public interface ILineFormat
    {
        IColorFormat ForeColor { get; }

        LineDashStyle DashStyle { get; set; }

        double Weight { get; set; }

        double Transparency { get; set; }

        bool Visible { get; set; }
    }

    public enum LineDashStyle
    {
        Solid = 1,
        SquareDot = 2,
        RoundDot = 3,
        Dash = 4,
        DashDot = 5,
        DashDotDot = 6,
        LongDash = 7,
        LongDashDot = 8,
        LongDashDotDot = 9,
        SystemDash = 10,
        SystemDot = 11,
        SystemDashDot = 12
    }
}
