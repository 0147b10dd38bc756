// Stand-in for SharePoint (Microsoft.SharePoint), workflow area: the workflow associations of a content type.
using System;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint
{
    public partial class SPContentType
    {
        public SPWorkflowAssociationCollection WorkflowAssociations
        {
            get { return new SPWorkflowAssociationCollection(Xml, SPFarm.Local.Save) { ParentWeb = ParentWeb, ParentList = ParentList, ParentContentType = this }; }
        }

        public SPWorkflowAssociation AddWorkflowAssociation(SPWorkflowAssociation associationTemplate)
        {
            return WorkflowAssociations.Add(associationTemplate);
        }

        public void UpdateWorkflowAssociation(SPWorkflowAssociation association)
        {
            WorkflowAssociations.Update(association);
        }

        // Copies this content type's associations to the content types of the lists (in this web and
        // its sub webs) that inherit from it.
        public void UpdateWorkflowAssociationsOnChildren(bool bGenerateFullChangeList, bool bPushDownChanges, bool bCheckSealed)
        {
            // The three flags are ignored in this stub, and each matching list content type simply
            // gets a copy of these associations in place of its own, unlike SharePoint, where the
            // flags steer the push-down and the sealed check.
            XElement associations = Xml.Element("WorkflowAssociations");
            if (ParentList != null || ParentWeb == null)
            {
                return;
            }
            CopyToChildren(ParentWeb, associations);
            SPFarm.Local.Save();
        }

        private void CopyToChildren(SPWeb web, XElement associations)
        {
            foreach (SPList list in web.Lists)
            {
                foreach (SPContentType child in list.ContentTypes)
                {
                    if (child.Id.IsChildOf(Id) || child.Id == Id)
                    {
                        XElement existing = child.Xml.Element("WorkflowAssociations");
                        if (existing != null)
                        {
                            existing.Remove();
                        }
                        if (associations != null)
                        {
                            child.Xml.Add(new XElement(associations));
                        }
                    }
                }
            }
            foreach (SPWeb subWeb in web.Webs)
            {
                CopyToChildren(subWeb, associations);
            }
        }
    }
}
