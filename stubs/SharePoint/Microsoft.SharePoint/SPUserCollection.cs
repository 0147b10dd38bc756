// Stand-in for Microsoft.SharePoint.SPUserCollection, which no registry serves: users of a site collection, of a
// web or of a group, read live from the farm document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPUserCollection : SPBaseCollection, IEnumerable<SPUser>
    {
        readonly SPWeb web;
        readonly Func<IEnumerable<XElement>> source;
        readonly SPGroup group;

        internal SPUserCollection(SPWeb web, Func<IEnumerable<XElement>> source, SPGroup group = null)
        {
            this.web = web;
            this.source = source;
            this.group = group;
        }

        List<SPUser> Items { get { return source().Select(e => new SPUser(e, web)).ToList(); } }

        public override int Count { get { return source().Count(); } }

        public SPUser this[int index] { get { return Items[index]; } }

        public SPUser this[string loginName]
        {
            get
            {
                string plain = SPPrincipalStore.PlainLogin(loginName);
                SPUser user = Items.FirstOrDefault(u => string.Equals(u.LoginName, plain, StringComparison.OrdinalIgnoreCase));
                if (user == null) throw new SPException("User cannot be found.");
                return user;
            }
        }

        public SPUser GetByID(int id)
        {
            SPUser user = Items.FirstOrDefault(u => u.ID == id);
            if (user == null) throw new SPException("User cannot be found.");
            return user;
        }

        /// <summary>The collection as SharePoint's XML: &lt;Users&gt;&lt;User .../&gt;...&lt;/Users&gt;.</summary>
        public string Xml
        {
            get { return new XElement("Users", source().Select(e => new XElement("User", e.Attributes()))).ToString(SaveOptions.DisableFormatting); }
        }

        internal SPUser AddOrGet(string loginName, string email, string name, string notes)
        {
            return SPPrincipalStore.EnsureUser(web, loginName, email, name, notes);
        }

        public void Add(string loginName, string email, string name, string notes)
        {
            SPUser user = AddOrGet(loginName, email, name, notes);
            if (group != null) group.AddUser(user);
            else SecurityXml.Save();
        }

        public void Remove(string loginName)
        {
            RemoveByID(this[loginName].ID);
        }

        public void Remove(int index)
        {
            RemoveByID(this[index].ID);
        }

        public void RemoveByID(int id)
        {
            if (group != null)
            {
                group.Xml.Elements("Member").Where(m => SecurityXml.GetInt(m, "ID") == id).Remove();
            }
            else
            {
                XElement user = SPPrincipalStore.UserElement(web, id);
                if (user != null) user.Remove();
                foreach (XElement g in SPPrincipalStore.GroupElements(web))
                    g.Elements("Member").Where(m => SecurityXml.GetInt(m, "ID") == id).Remove();
            }
            SecurityXml.Save();
        }

        public void RemoveCollection(string[] loginNames)
        {
            foreach (string login in loginNames) Remove(login);
        }

        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator<SPUser> IEnumerable<SPUser>.GetEnumerator() { return Items.GetEnumerator(); }
    }
}
