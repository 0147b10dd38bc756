namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// The editor a condition was written in.
    /// </summary>
    public enum ConditionCategory
    {
        Basic,
        Advanced,
        Advance = Advanced,
        General,
        WebUI
    }
}
