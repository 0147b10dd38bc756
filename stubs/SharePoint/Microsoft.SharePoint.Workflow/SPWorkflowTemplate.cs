// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): a workflow template, installed by a feature
// in SharePoint. In the farm file each template is an element
//   <WorkflowTemplate Id="{guid}" Name="..." Description="..." CodeBesideClass="Namespace.Class" CodeBesideAssembly="Assembly" />
// under <WorkflowTemplates> of the farm root; CodeBesideClass names the workflow's root activity class.
// A declarative workflow (published as markup) has instead XomlUrl="web-relative url of the .xoml file"
// SiteId="{guid}" WebId="{guid}" naming the web that holds the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflowTemplate
    {
        internal SPWorkflowTemplate(XElement xml)
        {
            Xml = xml;
        }

        internal XElement Xml { get; private set; }

        public Guid Id
        {
            get { return new Guid((string)Xml.Attribute("Id")); }
        }

        public string Name
        {
            get { return (string)Xml.Attribute("Name") ?? string.Empty; }
        }

        // The class of the workflow's root activity.
        internal Type WorkflowType
        {
            get
            {
                string className = (string)Xml.Attribute("CodeBesideClass");
                string assemblyName = (string)Xml.Attribute("CodeBesideAssembly");
                if (string.IsNullOrEmpty(className))
                {
                    throw new InvalidOperationException("Workflow template " + Name + " names no CodeBesideClass.");
                }
                Type type = null;
                if (!string.IsNullOrEmpty(assemblyName))
                {
                    type = Type.GetType(className + ", " + assemblyName);
                }
                if (type == null)
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(className);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                if (type == null)
                {
                    throw new InvalidOperationException("Workflow class " + className + " cannot be loaded.");
                }
                return type;
            }
        }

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

    public class SPWorkflowTemplateCollection : IEnumerable<SPWorkflowTemplate>
    {
        private readonly List<SPWorkflowTemplate> templates = new List<SPWorkflowTemplate>();

        internal SPWorkflowTemplateCollection(XElement container)
        {
            if (container != null)
            {
                foreach (XElement element in container.Elements("WorkflowTemplate"))
                {
                    templates.Add(new SPWorkflowTemplate(element));
                }
            }
        }

        public SPWorkflowTemplate this[Guid id]
        {
            get
            {
                foreach (SPWorkflowTemplate template in templates)
                {
                    if (template.Id == id)
                    {
                        return template;
                    }
                }
                return null;
            }
        }

        public IEnumerator<SPWorkflowTemplate> GetEnumerator()
        {
            return templates.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
