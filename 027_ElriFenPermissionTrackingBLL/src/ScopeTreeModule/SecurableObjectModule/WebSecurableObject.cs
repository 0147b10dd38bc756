/*
 * A securable-object node for a web in the scope tree. It accepts visitors and holds its child
 * nodes in a list.
 */
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule
{
    internal class WebSecurableObject : BaseSecurableObject
    {
         public WebSecurableObject(SPSecurableObject spSecurableObject, SPWeb currentWeb)
            : base(spSecurableObject)
        { }

         public override void Accept(ISecurableObjectVisitor securableObjectVisitor)
         {
             // Calls the visitor's overload for this node type.
             securableObjectVisitor.Visite(this);
         }

         public override void AddChild(ISecurableObject securableObject)
         {
             this.ChildSecurableObjects.Add(securableObject);
         }
    }
}
