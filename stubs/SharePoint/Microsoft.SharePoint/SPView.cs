// Stand-in for Microsoft.SharePoint.SPView, which no registry serves: a view of a list
// (<View ID DisplayName Url DefaultView Hidden PersonalView Type><ViewFields/><Query/><RowLimit/></View>).
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPView
    {
        internal SPView(SPList list, XElement xml)
        {
            ParentList = list;
            stored = xml;
            Xml = new XElement(xml);
        }

        // The view object works on its own copy of the stored view, which Update() writes back, as SharePoint's do.
        private readonly XElement stored;

        internal XElement Xml { get; private set; }

        public SPList ParentList { get; private set; }

        public Guid ID { get { return SPXml.GetGuid(Xml, "ID"); } }

        public string Title
        {
            get { return SPXml.Get(Xml, "DisplayName", string.Empty); }
            set { Xml.SetAttributeValue("DisplayName", value); }
        }

        /// <summary>The view's internal name: its id in braces, as SharePoint names views.</summary>
        public string Name
        {
            get { return ID.ToString("B").ToUpperInvariant(); }
        }

        public bool DefaultView
        {
            get { return SPXml.GetBool(Xml, "DefaultView"); }
            set
            {
                SPXml.SetBool(Xml, "DefaultView", value);
            }
        }

        public bool Hidden
        {
            get { return SPXml.GetBool(Xml, "Hidden"); }
            set { SPXml.SetBool(Xml, "Hidden", value); }
        }

        public bool PersonalView
        {
            get { return SPXml.GetBool(Xml, "PersonalView"); }
        }

        public string Type
        {
            get { return SPXml.Get(Xml, "Type", "HTML"); }
        }

        /// <summary>"TRUE" when the view edits items in place.</summary>
        public string InlineEdit
        {
            get { return SPXml.Get(Xml, "InlineEdit", "FALSE"); }
            set { Xml.SetAttributeValue("InlineEdit", value); }
        }

        public string ToolbarTemplateName
        {
            get { return SPXml.Get(Xml, "ToolbarTemplate"); }
        }

        /// <summary>The view page's URL relative to the web ("Lists/Tasks/AllItems.aspx").</summary>
        public string Url
        {
            get { return ServerRelativeUrl.Substring(ParentList.ParentWeb.ServerRelativeUrl.TrimEnd('/').Length).TrimStart('/'); }
        }

        public string ServerRelativeUrl
        {
            get { return SPXml.CombineUrl(ParentList.RootFolderUrl, SPXml.Get(Xml, "Url", Title + ".aspx")); }
        }

        /// <summary>The inner CAML of the view's Query element (Where, OrderBy, GroupBy).</summary>
        public string Query
        {
            get
            {
                XElement query = Xml.Element("Query");
                return query == null ? string.Empty : string.Concat(query.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
            }
            set { SPXml.Child(Xml, "Query").ReplaceNodes(XElement.Parse("<Query>" + (value ?? string.Empty) + "</Query>").Nodes()); }
        }

        public uint RowLimit
        {
            get
            {
                uint limit;
                XElement rowLimit = Xml.Element("RowLimit");
                return rowLimit != null && uint.TryParse(rowLimit.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out limit) ? limit : 30;
            }
            set { SPXml.Child(Xml, "RowLimit").Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public bool Paged
        {
            get { XElement rowLimit = Xml.Element("RowLimit"); return rowLimit == null || SPXml.GetBool(rowLimit, "Paged", true); }
        }

        public SPViewFieldCollection ViewFields
        {
            get { return new SPViewFieldCollection(this); }
        }

        public string SchemaXml
        {
            get { return Xml.ToString(SaveOptions.DisableFormatting); }
        }

        public void Update()
        {
            if (DefaultView)
                foreach (XElement other in stored.Parent.Elements("View"))
                    other.SetAttributeValue("DefaultView", null);
            stored.ReplaceAttributes(Xml.Attributes());
            stored.ReplaceNodes(Xml.Nodes());
            // Update in this stub saves the whole farm file through SPFarm.Local.Save, unlike
            // SharePoint, which writes the view to the content database.
            SPFarm.Local.Save();
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
