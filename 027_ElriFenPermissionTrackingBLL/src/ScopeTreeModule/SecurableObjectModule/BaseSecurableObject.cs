/*
 * Base node of a securable-object tree walked by a visitor. It holds the wrapped SharePoint
 * object, a list of child nodes and a depth, and subclasses decide how Accept dispatches to the
 * visitor and how children are added.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule
{
    internal abstract class BaseSecurableObject : ISecurableObject
    {
        public SPSecurableObject SPSecurableObject { get; private set; }

        public List<ISecurableObject> ChildSecurableObjects { get; set; }

        /// <summary>
        /// Starts at 0; only subclasses can change it.
        /// </summary>
        public int DeepLevel { get; protected set; }

        protected BaseSecurableObject(SPSecurableObject spSecurableObject)
        {
            SPSecurableObject = spSecurableObject;
            ChildSecurableObjects = new List<ISecurableObject>();
            DeepLevel = 0;
        }

        public abstract void Accept(ISecurableObjectVisitor securableObjectVisitor);

        public abstract void AddChild(ISecurableObject securableObject);
    }
}
