namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>Which lists of a web a settings overview shows (the page passes the number).</summary>
    public enum ListQueryType
    {
        All = 0,
        Configured = 1,
        NotConfigured = 2
    }
}
