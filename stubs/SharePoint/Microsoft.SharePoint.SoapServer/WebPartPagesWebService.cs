// Stand-in for SharePoint (Microsoft.SharePoint.SoapServer.WebPartPagesWebService), the service through
// which a designer publishes a declarative workflow: the markup is checked by reading it into activities,
// and associating installs a workflow template for the markup file and attaches it to the list named in
// the workflow's configuration file (<WorkflowConfig><Template BaseID Name Description XomlHref .../>
// <Association ListID TaskListID HistoryListID StartManually StartOnCreate StartOnChange/></WorkflowConfig>).
using System;
using System.IO;
using System.Security;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint.SoapServer
{
    public class WebPartPagesWebService
    {
        private readonly SPWeb web;

        /// <summary>
        /// SharePoint's service is built without arguments and works on the web of the request's
        /// context; this one works only on the web handed to it, and a null web throws
        /// ArgumentNullException.
        /// </summary>
        public WebPartPagesWebService(SPWeb web)
        {
            if (web == null)
            {
                throw new ArgumentNullException("web");
            }
            this.web = web;
        }

        // "<Success>" when the markup reads into an activity tree, else "<Error>" with the reason.
        public string ValidateWorkflowMarkupAndCreateSupportObjects(string workflowMarkupText, string rulesText, string configBlob, string flag)
        {
            try
            {
                // SharePoint compiles the markup with its rules to check it. Here the markup is
                // only deserialized into activities, rulesText and flag are never read, and
                // configBlob is only checked for being well-formed XML.
                using (XmlReader reader = XmlReader.Create(new StringReader(workflowMarkupText)))
                {
                    if (!(new WorkflowMarkupSerializer().Deserialize(reader) is Activity))
                    {
                        return Error("The markup does not describe an activity.");
                    }
                }
                if (!string.IsNullOrEmpty(configBlob))
                {
                    XDocument.Parse(configBlob);
                }
                return "<Success></Success>";
            }
            catch (Exception exception)
            {
                return Error(exception.Message);
            }
        }

        public string AssociateWorkflowMarkup(string configUrl, string configVersion)
        {
            try
            {
                SPFile configFile = web.GetFile(configUrl);
                if (!configFile.Exists)
                {
                    return Error("The workflow configuration " + configUrl + " does not exist.");
                }
                XElement config;
                using (XmlReader reader = XmlReader.Create(new MemoryStream(configFile.OpenBinary())))
                {
                    config = XDocument.Load(reader).Root;
                }
                XElement template = config.Element("Template");
                XElement association = config.Element("Association");
                if (template == null || association == null)
                {
                    return Error("The workflow configuration has no Template or Association.");
                }
                Guid baseId = new Guid((string)template.Attribute("BaseID"));
                string name = (string)template.Attribute("Name");

                XElement templates = SPFarm.Local.Xml.Element("WorkflowTemplates");
                if (templates == null)
                {
                    templates = new XElement("WorkflowTemplates");
                    SPFarm.Local.Xml.Add(templates);
                }
                foreach (XElement existing in templates.Elements("WorkflowTemplate"))
                {
                    if (new Guid((string)existing.Attribute("Id")) == baseId)
                    {
                        existing.Remove();
                        break;
                    }
                }
                templates.Add(new XElement("WorkflowTemplate",
                    new XAttribute("Id", baseId.ToString("B")),
                    new XAttribute("Name", name ?? string.Empty),
                    new XAttribute("Description", (string)template.Attribute("Description") ?? string.Empty),
                    new XAttribute("XomlUrl", (string)template.Attribute("XomlHref") ?? string.Empty),
                    new XAttribute("SiteId", web.Site.ID.ToString("B")),
                    new XAttribute("WebId", web.ID.ToString("B"))));

                SPList list = web.Lists[new Guid((string)association.Attribute("ListID"))];
                SPWorkflowAssociation current = list.WorkflowAssociations.GetAssociationByBaseID(baseId);
                if (current == null)
                {
                    current = list.WorkflowAssociations.Add(SPWorkflowAssociation.CreateListAssociation(web.WorkflowTemplates[baseId], name,
                        FindList((string)association.Attribute("TaskListID")), FindList((string)association.Attribute("HistoryListID"))));
                }
                else
                {
                    current.Name = name;
                    current.SetTaskList(FindList((string)association.Attribute("TaskListID")));
                    current.SetHistoryList(FindList((string)association.Attribute("HistoryListID")));
                }
                current.AllowManual = Flag(association, "StartManually");
                current.AutoStartCreate = Flag(association, "StartOnCreate");
                current.AutoStartChange = Flag(association, "StartOnChange");
                current.Enabled = true;
                list.WorkflowAssociations.Update(current);
                return "<Success></Success>";
            }
            catch (Exception exception)
            {
                return Error(exception.Message);
            }
        }

        private SPList FindList(string id)
        {
            return string.IsNullOrEmpty(id) ? null : web.Lists[new Guid(id)];
        }

        private static bool Flag(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            return !string.IsNullOrEmpty(value) && XmlConvert.ToBoolean(value.ToLowerInvariant());
        }

        private static string Error(string message)
        {
            return "<Error>" + SecurityElement.Escape(message) + "</Error>";
        }
    }
}
