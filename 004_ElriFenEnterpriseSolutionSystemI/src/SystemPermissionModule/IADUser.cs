namespace ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule
{
    public interface IADUser
    {
        /// <summary>
        /// Get SID by login name of user.
        /// </summary>
        string GetSid(string userLoginName);
    }
}
