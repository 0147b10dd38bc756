namespace ElriFen.ListTransfer.Data
{
    /// <summary>
    /// for CheckSiteUrlHandler
    /// </summary>
    internal class CheckUrlData
    {
        /// <summary>
        /// check result
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// whether the url is to current site
        /// </summary>
        public bool IsSameSite { get; set; }
    }
}
