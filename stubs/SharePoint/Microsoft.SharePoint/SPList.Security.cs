// Stand-in for Microsoft.SharePoint.SPList, which no registry serves: the list as a securable object, in the
// area of sp-security.
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPList : SPSecurableObject
    {
        internal override XElement SecurableXml { get { return Xml; } }

        internal override SPSecurableObject SecurableParent { get { return ParentWeb; } }

        internal override SPWeb SecurableWeb { get { return ParentWeb; } }

        public SPEventReceiverDefinitionCollection EventReceivers { get { return new SPEventReceiverDefinitionCollection(Xml); } }

        /// <summary>The items (and folders, when asked) that have their own role assignments, read from the list's &lt;Items&gt;.</summary>
        public Collection<SPListItemInfo> GetItemsWithUniquePermissions()
        {
            return GetItemsWithUniquePermissions(int.MaxValue, true);
        }

        public Collection<SPListItemInfo> GetItemsWithUniquePermissions(int maxCount, bool includeFolders)
        {
            string listUrl = SecurityXml.Get(Xml, "Url", string.Empty).Trim('/');
            var found = new Collection<SPListItemInfo>();
            foreach (XElement item in SecurityXml.Children(Xml, "Items", "Item").Where(i => i.Element("RoleAssignments") != null))
            {
                if (found.Count >= maxCount) break;
                if (!includeFolders && SecurityXml.GetInt(item, "FSObjType") == 1) continue;
                string folder = SecurityXml.Get(item, "Folder", string.Empty).Trim('/');
                string url = string.Join("/", new[] { listUrl, folder, SecurityXml.Get(item, "Name", string.Empty) }.Where(p => p.Length > 0));
                found.Add(new SPListItemInfo(SecurityXml.GetInt(item, "ID"), url));
            }
            return found;
        }


        /// <summary>The permissions of anonymous users on the list (its AnonymousPermMask64 attribute).</summary>
        public SPBasePermissions AnonymousPermMask64
        {
            get { return SecurityXml.GetEnum(Xml, "AnonymousPermMask64", SPBasePermissions.EmptyMask); }
            set { SecurityXml.Set(Xml, "AnonymousPermMask64", value.ToString()); }
        }

        /// <summary>With checkAllItems, also true when an item with its own permissions grants them.</summary>
        public bool DoesUserHavePermissions(SPBasePermissions permissionMask, bool checkAllItems)
        {
            if (DoesUserHavePermissions(permissionMask)) return true;
            if (!checkAllItems) return false;
            string login = CurrentLogin;
            return SecurityXml.Children(Xml, "Items", "Item")
                .Where(i => i.Element("RoleAssignments") != null)
                .Any(i => (SPPermissionEvaluator.Permissions(ParentWeb, new ScopeOf(i, this), login) & permissionMask) == permissionMask);
        }

        /// <summary>An item element with its own role assignments, as a permission scope.</summary>
        sealed class ScopeOf : SPSecurableObject
        {
            readonly XElement xml;
            readonly SPList list;

            public ScopeOf(XElement xml, SPList list)
            {
                this.xml = xml;
                this.list = list;
            }

            internal override XElement SecurableXml { get { return xml; } }

            internal override SPSecurableObject SecurableParent { get { return list; } }

            internal override SPWeb SecurableWeb { get { return list.ParentWeb; } }
        }
    }
}
