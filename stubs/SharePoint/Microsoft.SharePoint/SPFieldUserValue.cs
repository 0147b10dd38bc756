// Stand-in for Microsoft.SharePoint.SPFieldUserValue, which no registry serves: a user column's value
// ("id;#name"), with the user it names.
namespace Microsoft.SharePoint
{
    public partial class SPFieldUserValue : SPFieldLookupValue
    {
        private readonly SPWeb web;

        public SPFieldUserValue(SPWeb web, int lookupId, string lookupValue) : base(lookupId, lookupValue)
        {
            this.web = web;
        }

        public SPFieldUserValue(SPWeb web, string fieldValue) : base(fieldValue)
        {
            this.web = web;
        }

        internal SPWeb Web { get { return web; } }

        /// <summary>The user with the value's id in the web's site collection (null for a group or an unknown id).</summary>
        public SPUser User
        {
            get
            {
                SPUser user = null;
                FindUser(ref user);
                return user;
            }
        }

        /// <summary>Finds the site collection's user with LookupId. Written by the security area.</summary>
        partial void FindUser(ref SPUser user);
    }
}
