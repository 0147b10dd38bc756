namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// Recurrence type
    /// </summary>
    public enum RecurrenceType
    {
        /// <summary>
        /// Values are explicit integers; keep them stable if recurrence settings are stored by
        /// number.
        /// </summary>
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Yearly = 3
    }
}
