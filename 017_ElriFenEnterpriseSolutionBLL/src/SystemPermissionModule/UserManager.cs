using System;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;

namespace ElriFen.EnterpriseSolution.BLL.SystemPermissionModule
{
    /// <summary>
    /// Sign-in of the site's administrators. A signed-in administrator gets a new token (UserProfile.Token); the site's
    /// pages hand it to the browser with the login name (the SecurableSid cookie), and each service call finds the
    /// administrator's SID from that pair.
    /// </summary>
    public class UserManager : IUser
    {
        public IADUser ADUserManager { get; set; }

        public UserManager()
        {
            ADUserManager = new ADUserManager();
        }

        /// <summary>
        /// Whether the account is a Windows account of the farm. The farm keeps no passwords (its host takes the user
        /// name of the request as the user), so a password is required but not compared.
        /// </summary>
        public bool IsAuthority(string userLoginName, string password)
        {
            return !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(ADUserManager.GetSid(userLoginName));
        }

        /// <summary>Whether the account is one of the site's administrators.</summary>
        public bool IsDatabaseAuthority(string userLoginName)
        {
            string sid = ADUserManager.GetSid(userLoginName);
            return !string.IsNullOrEmpty(sid) && UserProfile.GetUserProfileBySid(sid) != null;
        }

        public void UpdateUserToken(string sid)
        {
            UserProfile profile = UserProfile.GetUserProfileBySid(sid);
            if (profile == null)
                return;
            profile.Token = Guid.NewGuid().ToString("N");
            profile.UpdateAndFlush();
        }

        /// <summary>The administrator's current token, or an empty string.</summary>
        public string GetSecurableSid(string sid)
        {
            UserProfile profile = UserProfile.GetUserProfileBySid(sid);
            return profile == null || profile.Token == null ? string.Empty : profile.Token;
        }

        /// <summary>The SID of the administrator with this login name and current token, or an empty string.</summary>
        public string GetSid(string userLoginName, string securableSid)
        {
            if (string.IsNullOrEmpty(userLoginName) || string.IsNullOrEmpty(securableSid))
                return string.Empty;
            UserProfile profile = UserProfile.GetUserProfileByName(userLoginName);
            return profile != null && profile.Token == securableSid ? profile.Sid : string.Empty;
        }
    }
}
