namespace ElriFen.ListTransfer.ItemCopy.Model
{
    /// <summary>
    /// Synchorinzation options
    /// </summary>
    public enum SyncOption
    {
        /// <summary>
        /// Delete the union item if source item does not exist
        /// </summary>
        DeleteTargetItem = 0,
        /// <summary>
        /// Delete the union item if the condition is meet
        /// </summary>
        DeleteTargetItemByCondition = 1,
        /// <summary>
        /// Delete the union column if it does not exist in the source
        /// </summary>
        DeleteTargetColumn = 2,
        /// <summary>
        /// Sync folders in source list but not in target list
        /// </summary>
        SyncFolder = 3,
        /// <summary>
        /// Sync attachments exists in source item but not in target item
        /// </summary>
        SyncAttachment = 4,
    }

    /// <summary>
    /// The plain text, rich text or enhanced rich text
    /// </summary>
    public enum MultipleLineTextType
    {
        /// <summary>
        /// Plain Text
        /// </summary>
        PlainText = 0,
        /// <summary>
        /// Rich Text
        /// </summary>
        RichText = 1,
        /// <summary>
        /// Enhanced Rich Text
        /// </summary>
        EnhancedRichText = 2
    }

    /// <summary>
    /// The category of Condition
    /// </summary>
    public enum ConditionCategory
    {
        /// <summary>
        /// Basic
        /// </summary>
        Basic,
        /// <summary>
        /// Advanced
        /// </summary>
        Advanced
    }
}
