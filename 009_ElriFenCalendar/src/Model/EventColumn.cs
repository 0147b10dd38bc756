namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// Provides a list of event properties that can imported from and exported to exchange. 
    /// </summary>
    public enum EventColumn
    {
        /// <summary>
        /// Indicates an item's subject column.
        /// </summary>
        Subject = 0,

        /// <summary>
        /// Indicates an item's start column.
        /// </summary>
        Start = 1,

        /// <summary>
        /// Indicates an item's end column.
        /// </summary>
        End = 2,

        /// <summary>
        /// Indicates an item's location column.
        /// </summary>
        Location = 3,

        /// <summary>
        /// Indicates an item's body column.
        /// </summary>
        Description = 4,

        /// <summary>
        /// Indicates an item's isallday column.
        /// </summary>
        AllDayEvent = 5,

        /// <summary>
        /// Indicates an item's recurrence column.
        /// </summary>
        Recurrence = 6,

        /// <summary>
        /// Indicates an item's required attendees column.
        /// </summary>
        RequiredAttendees = 7,

        /// <summary>
        /// Indicates an item's optional attendees column.
        /// </summary>
        OptionalAttendees = 8,

        /// <summary>
        /// Indicates an item's organizer column.
        /// </summary>
        Organizer = 9
    }
}
