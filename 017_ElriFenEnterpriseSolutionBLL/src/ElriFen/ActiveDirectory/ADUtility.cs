namespace ElriFen.ActiveDirectory.Service
{
    /// <summary>
    /// Splits Windows account names ("DOMAIN\name").
    /// </summary>
    public static class ADUtility
    {
        /// <summary>
        /// The account name without its domain; a claims login ("i:0#.w|DOMAIN\name") gives the part after the last '|'.
        /// </summary>
        public static string GetUserName(string loginName)
        {
            if (string.IsNullOrEmpty(loginName))
            {
                return loginName;
            }
            string name = loginName.Substring(loginName.LastIndexOf('|') + 1);
            return name.Substring(name.IndexOf('\\') + 1);
        }

        /// <summary>
        /// The domain of an account name, or the empty string when it names none.
        /// </summary>
        public static string GetDomainName(string loginName)
        {
            if (string.IsNullOrEmpty(loginName))
            {
                return string.Empty;
            }
            string name = loginName.Substring(loginName.LastIndexOf('|') + 1);
            int slash = name.IndexOf('\\');
            return slash < 0 ? string.Empty : name.Substring(0, slash);
        }
    }
}
