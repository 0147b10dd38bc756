// Stand-in for Microsoft.Office.Server.UserProfiles.UserProfileException, which no registry serves.
using System;

namespace Microsoft.Office.Server.UserProfiles
{
    public partial class UserProfileException : Exception
    {
        public UserProfileException(string message)
            : base(message)
        {
        }
    }
}
