/*
 * Describes one node in a tree of SharePoint securable objects: it wraps one object, holds child
 * nodes and a depth, and accepts a visitor.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    internal interface ISecurableObject
    {
        SPSecurableObject SPSecurableObject { get; }

        List<ISecurableObject> ChildSecurableObjects { get; set; }

        int DeepLevel { get; }

        void AddChild(ISecurableObject securableObject);

        void Accept(ISecurableObjectVisitor securableObjectVisitor);
    }
}
