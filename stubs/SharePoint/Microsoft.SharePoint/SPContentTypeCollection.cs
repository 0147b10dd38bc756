// Stand-in for Microsoft.SharePoint.SPContentTypeCollection, which no registry serves: the content types of a web
// or a list (a content type added to a list brings its columns).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPContentTypeCollection : SPBaseCollection
    {
        private readonly XElement owner;
        private readonly List<XElement> elements;

        internal SPContentTypeCollection(SPWeb web, SPList list, XElement owner, List<XElement> elements = null)
        {
            Web = web;
            List = list;
            this.owner = owner;
            this.elements = elements;
        }

        internal SPWeb Web { get; private set; }

        internal SPList List { get; private set; }

        private IEnumerable<XElement> Elements
        {
            get { return elements ?? owner.Elements("ContentType"); }
        }

        private SPContentType Wrap(XElement type)
        {
            if (type == null)
                return null;
            if (List != null)
                return new SPContentType(Web, List, type);
            return new SPContentType(new SPWeb(Web.Site, type.Parent.Parent), null, type);
        }

        public override int Count { get { return Elements.Count(); } }

        public SPContentType this[int index] { get { return Wrap(Elements.ElementAt(index)); } }

        public SPContentType this[string name]
        {
            get { return Wrap(Elements.FirstOrDefault(c => string.Equals(SPXml.Get(c, "Name"), name, StringComparison.OrdinalIgnoreCase))); }
        }

        public SPContentType this[SPContentTypeId id]
        {
            get { return Wrap(Elements.FirstOrDefault(c => new SPContentTypeId(SPXml.Get(c, "ID")) == id)); }
        }

        /// <summary>The content type with the id, else the nearest one the id derives from (or that derives from it).</summary>
        public SPContentTypeId BestMatch(SPContentTypeId id)
        {
            var ids = Elements.Select(c => new SPContentTypeId(SPXml.Get(c, "ID"))).ToList();
            SPContentTypeId best = ids.Where(c => id.IsChildOf(c)).OrderByDescending(c => c.ToString().Length).FirstOrDefault();
            if (best == SPContentTypeId.Empty)
                best = ids.Where(c => c.IsChildOf(id)).OrderBy(c => c.ToString().Length).FirstOrDefault();
            return best;
        }

        /// <summary>
        /// A content type whose name already exists in the collection is added again in this stub,
        /// unlike SharePoint, which throws an SPException for a duplicate.
        /// </summary>
        public SPContentType Add(SPContentType contentType)
        {
            XElement xml = new XElement(contentType.Xml);
            owner.Add(xml);
            if (List != null)
            {
                List.ContentTypesEnabled = true;
                foreach (SPField field in contentType.Fields)
                    if (!List.Fields.Contains(field.Id))
                        SPXml.Child(List.Xml, "Fields").Add(new XElement(field.Xml));
            }
            SPFarm.Local.Save();
            return Wrap(xml);
        }

        public override IEnumerator GetEnumerator()
        {
            return Elements.Select(Wrap).ToList().GetEnumerator();
        }
    }
}
