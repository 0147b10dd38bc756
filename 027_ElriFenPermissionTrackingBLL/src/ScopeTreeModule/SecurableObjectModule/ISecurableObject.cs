/*
 * Node in a tree of SharePoint securable objects: each wraps an SPSecurableObject, keeps its child
 * nodes, reports its DeepLevel and lets a visitor process it through Accept.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule
{
    interface ISecurableObject
    {
        SPSecurableObject SPSecurableObject { get; }
        List<ISecurableObject> ChildSecurableObjects { get; set; }
        int DeepLevel { get; }
        void AddChild(ISecurableObject securableObject);
        void Accept(ISecurableObjectVisitor securableObjectVisitor);
    }
}
