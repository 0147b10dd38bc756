// Stand-in for Microsoft.SharePoint.SPListCollection, which no registry serves: the lists of a web.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPListCollection : SPBaseCollection
    {
        private readonly SPWeb web;

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPWeb Web { get { return web; } }

        private List<SPList> All()
        {
            return web.Xml.Elements("List").Select(l => SPList.Create(web, l)).ToList();
        }

        public override int Count { get { return web.Xml.Elements("List").Count(); } }

        public SPList this[int index] { get { return All()[index]; } }

        public SPList this[Guid uniqueID] { get { return GetList(uniqueID, true); } }

        public SPList this[string strListName]
        {
            get
            {
                SPList list = TryGetList(strListName);
                if (list == null)
                    throw new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + web.Url + "'.");
                return list;
            }
        }

        public SPList TryGetList(string listTitle)
        {
            return All().FirstOrDefault(l => string.Equals(l.Title, listTitle, StringComparison.OrdinalIgnoreCase));
        }

        public SPList GetList(Guid uniqueID, bool bFetchMetadata)
        {
            // bFetchMetadata is ignored; the list always carries everything its XML holds.
            XElement list = web.Xml.Elements("List").FirstOrDefault(l => SPXml.GetGuid(l, "Id") == uniqueID);
            if (list == null)
                throw new SPException("The list " + uniqueID + " does not exist in the web " + web.Url + ".");
            return SPList.Create(web, list);
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            return Add(title, description, null, templateType);
        }

        /// <summary>Creates a list with the columns and the default view of its template.</summary>
        public Guid Add(string title, string description, string url, SPListTemplateType templateType)
        {
            bool library = templateType == SPListTemplateType.DocumentLibrary || templateType == SPListTemplateType.PictureLibrary
                || templateType == SPListTemplateType.WebPageLibrary || templateType == SPListTemplateType.XMLForm;
            if (string.IsNullOrEmpty(url))
                url = library ? title : "Lists/" + title;
            if (TryGetList(title) != null)
                throw new SPException("A list, survey, discussion board, or document library with the specified title already exists in this Web site.");
            Guid id = Guid.NewGuid();
            var list = new XElement("List",
                new XAttribute("Id", id),
                new XAttribute("Title", title),
                new XAttribute("Description", description ?? string.Empty),
                new XAttribute("Url", url),
                new XAttribute("BaseTemplate", (int)templateType),
                new XAttribute("BaseType", (int)(library ? SPBaseType.DocumentLibrary : SPBaseType.GenericList)),
                new XAttribute("Created", SPFieldDateTime.FormatStored(DateTime.Now)),
                new XAttribute("NextId", 1),
                new XElement("Fields", SPBuiltInFieldId.TemplateFields(templateType)),
                new XElement("ContentTypes", SPBuiltInContentTypeId.TemplateContentTypes(templateType)),
                new XElement("Views", new XElement("View",
                    new XAttribute("ID", Guid.NewGuid()),
                    new XAttribute("DisplayName", "All Items"),
                    new XAttribute("Url", library ? "Forms/AllItems.aspx" : "AllItems.aspx"),
                    new XAttribute("DefaultView", "TRUE"),
                    new XAttribute("Type", "HTML"),
                    new XElement("ViewFields", new XElement("FieldRef", new XAttribute("Name", library ? "LinkFilename" : "LinkTitle"))),
                    new XElement("Query", new XElement("OrderBy", new XElement("FieldRef", new XAttribute("Name", "ID")))),
                    new XElement("RowLimit", 30))),
                new XElement("Items"));
            web.Xml.Add(list);
            SPFarm.Local.Save();
            return id;
        }

        public override IEnumerator GetEnumerator()
        {
            return All().GetEnumerator();
        }
    }
}
