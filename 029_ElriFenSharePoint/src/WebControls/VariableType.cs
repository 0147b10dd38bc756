namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// The type of a workflow variable. The workflow's files name the same types in several ways; each
    /// name they use is here, and the names of one type share its value.
    /// </summary>
    public enum VariableType
    {
        String,
        Text = String,
        SingleLine = String,
        SingleLineOfText = String,
        Note,
        MultiLine = Note,
        MultipleLines = Note,
        MultipleLineOfText = Note,
        Integer,
        Counter,
        Number,
        Float = Number,
        Bool,
        Boolean = Bool,
        YesNo = Bool,
        YesOrNo = Bool,
        DateTime,
        DateAndTime = DateTime,
        User,
        PersonOrGroup = User,
        Choice,
        Lookup,
        Hyperlink,
        ItemId,
        ListItemID = ItemId,
        ListItemId = ItemId,
        Array
    }
}
