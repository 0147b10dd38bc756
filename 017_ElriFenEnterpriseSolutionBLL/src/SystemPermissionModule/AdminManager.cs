/*
 * Maps the UserProfile entity to and from UserProfileDTO for the admin pages. Reads go through
 * UserProfile's static lookups by Id or by SID. Each write changes one entity and flushes it at
 * once, so every call is its own save. The SID is the key callers use: AddUser refuses one already
 * stored, and DeleteUser never removes the default administrator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;

namespace ElriFen.EnterpriseSolution.BLL.SystemPermissionModule
{
    /// <summary>
    /// The Permission Manager's own administrators: the UserProfile rows of the product database, found by their
    /// Windows SID.
    /// </summary>
    public class AdminManager : IAdmin
    {
        public List<UserProfileDTO> GetAllUser()
        {
            // Returns every stored profile, the default administrator included, in the order the
            // store gives them.
            return UserProfile.GetAllUserProfiles().Select(ToDto).ToList();
        }

        /// <summary>The administrator with this SID, or null.</summary>
        public UserProfileDTO GetUser(string sid)
        {
            UserProfile profile = UserProfile.GetUserProfileBySid(sid);
            return profile == null ? null : ToDto(profile);
        }

        public bool IsUserExists(string sid)
        {
            return UserProfile.GetUserProfileBySid(sid) != null;
        }

        public bool AddUser(UserProfileDTO userProfileDTO)
        {
            // A missing SID, or one already stored, returns false without writing, so a repeated
            // add leaves a single row.
            if (string.IsNullOrEmpty(userProfileDTO.Sid) || IsUserExists(userProfileDTO.Sid))
                return false;
            // Guid.Empty means no Id was chosen, so a new one is made; any other Id is kept as
            // sent.
            var profile = new UserProfile
            {
                Id = userProfileDTO.Id == Guid.Empty ? Guid.NewGuid() : userProfileDTO.Id,
                Name = userProfileDTO.Name,
                DisplayName = userProfileDTO.DisplayName,
                Sid = userProfileDTO.Sid,
                Token = userProfileDTO.Token,
                IsDefaultAdmin = userProfileDTO.IsDefaultAdmin,
            };
            profile.SaveAndFlush();
            return true;
        }

        /// <summary>Removes an administrator; the default administrator stays.</summary>
        public bool DeleteUser(Guid userId)
        {
            // Returns false when no row has this Id or the row is the default administrator; only
            // otherwise is it deleted and flushed.
            UserProfile profile = UserProfile.GetUserProfileById(userId);
            if (profile == null || profile.IsDefaultAdmin)
                return false;
            profile.DeleteAndFlush();
            return true;
        }

        public bool UpdateUser(UserProfileDTO userProfileDto)
        {
            // Every field but Id is overwritten from the DTO, Sid and IsDefaultAdmin included.
            // Callers must therefore send the whole record, not just the changed fields.
            UserProfile profile = UserProfile.GetUserProfileById(userProfileDto.Id);
            if (profile == null)
                return false;
            profile.Name = userProfileDto.Name;
            profile.DisplayName = userProfileDto.DisplayName;
            profile.Sid = userProfileDto.Sid;
            profile.Token = userProfileDto.Token;
            profile.IsDefaultAdmin = userProfileDto.IsDefaultAdmin;
            profile.UpdateAndFlush();
            return true;
        }

        /// <summary>The signed-in administrator's display name (else the login name), or an empty string.</summary>
        public string CurrentUserName(string sid)
        {
            UserProfile profile = UserProfile.GetUserProfileBySid(sid);
            if (profile == null)
                return string.Empty;
            // A null or empty display name falls back to the login name.
            return string.IsNullOrEmpty(profile.DisplayName) ? profile.Name : profile.DisplayName;
        }

        /// <summary>
        /// Copies the same six fields that AddUser and UpdateUser copy, so a field added to the
        /// entity must be added in all three places.
        /// </summary>
        private static UserProfileDTO ToDto(UserProfile profile)
        {
            return new UserProfileDTO
            {
                Id = profile.Id,
                Name = profile.Name,
                DisplayName = profile.DisplayName,
                Sid = profile.Sid,
                Token = profile.Token,
                IsDefaultAdmin = profile.IsDefaultAdmin,
            };
        }
    }
}
