namespace ElriFen.Calendar
{
    /// <summary>
    /// The EventType values of a SharePoint calendar item that the rollup tells apart: 4 an edited occurrence
    /// of a series, 3 a deleted occurrence. An edited occurrence is written as ExceptionOfInstance first.
    /// </summary>
    internal enum RecurrenceItemType
    {
        Single = 0,
        Recurring = 1,
        Deleted = 3,
        Exception = 4,
        ExceptionOfInstance = 4
    }
}
