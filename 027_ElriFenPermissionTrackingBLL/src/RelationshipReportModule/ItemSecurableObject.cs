/*
 * Wraps a SharePoint list item as a leaf node of the securable-object tree and records its
 * DeepLevel.
 */
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    internal class ItemSecurableObject : BaseSecurableObject
    {
        /// <summary>
        /// Expects an SPListItem. itemParentWeb is read from the parent list's ParentWeb and its ID
        /// is compared with that ParentWeb's ID. A match sets DeepLevel to 1; otherwise the loop
        /// climbs ParentWeb, counting steps. The final +2 then gives 3 for a match. If the list has
        /// no parent web, DeepLevel is left unchanged.
        /// </summary>
        public ItemSecurableObject(SPSecurableObject spSecurableObject)
            : base(spSecurableObject)
        {
            var listItem = spSecurableObject as SPListItem;
            var itemParentList = listItem.ParentList;

            var itemParentWeb = itemParentList.ParentWeb;
            if (itemParentList.ParentWeb != null)
            {
                if (itemParentWeb != null)
                {
                    if (itemParentWeb.ID == itemParentList.ParentWeb.ID)
                    {
                        DeepLevel = 1;
                    }
                    else
                    {
                        DeepLevel = 1;
                        do
                        {
                            DeepLevel++;
                            itemParentWeb = itemParentWeb.ParentWeb;
                        } while (itemParentWeb != null && itemParentWeb.ID != itemParentList.ParentWeb.ID);
                    }
                }
                DeepLevel = DeepLevel + 2;
            }
        }

        public override void Accept(ISecurableObjectVisitor securableObjectVisitor)
        {
            securableObjectVisitor.Visite(this);
        }

        public override void AddChild(ISecurableObject securableObject)
        {
            //never has child object
        }
    }
}
