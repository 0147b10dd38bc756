// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): makes the root activity of a new instance,
// from the template's class or from its workflow markup file.
using System;
using System.IO;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflowTemplate
    {
        internal Activity CreateRootActivity(SPWeb web)
        {
            string xomlUrl = (string)Xml.Attribute("XomlUrl");
            if (string.IsNullOrEmpty(xomlUrl))
            {
                return (Activity)Activator.CreateInstance(WorkflowType);
            }
            string webId = (string)Xml.Attribute("WebId");
            SPWeb markupWeb = string.IsNullOrEmpty(webId) || new Guid(webId) == web.ID ? web : web.Site.OpenWeb(new Guid(webId));
            SPFile file = markupWeb.GetFile(xomlUrl);
            if (!file.Exists)
            {
                throw new FileNotFoundException("The workflow markup " + xomlUrl + " does not exist.");
            }
            using (XmlReader reader = XmlReader.Create(new MemoryStream(file.OpenBinary())))
            {
                return (Activity)new WorkflowMarkupSerializer().Deserialize(reader);
            }
        }
    }
}
