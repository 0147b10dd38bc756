// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): a workflow template attached to a list, a
// web or a content type, with its settings and association data. It is kept as an element
//   <WorkflowAssociation Id="{guid}" BaseId="{template guid}" Name="..." Enabled="true" AllowManual="true"
//       AutoStartCreate="false" AutoStartChange="false" TaskListId="{guid}" TaskListTitle="..."
//       HistoryListId="{guid}" HistoryListTitle="..."><AssociationData>...</AssociationData></WorkflowAssociation>
// under <WorkflowAssociations> of the list, web or content type element in the farm file. A site content
// type's association names its task and history lists by title only.
using System;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflowAssociation
    {
        internal SPWorkflowAssociation(XElement xml)
        {
            Xml = xml;
        }

        internal XElement Xml { get; set; }

        // The collection the association was read from or added to; null for a new association.
        internal SPWorkflowAssociationCollection Collection { get; set; }

        public Guid Id
        {
            get { return GetGuid("Id"); }
        }

        public Guid BaseId
        {
            get { return GetGuid("BaseId"); }
        }

        public string Name
        {
            get { return (string)Xml.Attribute("Name") ?? string.Empty; }
            set { Xml.SetAttributeValue("Name", value); }
        }

        public bool Enabled
        {
            get { return GetBool("Enabled", true); }
            set { Xml.SetAttributeValue("Enabled", value); }
        }

        public bool AllowManual
        {
            get { return GetBool("AllowManual", true); }
            set { Xml.SetAttributeValue("AllowManual", value); }
        }

        public bool AutoStartCreate
        {
            get { return GetBool("AutoStartCreate", false); }
            set { Xml.SetAttributeValue("AutoStartCreate", value); }
        }

        public bool AutoStartChange
        {
            get { return GetBool("AutoStartChange", false); }
            set { Xml.SetAttributeValue("AutoStartChange", value); }
        }

        public string TaskListTitle
        {
            get { return (string)Xml.Attribute("TaskListTitle") ?? string.Empty; }
            set { Xml.SetAttributeValue("TaskListTitle", value); }
        }

        public string HistoryListTitle
        {
            get { return (string)Xml.Attribute("HistoryListTitle") ?? string.Empty; }
            set { Xml.SetAttributeValue("HistoryListTitle", value); }
        }

        /// <summary>
        /// TaskListId is internal and read-only in this stub, unlike SharePoint, where the
        /// association exposes it publicly with a setter; here it is set only through SetTaskList.
        /// </summary>
        internal Guid TaskListId
        {
            get { return GetGuid("TaskListId"); }
        }

        /// <summary>
        /// HistoryListId is internal and read-only in this stub, unlike SharePoint, where it is
        /// public and settable; here it is set only through SetHistoryList.
        /// </summary>
        internal Guid HistoryListId
        {
            get { return GetGuid("HistoryListId"); }
        }

        public string AssociationData
        {
            get
            {
                XElement data = Xml.Element("AssociationData");
                return data == null ? null : data.Value;
            }
            set
            {
                Xml.SetElementValue("AssociationData", value);
            }
        }

        internal static XElement NewXml(SPWorkflowTemplate template, string name)
        {
            return new XElement("WorkflowAssociation",
                new XAttribute("Id", Guid.NewGuid().ToString("B")),
                new XAttribute("BaseId", template.Id.ToString("B")),
                new XAttribute("Name", name ?? template.Name),
                new XAttribute("Enabled", true),
                new XAttribute("AllowManual", true));
        }

        private Guid GetGuid(string attribute)
        {
            string value = (string)Xml.Attribute(attribute);
            return string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value);
        }

        private bool GetBool(string attribute, bool defaultValue)
        {
            string value = (string)Xml.Attribute(attribute);
            return string.IsNullOrEmpty(value) ? defaultValue : XmlConvert.ToBoolean(value.ToLowerInvariant());
        }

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
}
