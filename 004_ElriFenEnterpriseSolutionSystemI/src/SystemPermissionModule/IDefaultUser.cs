namespace ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule
{
    /// <summary>
    /// Get default admin user through processing login name.
    /// </summary>
    public interface IDefaultUser
    {
        /// <summary>
        /// Generate default admin through login name.
        /// </summary>
        bool GenerateDefaultAdmin(string userLoginName);

        /// <summary>
        /// Checks by sid, while GenerateDefaultAdmin takes a login name.
        /// </summary>
        bool IsDefaultAdmin(string sid);
    }
}
