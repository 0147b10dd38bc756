namespace ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule
{
    /// <summary>
    /// IsAuthority checks a password; IsDatabaseAuthority checks the user name alone.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// Judge is authority through username and pasword.
        /// </summary>
        bool IsAuthority(string userLoginName, string password);

        /// <summary>
        /// Judge is authority only through username.
        /// </summary>
        bool IsDatabaseAuthority(string userLoginName);
     
        /// <summary>
        /// Record current user token by sid.
        /// </summary>
        void UpdateUserToken(string sid);

        /// <summary>
        /// Get securable sid.
        /// </summary>
        string GetSecurableSid(string sid);

        /// <summary>
        /// Get sid by username and securable sid.
        /// </summary>
        string GetSid(string userLoginName, string securableSid);
    }
}
