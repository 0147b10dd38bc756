namespace ElriFen.EnterpriseSolution.Core
{
    /// <summary>
    /// Sessionアクセス用の一般化属性。
    /// </summary>
    internal static class SessionParams
    {
        /// <summary>
        /// サイトID（サイトコレクションID）。一意識別番号。
        /// </summary>
        public static readonly string Sid = "Sid";
        /// <summary>
        /// ログインユーザ名。
        /// </summary>
        public static readonly string UserLoginName = "UserLoginName";

        /// <summary>
        /// Session key only; what is stored under it is set elsewhere.
        /// </summary>
        public static readonly string UserToken = "UserToken";
    }
}
