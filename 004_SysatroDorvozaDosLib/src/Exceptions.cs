using System;

namespace Sysatro.Dorvoza.DosLib
{
    /// <summary>A regimen simulation ran longer than Regimen.TimeOut milliseconds.</summary>
    public class TimeOutException : Exception
    {
        public TimeOutException() : base("The regimen calculation took too long.") { }
    }

    /// <summary>The minimum and maximum targets are equal, so no window is left to dose into.</summary>
    public class TargetException : Exception
    {
        public TargetException() : base("The minimum and maximum targets must differ.") { }
    }
}
