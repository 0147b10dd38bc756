namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// The type of a workflow variable. The workflow's files name the same types in several ways; each
    /// name they use is here, with a value of its own.
    /// </summary>
    public enum VariableType
    {
        String,
        Text,
        SingleLine,
        SingleLineOfText,
        Note,
        MultiLine,
        MultipleLines,
        MultipleLineOfText,
        Integer,
        Counter,
        Number,
        Float,
        Bool,
        Boolean,
        YesNo,
        YesOrNo,
        DateTime,
        DateAndTime,
        User,
        PersonOrGroup,
        Choice,
        Lookup,
        Hyperlink,
        ItemId,
        ListItemID,
        ListItemId,
        Array
    }
}
