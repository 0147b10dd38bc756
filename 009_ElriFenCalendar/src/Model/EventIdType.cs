namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// The event type.
    /// </summary>
    enum EventIdType
    {
        /// <summary>
        /// Item id.
        /// </summary>
        ItemId,

        /// <summary>
        /// The recurrence events id.
        /// </summary>
        RecurrenceInstanceId,

        /// <summary>
        /// Master series id.
        /// </summary>
        MasterSeriesId
    }
}
