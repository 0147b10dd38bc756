/*
 * Wraps a SharePoint web as a tree node whose DeepLevel counts its distance from currentWeb,
 * starting at 1 for currentWeb itself.
 */
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    internal class WebSecurableObject : BaseSecurableObject
    {
        public WebSecurableObject(SPSecurableObject spSecurableObject, SPWeb currentWeb)
            : base(spSecurableObject)
        {
            var web = spSecurableObject as SPWeb;
            
            // Example: a grandchild of currentWeb starts at 1, becomes 2 at its parent, and
            // becomes 3 when the walk reaches currentWeb and stops. If currentWeb is not an
            // ancestor, the walk ends when ParentWeb is null. If either argument is null,
            // DeepLevel is left unchanged.
            if (currentWeb != null && web != null)
            {
                if (web.ID == currentWeb.ID)
                {
                    DeepLevel = 1;
                }
                else
                {
                    DeepLevel = 1;
                    do
                    {
                        DeepLevel++;
                        web = web.ParentWeb;
                    } while (web != null && web.ID != currentWeb.ID);
                }
            }
        }

        public override void Accept(ISecurableObjectVisitor securableObjectVisitor)
        {
            securableObjectVisitor.Visite(this);
        }

        public override void AddChild(ISecurableObject securableObject)
        {
            ChildSecurableObjects.Add(securableObject);
        }
    }
}
