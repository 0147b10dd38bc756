namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// Type of the calendar accessor.
    /// </summary>
    public enum CalendarAccessorType
    {
        /// <summary>
        /// The integer values may be persisted in profiles, so keep each number bound to the same
        /// source.
        /// </summary>
        SPList = 0,
        ExternalContentType = 1,
        Exchange = 2,
        Google = 3,
        ExternalDB = 4
    }
}
