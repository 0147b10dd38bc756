using Microsoft.Win32.SafeHandles;

namespace ElriFen.PermissionTracking.Core.Security
{
    /// <summary>
    /// The logon token that LogonUser hands back; closing the handle releases the token.
    /// </summary>
    public sealed class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeTokenHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return ImpersonateUserLoginUtility.CloseHandle(this.handle);
        }
    }
}
