using System;
using System.Globalization;

namespace Valvabex.Portal.WebApp.Utils
{
    /// <summary>
    /// Dates of query strings. A missing start or end leaves that side of the range open; an end
    /// date takes in the whole of its day.
    /// </summary>
    public static class QueryParamHelper
    {
        public static DateTime ConvertStartDate(string date)
        {
            return string.IsNullOrWhiteSpace(date) ? DateTime.MinValue : DateTime.Parse(date, CultureInfo.InvariantCulture).Date;
        }

        public static DateTime ConvertEndDate(string date)
        {
            return string.IsNullOrWhiteSpace(date) ? DateTime.MaxValue : DateTime.Parse(date, CultureInfo.InvariantCulture).Date.AddDays(1).AddTicks(-1);
        }

        /// <summary>
        /// A kit lot barcode writes its expiration date as yyMMdd or yyyyMMdd; other dates are read
        /// as written. Empty gives no date.
        /// </summary>
        public static DateTime? ConvertLotBarcodeDate(string date)
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                return null;
            }
            if (DateTime.TryParseExact(date.Trim(), new[] { "yyMMdd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }
            return DateTime.Parse(date, CultureInfo.InvariantCulture);
        }
    }
}
