namespace ElriFen.Calendar
{
    /// <summary>
    /// The source of a calendar item, as CalendarItem.CalendarType (an int the client script reads).
    /// Exchange items are set to 2 by the Exchange accessor.
    /// </summary>
    internal static class CalendarType
    {
        public const int List = 0;
        public const int Google = 1;
        public const int ECT = 3;
    }
}
