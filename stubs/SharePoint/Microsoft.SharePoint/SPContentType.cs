// Stand-in for Microsoft.SharePoint.SPContentType, which no registry serves: a content type of a web or a list
// (<ContentType ID Name ...><FieldRefs>...</FieldRefs></ContentType>).
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPContentType
    {
        internal SPContentType(SPWeb web, SPList list, XElement xml)
        {
            ParentWeb = web;
            ParentList = list;
            Xml = xml;
        }

        /// <summary>A new content type derived from parentContentType, stored by SPContentTypeCollection.Add.</summary>
        public SPContentType(SPContentType parentContentType, SPContentTypeCollection parentCollection, string name)
        {
            ParentWeb = parentCollection.Web;
            ParentList = parentCollection.List;
            Xml = new XElement("ContentType",
                new XAttribute("ID", parentContentType.Id + "00" + Guid.NewGuid().ToString("N").ToUpperInvariant()),
                new XAttribute("Name", name),
                new XAttribute("Group", parentContentType.Group),
                new XElement(parentContentType.Xml.Element("FieldRefs") ?? new XElement("FieldRefs")));
        }

        internal XElement Xml { get; private set; }

        public SPWeb ParentWeb { get; private set; }

        public SPList ParentList { get; private set; }

        public SPContentTypeId Id
        {
            get { return new SPContentTypeId(SPXml.Get(Xml, "ID")); }
        }

        public string Name
        {
            get { return SPXml.Get(Xml, "Name", string.Empty); }
            set { Xml.SetAttributeValue("Name", value); }
        }

        public string Description
        {
            get { return SPXml.Get(Xml, "Description", string.Empty); }
            set { Xml.SetAttributeValue("Description", value); }
        }

        public string Group
        {
            get { return SPXml.Get(Xml, "Group", string.Empty); }
            set { Xml.SetAttributeValue("Group", value); }
        }

        public bool Hidden
        {
            get { return SPXml.GetBool(Xml, "Hidden"); }
            set { SPXml.SetBool(Xml, "Hidden", value); }
        }

        public bool ReadOnly
        {
            get { return SPXml.GetBool(Xml, "ReadOnly"); }
            set { SPXml.SetBool(Xml, "ReadOnly", value); }
        }

        public bool Sealed
        {
            get { return SPXml.GetBool(Xml, "Sealed"); }
            set { SPXml.SetBool(Xml, "Sealed", value); }
        }

        public string DisplayFormUrl
        {
            get { return SPXml.Get(Xml, "DisplayFormUrl", string.Empty); }
            set { Xml.SetAttributeValue("DisplayFormUrl", value); }
        }

        public SPContentType Parent
        {
            get
            {
                SPContentTypeId parentId = Id.Parent;
                XElement parent = ParentWeb.Xml.AncestorsAndSelf("Web").SelectMany(w => w.Elements("ContentTypes").Elements("ContentType"))
                    .FirstOrDefault(c => new SPContentTypeId(SPXml.Get(c, "ID")) == parentId);
                return parent == null ? null : new SPContentType(new SPWeb(ParentWeb.Site, parent.Parent.Parent), null, parent);
            }
        }

        /// <summary>The columns the content type refers to, taken from its list (or from the web's columns).</summary>
        public SPFieldCollection Fields
        {
            get
            {
                XElement source = ParentList != null ? SPXml.Child(ParentList.Xml, "Fields") : SPXml.Child(ParentWeb.Xml, "Fields");
                var available = ParentList != null
                    ? source.Elements("Field").ToList()
                    : ParentWeb.Xml.AncestorsAndSelf("Web").SelectMany(w => w.Elements("Fields").Elements("Field")).ToList();
                var refs = Xml.Elements("FieldRefs").Elements("FieldRef").ToList();
                var elements = refs.Select(r => available.FirstOrDefault(f => SPXml.GetGuid(f, "ID") == SPXml.GetGuid(r, "ID") && SPXml.GetGuid(r, "ID") != Guid.Empty)
                        ?? available.FirstOrDefault(f => SPXml.Get(f, "Name") == SPXml.Get(r, "Name")))
                    .Where(f => f != null).ToList();
                return new SPFieldCollection(ParentWeb, source, ParentList, elements);
            }
        }

        public string SchemaXml
        {
            get { return Xml.ToString(SaveOptions.DisableFormatting); }
        }

        public void Update()
        {
            SPFarm.Local.Save();
        }

        /// <summary>
        /// The updateChildren argument is ignored in this stub, which only saves, unlike
        /// SharePoint, where true pushes the changes down to the content types derived from this
        /// one.
        /// </summary>
        public void Update(bool updateChildren)
        {
            SPFarm.Local.Save();
        }

        /// <summary>
        /// No check is made here for a sealed, read-only or in-use content type, unlike SharePoint,
        /// which throws an SPException for such a type instead of deleting it.
        /// </summary>
        public void Delete()
        {
            Xml.Remove();
            SPFarm.Local.Save();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
