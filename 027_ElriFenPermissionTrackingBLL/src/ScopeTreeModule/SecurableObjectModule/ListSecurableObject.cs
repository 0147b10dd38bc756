/*
 * Tree node for a list: Accept calls the visitor's Visite overload for this type, giving double
 * dispatch. AddChild appends to the inherited child list without checks, so duplicates or nulls
 * are kept as given.
 */
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule
{
    internal class ListSecurableObject : BaseSecurableObject
    {
        public ListSecurableObject(SPSecurableObject spSecurableObject)
            : base(spSecurableObject)
        {
        }

        public override void Accept(ISecurableObjectVisitor securableObjectVisitor)
        {
            securableObjectVisitor.Visite(this);
        }

        public override void AddChild(ISecurableObject securableObject)
        {
            this.ChildSecurableObjects.Add(securableObject);
        }
    }
}
