using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;
using ElriFen.PermissionTracking.BLL.TreeModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule {
    /// <summary>
    /// Leaf node of the securable object tree: an item has no children.
    /// </summary>
    internal class ItemSecurableObject : BaseSecurableObject {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemSecurableObject"/> class.
        /// </summary>
        /// <param name="spSecurableObject">The sp securable object.</param>
        public ItemSecurableObject(SPSecurableObject spSecurableObject)
            : base(spSecurableObject) {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Accepts the specified securable object visitor.
        /// </summary>
        /// <param name="securableObjectVisitor">The securable object visitor.</param>
        public override void Accept(ISecurableObjectVisitor securableObjectVisitor) {
            // Double dispatch, so the visitor's overload for ItemSecurableObject runs.
            securableObjectVisitor.Visite(this);
        }

        /// <summary>
        /// Adds the child.
        /// </summary>
        /// <param name="securableObject">The securable object.</param>
        public override void AddChild(ISecurableObject securableObject) {
        }

        #endregion Methods
    }
}
