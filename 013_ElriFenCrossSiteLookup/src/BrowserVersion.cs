namespace ElriFen.CrossSiteLookup
{
    /// <summary>The user interface versions of a web (SPWeb.UIVersion): 3 for SharePoint 2007's look, 4 for 2010's.</summary>
    public static class BrowserVersion
    {
        public const int V3 = 3;
        public const int V4 = 4;
    }
}
