/*
 * Mirrors URL moniker result codes and URL policy values for managed code.
 */
namespace ElriFen.Calendar.WebControls
{
    public static class Constants
    {
        #region URLMON.CONSTANTS
        public const int S_OK = 0;
        /// <summary>
        /// The unchecked cast is needed because these HRESULT values exceed int.MaxValue.
        /// </summary>
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int INET_E_DEFAULT_ACTION = unchecked((int)0x800C0011);
        #endregion
        #region urlmon SECURITY ZONES
        public enum UrlPolicy
        {
            URLPOLICY_ALLOW = 0x00,
            /// <summary>
            /// The next value is 3, not 2, so these numbers must match the native values exactly.
            /// </summary>
            URLPOLICY_QUERY = 0x01,
            URLPOLICY_DISALLOW = 0x03
        };
        #endregion
    }
}
