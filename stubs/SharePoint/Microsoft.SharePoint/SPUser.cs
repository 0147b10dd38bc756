// Stand-in for Microsoft.SharePoint.SPUser, which no registry serves: a user of a site collection (<User> element).
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPUser : SPPrincipal
    {
        internal SPUser(XElement xml, SPWeb web) : base(xml, web) { }

        public override string LoginName { get { return SecurityXml.Get(Xml, "LoginName", string.Empty); } }

        public string Email
        {
            get { return SecurityXml.Get(Xml, "Email", string.Empty); }
            set { SecurityXml.Set(Xml, "Email", value); }
        }

        public string Sid { get { return SecurityXml.Get(Xml, "Sid", string.Empty); } }

        public bool IsSiteAdmin
        {
            get { return ID == SPPrincipalStore.SystemAccountId || SecurityXml.GetBool(Xml, "IsSiteAdmin"); }
            set { SecurityXml.Set(Xml, "IsSiteAdmin", value); }
        }

        public bool IsDomainGroup { get { return SecurityXml.GetBool(Xml, "IsDomainGroup"); } }

        public SPGroupCollection Groups
        {
            get
            {
                int id = ID;
                return new SPGroupCollection(ParentWeb, () => SPPrincipalStore.GroupElements(ParentWeb)
                    .Where(g => g.Elements("Member").Any(m => SecurityXml.GetInt(m, "ID") == id)), id);
            }
        }

        public SPUserToken UserToken { get { return new SPUserToken(LoginName); } }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<XElement, SPRegionalSettings> ownSettings =
            new System.Runtime.CompilerServices.ConditionalWeakTable<XElement, SPRegionalSettings>();

        /// <summary>The user's own regional settings when set in this process, else the web's.</summary>
        public SPRegionalSettings RegionalSettings
        {
            get
            {
                SPRegionalSettings settings;
                return ownSettings.TryGetValue(Xml, out settings) ? settings : ParentWeb.RegionalSettings;
            }
            set
            {
                ownSettings.Remove(Xml);
                if (value != null) ownSettings.Add(Xml, value);
            }
        }

        /// <summary>True for a person's account: not a domain group and not the system account.</summary>
        public bool IsValidUser()
        {
            return !IsDomainGroup && ID != SPPrincipalStore.SystemAccountId && LoginName.Length > 0;
        }

        /// <summary>The user's identity as bytes: its login name in claims form.</summary>
        public byte[] GetBinaryId()
        {
            string login = LoginName;
            if (!login.Contains("|")) login = "i:0#.w|" + login;
            return Encoding.ASCII.GetBytes(login);
        }
    }
}
