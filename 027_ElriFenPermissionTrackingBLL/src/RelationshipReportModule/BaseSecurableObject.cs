/*
 * Abstract node for a tree of securable objects built for relationship reports. Each node holds
 * the wrapped SPSecurableObject, a list of child nodes and a depth. Adding children and accepting
 * a visitor are left to subclasses, in a composite plus visitor arrangement. The constructor
 * starts every node at depth 0 with an empty child list. Only subclasses can change DeepLevel,
 * while the child list itself has a public setter.
 */
using System.Collections.Generic;

using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.PermissionModule;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    abstract class BaseSecurableObject : ISecurableObject
    {
        /// <summary>
        /// 深度
        /// </summary>
        public int DeepLevel
        {
            get;
            protected set;
        }
        public SPSecurableObject SPSecurableObject
        {
            get;
            private set;
        }

        public List<ISecurableObject> ChildSecurableObjects
        {
            get;
            set;
        }

        /// <summary>
        /// 添加受保护的子对象
        /// </summary>
        /// <param name="securableObject"></param>
        public abstract void AddChild(ISecurableObject securableObject);
        /// <summary>
        /// 此对象对应的报表
        /// </summary>
        public abstract void Accept(ISecurableObjectVisitor securableObjectVisitor);

        protected BaseSecurableObject(SPSecurableObject spSecurableObject)
        {
            this.SPSecurableObject = spSecurableObject;
            this.ChildSecurableObjects = new List<ISecurableObject>();
            this.DeepLevel = 0;
        }
    }
}
