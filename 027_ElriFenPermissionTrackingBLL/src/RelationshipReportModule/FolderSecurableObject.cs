/*
 * Folder node for the securable-object tree. It passes the wrapped object to BaseSecurableObject,
 * which starts it at depth 0 with an empty child list.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    class FolderSecurableObject : BaseSecurableObject
    {
        public FolderSecurableObject(SPSecurableObject spSecurableObject)
            : base(spSecurableObject)
        {
        }

        public override void Accept(ISecurableObjectVisitor securableObjectVisitor)
        {
            throw new NotImplementedException();
        }

        public override void AddChild(ISecurableObject securableObject)
        {
            throw new NotImplementedException();
        }
    }
}
