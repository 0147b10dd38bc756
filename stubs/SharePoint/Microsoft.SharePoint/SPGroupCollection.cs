// Stand-in for Microsoft.SharePoint.SPGroupCollection, which no registry serves: groups of a site collection,
// of a web or of a user, read live from the farm document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPGroupCollection : SPBaseCollection, IEnumerable<SPGroup>
    {
        readonly SPWeb web;
        readonly Func<IEnumerable<XElement>> source;
        readonly int? member;

        /// <summary>member: the user whose groups these are (removing one takes only his membership).</summary>
        internal SPGroupCollection(SPWeb web, Func<IEnumerable<XElement>> source, int? member = null)
        {
            this.web = web;
            this.source = source;
            this.member = member;
        }

        List<SPGroup> Items { get { return source().Select(e => new SPGroup(e, web)).ToList(); } }

        public override int Count { get { return source().Count(); } }

        public SPGroup this[int index] { get { return Items[index]; } }

        public SPGroup this[string name]
        {
            get
            {
                SPGroup group = Items.FirstOrDefault(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
                if (group == null) throw new SPException("Group cannot be found.");
                return group;
            }
        }

        public SPGroup GetByID(int id)
        {
            SPGroup group = Items.FirstOrDefault(g => g.ID == id);
            if (group == null) throw new SPException("Group cannot be found.");
            return group;
        }

        public void RemoveByID(int id)
        {
            XElement e = SPPrincipalStore.GroupElements(web).FirstOrDefault(g => SecurityXml.GetInt(g, "ID") == id);
            if (e == null) throw new SPException("Group cannot be found.");
            if (member != null)
                e.Elements("Member").Where(m => SecurityXml.GetInt(m, "ID") == member).Remove();
            else
            {
                // A deleted group's role assignments on the site's webs, lists and items go with it.
                web.Site.Xml.Descendants("RoleAssignment").Where(a => SecurityXml.GetInt(a, "Principal") == id).Remove();
                e.Remove();
            }
            SecurityXml.Save();
        }

        /// <summary>Adds a group to the site collection (the collection of a web or user still lists the site's groups).</summary>
        public void Add(string name, SPMember owner, SPUser defaultUser, string description)
        {
            if (SPPrincipalStore.GroupElements(web).Any(g => string.Equals(SecurityXml.Get(g, "Name"), name, StringComparison.OrdinalIgnoreCase)))
                throw new SPException("The specified name is already in use.");
            var e = new XElement("Group", new XAttribute("ID", SPPrincipalStore.NextPrincipalId(web)), new XAttribute("Name", name),
                new XAttribute("Description", description ?? string.Empty));
            if (owner != null) e.Add(new XAttribute("Owner", owner.ID));
            if (defaultUser != null) e.Add(new XElement("Member", new XAttribute("ID", defaultUser.ID)));
            SecurityXml.Child(web.Site.Xml, "Groups").Add(e);
            SecurityXml.Save();
        }

        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator<SPGroup> IEnumerable<SPGroup>.GetEnumerator() { return Items.GetEnumerator(); }
    }
}
