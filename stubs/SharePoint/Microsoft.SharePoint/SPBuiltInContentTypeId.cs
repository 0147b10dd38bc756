// Stand-in for Microsoft.SharePoint.SPBuiltInContentTypeId, which no registry serves: SharePoint's own content
// type ids, and the content types a new list of a template starts with.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public static partial class SPBuiltInContentTypeId
    {
        /// <summary>
        /// Only five of SharePoint's built-in content type ids are declared here. The SharePoint
        /// class has many more, such as those for announcements and contacts.
        /// </summary>
        public static readonly SPContentTypeId Item = new SPContentTypeId("0x01");
        public static readonly SPContentTypeId Document = new SPContentTypeId("0x0101");
        public static readonly SPContentTypeId Event = new SPContentTypeId("0x0102");
        public static readonly SPContentTypeId Task = new SPContentTypeId("0x0108");
        public static readonly SPContentTypeId Folder = new SPContentTypeId("0x0120");

        /// <summary>The list content types of a template: its item (or document) type and the folder type, each
        /// referring to the template's columns.</summary>
        internal static List<XElement> TemplateContentTypes(SPListTemplateType template)
        {
            List<XElement> fields = SPBuiltInFieldId.TemplateFields(template);
            SPContentTypeId main;
            string name;
            switch (template)
            {
                case SPListTemplateType.DocumentLibrary:
                case SPListTemplateType.PictureLibrary:
                case SPListTemplateType.WebPageLibrary:
                case SPListTemplateType.XMLForm:
                    main = Document; name = "Document"; break;
                case SPListTemplateType.Events: main = Event; name = "Event"; break;
                case SPListTemplateType.Tasks:
                case SPListTemplateType.GanttTasks: main = Task; name = "Task"; break;
                default: main = Item; name = "Item"; break;
            }
            return new List<XElement>
            {
                ContentType(main.ToString() + "00" + System.Guid.NewGuid().ToString("N").ToUpperInvariant(), name,
                    fields.Where(f => SPXml.Get(f, "Name") != "FileRef" && SPXml.Get(f, "Name") != "FSObjType")),
                ContentType(Folder.ToString() + "00" + System.Guid.NewGuid().ToString("N").ToUpperInvariant(), "Folder",
                    fields.Where(f => SPXml.Get(f, "Name") == "Title" || SPXml.Get(f, "Name") == "FileLeafRef")),
            };
        }

        private static XElement ContentType(string id, string name, IEnumerable<XElement> fields)
        {
            return new XElement("ContentType", new XAttribute("ID", id), new XAttribute("Name", name),
                new XAttribute("Group", "List Content Types"),
                new XElement("FieldRefs", fields.Select(f => new XElement("FieldRef",
                    new XAttribute("ID", SPXml.Get(f, "ID")), new XAttribute("Name", SPXml.Get(f, "Name"))))));
        }
    }
}
