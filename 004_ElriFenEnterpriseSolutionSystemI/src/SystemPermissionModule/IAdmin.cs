using System;
using System.Collections.Generic;

namespace ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule
{
    /// <summary>
    /// Looks up users by sid but deletes them by Guid id.
    /// </summary>
    public interface IAdmin
    {
        /// <summary>
        /// Get All User table from database.
        /// </summary>
        List<UserProfileDTO> GetAllUser();

        /// <summary>
        /// Get user info by sid.
        /// </summary>
        UserProfileDTO GetUser(string sid);

        /// <summary>
        /// Judge user whether is exists.
        /// </summary>
        bool IsUserExists(string sid);

        /// <summary>
        /// Add new user through UserProfileDTO object.
        /// </summary>
        bool AddUser(UserProfileDTO userProfileDTO);

        /// <summary>
        /// Delete user by user id.
        /// </summary>
        bool DeleteUser(Guid userId);

        /// <summary>
        /// Updates the user.
        /// </summary>
        /// <param name="userProfileDto">The user profile dto.</param>
        bool UpdateUser(UserProfileDTO userProfileDto);

        /// <summary>
        /// Currents the name of the user.
        /// </summary>
        /// <param name="sid">The sid.</param>
        string CurrentUserName(string sid);
    }
}
