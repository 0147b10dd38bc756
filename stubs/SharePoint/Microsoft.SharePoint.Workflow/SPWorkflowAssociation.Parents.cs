// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): where an association belongs and how it is
// made for a list, a site content type or a list content type, with its task and history lists.
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflowAssociation
    {
        internal SPWeb ParentWeb
        {
            get { return Collection == null ? null : Collection.ParentWeb; }
        }

        internal SPList ParentList
        {
            get { return Collection == null ? null : Collection.ParentList; }
        }

        internal SPContentType ParentContentType
        {
            get { return Collection == null ? null : Collection.ParentContentType; }
        }

        public static SPWorkflowAssociation CreateListAssociation(SPWorkflowTemplate baseTemplate, string name, SPList taskList, SPList historyList)
        {
            SPWorkflowAssociation association = new SPWorkflowAssociation(NewXml(baseTemplate, name));
            association.SetTaskList(taskList);
            association.SetHistoryList(historyList);
            return association;
        }

        public static SPWorkflowAssociation CreateListContentTypeAssociation(SPWorkflowTemplate baseTemplate, string name, SPList taskList, SPList historyList)
        {
            return CreateListAssociation(baseTemplate, name, taskList, historyList);
        }

        // A site content type names its lists by title; each list that uses it looks them up in its own web.
        public static SPWorkflowAssociation CreateSiteContentTypeAssociation(SPWorkflowTemplate baseTemplate, string name, string strTaskList, string strHistoryList)
        {
            SPWorkflowAssociation association = new SPWorkflowAssociation(NewXml(baseTemplate, name));
            association.TaskListTitle = strTaskList;
            association.HistoryListTitle = strHistoryList;
            return association;
        }

        public void SetTaskList(SPList list)
        {
            Xml.SetAttributeValue("TaskListId", list == null ? null : list.ID.ToString("B"));
            Xml.SetAttributeValue("TaskListTitle", list == null ? null : list.Title);
        }

        public void SetHistoryList(SPList list)
        {
            Xml.SetAttributeValue("HistoryListId", list == null ? null : list.ID.ToString("B"));
            Xml.SetAttributeValue("HistoryListTitle", list == null ? null : list.Title);
        }

        // The task or history list in the given web: by id, else by title.
        internal SPList FindList(SPWeb web, Guid id, string title)
        {
            if (web == null)
            {
                return null;
            }
            if (id != Guid.Empty)
            {
                foreach (SPList list in web.Lists)
                {
                    if (list.ID == id)
                    {
                        return list;
                    }
                }
            }
            return string.IsNullOrEmpty(title) ? null : web.Lists.TryGetList(title);
        }
    }

    public partial class SPWorkflowAssociationCollection
    {
        internal SPWeb ParentWeb { get; set; }

        internal SPList ParentList { get; set; }

        internal SPContentType ParentContentType { get; set; }
    }
}
