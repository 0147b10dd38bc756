// Stand-in for Microsoft.SharePoint.Security (SharePointPermission and its attribute), which no registry serves:
// the product imports the namespace and uses none of its types; the code-access permission to use the object model
// is the one kept.
using System;
using System.Security;
using System.Security.Permissions;

namespace Microsoft.SharePoint.Security
{
    [Serializable]
    public sealed partial class SharePointPermission : CodeAccessPermission, IUnrestrictedPermission
    {
        bool unrestricted;

        public SharePointPermission(PermissionState state) { unrestricted = state == PermissionState.Unrestricted; }

        /// <summary>
        /// This stub keeps only the ObjectModel flag, so Copy, Intersect, IsSubsetOf and the XML
        /// forms carry no other one; SharePoint's class also has Impersonate and UnsafeSaveOnGet.
        /// </summary>
        public bool ObjectModel { get; set; }

        public bool IsUnrestricted() { return unrestricted; }

        public override IPermission Copy()
        {
            return new SharePointPermission(unrestricted ? PermissionState.Unrestricted : PermissionState.None)
            {
                ObjectModel = ObjectModel,
            };
        }

        public override IPermission Intersect(IPermission target)
        {
            var other = target as SharePointPermission;
            if (other == null) return null;
            if (unrestricted) return other.Copy();
            if (other.unrestricted) return Copy();
            return new SharePointPermission(PermissionState.None)
            {
                ObjectModel = ObjectModel && other.ObjectModel,
            };
        }

        public override bool IsSubsetOf(IPermission target)
        {
            var other = target as SharePointPermission;
            if (other == null) return !unrestricted && !ObjectModel;
            if (other.unrestricted) return true;
            if (unrestricted) return false;
            return !ObjectModel || other.ObjectModel;
        }

        public override SecurityElement ToXml()
        {
            var e = new SecurityElement("IPermission");
            e.AddAttribute("class", GetType().AssemblyQualifiedName.Replace('"', '\''));
            e.AddAttribute("version", "1");
            if (unrestricted) e.AddAttribute("Unrestricted", "true");
            if (ObjectModel) e.AddAttribute("ObjectModel", "True");
            return e;
        }

        public override void FromXml(SecurityElement elem)
        {
            unrestricted = string.Equals(elem.Attribute("Unrestricted"), "true", StringComparison.OrdinalIgnoreCase);
            ObjectModel = string.Equals(elem.Attribute("ObjectModel"), "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public sealed partial class SharePointPermissionAttribute : CodeAccessSecurityAttribute
    {
        public SharePointPermissionAttribute(SecurityAction action) : base(action) { }

        /// <summary>
        /// As in the permission, only ObjectModel is kept here; SharePoint's attribute also sets
        /// Impersonate and UnsafeSaveOnGet.
        /// </summary>
        public bool ObjectModel { get; set; }

        public override IPermission CreatePermission()
        {
            return new SharePointPermission(Unrestricted ? PermissionState.Unrestricted : PermissionState.None)
            {
                ObjectModel = ObjectModel,
            };
        }
    }
}
