// Stand-in for Microsoft.SharePoint.SPViewFieldCollection, which no registry serves: the columns a view shows.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPViewFieldCollection : SPBaseCollection
    {
        private readonly SPView view;

        internal SPViewFieldCollection(SPView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Add and Delete change the view's XML at once, and every SPView over that element sees
        /// the change. In SharePoint, ViewFields changes take effect only after SPView.Update.
        /// </summary>
        private XElement Owner { get { return SPXml.Child(view.Xml, "ViewFields"); } }

        public override int Count { get { return Owner.Elements("FieldRef").Count(); } }

        public string this[int index] { get { return SPXml.Get(Owner.Elements("FieldRef").ElementAt(index), "Name"); } }

        public string SchemaXml { get { return Owner.ToString(SaveOptions.DisableFormatting); } }

        public bool Exists(string strField)
        {
            return Owner.Elements("FieldRef").Any(f => SPXml.Get(f, "Name") == strField);
        }

        public void Add(string strField)
        {
            if (!Exists(strField))
                Owner.Add(new XElement("FieldRef", new XAttribute("Name", strField)));
        }

        public void Add(SPField field)
        {
            Add(field.InternalName);
        }

        public void Delete(string strField)
        {
            Owner.Elements("FieldRef").Where(f => SPXml.Get(f, "Name") == strField).Remove();
        }

        public void Delete(SPField field)
        {
            Delete(field.InternalName);
        }

        public void DeleteAll()
        {
            Owner.RemoveNodes();
        }

        public override IEnumerator GetEnumerator()
        {
            return Owner.Elements("FieldRef").Select(f => SPXml.Get(f, "Name")).ToList().GetEnumerator();
        }
    }
}
