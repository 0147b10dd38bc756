namespace ElriFen.ListTransfer.Foundation.Log
{
    /// <summary>
    /// Values are fixed explicitly, so Warning is 4 and comes after Report.
    /// </summary>
    public enum LogSeverity
    {
        Status = 0,
        Info = 1,
        Error = 2,
        Report = 3,
        Warning = 4,
        /// <summary>007's names: Information is Info and ERROR is Error; SKIP marks an item passed over.</summary>
        Information = Info,
        ERROR = Error,
        SKIP = 5
    }
}
