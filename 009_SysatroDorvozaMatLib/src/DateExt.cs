/*
 * Date helpers: DateDiff measures the span between two dates in a chosen unit, and ToISO and
 * FromISO convert between dates and compact yyyyMMdd strings, with HHmm appended when time is
 * included.
 */
using System;

namespace Sysatro.Dorvoza.MatLib
{
    public static class DateExt
    {
        public const double DAYS_IN_YEAR = 365.0;
        public enum EDateDiffUnit { Hours, Days, Weeks, Months, Years, Day = Days, Month = Months, Year = Years };
        /// <summary>
        /// The result is positive when d2 is later than d1. A default DateTime argument is replaced
        /// by DateTime.Now, which is read separately for each side.
        /// </summary>
        public static double DateDiff(DateTime d1 = new DateTime(), DateTime d2 = new DateTime(), EDateDiffUnit unit = EDateDiffUnit.Years)
        {
            if (d1 == new DateTime()) d1 = DateTime.Now;
            if (d2 == new DateTime()) d2 = DateTime.Now;
            TimeSpan t = d2.Subtract(d1);
            switch (unit)
            {
                case EDateDiffUnit.Hours:
                    return t.TotalHours;
                case EDateDiffUnit.Days:
                    return t.TotalDays;
                case EDateDiffUnit.Weeks:
                    return t.TotalDays / 7.0;
                case EDateDiffUnit.Months:
                    // Months use a 365-day year split into twelve, so 73 days gives 73 / 365 * 12
                    // = 2.4.
                    return t.TotalDays / DAYS_IN_YEAR * 12.0;
                case EDateDiffUnit.Years:
                    return t.TotalDays / DAYS_IN_YEAR;
            }
            return 0.0;
        }

        public static string ToISO(object date, bool incTime = false)
        {
            string format = "yyyyMMdd";
            if (incTime) format += "HHmm";
            if (date is DateTime) return ((DateTime)date).ToString(format);
            // A double is read as an OLE Automation date, and any other type yields null.
            if (date is double) return DateTime.FromOADate((double)date).ToString(format);
            return null;
        }

        public static DateTime FromISO(object isoDate, bool incTime = false)
        {
            string format = "yyyyMMdd";
            if (incTime) format += "HHmm";
                        // Only the first 8 characters (12 with time) of ToString are parsed, using
                        // the invariant culture. Shorter or non-matching text throws.
                        return DateTime.ParseExact(isoDate.ToString().Substring(0, format.Length), format, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
