namespace ElriFen.Calendar
{
    /// <summary>
    /// Calendar View Type
    /// </summary>
    public enum CalendarViewType
    {
        /// <summary>
        /// Numeric values are explicit and may be stored or sent as integers, so existing numbers
        /// must not be reordered or reused.
        /// </summary>
        Day = 0
        , Week = 1
        , Month = 2
        , Agenda = 3
        , AgendaWeek = 4
        , AgendaDay = 5
    }

    /// <summary>
    /// Filter logic type.
    /// </summary>
    public enum FilterLogicType
    {
        /// <summary>
        /// NONE is distinct from AND and OR, so callers must handle a third case rather than
        /// treating this as a boolean.
        /// </summary>
        AND = 0,
        OR = 1,
        NONE = 2
    }
}
