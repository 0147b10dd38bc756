namespace ElriFen.ListManagement.BatchEdit.TagAndNote
{
    /// <summary>
    /// The identifiers of SharePoint Server's resource strings, as StringResourceManager.GetString(LocStringId) takes
    /// them; the product looks every string up by name, so no identifier is named.
    /// </summary>
    internal enum LocStringId
    {
    }
}
