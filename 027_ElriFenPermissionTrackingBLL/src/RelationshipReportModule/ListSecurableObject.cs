/*
 * Wraps a SharePoint list as a node of the securable-object tree, computing its DeepLevel and
 * storing children in ChildSecurableObjects.
 */
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    internal class ListSecurableObject : BaseSecurableObject
    {
        /// <summary>
        /// Expects an SPList. When the ParentWeb ID comparison matches, DeepLevel is 1 and the
        /// final increment makes it 2. Otherwise the loop climbs ParentWeb, counting steps, before
        /// that increment. With no parent web, DeepLevel is left unchanged.
        /// </summary>
        public ListSecurableObject(SPSecurableObject spSecurableObject)
            : base(spSecurableObject)
        {
            var listObject = spSecurableObject as SPList;
            var listObjectParentWeb = listObject.ParentWeb;

            if (listObject.ParentWeb != null)
            {
                if (listObjectParentWeb != null)
                {
                    if (listObjectParentWeb.ID == listObject.ParentWeb.ID)
                    {
                        DeepLevel = 1;
                    }
                    else
                    {
                        DeepLevel = 1;
                        do
                        {
                            DeepLevel++;
                            listObjectParentWeb = listObjectParentWeb.ParentWeb;
                        } while (listObjectParentWeb != null && listObjectParentWeb.ID != listObject.ParentWeb.ID);
                    }
                }
                DeepLevel++;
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
