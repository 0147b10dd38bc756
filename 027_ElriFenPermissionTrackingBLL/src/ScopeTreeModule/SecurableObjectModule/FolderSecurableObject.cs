/*
 * Wraps a SharePoint folder as a node of the securable-object tree. Accept hands the visitor this
 * folder so that it reaches the visitor's folder-typed Visite overload. AddChild stores each child
 * in the inherited ChildSecurableObjects collection, so folders can hold nested children.
 */
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;
using ElriFen.PermissionTracking.BLL.TreeModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule {
    internal class FolderSecurableObject : BaseSecurableObject {
        #region Constructors

        public FolderSecurableObject(SPSecurableObject spSecurableObject)
            : base(spSecurableObject) {
        }

        #endregion Constructors

        #region Methods

        public override void Accept(ISecurableObjectVisitor securableObjectVisitor) {
            securableObjectVisitor.Visite(this);
        }

        public override void AddChild(ISecurableObject securableObject) {
            ChildSecurableObjects.Add(securableObject);
        }

        #endregion Methods
    }
}
