namespace ElriFen.PermissionTracking.BLL.PrincipalModule
{
    using Microsoft.SharePoint;

    /// <summary>
    /// Defines the Principal.
    /// </summary>
    internal class Principal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Principal" /> class.
        /// </summary>
        /// <param name="principal">A SPPrincipal instance.</param>
        public Principal(SPPrincipal principal)
        {
            SPUser user = principal as SPUser;
            if (user != null)
            {
                this.SharePointPrincipalType = SharePointPrincipalType.SPUser;
                this.Sid = user.Sid;
                this.Id = user.ID;
                this.IsDomainGroup = user.IsDomainGroup;
            }
            else
            {
                SPGroup group = principal as SPGroup;
                if (group != null)
                {
                    this.SharePointPrincipalType = SharePointPrincipalType.SPGroup;
                    this.Id = group.ID;
                }
            }

            if (principal.LoginName.IndexOf("|") != -1)
            {
                this.LoginName = principal.LoginName.Substring(principal.LoginName.IndexOf("|") + 1);

                if (principal.LoginName.Split('|')[0].EndsWith(".w"))
                {
                    this.AuthenticationType = AuthenticationType.Windows;
                }
                else if (principal.LoginName.Split('|')[0].EndsWith(".f"))
                {
                    this.AuthenticationType = AuthenticationType.Form;
                }
                else
                {
                    this.AuthenticationType = AuthenticationType.Unknow;
                }
            }
            else
            {
                this.LoginName = principal.LoginName;
                this.AuthenticationType = AuthenticationType.Windows;
            }
        }

        /// <summary>
        /// Gets the login name.
        /// </summary>
        /// <value>
        /// The login name.
        /// </value>
        public string LoginName { get; private set; }

        /// <summary>
        /// Gets the type of the authentication.
        /// </summary>
        /// <value>
        /// The type of the authentication.
        /// </value>
        public AuthenticationType AuthenticationType { get; private set; }

        /// <summary>
        /// Gets the type of the share point principal.
        /// </summary>
        /// <value>
        /// The type of the share point principal.
        /// </value>
        public SharePointPrincipalType SharePointPrincipalType { get; private set; }

        /// <summary>
        /// Gets the sid.
        /// </summary>
        /// <value>The sid.</value>
        public string Sid { get; private set; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is domain group.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is domain group; otherwise, <c>false</c>.
        /// </value>
        public bool IsDomainGroup { get; private set; }
    }
}
