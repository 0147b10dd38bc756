namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// The restriction of a person column as UserState reads it (its SelectionGroup): Default (0) is no group,
    /// so the column takes people from all users.
    /// </summary>
    public enum UserFieldRestrictedType
    {
        Default = 0
    }
}
