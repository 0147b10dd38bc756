using System;
using System.Linq;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;

namespace ElriFen.EnterpriseSolution.BLL.SystemPermissionModule
{
    /// <summary>
    /// The default administrator: the first administrator of the site (named at setup), who manages the others.
    /// </summary>
    public class DefaultUserManager : IDefaultUser
    {
        public IADUser ADUserManager { get; set; }

        public DefaultUserManager()
        {
            ADUserManager = new ADUserManager();
        }

        /// <summary>
        /// Makes the account the default administrator when there is none yet. False when there already is one or the
        /// account is unknown to the farm.
        /// </summary>
        public bool GenerateDefaultAdmin(string userLoginName)
        {
            if (UserProfile.GetAllUserProfiles().Any(profile => profile.IsDefaultAdmin))
                return false;
            string sid = ADUserManager.GetSid(userLoginName);
            if (string.IsNullOrEmpty(sid))
                return false;
            UserProfile profile = UserProfile.GetUserProfileBySid(sid);
            if (profile == null)
            {
                profile = new UserProfile { Id = Guid.NewGuid(), Name = userLoginName, DisplayName = userLoginName, Sid = sid };
            }
            profile.IsDefaultAdmin = true;
            profile.SaveAndFlush();
            return true;
        }

        public bool IsDefaultAdmin(string sid)
        {
            UserProfile profile = UserProfile.GetUserProfileBySid(sid);
            return profile != null && profile.IsDefaultAdmin;
        }
    }
}
