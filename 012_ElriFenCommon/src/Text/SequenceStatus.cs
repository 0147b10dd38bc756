namespace ElriFen.Common.Text
{
    /// <summary>
    /// Status of a unit in a hybrid sequence.
    /// </summary>
    internal enum SequenceStatus
    {
        /// <summary>
        /// Deleted is 0, so an unset status defaults to Deleted.
        /// </summary>
        Deleted = 0,
        Inserted,
        NoChange
    }

}
