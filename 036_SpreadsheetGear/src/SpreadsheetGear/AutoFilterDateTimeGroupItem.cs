namespace SpreadsheetGear
{
    using System;

    /// <summary>
    ///   Stores information about grouping <see cref="DateTime" /> AutoFilter items.
    /// </summary>
    public class AutoFilterDateTimeGroupItem
    {
        /// <summary>
        /// Immutable, so Equals and GetHashCode stay stable while the item sits in a hashed
        /// collection.
        /// </summary>
        private readonly AutoFilterDateTimeGrouping _dateTimeGrouping;
        private readonly DateTime _dateTime;

        /// <summary>
        ///   Initializes a new instance of the <see cref="AutoFilterDateTimeGroupItem" /> class.
        /// </summary>
        /// <param name="dateTimeGrouping">
        ///   An <see cref="AutoFilterDateTimeGrouping" />. The specificity of this grouping determines
        ///   how much detail will be shown to the user.
        /// </param>
        /// <param name="dateTime">
        ///   A <see cref="DateTime" />. <paramref name="dateTimeGrouping" /> determines how 
        ///   <paramref name="dateTime" /> will be treated.
        /// </param>
        public AutoFilterDateTimeGroupItem(AutoFilterDateTimeGrouping dateTimeGrouping, DateTime dateTime)
        {
            // Only groupings from Year through Second are accepted, which relies on that range
            // being contiguous in the enum.
            if (dateTimeGrouping < AutoFilterDateTimeGrouping.Year || dateTimeGrouping > AutoFilterDateTimeGrouping.Second)
                throw new ArgumentOutOfRangeException("dateTimeGrouping");
            _dateTimeGrouping = dateTimeGrouping;
            _dateTime = dateTime;
        }

        /// <summary>
        ///   Gets the <see cref="AutoFilterDateTimeGrouping" />.
        /// </summary>
        /// <value>The specificity of this grouping determines
        ///   how much detail will be shown to the user.</value>
        public AutoFilterDateTimeGrouping DateTimeGrouping
        {
            get { return _dateTimeGrouping; }
        }

        /// <summary>
        ///   Gets the <see cref="DateTime" />.
        /// </summary>
        /// <value>
        ///   A <see cref="DateTime" />. <see cref="DateTimeGrouping" /> determines how 
        ///   <see cref="DateTime" /> will be treated.
        /// </value>
        public DateTime DateTime
        {
            get { return _dateTime; }
        }
        /// <summary>
        ///   Returns a value indicating whether the provided <paramref name="obj"/> is equal to this
        ///   instance.
        /// </summary>
        /// <param name="obj">The object to compare *to* this instance.</param>
        /// <returns>
        ///   <see langword="true" /> if <paramref name="obj" /> is a <see cref="AutoFilterDateTimeGroupItem" /> and has the
        ///   same field values as this instance; otherwise, <see langword="false" />.
        /// </returns>
        public override bool Equals(object obj)
        {
            AutoFilterDateTimeGroupItem autoFilterDateTimeGroupItem = obj as AutoFilterDateTimeGroupItem;
            // Both the grouping and the full DateTime must match, so items differing only below
            // the grouping level are still unequal.
            return autoFilterDateTimeGroupItem != null &&
                _dateTimeGrouping == autoFilterDateTimeGroupItem._dateTimeGrouping &&
                _dateTime == autoFilterDateTimeGroupItem._dateTime;
        }

        /// <summary>
        ///   Calculates the hash code for this object.
        /// </summary>
        /// <returns>An Int32 that represents the hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares.
            return HashCombiner.Combine(_dateTime.GetHashCode(), (int)_dateTimeGrouping);
        }
    }
}
