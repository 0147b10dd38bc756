using System;

namespace ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule
{
    /// <summary>
    /// Flags: OR values to ask for several kinds at once, such as WindowsUser | SecGroup = 3.
    /// </summary>
    [Flags]
    public enum PeoplePickerPrincialType
    {
        None = 0,
        WindowsUser = 1,
        SecGroup = 2,
        SharePointGroup = 4,
        FBAMember = 8,
        FBARole = 16,
        LocalUser = 32,
        /// <summary>
        /// Sets every bit from 1 through 32768, so it includes all the kinds above.
        /// </summary>
        All = 65535,
        // The names 016 and 017 use; the second spelling of a kind is an alias of the first.
        User = WindowsUser,
        SecurityGroup = SecGroup,
        AdGroup = SecGroup,
        FormsUser = FBAMember,
        FormsRole = FBARole,
        /// <summary>
        /// A Windows principal with no SID (a built-in or system account).
        /// </summary>
        SystemUser = 64,
        ALL = All
    }
}
