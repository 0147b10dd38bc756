// Stand-in for Microsoft.SharePoint.WebControls.FormButton, which no registry serves:
// a toolbar button of a list item form, bound to the context item and trimmed by its permissions.
using System;

namespace Microsoft.SharePoint.WebControls
{
    public partial class FormButton : ToolBarButton
    {
        private SPContext itemContext;

        public SPContext ItemContext
        {
            get { return itemContext ?? SPContext.Current; }
            set { itemContext = value; }
        }

        public SPList List
        {
            get { return ItemContext == null ? null : ItemContext.List; }
        }

        public SPListItem ListItem
        {
            get { return ItemContext == null ? null : ItemContext.ListItem; }
        }

        public int ItemId
        {
            get { return ItemContext == null ? 0 : ItemContext.ItemId; }
        }

        protected override bool HasPermissions()
        {
            if (Permissions == SPBasePermissions.EmptyMask)
                return true;
            if (ListItem != null && ItemId != 0)
                return ListItem.DoesUserHavePermissions(Permissions);
            if (List != null)
                return List.DoesUserHavePermissions(Permissions);
            return base.HasPermissions();
        }
    }
}
