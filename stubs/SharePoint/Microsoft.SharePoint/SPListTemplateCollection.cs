// Stand-in for Microsoft.SharePoint.SPListTemplateCollection, which no registry serves: the list templates of a web.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPListTemplateCollection : SPBaseCollection
    {
        private readonly List<SPListTemplate> templates;

        private SPListTemplateCollection(List<SPListTemplate> templates)
        {
            this.templates = templates;
        }

        internal static SPListTemplateCollection ForWeb(SPWeb web)
        {
            var templates = new List<SPListTemplate>
            {
                new SPListTemplate("Custom List", SPListTemplateType.GenericList, SPBaseType.GenericList, false, false),
                new SPListTemplate("Document Library", SPListTemplateType.DocumentLibrary, SPBaseType.DocumentLibrary, false, false),
                new SPListTemplate("Picture Library", SPListTemplateType.PictureLibrary, SPBaseType.DocumentLibrary, false, false),
                new SPListTemplate("Form Library", SPListTemplateType.XMLForm, SPBaseType.DocumentLibrary, false, false),
                new SPListTemplate("Wiki Page Library", SPListTemplateType.WebPageLibrary, SPBaseType.DocumentLibrary, false, false),
                new SPListTemplate("Announcements", SPListTemplateType.Announcements, SPBaseType.GenericList, false, false),
                new SPListTemplate("Links", SPListTemplateType.Links, SPBaseType.GenericList, false, false),
                new SPListTemplate("Calendar", SPListTemplateType.Events, SPBaseType.GenericList, false, false),
                new SPListTemplate("Tasks", SPListTemplateType.Tasks, SPBaseType.GenericList, false, false),
                new SPListTemplate("Issue Tracking", SPListTemplateType.IssueTracking, SPBaseType.Issue, false, false),
                new SPListTemplate("Survey", SPListTemplateType.Survey, SPBaseType.Survey, false, false),
                new SPListTemplate("Workflow History", SPListTemplateType.WorkflowHistory, SPBaseType.GenericList, true, false),
            };
            // The real collection lists the templates made available by the web's activated
            // features, with names in the web's language; this stub always gives these twelve
            // English-named built-in templates, followed by the site's custom templates, whatever
            // the web.
            templates.AddRange(Custom(web).templates);
            return new SPListTemplateCollection(templates);
        }

        internal static SPListTemplateCollection Custom(SPWeb web)
        {
            return new SPListTemplateCollection(web.Site.Xml.Elements("ListTemplate").Select(t => new SPListTemplate(
                SPXml.Get(t, "Name", string.Empty),
                (SPListTemplateType)SPXml.GetInt(t, "Type", (int)SPListTemplateType.GenericList),
                (SPBaseType)SPXml.GetInt(t, "BaseType", (int)SPBaseType.GenericList),
                SPXml.GetBool(t, "Hidden"), true)).ToList());
        }

        public override int Count { get { return templates.Count; } }

        public SPListTemplate this[int index] { get { return templates[index]; } }

        public SPListTemplate this[string name]
        {
            get { return templates.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public override IEnumerator GetEnumerator()
        {
            return templates.GetEnumerator();
        }
    }
}
