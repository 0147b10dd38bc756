// Stand-in for Microsoft.SharePoint.SPGroup, which no registry serves: a SharePoint group of a site collection
// (<Group> element with <Member ID/> children).
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPGroup : SPPrincipal
    {
        internal SPGroup(XElement xml, SPWeb web) : base(xml, web) { }

        public override string LoginName { get { return Name; } }

        public string Description
        {
            get { return SecurityXml.Get(Xml, "Description", string.Empty); }
            set { SecurityXml.Set(Xml, "Description", value); }
        }

        /// <summary>
        /// This and AllowMembersEditMembership are private and read-only in this stub, whereas
        /// SharePoint's SPGroup exposes both as public properties with setters.
        /// </summary>
        bool OnlyAllowMembersViewMembership
        {
            get { return SecurityXml.GetBool(Xml, "OnlyAllowMembersViewMembership"); }
        }

        bool AllowMembersEditMembership
        {
            get { return SecurityXml.GetBool(Xml, "AllowMembersEditMembership"); }
        }

        public SPMember Owner
        {
            get { return SPPrincipalStore.FindPrincipal(ParentWeb, SecurityXml.GetInt(Xml, "Owner", -1)); }
            set { SecurityXml.Set(Xml, "Owner", value == null ? (int?)null : value.ID); }
        }

        public SPUserCollection Users
        {
            get
            {
                return new SPUserCollection(ParentWeb, () => Xml.Elements("Member")
                    .Select(m => SPPrincipalStore.UserElement(ParentWeb, SecurityXml.GetInt(m, "ID")))
                    .Where(u => u != null), this);
            }
        }

        public bool ContainsCurrentUser
        {
            get
            {
                SPUser user = ParentWeb.CurrentUser;
                return user != null && HasMember(user.ID);
            }
        }

        public bool CanCurrentUserViewMembership
        {
            get { return !OnlyAllowMembersViewMembership || ContainsCurrentUser || CanCurrentUserManageGroup; }
        }

        public bool CanCurrentUserManageGroup
        {
            get
            {
                SPUser user = ParentWeb.CurrentUser;
                if (user == null) return false;
                if (user.IsSiteAdmin) return true;
                SPMember owner = Owner;
                if (owner == null) return false;
                if (owner.ID == user.ID) return true;
                SPGroup ownerGroup = owner as SPGroup;
                return (ownerGroup != null && ownerGroup.HasMember(user.ID)) || (AllowMembersEditMembership && HasMember(user.ID));
            }
        }

        internal bool HasMember(int principalId)
        {
            return Xml.Elements("Member").Any(m => SecurityXml.GetInt(m, "ID") == principalId);
        }

        public void AddUser(SPUser user)
        {
            if (!HasMember(user.ID)) Xml.Add(new XElement("Member", new XAttribute("ID", user.ID)));
            SecurityXml.Save();
        }

        public void AddUser(string loginName, string email, string name, string notes)
        {
            AddUser(ParentWeb.SiteUsers.AddOrGet(loginName, email, name, notes));
        }

        public void RemoveUser(SPUser user)
        {
            Xml.Elements("Member").Where(m => SecurityXml.GetInt(m, "ID") == user.ID).Remove();
            SecurityXml.Save();
        }

        public void Update() { SecurityXml.Save(); }
    }
}
