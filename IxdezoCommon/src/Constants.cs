namespace Ixdezo.Common;

/// <summary>Sections that every Ixdezo case file holds.</summary>
public static class Constants
{
    /// <summary>The case's own data: names and the values the data forms ask for.</summary>
    public static readonly Section CASE_SEC = new Section("CASE");

    /// <summary>All runs of the case, one subsection per run name.</summary>
    public static readonly RunsSection RUNS_SEC = new RunsSection("RUNS");

    /// <summary>The run form's values, inside a run.</summary>
    public static readonly Section RUN_SEC = new Section("RUN");
}

/// <summary>The kinds of typed input that Util.SetInputType checks.</summary>
public enum ControlType
{
    Currency,
    Fraction,
    Integer,
    Year,
    Date,
    Double,
    Float,
    Decimal,
    Real,
    Number,
    DecimalRange,
    IntegerRange,
    PositiveInteger
}
