// Stand-in for Microsoft.SharePoint.WebControls.FormComponent, which no registry serves:
// a form control bound to an item context (web, list, item) and a control mode.
using System;

namespace Microsoft.SharePoint.WebControls
{
    public partial class FormComponent : TemplateBasedControl
    {
        private SPContext itemContext;
        private SPContext renderContext;
        private SPControlMode controlMode = SPControlMode.Invalid;
        private Guid? listId;
        private int? itemId;

        public SPContext ItemContext
        {
            get { return itemContext ?? SPContext.Current; }
            set { itemContext = value; }
        }

        public SPContext RenderContext
        {
            get { return renderContext ?? ItemContext; }
            set { renderContext = value; }
        }

        public virtual SPControlMode ControlMode
        {
            get
            {
                if (controlMode != SPControlMode.Invalid)
                    return controlMode;
                SPContext context = RenderContext;
                if (context == null || context.FormContext.FormMode == SPControlMode.Invalid)
                    return SPControlMode.Display;
                return context.FormContext.FormMode;
            }
            set { controlMode = value; }
        }

        public SPWeb Web
        {
            get { return ItemContext == null ? null : ItemContext.Web; }
        }

        // Set to bind the control to another list than the context's.
        public Guid ListId
        {
            get
            {
                if (listId.HasValue)
                    return listId.Value;
                return ItemContext == null ? Guid.Empty : ItemContext.ListId;
            }
            set { listId = value; }
        }

        // Set to bind the control to another item than the context's (0 for a new item).
        public int ItemId
        {
            get
            {
                if (itemId.HasValue)
                    return itemId.Value;
                return ItemContext == null ? 0 : ItemContext.ItemId;
            }
            set { itemId = value; }
        }

        private bool Rebound
        {
            get { return listId.HasValue || itemId.HasValue; }
        }

        public SPList List
        {
            get
            {
                if (listId.HasValue && Web != null)
                    return Web.Lists[listId.Value];
                return ItemContext == null ? null : ItemContext.List;
            }
        }

        public SPListItem ListItem
        {
            get
            {
                if (!Rebound)
                    return ItemContext == null ? null : ItemContext.ListItem;
                SPList list = List;
                return list == null || ItemId == 0 ? null : list.GetItemById(ItemId);
            }
        }

        public SPItem Item
        {
            get { return Rebound ? ListItem : (ItemContext == null ? null : ItemContext.Item); }
        }

        public SPFieldCollection Fields
        {
            get
            {
                if (!Rebound)
                    return ItemContext == null ? null : ItemContext.Fields;
                return List == null ? null : List.Fields;
            }
        }
    }
}
