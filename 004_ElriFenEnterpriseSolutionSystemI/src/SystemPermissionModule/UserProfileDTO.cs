/*
 * One user record as exchanged through IAdmin: id, login name, display name, SID, token and
 * default-admin flag.
 */
using System;

namespace ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule
{
    public class UserProfileDTO
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Sid { get; set; }

        public string Token { get; set; }

        public bool IsDefaultAdmin { get; set; }
    }
}
